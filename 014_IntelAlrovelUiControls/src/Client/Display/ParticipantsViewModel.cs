/*
 * A bare view model whose one flag keeps the scroll viewer unfocusable.
 */
namespace Intel.Alrovel.UiControls.Client.Display
{
    public class ParticipantsViewModel
    {
        public bool IsScrollViewerFocusable => false;

        public ParticipantsViewModel()
        {
        }
    }
}
