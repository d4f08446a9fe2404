/*
 * Displays one chosen DocumentFolder of the current project as a path in a text box and lets the
 * user replace it through a modal selection window. Initialize stores the starting folder, and
 * Refresh writes its path and updates the edit icon. Clicking the edit link, or double-clicking
 * the text box, opens Window_SelectDocumentFolder. After a choice the control raises
 * OnSelectionChanged and refreshes. MainController has to be set before any of these run, because
 * each one reads its SelectedProject or UserPreferenceStatement.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using pelviTec.main;
using pbl_bizLibEcm_blb.classes.documents;

namespace pelviTec.controls.documents
{
    public partial class DocumentFolderSelector : UserControl
    {
        public MainController MainController { get; set; }
        /// <summary>
        /// Read by setSelectable and the double-click handler. Changing it takes effect on the next
        /// Refresh or Initialize.
        /// </summary>
        public bool IsReadOnly { get; set; }

        public DocumentFolderSelector() 
        {
            MainController = null;
            InitializeComponent();
        }

        public DocumentFolderSelector(MainController aMainController) 
        { 
            MainController = aMainController;
            InitializeComponent();
        }

        private DocumentFolder _SelectedDocumentFolder = null;
        /// <summary>
        /// The setter only stores the folder; the text box is updated only after Refresh is called.
        /// </summary>
        public DocumentFolder SelectedDocumentFolder
        {
            get { return _SelectedDocumentFolder; }
            set { _SelectedDocumentFolder = value; }
        }

        /// <summary>
        /// When no project is selected this returns before storing the folder, so the previous
        /// selection and edit state stay as they were. The text box is filled only by a later
        /// Refresh.
        /// </summary>
        public void Initialize(DocumentFolder aDocumentFolder)
        {
            Image_EditDocumentFolder.Visibility = Visibility.Visible;


            if (MainController.SelectedProject == null)
                return;

            SelectDocumentFolder(aDocumentFolder);
        }

        public void Refresh()
        {
            TextBox_Collections.Text = "";

            if (_SelectedDocumentFolder != null)
            {
                // Builds the path in the user's current UI culture. When nothing is selected the
                // text stays empty.
                TextBox_Collections.Text = _SelectedDocumentFolder.GetPath(MainController.UserPreferenceStatement.CurrentUICultureName, "*", null);
            }

            setSelectable();
        }

        /// <summary>
        /// Swaps the edit icon for its disabled version and disables the hyperlink when read-only,
        /// which blocks clicks. Double-clicks are blocked separately in
        /// TextBox_Collections_MouseDoubleClick.
        /// </summary>
        private void setSelectable()
        {
            if (IsReadOnly == true)
            {
                Image_EditDocumentFolder.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/" + "icon_define_disabled.png"));
                Hyperlink_EditDocumentFolder.IsEnabled = false ;
            }
            else
            {
                Image_EditDocumentFolder.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/" + "icon_define.png"));
                Hyperlink_EditDocumentFolder.IsEnabled = true;
            }


        }

        /// <summary>
        /// Without a selected project the selection is cleared to null rather than keeping
        /// aDocumentFolder.
        /// </summary>
        private void SelectDocumentFolder(DocumentFolder aDocumentFolder)
        {
            if (MainController.SelectedProject == null)
            {
                aDocumentFolder = null;
            }
            _SelectedDocumentFolder = aDocumentFolder;
            setSelectable();
        }

        #region methodes d'events
        private void DocumentTypeLink_MouseEnter(object sender, EventArgs e)
        {
            Hyperlink h = (Hyperlink)sender;
            h.TextDecorations = TextDecorations.Underline;
        }
        private void DocumentTypeLink_MouseLeave(object sender, EventArgs e)
        {
            Hyperlink h = (Hyperlink)sender;
            h.TextDecorations = null;  
        }

        /// <summary>
        /// Opens the selector in single-selection mode, with the project library root as the only
        /// root. The current folder is passed both as the preselected item and in the last list.
        /// </summary>
        private void Hyperlink_EditDocumentFolder_Click(object sender, RoutedEventArgs e)
        {
            Window_SelectDocumentFolder oWnd = new Window_SelectDocumentFolder(MainController, Window_SelectDocumentFolder.Mode.Select, DocumentFolderViewer.DocumentFolderSelectionMode.Single, 
                new ObservableCollection<DocumentFolder>() { this.MainController.SelectedProject.DocumentLibrary.Root },
                this._SelectedDocumentFolder, new ObservableCollection<DocumentFolder>(),
                new ObservableCollection<DocumentFolder>(), 
                new ObservableCollection<DocumentFolder>(){this._SelectedDocumentFolder} );

            oWnd.ShowDialog();

            // If the dialog was escaped or returned no folders, the selection and the text box are
            // left unchanged.
            if (oWnd.IsEchaped == true)
                return;

            if (oWnd.SelectedDocumentFolders.Count <= 0)
                return;

            this._SelectedDocumentFolder = oWnd.SelectedDocumentFolders[0];

            // The event fires before Refresh, so handlers already see the new
            // SelectedDocumentFolder while the text box still shows the old path.
            if (OnSelectionChanged != null)
                OnSelectionChanged(sender, e);

            this.Refresh();
        }
        #endregion

        #region Delegues
        public event EventHandler OnSelectionChanged;

        #endregion



        private void TextBox_Collections_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (IsReadOnly == true)
                return;

            // Passes null sender and args, so OnSelectionChanged handlers receive nulls when the
            // change starts from a double-click.
            Hyperlink_EditDocumentFolder_Click(null, null);
        }

    }
      
}
