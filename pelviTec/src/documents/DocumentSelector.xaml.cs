/*
 * A WPF user control that shows one document as its folder path followed by its title, and lets
 * the user pick a different document in a Window_SelectDocument dialog. A document is stored
 * through Initialize and RefreshDocument, but the text box is filled only by Refresh. A click on
 * the edit hyperlink, or a double click on the text box when the control is not read-only, opens
 * the dialog. A confirmed choice of a Document is stored, announced through OnSelectionChanged and
 * then shown. MainController must be set before Initialize or Refresh is called, because both read
 * it.
 */
using System;
using System.Linq;
using pbl_bizLibEcm_blb.classes.documents;
using zallelor_winControls_wdl.controls.databind.forms;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using raldelio.system.tracking;
using pbl_bizLibEcm_blb.classes.schema;
using pbl_bizLibFormsGrids_blb.classes.forms;
using System.Windows.Markup;
using System.Windows.Threading;
using pelviTec.main;

namespace pelviTec.controls.documents
{
    public partial class DocumentSelector : UserControl, IComponentConnector
    {
        #region MainController property

        MainController property_MainController;

        public MainController MainController
        {
            get { return property_MainController; }
            set { property_MainController = value; }
        }

        #endregion
        #region IsReadOnly property

        bool property_IsReadOnly = false;

        public bool IsReadOnly
        {
            get { return property_IsReadOnly; }
            set { property_IsReadOnly = value; }
        }

        #endregion
        #region SelectedDocument property

        Document property_SelectedDocument;

        public Document SelectedDocument
        {
            get { return property_SelectedDocument; }
            set { property_SelectedDocument = value; }
        }

        #endregion
        #region CurrentDocumentFolder property

        DocumentFolder property_CurrentDocumentFolder;

        public DocumentFolder CurrentDocumentFolder
        {
            get { return property_CurrentDocumentFolder; }
            set { property_CurrentDocumentFolder = value; }
        }

        #endregion
        #region OnSelectionChanged Event
        public event EventHandler OnSelectionChanged;
        #endregion
        #region Constructors
        public DocumentSelector()
            : this(null) { }

        /// <summary>
        /// The parameterless constructor passes null here, so a control created that way needs
        /// MainController assigned afterwards.
        /// </summary>
        public DocumentSelector(MainController aMainController)
        {
            MainController = aMainController;
            InitializeComponent();
        }
        public void Initialize(Document aDocument)
        {
            Image_EditDocument.Visibility = System.Windows.Visibility.Visible;
            // With no selected project the stored document is left unchanged; RefreshDocument
            // would otherwise clear it.
            if (MainController.SelectedProject == null) return;
            RefreshDocument(aDocument);
        }
        public void Refresh()
        {
            // The text is cleared first so that a null SelectedDocument shows an empty box rather
            // than the previous document.
            TextBox_Documents.Text = "";
            if (SelectedDocument != null)
            {
                // A document without a folder shows its title label alone; otherwise its folder
                // path comes first. Both labels use the current UI culture name.
                TextBox_Documents.Text =
                    (SelectedDocument.Folder != null ? SelectedDocument.Folder.GetPath(MainController.UserPreferenceStatement.CurrentUICultureName, "*") : "") +
                    SelectedDocument.GetTitleLabel(MainController.UserPreferenceStatement.CurrentUICultureName, "*");                
            }
            RefreshEditIcon();
        }
        private void RefreshEditIcon()
        {
            // IsReadOnly chooses the icon and also disables the hyperlink, so read-only blocks
            // clicks on the link itself.
            if (!IsReadOnly)
            {
                Image_EditDocument.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_define.png"));
                Hyperlink_EditDocument.IsEnabled = true;
            }
            else
            {
                Image_EditDocument.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_define_disabled.png"));
                Hyperlink_EditDocument.IsEnabled = false;
            }
        }
        private void RefreshDocument(Document aDocument)
        {
            // Without a selected project any document passed in is replaced by null.
            if (MainController.SelectedProject == null) aDocument = null;
            SelectedDocument = aDocument;
            RefreshEditIcon();
        }
        #endregion
        #region Hyperlink_EditDocument
        private void Hyperlink_EditDocument_MouseEnter(object sender, EventArgs e)
        {
            Hyperlink link = (Hyperlink)sender;
            link.TextDecorations = TextDecorations.Underline;
        }

        private void Hyperlink_EditDocument_MouseLeave(object sender, EventArgs e)
        {
            Hyperlink link = (Hyperlink)sender;
            link.TextDecorations = null;
        }

        private void Hyperlink_EditDocument_MouseLeftClick(object sender, RoutedEventArgs e)
        {
            Window_SelectDocument window =
                new Window_SelectDocument(MainController, SmartListView.SmartListViewSelectionMode.Single, CurrentDocumentFolder, SelectedDocument);
            window.Initialize(CurrentDocumentFolder, SelectedDocument);
            bool? dialogResult = window.ShowDialog();
            // IsEchaped is true when the dialog was cancelled, and then the current selection is
            // kept.
            if (window.IsEchaped) return;
            // Only the first selected entry is used, and only when it is a Document; anything else
            // leaves the selection as it was.
            if (window.SelectedDocuments.Count <= 0 ||
                !(window.SelectedDocuments[0] is Document)) return;

            SelectedDocument = (Document)window.SelectedDocuments[0];
            // The event is raised before Refresh, so handlers already see the new SelectedDocument
            // while the text box still shows the old one.
            if (OnSelectionChanged != null) OnSelectionChanged(sender, e);
            Refresh();
        }

        private void TextBox_Documents_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The double click checks IsReadOnly itself because it bypasses the disabled
            // hyperlink.
            if (IsReadOnly) return;
            // It is called with null sender and arguments, so OnSelectionChanged subscribers
            // receive nulls in this case.
            Hyperlink_EditDocument_MouseLeftClick(null, null);
        }
        #endregion
    }
}
