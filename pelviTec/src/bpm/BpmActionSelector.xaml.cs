/*
 * Lets the user pick one of the selected project's actions whose inputs fit a given attribute
 * list, and open it for editing. Initialize stores the input attributes and the preselected
 * action. Refresh reads both to rebuild the combo box and reselect that action, so Refresh must
 * follow Initialize for the list to reflect them. A user pick goes through the selection handler,
 * which updates the stored action and the edit link, then re-raises OnSelectionChanged to the
 * host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

using raldelio.data;
using raldelio.data.objects;

using pbl_bizLibBpm_blb.classes;
using pbl_bizLibBpm_blb.classes.actions;

using sydeVan.projects.bpm;

using pelviTec.main;


namespace pelviTec.controls.bpm
{
    public partial class BpmActionSelector : System.Windows.Controls.UserControl
    {

        public MainController MainController { get { return mMainController; } set { mMainController = value; } }
        public BpmAction SelectedAction { get { return mSelectedAction; } }
        public int SelectedActionIndex { get { return ComboBox_Actions.SelectedIndex; } }
        public bool IsEditActionAllowed { get => mIsEditActionAllowed; set => mIsEditActionAllowed = value; }
        /// <summary>
        /// Index 1 counts as custom only while IsCustomizedActionAllowed is set; with it off, the
        /// same index reads as an ordinary action.
        /// </summary>
        public bool IsSelectedActionCustom { get { return (ComboBox_Actions.SelectedIndex == 1 && IsCustomizedActionAllowed); } }
        public bool IsCustomizedActionAllowed { get { return mIsCustomizedActionAllowed; } set { mIsCustomizedActionAllowed = value; } }
        public event EventHandler OnSelectionChanged;

        private MainController mMainController;
        private bool mIsEditActionAllowed;
        /// <summary>
        /// Attributes an action must accept to be listed; replaced by Initialize and read by
        /// Refresh.
        /// </summary>
        private List<ObjectAttribute> mInputAttributes = new List<ObjectAttribute>();
        /// <summary>
        /// Action to reselect on the next Refresh; written only through Show, which clears it when
        /// there is no project.
        /// </summary>
        private BpmAction mSelectedAction = null;
        private bool mIsCustomizedActionAllowed = false;


        public BpmActionSelector() { InitializeComponent(); }
        public BpmActionSelector(MainController aMainController)
        {
            this.MainController = aMainController;
            InitializeComponent();
        }

        public void Initialize(BpmAction aAction, List<ObjectAttribute> someInputAttributes)
        {
            Image_EditAction.Visibility = System.Windows.Visibility.Visible;
            mInputAttributes = someInputAttributes;
            // Without a project the stored action stays as it was and the edit link is not
            // updated.
            if((MainController.SelectedProject == null)) return;
            Show(aAction);
        }

        public void Refresh()
        {

            // Detached during the rebuild because clearing and refilling would otherwise run the
            // handler, which casts a possibly null SelectedItem and would raise OnSelectionChanged
            // for changes the user did not make.
            ComboBox_Actions.SelectionChanged -= (ComboBox_Actions_SelectionChanged);

            ComboBox_Actions.SelectedItem = null;
            if (MainController.SelectedProject != null)
            {
                int tCount = ComboBox_Actions.Items.Count;
                // Removing index 1 Count-1 times deletes every item but the first, e.g. four items
                // need three removals to leave one.
                for (int tPos = 1; tPos < tCount; tPos++) ComboBox_Actions.Items.RemoveAt(1);

                foreach (BpmAction tAction in MainController.SelectedProject.Actions)
                {
                    // Each item keeps its action in Tag so the selection and edit handlers can
                    // read it back.
                    if (tAction.HasCompatibleInputs(mInputAttributes)) ComboBox_Actions.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = tAction.GetTitleLabel(MainController.UserPreferenceStatement.CurrentUICultureName, "*"), ToolTip = tAction.Description, Tag = tAction });
                }

                // Matches by reference against the stored action, so an action filtered out above
                // yields null.
                ComboBox_Actions.SelectedItem = ComboBox_Actions.Items.Cast<ComboBoxItem>().Where(e => e.Tag == mSelectedAction).FirstOrDefault();
                // If the stored action is not listed but custom actions are allowed, index 1 is
                // chosen instead of dropping the selection.
                if (ComboBox_Actions.SelectedItem == null &  IsCustomizedActionAllowed & mSelectedAction != null) ComboBox_Actions.SelectedIndex = 1;
            }

            // Also covers the no-project case, where the list is not rebuilt and the first item is
            // chosen.
            if (ComboBox_Actions.SelectedItem == null) ComboBox_Actions.SelectedIndex = 0;
            ComboBox_Actions.SelectionChanged += (ComboBox_Actions_SelectionChanged);

            Refresh_EditButtonVisibility();

        }

        private void Refresh_EditButtonVisibility()
        {
            TextBlock_EditAction.Visibility = IsEditActionAllowed ? Visibility.Visible : Visibility.Collapsed;
            // Editing is offered whenever an item is selected; the placeholder opens the
            // action list.
            if (ComboBox_Actions.SelectedIndex < 0)
            {
                Image_EditAction.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit_disabled.png"));
                Hyperlink_EditAction.IsEnabled = false;
            }
            else
            {
                Image_EditAction.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png"));
                Hyperlink_EditAction.IsEnabled = true;
            }
        }
        private void Show(BpmAction aAction) { if ((MainController.SelectedProject != null)) { mSelectedAction = aAction; Refresh_EditButtonVisibility(); } else { mSelectedAction = null; Refresh_EditButtonVisibility(); } }


        private void Hyperlink_EditAction_MouseEnter(object sender, EventArgs e) { ((Hyperlink)sender).TextDecorations = TextDecorations.Underline; }
        private void Hyperlink_EditAction_MouseLeave(object sender, EventArgs e) { ((Hyperlink)sender).TextDecorations = null; }
        private void Hyperlink_EditAction_Click(object sender, RoutedEventArgs e)
        {

            // An item without an action in Tag opens the general actions panel instead of one
            // action's view.
            if (((ComboBoxItem)ComboBox_Actions.SelectedItem).Tag != null)
            {
                MainController.ShowPanel("Project_Configuration_Action_View", true, true, true, true, (BpmAction)(ComboBox_Actions.SelectedItem as ComboBoxItem).Tag);
            }
            else
            {
                MainController.ShowPanel("Project_Configuration_Actions", true, true, true, true);
            }
        }
        private void ComboBox_Actions_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The Tag may be null, which Show stores as no action; listeners get the combo box as
            // sender and the original arguments.
            BpmAction tAction = (BpmAction)((ComboBoxItem)ComboBox_Actions.SelectedItem).Tag;
            Show(tAction);

            if ((OnSelectionChanged != null)) OnSelectionChanged(sender, e);
        }
    }
}
