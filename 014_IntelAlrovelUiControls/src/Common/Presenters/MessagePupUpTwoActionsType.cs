/*
 * Selects the button pair shown by a two-action message pop-up.
 */
namespace Intel.Alrovel.UiControls.Common.Presenters
{
    public enum MessagePupUpTwoActionsType
    {
        AcceptCancel,

        YesNo,
    }

}
