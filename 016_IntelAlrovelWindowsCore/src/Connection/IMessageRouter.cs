using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.MessageBreaker;

namespace Intel.Alrovel.Windows.Core.Connection
{
    /// <summary>
    /// Message router interface.
    /// </summary>
    public interface IMessageRouter
    {
        /// <summary>
        /// Occurs when message is available.
        /// </summary>
        event EventHandler MessageAvailable;

        /// <summary>
        /// Checks if there is a message available in the queue to be returned.
        /// </summary>
        bool IsMessageAvailable { get; }

        /// <summary>
        /// Next available message to get from the queue.
        /// </summary>
        Message NextAvailableMessage { get; }

        /// <summary>
        /// Current message queue size.
        /// </summary>
        int CurrentMessageSize { get; }

        /// <summary>
        /// Message breaker sender used to broadcast.
        /// </summary>
        IMessageBreakerSender MessageBreakerSender { get; }

        /// <summary>
        /// It will enqueue the message if it estimates there is enough space left in the queue, ready to be processed and returned
        /// </summary>
        /// <param name="message"></param>
        /// <returns>True if the message was enqueued; otherwise, false.</returns>
        bool TryEnqueueMessage(Message message);

        /// <summary>
        /// Try to enqueue a meesage, if too big try to break it in smaller messages.
        /// </summary>
        /// <param name="message">Message to enqueue</param>
        /// <param name="messageGotBroken">Tells whenever the message got broken</param>
        /// <returns>True if the message was enqueued or broken ; otherwise, false.</returns>
        bool TryBreakAndEnqueueMessage(Message message, out bool messageGotBroken);

        /// <summary>
        /// Triggers when the Configurations are loaded locally 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        void OnConfigurationLoaded(object sender, EventArgs eventArgs);

        /// <summary>
        /// Clears all messages in queue
        /// </summary>
        void ClearMessages();
    }
}
