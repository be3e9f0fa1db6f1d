/*
 * Shows the user's name and avatar and raises ShowSettings from the settings button. OnUserChanged
 * and SetUserInformation push their work onto the Dispatcher, so any thread may call them, and
 * exceptions there are discarded. GetNameIcon supplies the short text passed with the avatar bytes
 * to BytesHelper.BytesToAvatar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Intel.Alrovel.Common.Utils;
using System.Text;

namespace Intel.Alrovel.UiControls.Client.Display
{
  public partial class HeaderControl : UserControl
  {
    public event EventHandler ShowSettings;

    public HeaderControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Queues SetUserInformation, which queues again, so the UI change lands two dispatcher turns
    /// after this call.
    /// </summary>
    public void OnUserChanged(SettingsInfo settingsInfo)
    {
      Dispatcher.BeginInvoke(new Action(() =>
      {
        try
        {
          SetUserInformation(settingsInfo);
        }
        catch
        {

        }
      }));
    }

    public void SetUserInformation(SettingsInfo settingsInfo)
    {
      Dispatcher.BeginInvoke(new Action(() =>
      {
        try
        {
          UserNameTextBox.Text = settingsInfo.UserName;
          ImgAvatar.Source = BytesHelper.BytesToAvatar(settingsInfo.UserAvatar, GetNameIcon(settingsInfo.UserName, settingsInfo.Initials));

        }
        catch
        {

        }
      }));
    }

    private void OpenSettings(object sender, RoutedEventArgs e)
    {
      try
      { 
        ShowSettings?.Invoke(this, EventArgs.Empty);
      }
      catch { }
    }

    /// <summary>
    /// Explicit initials win and an empty name gives "?". Otherwise it takes the uppercased first
    /// letters of up to two space-separated words, e.g. "ada  byron king" gives "AB" and "ada"
    /// gives "A".
    /// </summary>
    private string GetNameIcon(string participantName, string initials)
    {
      try
      {
        if(!string.IsNullOrEmpty(initials))
        {
          return initials;
        }

        if(string.IsNullOrEmpty(participantName))
        {
          return "?";
        }

        var builder = new StringBuilder("");
        var names = participantName.Split(new[] { ' ' },StringSplitOptions.RemoveEmptyEntries);
        foreach (var name in names)
        {
          builder.Append(name[0].ToString().ToUpper());
          if (builder.Length == 2)
          {
            return builder.ToString();
          }
        }
        return builder.ToString();
      }
      catch
      {
        return "?"; 
      }
    }
  }
}
