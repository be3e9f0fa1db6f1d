namespace Intel.Alrovel.UiControls.Client.Display
{

  /// <summary>
  /// The organization.
  /// </summary>
  public class Organization
  {
    /// <summary>
    /// Any string, including null, is accepted. No format or uniqueness is enforced here.
    /// </summary>
    public string OrganizationId { get; set; }


    /// <summary>
    /// Gets or sets the organization name.
    /// </summary>
    public string OrganizationName { get; set; }


    public bool IsDeleteAllowed { get; set; }
  }
}
