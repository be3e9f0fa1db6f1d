namespace Intel.Alrovel.MessageBreaker
{
    public interface IMessageBreakerHelper : IMessageBreakerSender, IMessageBreakerListener
    {
    }
}
