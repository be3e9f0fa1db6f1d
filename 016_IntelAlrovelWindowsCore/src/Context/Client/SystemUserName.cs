/*
 * Keeps a display name for the current user and raises NameUpdated when that name changes. It
 * starts with the machine name. It then recomputes each time the directory helper reports a loaded
 * name or email, preferring the directory name, then the email, then the machine name again.
 * Handlers run through SafeInvokeAsync, and their tasks are kept in NameUpdatedHandlersTasks for
 * callers that need to await them.
 */
namespace Intel.Alrovel.Windows.Core.Context.Client
{
    using Common.Logging;
    using Connection;
    using Utilities.Extension;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Intel.Alrovel.Utilities.Wrappers;

    public class SystemUserName : ISystemUserName
    {
        public event EventHandler NameUpdated;
        public string Name { get; private set; }
        /// <summary>
        /// Null until the name first changes. After that it holds the tasks from the latest
        /// notification, or an empty collection if nothing was subscribed.
        /// </summary>
        public Collection<Task> NameUpdatedHandlersTasks { get; private set; }

        private IActiveDirectoryHelper ActiveDirectoryHelper { get; }
        private ILoggingManager LoggingManager { get; }
        private IEnvironmentWrapper EnvironmentWrapper { get; }


        public SystemUserName(IActiveDirectoryHelper activeDirectoryHelper, ILoggingManager loggingManager, IEnvironmentWrapper environmentWrapper)
        {
            ActiveDirectoryHelper = activeDirectoryHelper ?? throw new 
                                    ArgumentNullException(nameof(activeDirectoryHelper));
            LoggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            EnvironmentWrapper = environmentWrapper ?? throw new ArgumentNullException(nameof(environmentWrapper));
            Name = EnvironmentWrapper.MachineName;
            activeDirectoryHelper.NameLoaded += OnNameLoaded;
            activeDirectoryHelper.EmailLoaded += OnEmailLoaded;
        }

        private void OnNameLoaded(object o, EventArgs args)
        {
            GetNameToShow();
        }

        private void OnEmailLoaded(object o, EventArgs args)
        {
            GetNameToShow();
        }

        /// <summary>
        /// Example: Name is the machine name, the directory name is empty and the email is set, so
        /// Name becomes the email, the change is logged and NameUpdated fires. A second event with
        /// the same data leaves Name equal to the earlier value, and the method returns early
        /// without logging or raising anything.
        /// </summary>
        private void GetNameToShow()
        {
            var name = Name;

            if (!string.IsNullOrEmpty(ActiveDirectoryHelper.Name))
            {
                Name = ActiveDirectoryHelper.Name;
            }
            else if (!string.IsNullOrEmpty(ActiveDirectoryHelper.Email))
            {
                Name = ActiveDirectoryHelper.Email;
            }
            else
            {
                Name = EnvironmentWrapper.MachineName;
            }

            if (name == Name) return;
            LoggingManager.LogMessage(LogLevel.Verbose, GetType().Name, $"GetNameToShow, Name set from {name} to {Name}.");
            NameUpdatedHandlersTasks = NameUpdated?.SafeInvokeAsync(this, EventArgs.Empty,
                                          exception => LoggingManager.LogException(nameof(SystemUserName),
                                          $"GetNameToShow, invoking NameUpdated", exception)) ?? new Collection<System.Threading.Tasks.Task>();
        }
    }
}
