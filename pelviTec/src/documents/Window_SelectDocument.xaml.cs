/*
 * Lets the user browse one document folder at a time and pick documents from the list of its
 * documents and subfolders. The constructor only stores the starting folder and document, so
 * Initialize must be called afterwards to set up the folder selector, build the list columns and
 * load the folder contents through Refresh. Moving to another folder re-runs Initialize with that
 * folder, whether the move comes from the folder selector, the parent link or choosing a single
 * folder, so each move rebuilds the columns and the list. The caller reads SelectedDocuments and
 * IsEchaped once the window has closed.
 */
namespace pelviTec.controls.documents
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Input;

  using pbl_bizLibEcm_blb.classes.documents;
  using pbl_bizLibFormsGrids_blb.classes.grids;

  using pelviTec.main;

  /// <summary>
  /// Logique d'interaction pour Window_SelectDocument.xaml
  /// </summary>
  public partial class Window_SelectDocument : Window
  {
    #region Public properties

    public MainController MainController
    {
      get
      {
        return this.mMainController;
      }
      set
      {
        this.mMainController = value;
      }
    }

    /// <summary>
    /// False only after Select; it stays at its default until a button or Escape sets it, so the
    /// window close box leaves it false as if Select had been pressed.
    /// </summary>
    public Boolean IsEchaped
    {
      get
      {
        return this.mIsEchaped;
      }
      set
      {
        this.mIsEchaped = value;
      }
    }

    public ObservableCollection<Object> SelectedDocuments
    {
      get
      {
        return this.mCheckedDocuments;
      }
      set
      {
        this.mCheckedDocuments = value;
      }
    }

    public SmartListView.SmartListViewSelectionMode SelectionMode
    {
      get
      {
        return this.mSelectionMode;
      }
      set
      {
        this.mSelectionMode = value;
      }
    }
    #endregion Public properties

    #region Private members
    private MainController mMainController;
    private Boolean mIsEchaped;
    private ObservableCollection<Object> mCheckedDocuments;
    private SmartListView.SmartListViewSelectionMode mSelectionMode;
    /// <summary>
    /// Folder whose SubObjects the list shows; it is replaced on every Initialize call and read by
    /// Refresh, the parent link and the button state.
    /// </summary>
    private DocumentFolder mCurrentDocumentFolder = null;
    /// <summary>
    /// Starting folder and document from the constructor, used only by the parameterless
    /// Initialize.
    /// </summary>
    private DocumentFolder mInitialDocumentFolder = null;
    private Document mInitialDocument = null;
    #endregion Private members

    #region Constructor/Initializer

    /// <summary>
    /// The given document is handed to the list as its selected object before any list has been
    /// loaded, and the owner is only set when a controller is given.
    /// </summary>
    public Window_SelectDocument(
      MainController aMainController,
      SmartListView.SmartListViewSelectionMode aSelectionMode,
      DocumentFolder aCurrentDocumentFolder,
      Document aSelectedDocument = null)
      : base()
    {
      this.InitializeComponent();
      this.MainController = aMainController;
      this.SelectionMode = aSelectionMode;
      this.mInitialDocumentFolder = aCurrentDocumentFolder;
      this.mInitialDocument = aSelectedDocument;
      this.DocumentFolderSelector1.OnSelectionChanged += this.DocumentFolderSelector1_OnSelectionChanged;

      this.SmartListView_Documents.SelectedObject = aSelectedDocument;

      if (aMainController != null)
      {
        this.Owner = aMainController.MainWindow;
      }
      this.KeyDown += this.Window_SelectDocument_KeyDown;
    }

    /// <summary>
    /// Must be called once after construction, since the constructor loads nothing.
    /// </summary>
    public void Initialize()
    {
      this.Initialize(this.mInitialDocumentFolder, this.mInitialDocument);
    }

    /// <summary>
    /// The folder falls back first to the document's own folder, then to the root of the selected
    /// project's document library. If neither exists, it stays null and Refresh shows an empty
    /// list. For example, Initialize(null, doc) opens doc.Folder.
    /// </summary>
    public void Initialize(DocumentFolder aDocumentFolder, Document aDocument)
    {
      if (aDocumentFolder == null && aDocument != null)
      {
        aDocumentFolder = aDocument.Folder;
      }
      if (aDocumentFolder == null && this.MainController.SelectedProject != null)
      {
        aDocumentFolder = this.MainController.SelectedProject.DocumentLibrary.Root;
      }
      this.mCurrentDocumentFolder = aDocumentFolder;

      this.DocumentFolderSelector1.MainController = this.MainController;
      this.DocumentFolderSelector1.Initialize(aDocumentFolder);

      // An empty action list, so the list offers no actions of its own.
      this.SmartListView_Documents.AvailableActions = new List<SmartListView.SmartListViewOption>();

      // Columns
      List<CustomDataColumn> lDataColumns = new List<CustomDataColumn>();
      // Each column receives the user's current UI culture name as its extractor parameter, and
      // only this first column sets a sort order (ascending).
      lDataColumns.Add(new CustomDataColumn()
      {
        Text = "",
        BoundDataField = "., ExtractorClass=pelviTec.converters.ICustomConverter_BaseObjectLabel, ExtractorParameter=" + this.MainController.UserPreferenceStatement.CurrentUICultureName,
        Width = "250",
        SortingOrder = raldelio.data.DataSortingOrder.Ascending
      });
      lDataColumns.Add(new CustomDataColumn()
      {
        Text = "",
        BoundDataField = "MetaObject, ExtractorClass=pelviTec.converters.ICustomConverter_BaseObjectLabel, ExtractorParameter=" + this.MainController.UserPreferenceStatement.CurrentUICultureName,
        Width = "150"
      });
      lDataColumns.Add(new CustomDataColumn()
      {
        Text = "",
        BoundDataField = "., ExtractorClass=pelviTec.panels.documents.ICustomConverter_InformationCarrierKind, ExtractorParameter=" + this.MainController.UserPreferenceStatement.CurrentUICultureName,
        Width = "120"
      });

      this.SmartListView_Documents.DataColumns = lDataColumns;

      // The list is initialized only after its actions and columns have been assigned.
      this.SmartListView_Documents.Initialize();

      // When this runs because of navigation, aDocument is null, so the collection holds one null
      // entry until Select replaces it.
      ObservableCollection<object> lSelectedDocument = new ObservableCollection<object>();
      lSelectedDocument.Add(aDocument);
      this.SelectedDocuments = lSelectedDocument;

      this.Refresh();
    }
    #endregion Constructor/Initializer

    public void Refresh()
    {
      this.DocumentFolderSelector1.Refresh();
      if (this.mCurrentDocumentFolder != null)
      {
        // The SubObjects are copied into a new list, which holds subfolders as well as documents,
        // since button_Select_Click handles both kinds.
        this.SmartListView_Documents.CurrentObjectList =
          new List<object>(this.mCurrentDocumentFolder.SubObjects);
      }
      else
      {
        this.SmartListView_Documents.CurrentObjectList = new List<object>();
      }
      this.refreshButtonsState();
    }

    private void refreshButtonsState()
    {
      // Select is enabled only when something is selected and every selected object is a Document,
      // so a folder, alone or mixed with documents, disables it.
      if (SmartListView_Documents.SelectedObject != null)
      {
        this.button_Select.IsEnabled = this.SmartListView_Documents.SelectedObjects.All(
            aSelectedObject => aSelectedObject is Document);
      }
      else
      {
        this.button_Select.IsEnabled = false;
      }

      // The parent link is shown exactly when Hyperlink_ParentCollection_Click would find a parent
      // to move to.
      this.TextBlock_ParentCollection.Visibility =
        (this.mCurrentDocumentFolder != null) &&
        (this.mCurrentDocumentFolder.Parent != null)
          ? Visibility.Visible
          : Visibility.Collapsed;
    }

    #region Windows events
    /// <summary>
    /// Escape sets IsEchaped and closes, as Cancel does.
    /// </summary>
    private void Window_SelectDocument_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        this.IsEchaped = true;
        this.Close();
      }
    }
    #endregion Windows events

    #region Buttons events
    /// <summary>
    /// This also runs on a double-click, which bypasses the button's disabled state. If exactly one
    /// folder is selected, that folder is opened instead of closing the window, and any other mixed
    /// selection does nothing.
    /// </summary>
    private void button_Select_Click(object sender, RoutedEventArgs e)
    {
      // Verify that only documents are selected
      if (this.SmartListView_Documents.SelectedObjects.All(aSelectedObject => aSelectedObject is Document))
      {
        // Select documents
        this.SelectedDocuments = new ObservableCollection<object>(
          this.SmartListView_Documents.SelectedObjects);
        this.IsEchaped = false;

        this.Close();
      }
      else if (this.SmartListView_Documents.SelectedObjects.Count == 1 &&
               this.SmartListView_Documents.SelectedObjects[0] is DocumentFolder)
      {
        // Navigate into document collection
        this.Initialize(
          (DocumentFolder)this.SmartListView_Documents.SelectedObjects[0],
          null);
      }
    }

    private void button_Cancel_Click(object sender, RoutedEventArgs e)
    {
      this.IsEchaped = true;
      this.Close();
    }
    #endregion Buttons events

    #region Other events
    private void SmartListView_Documents_OnDoubleClicked(object aObject)
    {
      // Passes a null sender and null arguments, which button_Select_Click never reads.
      this.button_Select_Click(null, null);
    }

    private void DocumentFolderSelector1_OnSelectionChanged(object sender, EventArgs e)
    {
      // Reloads the window on the folder picked in the selector, with no document preselected.
      this.Initialize(this.DocumentFolderSelector1.SelectedDocumentFolder, null);
    }
    #endregion Other events

    #region Other controls events

    private void Hyperlink_ParentCollection_Click(object sender, RoutedEventArgs e)
    {
      if (this.mCurrentDocumentFolder != null && this.mCurrentDocumentFolder.Parent != null)
      {
        this.Initialize(this.mCurrentDocumentFolder.Parent, null);
      }
    }

    #endregion Other controls events
  }
}
