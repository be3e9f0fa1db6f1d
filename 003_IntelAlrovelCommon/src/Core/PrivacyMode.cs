namespace Intel.Alrovel.Common.Core
{
    /// <summary>
    /// Explicit values keep stored or transmitted settings stable.
    /// </summary>
    public enum PrivacyMode
    {
        CollectAndForward = 0,
        Collect = 1,
        DoNotCollect = 2,
        PromptUser = 3
    }
}
