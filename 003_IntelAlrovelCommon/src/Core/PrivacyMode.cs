namespace Intel.Alrovel.Common.Core
{
    /// <summary>
    /// Explicit values keep stored or transmitted settings stable.
    /// </summary>
    public enum PrivacyMode
    {
        // Each alias is placed so that ToString still gives its member's own name.
        Everything = CollectAndForward,
        CollectAndForward = 0,
        ThirdPartiesEnabled = CollectAndForward,
        PrivacyBasic = Collect,
        Collect = 1,
        DoNotCollect = 2,
        Disabled = DoNotCollect,
        PromptUser = 3,
        Enabled = PromptUser, // collection follows the user's answer to the privacy statement
        UserDecision = PromptUser
    }
}
