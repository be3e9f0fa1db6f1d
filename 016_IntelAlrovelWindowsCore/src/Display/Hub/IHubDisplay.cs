/*
 * Controls hub displays: checks and wakes the screen, lists and deallocates display views, shows
 * toast messages with an image, returns a display's image, and opens or closes menus.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Display.Hub;

namespace Intel.Alrovel.Windows.Core.Display.Hub
{
    public interface IHubDisplay
    {
        /// <summary>
        /// Raised with DisplayViewEventArgs when a display is deallocated.
        /// </summary>
        event EventHandler<DisplayViewEventArgs> OnDisplayDeallocated;

        bool IsDisplayOn();
        void WakeDisplay();
        List<DisplayView> GetAllAllocatedDisplays();
        void DeallocateDisplay(Guid id);
        void ShowToastMessage(string message, int messageDisplayTime, BitmapImage image);
        void ResetDisplays();
        AlrovelImage GetDisplayImage(PhysicalDisplay display);
        void OpenMenu(HubDisplayMenuView menuView);
        void CloseMenu();
    }
}
