/*
 * Groups three string constants naming hub manifest settings, each value equal to its constant
 * name without the Name suffix.
 */
namespace Intel.Alrovel.Windows.Core.Configuration.Hub
{
   public class HubManifestSettings
   {
        public const string SessionPreviewStatusName = "SessionPreviewStatus";
        public const string ModerationModeName = "ModerationMode";
        public const string AllowLockedSessionResetName = "AllowLockedSessionReset";
   }
}
