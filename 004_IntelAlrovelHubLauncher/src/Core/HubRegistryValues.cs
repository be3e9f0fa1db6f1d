namespace Intel.Alrovel.HubLauncher.Core
{
    /// <summary>
    /// Value names under the hub's organization key (SOFTWARE\Intel\Intel Alrovel\Hub\{OrgId}), as
    /// the hub's device info reads them.
    /// </summary>
    public static class HubRegistryValues
    {
        public const string PairingToken = "PairingToken";
        public const string OrganizationId = "OrganizationId";
        public const string ServerUrl = "ServerUrl";
        public const string OrganizationName = "OrganizationName";
    }
}
