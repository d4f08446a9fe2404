/*
 * A WPF user control that lets the user pick one action profile of a BPM action profile statement
 * from a combo box, add a profile cloned from the statement's action, delete one, or rename the
 * selected one in an inline form box. The combo box keeps its first item as a fixed entry and
 * fills the rest from the statement's profiles, showing only those compatible with the input
 * attributes given to Initialize. The private selectedActionProfile field is the shared state: the
 * handlers set it through the updateActionProfileSelector overload that takes a profile, and
 * Refresh then rebuilds the list around it and updates the hyperlink and image states. Adding,
 * deleting and combo box changes raise OnSelectionChanged, and edits or deletions mark the
 * selected project as updated.
 */
using pelviTec.main;
using pbl_bizLibBpm_blb.classes.actions;
using static zallelor_winControls_wdl.controls.databind.forms.viewers.FormBoxAttributeViewer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using raldelio.data.objects;
using pbl_bizLibFormsGrids_blb.classes.forms;
using raldelio.data.controls;
using pbl_bizLibSession_blb.classes;
using raldelio.system.tracking;
using sydeVan.projects.bpm;
using zallelor_winControls_wdl.controls.databind.forms;
using System.Windows.Threading;
using cor_runtime_wdl.data;
using pbl_bizLibEcm_blb.classes.documents;
using System.Windows.Shell;
using sydeVan.projects.bpm_ecm;
using pelviTec.controls.information;

namespace pelviTec.controls.bpm
{
    /// <summary>
    /// Interaction logic for BpmActionProfileSelector.xaml
    /// </summary>
    public partial class BpmActionProfileSelector : UserControl
    {
        public MainController MainController { get; set; }
        /// <summary>
        /// The profile last accepted by updateActionProfileSelector(profile), or null when none is
        /// selected or it is not part of the current statement.
        /// </summary>
        public BpmActionProfile SelectedActionProfile { get { return selectedActionProfile; } }
        /// <summary>
        /// Index 0 is the fixed first combo item, so a value of 0 means no profile item is
        /// selected.
        /// </summary>
        public int SelectedActionProfileIndex { get { return ComboBox_ActionProfiles.SelectedIndex; } }
        public BpmActionProfileStatement ActionProfileStatement { get { return actionProfileStatement; } set { actionProfileStatement = value; } }

        /// <summary>
        /// Raised after a profile is added or deleted and after every combo box selection change,
        /// with the sender and arguments of the triggering event.
        /// </summary>
        public event EventHandler OnSelectionChanged;

        private BpmActionProfileStatement actionProfileStatement = null;
        private BpmActionProfile selectedActionProfile = null;
        /// <summary>
        /// Used by Refresh to filter the combo box; a profile is listed only when
        /// HasCompatibleInputs accepts these attributes.
        /// </summary>
        private List<raldelio.data.objects.ObjectAttribute> inputAttributes = new List<ObjectAttribute>();

        #region CONSTRUCTORS

        public BpmActionProfileSelector()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// MainController is dereferenced by Initialize, Refresh and every handler, so this
        /// constructor, or the property setter, must run before the control is used.
        /// </summary>
        public BpmActionProfileSelector(MainController aMainController)
        {
            MainController = aMainController;
            this.InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Sets the input filter and statement, then selects the given profile if the statement
        /// contains it; returns before selecting anything when no project is open.
        /// </summary>
        public void Initialize(BpmActionProfileStatement aActionProfileStatement, BpmActionProfile aActionProfile, List<ObjectAttribute> someInputAttributes)
        {
            // Makes the edit image visible each time; updateActionProfileSelector may collapse it
            // again while the form box is in edit mode.
            foreach (Image img in new Image[] { Image_EditActionProfile })
                img.Visibility = Visibility.Visible;

            inputAttributes = someInputAttributes;
            ActionProfileStatement = aActionProfileStatement;

            if (MainController.SelectedProject == null)
                return;

            updateActionProfileSelector(aActionProfile);
        }

        /// <summary>
        /// Rebuilds the combo box from the statement, reselects the current profile, rebinds the
        /// form box to it and updates the link states.
        /// </summary>
        public void Refresh()
        {
            formBox_ActionProfile.Refresh();
            // The handler is detached so that clearing and refilling the items below does not run
            // ComboBox_ActionProfiles_SelectionChanged, which would cast a null SelectedItem and
            // raise OnSelectionChanged during the rebuild.
            this.ComboBox_ActionProfiles.SelectionChanged -= new SelectionChangedEventHandler(ComboBox_ActionProfiles_SelectionChanged);

            this.ComboBox_ActionProfiles.SelectedItem = null;
            if (MainController.SelectedProject != null)
            {
                int itemCount = this.ComboBox_ActionProfiles.Items.Count;

                // Always removes at index 1 so the fixed first item survives; with 4 items, 3
                // removals leave only item 0.
                for (int i = 1; i < itemCount; i++)
                    this.ComboBox_ActionProfiles.Items.RemoveAt(1);

                if (this.ActionProfileStatement != null)
                {
                    foreach (BpmActionProfile profile in this.ActionProfileStatement.Profiles)
                        if (profile.HasCompatibleInputs(inputAttributes))
                            this.ComboBox_ActionProfiles.Items.Add(new ComboBoxItem() { Content = profile.GetTitleLabel("*", "*"), ToolTip = profile.Description, Tag = profile });
                }

                // Tag is compared as object, so this matches only the same profile instance; a
                // selected profile filtered out as incompatible leaves no match.
                this.ComboBox_ActionProfiles.SelectedItem = this.ComboBox_ActionProfiles.Items.Cast<ComboBoxItem>().Where(h => h.Tag == this.selectedActionProfile).FirstOrDefault();
            }

            // Falls back to the fixed first item, which disables editing and deleting in
            // updateActionProfileSelector.
            if (this.ComboBox_ActionProfiles.SelectedItem == null)
                this.ComboBox_ActionProfiles.SelectedIndex = 0;

            this.ComboBox_ActionProfiles.SelectionChanged += new SelectionChangedEventHandler(ComboBox_ActionProfiles_SelectionChanged);

            List<DataFormAttribute> attributes = new List<DataFormAttribute>();
            // The form box exposes a single editable field, the profile's Title, as a text box
            // that receives focus.
            attributes.Add(new DataFormAttribute() { BoundDataField = "Title", Text = "Title", ControlType = DataControlType.TextBox, ControlOptions = new List<KeyValue>() { new KeyValue("CurrentKey", "*") }, IsFocus = true });

            formBox_ActionProfile.ImageSourceSet = new FormBoxAttributeViewer_ImageSourceSet() { Source_Edit = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png")), Source_Save = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png")), Source_SaveCancel = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png")) };
            formBox_ActionProfile.CurrentUICulture = "*";        
            // A null selected profile is passed through unchanged when nothing is selected.
            formBox_ActionProfile.SetObject(this.selectedActionProfile, attributes);

            updateActionProfileSelector();
        }

