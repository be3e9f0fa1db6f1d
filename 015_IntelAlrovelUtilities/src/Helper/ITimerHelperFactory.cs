/*
 * Declares creation of ITimerHelper instances, optionally with an interval.
 */
namespace Intel.Alrovel.Utilities.Helper
{
    public interface ITimerHelperFactory
    {
        ITimerHelper Create();
        ITimerHelper Create(double interval);
    }
}
