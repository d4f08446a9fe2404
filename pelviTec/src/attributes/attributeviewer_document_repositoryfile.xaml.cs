/*
 * Edits a RepositoryFile that a parent AttributeViewer_Document holds as the literal value of its
 * object attribute: the connection kind, the object kind (one file, a folder with a filter, or a
 * list of files) and an optional information reference in place of the path. Initialize reads the
 * file from the parent's attribute. Refresh copies the file's state into the combo boxes, text
 * boxes and list with their handlers detached, and RefreshVisibilityAndEnablement then shows,
 * hides or enables sections from specification levels, parent options and the object kind. Each
 * handler changes the held file or the attribute's reference and calls the parent's
 * UpdateObjectAttributeValue to write it back. It then calls either the parent's Refresh or the
 * local visibility pass. DetectFormat asks a document schema to detect settings for the file and
 * copies the detected configuration into the attribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using raldelio.business.entities;
using raldelio.business.universe;
using raldelio.data;
using raldelio.data.configuration;
using raldelio.data.connections;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.repository;
using raldelio.data.schema;
using raldelio.system.script;
using raldelio.system.tracking;
using pelviTec.controls.connections;
using Microsoft.Win32;

namespace pelviTec.controls.attributes
{
    /// <summary>
    /// Interaction logic for AttributeViewer_RepositoryFile.xaml
    /// </summary>
    public partial class AttributeViewer_Document_RepositoryFile : UserControl
    {
        /// <summary>
        /// The owning viewer, through which every access to the main controller, the object
        /// attribute, the options, the format combo and the default folder goes. It stays null when
        /// the parameterless constructor is used, and then Initialize loads nothing.
        /// </summary>
        private AttributeViewer_Document MyParent = null;
        /// <summary>
        /// The file being edited. Handlers change this object in place and then call the parent's
        /// UpdateObjectAttributeValue. It is null when there is no parent or the attribute is null.
        /// </summary>
        private RepositoryFile MyRepositoryFile = null;

        /// <summary>Runtime constructor</summary>
        public AttributeViewer_Document_RepositoryFile()
        {
        }

        /// <summary>Design time constructor</summary>
        public AttributeViewer_Document_RepositoryFile(AttributeViewer_Document aAttributeViewer_Document)
        {
            // The parent is stored first because Initialize reads the attribute value through it.
            this.MyParent = aAttributeViewer_Document;

            // Builds the XAML-declared controls that Refresh and the handlers use.
            InitializeComponent();
            // Loads the repository file from the parent's attribute so that a later Refresh has
            // something to show.
            Initialize();
        }

        /// <summary>Gets the repository file</summary>
        public RepositoryFile GetRepositroyFile()
        {
            // Returns the held file, which is null if Initialize found no parent or no attribute.
            return this.MyRepositoryFile;
        }

        /// <summary>Synchronizes the item with the current value</summary>
        public void DetectFormat()
        {
            // With no file there is nothing to detect, so the attribute is left untouched.
            if (this.MyRepositoryFile == null)
                return;

            // The do/while(false) block runs once; each break leaves it early and skips the rest
            // of the steps.
            do
            {
                TaskLog lTaskLog = new TaskLog();
                // A DataSchema business object is created for the attribute's information kind.
                // Only a DocumentSchema result is used; anything else becomes null through 'as'
                // and ends the block.
                DocumentSchema lDocumentSchema = MyParent.MainController.ProjectManager.BusinessUniverse.CreateBusinessObjectInstance(
                    BasicBusinessEntity.DataSchema, MyParent.ObjectAttribute.InformationKindUniqueName) as DocumentSchema;
                if (lDocumentSchema == null)
                    break;
                // The schema inspects the current file and returns the object that replaces the
                // held file, so later edits act on the detected result.
                this.MyRepositoryFile = lDocumentSchema.DetectSettings(this.MyRepositoryFile, ref lTaskLog) as RepositoryFile;
                if (MyParent.ObjectAttribute == null)
                    break;
                // An attribute without a configuration gets a new empty statement, so the detected
                // values below have a target.
                if (MyParent.ObjectAttribute.Configuration == null)
                    MyParent.ObjectAttribute.Configuration = new InformationConfigurationStatement();
                // Kind name, format name and settings object are copied from the detected file's
                // configuration. The settings are stored with the XmlString reference source kind.
                if (this.MyRepositoryFile.Configuration != null)
                {
                    MyParent.ObjectAttribute.Configuration.InformationKindUniqueName = this.MyRepositoryFile.Configuration.InformationKindUniqueName;
                    MyParent.ObjectAttribute.Configuration.InformationFormatUniqueName = this.MyRepositoryFile.Configuration.InformationFormatUniqueName;
                    MyParent.ObjectAttribute.Configuration.SetSettingsObject(this.MyRepositoryFile.Configuration.GetSettingsObject(), InformationReferenceSourceKind.XmlString);
                }
                // Writes the detected file back as the attribute value.
                MyParent.UpdateObjectAttributeValue();

            } while (false);
        }

        /// <summary>Initializes the control</summary>
        public void Initialize()
        {
            // The while loop with a final break acts as a guarded if: no parent or no attribute
            // means the held file stays as it was.
            while (this.MyParent != null)
            {
                if (this.MyParent.ObjectAttribute == null)
                    break;

                // Reads the attribute's literal value and casts it directly. A value of another
                // non-null type throws InvalidCastException, and a null value leaves the file
                // null.
                this.MyRepositoryFile = (RepositoryFile)this.MyParent.ObjectAttribute.GetValue(DataExpressionKind.Literal, null, null);
                break;
            }
        }

        /// <summary>Refreshes the control</summary>
        public void Refresh()
        {
            // * * *
            // Connection
            this.ComboBox_Connection.SelectionChanged -= this.ComboBox_Connection_SelectionChanged;
            // Each section detaches its handlers before assigning values and reattaches them
            // after. Otherwise these programmatic changes would run the handlers, which rewrite
            // the file and call the parent's Refresh again.
            this.ComboBox_Connection.SelectedItem = null;
            // The first combo item is kept and items from index 1 on are rebuilt. That first item
            // is the fallback selection when no connection kind matches.
            while (this.ComboBox_Connection.Items.Count > 1)
                this.ComboBox_Connection.Items.RemoveAt(1);
            if (this.MyRepositoryFile != null)
            {
                // The file's RelativePath is set to the project folder on every refresh, before
                // any path is used.
                this.MyRepositoryFile.RelativePath = this.MyParent.MainController.ProjectManager.GetProjectFolder();
                var lConnections = this.MyParent.MainController.ProjectManager.BusinessUniverse.GetConnectionKinds(
                    aDataSourceKind: DataSourceKind.Database);
                foreach (ConnectionKind lConnection in lConnections)
                {
                    // An empty AvailableConnectionKindUniqueNames list lets every database
                    // connection kind through. Otherwise only kinds whose unique name equals an
                    // entry, ignoring case, are listed, and kinds with a null name are skipped.
                    // For example, an entry "Standard$FileLocal" admits a kind named
                    // "standard$filelocal".
                    if (MyRepositoryFile.AvailableConnectionKindUniqueNames.Count != 0
                        && (lConnection.UniqueName == null || !MyRepositoryFile.AvailableConnectionKindUniqueNames.Any(e => (e != null && e.ToLower() == lConnection.UniqueName.ToLower())))) continue;
                    // Tag keeps the unique name used for matching and by the selection handler.
                    // Content shows the title in the user's current UI culture.
                    this.ComboBox_Connection.Items.Add(new ComboBoxItem()
                    {
                        Content = lConnection.GetTitleLabel(aVariantName: MyParent.MainController.UserPreferenceStatement.CurrentUICultureName),
                        Tag = lConnection.UniqueName
                    });
                }
                // Reselects the item whose Tag matches the file's connection kind name, ignoring
                // case. If nothing matches, the first item is selected next.
                this.ComboBox_Connection.SelectedItem = this.ComboBox_Connection.Items.Cast<ComboBoxItem>().Where(e => e.Tag.ToString().ToLower() == this.MyRepositoryFile.ConnectionKindUniqueName.ToLower()).FirstOrDefault();
            }
            if (this.ComboBox_Connection.SelectedItem == null) this.ComboBox_Connection.SelectedIndex = 0;
            this.ComboBox_Connection.SelectionChanged += this.ComboBox_Connection_SelectionChanged;
            // Kind
            this.ComboBox_Kind.SelectionChanged -= this.ComboBox_Kind_SelectionChanged;
            this.ComboBox_Kind.SelectedItem = null;
            if (this.MyRepositoryFile != null)
            {
                // Each kind item is visible only when its Tag matches, ignoring case, one of the
                // file's AvailableObjectKinds. Items with a null Tag are collapsed.
                foreach (ComboBoxItem lComboBoxItem in this.ComboBox_Kind.Items)
                    lComboBoxItem.Visibility = lComboBoxItem.Tag != null && this.MyRepositoryFile.AvailableObjectKinds.Any(e => e.ToString().ToLower() == lComboBoxItem.Tag.ToString().ToLower()) ? Visibility.Visible : Visibility.Collapsed;
                // The selection follows the file's ObjectKind by name, whether or not that item
                // was left visible above.
                this.ComboBox_Kind.SelectedItem = this.ComboBox_Kind.Items.Cast<ComboBoxItem>().Where(e => e.Tag.ToString().ToLower() == this.MyRepositoryFile.ObjectKind.ToString().ToLower()).FirstOrDefault();
            }
            if (this.ComboBox_Kind.SelectedItem == null) this.ComboBox_Kind.SelectedIndex = 0;
            this.ComboBox_Kind.SelectionChanged += this.ComboBox_Kind_SelectionChanged;
            // Path
            this.CheckBox_Path_IsReferenced.Checked -= this.CheckBox_Path_IsReferenced_Checked;
            this.CheckBox_Path_IsReferenced.Unchecked -= this.CheckBox_Path_IsReferenced_Unchecked;
            // The checkbox is checked exactly when the attribute carries a ValueReference. With no
            // attribute it is unchecked.
            this.CheckBox_Path_IsReferenced.IsChecked = this.MyParent.ObjectAttribute != null && this.MyParent.ObjectAttribute.ValueReference != null;
            this.CheckBox_Path_IsReferenced.Checked += this.CheckBox_Path_IsReferenced_Checked;
            this.CheckBox_Path_IsReferenced.Unchecked += this.CheckBox_Path_IsReferenced_Unchecked;
            // Reference
            this.ComboBox_Reference.SelectionChanged -= this.ComboBox_Reference_SelectionChanged;
            this.ComboBox_Reference.SelectedItem = null;
            // Selects the reference item whose Tag equals the reference's SourceKind name,
            // ignoring case. With no reference the first item is selected.
            if (this.MyParent.ObjectAttribute != null && this.MyParent.ObjectAttribute.ValueReference != null)
                this.ComboBox_Reference.SelectedItem = this.ComboBox_Reference.Items.Cast<ComboBoxItem>().Where(e => e.Tag.ToString().ToLower() == this.MyParent.ObjectAttribute.ValueReference.SourceKind.ToString().ToLower()).FirstOrDefault();
            if (this.ComboBox_Reference.SelectedItem == null) this.ComboBox_Reference.SelectedIndex = 0;
            this.ComboBox_Reference.SelectionChanged += this.ComboBox_Reference_SelectionChanged;
            // File
            this.TextBox_FilePath.TextChanged -= this.TextBox_FilePath_TextChanged;
            // Folder
            this.TextBox_FolderPath.TextChanged -= this.TextBox_FolderPath_TextChanged;
            // The filter box handler is detached along with the path boxes because all of them are
            // rewritten below.
            this.TextBox_FolderFilter.TextChanged -= this.TextBox_Folder_Filter_TextChanged;
            // Set fields
            this.TextBox_FilePath.Text = "";
            // All path fields are blanked first, so the boxes of the other object kinds never show
            // stale text.
            this.TextBox_FolderFilter.Text = "";
            this.TextBox_FolderPath.Text = "";
            this.TextBox_FolderFileName.Text = "";
            if (this.MyRepositoryFile != null)
            {
                // Single fills the file box. MultipleInContainer fills the folder box and puts the
                // filter into both the filter box and the file name box. Multiple is shown by the
                // list below, and any other kind leaves every box empty.
                switch (this.MyRepositoryFile.ObjectKind)
                {
                    case InformationCarrier.InformationCarrierObjectKind.Single:
                        this.TextBox_FilePath.Text = MyRepositoryFile.Path;
                        break;
                    case InformationCarrier.InformationCarrierObjectKind.MultipleInContainer:
                        this.TextBox_FolderPath.Text = MyRepositoryFile.Path;
                        this.TextBox_FolderFilter.Text = MyRepositoryFile.Filter;
                        this.TextBox_FolderFileName.Text = MyRepositoryFile.Filter;
                        break;
                }
            }
            // Reattached only after all boxes hold their final text.
            this.TextBox_FilePath.TextChanged += this.TextBox_FilePath_TextChanged;
            this.TextBox_FolderPath.TextChanged += this.TextBox_FolderPath_TextChanged;
            this.TextBox_FolderFilter.TextChanged += this.TextBox_Folder_Filter_TextChanged;
            // Multiple files
            this.ListBox_MultipleFiles.SelectionChanged -= this.ListBox_MultipleFiles_SelectionChanged;
            // The selected entry's Tag, which is the full path, is saved before the list is
            // cleared, so the same entry can be selected again after the rebuild.
            string lTagSelectedListItem = this.ListBox_MultipleFiles.SelectedItem != null ? ((ListBoxItem)this.ListBox_MultipleFiles.SelectedItem).Tag.ToString() : null;
            this.ListBox_MultipleFiles.Items.Clear();
            // The list is filled only for the Multiple kind. For other kinds it stays empty, which
            // also leaves the remove icon disabled.
            if (MyRepositoryFile != null && MyRepositoryFile.ObjectKind == InformationCarrier.InformationCarrierObjectKind.Multiple)
            {
                // Populate the file list
                foreach (string lMultipleFile in this.MyRepositoryFile.Paths)
                {
                    // Content shows only the file name while Tag keeps the full path that removal
                    // and reselection use.
                    this.ListBox_MultipleFiles.Items.Add(new ListBoxItem()
                    {
                        Content = System.IO.Path.GetFileName(lMultipleFile),
                        Tag = lMultipleFile
                    });
                }
                // Select the same item as before
                if (MyRepositoryFile != null)
                    this.ListBox_MultipleFiles.SelectedItem = this.ListBox_MultipleFiles.Items.Cast<ListBoxItem>().Where(e => e.Tag != null && e.Tag.ToString() == lTagSelectedListItem).FirstOrDefault();
            }
            // Reattached after the selection is restored, so restoring it does not trigger a
            // visibility pass.
            this.ListBox_MultipleFiles.SelectionChanged += this.ListBox_MultipleFiles_SelectionChanged;
        }

        // * * *

        /// <summary>Refreshes the visibility and enablement. Should be called AFTER this.Refresh()</summary>
        public void RefreshVisibilityAndEnablement()
        {
            // * * *
            // Connection
            this.Grid_Connection.Visibility = (MyRepositoryFile != null && MyRepositoryFile.ConnectionKindSpecificationLevels.Has(MyParent.SpecificationLevel) && this.ComboBox_Connection.Items.Count > 1) ? Visibility.Visible : Visibility.Collapsed;
            // The HideConnectionSection option overrides the computed visibility. The same pattern
            // is used for the kind section, the reference checkbox and the kind combo below.
            if (MyParent.Options.Contains(AttributeViewerHandler.Option.HideConnectionSection)) this.Grid_Connection.Visibility = Visibility.Collapsed;
            // The edit and select links share one visibility. Both specification-level checks are
            // evaluated with the non-short-circuit '|'. The links also need a connection
            // configuration and a selection past the first item, and they become Hidden rather
            // than Collapsed, so their layout space is kept.
            this.TextBlock_EditConfiguration.Visibility = this.TextBlock_SelectConfiguration.Visibility = (MyRepositoryFile != null && (
                MyRepositoryFile.ConnectionKindSpecificationLevels.Has(MyParent.SpecificationLevel) | 
                MyRepositoryFile.ConnectionKindSpecificationLevels.Has(InformationSpecificationLevel.Configuration))
                    && MyRepositoryFile.ConnectionConfiguration != null
                    && this.ComboBox_Connection.SelectedIndex > 0) ? Visibility.Visible : Visibility.Hidden;
            // Depends on the option alone, not on whether a file or configuration exists.
            this.Image_EditConfiguration.Visibility = MyParent.Options.Contains(AttributeViewerHandler.Option.DoNotAllowConnectionConfigurationLink) ? Visibility.Hidden : Visibility.Visible;
            // Kind
            this.Grid_Kind.Visibility = (MyRepositoryFile != null && MyRepositoryFile.ObjectKindSpecificationLevels.Has(MyParent.SpecificationLevel)) ? Visibility.Visible : Visibility.Collapsed;
            if (MyParent.Options.Contains(AttributeViewerHandler.Option.HideKindSection)) this.Grid_Kind.Visibility = Visibility.Collapsed;
            // Path
            this.CheckBox_Path_IsReferenced.Visibility = MyParent.ObjectAttribute != null && MyParent.ObjectAttribute.IsReferenceable ? Visibility.Visible : Visibility.Collapsed;
            if (MyParent.Options.Contains(AttributeViewerHandler.Option.HideReferenceCheckBox)) this.CheckBox_Path_IsReferenced.Visibility = Visibility.Collapsed;
            // When the HideKindComboBox option is not set, the kind combo shows only while the
            // path is not referenced. IsChecked.Value expects the bool that Refresh assigned, not
            // an indeterminate state.
            if (MyParent.Options.Contains(AttributeViewerHandler.Option.HideKindComboBox)) this.ComboBox_Kind.Visibility = Visibility.Collapsed;
            else this.ComboBox_Kind.Visibility = this.CheckBox_Path_IsReferenced.IsChecked.Value == false ? Visibility.Visible : Visibility.Collapsed;
            // The reference grid and the three path grids exclude each other. With a reference,
            // only the reference grid shows. Without one, at most one path grid shows, chosen by
            // ObjectKind.
            this.Grid_Reference.Visibility = (MyParent.ObjectAttribute != null && MyParent.ObjectAttribute.ValueReference != null) ? Visibility.Visible : Visibility.Collapsed;
            this.Grid_Path_Single.Visibility = 
                Grid_Reference.Visibility == Visibility.Collapsed
                && MyRepositoryFile != null
                && MyRepositoryFile.ObjectKind == InformationCarrier.InformationCarrierObjectKind.Single
                    ? Visibility.Visible : Visibility.Collapsed;
            this.Grid_Path_MultipleInContainer.Visibility =
                Grid_Reference.Visibility == Visibility.Collapsed
                && MyRepositoryFile != null
                && MyRepositoryFile.ObjectKind == InformationCarrier.InformationCarrierObjectKind.MultipleInContainer
                    ? Visibility.Visible : Visibility.Collapsed;
            this.Grid_Path_Multiple.Visibility =
                Grid_Reference.Visibility == Visibility.Collapsed
                && MyRepositoryFile != null
                && MyRepositoryFile.ObjectKind == InformationCarrier.InformationCarrierObjectKind.Multiple
                    ? Visibility.Visible : Visibility.Collapsed;
            // Reference
            this.Button_EditReference.IsEnabled = this.ComboBox_Reference.SelectedIndex > 0;
            // Filename
            this.TextBlock_FolderFileName.Visibility = Visibility.Collapsed;
            this.TextBox_FolderFilter.Visibility = Visibility.Collapsed;
            if (MyParent.Options.Contains(AttributeViewerHandler.Option.EditFileName)) this.TextBlock_FolderFileName.Visibility = Visibility.Visible;
            else TextBox_FolderFilter.Visibility = Visibility.Visible;
            // Multiple
            this.Image_MultipleAddFile.IsEnabled = true;
            if (this.Image_MultipleAddFile.IsEnabled) this.Image_MultipleAddFile.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_add.png"));
            else this.Image_MultipleAddFile.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_add_disabled.png"));
            // Remove is enabled only while a list entry is selected. The list's selection handler
            // reruns this method, so the icon follows the selection.
            this.Image_MultipleRemoveFile.IsEnabled = this.ListBox_MultipleFiles.SelectedItem != null;
            if (this.Image_MultipleRemoveFile.IsEnabled) this.Image_MultipleRemoveFile.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_delete.png"));
            else this.Image_MultipleRemoveFile.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_delete_disabled.png"));
            // * * *
            // log4net is only for standard. Should be stretched if more connections will use the same algorithms.
            ((ComboBoxItem)MyParent.ComboBox_Format.Items[1]).Visibility = (MyRepositoryFile != null && (MyRepositoryFile.ConnectionKindUniqueName.ToLower() == "standard$" + BasicConnectionKind.FileLocal.ToString().ToLower() | MyRepositoryFile.ConnectionKindUniqueName.ToLower() == "standard$" + BasicConnectionKind.FileRemote.ToString().ToLower())) ? Visibility.Visible : Visibility.Collapsed;
            // * * *
            while (true)
            {
                // This single-pass loop can only disable the parent's schema update button, never
                // enable it. That requires a standard local file connection, kind index 1 with an
                // existing file or index 2 with an existing directory at GetPath(), and the first
                // format selected. The '|' evaluates both existence checks.
                if (!(MyRepositoryFile != null && MyRepositoryFile.ConnectionKindUniqueName.ToLower() == "standard$" + BasicConnectionKind.FileLocal.ToString().ToLower()))
                    break;
                if (!((this.ComboBox_Kind.SelectedIndex == 1 && System.IO.File.Exists(MyRepositoryFile.GetPath()))
                    | (this.ComboBox_Kind.SelectedIndex == 2 && System.IO.Directory.Exists(MyRepositoryFile.GetPath()))))
                    break;
                if (this.MyParent.ComboBox_Format.SelectedIndex == 0)
                    this.MyParent.Button_UpdateSchema.IsEnabled = false;
                break;
            }
        }

        /// <summary>Sets whether or not the control is enabled</summary>
        public void Enable(bool aIsEnabled)
        {
            // The control and four of its children are set explicitly.
            this.IsEnabled = aIsEnabled;
            TextBox_FilePath.IsEnabled = aIsEnabled;
            Button_FolderPath.IsEnabled = aIsEnabled;
            TextBox_FolderFileName.IsEnabled = aIsEnabled;
            Button_FolderFileName.IsEnabled = aIsEnabled;
        }

        // * * * 
        // UX
        // * * * 

        /// <summary>Handles double click event</summary>
        public void DoubleClick()
        {
            // Reuses the single-file picker. Its handler does not read the sender or the event
            // args, so nulls are fine here.
            Button_FilePath_Click(null, null);
        }

        /// <summary>Hyperlink mouse enter event</summary>
        private void Hyperlink_MouseEnter(object e, EventArgs a)
        {
            ((Hyperlink)e).TextDecorations = TextDecorations.Underline;
        }

        /// <summary>Hyperlink mouse leave event</summary>
        private void Hyperlink_MouseLeave(object e, EventArgs a)
        {
            ((Hyperlink)e).TextDecorations = null;
        }

        /// <summary>Selection changed event</summary>
        private void ComboBox_Connection_SelectionChanged(object e, SelectionChangedEventArgs a)
        {
            // The new kind's unique name comes from the selected item's Tag.
            string lConnectionKindUniqueName = ((ComboBoxItem)this.ComboBox_Connection.SelectedItem).Tag.ToString();
            while (true)
            {
                if (this.MyRepositoryFile == null)
                    break;
                // A new ConnectionConfiguration instance is created for the chosen kind, replacing
                // any configuration the file held. InitializePath then resets the path for the new
                // connection.
                this.MyRepositoryFile.ConnectionKindUniqueName = lConnectionKindUniqueName;
                this.MyRepositoryFile.ConnectionConfiguration = MyParent.MainController.ProjectManager.BusinessUniverse.CreateBusinessObjectInstance(
                    BasicBusinessEntity.ConnectionConfiguration, ((ComboBoxItem)this.ComboBox_Connection.SelectedItem).Tag.ToString()) as ConnectionConfiguration;
                this.MyRepositoryFile.InitializePath();
                MyParent.UpdateObjectAttributeValue();
                break;
            }
            // The parent's Refresh runs even when no file is held.
            MyParent.Refresh();
        }

        /// <summary>MouseDown event</summary>
        private void TextBlock_EditConfiguration_MouseDown(object e, RoutedEventArgs a)
        {
            // Without a file nothing happens. With a file the attribute value is written back
            // after the dialog, even when there was no configuration to edit.
            if (this.MyRepositoryFile == null)
                return;
            while (true)
            {
                ConnectionConfiguration lConnectionConfiguration = this.MyRepositoryFile.ConnectionConfiguration;
                if (lConnectionConfiguration == null)
                    break;
                // The editor receives the file's own configuration object and is shown modally, so
                // changes made in it are already on the file when the value is written back.
                Window_ConnectionConfigurationEditor lWindow_ConnectionConfigurationEditor = new Window_ConnectionConfigurationEditor(MyParent.MainController.MainWindow, lConnectionConfiguration);
                lWindow_ConnectionConfigurationEditor.ShowDialog();
                break;
            }
            MyParent.UpdateObjectAttributeValue();
        }

        /// <summary>MouseDown event</summary>
        private void TextBlock_SelectConfiguration_MouseDown(object e, RoutedEventArgs a)
        {
            // The dialog is preselected with the project connection configuration whose Name
            // equals the one the file currently holds.
            string lConnectionKindUniqueName = ((ComboBoxItem)this.ComboBox_Connection.SelectedItem).Tag.ToString();
            Window_SelectConnection lWindow_SelectConnection = new Window_SelectConnection(
                aMainController: MyParent.MainController,
                aConnectionKindUniqueName: lConnectionKindUniqueName,
                aConnectionConfiguration: MyParent.MainController.SelectedProject.ConnectionConfigurations.Where(c => c.Name == this.MyRepositoryFile.ConnectionConfiguration.Name).FirstOrDefault()
            );
            bool? lResult = lWindow_SelectConnection.ShowDialog();
            while (true)
            {
                // Escaping the dialog, selecting nothing or having no file returns straight away
                // without the parent's Refresh.
                if (lWindow_SelectConnection.IsEchaped)
                    return;
                if (lWindow_SelectConnection.SelectedConnectionConfiguration == null ||
                    this.MyRepositoryFile == null)
                    return;
                // Update the correct value
                this.MyRepositoryFile.ConnectionConfiguration = lWindow_SelectConnection.SelectedConnectionConfiguration.Clone();
                // The file stores the Clone of the chosen project configuration, and the attribute
                // is then updated.
                MyParent.UpdateObjectAttributeValue();
                break;
            }
            MyParent.Refresh();
        }

        /// <summary>Goto existing config</summary>
        private void Image_EditConfiguration_MouseDown(object e, System.Windows.Input.MouseButtonEventArgs a)
        {
            // This only works when there is only 1 connection of a function within a kind. If this will become an
            // issue in the future, this can be changed to be more functional
            ConnectionConfiguration lConnectionConfiguration = MyParent.MainController.SelectedProject.ConnectionConfigurations.Where(
                c => this.MyRepositoryFile?.ConnectionConfiguration != null && c.Name == this.MyRepositoryFile.ConnectionConfiguration.Name).FirstOrDefault();
            // A project configuration found by name opens its own view panel. Otherwise, when the
            // parent's first schema is selected, the connections list panel opens, and in any
            // other case nothing happens.
            if (lConnectionConfiguration != null)
            {
                MyParent.MainController.ShowPanel(
                    "Project_Configuration_Connection_View",
                    true, true, true, true,
                    lConnectionConfiguration);
                return;
            }
            if (MyParent.ComboBox_Schema.SelectedIndex == 0)
            {
                MyParent.MainController.ShowPanel("Project_Configuration_Connections", true, true, true, true);
                return;
            }
        }

        /// <summary>Selection changed kind event</summary>
        private void ComboBox_Kind_SelectionChanged(object e, SelectionChangedEventArgs a)
        {
            // Without a file the handler returns before the parent's Refresh.
            if (this.MyRepositoryFile == null)
                return;
            while (true)
            {
                InformationCarrier.InformationCarrierObjectKind lKind = InformationCarrier.InformationCarrierObjectKind.Single;
                // The Tag is parsed ignoring case. An unparsable Tag falls back to Single.
                bool lResult = Enum.TryParse<InformationCarrier.InformationCarrierObjectKind>(((ComboBoxItem)ComboBox_Kind.SelectedItem).Tag.ToString(), true, out lKind);
                if (!lResult)
                    lKind = InformationCarrier.InformationCarrierObjectKind.Single;
                // InitializePath runs after the kind changes so the path matches the new kind
                // before it is written back.
                this.MyRepositoryFile.ObjectKind = lKind;
                this.MyRepositoryFile.InitializePath();
                MyParent.UpdateObjectAttributeValue();
                break;
            }
            MyParent.Refresh();
        }

        /// <summary>Checked event</summary>
        private void CheckBox_Path_IsReferenced_Checked(object e, RoutedEventArgs a)
        {
            while (true)
            {
                // With no attribute, only the parent's Refresh runs.
                if (MyParent.ObjectAttribute == null)
                    break;
                // Any earlier reference is replaced by a new default one, and the file kind, if
                // there is a file, becomes Self, since the value then comes from the reference.
                MyParent.ObjectAttribute.ValueReference = new InformationReference();
                while (true)
                {
                    if (this.MyRepositoryFile == null)
                        break;
                    // The file kind is set to Single and its path reinitialized. The attribute is
                    // updated only when a file exists, but the parent's Refresh always runs.
                    this.MyRepositoryFile.ObjectKind = InformationCarrier.InformationCarrierObjectKind.Single;
                    this.MyRepositoryFile.InitializePath();
                    MyParent.UpdateObjectAttributeValue();
                    break;
                }
                break;
            }
            MyParent.Refresh();
        }

        /// <summary>Unchecked event</summary>
        private void CheckBox_Path_IsReferenced_Unchecked(object e, RoutedEventArgs a)
        {
            while (true)
            {
                if (MyParent.ObjectAttribute == null)
                    break;
                // The reference is removed first. The attribute value is then written back whether
                // or not a file is held.
                this.MyParent.ObjectAttribute.ValueReference = null;
                // Unchecking drops the reference and switches the kind of a held file to FileList.
                // The path is not reset here.
                if (this.MyRepositoryFile != null)
                    this.MyRepositoryFile.ObjectKind = InformationCarrier.InformationCarrierObjectKind.Multiple;
                MyParent.UpdateObjectAttributeValue();
                break;
            }
            MyParent.Refresh();
        }

        /// <summary>Selection changed reference event</summary>
        private void ComboBox_Reference_SelectionChanged(object e, SelectionChangedEventArgs a)
        {
            // DynamicDataContext is both the initial value and the fallback when the selected Tag
            // does not parse as a source kind.
            InformationReferenceSourceKind lKind = InformationReferenceSourceKind.DynamicDataContext;
            bool lResult = Enum.TryParse<InformationReferenceSourceKind>(((ComboBoxItem)ComboBox_Reference.SelectedItem).Tag.ToString(), true, out lKind);
            if (!lResult)
                lKind = InformationReferenceSourceKind.DynamicDataContext;
            while (true)
            {
                if(MyParent.ObjectAttribute == null)
                    break;
                // Every selection replaces the reference with a new one of the chosen kind, so
                // settings of the previous reference are not kept. Only the parent's Refresh
                // follows.
                MyParent.ObjectAttribute.ValueReference = new InformationReference(lKind);
                while (true)
                {
                    if (lKind != InformationReferenceSourceKind.TextFile)
                        break;
                    // Set default value of the references (index '0' is the master key)
                    MyParent.ObjectAttribute.ValueReference.DataFieldIndex = 1;
                    break;
                }
                break;
            }
            MyParent.Refresh();
        }

        /// <summary>Click reference edit event</summary>
        private void Image_InformationReference_MouseDown(object e, RoutedEventArgs a)
        {
            while (true)
            {
                if (MyParent.ObjectAttribute == null)
                    break;
                if (MyParent.ObjectAttribute.ValueReference == null)
                    break;
                // Each of the three handled source kinds opens its own modal editor, owned by this
                // control's window, on the attribute's reference. Other kinds open nothing but
                // still write the value back.
                InformationReferenceSourceKind informationReferenceSourceKind = MyParent.ObjectAttribute.ValueReference.SourceKind;
                switch (informationReferenceSourceKind)
                {
                    case InformationReferenceSourceKind.ReferenceSourceId:
                        new pelviTec.controls.references.Window_ReferenceEditor_TextString(Window.GetWindow(this), MyParent.ObjectAttribute.ValueReference).ShowDialog();
                        break;
                    case InformationReferenceSourceKind.TextFile:
                        new pelviTec.controls.references.Window_ReferenceEditor_TextFile(Window.GetWindow(this), MyParent.ObjectAttribute.ValueReference).ShowDialog();
                        break;
                    case InformationReferenceSourceKind.XmlFile:
                        new pelviTec.controls.references.Window_ReferenceEditor_XmlFile(Window.GetWindow(this), MyParent.ObjectAttribute.ValueReference).ShowDialog();
                        break;
                }
                MyParent.UpdateObjectAttributeValue();
                break;
            }
        }

        // * * *
        // Single file
        // * * *

        /// <summary>File path changed event</summary>
        private void TextBox_FilePath_TextChanged(object e, TextChangedEventArgs a)
        {
            // Typing a path makes the file Single and clears its filter. Only the visibility pass
            // follows, not Refresh, which would rewrite this box while the user types.
            this.MyRepositoryFile.ObjectKind = InformationCarrier.InformationCarrierObjectKind.Single;
            this.MyRepositoryFile.Path = TextBox_FilePath.Text;
            this.MyRepositoryFile.Filter = "";
            MyParent.UpdateObjectAttributeValue();
            RefreshVisibilityAndEnablement();
        }

        /// <summary>Click event: picks the single file</summary>
        private void Button_FilePath_Click(object e, RoutedEventArgs a)
        {
            // Without a file, or when the dialog is cancelled, nothing changes.
            if (this.MyRepositoryFile == null)
                return;
            // The dialog starts in the full path of the parent's default folder.
            Microsoft.Win32.OpenFileDialog lOpenFileDialog = new Microsoft.Win32.OpenFileDialog()
            {
                Title = "Open file",
                Filter = "All files|*.*|Tab delimited text (*.txt)|*.txt|CSV files (*.csv)|*.csv|Excel 2003 files (*.xls)|*.xls|Excel 2007 files|*.xlsx",
                FilterIndex = 0,
                InitialDirectory = System.IO.Path.GetFullPath(MyParent.DefaultFolderPath)
            };
            if (lOpenFileDialog.ShowDialog() != true)
                return;
            // Picking a file forces Single and then refreshes through the parent. Unlike typing,
            // this keeps the file's filter.
            this.MyRepositoryFile.ObjectKind = InformationCarrier.InformationCarrierObjectKind.Single;
            this.MyRepositoryFile.Path = lOpenFileDialog.FileName;
            MyParent.UpdateObjectAttributeValue();
            MyParent.Refresh();
        }

        /// <summary>LostFocus event</summary>
        private void TextBox_FilePath_LostFocus(object e, RoutedEventArgs a)
        {
            // Leaving the path box notifies the parent through TriggerChange, separately from the
            // per-keystroke updates.
            MyParent.TriggerChange();
        }

        /// <summary>Click event</summary>
        private void Hyperlink_OpenFile_Click(object e, RoutedEventArgs a)
        {
            // Get file destination
            string lFilePath = this.MyRepositoryFile.GetPath();
            // Check path
            if (string.IsNullOrEmpty(lFilePath) || !System.IO.File.Exists(lFilePath))
            {
                // Shown when GetPath() is empty or no file exists there. Otherwise the path is
                // handed to Process.Start.
                MessageBox.Show("Could not find the file.", "Error", MessageBoxButton.OK, MessageBoxImage.Question);
                return;
            }
            // Open file
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(lFilePath));
        }

        // * * *
        // Folder
        // * * *

        /// <summary>Click event</summary>
        private void Folder_ChangeFolder_Click(object e, RoutedEventArgs a)
        {
            while (true)
            {
                if (this.MyRepositoryFile == null)
                    break;
                // Only the standard local and remote file connections offer the folder browser.
                // Any other connection kind returns without changes or a refresh.
                switch (this.MyRepositoryFile.ConnectionKindUniqueName.ToLower())
                {
                    case "standard$filelocal":
                    case "standard$fileremote":
                        System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
                        // Default path
                        if (TextBox_FolderPath.Text != "" && System.IO.Directory.Exists(TextBox_FolderPath.Text))
                            dlg.SelectedPath = TextBox_FolderPath.Text;
                        else if (System.IO.Directory.Exists(MyParent.DefaultFolderPath))
                            dlg.SelectedPath = System.IO.Path.GetFullPath(MyParent.DefaultFolderPath);
                        // Show dialog, if there is a selection
                        if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                            return;
                        string lPath = dlg.SelectedPath;
                        // A chosen folder makes the file MultipleInContainer with that folder as
                        // its path.
                        this.MyRepositoryFile.ObjectKind = InformationCarrier.InformationCarrierObjectKind.MultipleInContainer;
                        this.MyRepositoryFile.Path = lPath;
                        MyParent.UpdateObjectAttributeValue();    // This also tells the parent control that the file object has to be updated by calling {MyParent.ObjectAttribute.SetValue(this.MyRepositoryFile)}
                        break;
                    default:
                        return;
                }
                MyParent.Refresh();
                break;
            }
        }

        /// <summary>Folder path changed</summary>
        private void TextBox_FolderPath_TextChanged(object e, TextChangedEventArgs a)
        {
            // Typing a folder sets MultipleInContainer and the path but leaves the filter alone,
            // then reruns only the visibility pass.
            this.MyRepositoryFile.ObjectKind = InformationCarrier.InformationCarrierObjectKind.MultipleInContainer;
            this.MyRepositoryFile.Path = TextBox_FolderPath.Text;
            MyParent.UpdateObjectAttributeValue();
            RefreshVisibilityAndEnablement();
        }

        /// <summary>Folder filter changed</summary>
        private void TextBox_Folder_Filter_TextChanged(object e, TextChangedEventArgs a)
        {
            this.MyRepositoryFile.ObjectKind = InformationCarrier.InformationCarrierObjectKind.MultipleInContainer;
            // An empty filter box is stored as "*.*". For example, clearing the box gives Filter
            // "*.*", while "*.csv" is stored as typed.
            this.MyRepositoryFile.Filter = string.IsNullOrEmpty(TextBox_FolderFilter.Text) ? "*.*" : TextBox_FolderFilter.Text;
            MyParent.UpdateObjectAttributeValue();
            RefreshVisibilityAndEnablement();
        }

        /// <summary>Folder filter string changed</summary>
        private void Button_Folder_Filter_Click(object e, RoutedEventArgs a)
        {
            if (this.MyRepositoryFile == null)
                return;
            // The dialog starts with the current filter. Its return value is not checked, so
            // Filter always takes whatever the dialog holds when it closes.
            Window_FileNameFilter lWindow_FileNameFilter = new Window_FileNameFilter(Application.Current.MainWindow, this.MyRepositoryFile.Filter);
            bool? lResult = lWindow_FileNameFilter.ShowDialog();
            this.MyRepositoryFile.Filter = lWindow_FileNameFilter.Filter;
            // The file name box is set directly because no Refresh follows here.
            TextBox_FolderFileName.Text = MyRepositoryFile.Filter;
            MyParent.UpdateObjectAttributeValue();
        }

        /// <summary>Click event</summary>
        private void Folder_OpenFolder_Click(object e, RoutedEventArgs a)
        {
            // Get file destination
            string lFilePath = this.TextBox_FolderPath.Text;
            // Check path
            if (lFilePath != "" && System.IO.Directory.Exists(lFilePath))
            {
                // Open file
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(lFilePath));
                // The folder text box content is opened as typed, without GetPath().
                // Directory.Exists resolves a relative path against the process's current
                // directory.
                return;
            }
            MessageBox.Show("Could not find the folder.", "Error", MessageBoxButton.OK, MessageBoxImage.Question);
        }

        // * * *
        // Multiple files
        // * * *

        /// <summary>Add button</summary>
        private void Multiple_AddFile_Click(object e, RoutedEventArgs a)
        {
            while (true)
            {
                // Without a file, or when the dialog is cancelled, the list is left as it was.
                if (this.MyRepositoryFile == null)
                    break;
                Microsoft.Win32.OpenFileDialog lOpenFileDialog = new Microsoft.Win32.OpenFileDialog()
                {
                    Title = "Open file",
                    Filter = "All files|*.*|Tab delimited text (*.txt)|*.txt|CSV files (*.csv)|*.csv|Excel 2003 files (*.xls)|*.xls|Excel 2007 files|*.xslx",
                    FilterIndex = 0,
                    InitialDirectory = System.IO.Path.GetFullPath(MyParent.DefaultFolderPath)
                };
                bool? lResult = lOpenFileDialog.ShowDialog();
                if (lResult != true)
                    break;
                string lFileName = lOpenFileDialog.FileName;
                // Adding a file switches the kind to Multiple and appends the full path. The
                // parent's Refresh then rebuilds the list.
                this.MyRepositoryFile.ObjectKind = InformationCarrier.InformationCarrierObjectKind.Multiple;
                this.MyRepositoryFile.Paths.Add(lFileName);
                MyParent.UpdateObjectAttributeValue();
                MyParent.Refresh();
                break;
            }
        }

        /// <summary>Remove button</summary>
        private void Multiple_RemoveFile_Click(object e, RoutedEventArgs a)
        {
            // Removal uses the selected entry's Tag, which is the full path that was stored when
            // the list was built.
            ListBoxItem lListBoxItem = (ListBoxItem)this.ListBox_MultipleFiles.SelectedItem;
            while (true)
            {
                // With no selection or no Tag, the handler returns without a refresh.
                if (lListBoxItem == null)
                    return;
                if (lListBoxItem.Tag == null)
                    return;
                string lFile = lListBoxItem.Tag.ToString();
                this.MyRepositoryFile.Paths.Remove(lFile);
                MyParent.UpdateObjectAttributeValue();
                break;
            }
            MyParent.Refresh();
        }

        /// <summary>SelectionChanged event</summary>
        private void ListBox_MultipleFiles_SelectionChanged(object e, SelectionChangedEventArgs a)
        {
            // A new selection only changes enablement, mainly of the remove icon, so the full
            // Refresh is not needed.
            RefreshVisibilityAndEnablement();
        }
    }
}
