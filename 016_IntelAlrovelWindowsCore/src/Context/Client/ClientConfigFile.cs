/*
 * Resets the client's stored user profile to defaults and writes it to disk.
 * TryUpdateConfigurationFileToDefaultValues makes sure the folder exists, applies defaults through
 * SetDefaultValues, then serializes and writes through CreateConfigFile. Any failure along that
 * path is logged and reported as false rather than thrown. The display name is read from the
 * injected ISystemUserName at call time, so it is whatever name that object holds at that moment.
 */
namespace Intel.Alrovel.Windows.Core.Context.Client
{
    using Common.Core;
    using Common.Display;
    using Common.Logging;
    using Utilities.Helper;
    using System;
    using System.IO;

    /// <summary>
    /// Writes the client's user profile to a per-user file:
    /// %AppData%\AlrovelConfig\4_0ClientConfig.xml.
    /// </summary>
    public class ClientConfigFile : IClientConfigFile
    {
        private ILoggingManager LoggingManager { get; }
        private IFileHelper FileHelper { get; }
        private IBytesHelper BytesHelper { get; }
        private ISystemUserName SystemUserName { get; }
        private IDirectoryHelper DirectoryHelper { get; }
        /// <summary>
        /// Built from the static ConfigFolder, which the runtime initializes before any instance
        /// field, so the full path is ready when the constructor runs.
        /// </summary>
        private readonly string _fullConfigFileName = Path.Combine(ConfigFolder, "4_0ClientConfig.xml");
        private readonly string _defaultUserInitials = string.Empty;
        private readonly AlrovelImage _defaultUserAvatar = null;

        private static readonly string ConfigFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AlrovelConfig");

        public ClientConfigFile(ILoggingManager loggingManager, IFileHelper fileHelper, IBytesHelper bytesHelper, ISystemUserName systemUserName, IDirectoryHelper directoryHelper)
        {
            LoggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            FileHelper = fileHelper ?? throw new ArgumentNullException(nameof(fileHelper));
            BytesHelper = bytesHelper ?? throw new ArgumentNullException(nameof(bytesHelper));
            SystemUserName = systemUserName ?? throw new ArgumentNullException(nameof(systemUserName));
            DirectoryHelper = directoryHelper ?? throw new ArgumentNullException(nameof(directoryHelper));
        }

        /// <summary>
        /// Returns true only after the file has been written. On false, restoredUserInfo is the
        /// fresh UserInfo if the failure came before SetDefaultValues returned, or the defaulted
        /// copy if the write failed.
        /// </summary>
        public bool TryUpdateConfigurationFileToDefaultValues(UserInfo userInfoToRestore, out UserInfo restoredUserInfo)
        {
            restoredUserInfo = new UserInfo();

            try
            {
                if (!DirectoryHelper.Exists(ConfigFolder))
                {
                    DirectoryHelper.CreateDirectory(ConfigFolder);
                }

                // Defaults are applied to the result of Clone, not assigned to the caller's
                // argument; a null argument falls back to the empty UserInfo created above.
                restoredUserInfo = SetDefaultValues(userInfoToRestore?.Clone() ?? restoredUserInfo);

                CreateConfigFile(restoredUserInfo);

                return true;
            }
            catch (Exception exception)
            {
                LoggingManager.LogException(nameof(ClientConfigFile), $"Unable to update Client's config file with default values. Full-path: {_fullConfigFileName}", exception);

                return false;
            }
        }

        /// <summary>
        /// Mutates and returns the same instance: the name comes from the system user name, the
        /// initials are set empty and the avatar is set to null.
        /// </summary>
        private UserInfo SetDefaultValues(UserInfo defaultUserInfo)
        {
            defaultUserInfo.Name = SystemUserName.Name;

            defaultUserInfo.Initials = _defaultUserInitials;

            defaultUserInfo.Avatar = _defaultUserAvatar;

            return defaultUserInfo;
        }

        private void CreateConfigFile(UserInfo userInfo)
        {
            try
            {
                byte[] serializedUserInfo = BytesHelper.ToBytes(userInfo);

                FileHelper.WriteAllBytes(_fullConfigFileName, serializedUserInfo);
            }
            catch (Exception exception)
            {
                LoggingManager.LogException(nameof(ClientConfigFile), $"Unable to create Client's config file in device. Full-path: {_fullConfigFileName}", exception);
                // Rethrows after logging, so a write failure is logged twice: once here and once
                // by the caller, which then returns false.
                throw;
            }
        }
    }
}
