/*
 * Exposes an element's visibility and its change event behind an interface.
 */
using System.Windows;

namespace Intel.Alrovel.UiControls.Wrappers
{
    public interface IPropertyVisible
    {
        event DependencyPropertyChangedEventHandler IsVisibleChanged;
        bool IsVisible { get; }
    }
}
