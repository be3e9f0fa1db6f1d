/*
 * Outcome of loading and running one plugin file; it starts unnamed, invalid and in state None
 * until the manager fills it in.
 */
using Intel.Alrovel.Windows.Core.VproAndPlatformCheck;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public class SingleCheckResult : ISingleCheckResult
    {
        public string Name { get; set; }
        public bool Valid { get; set; }
        public VproAndPlatformCheckStateEnum State { get; set; }

        public SingleCheckResult()
        {
            Name = null;
            Valid = false;
            State = VproAndPlatformCheckStateEnum.None;
        }
    }
}
