/*
 * A two-page WPF wizard that builds a new Document in memory for a chosen MetaObject, information
 * carrier kind and information kind. Initialize creates the document, and Refresh redraws every
 * control from the document and from mCurrentIndex. Each selection handler writes the user's
 * choice back into the document and, in most cases, calls Refresh again. Next rebuilds the
 * document and hosts an attribute viewer on page 1. Add checks the document, sets its title,
 * clears IsEchaped and closes. IsEchaped stays true when the window is closed in any other way.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using raldelio.data.connections;
using raldelio.data.@global;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.schema;
using raldelio.system;
using raldelio.system.script;
using raldelio.system.tracking;
using raldelio.business;
using raldelio.business.universe;

using pbl_bizLibEcm_blb.classes.schema;
using pbl_bizLibEcm_blb.classes.documents;

using pbl_bizLibFormsGrids_blb.classes.forms;


using pelviTec.controls.attributes;
using pelviTec.controls.documents;
using pelviTec.controls.schema;
using pelviTec.main;



using System.Windows;
using System.Windows.Controls;

namespace pelviTec.controls.documents
{
    public partial class Window_Document_Add : Window
    {
        #region Parameters
        // MainController
        public MainController MainController
        {
            get { return mMainController; }
            set { mMainController = value; }
        }
        /// <summary>
        /// Gives the owner window, the UI culture name, the business universe and the attribute
        /// viewer factory. Initialize and Refresh use it without a null check.
        /// </summary>
        private MainController mMainController = null;

        // IsEscaped
        public bool IsEchaped
        {
            get { return mIsEchaped; }
            set { mIsEchaped = value; }
        }
        /// <summary>
        /// Initialize sets this to true, and only a successful button_Add_Click sets it to false.
        /// Escape and Cancel both leave it true.
        /// </summary>
        private bool mIsEchaped = false;


        // CurrentDocument
        public Document CurrentDocument
        {
            get { return mCurrentDocument; }
            set { mCurrentDocument = value; }
        }
        /// <summary>
        /// Replaced by a new instance each time Initialize runs, including the run triggered by
        /// Next.
        /// </summary>
        private Document mCurrentDocument = null;


        // mCurrentIndex
        private int mCurrentIndex = 0;


        // mCurrentDocumentFolder
        private DocumentFolder mCurrentDocumentFolder = null;



        // mCurrentAttributeViewer
        private UserControl mCurrentAttributeViewer = null;
        #endregion

        #region constructors
        /// <summary>
        /// The folder and the key handler are set before Initialize, because Initialize calls
        /// Refresh, which fills the MetaObject combo from the folder.
        /// </summary>
        public Window_Document_Add(MainController aMainController, MetaObject aMetaObject, InformationCarrier.InformationCarrierKind aInformationCarrierKind, DocumentFolder aDocumentFolder)
        {
            InitializeComponent();


            if (aMainController != null)
                this.Owner = aMainController.MainWindow;

            this.MainController = aMainController;
            this.mCurrentDocumentFolder = aDocumentFolder;

            // Escape closes the window without touching IsEchaped, so it reads as a cancel.
            this.KeyDown += new KeyEventHandler(Window_Document_Add_KeyDown);

            // Initialize variables
            Initialize(aInformationCarrierKind, aMetaObject);
        }
        #endregion

        #region methods
        public void Initialize(InformationCarrier.InformationCarrierKind aInformationCarrierKind)
        {
            Initialize(aInformationCarrierKind, null);
        }
        /// <summary>
        /// Defaults the carrier kind to RepositoryFile.
        /// </summary>
        public void Initialize(MetaObject aMetaObject)
        {
            Initialize(InformationCarrier.InformationCarrierKind.RepositoryFile, aMetaObject);
        }
        /// <summary>
        /// Discards any previous document and resets IsEchaped to true. It gives the new document a
        /// title under the current UI culture taken from its Name, and adds Application-level
        /// schema and settings specification levels. It then redraws the window.
        /// </summary>
        public void Initialize(InformationCarrier.InformationCarrierKind aInformationCarrierKind, MetaObject aMetaObject)
        {
            this.IsEchaped = true;

            // Creates a new Document
            CurrentDocument = new Document(aInformationCarrierKind, aMetaObject);

            CurrentDocument.Title.AddValue(this.MainController.UserPreferenceStatement.CurrentUICultureName, CurrentDocument.Name);

            CurrentDocument.Configuration.SchemaSpecificationLevels.Add(InformationSpecificationLevel.Application);
            CurrentDocument.Configuration.SettingsSpecificationLevels.Add(InformationSpecificationLevel.Application);

            this.Refresh();
        }
        /// <summary>
        /// Each control's handler is detached while the control is filled and selected, then
        /// attached again. This keeps a selection made in code from being written back into the
        /// document as if the user had chosen it.
        /// </summary>
        public void Refresh()
        {
            // ComboBox_MetaObjects
            ComboBox_MetaObjects.SelectionChanged -= new SelectionChangedEventHandler(ComboBox_MetaObjects_SelectionChange); // Change the event temporarilly

            ComboBox_MetaObjects.Items.Clear();

            if (mCurrentDocumentFolder != null)
            {
                foreach (MetaObject mO in mCurrentDocumentFolder.GetSubMetaObjects())
                {
                    // A null sub-object becomes a "-- None --" entry with a null Tag, so a
                    // document whose MetaObject is null matches it in the lookup below.
                    if (mO == null)
                        ComboBox_MetaObjects.Items.Add(new ComboBoxItem() { Content = "-- None --", Tag = null, });
                    else
                        ComboBox_MetaObjects.Items.Add(new ComboBoxItem() { Content = mO.GetTitleLabel(this.MainController.UserPreferenceStatement.CurrentUICultureName, "*"), Tag = mO });
                }
            }

            // Matches Tag to the document's MetaObject by reference. If nothing matches,
            // SelectedItem is null.
            if (CurrentDocument != null)
                ComboBox_MetaObjects.SelectedItem = ComboBox_MetaObjects.Items.Cast<ComboBoxItem>().Where(c => c.Tag == CurrentDocument.MetaObject).FirstOrDefault();

            ComboBox_MetaObjects.SelectionChanged += new SelectionChangedEventHandler(ComboBox_MetaObjects_SelectionChange);


            // ComboInformationKinds
            ComboBox_InformationKinds.SelectionChanged -= new SelectionChangedEventHandler(ComboBox_InformationKinds_SelectionChange); // Change the event temporarilly

            // Keeps item 0, which this method never rebuilds, and removes every other item. The
            // auto-select step below treats index 0 as "nothing chosen".
            while (ComboBox_InformationKinds.Items.Count > 1)
                ComboBox_InformationKinds.Items.RemoveAt(1);

            List<InformationKind> informationKinds = this.MainController.ProjectManager.BusinessUniverse.GetInformationKinds(null, BaseDataSchema.BaseDataSchemaKind.DocumentSchema);
            // Lists only the document-schema information kinds that have at least one format for
            // the document's current carrier kind. The list is empty when there is no document.
            foreach (InformationKind informationKind in informationKinds.Where(iK => iK.Formats.Any(f => (CurrentDocument != null && f.InformationCarrierKind == CurrentDocument.InformationCarrierKind))).ToList())
                ComboBox_InformationKinds.Items.Add(new ComboBoxItem() { Content = informationKind.GetTitleLabel(this.MainController.UserPreferenceStatement.CurrentUICultureName, "*"), Tag = informationKind.UniqueName });

            if (CurrentDocument != null)
                ComboBox_InformationKinds.SelectedItem = ComboBox_InformationKinds.Items.Cast<ComboBoxItem>().Where(c => c.Tag != null && c.Tag.ToString() == CurrentDocument.InformationKindUniqueName).FirstOrDefault();

            // The handler is attached again before the auto-select below, so an automatic choice
            // of index 1 does write that kind's UniqueName into the document.
            ComboBox_InformationKinds.SelectionChanged += new SelectionChangedEventHandler(ComboBox_InformationKinds_SelectionChange);

            // Selects the last available InformationKind if none selected
            if (ComboBox_InformationKinds.SelectedItem == null || ComboBox_InformationKinds.SelectedIndex == 0)
            {
                // A count of 2 means exactly one real kind follows item 0, so that kind is picked.
                // Example: with 3 items, index 0 is selected and the user must choose. With 1
                // item, index 0 is also selected.
                if (ComboBox_InformationKinds.Items.Count == 2)
                    ComboBox_InformationKinds.SelectedIndex = 1;
                else
                    ComboBox_InformationKinds.SelectedIndex = 0;
            }


            // Radio buttons
            RadioButton_RepositoryFile.Checked -= new RoutedEventHandler(Data_Kind_Changed);
            RadioButton_DatabaseTable.Checked -= new RoutedEventHandler(Data_Kind_Changed);
            RadioButton_Data.Checked -= new RoutedEventHandler(Data_Kind_Changed);
            RadioButton_Email.Checked -= new RoutedEventHandler(Data_Kind_Changed);
            // All four buttons are cleared with their handlers detached, then the one that matches
            // the carrier kind is checked. Any kind other than DatabaseTable, Data or Email checks
            // RepositoryFile.
            RadioButton_RepositoryFile.IsChecked = RadioButton_DatabaseTable.IsChecked = RadioButton_Data.IsChecked = RadioButton_Email.IsChecked = false;
            if (CurrentDocument != null)
            {
                switch (this.CurrentDocument.InformationCarrierKind)
                {
                    case InformationCarrier.InformationCarrierKind.DatabaseTable:
                        RadioButton_DatabaseTable.IsChecked = true;
                        break;
                    case InformationCarrier.InformationCarrierKind.Data:
                        RadioButton_Data.IsChecked = true;
                        break;
                    case InformationCarrier.InformationCarrierKind.Email:
                        RadioButton_Email.IsChecked = true;
                        break;
                    default:
                        RadioButton_RepositoryFile.IsChecked = true;
                        break;
                }
            }
            RadioButton_RepositoryFile.Checked += new RoutedEventHandler(Data_Kind_Changed);
            RadioButton_DatabaseTable.Checked += new RoutedEventHandler(Data_Kind_Changed);
            RadioButton_Data.Checked += new RoutedEventHandler(Data_Kind_Changed);
            RadioButton_Email.Checked += new RoutedEventHandler(Data_Kind_Changed);

            // Hidden keeps each page's layout space, so the window does not resize when the page
            // changes.
            StackPanel_Page0.Visibility = (mCurrentIndex == 0) ? Visibility.Visible : Visibility.Hidden;

            StackPanel_Page1.Visibility = (mCurrentIndex == 1) ? Visibility.Visible : Visibility.Hidden;

            // Previous works only on page 1 and Next only on page 0. Add is shown only on page 1.
            button_Previous.IsEnabled = (mCurrentIndex == 1);
            button_Add.Visibility = (mCurrentIndex == 1) ? Visibility.Visible : Visibility.Hidden;
            button_Next.IsEnabled = (mCurrentIndex == 0);

            // Display adapted sub title
            this.Label_Title1_File.Visibility = (this.CurrentDocument != null && this.CurrentDocument.InformationCarrierKind == InformationCarrier.InformationCarrierKind.RepositoryFile) ? Visibility.Visible : Visibility.Collapsed;

            this.Label_Title1_DatabaseTable.Visibility = (this.CurrentDocument != null && this.CurrentDocument.InformationCarrierKind == InformationCarrier.InformationCarrierKind.DatabaseTable) ? Visibility.Visible : Visibility.Collapsed;

            this.Label_Title1_Data.Visibility = (this.CurrentDocument != null && this.CurrentDocument.InformationCarrierKind == InformationCarrier.InformationCarrierKind.Data) ? Visibility.Visible : Visibility.Collapsed;

            this.Label_Title1_Email.Visibility = (this.CurrentDocument != null && this.CurrentDocument.InformationCarrierKind == InformationCarrier.InformationCarrierKind.Email) ? Visibility.Visible : Visibility.Collapsed;

            // Attribute view display
            if (mCurrentAttributeViewer != null && mCurrentAttributeViewer is AttributeViewer_Document)
                (mCurrentAttributeViewer as AttributeViewer_Document).Refresh();
        }
        #endregion
        #region events
        void AddLogMessage_event(DataFormAttribute e, TaskLog aTaskLog) { }
        void LogMessageBox_event(DataFormAttribute e, TaskLog aTaskLog) { }
        // Events
        private void ComboBox_InformationKinds_SelectionChange(object e, RoutedEventArgs a)
        {
            if (this.CurrentDocument == null)
                return;

            if (this.ComboBox_InformationKinds.SelectedItem == null || ((ComboBoxItem)this.ComboBox_InformationKinds.SelectedItem).Tag == null)
                return;

            this.CurrentDocument.InformationKindUniqueName = ((ComboBoxItem)this.ComboBox_InformationKinds.SelectedItem).Tag.ToString();
        }
        private void ComboBox_MetaObjects_SelectionChange(object e, RoutedEventArgs a)
        {
            // Choosing "-- None --" passes a null MetaObject to UpdateMetaObject, together with
            // the current UI culture name.
            this.CurrentDocument.UpdateMetaObject((MetaObject)((ComboBoxItem)this.ComboBox_MetaObjects.SelectedItem).Tag, this.MainController.UserPreferenceStatement.CurrentUICultureName);
        }

        private void Window_Document_Add_KeyDown(object e, KeyEventArgs a)
        {
            if (a.Key != Key.Escape)
                return;

            this.Close();
        }
        /// <summary>
        /// Shared by the radio buttons and the hyperlinks, and matched by sender reference. An
        /// unknown sender leaves the carrier kind as it is but still triggers Refresh. Refresh then
        /// rebuilds the information kind list for the new carrier kind, which can auto-select a
        /// kind or fall back to index 0.
        /// </summary>
        private void Data_Kind_Changed(object e, RoutedEventArgs a)
        {
            if (this.CurrentDocument == null)
                return;

            if (e == Hyperlink_File || e == RadioButton_RepositoryFile)
                this.CurrentDocument.InformationCarrierKind = InformationCarrier.InformationCarrierKind.RepositoryFile;
            else if (e == Hyperlink_Data || e == RadioButton_Data)
                this.CurrentDocument.InformationCarrierKind = InformationCarrier.InformationCarrierKind.Data;
            else if (e == Hyperlink_DatabaseTable || e == RadioButton_DatabaseTable)
                this.CurrentDocument.InformationCarrierKind = InformationCarrier.InformationCarrierKind.DatabaseTable;
            else if (e == Hyperlink_Email || e == RadioButton_Email)
                this.CurrentDocument.InformationCarrierKind = InformationCarrier.InformationCarrierKind.Email;

            this.Refresh();
        }

        /// <summary>
        /// Runs two checks in order: a kind name must be present, then the document's literal value
        /// must be an InformationCarrier. Any error is shown in a message box owned by the main
        /// window, and the wizard stays open.
        /// </summary>
        private void button_Add_Click(object e, RoutedEventArgs a)
        {
            TaskLog taskLog = new TaskLog();
            InformationCarrier informationCarrier = null;

            // Reject wrose cases (i.e. do not have the minimum required to validate a new entity)
            if (this.CurrentDocument == null || this.CurrentDocument.InformationKindUniqueName == "")
                taskLog.AddTaskError("Document kind missing", TaskResult.TaskResultCriticality.High, "", "The information kind of the document is missing.");
            else
            {
                informationCarrier = (InformationCarrier)this.CurrentDocument.GetValue(DataExpressionKind.Literal, null, null);
                // The carrier passes when it has no connection configuration, or when its
                // connection kind name equals BasicConnectionKind.Any.
                if (informationCarrier == null || (informationCarrier.ConnectionConfiguration != null && informationCarrier.ConnectionConfiguration.ConnectionKindUniqueName != BasicConnectionKind.Any.ToString()))
                    taskLog.AddTaskError("Document connection configuration missing", TaskResult.TaskResultCriticality.High, "", "The connection configuration of the document is missing.");
            }
                
            if (taskLog.HasTaskErrorsOrExceptions())
            {
                TaskLogMessageBox.Show(taskLog, this.Owner, null);
                return;
            }

            // For Email, a generic "Email" title is replaced by the document Name with "Document"
            // swapped for "Email". Example: Name "Document3" gives "Email3".
            string defaultContent = informationCarrier.GetDefaultTitle();
            
            switch (this.CurrentDocument.InformationCarrierKind)
            {
                case InformationCarrier.InformationCarrierKind.Email:
                    if (defaultContent == "Email")
                        defaultContent = this.CurrentDocument.Name.Replace("Document", "Email");
                    break;
            }
            
            // The second assignment replaces the first object. The title therefore ends up holding
            // defaultContent under the current UI culture name only.
            this.CurrentDocument.Title = new GlobalObjectAttribute("*", defaultContent);
            this.CurrentDocument.Title = new GlobalObjectAttribute(this.MainController.UserPreferenceStatement.CurrentUICultureName, defaultContent);

            // Put IsEchaped to false, to notify the parent form that no need to back operations on the database table
            this.IsEchaped = false;

            // Close the form
            this.Close();
        }
        private void button_Cancel_Click(object e, RoutedEventArgs a)
        {
            // Put IsEchaped to true, to notify the parent that the user want to back operations on the database table
            this.IsEchaped = true;

            // Close the form
            this.Close();
        }
        /// <summary>
        /// The guard only catches negative values, so from page 1 the index becomes 0.
        /// </summary>
        private void button_Previous_Click(object e, RoutedEventArgs a)
        {
            // Update indexes
            this.mCurrentIndex = (this.mCurrentIndex < 0) ? 0 : this.mCurrentIndex - 1;

            // Update the UI
            this.Refresh();
        }
        /// <summary>
        /// Next refuses to advance without a kind name, showing the same error that Add uses.
        /// </summary>
        private void button_Next_Click(object e, RoutedEventArgs a)
        {
            if (CurrentDocument == null || CurrentDocument.InformationKindUniqueName == "")
            {
                TaskLog taskLog = new TaskLog();
                taskLog.AddTaskError("Document kind missing", TaskResult.TaskResultCriticality.High, "", "The information kind of the document is missing.");

                TaskLogMessageBox.Show(taskLog, this.Owner, null);

                return;
            }

            // Update indexes
            this.mCurrentIndex = (this.mCurrentIndex > 1) ? 1 : this.mCurrentIndex + 1;

            // Prepare the attribute viewer
            string val = this.CurrentDocument.InformationKindUniqueName;

            // To generate the right format and all, the document needs to be recreated
            Initialize(this.CurrentDocument.InformationCarrierKind, this.CurrentDocument.MetaObject);
            this.CurrentDocument.InformationKindUniqueName = val;

            // Creates a DefineSettings viewer for the new document. Document selection and the
            // format and schema sections are hidden, and auto-detection and automatic schema
            // editing or updating are turned off.
            this.mCurrentAttributeViewer = AttributeViewerHandler.GetAttributeViewer(this.MainController, this.CurrentDocument, AttributeViewerHandler.EditionMode.DefineSettings, false, new List<AttributeViewerHandler.Option>() { AttributeViewerHandler.Option.DoNotAllowDocumentSelection, AttributeViewerHandler.Option.HideFormatSection, AttributeViewerHandler.Option.HideSchemaSection, AttributeViewerHandler.Option.DoNotAutomaticallyAutoDetect, AttributeViewerHandler.Option.DoNotAutomaticallyEditSchema, AttributeViewerHandler.Option.DoNotAutomaticallyUpdateSchema }, null, null);

            // The panel is cleared first so a new viewer replaces the old one. A null viewer
            // leaves the panel empty.
            this.StackPanel_AttributeViewer.Children.Clear();
            if (this.mCurrentAttributeViewer != null)
            {
                this.mCurrentAttributeViewer.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                this.mCurrentAttributeViewer.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                this.mCurrentAttributeViewer.MinWidth = 400;

                this.StackPanel_AttributeViewer.Children.Add(this.mCurrentAttributeViewer);
            }

            // Update the UI
            this.Refresh();
        }

        // internal methods
        public TaskLog CheckValues()
        {
            TaskLog taskLog = new TaskLog(TaskLog.LogMode.Manual);

            return taskLog;
        }
        #endregion
    }
}
