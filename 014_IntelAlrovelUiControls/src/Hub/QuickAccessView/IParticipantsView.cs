/*
 * Contract for a participants table view; unlike the presenter, adding a participant here also
 * takes an icon size and margin, and the table's dimensions are settable.
 */
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.UiControls.Hub.QuickAccessView
{

    public interface IParticipantsView
    {
        int ParticipantsCount { get; }

        double ParticipantsTableHeight { get; set; }
        double ParticipantsTableWidth { get; set; }
        void AddParticipant(UserInfo userInfo, int sizeIcon, double marginIcon);

        void RemoveParticipant(UserInfo userInfo);
    }
}
