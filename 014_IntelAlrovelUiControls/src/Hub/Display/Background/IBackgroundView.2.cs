/*
 * Contract for a hub background view that sets its title, instructions, colours, font, image and
 * clock, and shows the PIN. It can move its instructions section to the center or to the right,
 * and it exposes its display and logging manager.
 */
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Logging;
using System.Windows.Media;

namespace Intel.Alrovel.UiControls.Hub.Display.Background
{
    public interface IBackgroundView
    {
        ILoggingManager LogManager { get; }

        void SetBackgroundUi(string title, string instructions, Brush instructionsColor, string font, Brush color, string imageUrl,
            bool isBackgroundImageStretched, bool isBackgroundClockVisible, Brush pinColor, string pin);

        void SetVisibility(bool isVisible);

        void MoveInstructionsSectionToTheCenter();

        void MoveInstructionsSectionToTheRight();

        PhysicalDisplay PhysicalDisplayInfo { get; }
    }
}
