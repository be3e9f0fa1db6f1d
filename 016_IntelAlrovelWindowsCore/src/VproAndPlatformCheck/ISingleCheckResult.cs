/*
 * Outcome of one named check: a validity flag and its check state.
 */
namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public interface ISingleCheckResult
    {
        string Name { get; set; }
        bool Valid { get; set; }

        VproAndPlatformCheckStateEnum State { get; set; }
    }
}
