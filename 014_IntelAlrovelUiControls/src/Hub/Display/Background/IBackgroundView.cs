/*
 * Contract for a per-display background view that applies background properties together with a
 * PIN, toggles its visibility, and moves the instructions section to the center or to the right.
 */
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.UiControls.Hub.Display.Background
{
    public interface IBackgroundView
    {
        ILoggingManager LogManager { get; }
        PhysicalDisplay PhysicalDisplayInfo { get; }

        void SetBackgroundUi(BackgroundUiProperties backgroundProperties, string pin);
        void SetVisibility(bool isVisible);
        void MoveInstructionsSectionToTheCenter();
        void MoveInstructionsSectionToTheRight();
    }
}
