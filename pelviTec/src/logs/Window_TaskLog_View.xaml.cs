/*
 * Shows a task log in a WPF window, taking it either from a file path or as an object. The tree at
 * the top binds to TaskLog_Root, which always holds the root of whichever node is current.
 * Initialize(TaskLog) binds the read-only form boxes and the results viewer to one node, and
 * Refresh redraws them, so callers run Initialize and then Refresh. Picking a tree node starts
 * that pair again for the node. Picking a row in the results list stores it in currentResult, and
 * Refresh then fills and reveals the result tab.
 */
using raldelio.data.@global;
using raldelio.data.objects;
using raldelio.system.tracking;
using pbl_bizLibFormsGrids_blb.classes.forms;
using zallelor_winControls_wdl.controls.databind.forms;
using static zallelor_winControls_wdl.controls.databind.forms.viewers.FormBoxAttributeViewer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace pelviTec.controls.logs
{
    /// <summary>
    /// Interaction logic for Window_TaskLog_View.xaml
    /// </summary>
    public partial class Window_TaskLog_View : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region Private fields
        /// <summary>
        /// UI culture key from the constructors; "*" stands for all cultures. Initialize passes it
        /// as the "CurrentKey" control option of the Title and Description editors.
        /// </summary>
        private string currentUICulture = "*";
        /// <summary>
        /// Result picked in the results list; Initialize(TaskLog) clears it, so choosing another
        /// tree node hides the result tab again.
        /// </summary>
        private TaskResult currentResult = null;
        #endregion

        #region Public properties
        /// <summary>
        /// The getter does not return what the setter stored: the setter keeps the node itself in
        /// currentTaskLog, while the getter climbs to its root. For example, setting a child node
        /// and reading TaskLog back gives the child's root.
        /// </summary>
        public TaskLog TaskLog 
        { 
            get
            {
                if(this.currentTaskLog!=null)
                    return this.currentTaskLog.GetRootTaskLog();
                return null;
            }
            set
            {
                this.currentTaskLog=value;

                // Both names are raised because the setter changes what both getters return, and
                // the tree binds to TaskLog_Root.
                RaizePropertyChanged(nameof(TaskLog));
                RaizePropertyChanged(nameof(TaskLog_Root));
            }
        }
        /// <summary>
        /// Builds a new one-item collection on every read, so each notification hands the tree a
        /// fresh item source holding only the root; returns null when no log is loaded.
        /// </summary>
        public ObservableCollection<TaskLog> TaskLog_Root
        {
            get
            {
                if (this.currentTaskLog != null)
                {
                    ObservableCollection<TaskLog> re= new ObservableCollection<TaskLog>();
                    re.Add(this.currentTaskLog.GetRootTaskLog());
                    return re;
                }
                return null;
            }
        }
        #endregion

        #region Dependency properties
        /// <summary>
        /// Node currently displayed; the form boxes and the results viewer bind to this node, not
        /// to the root.
        /// </summary>
        private TaskLog currentTaskLog = null;
        #endregion

        #region Dependency property (BASIS) management
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing while no one subscribes to PropertyChanged.
        /// </summary>
        protected void RaizePropertyChanged(string aPropertyName)
        {
            if (this.PropertyChanged == null)
                return;
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(aPropertyName));
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Both other constructors chain here, so the results-list handlers are attached once per
        /// window before any log is loaded; the window opens on tab 3.
        /// </summary>
        public Window_TaskLog_View()
        {
            this.InitializeComponent();

            this.TabControl.SelectedIndex = 3;
            this.TaskLogResultViewer_Results.viewEditBox_Results.OnSelected += new SmartListView.ObjectEventHandler(this.viewEditBox_Results_OnSelected);
            this.TaskLogResultViewer_Results.viewEditBox_Results.MouseDoubleClick += new MouseButtonEventHandler(this.viewEditBox_Results_MouseDoubleClick);
        }

        /// <summary>
        /// Initializes the window.
        /// </summary>
        /// <param name="aParentWindow">the parent window. Can be null.</param>
        /// <param name="aCurrentUICulture">*: all (default). Else: CS="cs-CZ" or EN="en-US" or DE="de-DE"</param>
        public Window_TaskLog_View(Window aParentWindow, string aLogFilePath, string aCurrentUICulture="*")
            : this()
        {
            // Owner is set before Initialize because Initialize(string) passes this.Owner to
            // TaskLogMessageBox when loading reports errors.
            this.Owner = aParentWindow;
            this.currentUICulture = aCurrentUICulture;

            this.Initialize(aLogFilePath);
            this.Refresh();
        }

        /// <summary>
        /// Initializes the window.
        /// </summary>
        /// <param name="aParentWindow">the parent window. Can be null.</param>
        /// <param name="aCurrentUICulture">*: all (default). Else: CS="cs-CZ" or EN="en-US" or DE="de-DE"</param>
        public Window_TaskLog_View(Window aParentWindow, TaskLog aTaskLog, string aCurrentUICulture="*")
            : this()
        {
            this.Owner=aParentWindow;
            this.currentUICulture = aCurrentUICulture;

            this.Initialize(aTaskLog);
            this.Refresh();
        }

        /// <summary>
        /// Load errors are collected in tasklog_default rather than thrown; only when it holds none
        /// are the forms bound through Initialize(TaskLog). With a null, empty or missing path, a
        /// message box appears, TaskLog becomes null, and the forms are not bound.
        /// </summary>
        public void Initialize(string aLogFilePath)
        {
            if (string.IsNullOrEmpty(aLogFilePath) == false &&
                System.IO.File.Exists(aLogFilePath) == true)
            {
                TaskLog tasklog_default = new TaskLog();
                TaskLog = raldelio.system.tracking.TaskLog.Load(aLogFilePath, false, tasklog_default);
                if (tasklog_default.HasTaskErrorsOrExceptions() == true)
                {
                    TaskLogMessageBox.Show(tasklog_default, this.Owner);
                }
                else
                {
                    // currentTaskLog was just set by the TaskLog setter, so this stores the same
                    // node again and binds the forms to it.
                    this.Initialize(this.currentTaskLog);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Could not find the log file.", "Information", MessageBoxButton.OK, MessageBoxImage.Question);
                TaskLog = null;
            }
        }
        public void Initialize(TaskLog aTaskLog)
        {
            this.currentResult = null;

            // The handler is detached while TaskLog changes, because the change rebuilds the
            // tree's item source; any selection change from that rebuild would otherwise call back
            // into Initialize and Refresh.
            this.Treeview_Root.SelectedItemChanged -= new RoutedPropertyChangedEventHandler<object>(Treeview_Root_SelectedItemChanged);
            this.TaskLog = aTaskLog;
            this.Treeview_Root.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(Treeview_Root_SelectedItemChanged);

            // formBox_General

            List<DataFormAttributeOption> cultures = new List<DataFormAttributeOption>();
            // Options for every available UI culture, each as culture name plus display name; only
            // the Description editor below uses this list.
            foreach (CultureInfo cultureinfo in GlobalObjectAttribute.GetAllUICultureInformation())
            {
                cultures.Add(new DataFormAttributeOption(cultureinfo.Name, cultureinfo.DisplayName));
            }

            List<DataFormAttribute> dfamembers1 = new List<DataFormAttribute>();
            // Fields of the general form, read off the current node itself.
            dfamembers1.Add(new DataFormAttribute() { BoundDataField = "Id", Text = "Id", IsFocus = true, Width = "250"});
            dfamembers1.Add(new DataFormAttribute() { BoundDataField = "Date", Text = "Date", IsFocus = true, Width = "150" });
            dfamembers1.Add(new DataFormAttribute() { BoundDataField = "ApplicationInstanceName", Text = "Application instance", Width = "250" });
            dfamembers1.Add(new DataFormAttribute() { BoundDataField = "InstanceName", Text = "Instance", Width = "250" });
            dfamembers1.Add(new DataFormAttribute() { BoundDataField = "ResultLevel", Text = "Result level", IsFocus = true, Width = "150" });

            this.formBox_General.IsReadOnly = true;
            // The form is read-only, but it still gets icons for its edit, save and cancel
            // buttons.
            this.formBox_General.ImageSourceSet = new FormBoxAttributeViewer_ImageSourceSet()
            {
                Source_Edit=new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png")),
                Source_Save=new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png")),
                Source_SaveCancel=new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png")),
            };
            this.formBox_General.SetObject(this.currentTaskLog, dfamembers1);

            // formBox_Task_General

            List<DataFormAttribute> dfamembers_task = new List<DataFormAttribute>();
            // Title and Description use the GlobalObjectEditor control, opened on the culture
            // chosen in currentUICulture.
            dfamembers_task.Add(
                new DataFormAttribute()
                {
                    BoundDataField = "Title",
                    Text = "Title",
                    IsFocus = true,
                    Width = "350",
                    ControlType = raldelio.data.controls.DataControlType.GlobalObjectEditor,
                    ControlOptions = new List<KeyValue>()
                {
                    new KeyValue("CurrentKey", this.currentUICulture)
                }
                });
            dfamembers_task.Add(
                new DataFormAttribute()
                {
                    Name = "Description",
                    BoundDataField = "Description",
                    Text = "Description",
                    Width = "350",
                    ControlType = raldelio.data.controls.DataControlType.GlobalObjectEditor,
                    Options = cultures,
                    ControlOptions = new List<KeyValue>()
                {
                    new KeyValue("CurrentKey", this.currentUICulture)
                }
                });
            dfamembers_task.Add(new DataFormAttribute() { BoundDataField = "Name", Text = "Name", Width = "350" });
            
            this.formBox_Task_General.IsReadOnly = true;
            this.formBox_Task_General.ImageSourceSet = new FormBoxAttributeViewer_ImageSourceSet()
            {
                Source_Edit = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png")),
                Source_Save = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png")),
                Source_SaveCancel = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png")),
            };
            // The task form shows the Task of the current node, or nothing when no log is set.
            this.formBox_Task_General.SetObject(this.currentTaskLog == null ? null : this.currentTaskLog.Task, dfamembers_task);

            // formBox_Execution

            List<DataFormAttribute> dfamembers_execution = new List<DataFormAttribute>();
            dfamembers_execution.Add(new DataFormAttribute() { BoundDataField = "ExecutionStartDate", Text = "Start date", Width = "150" });
            dfamembers_execution.Add(new DataFormAttribute() { BoundDataField = "ExecutionRestartDate", Text = "Restart date", Width = "150" });
            dfamembers_execution.Add(new DataFormAttribute() { BoundDataField = "ExecutionEndDate", Text = "End date", Width = "150" });
            dfamembers_execution.Add(new DataFormAttribute() { BoundDataField = "ExecutionDuration", Text = "Duration", Width = "180" });
            dfamembers_execution.Add(new DataFormAttribute() { BoundDataField = "ExecutionState", Text = "State", Width = "150" });
            dfamembers_execution.Add(new DataFormAttribute() { BoundDataField = "ExecutionStatus", Text = "Status", Width = "150" });
            dfamembers_execution.Add(new DataFormAttribute() { BoundDataField = "ExecutionCustomStatus", Text = "Custom status", Width = "150" });

            this.formBox_Execution.IsReadOnly = true;
            // A single icon set object is shared by the execution form and the current-result
            // form.
            this.formBox_Execution.ImageSourceSet = this.formBox_CurrentResult.ImageSourceSet = new FormBoxAttributeViewer_ImageSourceSet()
            {
                Source_Edit = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png")),
                Source_Save = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png")),
                Source_SaveCancel = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png")),
            };
            // Execution dates, duration and status come from the current node, like the general
            // form.
            this.formBox_Execution.SetObject(this.currentTaskLog, dfamembers_execution);

            // TaskLogResultViewer_Results

            this.TaskLogResultViewer_Results.TaskLog = this.currentTaskLog;
        }

        /// <summary>
        /// Redraws the forms bound by the last Initialize; it runs after every Initialize and after
        /// each results-list selection.
        /// </summary>
        public void Refresh()
        {
            // formBox_General

            this.formBox_General.Refresh();

            // formBox_Task_General

            this.formBox_Task_General.Refresh();

            // formBox_Execution

            this.formBox_Execution.Refresh();

            // details

            this.Label_Details.Visibility=this.Label_Inputs.Visibility=this.Label_Outputs.Visibility=System.Windows.Visibility.Collapsed;
            // The three "empty" labels are hidden first and shown only for empty collections of a
            // present Task, so they act as placeholders. The window title changes only when the
            // node has a Task.
            if (this.currentTaskLog != null && this.currentTaskLog.Task != null)
            {
                this.Title = this.currentTaskLog.Id + " (log)";

                // Reads Detail.Attributes directly, so this step expects a Task always to carry a
                // Detail.
                if (this.currentTaskLog.Task.Detail.Attributes.Count==0)
                    this.Label_Details.Visibility = System.Windows.Visibility.Visible;
                if (this.currentTaskLog.Task.Inputs.Count == 0)
                    this.Label_Inputs.Visibility = System.Windows.Visibility.Visible;
                if (this.currentTaskLog.Task.Outputs.Count == 0)
                    this.Label_Outputs.Visibility = System.Windows.Visibility.Visible;
            }

            // formBox_CurrentResult

            List<DataFormAttribute> dfamembers2 = new List<DataFormAttribute>();
            // The result form's field list is rebuilt on every Refresh and bound to currentResult,
            // which may be null.
            dfamembers2.Add(new DataFormAttribute() { Name="Name", BoundDataField = "Name", Text = "Identifier", Width = "250", IsFocus = true });
            dfamembers2.Add(new DataFormAttribute() { Name="Title", BoundDataField = "Title", Text = "Title", Width = "350", ControlType = raldelio.data.controls.DataControlType.GlobalObjectEditor, IsFocus = true });
            dfamembers2.Add(new DataFormAttribute() { Name="Description", BoundDataField = "Description", Text = "Description", Width = "350", ControlType = raldelio.data.controls.DataControlType.GlobalObjectEditor});
            // The two dates are read-only per field.
            dfamembers2.Add(new DataFormAttribute() { Name="CreationDate", BoundDataField = "CreationDate", Text = "Creation date", IsReadOnly=true, Width = "150" });
            dfamembers2.Add(new DataFormAttribute() { Name="LastModificationDate", BoundDataField = "LastModificationDate", Text = "Last modification date", IsReadOnly=true, Width = "150" });
            dfamembers2.Add(new DataFormAttribute() { BoundDataField = "Kind", Text = "Kind", Width = "150" });
            dfamembers2.Add(new DataFormAttribute() { BoundDataField = "Criticality", Text = "Criticality", Width = "150" });
            dfamembers2.Add(new DataFormAttribute() { BoundDataField = "ResultCode", Text = "Result code", Width = "150" });
            dfamembers2.Add(new DataFormAttribute() { BoundDataField = "ApplicationModuleName", Text = "Application module", Width = "150" });

            // Tab index 4 is the current-result tab: it stays collapsed while currentResult is
            // null. For example, after a new tree selection clears currentResult it hides, and a
            // results-list pick makes it visible again.
            this.formBox_CurrentResult.SetObject(this.currentResult, dfamembers2);
            ((TabItem)this.TabControl.Items[4]).Visibility = this.currentResult == null ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }
        #endregion

        #region Window
        /// <summary>
        /// A left-button press anywhere that reaches this handler drags the window.
        /// </summary>
        private void MyWindow_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void button_Done_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Escape closes the window, the same as the Done button.
        /// </summary>
        private void MyWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }
        #endregion

        #region Events
        private void Treeview_Root_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The tree's items are TaskLog nodes, so the selected item is cast directly.
            TaskLog tasklog=(TaskLog)((TreeView)sender).SelectedItem;
            
            // Initialize clears currentResult, so the result tab collapses after a node change.
            this.Initialize(tasklog);
            this.Refresh();
        }
        private void viewEditBox_Results_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click jumps to the result tab, which the OnSelected handler has already
            // filled. Marking the event handled stops it from bubbling further.
            this.TabControl.SelectedIndex = 4;
            e.Handled = true;
        }
        private void viewEditBox_Results_OnSelected(object sender)
        {
            // The selected object is cast to TaskResult and kept in currentResult; Refresh then
            // binds it to the result form and shows tab 4.
            this.currentResult = (TaskResult)this.TaskLogResultViewer_Results.viewEditBox_Results.SelectedObject;

            this.Refresh();
        }
        #endregion
    }
}
