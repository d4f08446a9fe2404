/*
 * Shows a tree of document folders and keeps the chosen folders in bindable collections, with the
 * control acting as its own DataContext. In Single mode, the tree's selected item flows through
 * CurrentDocumentFolder into a one-item SelectedDocumentFolders. In Multiple mode, the row check
 * boxes fill CheckedDocumentFolders, and SelectedDocumentFolders is rebuilt as a copy after each
 * change. Dragging a folder's text and dropping it moves either a folder or a list of documents in
 * the MainController's selected project library, then raises OnDropped. Select and Expand look up
 * tree items by their data, so they only work once DisplayedDocumentFolders is bound and the item
 * containers exist.
 */
using pelviTec.main;
using pbl_bizLibEcm_blb.classes.documents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelviTec.controls.documents
{
    /// <summary>
    /// Tree of document folders with single or multiple selection and drag and drop of folders and documents
    /// </summary>
    public partial class DocumentFolderViewer : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Chooses whether the selection follows the tree's selected item (Single) or the check
        /// boxes (Multiple).
        /// </summary>
        public enum DocumentFolderSelectionMode { Single, Multiple }
        /// <summary>
        /// Raised after the tree selection changes, once CurrentDocumentFolder has been updated,
        /// with the tree's RoutedPropertyChangedEventArgs as its arguments.
        /// </summary>
        public event EventHandler OnSelected;

        ObservableCollection<DocumentFolder> iSelectedDocumentFolders = new ObservableCollection<DocumentFolder>();
        ObservableCollection<DocumentFolder> iDisabledDocumentFolders = new ObservableCollection<DocumentFolder>();
        ObservableCollection<DocumentFolder> iCheckedDocumentFolders = new ObservableCollection<DocumentFolder>();
        ObservableCollection<DocumentFolder> iDisplayedDocumentFolders = new ObservableCollection<DocumentFolder>();
        /// <summary>
        /// Backing field of CurrentDocumentFolder; it is also taken as the source folder when
        /// documents are dropped on another folder.
        /// </summary>
        DocumentFolder currentDocumentFolder = null;
        /// <summary>
        /// Holds the handlers added through OnDropped; they are invoked with the target folder as
        /// sender after a successful move.
        /// </summary>
        EventHandler onDropped = null;
        public event EventHandler OnDropped
        {
            add { onDropped += value; }
            remove { onDropped -= value; }
        }

        string iResourceFolderPath = null;

        //
        // CONSTRUCTORS
        public DocumentFolderViewer() : this(null) { }
        /// <summary>
        /// Passing null is allowed, but drops are then ignored because Treeview_List_Drop needs
        /// MainController.SelectedProject. DataContext is set to the control itself so its bindings
        /// read these properties directly.
        /// </summary>
        public DocumentFolderViewer(MainController aMainController)
        {
            this.InitializeComponent();
            this.MainController = aMainController;
            this.DataContext = this;
        }
        //
        // --
        //

        //
        // PROPERTIES
        public MainController MainController { get; set; }
        public ObservableCollection<DocumentFolder> DisplayedDocumentFolders
        {
            get { return this.iDisplayedDocumentFolders; }
            set
            {
                if (this.iDisplayedDocumentFolders == value)
                    return;
                this.iDisplayedDocumentFolders = value;
                this.RaizePropertyChanged("DisplayedDocumentFolders");
            }
        }
        public ObservableCollection<DocumentFolder> SelectedDocumentFolders
        {
            get
            {
                return this.iSelectedDocumentFolders;
            }
            set
            {
                if (this.iSelectedDocumentFolders == value)
                    return;
                this.iSelectedDocumentFolders = value;
                this.RaizePropertyChanged("SelectedDocumentFolders");
            }
        }
        /// <summary>
        /// Returns null both when nothing is selected and when Single mode stored a null current
        /// folder as the only entry.
        /// </summary>
        public DocumentFolder FirstSelectedDocumentFolder
        {
            get
            {
                if (this.iSelectedDocumentFolders.Count > 0)
                    return this.iSelectedDocumentFolders[0];
                return null;
            }
        }
        public ObservableCollection<DocumentFolder> DisabledDocumentFolders
        {
            get
            {
                return this.iDisabledDocumentFolders;
            }
            set
            {
                if (this.iDisabledDocumentFolders == value)
                    return;
                this.iDisabledDocumentFolders = value;
                this.RaizePropertyChanged("DisabledDocumentFolders");
            }
        }
        public ObservableCollection<DocumentFolder> CheckedDocumentFolders
        {
            get
            {
                return this.iCheckedDocumentFolders;
            }
            set
            {
                if (this.iCheckedDocumentFolders == value)
                    return;
                this.iCheckedDocumentFolders = value;
                this.RaizePropertyChanged("CheckedDocumentFolders");

                // In Multiple mode the selection mirrors the checks, so assigning a new checked
                // collection also replaces the selection. The selection gets a copy, so later
                // edits to one collection do not show in the other.
                if (this.SelectionMode == DocumentFolderSelectionMode.Multiple)
                    this.SelectedDocumentFolders = new ObservableCollection<DocumentFolder>(this.iCheckedDocumentFolders);
            }
        }
        public String ResourceFolderPath
        {
            get { return this.iResourceFolderPath; }
            set { this.iResourceFolderPath = value; }
        }
        public DocumentFolder CurrentDocumentFolder {
            get
            {
                return this.currentDocumentFolder;
            }
            set
            {
                if (this.currentDocumentFolder != value)
                {
                    this.currentDocumentFolder = value;
                    this.RaizePropertyChanged("CurrentDocumentFolder");
                }

                // This runs even when the value is unchanged, so each assignment in Single mode
                // replaces SelectedDocumentFolders with a new one-item collection and raises its
                // change. A null value gives a collection that holds one null.
                if (this.SelectionMode == DocumentFolderSelectionMode.Single)
                {
                    ObservableCollection<DocumentFolder> _Col = new ObservableCollection<DocumentFolder>();
                    _Col.Add(this.currentDocumentFolder);
                    this.SelectedDocumentFolders = _Col;
                }
            }
        }
        DocumentFolderSelectionMode iSelectionMode = DocumentFolderSelectionMode.Single;
        /*
         * Single / Multiple  
         */
        public DocumentFolderSelectionMode SelectionMode
        {
            get { return this.iSelectionMode; }
            set { this.iSelectionMode = value; }
        }
        /// <summary>
        /// Nothing raises a change for this property, so bindings keep the value they read when
        /// they were evaluated.
        /// </summary>
        public Visibility CheckBox_Visibility
        {
            get
            {
                return this.SelectionMode == DocumentFolderSelectionMode.Multiple ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        //
        // METHODS
        /// <summary>
        /// Will select the relevant document folder. Call it after DisplayedDocumentFolders were bound 
        /// </summary>
        public void Select(DocumentFolder aDocumentFolder)
        {
            // When the folder's own tree item is not generated yet, for example inside a collapsed
            // parent, the parent's item is selected instead. If neither item is found, nothing
            // happens.
            if (aDocumentFolder != null)
            {
                TreeViewItem Item = GetTreeViewItem(this.Treeview_Collections, aDocumentFolder);
                if (Item != null)
                    Item.IsSelected = true;
                else if (aDocumentFolder.Parent != null)
                {
                    Item = GetTreeViewItem(this.Treeview_Collections, aDocumentFolder.Parent);
                    if (Item != null)
                        Item.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Will expand the specified document folder
        /// </summary>
        public void Expand(DocumentFolder aDocumentFolder)
        {
            if (aDocumentFolder != null)
            {
                TreeViewItem Item = GetTreeViewItem(this.Treeview_Collections, aDocumentFolder);
                if (Item == null)
                    return;
                Item.IsExpanded = true;
            }
        }

        /*
         * Return the tree view item of the object, searching the nested items too. 
         */
        private TreeViewItem GetTreeViewItem(ItemsControl container, object aObject)
        {
            // ContainerFromItem only finds items whose containers have been generated. Folders
            // under nodes that were never expanded are therefore not found, and the method returns
            // null.
            TreeViewItem _Item = container.ItemContainerGenerator.ContainerFromItem(aObject) as TreeViewItem;
            if (_Item != null)
                return _Item;
            else
            {
                // The search is depth-first: it recurses into each generated child container and
                // stops at the first match.
                foreach (Object _Object in container.Items)
                {
                    TreeViewItem _TreeViewItem = container.ItemContainerGenerator.ContainerFromItem(_Object) as TreeViewItem;
                    if (_TreeViewItem != null)
                    {
                        _Item = GetTreeViewItem(_TreeViewItem, aObject);
                        if (_Item != null)
                            break;
                    }
                }
                return _Item;
            }
        }

        //
        // EVENTS
        private void MyDocumentFolderViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first root folder is expanded, and only if its container has been generated
            // by load time.
            if (Treeview_Collections.Items.Count <= 0)
                return;

            // Expand the folder
            this.Expand((DocumentFolder)Treeview_Collections.Items[0]);
        }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            DocumentFolder _DocumentFolder = (DocumentFolder)((System.Windows.Controls.CheckBox)sender).Tag;
            // This assigns the property rather than the field, so in Multiple mode the setter also
            // copies the new collection into SelectedDocumentFolders.
            if (this.CheckedDocumentFolders == null)
                this.CheckedDocumentFolders = new ObservableCollection<DocumentFolder>();
            // The Contains check keeps a folder from being listed twice if Checked fires again for
            // the same box.
            if (!this.CheckedDocumentFolders.Contains(_DocumentFolder))
                this.CheckedDocumentFolders.Add(_DocumentFolder);
            // A fresh copy is assigned so that SelectedDocumentFolders raises a property change.
            // Adding to the checked collection in place raises only that collection's own
            // notification.
            this.SelectedDocumentFolders = new ObservableCollection<DocumentFolder>(this.CheckedDocumentFolders);
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            DocumentFolder _DocumentFolder = (DocumentFolder)((System.Windows.Controls.CheckBox)sender).Tag;
            // Nothing is checked yet, so there is nothing to remove and the selection is left as
            // it is.
            if (this.CheckedDocumentFolders == null)
                return;
            if (this.CheckedDocumentFolders.Contains(_DocumentFolder))
                this.CheckedDocumentFolders.Remove(_DocumentFolder);
            this.SelectedDocumentFolders = new ObservableCollection<DocumentFolder>(this.CheckedDocumentFolders);
        }
        private void Treeview_List_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is TextBlock))
                return;
            // The folder in the text block's Tag becomes the drag data. DoDragDrop does not return
            // until the drag ends.
            DragDrop.DoDragDrop((TextBlock)sender, ((TextBlock)sender).Tag, DragDropEffects.Move);
        }
        private void Treeview_List_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // SelectedItem is null when the selection is cleared, and that null is then passed on
            // to CurrentDocumentFolder.
            DocumentFolder _DocumentFolder = (DocumentFolder)Treeview_Collections.SelectedItem;
            this.CurrentDocumentFolder = _DocumentFolder;
            if (OnSelected != null)
                OnSelected(this, e);
        }
        private void Treeview_List_Drop(object sender, DragEventArgs e)
        {
            if (sender != null && ((TextBlock)sender).Tag != null)
            {
                if (this.MainController == null)
                    return;
                if (this.MainController.SelectedProject == null)
                    return;
                DataObject _DataObject = e.Data as DataObject;
                if (_DataObject == null)
                    return;

                // Document folders
                if (_DataObject.GetDataPresent(typeof(DocumentFolder)))
                {
                    DocumentFolder _SourceDocumentFolder = (DocumentFolder)_DataObject.GetData(typeof(DocumentFolder));
                    DocumentFolder _TargetDocumentFolder = (DocumentFolder)((TextBlock)sender).Tag;

                    // The reference comparison stops a folder from being dropped onto itself; any
                    // other check on the target is left to MoveFolder.
                    if (_SourceDocumentFolder != _TargetDocumentFolder)
                    {
                        if (this.MainController.SelectedProject.DocumentLibrary.MoveFolder(_SourceDocumentFolder, _TargetDocumentFolder, true))
                        {
                            // The moved folder becomes current, which in Single mode also makes it
                            // the selection.
                            this.CurrentDocumentFolder = _SourceDocumentFolder;
                            if (onDropped != null)
                                onDropped(_TargetDocumentFolder, e);
                        }
                    }
                    // A folder drop returns here, so the document branch below only runs when no
                    // DocumentFolder is in the drag data.
                    return;
                }

				// Documents
				if (_DataObject.GetDataPresent(typeof(List<object>)))
				{
					// Document drags carry a List<object>, and each item is cast to Document, so
					// an item that is not a Document throws InvalidCastException.
					List<Document> _Documents = ((List<object>)_DataObject.GetData(typeof(List<object>))).Cast<Document>().ToList();
					DocumentFolder _TargetDocumentFolder = (DocumentFolder)((TextBlock)sender).Tag;
					// CurrentDocumentFolder is passed as the folder the documents are moved out
					// of, and a new list wraps the cast documents.
					if (this.MainController.SelectedProject.DocumentLibrary.MoveDocumentsToDocumentFolder(new List<Document>(_Documents), this.CurrentDocumentFolder, _TargetDocumentFolder))
					{
						if (onDropped != null)
							onDropped(_TargetDocumentFolder, e);
					}
				}
				return;
            }
        }
        //
        // --
        //

        //
        // INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// All setters above use this; it does nothing when no handler is attached.
        /// </summary>
        protected void RaizePropertyChanged(String aPropertyName)
        {
            if (this.PropertyChanged == null)
                return;

            this.PropertyChanged(this, new PropertyChangedEventArgs(aPropertyName));
        }
        //
        // --
        //
    }
}
