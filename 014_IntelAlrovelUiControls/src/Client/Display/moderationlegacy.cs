namespace Intel.Alrovel.UiControls.Client.Display
{
  using System;
  using System.Net.Mail;
  using System.Windows;
  using System.Windows.Controls;

  using Intel.Alrovel.UiControls.Providers;

  /// <summary>
  /// The moderation legacy.
  /// </summary>
  public partial class ModerationLegacy : UserControl
  {
    /// <summary>
    /// Occurs when request accepted.
    /// </summary>
    public event EventHandler<string> RequestAccepted;

    /// <summary>
    /// Occurs when request cancel.
    /// </summary>
    public event EventHandler RequestCancel;

    /// <summary>
    /// Gets or sets a value indicating whether submit was clicked.
    /// </summary>
    public bool SubmitWasClicked { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ModerationLegacy"/> class.
    /// </summary>
    public ModerationLegacy() {
        this.InitializeComponent();
        var viewModel = new ModerationLegacyViewModel(
          new AdEmailProvider(),
          new TaskRunner());
        this.DataContext = viewModel;
    }

  /// <summary>
  /// The btn cancel click.
  /// </summary>
  /// <param name="sender">
  /// The sender.
  /// </param>
  /// <param name="e">
  /// The e.
  /// </param>
  private void BtnCancel_Click(object sender, RoutedEventArgs e) {
      // RequestCancel is raised with null event args.
      this.RequestCancel?.Invoke(
          this,
          null);
  }

    /// <summary>
    /// The btn submit click.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The e.
    /// </param>

    private void BtnSubmit_Click(object sender, RoutedEventArgs e) {
      // Listeners receive the raw text as typed. SubmitWasClicked is set only after the handlers
      // return, so they still read false.
      this.RequestAccepted?.Invoke(
          this,
          this.TxtEMail.Text);
      
      this.SubmitWasClicked = true;

    }

    /// <summary>
    /// The txt e mail_ text changed.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The e.
    /// </param>
    private void TxtEMail_TextChanged(object sender, TextChangedEventArgs e) {
        // The submit button is enabled only when MailAddress accepts the text. Empty or malformed
        // input throws and disables it.
        try {
          var mail = new MailAddress(this.TxtEMail.Text);
          this.BtnSubmit.IsEnabled = true;
        }
        catch {
          this.BtnSubmit.IsEnabled = false;
        }
    }
  }
}
