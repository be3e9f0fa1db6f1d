/*
 * Contract for adding and removing participants, each identified by a UserInfo.
 */
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.UiControls.Hub.QuickAccessView
{
    public interface IParticipantsPresenter
    {
        void AddParticipant(UserInfo userInfo);

        void RemoveParticipant(UserInfo userInfo);
    }
}
