/*
 * Wraps the inner SmartListView1, which holds RepositoryFile objects, so that callers work only
 * with file path strings. Properties turn path lists into RepositoryFile lists and back, reading
 * each item's Path, and pass other settings straight through. Every inner event is re-raised with
 * the item's path in place of the object. Duplicating and deleting run here, on the local file
 * system, only after OnDuplicating or OnDeleting subscribers have had a chance to log errors in
 * the shared TaskLog. Initialize sets the single Name column the grid shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pbl_bizLibFormsGrids_blb.classes.grids;
using raldelio.data;
using raldelio.data.repository;
using raldelio.data.strings;
using raldelio.system.tracking;
using cor_bizLibStandard_blb.connectionKinds.fileLocal;
using System.Windows.Resources;
using System.IO;

namespace pelviTec.controls
{
    /// <summary>
    /// Interaction logic for FileSmartListView.xaml
    /// </summary>
    public partial class FileSmartListView
    {
        #region "properties"
        public List<string> CurrentFileList
        {
            get
            {
                // Each item is cast to RepositoryFile, so an object of any other type in the inner
                // list throws InvalidCastException.
                return SmartListView1.CurrentObjectList.Select(aFile => ((RepositoryFile)aFile).Path).ToList();
            }

            set
            {
                // Each path becomes a new RepositoryFile, and Cast<object> yields a List<object>
                // for the inner list; a null value throws ArgumentNullException from Select.
                SmartListView1.CurrentObjectList = value.Select(aFile => new RepositoryFile(aFile)).Cast<object>().ToList();

                // Refreshes the grid as well, so the new list shows at once.
                Refresh();
            }
        }

        public bool IsDragAllowed
        {
            get { return SmartListView1.IsDragAllowed; }
            set { SmartListView1.IsDragAllowed = value; }
        }

        #endregion

        #region "parameters"
        public SmartListView.SmartListViewMode CurrentMode
        {
            get { return SmartListView1.CurrentMode; }
            set
            {
                SmartListView1.CurrentMode = value;
            }
        }

        public string SelectedFile
        {
            get
            {
                // Casting a null selection gives null, so the getter returns null when nothing is
                // selected.
                var _selectedFile = (RepositoryFile)SmartListView1.SelectedObject;

                return _selectedFile?.Path;
            }

            set
            {
                // Matches by exact, case-sensitive string equality and takes the first of any
                // duplicates; with no match, FirstOrDefault assigns null as the selection.
                SmartListView1.SelectedObject = SmartListView1.CurrentObjectList.Where(aFile => ((RepositoryFile)aFile).Path == value).FirstOrDefault();
            }
        }

        public List<string> SelectedFiles
        {
            get
            {
                return SmartListView1.SelectedObjects.Select(aFile => ((RepositoryFile)aFile).Path).ToList();
            }
        }

        public string CurrentUICulture { get; set; }

        public List<SmartListView.SmartListViewOption> AvailableActions
        {
            get
            {
                return SmartListView1.AvailableActions;
            }

            set
            {
                SmartListView1.AvailableActions = value;
            }
        }

        public SmartListView.SmartListViewSelectionMode SelectionMode
        {
            get
            {
                return SmartListView1.SelectionMode;
            }

            set
            {
                SmartListView1.SelectionMode = value;
            }
        }
        #endregion

        #region "events"
        public delegate void UpdateEventHandler(List<string> aFileList);
        public event UpdateEventHandler UpdateObjectList;

        public event UpdateEventHandler OnRefreshing;

        public delegate void BasicEventHandler(string aFile);
        public event BasicEventHandler OnDoubleClicked;
        public event BasicEventHandler OnSelected;

        /// <summary>
        /// Inside this class the name EventHandler refers to this delegate, which hides
        /// System.EventHandler.
        /// </summary>
        public delegate void EventHandler(string aFile, TaskLog aTaskLog);
        public event EventHandler OnAdded;
        public event EventHandler OnAdding;
        public event EventHandler OnEditing;
        public event EventHandler OnEdited;
        public event EventHandler OnDuplicating;
        public event EventHandler OnDuplicated;
        public event EventHandler OnDeleting;
        public event EventHandler OnDeleted;
        public event EventHandler OnDropped;
        #endregion

        #region "actions"
        #region "constructors"
        public FileSmartListView()
        {
            this.CurrentUICulture = "en";

            // The inner handlers are attached only after this call, because InitializeComponent
            // creates SmartListView1.
            this.InitializeComponent();

            SmartListView1.UpdateObjectList += SmartListView1_UpdateObjectList;
            SmartListView1.OnRefreshing += SmartListView1_OnRefreshing;

            SmartListView1.OnAdded += SmartListView1_OnAdded;
            SmartListView1.OnAdding += SmartListView1_OnAdding;
            SmartListView1.OnDeleted += SmartListView1_OnDeleted;
            SmartListView1.OnDeleting += SmartListView1_OnDeleting;
            SmartListView1.OnDuplicated += SmartListView1_OnDuplicated;
            SmartListView1.OnDuplicating += SmartListView1_OnDuplicating;
            SmartListView1.OnEdited += SmartListView1_OnEdited;
            SmartListView1.OnEditing += SmartListView1_OnEditing;
            SmartListView1.OnSelected += SmartListView1_OnSelected;
            SmartListView1.OnDoubleClicked += SmartListView1_OnDoubleClicked;
            SmartListView1.OnDropped += SmartListView1_OnDropped;
        }

        public void Initialize()
        {
            // Replaces any existing columns with one column, which reads each item's Path through
            // the named extractor class and sorts it ascending.
            SmartListView1.DataColumns = new List<CustomDataColumn>()
            {
                new CustomDataColumn()
                {
                    Text = "Name",
                    BoundDataField = "Path, ExtractorClass=pelviTec.converters.ICustomConverter_FileName, ExtractorParameter=true",
                    Width = "500",
                    SortingOrder = DataSortingOrder.Ascending,
                    IsVisible = true
                }
            };
        }

        // Refresh
        public void Refresh(Boolean aIsGridRefreshed = true)
        {
            SmartListView1.Refresh(aIsGridRefreshed, true);
        }
        #endregion


        #region "smartlistview raiser"
        public void SmartListView1_UpdateObjectList(List<object> aObjectList)
        {
            // Each handler returns early when its event has no subscribers, since invoking a null
            // event throws NullReferenceException.
            if (UpdateObjectList == null)
            {
                return;
            }

            // This handler is public, unlike the others, and passes on the whole list as paths.
            UpdateObjectList(aObjectList.Select(aFile => ((RepositoryFile)aFile).Path).ToList());
        }

        private void SmartListView1_OnRefreshing(object aFile, TaskLog aTaskLog)
        {
            if (OnRefreshing == null)
            {
                return;
            }

            // Always passes null rather than the file or the list.
            OnRefreshing(null);
        }

        //Editing/Edited
        private void SmartListView1_OnEditing(object aFile, TaskLog aTaskLog)
        {
            if (OnEditing == null)
            {
                return;
            }

            // A null aFile casts to null, and reading .Path then throws NullReferenceException;
            // the same holds for the other handlers that read Path without a null check.
            OnEditing(((RepositoryFile)aFile).Path, aTaskLog);
        }

        private void SmartListView1_OnEdited(object aFile, TaskLog aTaskLog)
        {
            if (OnEdited == null)
            {
                return;
            }

            OnEdited(((RepositoryFile)aFile).Path, aTaskLog);
        }

        //Duplicating/Duplicated
        private void SmartListView1_OnDuplicating(object aFile, TaskLog aTaskLog)
        {
            #region "performing"
            // A null item is ignored, and no OnDuplicating event is raised for it.
            if (aFile != null)
            {
                String _sourceFile = ((RepositoryFile)aFile).Path;

                #region "raise"
                if (OnDuplicating != null)
                {
                    // Subscribers may add errors to aTaskLog, which cancels the copy below.
                    OnDuplicating(_sourceFile, aTaskLog);
                }
                #endregion

                #region "test"
                if (aTaskLog.HasTaskErrorsOrExceptions())
                {
                    return;
                }

                // A source file that no longer exists is skipped without any message in the log.
                if (!File.Exists(_sourceFile))
                {
                    return;
                }
                #endregion

                #region "perform"
                String _newFile = _sourceFile;
                String _fileDirectory = Path.GetDirectoryName(_sourceFile);
                // Ensures a trailing backslash so that plain concatenation below yields a valid
                // path.
                _fileDirectory = StringHelper.GetEndedString(_fileDirectory, "\\");
                String _fileName = Path.GetFileNameWithoutExtension(_sourceFile);
                String _fileExtension = Path.GetExtension(_sourceFile);

                // The first pass rebuilds the source path, which exists, so at least one "Copy_"
                // is always prefixed; for example C:\data\report.txt becomes
                // C:\data\Copy_report.txt, or Copy_Copy_report.txt if that name is taken.
                while (File.Exists(_newFile = _fileDirectory + _fileName + _fileExtension))
                {
                    _fileName = "Copy_" + _fileName;
                }

                // File.Copy does not overwrite, so it throws IOException if a file appears at
                // _newFile between the check and the copy.
                File.Copy(_sourceFile, _newFile);
                #endregion
            }
            #endregion
        }

        private void SmartListView1_OnDuplicated(object aFile, TaskLog aTaskLog)
        {
            // Raises OnRefreshing before OnDuplicated, so listeners can reload the list before
            // they are told of the copy.
            SmartListView1_OnRefreshing(aFile, aTaskLog);

            if (OnDuplicated == null)
            {
                return;
            }

            OnDuplicated(((RepositoryFile)aFile).Path, aTaskLog);
        }

        //Deleting/Deleted
        private void SmartListView1_OnDeleting(object aFile, TaskLog aTaskLog)
        {
            #region "performing"
            if (aFile != null)
            {
                // Deletion follows the same steps as duplication: raise OnDeleting, stop on logged
                // errors or on a missing file, then act.
                String _sourceFile = ((RepositoryFile)aFile).Path;

                #region "raise"
                if (OnDeleting != null)
                {
                    OnDeleting(_sourceFile, aTaskLog);
                }
                #endregion

                #region "test"
                if (aTaskLog.HasTaskErrorsOrExceptions())
                {
                    return;
                }

                if (!File.Exists(_sourceFile))
                {
                    return;
                }
                #endregion

                #region "perform"
                // The path is handed to RepositoryConnectionManager_FileLocal, which performs the
                // deletion.
                RepositoryConnectionManager_FileLocal.DeleteFile(_sourceFile);
                #endregion
            }
            #endregion
        }

        private void SmartListView1_OnDeleted(object aFile, TaskLog aTaskLog)
        {
            if (OnDeleted == null)
            {
                return;
            }

            // Unlike OnDuplicated, no refresh is raised here before subscribers are told.
            OnDeleted(((RepositoryFile)aFile).Path, aTaskLog);
        }

        //Adding/Added
        private void SmartListView1_OnAdding(object aFile, TaskLog aTaskLog)
        {
            if (OnAdding == null)
            {
                return;
            }

            // Always passes null for the file, since the inner object is not read for adds.
            OnAdding(null, aTaskLog);
        }

        private void SmartListView1_OnAdded(object aFile, TaskLog aTaskLog)
        {
            if (OnAdded == null)
            {
                return;
            }

            // Like OnAdding, reports no file and leaves aFile unread.
            OnAdded(null, aTaskLog);
        }

        //Selection
        private void SmartListView1_OnSelected(object aObject)
        {
            if (OnSelected == null)
            {
                return;
            }

            // Selection and double-click events carry only the path, with no TaskLog.
            OnSelected(((RepositoryFile)aObject).Path);
        }

        //Double clicked
        private void SmartListView1_OnDoubleClicked(object aObject)
        {
            if (OnDoubleClicked == null)
            {
                return;
            }

            OnDoubleClicked(((RepositoryFile)aObject).Path);
        }

        //dropped
        private void SmartListView1_OnDropped(object aObject, TaskLog aTaskLog)
        {
            if (OnDropped == null)
            {
                return;
            }

            // Forwards the dropped item's path together with the inner TaskLog.
            OnDropped(((RepositoryFile)aObject).Path, aTaskLog);
        }
        #endregion
        #endregion





        public SmartListView.SmartListView_ImageSourceSet ImageSourceSet
        {
            get
            {
                // Passed through to the inner list without change.
                return SmartListView1.ImageSourceSet;
            }
            set
            {
                SmartListView1.ImageSourceSet = value;
            }
        }
    }
}
