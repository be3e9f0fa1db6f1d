/*
 * Shows one organization in a selection list as a user control that binds to itself, with checked
 * state, display text and the organization held as dependency properties. An OrgSelectorPresenter
 * works out, from the current Tag, whether the remove button or the cannot-remove label is
 * visible. Changing Text also rewrites the remove button's automation name, and a click on that
 * button is raised as UnPairOrg.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Intel.Alrovel.UiControls.Client.Display;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.UiControls.Client.Controls
{
    public partial class OrgSelectionButton : UserControl
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked",
            typeof (bool),
            typeof (OrgSelectionButton),
            new PropertyMetadata(false));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof (string),
            typeof (OrgSelectionButton),
            new PropertyMetadata(null, OnTextPropertyChanged));

        /// <summary>
        /// The Tag property below hides the inherited Tag member, so code that holds this control
        /// as a base type reaches the base property instead.
        /// </summary>
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register(
            "Tag",
            typeof (Organization),
            typeof (OrgSelectionButton),
            new PropertyMetadata(null));
        private readonly OrgSelectorPresenter _orgSelectorPresenter;

        public OrgSelectionButton()
        {
            InitializeComponent();
            // Pointing DataContext at the control itself lets the XAML bind straight to its own
            // properties, such as the visibility getters.
            DataContext = this;
            _orgSelectorPresenter = new OrgSelectorPresenter();
        }

        public bool IsChecked
        {
            get { return (bool) GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Organization Tag
        {
            get { return (Organization) GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        /// <summary>
        /// Both values are worked out from the current Tag on every read rather than stored.
        /// </summary>
        public Visibility DisconnectButtonVisibility => _orgSelectorPresenter.GetRemoveOrgButtonVisibility((Organization)GetValue(TagProperty));
        public Visibility OrgCannotRemoveOrgLabelVisibility => _orgSelectorPresenter.GetCannotRemoveOrgLabelVisibility((Organization)GetValue(TagProperty));

        public event RoutedEventHandler UnPairOrg;

        private void UnPairOrgButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (UnPairOrg != null)
            {
                UnPairOrg(this, e);
            }
        }

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var orgSelectionButton = (OrgSelectionButton) d;
            // Fills the localized template with the new text; a null value formats as empty.
            orgSelectionButton.UnPairOrgButton.SetValue(AutomationProperties.NameProperty, string.Format(StringResources.U4_MultiOrg_MultiOrgRemoveSingleOrgButton, e.NewValue));
        }
    }
}
