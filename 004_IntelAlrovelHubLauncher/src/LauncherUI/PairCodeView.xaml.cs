/*
 * Code-behind for a view that shows a pairing code inside a localized instruction message; setting
 * PairCode queues the work on the dispatcher, so the stored code and the displayed text both
 * change only when that queued action runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.HubLauncher.LauncherUI
{
    public partial class PairCodeView
    {
        private readonly string _description;
        private string _pairCode;

        public string PairCode
        {
            get { return _pairCode; }
            set
            {
                // Reading PairCode right after setting it can still return the old value until the
                // dispatcher runs this action.
                Dispatcher?.BeginInvoke((Action)(() =>
                {
                    _pairCode = value;
                    TextBlockInitialInstructions.Text = string.Format(_description, _pairCode);
                }));
            }
        }


        public Guid DisplayViewId { get; set; }

        public PairCodeView()
        {
            InitializeComponent();
            _description = StringResources.U4_Pairing_HubPairngInstructionMessage;
        }
    }
}
