namespace Intel.Alrovel.UiControls.Common
{
    /// <summary>
    /// Spinner shown while a connection or a preview is loading; it turns for as long as it is loaded.
    /// </summary>
    public partial class CircularProgressBar
    {
        public CircularProgressBar()
        {
            InitializeComponent();
        }
    }
}