        #region UPDATING

        /// <summary>
        /// Sets the edit and delete links and their icons from the combo index and the selected
        /// profile, and switches between the combo box and the inline form box.
        /// </summary>
        private void updateActionProfileSelector()
        {
            bool actionProfileLoadEnabled = this.ComboBox_ActionProfiles.SelectedIndex != 0;
            if (actionProfileLoadEnabled)
            {
                Hyperlink_EditActionProfile.IsEnabled = true;
                this.Image_EditActionProfile.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png"));

                // Default profiles can be edited but never deleted.
                bool actionProfileRemoveEnabled = this.selectedActionProfile != null && this.selectedActionProfile.IsDefault == false;
                if (actionProfileRemoveEnabled)
                {
                    this.Hyperlink_DeleteActionProfile.IsEnabled = true;
                    this.Image_DeleteActionProfile.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_delete.png"));
                }
                else
                {
                    this.Hyperlink_DeleteActionProfile.IsEnabled = false;
                    this.Image_DeleteActionProfile.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_delete_disabled.png"));
                }

                // Chained assignment: in edit mode both the combo box and the edit image collapse,
                // and the next line shows the form box only in that case.
                this.ComboBox_ActionProfiles.Visibility = this.Image_EditActionProfile.Visibility = this.formBox_ActionProfile.CurrentMode == DataForm.FormBoxMode.Edit ? Visibility.Collapsed : Visibility.Visible;
                formBox_ActionProfile.Visibility = this.Image_EditActionProfile.Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                Hyperlink_EditActionProfile.IsEnabled = false;
                this.Image_EditActionProfile.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit_disabled.png"));

                this.Hyperlink_DeleteActionProfile.IsEnabled = false;
                this.Image_DeleteActionProfile.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_delete_disabled.png"));

                formBox_ActionProfile.Visibility = Visibility.Collapsed;
            }
        }

        #region UPDATING - SWITCHING EVENT HANDLERS

        /// <summary>
        /// Stores the profile only when a project is open and the statement contains it; any other
        /// argument, including null, clears the selection.
        /// </summary>
        private void updateActionProfileSelector(BpmActionProfile aSelectedActionProfile)
        {
            if (MainController != null && MainController.SelectedProject != null && actionProfileStatement != null && actionProfileStatement.Profiles.Contains(aSelectedActionProfile))
                this.selectedActionProfile = aSelectedActionProfile;
            else
                this.selectedActionProfile = null;

            this.formBox_ActionProfile.Refresh();
            updateActionProfileSelector();
        }

        #endregion

        #endregion

        #region PROCESSING

        /// <summary>
        /// A saved title change marks the project as modified, leaves edit mode and rebuilds the
        /// list so the new title appears in the combo box.
        /// </summary>
        private void formBox_ActionProfile_OnAttributeUpdated(DataFormAttribute aFormAttribute, raldelio.system.tracking.TaskLog aTaskLog)
        {
            this.MainController.SelectedProject.DeclareUpdate();
            this.formBox_ActionProfile.CurrentMode = DataForm.FormBoxMode.View;
            this.Refresh();
        }

