using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.Utilities.Helper.Static
{
    public static class WpfHelper
    {
        /// <summary>
        /// Remove the parent of the frame work element.
        /// This function is needed because some FrameworkElement throw an exception
        /// when calling <code>RemoveChild</code> because the parent is different.
        /// </summary>
        public static bool RemoveParent(FrameworkElement frameworkElement)
        {
            // Null parent means the element is already detached; false tells the caller nothing
            // was removed.
            if (frameworkElement.Parent == null)
            {
                return false;
            }

            // Panel must come first, since its children are a collection rather than a single
            // Child.
            if (frameworkElement.Parent is Panel panel)
            {
                panel.Children.Remove(frameworkElement);
                return true;
            }

            // Border derives from Decorator, so this check is redundant with the next but
            // harmless.
            if (frameworkElement.Parent is Border border)
            {
                border.Child = null;
                return true;
            }

            if (frameworkElement.Parent is Decorator decorator)
            {
                decorator.Child = null;
                return true;
            }

            if (frameworkElement.Parent is ContentPresenter presenter)
            {
                presenter.Content = null;
                return true;
            }

            // Any other parent type is left untouched and reported as false.
            if (!(frameworkElement.Parent is ContentControl control))
            {
                return false;
            }

            control.Content = null;
            return true;
        }
    }
}
