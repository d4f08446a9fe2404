/*
 * Shows any object collection in a WPF list whose grid columns are built at runtime from
 * CustomDataColumn descriptions. Initialize writes each column's cell template as XAML text and
 * parses it. Editable cells get a TextBox whose background comes from a multi-binding over
 * HashTableError and the column's position. Refresh counts the current list, wraps it in a
 * Provider_Objects inside an AsyncVirtualizingCollection, and publishes that through
 * SynchronizedObjects with change notification. The TextBox handlers recover row and column
 * indexes and pass them to the editing events.
 */
using pelviTec.controls.smart.smartListView.providers;
using pbl_bizLibFormsGrids_blb.classes.grids;
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace pelviTec.controls.smart.smartListView
{
  /// <summary>
  /// Interaction logic for FastSmartListView.xaml
  /// </summary>
  public partial class FastSmartListView : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Handlers receive the cell's row index, which is -1 when the TextBox has no Tag, and its
    /// zero-based column position.
    /// </summary>
    public delegate void FastSmartListViewEditingEventHandler(
           object sender,
           int aRowIndex,
           int aColumnIndex);

    #region Propiedades

    private object _objectList = null;
    /// <summary>
    /// Every assignment runs Refresh, even when the same list is assigned again.
    /// </summary>
    public object CurrentObjectList
    {
      get { return _objectList; }

      set
      {
        _objectList = value;
        Refresh();
      }
    }
    /// <summary>
    /// The order of this list sets each column's index, which becomes the converter parameter read
    /// back by the TextBox handlers.
    /// </summary>
    private List<CustomDataColumn> _xDataColumns = new List<CustomDataColumn>();

    private bool _isRowSelection = true;
    /// <summary>
    /// Only Refresh reads this value, so a change shows after the next Refresh or list or column
    /// assignment.
    /// </summary>
    public bool IsRowSelection
    {
      get { return _isRowSelection; }
      set { _isRowSelection = value; }
    }

    /// <summary>
    /// Assigning rebuilds the column templates first, then the data source.
    /// </summary>
    public List<CustomDataColumn> DataColumns
    {
      get { return _xDataColumns; }

      set
      {
        _xDataColumns = value;
        Initialize();
        Refresh();
      }
    }
    private AsyncVirtualizingCollection<object> _synchronizedObjects;
    /// <summary>
    /// PropertyChanged is raised only when the reference changes; Refresh always builds a new
    /// collection, so each Refresh notifies.
    /// </summary>
    public AsyncVirtualizingCollection<object> SynchronizedObjects
    {
      get { return _synchronizedObjects; }

      set
      {
        if (this._synchronizedObjects != value)
        {
          this._synchronizedObjects = value;
          this.RaizePropertyChanged("SynchronizedObjects");
        }
      }
    }
    private Hashtable _hashTableError = new Hashtable();
    /// <summary>
    /// Whether this is null matters only when Initialize runs: non-null adds the Tag binding and
    /// background style to editable cells. Replacing a non-null table later raises PropertyChanged
    /// so the background multi-binding can re-evaluate.
    /// </summary>
    public Hashtable HashTableError
    {
      get { return _hashTableError; }

      set
      {
        if (this._hashTableError != value)
        {
          this._hashTableError = value;
          this.RaizePropertyChanged("HashTableError");
        }
      }
    }
    private string _indexColumnName = "#INDEX";
    /// <summary>
    /// Key used in an indexer binding for each editable cell's Tag, so rows must answer an indexer
    /// with this key and give a value int.Parse accepts. A change takes effect only at the next
    /// Initialize.
    /// </summary>
    public string IndexColumnName
    {
      get { return _indexColumnName; }

      set
      {
        if (this._indexColumnName != value)
        {
          this._indexColumnName = value;
          this.RaizePropertyChanged("IndexColumnName");
        }
      }
    }

    /// <summary>
    /// Passed unchanged to Provider_Objects; the page size is passed to the virtualizing
    /// collection.
    /// </summary>
    private int _fetchDelay = 1000;
    private int _itemsPerPage = 100;
    //  defines how long till the items fetched from the Items Source are considered invalid.
    //  It is given in seconds.
    private int _pageTimeout = 30;
    #endregion

    #region Inicialización

    public FastSmartListView()
    {
      InitializeComponent();
    }

    public void Initialize()
    {
      // Clear all existing colums from the list view
      this.MyGridView.Columns.Clear();

      // Re-create dynamically the columns based on '_xDataColumns'
      int counter = 0;
      foreach (CustomDataColumn cdc in this._xDataColumns)
      {
        GridViewColumn gc = new GridViewColumn();
        gc.Header = cdc.Text;
        string columnText = "";

        // The column's counter is embedded as ConverterParameter, so BackgroundConverter receives
        // the TextBox, the error table and the element named MyUserControl, plus this column's
        // position.
        string column_binding_style = "<TextBox.Style>" +
                                          "<Style TargetType=\"TextBox\">" +
                                            "<Setter Property=\"Background\">" +
                                              "<Setter.Value>" +
                                                "<MultiBinding ConverterParameter=\"" + counter + "\" Converter=\"{StaticResource BackgroundConverter}\" >" +
                                                    "<Binding RelativeSource=\"{RelativeSource self}\" />" +
                                                    "<Binding ElementName=\"MyUserControl\" Path=\"HashTableError\"/>" +
                                                    "<Binding ElementName=\"MyUserControl\" Path=\".\" />" +
                                                "</MultiBinding>" +
                                              "</Setter.Value>" +
                                            "</Setter>" +
                                          "</Style>" +
                                        "</TextBox.Style>";

        // The default namespace is declared on the template root because the text is parsed on its
        // own, outside the control's XAML.
        columnText += "<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">";
        if (!cdc.IsReadOnly)
        {
          // The bound field name is placed in the binding path as written, and the binding is
          // two-way so edits are written back to the row.
          columnText += "<TextBox xmlns:assembly=\"clr-namespace:pelviTec.converters;assembly=pelviTec\" " +
                            (this._hashTableError != null ? (" Tag=\"{Binding Path=[" + _indexColumnName + "]}\" ") : "") +
                            "Text=\"{Binding Path=" + cdc.BoundDataField + ", Mode=TwoWay}\" Margin=\"-5 -2 -5 -2\" Padding=\"2 2 2 2\" VerticalAlignment=\"Stretch\" HorizontalAlignment=\"Stretch\" >" +
                            (this._hashTableError != null ? (column_binding_style) : "") +
                            "</TextBox>";
        }
        else
        {
          // Read-only columns use a one-way TextBlock with no Tag or style, so no editing events
          // come from them.
          columnText += "<TextBlock  Text=\"{Binding Path=" + cdc.BoundDataField + "}\" Height=\"22\" Margin=\"-5 -2 -5 -2\" Padding=\"2 4 2 4\" VerticalAlignment=\"Stretch\" HorizontalAlignment=\"Stretch\" ></TextBlock>";
        }
        columnText += "</DataTemplate>";

        //check for a blank width
        if (!string.IsNullOrEmpty(cdc.Width))
        {
          // A width is applied only if it parses as a number: "120" gives 120, while "auto" keeps
          // the column's default width.
          double width = 0;
          if (double.TryParse(cdc.Width, out width))
          {
            gc.Width = width;
          }
        }

        // Maps the default and "x" prefixes for the parser, alongside the xmlns already written
        // into the template text.
        ParserContext lParserContext = new ParserContext();
        lParserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
        lParserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");

        // The generated text is encoded as ASCII bytes and loaded by XamlReader into the template
        // shared by every cell of this column.
        DataTemplate template1 = (DataTemplate)XamlReader.Load(new MemoryStream(ASCIIEncoding.ASCII.GetBytes(columnText)),
            lParserContext);
        gc.CellTemplate = template1;

        //add the gridview (as text passes through this method
        this.MyGridView.Columns.Add(gc);

        // Advanced once per column so the embedded parameter equals the column's index in
        // MyGridView.Columns.
        counter++;
      }

    }

    public void Refresh()
    {
      if (this._isRowSelection)
      {
        this.MyListView.ItemContainerStyle = (Style)this.FindResource("Style_RowSelection");
      }
      else
      {
        this.MyListView.ItemContainerStyle = (Style)this.FindResource("Style_NoSelection");
      }
      // Check if the object reference is null
      if (this._objectList == null) _objectList = new List<string>();

      // Check sync type
      int objectListCount = 0;
      // Only these four kinds are counted; any other object leaves the count at 0. Arrays
      // implement IList, so the first branch already counts them.
      if (this._objectList is System.Collections.IList)
      {
        // It implements IList interface
        objectListCount = (this._objectList as System.Collections.IList).Count;
      }
      else if (this._objectList is System.Collections.IDictionary)
      {
        // It implements IDictionary interface
        objectListCount = (this._objectList as System.Collections.IDictionary).Count;
      }
      else if (this._objectList is System.Array)
      {
        // It is and Array
        objectListCount = (this._objectList as System.Array).Length;
      }
      else if (this._objectList is System.Data.DataRowCollection)
      {
        // Datatype for the simple queries
        objectListCount = (this._objectList as System.Data.DataRowCollection).Count;
      }

      // Create a provider
      Provider_Objects lProvider = new Provider_Objects(this._objectList,
                                                          (this._objectList == null ? 0 : objectListCount + 1),
                                                          this._fetchDelay);

      // Inicializar datasource
      this.SynchronizedObjects = new AsyncVirtualizingCollection<object>(
                                          lProvider,
                                          this._itemsPerPage, this._pageTimeout * 1000);
    }

    #endregion

    #region Eventos

    public event FastSmartListViewEditingEventHandler OnEditingBegin;
    public event FastSmartListViewEditingEventHandler OnEditingEnd;
    public event FastSmartListViewEditingEventHandler OnEditing;

    /// <summary>
    /// Marks the routed event handled so it does not travel further. The row comes from the Tag and
    /// the column from the ConverterParameter of the style's first setter; the event fires only if
    /// it has subscribers.
    /// </summary>
    public void TextBox_GotFocus(object sender, System.EventArgs e)
    {
      System.Windows.RoutedEventArgs x = (System.Windows.RoutedEventArgs)e;
      x.Handled = true;

      TextBox item = (TextBox)sender;

      int currentRowIndex = item.Tag != null ? int.Parse(item.Tag.ToString()) : -1;
      Setter st = (Setter)item.Style.Setters[0];
      MultiBinding mb = (MultiBinding)st.Value;
      int currentColIndex = int.Parse(mb.ConverterParameter.ToString());

      if (OnEditingBegin == null) return;
      OnEditingBegin(item, currentRowIndex, currentColIndex);
    }

    /// <summary>
    /// Resolves indexes the same way as the focus handler but leaves the event unhandled, then
    /// raises OnEditingEnd.
    /// </summary>
    public void TextBox_LostFocus(object sender, System.EventArgs e)
    {
      TextBox item = (TextBox)sender;

      int currentRowIndex = item.Tag != null ? int.Parse(item.Tag.ToString()) : -1;
      Setter st = (Setter)item.Style.Setters[0];
      MultiBinding mb = (MultiBinding)st.Value;
      int currentColIndex = int.Parse(mb.ConverterParameter.ToString());

      if (OnEditingEnd == null) return;
      OnEditingEnd(item, currentRowIndex, currentColIndex);
    }

    /// <summary>
    /// Runs on each text change and raises OnEditing with the same row and column resolution.
    /// </summary>
    public void TextBox_TextChanged(object sender, System.EventArgs e)
    {
      TextBox item = (TextBox)sender;

      int currentRowIndex = item.Tag != null ? int.Parse(item.Tag.ToString()) : -1;
      Setter st = (Setter)item.Style.Setters[0];
      MultiBinding mb = (MultiBinding)st.Value;
      int currentColIndex = int.Parse(mb.ConverterParameter.ToString());

      if (OnEditing == null) return;
      OnEditing(item, currentRowIndex, currentColIndex);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises nothing when there are no subscribers.
    /// </summary>
    protected void RaizePropertyChanged(string aPropertyName)
    {
      if (this.PropertyChanged == null) return;
      this.PropertyChanged(this, new PropertyChangedEventArgs(aPropertyName));
    }

    #endregion
  }
}
