/*
 * Maps an organization to the visibility of its remove button and of its cannot-remove label. Both
 * methods apply the same test with opposite results, so exactly one of the two is visible for any
 * input.
 */
using System.Windows;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Theme;
using Intel.Alrovel.UiControls.Client.Display;

namespace Intel.Alrovel.UiControls.Client.Controls
{
public class OrgSelectorPresenter
{
    public Visibility GetRemoveOrgButtonVisibility(Organization organization)
    {
        if (organization == null || !organization.IsDeleteAllowed)
        {
            return Visibility.Collapsed;
        }
        else
        {
            return Visibility.Visible;
        }
    }

    public Visibility GetCannotRemoveOrgLabelVisibility(Organization organization)
    {
        // A null organization counts as not deletable, so the label shows.
        if (organization == null || !organization.IsDeleteAllowed)
        {
            return Visibility.Visible;
        }
        else
        {
            return Visibility.Collapsed;
        }
    }
}
}
