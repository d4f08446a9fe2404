/*
 * Shows the results of a TaskLog in a filterable list with Date, Kind and Title columns. The
 * result kinds to show live in one shared list, which the checkboxes edit and Refresh reads.
 * Setting TaskLog or CurrentLanguageKey through their property wrappers runs Initialize, which
 * rebuilds the columns, and then Refresh. Refresh syncs the checkboxes with the list, asks the log
 * for matching results and fills the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using raldelio.system.tracking;

using pbl_bizLibFormsGrids_blb.classes.grids;

namespace pelviTec.controls.logs
{
    /// <summary>
    /// Logika interakcji dla klasy TaskLogResultListViewer.xaml
    /// </summary>
    public partial class TaskLogResultListViewer : UserControl, INotifyPropertyChanged
    {

        #region Internal Fields

        /// <summary>
        /// Passed into the Title column as its ExtractorParameter, so a change only takes effect
        /// after Initialize rebuilds the columns.
        /// </summary>
        private string _CurrentLanguageKey = "*";

        /// <summary>
        /// Keeps the last query result, so it stays unchanged while TaskLog is null.
        /// </summary>
        private List<TaskResult> _filteredTaskResults = new List<TaskResult>();
        /// <summary>
        /// Starts with every kind that a checkbox controls, plus default(TaskResultKind). Refresh
        /// turns this list into the array passed to GetTaskResults.
        /// </summary>
        private List<TaskResult.TaskResultKind> _filteringKinds = new List<TaskResult.TaskResultKind> 
                                                            { 
                                                                TaskResult.TaskResultKind.Checkpoint,
                                                                TaskResult.TaskResultKind.Error,
                                                                default(TaskResult.TaskResultKind),
                                                                TaskResult.TaskResultKind.Exception,
                                                                TaskResult.TaskResultKind.Message,
                                                                TaskResult.TaskResultKind.Warning
                                                            };


        #endregion Internal Fields



        #region DependencyProperties

        /// <summary>
        /// Initialize and Refresh run only when this wrapper setter is used. A value set through
        /// SetValue or by WPF data binding updates the property without them.
        /// </summary>
        public TaskLog TaskLog
        {
            get
            {
                return (TaskLog)GetValue(DTaskLog);
            }
            set
            {
                SetValue(DTaskLog, value);
                Initialize();
                Refresh();
            }
        }
        public static DependencyProperty DTaskLog =
            DependencyProperty.Register("TaskLog",
                                        typeof(TaskLog),
                                        typeof(TaskLogResultListViewer));

                                       
        /// <summary>
        /// A plain CLR property rather than a dependency property, so it cannot be a binding
        /// target. Each set rebuilds the columns and the list.
        /// </summary>
        public string CurrentLanguageKey
        {
            get
            {
                return this._CurrentLanguageKey;
            }
            set
            {
                this._CurrentLanguageKey = value;
                Initialize();
                Refresh();
            }
        }

        #endregion DependencyProperties




        #region Constructors (Default)
        /// <summary>
        /// Inicjalizuje nowe wystąpienie klasy <see cref="TaskLogResultListViewer" />.
        /// </summary>
        public TaskLogResultListViewer()
        {
            InitializeComponent();
        }
        #endregion Constructors (Default)




        #region External Methods


        /// <summary>
        /// Initializes the columns of the result list.
        /// </summary>
        public void Initialize()
        {
            // A fresh column list is assigned on each call, so repeated calls replace the columns
            // instead of adding more.
            viewEditBox_Results.DataColumns = new List<CustomDataColumn>();
            viewEditBox_Results.DataColumns.Add(new CustomDataColumn() { Text = "Date", BoundDataField = "Date", Width = "140" });
            viewEditBox_Results.DataColumns.Add(new CustomDataColumn() { Text = "Kind", BoundDataField = "Kind", Width = "120" });
            // The bound field string also names an extractor class and the current language key,
            // which decide how the Title value is shown.
            viewEditBox_Results.DataColumns.Add(new CustomDataColumn() { Text = "Title", BoundDataField = "Title, ExtractorClass=pelviTec.converters.ICustomConverter_GlobalObjectAttribute, ExtractorParameter=" + _CurrentLanguageKey, Width = "400" });
            // Must come after the columns are added so the grid sees the full set.
            viewEditBox_Results.Initialize();

        }

        #endregion External Methods



        #region Internal Methods

        private void Refresh()
        {
            // Each checkbox is set from the list first so the UI matches the filter. If this
            // changes a box, its handler only adds or removes the same kind again and calls
            // Refresh once more.
            CheckBox_Checkpoints.IsChecked = _filteringKinds.Contains(TaskResult.TaskResultKind.Checkpoint);
            CheckBox_Errors.IsChecked = _filteringKinds.Contains(TaskResult.TaskResultKind.Error);
            CheckBox_Exceptions.IsChecked = _filteringKinds.Contains(TaskResult.TaskResultKind.Exception);
            CheckBox_Messages.IsChecked = _filteringKinds.Contains(TaskResult.TaskResultKind.Message);
            CheckBox_Warnings.IsChecked = _filteringKinds.Contains(TaskResult.TaskResultKind.Warning);

            //Getting filtered task results:
            if (TaskLog != null) _filteredTaskResults = TaskLog.GetTaskResults(_filteringKinds.ToArray(), false);

            // A new List<Object> copy is handed over, so the grid's list is separate from
            // _filteredTaskResults.
            viewEditBox_Results.CurrentObjectList = new List<Object>(_filteredTaskResults);

            // An existing selection is kept as it is. Only an empty selection is replaced.
            if (viewEditBox_Results.SelectedObject != null)
            {
                return;
            }
            // Falls back to the first row. With no rows, the selection stays null.
            if (viewEditBox_Results.ItemCount > 0)
            {
                viewEditBox_Results.SelectedObject = this.viewEditBox_Results.Items[0];
            }
        }

        #endregion Internal Methods



        #region Event Handlers


        /// <summary>
        /// The Contains check stops a repeat Checked event from adding a kind twice. For example,
        /// checking Errors after unchecking it restores Error to the list, and Refresh then queries
        /// with it again.
        /// </summary>
        private void CheckBox_Errors_Checked(object sender, RoutedEventArgs e)
        {
            if (!_filteringKinds.Contains(TaskResult.TaskResultKind.Error))
            {
                _filteringKinds.Add(TaskResult.TaskResultKind.Error);
            }
            Refresh();
        }

        private void CheckBox_Errors_Unchecked(object sender, RoutedEventArgs e)
        {
            // Remove takes out only the first match and does nothing when the kind is absent.
            _filteringKinds.Remove(TaskResult.TaskResultKind.Error);
            Refresh();
        }

        /// <summary>
        /// Follows the same add-if-missing rule as the other Checked handlers.
        /// </summary>
        private void CheckBox_Warnings_Checked(object sender, RoutedEventArgs e)
        {
            if (!_filteringKinds.Contains(TaskResult.TaskResultKind.Warning))
            {
                _filteringKinds.Add(TaskResult.TaskResultKind.Warning);
            }
            Refresh();
        }

        private void CheckBox_Warnings_Unchecked(object sender, RoutedEventArgs e)
        {
            _filteringKinds.Remove(TaskResult.TaskResultKind.Warning);
            Refresh();
        }

        /// <summary>
        /// Any change to the filter is followed by Refresh, which queries the log again rather than
        /// filtering the cached list.
        /// </summary>
        private void CheckBox_Exceptions_Checked(object sender, RoutedEventArgs e)
        {
            if (!_filteringKinds.Contains(TaskResult.TaskResultKind.Exception))
            {
                _filteringKinds.Add(TaskResult.TaskResultKind.Exception);
            }
            Refresh();
        }

        private void CheckBox_Exceptions_Unchecked(object sender, RoutedEventArgs e)
        {
            _filteringKinds.Remove(TaskResult.TaskResultKind.Exception);
            Refresh();
        }

        /// <summary>
        /// Adds Message only if it is missing, then queries again through Refresh.
        /// </summary>
        private void CheckBox_Messages_Checked(object sender, RoutedEventArgs e)
        {
            if (!_filteringKinds.Contains(TaskResult.TaskResultKind.Message))
            {
                _filteringKinds.Add(TaskResult.TaskResultKind.Message);
            }
            Refresh();
        }

        private void CheckBox_Messages_Unchecked(object sender, RoutedEventArgs e)
        {
            _filteringKinds.Remove(TaskResult.TaskResultKind.Message);
            Refresh();
        }
        /// <summary>
        /// Adds Checkpoint only if it is missing, then queries again through Refresh.
        /// </summary>
        private void CheckBox_Checkpoints_Checked(object sender, RoutedEventArgs e)
        {
            if (!_filteringKinds.Contains(TaskResult.TaskResultKind.Checkpoint))
            {
                _filteringKinds.Add(TaskResult.TaskResultKind.Checkpoint);
            }
            Refresh();
        }

        /// <summary>
        /// After this call, GetTaskResults is called without Checkpoint until the box is checked
        /// again.
        /// </summary>
        private void CheckBox_Checkpoints_Unchecked(object sender, RoutedEventArgs e)
        {
            _filteringKinds.Remove(TaskResult.TaskResultKind.Checkpoint);
            Refresh();
        }

        #endregion Event Handlers


        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The empty default name is the usual PropertyChangedEventArgs signal that all properties
        /// may have changed.
        /// </summary>
        private void RaisePropertyChanged(String p = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(p));
            }
        }

        #endregion
    }
}
