/*
 * A WPF dialog that edits one document's title and meta object, and shows the attribute viewer
 * only for documents carried as repository files. The constructor stores the controller, document
 * and folder, hooks the Escape key, then calls Initialize, which sets up the attribute viewer and
 * calls Refresh. Refresh binds the title form, fills the meta object combo box from the folder and
 * selects the document's current meta object. Picking another entry writes that meta object into
 * the document. IsEchaped lets a caller tell whether the close button or some other path dismissed
 * the window, and CheckValues reports an empty title.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace pelviTec.controls.documents
{
    /// <summary>
    /// Logique d'interaction pour Window_Document_Edit.xaml
    /// </summary>
    public partial class Window_Document_Edit : Window
    {

        /// <summary>
        /// Initialize sets this to true, and within this class only Button_Close_Click sets it to
        /// false, so Escape or the title bar close leave it true.
        /// </summary>
        public bool IsEchaped
        {
            get { return this.isEchaped; }
            set { this.isEchaped = value; }
        }

        public pelviTec.main.MainController MainController
        {
            get { return this.mainController; }
            set { this.mainController = value; }
        }

        pbl_bizLibEcm_blb.classes.documents.Document currentDocument = null;
        public pbl_bizLibEcm_blb.classes.documents.Document CurrentDocument
        {
            get { return this.currentDocument; }
            set { this.currentDocument = value; }
        }

        pelviTec.main.MainController mainController;
        pbl_bizLibEcm_blb.classes.documents.DocumentFolder currentDocumentFolder = null;
        bool isEchaped;

        /// <summary>
        /// Owner is set only when a controller is given, but Refresh reads the controller's user
        /// preferences, so the controller must be set before Initialize runs.
        /// </summary>
        public Window_Document_Edit(pelviTec.main.MainController aMainController, pbl_bizLibEcm_blb.classes.documents.Document aDocument, pbl_bizLibEcm_blb.classes.documents.DocumentFolder aDocumentFolder)
        {
            this.InitializeComponent();
            if (aMainController != null)
                this.Owner = aMainController.MainWindow;

            this.MainController = aMainController;

            this.CurrentDocument = aDocument;
            this.currentDocumentFolder = aDocumentFolder;

            // Escape is handled here rather than by a cancel button, and it closes the window
            // without touching IsEchaped.
            this.KeyDown += this.Window_KeyDown;

            this.Initialize();
        }

        public void Initialize()
        {
            // Reset on every Initialize, so calling it again on a reused window restores the
            // dismissed-by-other-means default.
            this.IsEchaped = true;

            this.AttributeViewer_Document1.MainController = this.MainController;
            this.AttributeViewer_Document1.SpecificationLevel = raldelio.data.information.InformationSpecificationLevel.Runtime;
            this.AttributeViewer_Document1.IsAttributeOptionConsidered = false;
            // The viewer does not auto-detect, edit or update the schema, hides the format and
            // schema sections, and forbids choosing another document.
            this.AttributeViewer_Document1.Options = new System.Collections.Generic.List<pelviTec.controls.attributes.AttributeViewerHandler.Option> { pelviTec.controls.attributes.AttributeViewerHandler.Option.DoNotAllowDocumentSelection, pelviTec.controls.attributes.AttributeViewerHandler.Option.HideFormatSection, pelviTec.controls.attributes.AttributeViewerHandler.Option.HideSchemaSection, pelviTec.controls.attributes.AttributeViewerHandler.Option.DoNotAutomaticallyAutoDetect, pelviTec.controls.attributes.AttributeViewerHandler.Option.DoNotAutomaticallyEditSchema, pelviTec.controls.attributes.AttributeViewerHandler.Option.DoNotAutomaticallyUpdateSchema };

            this.Refresh();
        }

        /// <summary>
        /// Safe to call again: the image set, form binding and combo items are all rebuilt from the
        /// current document and folder.
        /// </summary>
        public void Refresh()
        {
            this.ObjectFormBox_Labels.ImageSourceSet = new zallelor_winControls_wdl.controls.databind.forms.viewers.FormBoxAttributeViewer.FormBoxAttributeViewer_ImageSourceSet
            {
                Source_Edit = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png")),
                Source_Save = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png")),
                Source_SaveCancel = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png")),
            };

            this.ObjectFormBox_Labels.CurrentUICulture = this.MainController.UserPreferenceStatement.CurrentUICultureName;
            this.ObjectFormBox_Labels.CurrentMode = pbl_bizLibFormsGrids_blb.classes.forms.DataForm.FormBoxMode.Edit;
            this.ObjectFormBox_Labels.EditionMode = zallelor_winControls_wdl.controls.databind.forms.viewers.BasicFormBoxAttributeViewer.BasicFormBoxAttributeViewer_EditionMode.Direct;

            // Binds one Title text box to the document's Title field. Its CurrentKey option
            // carries the user's UI culture name.
            this.ObjectFormBox_Labels.SetObject(this.currentDocument, new System.Collections.Generic.List<pbl_bizLibFormsGrids_blb.classes.forms.DataFormAttribute>
            {
                new pbl_bizLibFormsGrids_blb.classes.forms.DataFormAttribute
                {
                    Name = "Title",
                    BoundDataField = "Title",
                    Text = "Title",
                    Width = "450",
                    ControlType = raldelio.data.controls.DataControlType.TextBox,
                    ControlOptions = new System.Collections.Generic.List<raldelio.data.objects.KeyValue> { new raldelio.data.objects.KeyValue("CurrentKey", this.MainController.UserPreferenceStatement.CurrentUICultureName) },
                    IsFocus = true,
                },
            });

            // The handler is detached while the items are cleared, refilled and preselected, so
            // that filling the combo does not call UpdateMetaObject on the document.
            this.ComboBox_MetaObjects.SelectionChanged -= this.ComboBox_MetaObjects_SelectionChanged;
            this.ComboBox_MetaObjects.Items.Clear();
            if (this.currentDocumentFolder != null)
            {
                foreach (pbl_bizLibEcm_blb.classes.schema.MetaObject subMetaObject in this.currentDocumentFolder.GetSubMetaObjects())
                {
                    // A null entry in the folder's list becomes a "-- None --" item whose Tag is
                    // null.
                    if (subMetaObject == null)
                        this.ComboBox_MetaObjects.Items.Add(new ComboBoxItem { Content = "-- None --", Tag = null });
                    else this.ComboBox_MetaObjects.Items.Add(new ComboBoxItem { Content = subMetaObject.GetTitleLabel(this.MainController.UserPreferenceStatement.CurrentUICultureName, "*"), Tag = subMetaObject });
                }
            }

            if (this.currentDocument != null)
            {
                // Tags are compared by reference with the document's MetaObject. If the document
                // has no meta object and the folder list holds a null, the "-- None --" item
                // matches. If nothing matches, FirstOrDefault yields null and the combo has no
                // selection.
                this.ComboBox_MetaObjects.SelectedItem = this.ComboBox_MetaObjects.Items.Cast<ComboBoxItem>().Where(e => e.Tag == this.currentDocument.MetaObject).FirstOrDefault();
            }

            this.ComboBox_MetaObjects.SelectionChanged += this.ComboBox_MetaObjects_SelectionChanged;

            // Hidden rather than Collapsed, so the viewer keeps its layout space when it is not
            // shown.
            this.AttributeViewer_Document1.Visibility = ((this.currentDocument != null) && (this.currentDocument.InformationCarrierKind == raldelio.data.information.InformationCarrier.InformationCarrierKind.RepositoryFile)) ? Visibility.Visible : Visibility.Hidden;
            if (this.currentDocument == null)
                return;

            // Only repository files get their attributes loaded. Other carrier kinds leave the
            // hidden viewer untouched.
            switch (this.currentDocument.InformationCarrierKind)
            {
                case raldelio.data.information.InformationCarrier.InformationCarrierKind.RepositoryFile:
                    this.AttributeViewer_Document1.ObjectAttribute = this.currentDocument;
                    this.AttributeViewer_Document1.Refresh();
                    break;
                default: break;
            }
        }

        void ObjectFormBox_Labels_OnAttributeUpdated(pbl_bizLibFormsGrids_blb.classes.forms.DataFormAttribute aDataFormAttribute, raldelio.system.tracking.TaskLog aTaskLog)
        {
        }

        /// <summary>
        /// Ignored when there is no document. Otherwise it runs only for user selections, because
        /// Refresh detaches it while filling the combo.
        /// </summary>
        void ComboBox_MetaObjects_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (this.currentDocument == null)
                return;
            // Choosing "-- None --" passes a null meta object. The form is then refreshed so it
            // shows the document after the update.
            this.currentDocument.UpdateMetaObject((pbl_bizLibEcm_blb.classes.schema.MetaObject)((ComboBoxItem)ComboBox_MetaObjects.SelectedItem).Tag, this.MainController.UserPreferenceStatement.CurrentUICultureName);
            this.ObjectFormBox_Labels.Refresh();
        }

        void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                // IsEchaped stays true on this path.
                this.Close();
            }
        }

        void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            // Cleared before Close so that Closing or Closed handlers already see the close-button
            // outcome.
            this.IsEchaped = false;
            this.Close();
        }

        /// <summary>
        /// Returns a manual-mode log that the caller must inspect. If the form has no attribute
        /// named "title", the log comes back with no errors.
        /// </summary>
        public raldelio.system.tracking.TaskLog CheckValues()
        {
            raldelio.system.tracking.TaskLog ret = new raldelio.system.tracking.TaskLog(raldelio.system.tracking.TaskLog.LogMode.Manual);

            pbl_bizLibFormsGrids_blb.classes.forms.DataFormAttribute dataFormAttribute = this.ObjectFormBox_Labels.DataForm.GetAttributeWithName("title");
            if (dataFormAttribute != null)
            {
                string value = dataFormAttribute.GetValue();
                // Only a null or zero-length title is rejected. A title of spaces, such as "   ",
                // passes.
                if ((value == null) || (value == ""))
                {
                    ret.AddTaskError("Title empty.", raldelio.system.tracking.TaskResult.TaskResultCriticality.High, "pelviTec", "");
                }
            }

            return ret;
        }
    }
}
