/*
 * Shows a project's meta schema as a WPF tree and lets the user pick entries by clicking, checking
 * boxes or selecting in the tree, and move entries into groups by drag and drop. The control is
 * its own DataContext and raises PropertyChanged when it replaces a collection or the current
 * object, so bindings follow whole-collection swaps. Initialize needs MainController to be set,
 * because it reads SelectedProject without a null check. It rebuilds the displayed root from the
 * selected project, then expands and selects CurrentMetaObject in the tree, and OnSelected and
 * OnDropped report tree selections and completed drops to the owner.
 */
using pelviTec.main;
using pbl_bizLibEcm_blb.classes.schema;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
namespace pelviTec.controls.schema
{
    public partial class MetaSchemaViewer : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Handlers replace these collections instead of editing them in place, so the setter fires
        /// PropertyChanged and bound views refresh.
        /// </summary>
        private ObservableCollection<MetaObject> _SelectedMetaObjects = new ObservableCollection<MetaObject>();
        private ObservableCollection<MetaObject> _DisabledMetaObjects = new ObservableCollection<MetaObject>();
        private ObservableCollection<MetaObject> _CheckedMetaObjects = new ObservableCollection<MetaObject>();
        private ObservableCollection<MetaObject> _DisplayedMetaObjects = new ObservableCollection<MetaObject>();
        /// <summary>
        /// CurrentUICulture and ResourceFolderPath raise no change notification, so bindings to
        /// them do not refresh when they are set.
        /// </summary>
        private string _CurrentUICulture = "*";
        private MetaObject _CurrentMetaObject = null;
        private string _ResourceFolderPath = null;
        public MainController MainController { get; set; }
        public ObservableCollection<MetaObject> DisplayedMetaObjects
        {
            get { return _DisplayedMetaObjects; }
            set { if (_DisplayedMetaObjects != value) { _DisplayedMetaObjects = value; RaizePropertyChanged("DisplayedMetaObjects"); } }
        }
        public ObservableCollection<MetaObject> SelectedMetaObjects
        {
            get { return _SelectedMetaObjects; }
            set { if (_SelectedMetaObjects != value) { _SelectedMetaObjects = value; RaizePropertyChanged("SelectedMetaObjects"); } }
        }
        /// <summary>
        /// Returns null for an empty selection. No notification is raised for this property, so
        /// bindings to it do not update when SelectedMetaObjects is replaced.
        /// </summary>
        public MetaObject FirstSelectedMetaObject
        {
            get { if (_SelectedMetaObjects.Count > 0) { return _SelectedMetaObjects[0]; } return null; }
        }
        public ObservableCollection<MetaObject> DisabledMetaObjects
        {
            get { return _DisabledMetaObjects; }
            set { if (_DisabledMetaObjects != value) { _DisabledMetaObjects = value; RaizePropertyChanged("DisabledMetaObjects"); } }
        }
        public ObservableCollection<MetaObject> CheckedMetaObjects
        {
            get { return _CheckedMetaObjects; }
            // Setting the checked list also resets the selection to a copy of it. The two start
            // equal but are separate collections, so later edits to one do not reach the other.
            set { if (_CheckedMetaObjects != value) { _CheckedMetaObjects = value; RaizePropertyChanged("CheckedMetaObjects"); SelectedMetaObjects = new ObservableCollection<MetaObject>(_CheckedMetaObjects); } }
        }
        public string CurrentUICulture
        {
            get { return _CurrentUICulture; }
            set { _CurrentUICulture = value; }
        }
        public MetaObject CurrentMetaObject
        {
            get { return _CurrentMetaObject; }
            set { if (_CurrentMetaObject != value) { _CurrentMetaObject = value; RaizePropertyChanged("CurrentMetaObject"); } }
        }
        public string ResourceFolderPath
        {
            get { return _ResourceFolderPath; }
            set { _ResourceFolderPath = value; }
        }
        public event EventHandler OnSelected = null;
        public event EventHandler OnDropped = null;
        public MetaSchemaViewer()
        {
            InitializeComponent();
            // XAML bindings resolve against this control's own properties.
            this.DataContext = this;
        }
        public void Initialize()
        {
            if (MainController.SelectedProject == null)
            {
                DisplayedMetaObjects = new ObservableCollection<MetaObject>();
                CurrentMetaObject = null;
                SelectedMetaObjects = new ObservableCollection<MetaObject>();
            }
            else
            {
                // This local shadows the field of the same name, and the DisplayedMetaObjects
                // property setter is what stores the new collection.
                List<MetaObject> _DisplayedMetaObjects = new List<MetaObject>();
                _DisplayedMetaObjects.Add(MainController.SelectedProject.MetaSchema);
                DisplayedMetaObjects = new ObservableCollection<MetaObject>(_DisplayedMetaObjects);
                ObservableCollection<MetaObject> _CheckedMetaObjects = new ObservableCollection<MetaObject>();
                // The selection becomes a one-item list holding CurrentMetaObject. If that is
                // null, the list holds a single null entry and FirstSelectedMetaObject returns
                // null.
                _CheckedMetaObjects.Add(CurrentMetaObject);
                SelectedMetaObjects = _CheckedMetaObjects;
            }
            // Forces the tree to generate item containers for the new roots so FindItem can locate
            // them. Without this, ContainerFromItem can still return null right after
            // DisplayedMetaObjects changes.
            Treeview_MetaObjects.UpdateLayout();
            Expand(CurrentMetaObject);
            Select(CurrentMetaObject);
        }
        public void Select(MetaObject aMetaObject)
        {
            if (aMetaObject != null)
            {
                TreeViewItem myTreeViewItem = null;
                myTreeViewItem = FindItem(Treeview_MetaObjects, aMetaObject);
                if (myTreeViewItem != null) { myTreeViewItem.IsSelected = true; }
            }
        }
        public void Expand(MetaObject aMetaObject)
        {
            if (aMetaObject != null)
            {
                TreeViewItem myTreeViewItem = null;
                myTreeViewItem = FindItem(Treeview_MetaObjects, aMetaObject);
                if (myTreeViewItem != null) { myTreeViewItem.IsExpanded = true; }
            }
        }
        /// <summary>
        /// Searches depth-first. It first asks this level's generator for the value, then recurses
        /// into each child that already has a container. Items in collapsed branches have no
        /// containers, so they cannot be found. For example, a grandchild under a collapsed group
        /// returns null, and Select and Expand then do nothing.
        /// </summary>
        private TreeViewItem FindItem(ItemsControl parent, object value)
        {
            TreeViewItem result = parent.ItemContainerGenerator.ContainerFromItem(value) as TreeViewItem;
            if (result != null) return result;
            foreach (object item in parent.Items)
            {
                TreeViewItem childContainer = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (childContainer != null) result = FindItem(childContainer, value);
                if (result != null) break;
            }
            return result;
        }
        /// <summary>
        /// These two hover handlers underline the hyperlink on enter and remove the underline on
        /// leave.
        /// </summary>
        private void hyperlink_MouseEnter(object sender, EventArgs e)
        {
            Hyperlink myHyperlink = (Hyperlink)sender;
            myHyperlink.TextDecorations = TextDecorations.Underline;
        }
        private void hyperlink_MouseLeave(object sender, EventArgs e)
        {
            Hyperlink myHyperlink = (Hyperlink)sender;
            myHyperlink.TextDecorations = null;
        }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Each checkbox's Tag carries the MetaObject it stands for.
            MetaObject myMetaObject = (MetaObject)(sender as CheckBox).Tag;
            if (CheckedMetaObjects == null) { CheckedMetaObjects = new ObservableCollection<MetaObject>(); }
            // Checking an object that is already listed adds no duplicate.
            if (!CheckedMetaObjects.Contains(myMetaObject))
            {
                CheckedMetaObjects.Add(myMetaObject);
            }
            // A fresh copy raises SelectedMetaObjects change notification, which editing the
            // checked list alone would not.
            SelectedMetaObjects = new ObservableCollection<MetaObject>(CheckedMetaObjects);
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            MetaObject myMetaObject = (MetaObject)(sender as CheckBox).Tag;
            if (CheckedMetaObjects != null && CheckedMetaObjects.Contains(myMetaObject))
            {
                CheckedMetaObjects.Remove(myMetaObject);
            }
            SelectedMetaObjects = new ObservableCollection<MetaObject>(CheckedMetaObjects);
        }
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBlock)
            {
                // A press replaces the selection with only the clicked object, then starts a move
                // drag whose payload is that object. DoDragDrop blocks until the drag ends.
                ObservableCollection<MetaObject> _SelectedMetaObjects = new ObservableCollection<MetaObject>();
                _SelectedMetaObjects.Add((MetaObject)((TextBlock)sender).Tag);
                SelectedMetaObjects = _SelectedMetaObjects;
                DragDrop.DoDragDrop((TextBlock)sender, (MetaObject)((TextBlock)sender).Tag, DragDropEffects.Move);
            }
        }
        private void Treeview_MetaObjects_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // SelectedItem is null when nothing is selected, and CurrentMetaObject is then
            // cleared. OnSelected receives the tree's own event args.
            MetaObject myMetaObject = (MetaObject)Treeview_MetaObjects.SelectedItem;
            CurrentMetaObject = myMetaObject;
            if (OnSelected != null) { OnSelected(this, e); }
        }
        private void TextBlock_Drop(object sender, DragEventArgs e)
        {
            // A drop is acted on only when a project is loaded and the target TextBlock is tagged
            // with a MetaObjectGroup.
            if (sender == null) { return; }
            if (((TextBlock)sender).Tag == null) { return; }
            if (MainController == null) { return; }
            if (MainController.SelectedProject == null) { return; }
            DataObject myDataObject = e.Data as DataObject;
            if ((myDataObject == null) || !(((TextBlock)sender).Tag is MetaObjectGroup)) { return; }
            MetaObjectGroup myMetaObjectGroup = (MetaObjectGroup)((TextBlock)sender).Tag;
            if (myMetaObjectGroup != null)
            {
                MetaObject myMetaObject = null;
                // A dragged group is stored in the data object under its own type's name, so it is
                // not found by the MetaObject check. For that reason the group format is tried
                // first, then plain MetaObject.
                if (myDataObject.GetDataPresent(typeof(MetaObjectGroup))) myMetaObject = (MetaObjectGroup)myDataObject.GetData(typeof(MetaObjectGroup));
                else if (myDataObject.GetDataPresent(typeof(MetaObject))) myMetaObject = (MetaObject)myDataObject.GetData(typeof(MetaObject));
                // Dropping a group onto itself is ignored.
                if (myMetaObject != null && myMetaObject != myMetaObjectGroup)
                {
                    MainController.SelectedProject.MetaSchema.MoveMetaObject(myMetaObject, myMetaObjectGroup);
                    CurrentMetaObject = myMetaObject;
                    // OnDropped reports the moved object as its sender, not this control.
                    if (OnDropped != null) { OnDropped(myMetaObject, e); }
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The PropertyChanged event is raised only when a handler is attached.
        /// </summary>
        protected void RaizePropertyChanged(string aPropertyName)
        {
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(aPropertyName));
        }
    }
}
