namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Concurrent
{
    /// <summary>
    /// Defines a batch processor for <typeparamref name="T" />.
    /// </summary>
    /// <typeparam name="T">A generic type</typeparam>
    public interface IBatchProcessor<in T>
    {
        /// <summary>
        /// Enqueue a message to the batch
        /// </summary>
        /// <param name="message">The message</param>
        void Enqueue(T message);
    }
}
