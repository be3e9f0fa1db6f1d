/*
 * Carries the settings SetBackgroundUi applies together: title and instruction text with their
 * brushes and font, the background brush, the image URL, and the stretch and clock flags.
 */
namespace Intel.Alrovel.UiControls.Hub.Display.Background
{
    using System.Windows.Media;

    public class BackgroundUiProperties
    {
        public string Title { get; set; }
        public string Instructions { get; set; }
        public Brush InstructionsColor { get; set; }
        public string Font { get; set; }
        public Brush Color { get; set; }
        public string ImageUrl { get; set; }
        public bool IsBackgroundImageStretched { get; set; }
        public bool IsBackgroundClockVisible { get; set; }
        public Brush PinColor { get; set;}


    }
}
