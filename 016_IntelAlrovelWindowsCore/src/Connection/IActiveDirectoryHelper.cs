using Intel.Alrovel.Common.Context;
using System;
using System.DirectoryServices.AccountManagement;
using System.Threading.Tasks;

namespace Intel.Alrovel.Windows.Core.Connection
{
    /// <summary>
    /// Used to manage Active Directory OUs
    /// </summary>
    public interface IActiveDirectoryHelper
    {
        /// <summary>
        /// Gets the name of the logged in user in Active Directory or the locally logged in user if active directory is not available
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the email of the currently logged in user in active directory
        /// </summary>
        string Email { get; }

        /// <summary>
        /// Get the OU for the current machine.
        /// Only works with a local admin log on.
        /// If logged on user is not admin, returns an empty string.
        /// </summary>
        /// <returns>Autodetected OU string for this machine</returns>
        string GetOrgUnitFromMachineName();

        /// <summary>
        /// Retrieves the name of the moderator asynchronously
        /// Triggers <see cref="NameLoaded"/> when the name was loaded
        /// </summary>
        Task LoadNameAsync();

        /// <summary>
        /// Retrieves the email of the moderator asynchronously
        /// Triggers <see cref="EmailLoaded"/> when the email was loaded
        /// </summary>
        /// <returns></returns>
        Task LoadEmailAsync();

        /// <summary>
        /// Raised when the email has been loaded
        /// </summary>
        event EventHandler EmailLoaded;

        /// <summary>
        /// Raised when the name has been loaded
        /// </summary>
        event EventHandler NameLoaded;
    }


}
