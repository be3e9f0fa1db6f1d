using System.Windows;
using Intel.Alrovel.UiControls.Client.Display;

namespace Intel.Alrovel.Windows.Core.Module.Feature.Client
{
    /// <summary>
    /// Interface to convert from color format to colour format
    /// </summary>
    public interface IClientFeatureModuleManagerPresenter
    {
        /// <summary>
        /// Gets the Client Html Icon Colour View Model
        /// </summary>
        /// <returns></returns>
        IHtmlIconView GetHtmlIconView();

        /// <summary>
        /// Transforms the Model from the user interface context to the representation model for this 
        /// plugin assembly context.
        /// </summary>
        /// <param name="htmlIconView">the icon</param>
        /// <returns>the user control created.</returns>
        FrameworkElement ToFrameworkElement(IHtmlIconView htmlIconView);
    }
}
