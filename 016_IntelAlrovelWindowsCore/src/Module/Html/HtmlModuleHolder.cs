/*
 * Groups what the host keeps for one HTML module: its info, a load flag, the browser control, the
 * icon, the script bridge and two display views. All are plain settable properties with no checks
 * of their own. ToString gives a multi-line diagnostic dump.
 */
namespace Intel.Alrovel.Windows.Core.Module.Html
{
    using System;
    using Intel.Alrovel.Common.Display.Client;
    using Intel.Alrovel.Common.Module.Common;
    using Intel.Alrovel.UiControls.Client.Display;
    using Intel.Alrovel.UiControls.Common;

    public class HtmlModuleHolder
    {
        public bool IsLoaded { get; set; }

        public ModuleFullInfo Information { get; set; }

        public HtmlModuleHolderControl BrowserControl { get; set; }

        public IHtmlIconView HtmlIcon { get; set; }

        public JsLibrary JsLibrary { get; set; }

        public ClientDisplayView ButtonView { get; set; }

        public ClientDisplayView WebBrowserView { get; set; }

        /// <summary>
        /// Information and IsLoaded are printed by value, but the five object references are
        /// printed only as True or False for whether they are set. For example, a holder with only
        /// a browser control prints "Has BrowserControl: True" and False for the other four.
        /// </summary>
        public override string ToString()
        {
            var result = GetType().Name + Environment.NewLine;
            result += $"{nameof(this.Information)}: {this.Information}{Environment.NewLine}";
            result += $"{nameof(this.IsLoaded)}: {this.IsLoaded}{Environment.NewLine}";
            result += $"Has {nameof(this.BrowserControl)}: {this.BrowserControl != null}{Environment.NewLine}";
            result += $"Has {nameof(this.HtmlIcon)}: {this.HtmlIcon != null}{Environment.NewLine}";
            result += $"Has {nameof(this.JsLibrary)}: {this.JsLibrary != null}{Environment.NewLine}";
            result += $"Has {nameof(this.ButtonView)}: {this.ButtonView != null}{Environment.NewLine}";
            result += $"Has {nameof(this.WebBrowserView)}: {this.WebBrowserView != null}{Environment.NewLine}";

            return result;
        }
    }
}
