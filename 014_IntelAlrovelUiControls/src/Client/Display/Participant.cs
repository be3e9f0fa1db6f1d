namespace Intel.Alrovel.UiControls.Client.Display
{
  using System;

  /// <summary>
  /// A participant that is a part in a virtual meeting
  /// </summary>
  public class Participant
  {

    /// <summary>
    /// Gets or sets the id
    /// </summary>
    public Guid Id { get; set; }


    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the avatar, holds the image data of the avatar shown in chat
    /// </summary>
    public byte[] Avatar { get; set; }
  }
}
