/*
 * Empty abstract base that the data-transfer types derive from.
 */
namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    public abstract class Dto
    {
        protected Dto()
        {
        }


    }
}
