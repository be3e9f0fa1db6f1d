/*
 * Holds an organization's identifier and name as two settable strings.
 */
namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Organization
    /// </summary>
    public class Organization
    {
        public string OrganizationId { get; set; }

        public string OrganizationName { get; set; }
    }
}
