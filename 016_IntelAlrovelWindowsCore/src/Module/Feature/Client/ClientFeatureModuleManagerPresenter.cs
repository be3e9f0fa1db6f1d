/*
 * Creates HtmlIcon controls behind the IHtmlIconView interface, and turns such views back into WPF
 * FrameworkElements so they can be placed in a layout.
 */
using System.Windows;
using Intel.Alrovel.UiControls.Client.Display;

namespace Intel.Alrovel.Windows.Core.Module.Feature.Client
{
    public class ClientFeatureModuleManagerPresenter : IClientFeatureModuleManagerPresenter
    {
        public IHtmlIconView GetHtmlIconView()
        {
            return new HtmlIcon();
        }

        public FrameworkElement ToFrameworkElement(IHtmlIconView htmlIconView)
        {
            if (htmlIconView is HtmlIcon controlHtmlIconView)
                return controlHtmlIconView;
            // Any other IHtmlIconView implementation, or null, yields null.
            return null;
        }
    }
}
