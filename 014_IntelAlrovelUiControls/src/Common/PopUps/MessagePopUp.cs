using Intel.Alrovel.UiControls.Hub.VproAndPlatformCheck;

namespace Intel.Alrovel.UiControls.Common.PopUps
{
    /// <summary>
    /// The OK pop-up of MessagePopUpPresenter: the MessagesPopUp window, with the message first and the subject second.
    /// </summary>
    public class MessagePopUp : MessagesPopUp
    {
        public MessagePopUp(string message) : base(message)
        {
        }

        public MessagePopUp(string message, string subject) : base(subject, message)
        {
        }
    }
}
