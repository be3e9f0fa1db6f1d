/*
 * Decides whether the remove-all-organizations button shows: Visible when the list holds at least
 * one organization whose IsDeleteAllowed is true, Collapsed when the list is null, empty, or has
 * none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Intel.Alrovel.ClientLauncher.Core;
using Intel.Alrovel.UiControls.Client.Display;

namespace Intel.Alrovel.ClientLauncher.LauncherUI
{
    public class LauncherUiPresenter
    {
        public Visibility GetRemoveAllOrgsButtonVisibility(List<Organization> organization)
        {
            Visibility removeAllOrgsButtonVisibility = Visibility.Collapsed;
            if (organization != null && organization.Any(org => org.IsDeleteAllowed))
            {
                removeAllOrgsButtonVisibility = Visibility.Visible;
            }

            return removeAllOrgsButtonVisibility;
        }
    }
}
