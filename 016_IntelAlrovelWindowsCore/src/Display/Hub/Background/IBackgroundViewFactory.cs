/*
 * Creates a background view for a physical display, keeps a collection of the views it has
 * created, and converts a view into a WPF FrameworkElement that can be placed in a visual tree.
 */
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.UiControls.Hub.Display.Background;
using System.Windows;

namespace Intel.Alrovel.Windows.Core.Display.Hub.Background
{
    public interface IBackgroundViewFactory
    {
        ILoggingManager LogManager { get; }
        Collection<IBackgroundView> CreatedBackgroundViews { get; }
        IBackgroundView Create(PhysicalDisplay physicalDisplay);
        FrameworkElement ToFrameworkElement(IBackgroundView backgroundView);
    }
}
