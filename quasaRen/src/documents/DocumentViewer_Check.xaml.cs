/*
 * Shows a tabular document next to the check report written for it, and lets the user inspect and
 * edit cells against the errors and warnings reported for them. Initialize describes the report as
 * a tab-delimited text table and takes the checked document from the attribute's checkedFile;
 * Refresh then loads everything on a background task. The document's columns and rows are read
 * first, then a continuation reads the report rows and builds per-code, per-field and global
 * counts plus a cell colour table. Background steps pass results through shared fields and hand
 * them to the UI through Dispatcher.BeginInvoke. Editing a cell opens the edit pane and lists the
 * report entries for that row and field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using raldelio.data.references;
using raldelio.data.configuration;
using cor_runtime_wdl.data.configuration;
using cor_runtime_wdl.business.universe;
using raldelio.data.objects;
using raldelio.data.repository;
using raldelio.system.tracking;
using garbeRen.classes.documents.handlers;
using garbeRen.informationKinds.schemas;
using garbeRen.informationKinds.settings;
using pbl_bizLibFormsGrids_blb.classes.grids;

namespace quasaRen.controls.documents
{
    /// <summary>
    /// Logique d'interaction pour DocumentViewer_Check.xaml
    /// </summary>
    public partial class DocumentViewer_Check : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Win32 imports used by OnLoadedMethod to read and rewrite the native window style.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// GWL_STYLE selects the window style value; WS_SYSMENU is the style bit for the title-bar
        /// system menu, which OnLoadedMethod clears.
        /// </summary>
        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x20000;

        /// <summary>
        /// Maps a "row-column" key such as "3-2" to the brush for that cell: OrangeRed for an
        /// error, Yellow for a warning. The same instance is handed to the content list view before
        /// the report loader, running on the background thread, adds entries to it.
        /// </summary>
        private Hashtable HashTableError_Color = new Hashtable();

        RepositoryFile _repositoryFile_CheckFile = null;
        RepositoryFile _repositoryFile_Document = null;
        ObjectDetail _constraintDetail = null;
        long _rowsNumber = 0;
        /// <summary>
        /// Document field names in order; report column N maps to _fieldNames[N - 1], so report
        /// columns are 1-based.
        /// </summary>
        List<string> _fieldNames = null;
        Task _taskLoading = null;
        DocumentReader _documentReader = null;
        DataTable _dataTableSchema;
        /// <summary>
        /// Created by doRefresh_CheckFile and read to the end, then closed, by
        /// doRefresh_DataRowDocument.
        /// </summary>
        DbDataReader _dbDataReader_CheckFile = null;
        /// <summary>
        /// Report table as published on the UI thread by ShowCheckFileRows; the cell filter reads
        /// only this field, so it sees report rows only once they have been handed over.
        /// </summary>
        DataTable _dataTable;
        /// <summary>
        /// Report table filled on the background thread; its columns come from the report reader's
        /// schema.
        /// </summary>
        DataTable _dataTableLoading = null;
        cor_runtime_wdl.business.universe.RuntimeBusinessUniverse _businessUniverse = null;
        ObjectDetail _objectDetail = null;
        /// <summary>
        /// Text box of the cell being edited, set when editing begins; null until the first cell is
        /// edited.
        /// </summary>
        TextBox _selectedTextBox = null;

        public event PropertyChangedEventHandler PropertyChanged;

        public DocumentViewer_Check(
            Window aOwnerWindow,
            cor_runtime_wdl.business.universe.RuntimeBusinessUniverse aBusinessUniverse
            , raldelio.data.objects.ObjectAttribute ObjectAttribute 
            )
        {
            // Owner is set before anything else, and InitializeComponent must run before
            // Initialize because Refresh touches RootTabControl and the list views. The edit pane
            // starts collapsed while loading continues in the background.
            Owner = aOwnerWindow;
         
            InitializeComponent();
            Initialize(
                aBusinessUniverse,
                ObjectAttribute );

            Grid_Edition_SetVisibilityCollapse();
        }

        /// <summary>
        /// Clearing WS_SYSMENU from the window style removes the title-bar system menu and its
        /// close box. The native handle exists by the time Loaded is raised.
        /// </summary>
        private void OnLoadedMethod(object sender, EventArgs e)
        {
            var wndHelper = new WindowInteropHelper((Window)sender);

            int exStyle = GetWindowLong(wndHelper.Handle, GWL_STYLE);

            exStyle &= ~WS_SYSMENU;

            SetWindowLong(wndHelper.Handle, GWL_STYLE, exStyle);
        }

        /// <summary>
        /// Builds the report file description and resolves the checked document when the
        /// attribute's property statement has a checkedFile attribute, then starts loading. Without
        /// that attribute both files stay null and Refresh still runs.
        /// </summary>
        public void Initialize(
            cor_runtime_wdl.business.universe.RuntimeBusinessUniverse aBusinessUniverse
            , ObjectAttribute aObjectAttribute 
             )
        {
            _businessUniverse = aBusinessUniverse;
            _objectDetail = new ObjectDetail();

            if (aObjectAttribute != null
                && aObjectAttribute.PropertyStatement != null
                && aObjectAttribute.PropertyStatement.HasAttributeWithName("checkedFile"))
            {
                // When the attribute value is not a RepositoryFile, the report path is an empty
                // string.
                RepositoryFile valueFile = aObjectAttribute.GetValue() as RepositoryFile;

                // The check report is read as a tab-delimited ANSI text table with a header and
                // quote text delimiters. Its columns are those of the report: Kind, ResultCode, Row,
                // Column, udx0 and udx1.
                _repositoryFile_CheckFile = new RepositoryFile(
                    valueFile != null ? valueFile.Path : ""
                )
                {
                    Configuration = new InformationConfigurationStatement()
                    {
                        InformationFormatUniqueName = "ECM_Generic$texttable$file_plaintextdelimited",
                        SchemaDefinitionReference = new InformationReference()
                        {
                            Object = new DocumentSchema_TextTable()
                            {
                                Detail = new ObjectDetail()
                                {
                                    Attributes = new List<ObjectAttribute>()
                                    {
                                        new ObjectAttribute("Kind", ObjectAttributeValueType.Text),
                                        new ObjectAttribute("ResultCode", ObjectAttributeValueType.Text),
                                        new ObjectAttribute("Row", ObjectAttributeValueType.Text),
                                        new ObjectAttribute("Column", ObjectAttributeValueType.Text),
                                        new ObjectAttribute("udx0", ObjectAttributeValueType.Text),
                                        new ObjectAttribute("udx1", ObjectAttributeValueType.Text)
                                    }
                                }
                            }
                        },
                        SettingsDefinitionReference = new InformationReference()
                        {
                            Object = new FormatSettings_File_PlainTextDelimited()
                            {
                                Encoding = "ANSI",
                                FieldDelimiter = "tab",
                                HasHeader = true,
                                TextDelimiter = "\""
                            }
                        }
                    }
                };

                // A direct cast, so a checkedFile value of another type throws
                // InvalidCastException here.
                _repositoryFile_Document = (RepositoryFile)aObjectAttribute.PropertyStatement.GetAttributeWithName("checkedFile").GetValue();

                if (_repositoryFile_Document != null)
                {
                    // Loads the objects the document's configuration refers to, with no data
                    // context, interpreter or connection, before any reading starts.
                    InformationConfigurationLoader.LoadObjects(
                        taskLog: new TaskLog(),
                        configurationStatement: _repositoryFile_Document.Configuration,
                        businessUniverse: _businessUniverse,
                        dataContext: null,
                        scriptInterpreter: null,
                        connectionManager: null,
                        dbField_LogicallyDeleted: null,
                        dbField_Desactivation: null);
                }
            }

            Refresh();
        }

        public void Refresh()
        {
            // The tab control stays disabled until doRefresh_Update_UI2 re-enables it through the
            // dispatcher.
            RootTabControl.IsEnabled = false;
            try
            {
                // The catch covers only starting the task. The report steps run in the
                // continuation because they need _fieldNames and the document configuration. The
                // continuation runs only if the first part completes without an unhandled
                // exception; both first-part methods catch their own exceptions.
                _taskLoading = Task.Factory.StartNew(() =>
                {
                    doRefresh_Update_UI2();
                    doRefresh_Document();
                }).ContinueWith(taskLoading =>
                {
                    doRefresh_CheckFile();
                    doRefresh_DataRowDocument();
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
            catch (Exception eRefresh)
            {
                String eRefreshStringVAlue = eRefresh.ToString();
            }
        }

        /// <summary>
        /// The handler is copied to a local so that an unsubscribe between the null check and the
        /// call cannot leave a null delegate.
        /// </summary>
        protected void RaizePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns early when the pane is already visible or Hidden, so a user-adjusted column
        /// width is not reset.
        /// </summary>
        private void Grid_Edition_SetVisibilityVisible()
        {
            if (Grid_Edition.Visibility != Visibility.Collapsed)
                return;
            Grid_Edition.Visibility = Visibility.Visible;
            // The third column of Grid_Content takes three star shares while the edit pane is
            // shown, and five pixels while collapsed.
            Grid_Content.ColumnDefinitions[2].Width = new GridLength(3, GridUnitType.Star);
        }


        private void Grid_Edition_SetVisibilityCollapse()
        {
            Grid_Edition.Visibility = Visibility.Collapsed;
            Grid_Content.ColumnDefinitions[2].Width = new GridLength(5);
        }

        /// <summary>
        /// Reads the document's field names and builds the content list view's columns: a read-only
        /// "[#INDEX]" column 50 wide, then one editable column 120 wide per field, bound as
        /// "[name]". The columns are applied, and the tab control re-enabled, on the UI thread at
        /// ContextIdle priority.
        /// </summary>
        private void doRefresh_Update_UI2()
        {
            String exceptionText = "";

            try
            {
                TaskLog tl = new TaskLog();
                List<string> fieldNames = TableDocumentHandler.GetFieldNames(_repositoryFile_Document, ref tl);

                _fieldNames = new List<string>();

                for (int i = 0; i < fieldNames.Count; i++)
                {
                    _fieldNames.Add(fieldNames[i]);
                }

                List<CustomDataColumn> customDataColumns = new List< CustomDataColumn>();

                customDataColumns.Add(new CustomDataColumn()
                {
                    Text = "",
                    BoundDataField = "[#INDEX]",
                    Width = "50",
                    IsReadOnly = true
                });

                foreach (String fieldName in fieldNames)
                {
                    customDataColumns.Add(
                        new CustomDataColumn()
                        {
                            Text = fieldName,
                            BoundDataField = "[" + fieldName + "]",
                            Width = "120",
                            IsReadOnly = false
                        });
                }

                // The column list is built off the UI thread and only assigned on it.
                this.Dispatcher.BeginInvoke(new Action(() => {
                    FastSmartListView_Content.DataColumns = customDataColumns;
                    RootTabControl.IsEnabled = true;
                }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);

           }
            catch (Exception eRead)
            {
                exceptionText = eRead.ToString();
                // On failure the tab control is still re-enabled and the message is shown over
                // this window.
                this.Dispatcher.BeginInvoke(new Action(() => {
                    RootTabControl.IsEnabled = true;
                    MessageBox.Show(this, eRead.Message);
                }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }
        }

        /// <summary>
        /// Gives the list view the colour table and the document rows; a null schema table yields a
        /// null row list.
        /// </summary>
        private void doRefresh_Update_UI_end3() // Must work on the UI Thread
        {
            FastSmartListView_Content.HashTableError = HashTableError_Color;
            FastSmartListView_Content.CurrentObjectList = _dataTableSchema?.Rows;
        }

        /// <summary>
        /// Reads every document record into the schema table. Column 0 holds a 1-based record
        /// number, and record field j goes to column j + 1.
        /// </summary>
        private void doRefresh_Document()
        {
            String exceptionValue = "";
            try
            {
                TaskLog tl = new TaskLog();
                _documentReader = TableDocumentHandler.LoadDocument(_repositoryFile_Document, ref tl, -1);

                if (_documentReader != null)
                {
                    long i = 1;
                    _dataTableSchema = _documentReader.GetSchemaTableWithIndex();
                    while (_documentReader.Read())
                    {
                        DataRow row = _dataTableSchema.NewRow();

                        // For example, the third record gets "3" in column 0.
                        row[0] = (i).ToString();
                        for (int j = 0; j < _documentReader.FieldCount; j++)
                            row[j + 1] = _documentReader[j];

                        _dataTableSchema.Rows.Add(row);

                        i++;
                    }
                    // The reader is closed only after the last record has been read.
                    _documentReader.Close();
                }

                // The binding is dispatched even when no reader was returned, in which case the
                // list view gets whatever the schema table field holds.
                this.Dispatcher.BeginInvoke(new Action(doRefresh_Update_UI_end3), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }
            catch (Exception eRead)
            {
                exceptionValue = eRead.ToString();
            }
        }

        /// <summary>
        /// Opens the report reader and builds read-only columns, 150 wide, one per schema column
        /// for the error list. The reader is left open for doRefresh_DataRowDocument.
        /// </summary>
        private void doRefresh_CheckFile()
        {
            String exceptionValue = "";
            try
            {
                TaskLog tl = new TaskLog();
                _dbDataReader_CheckFile = TableDocumentHandler_PlainTextDelimited.LoadDocument(_repositoryFile_CheckFile, ref tl, -1);

                _dataTableLoading = ((DocumentReader_PlainTextDelimited)_dbDataReader_CheckFile).GetSchemaTable();

                List<CustomDataColumn> customDataColumns = new List<CustomDataColumn>();

                if (_dataTableLoading != null)
                {
                    foreach (DataColumn column in _dataTableLoading.Columns)
                    {
                        customDataColumns.Add(
                            new CustomDataColumn()
                            {
                                Text = column.ColumnName,
                                BoundDataField = "[" + column.ColumnName + "]",
                                Width = "150",
                                IsReadOnly = true
                            });
                    }
                }

                this.Dispatcher.BeginInvoke(new Action(() => {
                    FastSmartListView_ErrorList.DataColumns = customDataColumns;
                }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);

            }
            catch (Exception eRead)
            {
                exceptionValue = eRead.ToString();
            }

        }

        /// <summary>
        /// Reads each report row into _dataTableLoading while counting per result code, per field
        /// name and overall, and filling the colour table. Everything is then published on the UI
        /// thread. A null document file throws when its configuration is read, which lands in the
        /// catch.
        /// </summary>
        private void doRefresh_DataRowDocument()
        {
            String exceptionValue = "";
            try
            {
                Hashtable statistics_code = new Hashtable();
                Hashtable statistics_fieldName = new Hashtable();
                // Global totals shown in the general statistics grid: one entry for errors and one
                // for warnings.
                TableDocumentHandler.CheckReportSummary checkReportSummary_Error_Global = new TableDocumentHandler.CheckReportSummary() { Code = "Errors" };
                TableDocumentHandler.CheckReportSummary checkReportSummary_Warning_Global = new TableDocumentHandler.CheckReportSummary() { Code = "Warnings" };

                // Document Schema Object Detail
                DocumentSchema_TextTable documentSchema_TextTable
                    = _repositoryFile_Document.Configuration.GetSchemaObject()
                    as DocumentSchema_TextTable;
                // Constraint detail gives the titles and descriptions for result codes; an empty
                // detail is used when the schema is not a text table.
                _constraintDetail = documentSchema_TextTable != null
                    ? documentSchema_TextTable.GetConstraintDetail()
                    : new ObjectDetail();

                if (_dbDataReader_CheckFile != null)
                {
                    while (_dbDataReader_CheckFile.Read())
                    {
                        DataRow row = _dataTableLoading.NewRow();
                        object value;

                        row[0] = value = _dbDataReader_CheckFile[0];
                        string kind = value.ToString();

                        row[1] = value = _dbDataReader_CheckFile[1];
                        string resultCode = value.ToString();

                        row[2] = value = _dbDataReader_CheckFile[2];
                        // A non-numeric Row or Column throws here. The catch then shows the rows
                        // added so far, but no statistics.
                        int rowNumber = int.Parse(value.ToString());

                        // Report column 3 holds the column number. It is written both to row[5],
                        // which the per-cell filter below reads as the field number, and to
                        // row[3], which is later overwritten with the field name.
                        row[5] = value = _dbDataReader_CheckFile[3];
                        row[3] = value;
                        int columnNumber = int.Parse(value.ToString());

                        row[4] = _dbDataReader_CheckFile[4];

                        // Error count pro Code
                        TableDocumentHandler.CheckReportSummary tableDocumentHandler_CheckReportSummary_code = new TableDocumentHandler.CheckReportSummary();
                        // One summary per distinct result code, created on first sight and reused
                        // afterwards.
                        if (statistics_code.Contains(resultCode))
                            tableDocumentHandler_CheckReportSummary_code = (TableDocumentHandler.CheckReportSummary)statistics_code[resultCode];
                        else
                            statistics_code.Add(resultCode, tableDocumentHandler_CheckReportSummary_code);

                        tableDocumentHandler_CheckReportSummary_code.Code = resultCode;

                        // Error count pro FieldName
                        TableDocumentHandler.CheckReportSummary tableDocumentHandler_CheckReportSummary_fieldName = new TableDocumentHandler.CheckReportSummary();
                        string key = "";
                        // Only columns 1 through the field count have a field name; for example,
                        // with 4 fields, column 5 or 0 gives an empty key, and its counts go to a
                        // summary that is never stored.
                        if (columnNumber > 0 && columnNumber <= _fieldNames.Count)
                        {
                            key = _fieldNames[columnNumber - 1];
                            if (statistics_fieldName.Contains(key))
                                tableDocumentHandler_CheckReportSummary_fieldName = (TableDocumentHandler.CheckReportSummary)statistics_fieldName[key];
                            else
                                statistics_fieldName.Add(key, tableDocumentHandler_CheckReportSummary_fieldName);

                            tableDocumentHandler_CheckReportSummary_fieldName.Code = key;
                        }

                        // Only kinds "E" and "W" are counted; a code seen only with another kind
                        // still appears with zero counts.
                        if (kind == "E")
                        {
                            tableDocumentHandler_CheckReportSummary_code.ErrorNumber++;
                            tableDocumentHandler_CheckReportSummary_fieldName.ErrorNumber++;
                            checkReportSummary_Error_Global.ErrorNumber++;
                        }
                        else if (kind == "W")
                        {
                            tableDocumentHandler_CheckReportSummary_code.WarningNumber++;
                            tableDocumentHandler_CheckReportSummary_fieldName.WarningNumber++;
                            // The global Warnings entry keeps its total in ErrorNumber, the same
                            // member the Errors entry uses.
                            checkReportSummary_Warning_Global.ErrorNumber++;
                        }

                        // The field name replaces the raw column number in column 3 for display;
                        // it stays empty when the column number is outside 1..field count.
                        row[3] = key;
                        // Any kind other than "E" is shown as Warning.
                        row[0] = (kind == "E" ? "Error" : "Warning");

                        // Only report rows numbered 19 or lower get a colour key; later rows are
                        // still counted and listed but never coloured.
                        int rowNumberColor = rowNumber > 19 ? -1 : rowNumber;

                        if (rowNumberColor > -1)
                        {
                            // Key example: report row 3, column 2 gives "3-2". A Yellow cell
                            // becomes OrangeRed when an error follows; an OrangeRed cell is never
                            // changed back, so an error always wins over a warning for the same
                            // cell.
                            string key2 = rowNumberColor + "-" + columnNumber;
                            if (!HashTableError_Color.ContainsKey(key2))
                                HashTableError_Color.Add(key2, (kind == "E" ? Brushes.OrangeRed : Brushes.Yellow));
                            else
                            {
                                if (HashTableError_Color[key2].ToString() == Brushes.Yellow.ToString())
                                    HashTableError_Color[key2] = (kind == "E" ? Brushes.OrangeRed : Brushes.Yellow);
                            }
                        }

                        _dataTableLoading.Rows.Add(row);
                    }
                    // The row count is taken after the reader has been exhausted and closed.
                    _dbDataReader_CheckFile.Close();
                    _rowsNumber = _dataTableLoading.Rows.Count;
                }

                // Runs at Background priority. It first publishes the report rows, then fills the
                // three statistics grids, then switches to the third tab.
                this.Dispatcher.BeginInvoke(new Action(() => {
                    ShowCheckFileRows();
                    ObservableCollection<object> the_Datatable_CheckReportSummary_statistics = new ObservableCollection<object>();

                    foreach (DictionaryEntry dictionaryEntry in statistics_code)
                    {
                        TableDocumentHandler.CheckReportSummary tableDocumentHandler_CheckReportSummary = (TableDocumentHandler.CheckReportSummary)dictionaryEntry.Value;

                        // Code summaries get their English title from the constraint detail; field
                        // summaries keep only the field name as Code.
                        tableDocumentHandler_CheckReportSummary.Text = ObjectAttributeValueConstraintStatement.GetTitle(_constraintDetail, tableDocumentHandler_CheckReportSummary.Code, "en", null);
                        the_Datatable_CheckReportSummary_statistics.Add(tableDocumentHandler_CheckReportSummary);

                    }

                    DataGrid_Statistics_ErrorCount.ItemsSource = the_Datatable_CheckReportSummary_statistics;

                    ObservableCollection<object> the_Datatable_CheckReportSummary_statistics2 = new ObservableCollection<object>();

                    foreach (DictionaryEntry dictionaryEntry in statistics_fieldName)
                    {
                        TableDocumentHandler.CheckReportSummary tableDocumentHandler_CheckReportSummary = (TableDocumentHandler.CheckReportSummary)dictionaryEntry.Value;

                        the_Datatable_CheckReportSummary_statistics2.Add(tableDocumentHandler_CheckReportSummary);
                    }
                    DataGrid_Statistics_FieldCount.ItemsSource = the_Datatable_CheckReportSummary_statistics2;

                    ObservableCollection<object> the_Datatable_CheckReportSummary_statistics3 = new ObservableCollection<object>();
                    the_Datatable_CheckReportSummary_statistics3.Add(checkReportSummary_Error_Global);
                    the_Datatable_CheckReportSummary_statistics3.Add(checkReportSummary_Warning_Global);
                    DataGrid_Statistics_General.ItemsSource = the_Datatable_CheckReportSummary_statistics3;

                    // The handler is detached so the programmatic tab change does not raise it.
                    RootTabControl.SelectionChanged -= RootTabControl_SelectionChanged;
                    RootTabControl.SelectedIndex = 2;
                    RootTabControl.SelectionChanged += RootTabControl_SelectionChanged;
                }), System.Windows.Threading.DispatcherPriority.Background, null);

            }
            catch (Exception eRead)
            {
                exceptionValue = eRead.ToString();
                // After a failure, the rows read before the error are still shown in the error
                // list.
                this.Dispatcher.BeginInvoke(new Action(ShowCheckFileRows), System.Windows.Threading.DispatcherPriority.Background, null);
            }
        }

        /// <summary>
        /// Copies the loaded report table into _dataTable so that cell filtering can use it from
        /// this point on.
        /// </summary>
        private void ShowCheckFileRows() // Must work on the UI Thread
        {
            _dataTable = _dataTableLoading;
            FastSmartListView_ErrorList.CurrentObjectList = _dataTable?.Rows;
        }


        // User Interface
        //
        // Do not put any code under ine line of comments without knowing what you are doing


        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape closes the window.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
        private void Window_MouseDown(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        private void Image_Close_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        private void RootTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
 
        }
        private void Button_DoFocusGlobal(object sender, RoutedEventArgs e)
        {
            Grid_Edition_SetVisibilityVisible();
        }
        private void Button_DeFocusGlobal(object sender, RoutedEventArgs e)
        {
            Grid_Edition_SetVisibilityCollapse();
        }

       /// <summary>
       /// Lists the report entries whose column number (column 5) and Row value equal the field and
       /// row passed by the list view, so both must use the same numbering. Each entry shows the
       /// kind and a description built from the result code with the cell text and udx0 as
       /// arguments. A non-numeric stored value makes int.Parse throw.
       /// </summary>
       void DoInitialize_DataRowDatatable_filtered(int row , int field)
        {
            IEnumerable<DataRow> dataRowResultsDataTable_filtered;
   
            if (_dataTable == null)
            {
                DataGrid_SelectedItemErrors.ItemsSource = null; 
                return;
            }
            dataRowResultsDataTable_filtered  = _dataTable.AsEnumerable().Where(
                g =>
                 int.Parse(g[5].ToString()) == field &&
                 int.Parse(g["Row"].ToString()) == row
                );

            ObservableCollection<object> datarowCollection = new ObservableCollection<object>();

            foreach (DataRow datarow in dataRowResultsDataTable_filtered)
            {

                TableDocumentHandler.CheckReportSummary tableDocumentHandler_CheckReportSummary = new TableDocumentHandler.CheckReportSummary();
                tableDocumentHandler_CheckReportSummary.Code = datarow[0].ToString();
                // _selectedTextBox must already be set; FastSmartListView_Content_OnEditingBegin
                // assigns it before calling this method.
                tableDocumentHandler_CheckReportSummary.Text = ObjectAttributeValueConstraintStatement.GetDescription(
                    _constraintDetail,
                    datarow[1].ToString(),
                    "en",
                    new string[] { _selectedTextBox.Text,
                     datarow[4].ToString() });
                datarowCollection.Add(tableDocumentHandler_CheckReportSummary);
            }

            DataGrid_SelectedItemErrors.ItemsSource = datarowCollection;
        }

       /// <summary>
       /// Opens the edit pane, remembers the edited cell's text box, copies its text into
       /// TextBox_Value, and shows that cell's report entries, or clears them if the report is not
       /// yet published.
       /// </summary>
       private void FastSmartListView_Content_OnEditingBegin(object sender, int row, int field)
       {
           Grid_Edition_SetVisibilityVisible();
           _selectedTextBox = (TextBox)sender;
           TextBox_Value.Text =_selectedTextBox.Text;

           if(_dataTable !=null)
               DoInitialize_DataRowDatatable_filtered(row, field);
           else
               DataGrid_SelectedItemErrors.ItemsSource = null;
       }
       private void FastSmartListView_Content_OnEditingEnd(object sender, int row, int field)
       {
       }

       /// <summary>
       /// Mirrors the cell text into the edit box while typing; relies on OnEditingBegin having set
       /// _selectedTextBox.
       /// </summary>
       private void FastSmartListView_Content_OnEditing(object sender, int row, int field)
       {
           TextBox_Value.Text = _selectedTextBox.Text;
       }
       private void GridSplitter_MouseDown(object sender, MouseButtonEventArgs e)
       {
           Grid_Edition_SetVisibilityVisible();
       }

        /// <summary>
        /// Reloads the edit box from the cell; does nothing before any cell has been edited.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (_selectedTextBox == null)
            {
                return;
            }
            TextBox_Value.Text = _selectedTextBox.Text;
        }
        /// <summary>
        /// Writes the edit box text back into the edited cell's text box.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (_selectedTextBox == null)
            {
                return;
            }
            _selectedTextBox.Text = TextBox_Value.Text;
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Closes the window; no cell values are saved by this handler.
        /// </summary>
        private void Button_Valid_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
