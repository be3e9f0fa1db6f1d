/*
 * Builds a localized privacy-statement text with a clickable https link, plus yes/no buttons that
 * raise Positive or Negative without closing the window. The URL and description come from the
 * library's string resources. If any step fails validation or throws, the description stays as
 * built so far and the window still shows.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using Intel.Alrovel.UiControls.Client.Connection;

namespace Intel.Alrovel.UiControls.Common.PopUps
{
    /// <summary>
    ///     Interaction logic for PrivacyStatementPopUp.xaml
    /// </summary>
    public partial class PrivacyStatementPopUp
    {
        private string _privacyUrl;

        public PrivacyStatementPopUp()
        {
            InitializeComponent();
            BuildTextDescription();
        }

        private void BuildTextDescription()
        {
            try
            {
                var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                var assembly = typeof(RangerConnection).Assembly;
                var resourceManager = new System.Resources.ResourceManager("Intel.Alrovel.UiControls.Lang.StringResources", assembly);

                // The fallback URL is used only when the resource is missing. An empty resource
                // value ends the build here.
                var privacyStatementUrl = resourceManager.GetString("U4_PrivacyStatement_Url", culture) ?? "https://www.vendor.example/privacy";
                if (String.IsNullOrWhiteSpace(privacyStatementUrl))
                    return;

                _privacyUrl = privacyStatementUrl.Contains("https://") ? privacyStatementUrl : "https://" + privacyStatementUrl;
                if (!ValidateHttpsUri(_privacyUrl))
                    return;

                var description = resourceManager.GetString("U4_PrivacyStatement_Description", culture);
                if (String.IsNullOrWhiteSpace(description) || !description.Contains("{0}"))
                    return;

                // Splits around the first "{" and the first "}": "See {0} for details" gives part1
                // "See ", the link, and part2 " for details".
                var startText = description.IndexOf("{", StringComparison.OrdinalIgnoreCase);
                var part1 = description.Substring(0, startText);
                Description.Inlines.Add(part1);

                var hyperlink = SetHyperlink();

                startText = description.IndexOf("}", StringComparison.OrdinalIgnoreCase) + 1;
                // A closing brace at the very end means there is no trailing text, so part1
                // (already added) plus the link completes the description.
                if (startText >= description.Length)
                {
                    Description.Inlines.Add(hyperlink);
                    return;
                }

                var part2 = description.Substring(startText);
                // Clears the part1 added above so the three pieces are not duplicated.
                Description.Inlines.Clear();

                Description.Inlines.Add(part1);
                Description.Inlines.Add(hyperlink);
                Description.Inlines.Add(part2);
            }
            catch
            {
            }
        }

        private Hyperlink SetHyperlink()
        {
            var hyperlink = new Hyperlink
            {
                NavigateUri = new Uri(_privacyUrl),
                Inlines = { _privacyUrl },
            };
            hyperlink.RequestNavigate += Hyperlink_RequestNavigate;

            return hyperlink;
        }

        private bool ValidateHttpsUri(string uri)
        {
            if (Uri.TryCreate(uri, UriKind.Absolute, out var parsedUri) && parsedUri.Scheme == Uri.UriSchemeHttps)
                return true;

            return false;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Opens the stored URL rather than e.Uri, and ignores any failure to start it.
                Process.Start(_privacyUrl);
            }
            catch
            {
            }
        }

        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            Positive?.Invoke(this, EventArgs.Empty);
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            Negative?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Positive;
        public event EventHandler Negative;
    }
}