        /// <summary>
        /// Cancelling only leaves edit mode; the project is not marked as modified.
        /// </summary>
        private void formBox_ActionProfile_OnAttributeUpdateCanceled(DataFormAttribute aFormAttribute, raldelio.system.tracking.TaskLog aTaskLog)
        {
            this.formBox_ActionProfile.CurrentMode = DataForm.FormBoxMode.View;
            this.Refresh();
        }

        #region PROCESSING - HEADER

        #region PROCESSING - HEADER - START BAR

        private void Hyperlink_SelectionOption_MouseEnter(object sender, EventArgs e)
        {
            Hyperlink link = (Hyperlink)sender;
            link.TextDecorations = System.Windows.TextDecorations.Underline;
        }

        private void Hyperlink_SelectionOption_MouseLeave(object sender, EventArgs e)
        {
            Hyperlink link = (Hyperlink)sender;
            link.TextDecorations = null;
        }

        #endregion

        /// <summary>
        /// Clones the profile of the action the statement refers to, gives it a generated name and
        /// title, adds it to the statement and selects it; nothing happens when the statement or
        /// that action profile is missing.
        /// </summary>
        private void Hyperlink_AddActionProfile_Click(object sender, RoutedEventArgs e)
        {
            if (this.actionProfileStatement != null)
            {
                BpmAction containedAction = this.MainController.SelectedProject.GetActionWithId(this.actionProfileStatement.ActionId);
                if (containedAction != null && containedAction.ActionProfile != null)
                {
                    BpmActionProfile newActionProfile = containedAction.ActionProfile.Clone();

                    newActionProfile.Name = this.actionProfileStatement.GenerateActionProfileName();
                    newActionProfile.Title = this.actionProfileStatement.GenerateActionProfileTitle();
                    this.actionProfileStatement.AddProfile(newActionProfile);

                    // Selection must be set before Refresh so the rebuilt combo box reselects the
                    // new profile; if it is not compatible with the inputs, Refresh falls back to
                    // the first item.
                    updateActionProfileSelector(newActionProfile);

                    this.MainController.SelectedProject.DeclareUpdate();
                    Refresh();

                    if (this.OnSelectionChanged != null)
                        this.OnSelectionChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// Switches the form box to edit mode before Refresh, so updateActionProfileSelector hides
        /// the combo box and shows the title editor.
        /// </summary>
        private void Hyperlink_SelectActionProfile_Click(object sender, RoutedEventArgs e)
        {
            if (ComboBox_ActionProfiles.SelectedItem != null)
            {
                formBox_ActionProfile.CurrentMode = DataForm.FormBoxMode.Edit;
                ComboBoxItem selectedItem = (ComboBoxItem)this.ComboBox_ActionProfiles.SelectedItem;
                BpmActionProfile profile = (BpmActionProfile)selectedItem.Tag;
                updateActionProfileSelector(profile);
                Refresh();
            }
        }

        /// <summary>
        /// Deletes the selected profile after a yes/no confirmation and then selects a neighbouring
        /// profile of the statement.
        /// </summary>
        private void Hyperlink_RemoveActionProfile_Click(object sender, RoutedEventArgs e)
        {
            ComboBoxItem selectedItem = (ComboBoxItem)this.ComboBox_ActionProfiles.SelectedItem;
            if (selectedItem != null)
            {
                MessageBoxResult answer = Window_MessageBox.Show(MainController.MainWindow, "Do you really want to delete this action profile?", "Question", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (answer == MessageBoxResult.Yes)
                {
                    BpmActionProfile deletedProfile = (BpmActionProfile)selectedItem.Tag;
                    int deletedProfileIndex = actionProfileStatement.Profiles.IndexOf(deletedProfile);
                    if (this.actionProfileStatement.Profiles.Remove(deletedProfile))
                    {
                        // Steps back to the previous profile, or stays at 0; deleting index 2 of
                        // [A, B, C] selects B, deleting index 0 selects the former index 1, and
                        // deleting the only profile gives index 0 with Count 0, so nothing is
                        // selected.
                        deletedProfileIndex = deletedProfileIndex <= 0 ? 0 : deletedProfileIndex - 1;

                        this.MainController.SelectedProject.DeclareUpdate();
                        BpmActionProfile currentActionProfile = deletedProfileIndex < this.actionProfileStatement.Profiles.Count ? actionProfileStatement.Profiles[deletedProfileIndex] : null;
                        updateActionProfileSelector(currentActionProfile);
                        Refresh();

                        if (this.OnSelectionChanged != null)
                            this.OnSelectionChanged(sender, e);
                    }
                }
            }
        }

        /// <summary>
        /// Only fires for user changes, because Refresh detaches it while it rebuilds and reselects
        /// items.
        /// </summary>
        private void ComboBox_ActionProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = (ComboBoxItem)this.ComboBox_ActionProfiles.SelectedItem;
            BpmActionProfile actionProfile = (BpmActionProfile)item.Tag;
            updateActionProfileSelector(actionProfile);

            if (this.OnSelectionChanged != null)
                this.OnSelectionChanged(sender, e);
        }
        #endregion

        #endregion
    }
}
