/*
 * Holds the core property key for the user's preview-support setting.
 */
namespace Intel.Alrovel.Windows.Core.Configuration.Hub
{
   public class ClientManifestSettings
   {
        public const string UserSupportsPreviewName = "UserSupportsPreview";
   }
}
