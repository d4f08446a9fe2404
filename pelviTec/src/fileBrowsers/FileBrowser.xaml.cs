/*
 * Shows a window that lists the contents of a remote folder, reached through an FTP repository
 * connection built from the given configuration, and lets the user pick either one file or one
 * folder. The constructor stores the configuration, mode and start path, then loads the listing.
 * Each load runs on a separate task, and a continuation turns the result into DirectoryItems,
 * keeping only folders in folder mode. A confirmed pick is stored in SelectedRepositoryElement and
 * IsEchaped is cleared before closing, so callers can tell a choice from a dismissal. A template
 * selector renders folders and files with separate templates.
 */
using raldelio.data.connections;
using raldelio.data.repository;
using cor_bizLibStandard_blb.connectionKinds;
using cor_bizLibStandard_blb.connectionKinds.ftp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace pelviTec.controls.fileBrowsers
{
    public partial class FileBrowser : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged; the explicit add and remove accessors combine
        /// handlers into it, and RaizePropertyChanged invokes it.
        /// </summary>
        private PropertyChangedEventHandler _notifyPropertyChanged;
        private ConnectionConfiguration _connectionConfiguration;
        private string _currentFolderPath;
        private FileBrowserSelectionMode _selectionMode;
        /// <summary>
        /// Element currently highlighted in the list, kept apart from _selectedRepositoryElement,
        /// which is set only once a choice is confirmed.
        /// </summary>
        private RepositoryElement _selectedListBoxItem;
        private RepositoryElement _selectedRepositoryElement;
        private ObservableCollection<RepositoryElement> _directoryItems;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _notifyPropertyChanged += value; }
            remove { _notifyPropertyChanged -= value; }
        }

        protected void RaizePropertyChanged(string propertyName)
        {
            // With no subscribers the delegate is null, and invoking it would throw.
            if (_notifyPropertyChanged == null) return;
            _notifyPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Set true in the constructor and set false only when a choice is confirmed, so every
        /// other way of closing leaves it true.
        /// </summary>
        public bool IsEchaped { get; set; }

        public ConnectionConfiguration Configuration
        {
            get { return _connectionConfiguration; }
            set
            {
                // Assigning the same reference again changes nothing and raises no notification;
                // the other setters follow the same pattern.
                if (_connectionConfiguration == value) return;
                _connectionConfiguration = value;
                RaizePropertyChanged("ConnectionConfiguration");
            }
        }

        public string CurrentFolderPath
        {
            get { return _currentFolderPath; }
            set
            {
                if (_currentFolderPath == value) return;
                _currentFolderPath = value;
                RaizePropertyChanged("CurrentFolderPath");
            }
        }

        public RepositoryElement SelectedRepositoryElement
        {
            get { return _selectedRepositoryElement; }
            set
            {
                if (_selectedRepositoryElement == value) return;
                _selectedRepositoryElement = value;
                RaizePropertyChanged("SelectedListBoxItem");
            }
        }

        public enum FileBrowserSelectionMode { SingleFile, SingleFolder }

        public FileBrowserSelectionMode SelectionMode
        {
            get { return _selectionMode; }
            set
            {
                if (_selectionMode == value) return;
                _selectionMode = value;
                RaizePropertyChanged("BrowserSelectionMode");
            }
        }

        public ObservableCollection<RepositoryElement> DirectoryItems
        {
            get { return _directoryItems; }
            set
            {
                if (_directoryItems == value) return;
                _directoryItems = value;
                RaizePropertyChanged("DirectoryItems");
            }
        }

        /// <summary>
        /// aWindow may be null, in which case no Owner is set. The listing is loaded last, after
        /// configuration, mode and path are assigned, because the load reads all three.
        /// </summary>
        public FileBrowser(Window aWindow, ConnectionConfiguration aConnectionConfiguration, FileBrowserSelectionMode aFileBrowserSelectionMode, string aDefaultPath)
        {
            if (aWindow != null) Owner = aWindow;
            InitializeComponent();
            IsEchaped = true;
            // Escape closes the window without a choice, leaving IsEchaped true.
            KeyDown += EscapeClose;

            Configuration = aConnectionConfiguration;
            SelectionMode = aFileBrowserSelectionMode;
            CurrentFolderPath = aDefaultPath;

            LoadFilesFromCurrentPath();
        }

        /// <summary>
        /// Builds a fresh FTP settings object and connection manager on every call. With no
        /// configuration nothing is loaded, and DirectoryItems keeps its previous value.
        /// </summary>
        private void LoadFilesFromCurrentPath()
        {
            RepositoryConnectionManager connectionManager = null;
            if (Configuration != null)
            {
                var connectionSettings = new ConnectionSettings_Ftp(Configuration);
                connectionManager = new RepositoryConnectionManager_Ftp(connectionSettings);
            }

            if (connectionManager == null) return;

            // Opens the connection and lists every element kind directly under CurrentFolderPath,
            // with pattern "*.*" and recursion off. CurrentFolderPath is read when the task runs.
            // If opening or listing throws, the exception is caught and the empty list is
            // returned, so an empty folder is shown.
            Func<List<RepositoryElement>> taskFn = () =>
            {
                var temp = new List<RepositoryElement>();

                try
                {
                    var taskLog = connectionManager.Open();

                    temp = connectionManager.GetRepositoryElements(CurrentFolderPath, "*.*", false, RepositoryElement.RepositoryElementKind.Any);
                }
                catch (Exception ex)
                {
                    var emsg = ex is FtpConnectionException ? ((FtpConnectionException)ex).Message : ex.ToString();
                }

                return temp;
            };

            var task = new Task<List<RepositoryElement>>(taskFn);
            // Runs after the work function finishes, replaces DirectoryItems with a new collection
            // built from the result, then closes the connection. Example: a listing of two folders
            // and three files gives five items in SingleFile mode and two in SingleFolder mode.
            var _continueTask = task.ContinueWith((e) =>
            {
                var elements = e.Result;

                switch (SelectionMode)
                {
                    case FileBrowserSelectionMode.SingleFile:
                        DirectoryItems = new ObservableCollection<RepositoryElement>(elements);
                        break;
                    case FileBrowserSelectionMode.SingleFolder:
                        DirectoryItems = new ObservableCollection<RepositoryElement>(elements.Where(el => el.Kind == RepositoryElement.RepositoryElementKind.Folder));
                        break;
                }

                connectionManager.Close();
            });
            // The task is created unstarted so the continuation is attached before the work
            // begins. Start schedules it, and the method returns without waiting for the listing.
            task.Start();
        }

        private void ListBoxItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // si is the element of the double-clicked row, read from the row itself; the list's
            // selected item is stored separately.
            var si = (RepositoryElement)((ListBoxItem)sender).Content;
            var selectedObject = ListBox_Files.SelectedItem as RepositoryElement;
            _selectedListBoxItem = selectedObject;

            // A double-clicked folder is entered in either mode, without confirming anything.
            if (si.Kind == RepositoryElement.RepositoryElementKind.Folder)
            {
                CurrentFolderPath = si.FullName;
                LoadFilesFromCurrentPath();
                return;
            }

            // A double-clicked file confirms only in SingleFile mode, going through the same path
            // as the confirm button.
            if (_selectedListBoxItem == null || SelectionMode != FileBrowserSelectionMode.SingleFile) return;

            OnClick_jumpToSelectedPathAndClose(null, null);
        }

        private void OnSelectionChanged_ListBoxSelection(object sender, SelectionChangedEventArgs e)
        {
            var listBox = (ListBox)sender;
            _selectedListBoxItem = (RepositoryElement)listBox.SelectedItem;
        }

        /// <summary>
        /// In SingleFile mode a selected file is accepted and the window closes, while a selected
        /// folder is entered instead. In SingleFolder mode only a folder is accepted, and a file is
        /// ignored. With no selection nothing happens.
        /// </summary>
        private void OnClick_jumpToSelectedPathAndClose(object sender, RoutedEventArgs e)
        {
            if (_selectedListBoxItem == null) return;

            switch (SelectionMode)
            {
                case FileBrowserSelectionMode.SingleFile:
                    if (_selectedListBoxItem.Kind == RepositoryElement.RepositoryElementKind.File)
                    {
                        _selectedRepositoryElement = _selectedListBoxItem;
                        IsEchaped = false;
                        Close();
                    }
                    else
                    {
                        CurrentFolderPath = _selectedListBoxItem.FullName;
                        LoadFilesFromCurrentPath();
                    }
                    return;
                case FileBrowserSelectionMode.SingleFolder:
                    if (_selectedListBoxItem.Kind == RepositoryElement.RepositoryElementKind.Folder)
                    {
                        _selectedRepositoryElement = _selectedListBoxItem;
                        IsEchaped = false;
                    }
                    else return;
                    break;
                default:
                    return;
            }

            // Reached only from the SingleFolder branch, after a folder was accepted.
            Close();
        }

        private void OnClick_Cancel(object sender, RoutedEventArgs e)
        {
            // Goes through the property so listeners are notified of the cleared choice; IsEchaped
            // stays true.
            SelectedRepositoryElement = null;
            Close();
        }

        private void EscapeClose(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape) return;
            Close();
        }
    }

    public class FileBrowserTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public System.Windows.DataTemplate FileTemplate { get; set; }
        public System.Windows.DataTemplate FolderTemplate { get; set; }
        public string PropertyToEvaluate { get; set; }
        public string PropertyValueToHighlight { get; set; }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // Casts item directly, so every bound item is expected to be a RepositoryElement. Any
            // kind other than Folder gets FileTemplate.
            var repositoryElement = (RepositoryElement)item;

            if (repositoryElement.Kind == RepositoryElement.RepositoryElementKind.Folder) return FolderTemplate;

            return FileTemplate;
        }
    }
}
