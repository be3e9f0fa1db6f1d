/*
 * Receiving contract: IncomingNewMessage takes each arriving message and reports through
 * CompleteMessage or IncompleteMessage, using the two flag values to tell chunks apart.
 */
using Intel.Alrovel.Common.Command;
using System;

namespace Intel.Alrovel.MessageBreaker
{
    public interface IMessageBreakerListener
    {
       EventHandler<Message> CompleteMessage { get; set; }

       EventHandler<Message> IncompleteMessage { get; set; }

       int IncompleteMessageFlag { get; }
       int CompleteMessageFlag { get; }

        void IncomingNewMessage(Message message);
    }
}
