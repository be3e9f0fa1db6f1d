using System;
using System.Windows.Media;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// A module button with icon, label, notification count and background. HtmlButtonClicked is a
    /// delegate property, so assigning it replaces the previous handler.
    /// </summary>
    public interface IHtmlIconView
    {
        /// <summary>
        /// Button clicked
        /// </summary>
        EventHandler HtmlButtonClicked { get; set; }

        /// <summary>
        /// Module ID
        /// </summary>
        Guid ModuleId { get; set; }

        /// <summary>
        /// Sets icon for the button
        /// </summary>
        /// <param name="imageData"></param>
        void SetIcon(byte[] imageData);

        /// <summary>
        /// Sets button name
        /// </summary>
        /// <param name="infoName"></param>
        void SetText(string infoName);

        /// <summary>
        /// Sets notification number
        /// </summary>
        /// <param name="number"></param>
        void SetNumberNotification(int number);

        /// <summary>
        /// Sets button background
        /// </summary>
        /// <param name="solidColorBrush"></param>
        void SetHtmlButtonBackground(SolidColorBrush solidColorBrush);
    }
}
