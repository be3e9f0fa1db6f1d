/*
 * Folder name under which KPI log records are cached.
 */
namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Kpi
{
    public static class KpiFolderNameConstants
    {
        public const string KpiFolderName = "AlrovelKpiLog";
    }
}
