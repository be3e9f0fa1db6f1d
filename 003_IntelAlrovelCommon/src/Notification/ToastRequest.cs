namespace Intel.Alrovel.Common.Notification
{
    /// <summary>
    /// A toast notification to show; Title is required, Icon holds icon file bytes (null: the
    /// application's own icon).
    /// </summary>
    public class ToastRequest
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public byte[] Icon { get; set; }
    }
}
