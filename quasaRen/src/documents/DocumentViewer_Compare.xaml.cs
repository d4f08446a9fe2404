/*
 * Shows the result of comparing two documents as a cross-reference report, and lets the user move
 * rows between its found, to-be-defined and not-found groups. Initialize takes the report path
 * from an object attribute. On Loaded the report is read from that path, the CrossReferenceResult
 * setter calls Refresh to copy its three lists into observable collections and update the totals,
 * and getGridView builds one column layout per list. Row buttons and menu items move a row to
 * another collection, then SaveCrossReferenceResult writes all three collections back into the
 * result, saves it as XML to the same path and refreshes. Editing a row opens a reused item
 * editor, whose validated event turns that row into a found one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using raldelio.data.objects;
using raldelio.data.repository;
using raldelio.system.script;
using raldelio.system.tracking;
using cor_runtime_wdl.business.universe;
using garbeRen.classes.crossReferences;
using garbeRen.classes.crossReferences.results;
using pelviTec.controls.information;
using System.ComponentModel;

namespace quasaRen.controls.documents
{
  /// <summary>
  /// Logique d'interaction pour DocumentViewer_Compare.xaml
  /// </summary>
  public partial class DocumentViewer_Compare : Window, INotifyPropertyChanged
  {
    /// <summary>
    /// Loaded report model. The three collections below are copied out of it by Refresh and written
    /// back into it by the save methods.
    /// </summary>
    private CrossReferenceResult _CrossReferenceResult;
    /// <summary>
    /// Bound collections for the three groups. Refresh replaces each with a new instance rather
    /// than clearing it, so bindings are updated through PropertyChanged.
    /// </summary>
    private ObservableCollection<TableRowCrossReference> _FoundCrossReferences;
    private ObservableCollection<TableRowCrossReference> _NotFoundCrossReferences;
    private ObservableCollection<TableRowCrossReference> _ToBeDefinedCrossReferences;
    /// <summary>
    /// Column layouts produced by getGridView, one per group, exposed through notifying properties
    /// for the list views to bind to.
    /// </summary>
    private GridView _FoundCrossReferencesGridView;
    private GridView _NotfoundCrossReferencesGridView;
    private GridView _ToBeDefinedCrossReferencesGridView;
    /// <summary>
    /// Created once in the constructor and shown again for each edit, so its
    /// TableRowCrossReferenceValidated subscription is made only once.
    /// </summary>
    private DocumentViewer_Compare_ItemEditor _DocumentViewer_Compare_ItemEditor;

    /// <summary>
    /// Set by Initialize; no other member shown here reads it.
    /// </summary>
    private RuntimeBusinessUniverse _BusinessUniverse = null;

        #region TableRowCrossReferenceEventArgument Class

        /// <summary>
        /// Carries the row that the item editor was shown for, so the validated handler can find
        /// and remove that exact instance.
        /// </summary>
        public class TableRowCrossReferenceEventArgument : EventArgs
        {
            public TableRowCrossReference TableRowCrossReference { get; private set; }

            public TableRowCrossReferenceEventArgument(TableRowCrossReference aTableRowCrossReference)
            {
                TableRowCrossReference = aTableRowCrossReference;
            }
        }

        #endregion TableRowCrossReferenceEventArgument Class

  /// <summary>
  /// Owner is assigned before the editor is built because the editor is given Owner, and Initialize
  /// sets ReportFilePath before any Loaded event can read it.
  /// </summary>
  public DocumentViewer_Compare(System.Windows.Window aOwnerWindow, RuntimeBusinessUniverse aBusinessUniverse, ObjectAttribute aObjectAttribute)
    {
      Owner = aOwnerWindow;

      InitializeComponent();

      Initialize(aBusinessUniverse, aObjectAttribute);

      _DocumentViewer_Compare_ItemEditor = new DocumentViewer_Compare_ItemEditor(Owner);
      _DocumentViewer_Compare_ItemEditor.TableRowCrossReferenceValidated += DocumentViewer_Compare_ItemEditor_TableRowCrossReferenceValidated;
    }

  /// <summary>
  /// Every assignment runs Refresh, even when the same instance is assigned again, so setting this
  /// property rebuilds the collections and the total and rate texts.
  /// </summary>
  public CrossReferenceResult CrossReferenceResult
    {
      get
      { return _CrossReferenceResult; }
      set
      {
        _CrossReferenceResult = value;

        this.Refresh();
      }
    }

  /// <summary>
  /// Notifies only when a different collection instance is assigned; Refresh always assigns new
  /// instances, so each Refresh raises the notification.
  /// </summary>
  public ObservableCollection<TableRowCrossReference> FoundCrossReferences
    {
      get
      { return _FoundCrossReferences; }
      set
      {
        if (_FoundCrossReferences != value)
        {
          _FoundCrossReferences = value;

          RaizePropertyChanged("FoundCrossReferences");
        }
      }
    }

  public ObservableCollection<TableRowCrossReference> NotFoundCrossReferences
    {
      get
      { return _NotFoundCrossReferences; }
      set
      {
        if (_NotFoundCrossReferences != value)
        {
          _NotFoundCrossReferences = value;

          RaizePropertyChanged("NotFoundCrossReferences");
        }
      }
    }

  public ObservableCollection<TableRowCrossReference> ToBeDefinedCrossReferences
    {
      get
      { return _ToBeDefinedCrossReferences; }
      set
      {
        if (_ToBeDefinedCrossReferences != value)
        {
          _ToBeDefinedCrossReferences = value;

          RaizePropertyChanged("ToBeDefinedCrossReferences");
        }
      }
    }

  public GridView FoundCrossReferencesGridView
    {
      get
      { return _FoundCrossReferencesGridView; }
      set
      {
        if (_FoundCrossReferencesGridView != value)
        {
          _FoundCrossReferencesGridView = value;

          RaizePropertyChanged("FoundCrossReferencesGridView");
        }
      }
    }

  public GridView NotfoundCrossReferencesGridView
    {
      get
      { return _NotfoundCrossReferencesGridView; }
      set
      {
        if (_NotfoundCrossReferencesGridView != value)
        {
          _NotfoundCrossReferencesGridView = value;

          RaizePropertyChanged("NotfoundCrossReferencesGridView");
        }
      }
    }

  public GridView ToBeDefinedCrossReferencesGridView
    {
      get
      { return _ToBeDefinedCrossReferencesGridView; }
      set
      {
        if (_ToBeDefinedCrossReferencesGridView != value)
        {
          _ToBeDefinedCrossReferencesGridView = value;

          RaizePropertyChanged("ToBeDefinedCrossReferencesGridView");
        }
      }
    }

    #region DependencyProperty

    /// <summary>
    /// Holds the report file path that Loaded reads from and every save writes to. The default is
    /// null until Initialize assigns it, and the change callback does nothing.
    /// </summary>
    public static DependencyProperty ReportFilePathProperty = DependencyProperty.Register("ReportFilePath", typeof(string), typeof(DocumentViewer_Compare), new FrameworkPropertyMetadata(null
      , FrameworkPropertyMetadataOptions.AffectsRender
      , new PropertyChangedCallback(OnReportFilePathChanged)) { AffectsRender = true })
    ;

    public string ReportFilePath
    {
      get
      {
        return (string)GetValue(ReportFilePathProperty);
      }
      set
      {
        SetValue(ReportFilePathProperty, value);
      }
    }

    private static void OnReportFilePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    #endregion DependencyProperty

    #region Initialize

    /// <summary>
    /// ReportFilePath is set only when the attribute's property statement declares both sourceFile
    /// and destinationFile. A literal value that is not a RepositoryFile gives an empty path;
    /// otherwise the path keeps its previous value.
    /// </summary>
    public void Initialize(RuntimeBusinessUniverse aBusinessUniverse, ObjectAttribute aObjectAttribute)
    {
      _BusinessUniverse = aBusinessUniverse;

      if (aObjectAttribute !=  null)
      {
        if (aObjectAttribute.PropertyStatement != null && (aObjectAttribute.PropertyStatement.HasAttributeWithName("sourceFile") && aObjectAttribute.PropertyStatement.HasAttributeWithName("destinationFile")))
        {
          // The literal value is read with null for both remaining arguments, and the as-cast
          // leaves lFile null if the value has another type.
          RepositoryFile lFile = (aObjectAttribute.GetValue(DataExpressionKind.Literal, null, null) as RepositoryFile);

          ReportFilePath =  lFile == null ? "" : lFile.Path;
        }
      }
    }

    #endregion Initialize

    #region Refresh

    /// <summary>
    /// Rebuilds the three bound collections from the current result, or makes them empty when there
    /// is no result, then writes the total and each group's share.
    /// </summary>
    public void Refresh()
    {
      if (CrossReferenceResult != null)
      {
        FoundCrossReferences = new ObservableCollection<TableRowCrossReference>(CrossReferenceResult.FoundCrossReferences);
        ToBeDefinedCrossReferences = new ObservableCollection<TableRowCrossReference>(CrossReferenceResult.ToBeDefinedCrossReferences);
        NotFoundCrossReferences = new ObservableCollection<TableRowCrossReference>(CrossReferenceResult.NotFoundCrossReferences);
      }
      else
      {
        FoundCrossReferences = new ObservableCollection<TableRowCrossReference>();
        ToBeDefinedCrossReferences = new ObservableCollection<TableRowCrossReference>();
        NotFoundCrossReferences = new ObservableCollection<TableRowCrossReference>();
      }

      // The total counts every row in the three groups, so the three rates below add up to about
      // 100 before rounding.
      Int32 lTotal = FoundCrossReferences.Count + NotFoundCrossReferences.Count + ToBeDefinedCrossReferences.Count;

      TextBlock_Total.Text = lTotal.ToString();
      // Example: 6 found, 3 undefined and 1 not found give a total of 10 and texts of 60 %, 30 %
      // and 10 %. Math.Round on a double rounds midpoints to even, so 1 of 8, which is 12.5, shows
      // as 12 %.
      TextBlock_FoundItemRate.Text = Math.Round((Double)FoundCrossReferences.Count / lTotal * 100).ToString() + " %";
      TextBlock_UndefinedItemRate.Text = Math.Round((Double)ToBeDefinedCrossReferences.Count / lTotal * 100).ToString() + " %";
      TextBlock_NotFoundItemRate.Text = Math.Round((Double)NotFoundCrossReferences.Count / lTotal * 100).ToString() + " %";
    }


    #endregion Refresh

    #region Usr

    /// <summary>
    /// Escape closes the window without saving.
    /// </summary>
    private void CrossReferenceResultEditor1_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
        Close();
    }

    /// <summary>
    /// DragMove is called only while the left button is down because WPF throws if it is called at
    /// any other time.
    /// </summary>
    private void CrossReferenceResultEditor1_MouseDown(object sender, MouseEventArgs e)
    {
      if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
        DragMove();
    }

    private void Image_close_MouseDown_1(object sender, MouseButtonEventArgs e)
    {
      Close();
    }


    /// <summary>
    /// Underlines a hyperlink while the pointer is over it; the leave handler below removes the
    /// underline.
    /// </summary>
    private void Hyperlink_MouseEnter_1(object sender, EventArgs e)
    {
      ((System.Windows.Documents.Hyperlink)sender).TextDecorations = TextDecorations.Underline;
    }

    private void Hyperlink_MouseLeave_1(object sender, EventArgs e)
    {
      ((System.Windows.Documents.Hyperlink)sender).TextDecorations = null;
    }

    #endregion Usr

    #region Evt

    /// <summary>
    /// The report is loaded before the grid views are built because getGridView reads the result's
    /// showed-field lists. Assigning the property also runs Refresh, which fills the collections.
    /// </summary>
    private void CrossReferenceResultEditor1_Loaded(object sender, System.Windows.RoutedEventArgs aRoutedEventArgs)
    {
      CrossReferenceResult = CrossReferenceResult.Load(ReportFilePath, new TaskLog());

      FoundCrossReferencesGridView = getGridView(CrossReferenceResult, "found");
      ToBeDefinedCrossReferencesGridView = getGridView(CrossReferenceResult, "tobedefine");
      NotfoundCrossReferencesGridView = getGridView(CrossReferenceResult, "notfound");
    }

    /// <summary>
    /// Context-menu variant of the found-row remove button: after confirmation the row moves from
    /// found to not found, and the result is saved even when the menu item carries no row.
    /// </summary>
    private void MenuItem_delete_notfound_Click(object sender, System.Windows.RoutedEventArgs eventArgs)
    {
      if (Window_MessageBox.Show(Owner, "Do you really want to remove this found reference?", "Question", MessageBoxButton.OKCancel, MessageBoxImage.None) == MessageBoxResult.OK)
      {
        // The sender is expected to be the ListViewItem, whose Content is the row it displays.
        TableRowCrossReference lTableRowCrossReference = (TableRowCrossReference)((ListViewItem)sender).Content;

        if (lTableRowCrossReference != null)
        {
          FoundCrossReferences.Remove(lTableRowCrossReference);
          NotFoundCrossReferences.Add(lTableRowCrossReference);
        }

        SaveCrossReferenceResult();
      }

    }

    /// <summary>
    /// Handler wired by getGridView to the remove button in found rows. The button's Tag is bound
    /// to the row itself, so Tag gives the row to move to not found.
    /// </summary>
    private void Button_delete_notfound_Click(object sender, System.Windows.RoutedEventArgs eventArgs)
    {
      if (Window_MessageBox.Show(Owner, "Do you really want to remove this found reference?", "Question", MessageBoxButton.OKCancel, MessageBoxImage.None) == MessageBoxResult.OK)
      {
        TableRowCrossReference lTableRowCrossReference = (sender as Button).Tag as TableRowCrossReference;

        if (lTableRowCrossReference != null)
        {
          FoundCrossReferences.Remove(lTableRowCrossReference);
          NotFoundCrossReferences.Add(lTableRowCrossReference);
        }

        SaveCrossReferenceResult();
      }
    }

    /// <summary>
    /// Moves a to-be-defined row to not found after confirmation. Cancelling leaves the collections
    /// and the saved file unchanged.
    /// </summary>
    private void Button_delete_tobedefine_Click(object sender, System.Windows.RoutedEventArgs eventArgs)
    {
      if (Window_MessageBox.Show(Owner, "Do you really want to remove this undefined reference?", "Question", MessageBoxButton.OKCancel, MessageBoxImage.None) == MessageBoxResult.OK)
      {
        TableRowCrossReference lTableRowCrossReference = (sender as Button).Tag as TableRowCrossReference;

        if (lTableRowCrossReference != null)
        {
          ToBeDefinedCrossReferences.Remove(lTableRowCrossReference);
          NotFoundCrossReferences.Add(lTableRowCrossReference);
        }

        SaveCrossReferenceResult();
      }
    }

    /// <summary>
    /// Opens the item editor for the row held in the button's Tag. The editor's validated event,
    /// not the end of this method, is what updates the collections.
    /// </summary>
    private void Button_edit_tobedefine_Click(object sender, System.Windows.RoutedEventArgs eventArgs)
    {
      if (((Button)sender).Tag is TableRowCrossReference)
      {
        TableRowCrossReference lTableRowCrossReference = (TableRowCrossReference)((Button)sender).Tag;

        // Sorts the candidate destinations of every to-be-defined row with ListViewCustomSort
        // before the editor shows them.
        SortToBeDefinedCrossReferences();

        _DocumentViewer_Compare_ItemEditor.ShowDialog(lTableRowCrossReference, CrossReferenceResult);
      }
    }

    /// <summary>
    /// Lets a not-found row be edited in the same editor. If validated, the handler below removes
    /// it from not found and adds a found row.
    /// </summary>
    private void MenuItem_edit_notFound_Click(object sender, System.Windows.RoutedEventArgs eventArgs)
    {
      if (((ListViewItem)sender).Content is TableRowCrossReference)
      {
        TableRowCrossReference lTableRowCrossReference = (TableRowCrossReference)((ListViewItem)sender).Content;

        SortToBeDefinedCrossReferences();

        _DocumentViewer_Compare_ItemEditor.ShowDialog(lTableRowCrossReference, CrossReferenceResult);
      }
    }

    /// <summary>
    /// The sender is the destination candidate picked in the editor. A new found row is built that
    /// pairs the original source row with that single candidate, so found rows always show
    /// DestinationTableRowReferences[0].
    /// </summary>
    private void DocumentViewer_Compare_ItemEditor_TableRowCrossReferenceValidated(object sender, TableRowCrossReferenceEventArgument e)
    {
      TableRowReference_Estimated lTableRowReference_Estimated = (TableRowReference_Estimated)sender;

      TableRowCrossReference lTableRowCrossReference = e.TableRowCrossReference;

      FoundCrossReferences.Add(new TableRowCrossReference()
      {
        SourceTableRowReference = lTableRowCrossReference.SourceTableRowReference,
        DestinationTableRowReferences = new List<TableRowReference_Estimated>() {
          lTableRowReference_Estimated
        }
      });

      // Removal goes by the instance the editor was shown, from whichever of the undecided and
      // not-found collections holds it.
      ToBeDefinedCrossReferences.Remove(lTableRowCrossReference);
      NotFoundCrossReferences.Remove(lTableRowCrossReference);

      // Saving also runs Refresh, so the totals and rates reflect the moved row straight away.
      SaveCrossReferenceResult();
    }

    /// <summary>
    /// Same write-back and save as SaveCrossReferenceResult, but without the following Refresh, so
    /// the bound collection instances are kept.
    /// </summary>
    private void Image_save_Click(object sender, System.Windows.RoutedEventArgs eventArgs)
    {
      if (CrossReferenceResult != null)
      {
        CrossReferenceResult.FoundCrossReferences = new List<TableRowCrossReference>(FoundCrossReferences);
        CrossReferenceResult.ToBeDefinedCrossReferences = new List<TableRowCrossReference>(ToBeDefinedCrossReferences);
        CrossReferenceResult.NotFoundCrossReferences = new List<TableRowCrossReference>(NotFoundCrossReferences);

        CrossReferenceResult.SaveXml(ReportFilePath);
      }
    }

    /// <summary>
    /// Saves the result as it was last written back, without copying the current collections into
    /// it, and then closes.
    /// </summary>
    private void Image_close_MouseDown(object sender, System.Windows.RoutedEventArgs eventArgs)
    {
      CrossReferenceResult.SaveXml(ReportFilePath);

      Close();
    }

    #endregion Evt

    #region Fct

    /// <summary>
    /// Builds the column layout for one group, chosen by columnType: "found", "tobedefine" or
    /// "notfound". Source columns are always present; destination columns appear only for "found".
    /// </summary>
    GridView getGridView(CrossReferenceResult aCrossReferenceResult, String columnType)
    {
      GridView lGridView = new GridView();

      FrameworkElementFactory lFrameworkElementFactory;
      GridViewColumn lGridViewColumn;

      // To-be-defined rows start with an edit button column. The button's Tag is bound to the row
      // so Button_edit_tobedefine_Click can read it.
      if (columnType == "tobedefine")
      {
        lFrameworkElementFactory = new FrameworkElementFactory(typeof(Button));

        ControlTemplate lControlTemplate = (ControlTemplate)FindResource("SelectButtonTemplate");
        lFrameworkElementFactory.SetValue(Button.TemplateProperty, lControlTemplate);

        lFrameworkElementFactory.SetValue(FrameworkElement.HeightProperty, 12.0);
        lFrameworkElementFactory.SetValue(FrameworkElement.WidthProperty, 50.0);

        lFrameworkElementFactory.SetValue(FrameworkElement.ToolTipProperty, "Edit this undefined reference");
        // An empty Binding binds to the cell's DataContext, which is the whole row object, and not
        // to one of its properties.
        lFrameworkElementFactory.SetBinding(FrameworkElement.TagProperty, new System.Windows.Data.Binding() { });

        lFrameworkElementFactory.AddHandler(Button.ClickEvent, new RoutedEventHandler(Button_edit_tobedefine_Click));

        lGridViewColumn = new GridViewColumn();
        lGridViewColumn.Header = String.Empty;
        lGridViewColumn.CellTemplate = new DataTemplate();
        lGridViewColumn.CellTemplate.VisualTree = lFrameworkElementFactory;

        lGridView.Columns.Add(lGridViewColumn);
      }

      lGridViewColumn = new GridViewColumn();
      // Row index of the source row, shown first in every layout.
      lGridViewColumn.DisplayMemberBinding = new System.Windows.Data.Binding() { Path = new PropertyPath("SourceTableRowReference.RowIndex") };
      lGridViewColumn.HeaderContainerStyle = (Style)FindResource("sourceHeaderStyle");
      lGridViewColumn.Header = "Index";

      lGridView.Columns.Add(lGridViewColumn);

      // One column per source showed field. Cell i binds RowShowedColumns[i], so each row's showed
      // columns must follow the same order as SourceShowedFields.
      if (aCrossReferenceResult.SourceShowedFields != null)
        for (int i = 0; i < aCrossReferenceResult.SourceShowedFields.Count; i++)
        {
          TableColumnReference lTableColumnReference = aCrossReferenceResult.SourceShowedFields[i];

          // Header text is the column name for name-based references; otherwise it is the column
          // index as text.
          string lValue = lTableColumnReference.GetKind() == TableColumnReference.TableColumnReferenceKind.Name ? lTableColumnReference.ColumnName : lTableColumnReference.ColumnIndex.ToString();

          lGridViewColumn = new GridViewColumn();
          lGridViewColumn.HeaderContainerStyle = (Style)FindResource("sourceHeaderStyle");

          FrameworkElementFactory lFrameworkElementFactory1 = new FrameworkElementFactory(typeof(TextBlock));
          lFrameworkElementFactory1.SetValue(FrameworkElement.ToolTipProperty, "First document reference");
          lFrameworkElementFactory1.SetValue(FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Left);
          lFrameworkElementFactory1.SetValue(TextBlock.TextProperty, lValue);

          lGridViewColumn.HeaderTemplate = new DataTemplate();
          lGridViewColumn.HeaderTemplate.VisualTree = lFrameworkElementFactory1;

          FrameworkElementFactory lFrameworkElementFactory2 = new FrameworkElementFactory(typeof(TextBlock));
          lFrameworkElementFactory2.SetValue(FrameworkElement.ToolTipProperty, "First document reference : " + lValue);
          lFrameworkElementFactory2.SetValue(TextBlock.TextProperty, new System.Windows.Data.Binding("SourceTableRowReference.RowShowedColumns[" + i + "].Value"));

          lGridViewColumn.CellTemplate = new DataTemplate();
          lGridViewColumn.CellTemplate.VisualTree = lFrameworkElementFactory2;

          lGridView.Columns.Add(lGridViewColumn);
        }

      // Remove button column. It is built for every layout but added only for "found" and
      // "tobedefine", after their other columns.
      GridViewColumn lActionGridViewColumn = new GridViewColumn();
      lActionGridViewColumn.Header = String.Empty;

      FrameworkElementFactory lActionFrameworkElementFactory = new FrameworkElementFactory(typeof(Button));

      ControlTemplate lActionControlTemplate = (ControlTemplate)FindResource("RemoveButtonTemplate");
      lActionFrameworkElementFactory.SetValue(Button.TemplateProperty, lActionControlTemplate);

      lActionFrameworkElementFactory.SetValue(FrameworkElement.HeightProperty, 12.0);
      lActionFrameworkElementFactory.SetValue(FrameworkElement.WidthProperty, 12.0);

      // Found rows get the handler that moves them to not found, and every other layout gets the
      // to-be-defined handler.
      if (columnType == "found")
        lActionFrameworkElementFactory.AddHandler(Button.ClickEvent, new RoutedEventHandler(Button_delete_notfound_Click));
      else
        lActionFrameworkElementFactory.AddHandler(Button.ClickEvent, new RoutedEventHandler(Button_delete_tobedefine_Click));

      lActionFrameworkElementFactory.SetBinding(FrameworkElement.TagProperty, new System.Windows.Data.Binding() { });

      lActionGridViewColumn.CellTemplate = new DataTemplate();
      lActionGridViewColumn.CellTemplate.VisualTree = lActionFrameworkElementFactory;

      lGridView.AllowsColumnReorder = true;

      // Found rows also show their first destination row: its index, then one column per
      // destination showed field, bound by position in the same way as the source fields.
      if (columnType == "found")
      {
        lGridViewColumn = new GridViewColumn();
        lGridViewColumn.DisplayMemberBinding = new System.Windows.Data.Binding() { Path = new PropertyPath("DestinationTableRowReferences[0].RowIndex") };
        lGridViewColumn.HeaderContainerStyle = (Style)FindResource("destinationHeaderStyle");
        lGridViewColumn.Header = "Index";

        lGridView.Columns.Add(lGridViewColumn);

        if (aCrossReferenceResult.DestinationShowedFields != null)
          for (int i = 0; i < aCrossReferenceResult.DestinationShowedFields.Count; i++)
          {
            TableColumnReference lTableColumnReference = aCrossReferenceResult.DestinationShowedFields[i];

            string lValue = lTableColumnReference.GetKind() == TableColumnReference.TableColumnReferenceKind.Name ? lTableColumnReference.ColumnName : lTableColumnReference.ColumnIndex.ToString();

            lGridViewColumn = new GridViewColumn();
            lGridViewColumn.HeaderContainerStyle = (Style)FindResource("destinationHeaderStyle");

            FrameworkElementFactory lFrameworkElementFactory1 = new FrameworkElementFactory(typeof(TextBlock));
            lFrameworkElementFactory1.SetValue(FrameworkElement.ToolTipProperty, "Second document reference");
            lFrameworkElementFactory1.SetValue(TextBlock.TextProperty, lValue);

            lGridViewColumn.HeaderTemplate = new DataTemplate();
            lGridViewColumn.HeaderTemplate.VisualTree = lFrameworkElementFactory1;

            FrameworkElementFactory lFrameworkElementFactory2 = new FrameworkElementFactory(typeof(TextBlock));
            lFrameworkElementFactory2.SetValue(FrameworkElement.ToolTipProperty, "Second document reference : " + lValue);
            lFrameworkElementFactory2.SetValue(TextBlock.TextProperty, new System.Windows.Data.Binding("DestinationTableRowReferences[0].RowShowedColumns[" + i + "].Value"));

            lGridViewColumn.CellTemplate = new DataTemplate();
            lGridViewColumn.CellTemplate.VisualTree = lFrameworkElementFactory2;

            lGridView.Columns.Add(lGridViewColumn);
          }

        lGridView.Columns.Add(lActionGridViewColumn);
      }

      else if (columnType == "tobedefine")
      {
        // To-be-defined rows get the remove button as their last column, after the source columns.
        lGridView.Columns.Add(lActionGridViewColumn);
      }

      return lGridView;
    }

    #endregion Fct

    #region Link_Management

    /// <summary>
    /// Tab order assumed by these link handlers: index 0 is not found, 1 is undefined and 2 is
    /// found.
    /// </summary>
    private void SelectFoundReferenceTab(object sender, RoutedEventArgs e)
    {
      TabControl.SelectedIndex = 2;
    }
    private void SelectUndefinedReferenceTab(object sender, RoutedEventArgs e)
    {
      TabControl.SelectedIndex = 1;
    }
    private void SelectNotFoundReferenceTab(object sender, RoutedEventArgs e)
    {
      TabControl.SelectedIndex = 0;
    }

    #endregion Link_Management

    #region INotifyPropertyChanged

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The handler is copied to a local first, so a subscriber removed between the null check and
    /// the call cannot cause a null call.
    /// </summary>
    protected void RaizePropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;

      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    private void MenuItem_save_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      SaveCrossReferenceResult();
    }

    /// <summary>
    /// Copies each bound collection into a new List on the result, saves it as XML to
    /// ReportFilePath, then runs Refresh, which replaces the bound collections with new copies of
    /// those lists. Nothing happens when no result is loaded.
    /// </summary>
    private void SaveCrossReferenceResult()
    {
      if (CrossReferenceResult != null)
      {
        CrossReferenceResult.FoundCrossReferences = new List<TableRowCrossReference>(FoundCrossReferences);
        CrossReferenceResult.ToBeDefinedCrossReferences = new List<TableRowCrossReference>(ToBeDefinedCrossReferences);
        CrossReferenceResult.NotFoundCrossReferences = new List<TableRowCrossReference>(NotFoundCrossReferences);

        CrossReferenceResult.SaveXml(ReportFilePath);

        Refresh();
      }
    }

    /// <summary>
    /// Sorts each to-be-defined row's destination candidate list in place with a new
    /// ListViewCustomSort comparer.
    /// </summary>
    private void SortToBeDefinedCrossReferences()
    {
      ListViewCustomSort lListViewCustomSort = new ListViewCustomSort();

      foreach (TableRowCrossReference lTableRowCrossReference in ToBeDefinedCrossReferences)
      {
        lTableRowCrossReference.DestinationTableRowReferences.Sort(lListViewCustomSort);
      }
    }
    #endregion INotifyPropertyChanged
    #region UndefinedReferenceManagement

    /// <summary>
    /// Expects the ListViewItem's Content to be a list of rows, and sorts each row's destination
    /// candidates in place. It does not save or refresh.
    /// </summary>
    private void MenuItem_edit_tobedefine_Click(object sender, System.Windows.RoutedEventArgs eventArgs)
    {
      foreach (TableRowCrossReference lTableRowCrossReference in ((ListViewItem)sender).Content as System.Collections.IList)
      {
        lTableRowCrossReference.DestinationTableRowReferences.Sort(new ListViewCustomSort());
      }
    }

    #endregion UndefinedReferenceManagement
  }
}
