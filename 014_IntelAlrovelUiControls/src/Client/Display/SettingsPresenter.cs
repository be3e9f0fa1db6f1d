/*
 * Shows the remove-all button only when the list is non-null and at least one organization allows
 * deletion. A null or empty list gives Collapsed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Intel.Alrovel.UiControls.Client.Display
{
public class SettingsPresenter
{
    public Visibility GetRemoveAllOrgsButtonVisibility(List<Organization> organizations)
    {
        var visibility = Visibility.Collapsed;
        if (organizations != null)
        {
            if (organizations.Any(org => org.IsDeleteAllowed))
            {
                visibility = Visibility.Visible;
            }
        }

        return visibility;
    }
}
}
