/*
 * Exposes a bindable email address that the constructor loads through the email provider,
 * scheduled via the task runner. Changes reach listeners through PropertyChanged, raised by the
 * Email setter only when the value actually differs.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Intel.Alrovel.UiControls.Providers;

namespace Intel.Alrovel.UiControls.Client.Display
{
    public class ModerationLegacyViewModel : INotifyPropertyChanged
    {
        private string _email;
        private readonly IEmailProvider _emailProvider;

        public ModerationLegacyViewModel(IEmailProvider emailProvider, ITaskRunner taskRunner)
        {
            if (taskRunner == null)
            {
                throw new ArgumentNullException("taskRunner");
            }

            _emailProvider = emailProvider ?? throw new ArgumentNullException("emailProvider");
            // Email stays null until the runner invokes the loader, so bindings should handle an
            // empty start.
            taskRunner.RunAsync(LoadEmailFromCurrentWindowsUser);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                // Ordinal comparison treats two nulls as equal, so repeated identical values raise
                // no notification.
                if (string.CompareOrdinal(value, _email) != 0)
                {
                    _email = value;
                    OnPropertyChanged();
                }
            }
        }

        private void LoadEmailFromCurrentWindowsUser()
        {
            // Assigning through the property, not the field, is what notifies listeners.
            Email = _emailProvider.GetEmail();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
