/*
 * Reads and writes the client's UserInfo as a binary-serialized file under the roaming application
 * data folder, and picks a display name for the current user. Reads go through the
 * ConfigurationFile property, which loads the file on every access and yields null on any failure.
 * Both Try methods create the folder if needed and write the file; on failure they log and return
 * false. The default-values variant first replaces the name, initials and avatar.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Reflection;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Utils;
using Environment = System.Environment;

namespace Intel.Alrovel.Windows.Core.Context.Client
{
    public static class ClientConfigurationFile
    {
        private static readonly string ConfigFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AlrovelConfig");
        private static readonly string FullConfigFileName = Path.Combine(ConfigFolder, "4_0ClientConfig.xml");
        private static readonly string DefaultUserInitials = string.Empty;
        private static readonly AlrovelImage DefaultUserAvatar = null;

        /// <summary>
        /// Not cached: every access reads and deserializes the file again.
        /// </summary>
        public static UserInfo ConfigurationFile => LoadConfigurationFile();

        public static bool TryUpdateConfigurationFile(UserInfo userInfo)
        {
            try
            {
                if (!Directory.Exists(ConfigFolder))
                {
                    Directory.CreateDirectory(ConfigFolder);
                }

                CreateConfigFile(userInfo);

                return true;
            }
            catch (Exception ex)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(typeof(ClientConfigurationFile).Name, "Unable to update Client's config file. Full-path: " + FullConfigFileName, ex);

                return false;
            }
        }

        public static bool TryUpdateConfigurationFileToDefaultValues(UserInfo supportUserInfo = null)
        {
            try
            {
                if (!Directory.Exists(ConfigFolder))
                {
                    Directory.CreateDirectory(ConfigFolder);
                }

                var fullyPopulatedUserInfo = SetDefaultValues(supportUserInfo);

                CreateConfigFile(fullyPopulatedUserInfo);

                return true;
            }
            catch (Exception ex)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(typeof(ClientConfigurationFile).Name, "Unable to update Client's config file with default values. Full-path: " + FullConfigFileName, ex);

                return false;
            }
        }

        /// <summary>
        /// Falls back in order: directory display name, Windows account name, directory email
        /// address, and finally the machine name. Any exception during the lookups is swallowed, so
        /// the machine name covers whatever stays empty.
        /// </summary>
        public static string GetNameToShow()
        {
            var name = string.Empty;
            try
            {
                name = UserPrincipal.Current.DisplayName;
                if (string.IsNullOrEmpty(name))
                {
                    name = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                    if (string.IsNullOrEmpty(name))
                    {
                        name = UserPrincipal.Current?.EmailAddress;
                    }
                }
            }
            catch
            {
            }

            if (string.IsNullOrEmpty(name))
            {
                name = System.Environment.MachineName;
            }

            return name;
        }

        //
        // Utilities methods
        //
        private static void CreateConfigFile(UserInfo userInfo)
        {
            // Logs and rethrows, so the calling Try method also sees the failure and logs it again
            // with its own message.
            try
            {
                byte[] bytes = BytesHelper.ToBytes(userInfo);
                File.WriteAllBytes(FullConfigFileName, bytes);
            }
            catch (Exception ex)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(typeof(ClientConfigurationFile).Name, "Unable to create Client's config file in device. Full-path: " + FullConfigFileName, ex);
                throw;
            }
        }

        private static UserInfo LoadConfigurationFile()
        {
            try
            {
                var data = File.ReadAllBytes(FullConfigFileName);

                var config = BytesHelper.FromBytes(data, typeof (UserInfo)) as UserInfo;
                // The version is stamped from the running entry assembly, not read from the file.
                // A missing file, a failed deserialization or a non-UserInfo result all end in the
                // catch and return null.
                config.AlrovelVersion = Assembly.GetEntryAssembly().GetName().Version;

                return config;
            }
            catch (Exception ex)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(typeof(ClientConfigurationFile).Name, "Unable to load Client's config file. Full-path: " + FullConfigFileName, ex);
                return null;
            }
        }

        private static UserInfo SetDefaultValues(UserInfo toUpdateUserInfo)
        {
            // Works on Clone of the given info, or on a new UserInfo when none is given. It then
            // overwrites name, initials and avatar; other fields keep the values they came with.
            var userInfo = toUpdateUserInfo?.Clone() ?? new UserInfo();

            userInfo.Name = GetNameToShow();
            userInfo.Initials = DefaultUserInitials;
            userInfo.Avatar = DefaultUserAvatar;

            return userInfo;
        }
    }
}
