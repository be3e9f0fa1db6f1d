/*
 * The two button pairs a two-action popup can offer.
 */
namespace Intel.Alrovel.UiControls.Common.Presenters
{
    public enum MessagePupUpTwoActionsType
    {
        AcceptCancel = 0,
        YesNo = 1
    }
}
