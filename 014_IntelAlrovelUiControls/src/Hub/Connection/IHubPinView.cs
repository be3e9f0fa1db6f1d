/*
 * Contract for a view that shows a PIN for one physical display: a loading state, the PIN text,
 * its color and its size.
 */
using Intel.Alrovel.Common.Display;

namespace Intel.Alrovel.UiControls.Hub.Connection
{
    public interface IHubPinView
    {
        PhysicalDisplay PhysicalDisplay { get; }
        bool IsRangerPinSizeSet { get; }
        void SetPinLoading();
        void SetPin(string pin);
        void SetPinColor(string pinColor);
        void SetDefaultPinSize(byte pinSize);
        void SetPinSize(byte pinSize, int displayHeight);
        void SetPinSize(byte pinSize);
    }
}
