/*
 * Lets the user pick one or more document folders for a copy, a move or a plain selection. The
 * constructor sets the title from the mode and passes the displayed, current, checked, disabled
 * and selected folders straight to DocumentFolderViewer1, which does the browsing. Select copies
 * the viewer's selection into SelectedDocumentFolders and clears IsEchaped. Escape, Cancel and the
 * close box all leave IsEchaped true, so the caller should read SelectedDocumentFolders only when
 * IsEchaped is false.
 */
namespace pelviTec.controls.documents
{
  using System;
  using System.Collections.ObjectModel;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  using pbl_bizLibEcm_blb.classes.documents;

  using pelviTec.main;

  /// <summary>
  /// Logique d'interaction pour Window_SelectDocumentCollection.xaml
  /// </summary>
  public partial class Window_SelectDocumentFolder : Window
  {
    /// <summary>
    /// In the shown code, only the window title depends on this value.
    /// </summary>
    public enum Mode
    {
      CopyTo,
      MoveTo,
      Select
    }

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

    public Mode CurrentMode
    {
      get
      {
        return this.mCurrentMode;
      }
      set
      {
        this.mCurrentMode = value;
      }
    }

    /// <summary>
    /// False only after Select; Escape and the close box leave it at its default true, as Cancel
    /// does.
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

    public ObservableCollection<DocumentFolder> SelectedDocumentFolders
    {
      get
      {
        return this.mSelectedDocumentFolders;
      }
      set
      {
        this.mSelectedDocumentFolders = value;
      }
    }
    #endregion Public properties

    #region Private members
    private MainController mMainController;
    private Mode mCurrentMode;
    /// <summary>
    /// Starts as true, so that any way of closing other than Select reads as dismissed.
    /// </summary>
    private Boolean mIsEchaped = true;
    /// <summary>
    /// Stays null until Select, because the constructor gives someSelectedDocumentFolders only to
    /// the viewer and never stores it here.
    /// </summary>
    private ObservableCollection<DocumentFolder> mSelectedDocumentFolders;
    #endregion Private members

    #region Constructor/Initializer
    public Window_SelectDocumentFolder(
      MainController aMainController,
      Mode aCurrentMode,
      DocumentFolderViewer.DocumentFolderSelectionMode aSelectionMode,
      ObservableCollection<DocumentFolder> someDisplayedDocumentFolders,
      DocumentFolder aCurrentDocumentFolder,
      ObservableCollection<DocumentFolder> someCheckedDocumentFolders,
      ObservableCollection<DocumentFolder> someDisabledDocumentFolders,
      ObservableCollection<DocumentFolder> someSelectedDocumentFolders)
      : base()
    {
      this.InitializeComponent();

      // The title is set per mode, replacing whatever title the window markup declares.
      switch (aCurrentMode)
      {
        case Mode.CopyTo:
          this.Title = "Copy to...";
          break;

        case Mode.MoveTo:
          this.Title = "Move to...";
          break;

        case Mode.Select:
          this.Title = "Select...";
          break;
      }

      this.MainController = aMainController;

      // The viewer receives every folder set exactly as given, including the caller's selected
      // collection, before the window is shown.
      this.DocumentFolderViewer1.MainController = aMainController;
      this.DocumentFolderViewer1.SelectionMode = aSelectionMode;
      this.DocumentFolderViewer1.DisplayedDocumentFolders = someDisplayedDocumentFolders;
      this.DocumentFolderViewer1.CurrentDocumentFolder = aCurrentDocumentFolder;
      this.DocumentFolderViewer1.CheckedDocumentFolders = someCheckedDocumentFolders;
      this.DocumentFolderViewer1.DisabledDocumentFolders = someDisabledDocumentFolders;
      this.DocumentFolderViewer1.SelectedDocumentFolders = someSelectedDocumentFolders;

      this.DocumentFolderViewer1.ResourceFolderPath = aMainController.ProjectManager.GetProjectResourcesFolder();

      if (aMainController != null)
      {
        this.Owner = aMainController.MainWindow;
      }
      this.KeyDown += this.Window_SelectDocumentCollection_KeyDown;
    }
    #endregion Constructor/Initializer

    #region Windows events
    /// <summary>
    /// Escape closes without setting IsEchaped, which keeps its default true, so the dialog counts as dismissed.
    /// </summary>
    private void Window_SelectDocumentCollection_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        this.Close();
      }
    }
    #endregion Windows events

    #region buttons events
    private void button_Select_Click(object sender, RoutedEventArgs e)
    {
      // Reads back whatever collection the viewer holds as selected at the moment Select is
      // pressed, which may be the one passed in or one the viewer has replaced.
      this.SelectedDocumentFolders = this.DocumentFolderViewer1.SelectedDocumentFolders;
      this.IsEchaped = false;
      this.Close();
    }

    private void button_Cancel_Click(object sender, RoutedEventArgs e)
    {
      // Sets true explicitly, giving the same result as Escape and the close box.
      this.IsEchaped = true;
      this.Close();
    }
    #endregion buttons events
  }
}
