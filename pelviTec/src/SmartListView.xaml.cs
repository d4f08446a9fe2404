/*
 * Shows a host-supplied list of objects in a WPF DataGrid and puts add, edit, view, duplicate,
 * delete, refresh and move actions on a side or top toolbar and on the grid's context menu.
 * Setting DataColumns runs Initialize, which builds the columns and layout from properties that
 * must already be set. Setting CurrentObjectList runs Refresh, which shows a copy of the list and
 * then runs RefreshVisibilityEnablement to enable or hide each action for the current selection.
 * Most action handlers raise an "-ing" event with a TaskLog and stop if it records errors.
 * Otherwise they change the shared list in place, raise UpdateObjectList and the "-ed" events, and
 * in some cases call Refresh again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using raldelio.data;
using raldelio.system.tracking;
using pelviTec.converters;
using pbl_bizLibFormsGrids_blb.classes.grids;
using raldelio.data.objects;

namespace pelviTec.controls
{
    /// <summary>
    /// Interaction logic for SmartListView.xaml
    /// </summary>
    public partial class SmartListView : UserControl
    {
        /// <summary>
        /// Used both for UpdateObjectList, which passes the whole live currentObjectList, and for
        /// the "Completed" events, which pass a fresh copy of the selection.
        /// </summary>
        public delegate void MultipleObjectEventHandler(List<object> someObjects);
        public delegate void ObjectEventHandler(object aObject);
        /// <summary>
        /// Inside this class, the name EventHandler refers to this delegate rather than
        /// System.EventHandler. The TaskLog lets a subscriber to an "-ing" event record errors,
        /// which the click handlers check before going on.
        /// </summary>
        public delegate void EventHandler(object aObject, TaskLog aTaskLog);

        /// <summary>
        /// RefreshVisibilityEnablement picks the plain or the Disabled image of each pair depending
        /// on whether that action is enabled. In a default instance every field is null, so the
        /// toolbar images stay blank until the host supplies a set.
        /// </summary>
        public struct SmartListView_ImageSourceSet
        {
            public BitmapImage Source_Add;
            public BitmapImage Source_AddDisabled;
            public BitmapImage Source_View;
            public BitmapImage Source_ViewDisabled;
            public BitmapImage Source_Edit;
            public BitmapImage Source_EditDisabled;
            public BitmapImage Source_Duplicate;
            public BitmapImage Source_DuplicateDisabled;
            public BitmapImage Source_Delete;
            public BitmapImage Source_DeleteDisabled;
            public BitmapImage Source_Refresh;
            public BitmapImage Source_RefreshDisabled;
            public BitmapImage Source_MoveUp;
            public BitmapImage Source_MoveUpDisabled;
            public BitmapImage Source_MoveDown;
            public BitmapImage Source_MoveDownDisabled;
        }

        /// <summary>
        /// Registered as a dependency property with a null default so it can be set or bound from
        /// XAML.
        /// </summary>
        public static readonly DependencyProperty CustomToolBarHolderProperty = DependencyProperty.Register("CustomToolBarHolder", typeof(object), typeof(SmartListView), new PropertyMetadata(null));

        public object CustomToolBarHolder
        {
            get
            {
                return GetValue(CustomToolBarHolderProperty);
            }
            set
            {
                SetValue(CustomToolBarHolderProperty, value);
            }
        }

        /// <summary>
        /// Compared with HasFlag against the Visibility of the selected BaseObject. When that value
        /// has any bit that is not set here, every action except Add is disabled, on the toolbar,
        /// in the context menu and for the Delete key.
        /// </summary>
        private ObjectVisibility allowedVisibility = ObjectVisibility.Public;
        public ObjectVisibility AllowedVisibility
        {
            get
            {
                return allowedVisibility;
            }
            set
            {
                allowedVisibility = value;
            }
        }

        /// <summary>
        /// The host's list, which the duplicate, delete and move handlers change in place. The grid
        /// only ever shows an ObservableCollection copy of it, made by Refresh, so changes appear
        /// only after the next Refresh.
        /// </summary>
        private List<object> currentObjectList = null;
        public List<object> CurrentObjectList
        {
            get
            {
                return currentObjectList;
            }
            set
            {
                // Assigning a new list shows it at once, because Refresh rebuilds the grid's items
                // from it.
                currentObjectList = value;
                Refresh();
            }
        }

        /// <summary>
        /// Refresh shows the toolbar only for ToolbarEdition and Edition.
        /// RefreshVisibilityEnablement shows the context menu only for ContextMenuEdition and
        /// Edition. ViewOnly also turns off the double-click actions and the Delete key.
        /// </summary>
        public enum SmartListViewMode
        {
            ToolbarEdition,
            ContextMenuEdition,
            Edition,
            ViewOnly
        }
        private SmartListViewMode currentSmartListViewMode = SmartListViewMode.ContextMenuEdition;
        public SmartListViewMode CurrentMode
        {
            get
            {
                return currentSmartListViewMode;
            }
            set
            {
                currentSmartListViewMode = value;
            }
        }

        /// <summary>
        /// The setter runs Initialize, so SelectionMode, IsDragAllowed, TaskBarOrientation and
        /// AllowDrop must be set before DataColumns is assigned, or their new values are not
        /// applied.
        /// </summary>
        private List<CustomDataColumn> dataColumns = new List<CustomDataColumn>();
        public List<CustomDataColumn> DataColumns
        {
            get
            {
                return dataColumns;
            }
            set
            {
                dataColumns = value;
                Initialize();
            }
        }
        /// <summary>
        /// Indexes into the grid's own item copy, which after sorting or before a Refresh may not
        /// line up with CurrentObjectList.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return dataGrid_element.SelectedIndex;
            }
            set
            {
                dataGrid_element.SelectedIndex = value;
            }
        }
        /// <summary>
        /// Counts the items the grid holds since the last Refresh, not the entries now in
        /// CurrentObjectList.
        /// </summary>
        public int ItemCount
        {
            get
            {
                return dataGrid_element.Items.Count;
            }
        }
        public ItemCollection Items
        {
            get
            {
                return dataGrid_element.Items;
            }
        }

        /// <summary>
        /// Read only by Initialize, where it decides whether the drag-start handler is attached to
        /// the grid.
        /// </summary>
        private bool isDragAllowed = false;
        public bool IsDragAllowed
        {
            get
            {
                return isDragAllowed;
            }
            set
            {
                isDragAllowed = value;
            }
        }
        public enum SmartListViewSelectionMode
        {
            Single,
            Multiple
        }
        /// <summary>
        /// Backing field for TaskBarOrientation. Initialize reads it to place the menu above the
        /// grid (Horizontal) or to its right (Vertical).
        /// </summary>
        private Orientation LocationMenu = Orientation.Vertical;
        public Orientation TaskBarOrientation
        {
            get
            {
                return LocationMenu;
            }
            set
            {
                LocationMenu = value;
            }
        }
        /// <summary>
        /// The object that survives each rebuild of ItemsSource: Refresh reselects it if it is
        /// still in the new copy. The selection, move and double-click handlers update it.
        /// </summary>
        object CurrentlySelectedObject = null;

        public object SelectedObject
        {
            get
            {
                return dataGrid_element.SelectedItem;
            }
            set
            {
                dataGrid_element.SelectedItem = value;
            }
        }
        /// <summary>
        /// Builds a new list on every get, in the grid's SelectedItems order. Callers can therefore
        /// change CurrentObjectList while looping over it.
        /// </summary>
        public List<object> SelectedObjects
        {
            get
            {
                List<object> selectedObjects = new List<object>();
                foreach (object lObject in dataGrid_element.SelectedItems)
                    selectedObjects.Add(lObject);
                return selectedObjects;
            }
        }

        public enum SmartListViewOption
        {
            AllowAll,
            AllowAdd,
            AllowEdit,
            AllowView,
            AllowDuplicate,
            AllowDelete,
            AllowMove,
            HideLabels
        }
        /// <summary>
        /// AllowAll grants every action but does not turn on HideLabels, which is only active when
        /// listed explicitly. An empty list makes every action unavailable and collapses the
        /// context menu. The setter redraws nothing; RefreshVisibilityEnablement or Refresh must
        /// run afterwards.
        /// </summary>
        private List<SmartListViewOption> availableActions = new List<SmartListViewOption>() { SmartListViewOption.AllowAll };
        public List<SmartListViewOption> AvailableActions
        {
            get
            {
                return availableActions;
            }
            set
            {
                availableActions = value;
            }
        }

        /// <summary>
        /// Initialize maps Single to DataGridSelectionMode.Single and Multiple to Extended. A
        /// change takes effect only on the next Initialize.
        /// </summary>
        private SmartListViewSelectionMode currentSelectionMode = SmartListViewSelectionMode.Single;
        public SmartListViewSelectionMode SelectionMode
        {
            get
            {
                return currentSelectionMode;
            }
            set
            {
                currentSelectionMode = value;
            }
        }

        /// <summary>
        /// Raised by the add, edit, view, duplicate, delete and move handlers with the live
        /// CurrentObjectList, after a change or confirmation and before any Refresh.
        /// </summary>
        public event MultipleObjectEventHandler UpdateObjectList;
        public event ObjectEventHandler OnDoubleClicked;
        public event ObjectEventHandler OnSelected;
        public event EventHandler OnAdded;
        /// <summary>
        /// Raised with a null object before anything else happens in an add. A subscriber that
        /// records errors in the TaskLog stops the add.
        /// </summary>
        public event EventHandler OnAdding;
        public event MultipleObjectEventHandler OnEditionCompleted;
        public event EventHandler OnEditing;
        public event EventHandler OnEdited;
        public event MultipleObjectEventHandler OnViewCompleted;
        public event EventHandler OnViewing;
        public event EventHandler OnViewed;
        public event MultipleObjectEventHandler OnDuplicationCompleted;
        public event EventHandler OnDuplicating;
        public event EventHandler OnDuplicated;
        public event MultipleObjectEventHandler OnDeletionCompleted;
        public event EventHandler OnDeleting;
        public event EventHandler OnDeleted;
        public event EventHandler OnRefreshing;
        public event ObjectEventHandler OnMovedUp;
        public event ObjectEventHandler OnMovedDown;
        public event EventHandler OnDropped;

        public SmartListView()
        {
            // Only loads the XAML. The grid has no columns and no items until DataColumns and
            // CurrentObjectList are assigned.
            InitializeComponent();
        }
        /// <summary>
        /// Clears the grid's items and columns and rebuilds them from the visible
        /// CustomDataColumns. It then places the menu according to TaskBarOrientation and updates
        /// which actions are shown. The grid stays empty until Refresh gives it a new ItemsSource.
        /// </summary>
        public void Initialize()
        {
            dataGrid_element.ItemsSource = null;
            dataGrid_element.Columns.Clear();
            dataGrid_element.CanUserResizeColumns = false;
            dataGrid_element.CanUserReorderColumns = false;
            dataGrid_element.CanUserAddRows = false;
            dataGrid_element.CanUserResizeRows = false;

            dataGrid_element.SelectionUnit = DataGridSelectionUnit.FullRow;
            dataGrid_element.SelectionMode = (currentSelectionMode == SmartListViewSelectionMode.Single) ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
            // Copied once, so the control's AllowDrop must be set before Initialize runs.
            // dataGrid_element_Drop also checks the control's own AllowDrop again on each drop.
            dataGrid_element.AllowDrop = this.AllowDrop;

            // DETACH EVENTS SO THAT IT SOEST BE ATTACHED MORE THAN ONCE
            dataGrid_element.MouseDown -= dataGrid_element_PreviewMouseDown;
            // Because the attachment happens only here, turning IsDragAllowed on later has no
            // effect until the next Initialize.
            if (IsDragAllowed == true)
                dataGrid_element.MouseDown += dataGrid_element_PreviewMouseDown;
            dataGrid_element.Drop -= dataGrid_element_Drop;
            dataGrid_element.Drop += dataGrid_element_Drop;
            // Clearing SortDescriptions while setting each column's SortDirection below only draws
            // the header arrow; it does not reorder the items.
            dataGrid_element.Items.SortDescriptions.Clear();

            foreach (CustomDataColumn lDataColumn in dataColumns.Where(x => x.IsVisible))
            {
                DataGridTextColumn lDataColumnDefintion = new DataGridTextColumn();
                lDataColumnDefintion.Header = lDataColumn.Text;

                // Columns without a BoundDataField get no binding and show empty cells.
                if (string.IsNullOrEmpty(lDataColumn.BoundDataField) == false)
                    lDataColumnDefintion.Binding = ICustomConverterHandler.BuildBindingFromString(lDataColumn.BoundDataField);

                if (string.IsNullOrEmpty(lDataColumn.Width) == false)
                {
                    double widthValue = 0;
                    // Only plain numbers become a fixed pixel width, in the current culture's
                    // number format: "120" gives 120, while "Auto" or "*" fail to parse and leave
                    // the default column width.
                    if (double.TryParse(lDataColumn.Width, out widthValue) == true)
                        lDataColumnDefintion.Width = new DataGridLength(widthValue);
                }

                // Any other SortingOrder clears the header arrow.
                if (lDataColumn.SortingOrder == DataSortingOrder.Ascending)
                {
                    lDataColumnDefintion.SortDirection = ListSortDirection.Ascending;
                }
                else if (lDataColumn.SortingOrder == DataSortingOrder.Descending)
                {
                    lDataColumnDefintion.SortDirection = ListSortDirection.Descending;
                }
                else
                    lDataColumnDefintion.SortDirection = null;

                dataGrid_element.Columns.Add(lDataColumnDefintion);
            }

            // Both definition lists are cleared first so that repeated calls do not pile up rows
            // or columns.
            Section_Grid.ColumnDefinitions.Clear();
            Section_Grid.RowDefinitions.Clear();

            // Horizontal gives an auto-height row for the menu above a star row for the grid, with
            // the buttons in a line and right-hand gaps between them.
            if (LocationMenu == Orientation.Horizontal)
            {
                Section_Grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                Section_Grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                Grid.SetRow(StackPanel_Menu, 0);
                Grid.SetRow(dataGrid_element, 1);
                Grid.SetColumn(dataGrid_element, 0);
                Grid.SetColumn(StackPanel_Menu, 0);

                StackPanel_Menu.Orientation = Orientation.Horizontal;
                StackPanel_Menu.HorizontalAlignment = HorizontalAlignment.Left;
                StackPanel_Menu.Margin = new Thickness(20, 0, 0, 10);

                StackPanel_Add.Margin = new Thickness(0, 0, 20, 0);
                StackPanel_Edit.Margin = new Thickness(0, 0, 10, 0);
                StackPanel_View.Margin = new Thickness(0, 0, 10, 0);
                StackPanel_Delete.Margin = new Thickness(0, 0, 10, 0);
                StackPanel_Duplicate.Margin = new Thickness(0, 0, 10, 0);
                StackPanel_Refresh.Margin = new Thickness(15, 0, 10, 0);
                textBlock_MoveUpImage.Margin = new Thickness(15, 0, 10, 0);
                textBlock_MoveDownImage.Margin = new Thickness(0, 0, 0, 0);
            }
            else if (LocationMenu == Orientation.Vertical)
            {
                // Vertical gives a star column for the grid and an auto-width column on its right
                // for the menu, with the buttons stacked and bottom gaps between them.
                Section_Grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                Section_Grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

                Grid.SetRow(StackPanel_Menu, 0);
                Grid.SetRow(dataGrid_element, 0);
                Grid.SetColumn(dataGrid_element, 0);
                Grid.SetColumn(StackPanel_Menu, 1);

                StackPanel_Menu.Orientation = Orientation.Vertical;
                StackPanel_Menu.HorizontalAlignment = HorizontalAlignment.Left;
                StackPanel_Menu.Margin = new Thickness(20, 10, 0, 0);

                StackPanel_Add.Margin = new Thickness(0, 0, 0, 20);
                StackPanel_Edit.Margin = new Thickness(0, 0, 0, 15);
                StackPanel_View.Margin = new Thickness(0, 0, 0, 15);
                StackPanel_Delete.Margin = new Thickness(0, 0, 0, 15);
                StackPanel_Duplicate.Margin = new Thickness(0, 0, 0, 15);
                StackPanel_Refresh.Margin = new Thickness(0, 15, 0, 10);
                textBlock_MoveUpImage.Margin = new Thickness(0, 15, 0, 10);
                textBlock_MoveDownImage.Margin = new Thickness(0, 0, 0, 0);
            }

            // Without this call, the buttons would keep the states computed for the previous
            // column set and selection.
            RefreshVisibilityEnablement();
        }
        /// <summary>
        /// With aIsGridRefreshed false it leaves the items alone and only updates the menu, the
        /// default selection and the actions, which is how the selection handler uses it.
        /// aIsFirstRowSelectedByDefault decides whether the first or the last row is selected when
        /// nothing is.
        /// </summary>
        public void Refresh(bool aIsGridRefreshed = true, bool aIsFirstRowSelectedByDefault = true)
        {
            // A context menu set on the control itself is moved onto the grid.
            // RefreshVisibilityEnablement then sees the two as equal and leaves that menu's
            // entries alone.
            if (this.ContextMenu != null)
                dataGrid_element.ContextMenu = this.ContextMenu;

            StackPanel_Menu.Visibility = (currentSmartListViewMode == SmartListViewMode.ToolbarEdition || currentSmartListViewMode == SmartListViewMode.Edition) ? Visibility.Visible : Visibility.Collapsed;
            dataGrid_element.BorderThickness = new Thickness(0.5);

            if (aIsGridRefreshed == true)
            {
                if (currentObjectList != null)
                {
                    // A copy, so the grid never edits the host's list directly and later in-place
                    // changes show only after the next Refresh.
                    ObservableCollection<object> currentObjects = new ObservableCollection<object>(currentObjectList);
                    // Taken before ItemsSource is replaced, because the swap can clear the
                    // selection. If dataGrid_element_SelectionChanged then runs, it overwrites the
                    // field, and the earlier value would be lost.
                    object currentlySelectedObject = CurrentlySelectedObject;

                    dataGrid_element.ItemsSource = currentObjects;

                    if (currentObjects.Contains(currentlySelectedObject) == true)
                        dataGrid_element.SelectedItem = currentlySelectedObject;
                }
            }

            // Applies when the saved object is no longer in the list, or when nothing was
            // selected.
            if (dataGrid_element.SelectedItem == null && dataGrid_element.Items.Count > 0)
            {
                if (aIsFirstRowSelectedByDefault == true)
                {
                    dataGrid_element.SelectedItem = dataGrid_element.Items[0];
                    CurrentlySelectedObject = dataGrid_element.Items[0];
                }
                else
                {
                    // For example, with three items and aIsFirstRowSelectedByDefault false,
                    // Items[2] is selected, stored and scrolled into view.
                    dataGrid_element.SelectedItem = dataGrid_element.Items[dataGrid_element.Items.Count - 1];
                    CurrentlySelectedObject = dataGrid_element.Items[dataGrid_element.Items.Count - 1];
                    dataGrid_element.ScrollIntoView(dataGrid_element.Items[dataGrid_element.Items.Count - 1]);
                }
            }

            RefreshVisibilityEnablement();
        }
        /// <summary>
        /// Combines two tests for each action: whether AvailableActions allows it and whether the
        /// current selection permits it. It sets the toolbar's visibility, enabled state and images
        /// from these, then applies the same flags to the grid's own context menu.
        /// </summary>
        public void RefreshVisibilityEnablement()
        {
            // AllowAll or the specific option makes an action available. HideLabels plays no part
            // here.
            bool isAddAvailable = availableActions.Contains(SmartListViewOption.AllowAll) | availableActions.Contains(SmartListViewOption.AllowAdd);
            bool isEditAvailable = availableActions.Contains(SmartListViewOption.AllowAll) | availableActions.Contains(SmartListViewOption.AllowEdit);
            bool isViewAvailable = availableActions.Contains(SmartListViewOption.AllowAll) | availableActions.Contains(SmartListViewOption.AllowView);
            bool isDeleteAvailable = availableActions.Contains(SmartListViewOption.AllowAll) | availableActions.Contains(SmartListViewOption.AllowDelete);
            bool isDuplicateAvailable = availableActions.Contains(SmartListViewOption.AllowAll) | availableActions.Contains(SmartListViewOption.AllowDuplicate);
            bool isMoveAvailable = availableActions.Contains(SmartListViewOption.AllowAll) | availableActions.Contains(SmartListViewOption.AllowMove);

            bool isAddEnabled = true;
            // Edit and View need exactly one selected row. Delete and Duplicate need at least one.
            // For example, with two rows selected, Edit and View are disabled while Delete and
            // Duplicate stay enabled.
            bool isEditEnabled = dataGrid_element.SelectedItem != null & dataGrid_element.SelectedItems.Count == 1;
            bool isViewEnabled = dataGrid_element.SelectedItem != null & dataGrid_element.SelectedItems.Count == 1;
            bool isDeleteEnabled = dataGrid_element.SelectedItem != null;
            bool isDuplicateEnabled = dataGrid_element.SelectedItem != null;
            // Moving also needs a single row that is not already at the edge. With 3 items and
            // SelectedIndex 2, Move up is enabled and Move down is not.
            bool isMoveUpEnabled = dataGrid_element.SelectedItem != null & dataGrid_element.SelectedItems.Count == 1 & dataGrid_element.SelectedItem != null & dataGrid_element.SelectedIndex > 0;
            bool isMoveDownEnabled = dataGrid_element.SelectedItem != null & dataGrid_element.SelectedItems.Count == 1 & dataGrid_element.SelectedItem != null & dataGrid_element.SelectedIndex < dataGrid_element.Items.Count - 1;

            // Uses the stored CurrentlySelectedObject rather than the grid's SelectedItem. It
            // overrides the selection-based flags so that an object outside AllowedVisibility can
            // only be seen in the list.
            if (CurrentlySelectedObject != null && CurrentlySelectedObject is BaseObject && !allowedVisibility.HasFlag(((BaseObject)CurrentlySelectedObject).Visibility))
            {
                isEditEnabled = false;
                isViewEnabled = false;
                isDeleteEnabled = false;
                isDuplicateEnabled = false;
                isMoveUpEnabled = false;
                isMoveDownEnabled = false;
            }

            bool isHideLabelsActivated = availableActions.Contains(SmartListViewOption.HideLabels);
            // With HideLabels the menu shrinks to the width of an icon and only the text labels
            // are collapsed, so the icons and their hyperlinks stay usable.
            this.StackPanel_Menu.Width = isHideLabelsActivated ? 20 : 150;
            this.textBlock_Add.Visibility = this.textBlock_Delete.Visibility = this.textBlock_Duplicate.Visibility
                = this.textBlock_Edit.Visibility = this.textBlock_View.Visibility = this.textBlock_Refresh.Visibility = isHideLabelsActivated ? Visibility.Collapsed : Visibility.Visible;

            // These five buttons are collapsed whenever they are unavailable or disabled, not just
            // greyed out.
            StackPanel_Add.Visibility = (isAddAvailable & isAddEnabled) ? Visibility.Visible : Visibility.Collapsed;
            StackPanel_Delete.Visibility = (isDeleteAvailable & isDeleteEnabled) ? Visibility.Visible : Visibility.Collapsed;
            StackPanel_Duplicate.Visibility = (isDuplicateAvailable & isDuplicateEnabled) ? Visibility.Visible : Visibility.Collapsed;
            StackPanel_Edit.Visibility = (isEditAvailable & isEditEnabled) ? Visibility.Visible : Visibility.Collapsed;
            StackPanel_View.Visibility = (isViewAvailable & isViewEnabled) ? Visibility.Visible : Visibility.Collapsed;
            // The move icons depend only on availability. When the row is at an edge they stay
            // visible and show their Disabled images.
            textBlock_MoveUpImage.Visibility = (isMoveAvailable) ? Visibility.Visible : Visibility.Collapsed;
            textBlock_MoveDownImage.Visibility = (isMoveAvailable) ? Visibility.Visible : Visibility.Collapsed;

            // Refresh is always enabled, so only its normal image is used.
            image_Refresh.Source = ImageSourceSet.Source_Refresh;

            hyperlink_Add.IsEnabled = image_Add.IsEnabled = isAddEnabled;
            image_Add.Source = isAddEnabled ? ImageSourceSet.Source_Add : ImageSourceSet.Source_AddDisabled;

            hyperlink_Edit.IsEnabled = image_Edit.IsEnabled = isEditEnabled;
            image_Edit.Source = isEditEnabled ? ImageSourceSet.Source_Edit : ImageSourceSet.Source_EditDisabled;

            hyperlink_View.IsEnabled = image_View.IsEnabled = isViewEnabled;
            image_View.Source = isViewEnabled ? ImageSourceSet.Source_View : ImageSourceSet.Source_ViewDisabled;

            hyperlink_Duplicate.IsEnabled = image_Duplicate.IsEnabled = isDuplicateEnabled;
            image_Duplicate.Source = isDuplicateEnabled ? ImageSourceSet.Source_Duplicate : ImageSourceSet.Source_DuplicateDisabled;

            hyperlink_Delete.IsEnabled = image_Delete.IsEnabled = isDeleteEnabled;
            image_Delete.Source = isDeleteEnabled ? ImageSourceSet.Source_Delete : ImageSourceSet.Source_DeleteDisabled;

            Hyperlink_Up.IsEnabled = image_MoveUp.IsEnabled = isMoveUpEnabled;
            image_MoveUp.Source = isMoveUpEnabled ? ImageSourceSet.Source_MoveUp : ImageSourceSet.Source_MoveUpDisabled;

            Hyperlink_Down.IsEnabled = image_MoveDown.IsEnabled = isMoveDownEnabled;
            image_MoveDown.Source = isMoveDownEnabled ? ImageSourceSet.Source_MoveDown : ImageSourceSet.Source_MoveDownDisabled;

            // The rest only applies to a menu the grid has of its own. A menu copied from the
            // control by Refresh is equal to this.ContextMenu and returns here, as does a grid
            // with no menu.
            if (dataGrid_element.ContextMenu == null || dataGrid_element.ContextMenu == this.ContextMenu)
                return;

            // The whole menu is collapsed when no action is listed or the mode is neither
            // ContextMenuEdition nor Edition.
            dataGrid_element.ContextMenu.Visibility = availableActions.Count == 0 || (!(currentSmartListViewMode == SmartListViewMode.ContextMenuEdition) && !(currentSmartListViewMode == SmartListViewMode.Edition)) ? Visibility.Collapsed : Visibility.Visible;

            // The context menu is read by fixed position, so this relies on the XAML order: 0
            // Edit, 1 View, 2 separator, 3 Duplicate, 4 Delete, 5 separator, 6 Add, 7 separator, 8
            // Refresh, 9 separator, 10 Move up, 11 Move down. Position 8 is never touched.
            // Inserting or reordering entries in the XAML changes which action each flag drives,
            // and a cast throws if a MenuItem and a Separator swap places.
            MenuItem miEdit = (MenuItem)dataGrid_element.ContextMenu.Items[0];
            MenuItem miView = (MenuItem)dataGrid_element.ContextMenu.Items[1];
            Separator seEdit = (Separator)dataGrid_element.ContextMenu.Items[2];
            MenuItem miDuplicate = (MenuItem)dataGrid_element.ContextMenu.Items[3];
            MenuItem miDelete = (MenuItem)dataGrid_element.ContextMenu.Items[4];
            Separator seDelete = (Separator)dataGrid_element.ContextMenu.Items[5];
            MenuItem miAdd = (MenuItem)dataGrid_element.ContextMenu.Items[6];
            Separator seAdd = (Separator)dataGrid_element.ContextMenu.Items[7];
            Separator seMove = (Separator)dataGrid_element.ContextMenu.Items[9];
            MenuItem miMoveUp = (MenuItem)dataGrid_element.ContextMenu.Items[10];
            MenuItem miMoveDown = (MenuItem)dataGrid_element.ContextMenu.Items[11];

            // Everything starts Hidden, not Collapsed, so in the visible menu, entries that are
            // not made visible below still take up their space.
            miEdit.Visibility = miView.Visibility = seEdit.Visibility = miDuplicate.Visibility = miDelete.Visibility = seDelete.Visibility = miAdd.Visibility = seAdd.Visibility
                    = seMove.Visibility = miMoveUp.Visibility = miMoveDown.Visibility = Visibility.Hidden;

            if (isEditAvailable)
            {
                ((MenuItem)dataGrid_element.ContextMenu.Items[0]).Visibility = Visibility.Visible;
                ((Separator)dataGrid_element.ContextMenu.Items[2]).Visibility = Visibility.Visible;
            }
            if (isViewAvailable)
            {
                ((MenuItem)dataGrid_element.ContextMenu.Items[1]).Visibility = Visibility.Visible;
                ((Separator)dataGrid_element.ContextMenu.Items[2]).Visibility = Visibility.Visible;
            }

            // Duplicate and Delete share the separator that follows them, which is shown if either
            // of the two is available.
            if (isDuplicateAvailable || isDeleteAvailable)
            {
                if (isDuplicateAvailable)
                    ((MenuItem)dataGrid_element.ContextMenu.Items[3]).Visibility = Visibility.Visible;
                if (isDeleteAvailable)
                    ((MenuItem)dataGrid_element.ContextMenu.Items[4]).Visibility = Visibility.Visible;

                ((Separator)dataGrid_element.ContextMenu.Items[5]).Visibility = Visibility.Visible;
            }
            if (isMoveAvailable)
            {
                ((Separator)dataGrid_element.ContextMenu.Items[9]).Visibility = Visibility.Visible;
                ((MenuItem)dataGrid_element.ContextMenu.Items[10]).Visibility = Visibility.Visible;
                ((MenuItem)dataGrid_element.ContextMenu.Items[11]).Visibility = Visibility.Visible;
            }
            // After the visibility pass, the following statements copy the enabled flags onto the
            // same positions. They show each entry's Image icon only when the action is available,
            // and cast Icon to Image, so each such entry needs an Image as its icon.
            if (isAddAvailable)
            {
                ((MenuItem)dataGrid_element.ContextMenu.Items[6]).Visibility = Visibility.Visible;
                ((Separator)dataGrid_element.ContextMenu.Items[7]).Visibility = Visibility.Visible;
            }

            ((MenuItem)dataGrid_element.ContextMenu.Items[0]).IsEnabled = isEditEnabled;
            ((Image)((MenuItem)dataGrid_element.ContextMenu.Items[0]).Icon).Visibility = isEditAvailable ? Visibility.Visible : Visibility.Collapsed;

            ((MenuItem)dataGrid_element.ContextMenu.Items[1]).IsEnabled = isViewEnabled;
            ((Image)((MenuItem)dataGrid_element.ContextMenu.Items[1]).Icon).Visibility = isViewAvailable ? Visibility.Visible : Visibility.Collapsed;

            ((MenuItem)dataGrid_element.ContextMenu.Items[3]).IsEnabled = isDuplicateEnabled;
            ((Image)((MenuItem)dataGrid_element.ContextMenu.Items[3]).Icon).Visibility = isDuplicateAvailable ? Visibility.Visible : Visibility.Collapsed;

            ((MenuItem)dataGrid_element.ContextMenu.Items[4]).IsEnabled = isDeleteEnabled;
            ((Image)((MenuItem)dataGrid_element.ContextMenu.Items[4]).Icon).Visibility = isDeleteAvailable ? Visibility.Visible : Visibility.Collapsed;

            ((MenuItem)dataGrid_element.ContextMenu.Items[6]).IsEnabled = isAddEnabled;
            ((Image)((MenuItem)dataGrid_element.ContextMenu.Items[6]).Icon).Visibility = isAddAvailable ? Visibility.Visible : Visibility.Collapsed;

            ((MenuItem)dataGrid_element.ContextMenu.Items[10]).IsEnabled = isMoveUpEnabled;
            ((Image)((MenuItem)dataGrid_element.ContextMenu.Items[10]).Icon).Visibility = isMoveAvailable ? Visibility.Visible : Visibility.Collapsed;

            ((MenuItem)dataGrid_element.ContextMenu.Items[11]).IsEnabled = isMoveDownEnabled;
            ((Image)((MenuItem)dataGrid_element.ContextMenu.Items[11]).Icon).Visibility = isMoveAvailable ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Read on every RefreshVisibilityEnablement. Because this is a struct, the getter returns
        /// a copy, and a new set only takes effect when the whole value is assigned.
        /// </summary>
        private SmartListView_ImageSourceSet imageSourceSet;
        public SmartListView_ImageSourceSet ImageSourceSet
        {
            get
            {
                return imageSourceSet;
            }
            set
            {
                imageSourceSet = value;
            }
        }

        #region EVENT HOOKS

        #region ALL
        /// <summary>
        /// Leaves the actual adding to subscribers: the object passed to both events stays null. No
        /// Refresh runs here, so a new item appears only when the host calls Refresh or assigns
        /// CurrentObjectList.
        /// </summary>
        void bAdd_Click(object e, RoutedEventArgs args)
        {
            object addedObject = null;
            TaskLog taskLog = new TaskLog();

            if (OnAdding != null)
                OnAdding.Invoke(addedObject, taskLog);

            // An error recorded by an OnAdding subscriber cancels the add before UpdateObjectList
            // and OnAdded are raised.
            if (taskLog.HasTaskErrorsOrExceptions() == true) return;

            if (UpdateObjectList != null)
                UpdateObjectList.Invoke(currentObjectList);

            if (OnAdded != null)
                OnAdded.Invoke(addedObject, taskLog);
        }
        /// <summary>
        /// Also run by a double-click on a row. It passes the grid's SelectedItem and relies on
        /// subscribers to do the editing. A TaskLog error from OnEditing stops it before
        /// UpdateObjectList, OnEdited and OnEditionCompleted.
        /// </summary>
        void bEdit_Click(object e, RoutedEventArgs args)
        {
            TaskLog taskLog = new TaskLog();

            if (OnEditing != null)
                OnEditing.Invoke(dataGrid_element.SelectedItem, taskLog);

            if (taskLog.HasTaskErrorsOrExceptions() == true) return;

            if (UpdateObjectList != null)
                UpdateObjectList.Invoke(currentObjectList);

            if (OnEdited != null)
                OnEdited.Invoke(dataGrid_element.SelectedItem, taskLog);

            // Receives a fresh copy of the selection. The grid's items are not rebuilt here.
            if (OnEditionCompleted != null)
                OnEditionCompleted.Invoke(SelectedObjects);
        }
        /// <summary>
        /// Follows the same order as the edit handler, using the view events instead, and also does
        /// not refresh the grid.
        /// </summary>
        void bView_Click(object e, RoutedEventArgs args)
        {
            TaskLog taskLog = new TaskLog();

            if (OnViewing != null)
                OnViewing.Invoke(dataGrid_element.SelectedItem, taskLog);

            if (taskLog.HasTaskErrorsOrExceptions() == true) return;

            if (UpdateObjectList != null)
                UpdateObjectList.Invoke(currentObjectList);

            if (OnViewed != null)
                OnViewed.Invoke(dataGrid_element.SelectedItem, taskLog);

            if (OnViewCompleted != null)
                OnViewCompleted.Invoke(SelectedObjects);
        }
        /// <summary>
        /// Copies the selected objects and appends the copies to the end of CurrentObjectList.
        /// Nothing happens when no row is selected.
        /// </summary>
        void bDuplicate_Click(object e, RoutedEventArgs args)
        {
            TaskLog taskLog = new TaskLog();

            if (SelectedObjects.Count > 0)
            {
                // Only the single stored CurrentlySelectedObject is passed, even when several rows
                // are selected.
                if (OnDuplicating != null)
                    OnDuplicating.Invoke(CurrentlySelectedObject, taskLog);

                if (taskLog.HasTaskErrorsOrExceptions() == false)
                {
                    object lDuplicate = null;

                    foreach (object lObjectToDuplicate in SelectedObjects)
                    {
                        // Looks for a public method named Clone that takes no parameters. Objects
                        // without one, or whose Clone returns null, are skipped without notice,
                        // and no OnDuplicated is raised for them.
                        System.Reflection.MethodInfo lCloneMethod = lObjectToDuplicate.GetType().GetMethod("Clone", new Type[0]);

                        if (lCloneMethod != null)
                        {
                            lDuplicate = lCloneMethod.Invoke(lObjectToDuplicate, null);

                            if (lDuplicate != null)
                            {
                                // Appended at the end of the host's list, not next to the
                                // original. For example, duplicating B in [A, B, C] gives [A, B,
                                // C, B'].
                                currentObjectList.Add(lDuplicate);

                                if (OnDuplicated != null)
                                    OnDuplicated.Invoke(lDuplicate, taskLog);
                            }
                        }
                    }

                    if (UpdateObjectList != null)
                        UpdateObjectList.Invoke(currentObjectList);

                    // Rebuilds the grid so the copies appear. The stored selection is reselected
                    // if it is still in the list.
                    Refresh();

                    // Reads the selection as it stands after Refresh, which is not necessarily the
                    // set of objects that were cloned.
                    if (OnDuplicationCompleted != null)
                        OnDuplicationCompleted.Invoke(SelectedObjects);
                }
            }
        }
        /// <summary>
        /// Removes every selected object from CurrentObjectList, then picks the row to select next.
        /// Nothing happens when no row is selected, or when an OnDeleting subscriber records an
        /// error.
        /// </summary>
        void bDelete_Click(object e, RoutedEventArgs args)
        {
            TaskLog taskLog = new TaskLog();

            if (SelectedObjects.Count > 0)
            {
                if (OnDeleting != null)
                    OnDeleting.Invoke(CurrentlySelectedObject, taskLog);

                if (taskLog.HasTaskErrorsOrExceptions() == false)
                {
                    // The list position of the first object in selection order. It is taken before
                    // any removal so a neighbouring row can be selected afterwards.
                    int selectedItemIndex = currentObjectList.IndexOf(SelectedObjects[0]);

                    // Safe to remove while looping, because SelectedObjects is a separate copy.
                    foreach (object lObject in SelectedObjects)
                    {
                        currentObjectList.Remove(lObject);
                        if (OnDeleted != null)
                            OnDeleted.Invoke(lObject, taskLog);
                    }

                    if (UpdateObjectList != null)
                        UpdateObjectList.Invoke(currentObjectList);

                    // For example, [A, B, C, D] with B and C deleted leaves [A, D] and index 1, so
                    // D is selected. Deleting only D leaves index 3 past the end, so the last
                    // item, C, is selected. Setting this on the grid that still shows the old copy
                    // lets dataGrid_element_SelectionChanged, when it runs, store the choice so
                    // that Refresh reselects it.
                    if (currentObjectList.Count == 0)
                        SelectedObject = null;
                    else if (currentObjectList.Count - 1 >= selectedItemIndex)
                        SelectedObject = currentObjectList[selectedItemIndex];
                    else
                        SelectedObject = currentObjectList[currentObjectList.Count - 1];

                    Refresh();

                    // Passes the selection after the rebuild, which holds the surviving neighbour,
                    // not the deleted objects.
                    if (OnDeletionCompleted != null)
                        OnDeletionCompleted.Invoke(SelectedObjects);
                }
            }
        }
        /// <summary>
        /// Gives an OnRefreshing subscriber the chance to reload or replace the list, or to cancel
        /// through the TaskLog, before the grid is rebuilt.
        /// </summary>
        void bRefresh_Click(object e, RoutedEventArgs args)
        {
            TaskLog taskLog = new TaskLog();

            if (OnRefreshing != null)
                OnRefreshing.Invoke(null, taskLog);

            if (taskLog.HasTaskErrorsOrExceptions() == true) return;

            Refresh();
        }
        /// <summary>
        /// Moves the selected object one place earlier in CurrentObjectList and refreshes so that
        /// it stays selected. UpdateObjectList and OnMovedUp are raised even when the object is
        /// already first or is not in the list.
        /// </summary>
        void bMoveUp_Click(object e, RoutedEventArgs args)
        {
            CurrentlySelectedObject = dataGrid_element.SelectedItem;

            if (CurrentlySelectedObject == null)
                return;

            if (currentObjectList.Contains(CurrentlySelectedObject))
            {
                int currentIndex = currentObjectList.IndexOf(CurrentlySelectedObject);

                if (currentIndex > 0)
                {
                    // For ObjectAttribute items, the Index values of the two rows are also
                    // swapped, so the stored order matches the list order. The neighbour is read
                    // from the grid's items at the same position, so this assumes the grid and the
                    // list are in the same order.
                    if (CurrentlySelectedObject is ObjectAttribute)
                    {
                        int sourceIndex = ((ObjectAttribute)CurrentlySelectedObject).Index;
                        if (dataGrid_element.Items[currentIndex - 1] is ObjectAttribute)
                        {
                            int destinationIndex = ((ObjectAttribute)dataGrid_element.Items[currentIndex - 1]).Index;
                            ((ObjectAttribute)CurrentlySelectedObject).Index = destinationIndex;
                            ((ObjectAttribute)dataGrid_element.Items[currentIndex - 1]).Index = sourceIndex;
                        }
                    }

                    // Remove and insert at one less. For [A, B, C] with C selected: removing gives
                    // [A, B], inserting at 1 gives [A, C, B]. If C.Index was 3 and B.Index 2, they
                    // become 2 and 3.
                    currentObjectList.Remove(CurrentlySelectedObject);
                    currentObjectList.Insert(--currentIndex, CurrentlySelectedObject);
                }
            }

            // Raised after the list has changed, but before Refresh shows the new order in the
            // grid.
            if (UpdateObjectList != null)
                UpdateObjectList.Invoke(currentObjectList);

            if (OnMovedUp != null)
                OnMovedUp.Invoke(CurrentlySelectedObject);

            Refresh();
        }
        /// <summary>
        /// The mirror of bMoveUp_Click: it moves the selected object one place later, with the same
        /// Index swap for ObjectAttribute rows and the same events raised whether or not anything
        /// moved.
        /// </summary>
        void bMoveDown_Click(object e, RoutedEventArgs args)
        {
            CurrentlySelectedObject = dataGrid_element.SelectedItem;

            if (CurrentlySelectedObject == null)
                return;

            if (currentObjectList.Contains(CurrentlySelectedObject))
            {
                int currentIndex = currentObjectList.IndexOf(CurrentlySelectedObject);

                if (currentIndex < currentObjectList.Count - 1)
                {
                    if (CurrentlySelectedObject is ObjectAttribute)
                    {
                        int sourceIndex = ((ObjectAttribute)CurrentlySelectedObject).Index;
                        if (dataGrid_element.Items[currentIndex + 1] is ObjectAttribute)
                        {
                            int destinationIndex = ((ObjectAttribute)dataGrid_element.Items[currentIndex + 1]).Index;
                            ((ObjectAttribute)CurrentlySelectedObject).Index = destinationIndex;
                            ((ObjectAttribute)dataGrid_element.Items[currentIndex + 1]).Index = sourceIndex;
                        }
                    }

                    currentObjectList.Remove(CurrentlySelectedObject);
                    // Removing first shortens the list, so inserting at the old index plus one
                    // lands one place later. For [A, B, C] with A selected: removing gives [B, C],
                    // inserting at 1 gives [B, A, C].
                    currentObjectList.Insert(++currentIndex, CurrentlySelectedObject);
                }
            }

            if (UpdateObjectList != null)
                UpdateObjectList.Invoke(currentObjectList);

            if (OnMovedDown != null)
                OnMovedDown.Invoke(CurrentlySelectedObject);

            Refresh();
        }
        /// <summary>
        /// Keeps CurrentlySelectedObject in step with the grid, tells subscribers, and updates the
        /// actions for the new selection.
        /// </summary>
        void dataGrid_element_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CurrentlySelectedObject = dataGrid_element.SelectedItem;

            if (OnSelected != null)
                OnSelected(dataGrid_element.SelectedItem);

            // Passes false so the items are not rebuilt. A rebuild would replace ItemsSource,
            // change the selection and run this handler again.
            Refresh(false);
        }
        /// <summary>
        /// A double-click on a row runs the edit flow or raises OnDoubleClicked. A double-click on
        /// empty grid space runs the add flow or raises OnDoubleClicked. ViewOnly stops both
        /// actions.
        /// </summary>
        void dataGrid_element_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            CurrentlySelectedObject = dataGrid_element.SelectedItem;

            // An original source that is not the ScrollViewer is treated as a click on a row. The
            // ScrollViewer itself is treated as empty space.
            if (!(e.OriginalSource is ScrollViewer))
            {
                // Only an explicit AllowEdit or AllowView counts here, not AllowAll. Either of
                // them leads to the edit flow, and there is no separate view action on
                // double-click.
                if (!(CurrentMode == SmartListViewMode.ViewOnly) & (availableActions.Contains(SmartListViewOption.AllowEdit) | availableActions.Contains(SmartListViewOption.AllowView)))
                    bEdit_Click(sender, e);
                else
                {
                    if (OnDoubleClicked != null)
                        OnDoubleClicked.Invoke(CurrentlySelectedObject);
                }
                return;
            }

            // On empty space in ViewOnly mode, not even OnDoubleClicked is raised.
            if (CurrentMode == SmartListViewMode.ViewOnly)
                return;
            
            // As for rows, AllowAll alone does not enable adding by double-click; AllowAdd must be
            // listed explicitly.
            if (availableActions.Contains(SmartListViewOption.AllowAdd))
                bAdd_Click(sender, e);
            else
            {
                if (OnDoubleClicked != null)
                    OnDoubleClicked.Invoke(CurrentlySelectedObject);
            }
        }
        /// <summary>
        /// Lets the Delete key run the delete flow under the same availability and
        /// AllowedVisibility rules that decide the toolbar button. Other keys are passed through
        /// untouched.
        /// </summary>
        void dataGrid_element_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (CurrentMode == SmartListViewMode.ViewOnly)
                return;

            if (e.Key == Key.Delete)
            {
                if (!(availableActions.Contains(SmartListViewOption.AllowAll) | availableActions.Contains(SmartListViewOption.AllowDelete)))
                    return;
                // Repeats the AllowedVisibility test from RefreshVisibilityEnablement, because a
                // key press does not go through the disabled button.
                if (CurrentlySelectedObject is BaseObject && !allowedVisibility.HasFlag(((BaseObject)CurrentlySelectedObject).Visibility))
                    return;
                // The event arguments are passed as null, which bDelete_Click never reads.
                bDelete_Click(sender, null);
            }
        }
        /// <summary>
        /// Starts a move drag of a copy of the selected objects whenever the left button is pressed
        /// on the grid. It is attached only when IsDragAllowed was true at Initialize.
        /// </summary>
        void dataGrid_element_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || (sender as DataGrid) == null)
                return;

            // DragDrop.DoDragDrop returns only when the drag ends. The control itself does not
            // remove the dragged objects after a Move.
            DragDrop.DoDragDrop((DataGrid)sender, SelectedObjects, DragDropEffects.Move);
        }
        /// <summary>
        /// Hands a dropped DataObject to OnDropped and leaves all handling to the subscriber. Drops
        /// are ignored when the control's AllowDrop is false or no one is subscribed.
        /// </summary>
        void dataGrid_element_Drop(object sender, DragEventArgs e)
        {
            if (this.AllowDrop == false || OnDropped == null)
                return;

            // Data that is only an IDataObject and not a DataObject instance is ignored.
            var lDataObject = e.Data as DataObject;
            if (lDataObject == null)
                return;

            // A fresh TaskLog is passed, and any errors recorded in it are not checked afterwards.
            OnDropped.Invoke(lDataObject, new TaskLog());
        }

        #endregion

        /// <summary>
        /// Underlines a toolbar hyperlink while the pointer is over it, and the MouseLeave handler
        /// below removes the underline again.
        /// </summary>
        private void Hyperlink_MouseEnter(object sender, EventArgs e)
        {
            ((Hyperlink)sender).TextDecorations = System.Windows.TextDecorations.Underline;
        }
        private void Hyperlink_MouseLeave(object sender, EventArgs e)
        {
            ((Hyperlink)sender).TextDecorations = null;
        }
        #endregion
    }
}
