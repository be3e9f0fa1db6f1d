/*
 * Sending contract: BreakMessage splits a message into pieces no larger than MessageMaxSize.
 */
using System.Collections.Generic;
using Intel.Alrovel.Common.Command;

namespace Intel.Alrovel.MessageBreaker
{
    public interface IMessageBreakerSender
    {
        long MessageMaxSize { get; set; }

        List<Message> BreakMessage(Message message);
    }
}
