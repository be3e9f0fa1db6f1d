/*
 * Button view behind IHtmlIconView: a caller sets its icon from image bytes, its caption, a
 * notification count and background, and receives clicks through the HtmlButtonClicked delegate.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Intel.Alrovel.UiControls.Client.Display
{
  /// <summary>
  /// Interaction logic for HtmlIcon.xaml
  /// </summary>
  public partial class HtmlIcon : UserControl, IHtmlIconView
  {
    public EventHandler HtmlButtonClicked { get; set; }
    public Guid ModuleId { get; set; }

    public HtmlIcon()
    {
      InitializeComponent();
    }

    public void SetIcon(byte[] imageData)
    {
      // Null bytes leave the current icon unchanged.
      if (imageData == null)
      {
        return;
      }

      using (var ms = new MemoryStream(imageData))
      {
        // OnLoad decodes the whole image now, which is needed because the using block disposes the
        // stream before rendering.
        var decoder = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        imgIcon.Source = decoder;
      }

      
    }

    public void SetText(string infoName)
    {
      txtInfoName.Text = infoName;
    }

    public void SetNumberNotification(int number)
    {
      HtmlNumberCircle.SetNumberNotification(number);
    }

    public void SetHtmlButtonBackground(SolidColorBrush solidColorBrush)
    {
      HtmlButton.Background = solidColorBrush;
    }

    private void HtmlButton_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        // With no handler assigned, Invoke throws and the catch turns the click into a no-op.
        HtmlButtonClicked.Invoke(this, EventArgs.Empty);
      }
      catch
      { }
    }
  }
}
