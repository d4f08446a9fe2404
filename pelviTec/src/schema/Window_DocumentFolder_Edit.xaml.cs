/*
 * A modal window for editing a DocumentFolder. Its title is edited in ObjectFormBox_Labels in
 * direct edit mode, and its meta-object group is chosen in ComboBox_MetaObjects. The constructor
 * stores the folder and then runs Initialize, which marks the window as escaped and fills both
 * controls through Refresh. Only the OK button clears IsEchaped, so a caller reading it after
 * ShowDialog sees true for Cancel, for Escape and for any other way of closing. A choice in the
 * combo box is written straight to the folder through UpdateMetaObject. CheckValues reports an
 * empty title as a high-criticality error in a TaskLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pbl_bizLibFormsGrids_blb.classes.forms;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using raldelio.system.tracking;
using pbl_bizLibEcm_blb.classes.schema;
using System.Windows.Markup;
using pbl_bizLibEcm_blb.classes.documents;
using raldelio.data.controls;
using raldelio.data.objects;
using pelviTec.main;
using zallelor_winControls_wdl.controls.databind.forms.viewers;

namespace pelviTec.controls.schema
{
    public partial class Window_DocumentFolder_Edit : Window, IComponentConnector
    {
        #region MainController property

        MainController property_MainController;

        public MainController MainController
        {
            get { return property_MainController; }
            set { property_MainController = value; }
        }

        #endregion
        #region IsEchaped property

        /// <summary>
        /// Set to true by Initialize and to false only by CloseOK_Button_Click.
        /// </summary>
        bool property_IsEchaped;

        public bool IsEchaped
        {
            get { return property_IsEchaped; }
            set { property_IsEchaped = value; }
        }

        #endregion
        #region CurrentDocumentFolder property

        DocumentFolder property_CurrentDocumentFolder = null;

        public DocumentFolder CurrentDocumentFolder
        {
            get { return property_CurrentDocumentFolder; }
            set { property_CurrentDocumentFolder = value; }        
        }

        #endregion
        #region Constructors

        public Window_DocumentFolder_Edit(MainController aMainController, DocumentFolder aDocumentFolder)
        {
            // InitializeComponent runs first so the named controls exist before Initialize fills
            // them.
            InitializeComponent();
            // Without a controller the window has no owner.
            if (aMainController != null) this.Owner = aMainController.MainWindow;
            MainController = aMainController;
            CurrentDocumentFolder = aDocumentFolder;
            this.KeyDown += new KeyEventHandler(Window_DocumentFolder_Edit_KeyDown);
            // Initialize runs after CurrentDocumentFolder is assigned, because Refresh binds that
            // folder to the controls.
            Initialize();
            return;
        }

        #endregion

        #region Initialize, Refresh

        public void Initialize()
        {
            // Starting as true means any close other than OK counts as a cancel.
            IsEchaped = true;
            Refresh();
        }

        public void Refresh()
        {
            //Set image source set----------------
            ObjectFormBox_Labels.ImageSourceSet = new FormBoxAttributeViewer.FormBoxAttributeViewer_ImageSourceSet()
            {
                Source_Edit = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png")),
                Source_Save = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png")),
                Source_SaveCancel = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png"))
            };
            //Fill folder's labels----------------
            ObjectFormBox_Labels.CurrentUICulture = MainController.UserPreferenceStatement.CurrentUICultureName;
            // Direct edition together with Edit mode lets the label form box write into the folder
            // as the user edits.
            ObjectFormBox_Labels.CurrentMode = DataForm.FormBoxMode.Edit;
            ObjectFormBox_Labels.EditionMode = BasicFormBoxAttributeViewer.BasicFormBoxAttributeViewer_EditionMode.Direct;
            // A single Title attribute is bound. Its CurrentKey option holds the UI culture name,
            // so the label for that culture is the one edited.
            ObjectFormBox_Labels.SetObject(CurrentDocumentFolder, new List<DataFormAttribute>()
            {
                //labels.Title
                new DataFormAttribute()
                {
                    Name = "Title",
                    BoundDataField = "Title",
                    Text = "Title",
                    Width = "250",
                    ControlType = DataControlType.Label,
                    ControlOptions = new List<KeyValue>(){new KeyValue("CurrentKey", MainController.UserPreferenceStatement.CurrentUICultureName)},
                    IsFocus = true
                }
            });
            //Fill folder's meta-object group---------------
            ComboBox_MetaObjects.SelectionChanged -= new SelectionChangedEventHandler(ComboBox_MetaObjects_SelectionChanged);
            // The selection handler was detached just above, because clearing the items and
            // setting SelectedItem would otherwise call UpdateMetaObject on the folder during the
            // refill.
            ComboBox_MetaObjects.Items.Clear();
            // A folder without a parent, or whose parent has no meta object, leaves the combo box
            // empty.
            if (CurrentDocumentFolder != null && CurrentDocumentFolder.Parent != null &&
                CurrentDocumentFolder.Parent.MetaObject != null && CurrentDocumentFolder.Parent.MetaObject != null)
            {
                foreach (MetaObjectGroup item in CurrentDocumentFolder.Parent.GetSubMetaObjectGroups())
                {
                    // A null group from the parent becomes a "-- None --" entry with a null Tag,
                    // so choosing it passes null to UpdateMetaObject.
                    if (item == null)
                    {
                        ComboBox_MetaObjects.Items.Add(new ComboBoxItem()
                        {
                            Content = "-- None --",
                            Tag = null
                        });
                    }
                    else
                    {
                        ComboBox_MetaObjects.Items.Add(new ComboBoxItem()
                        {
                            Content = item.GetTitleLabel(MainController.UserPreferenceStatement.CurrentUICultureName, "*"),
                            Tag = item
                        });
                    }
                }
                // The match compares each Tag with the folder's MetaObject by reference. With no
                // match FirstOrDefault gives null and nothing is selected. A null MetaObject
                // selects the "-- None --" entry if one exists.
                if (CurrentDocumentFolder != null)
                    ComboBox_MetaObjects.SelectedItem = ComboBox_MetaObjects.Items.Cast<ComboBoxItem>().Where(x => x.Tag == (object)CurrentDocumentFolder.MetaObject).FirstOrDefault();
            }
            // The handler is reattached only after the initial selection, so only changes made by
            // the user reach the folder.
            ComboBox_MetaObjects.SelectionChanged += new SelectionChangedEventHandler(ComboBox_MetaObjects_SelectionChanged);
        }

        #endregion
        #region ObjectFormBox_Labels

        private void ObjectFormBox_Labels_OnAttributeDbValueChange(DataFormAttribute aDataFormAttribute, TaskLog aTaskLog)
        {}

        private void ObjectFormBox_Labels_OnAttributeUpdated(DataFormAttribute aDataFormAttribute, TaskLog aTaskLog)
        {}

        private void ComboBox_MetaObjects_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // The chosen group, or null for "-- None --", is applied at once with the current
            // culture. The label form box is then refreshed so it redisplays the folder's values
            // after the update.
            CurrentDocumentFolder.UpdateMetaObject((MetaObjectGroup)((ComboBoxItem)ComboBox_MetaObjects.SelectedItem).Tag, MainController.UserPreferenceStatement.CurrentUICultureName);
            ObjectFormBox_Labels.Refresh();
        }
        #endregion
        #region CheckValues
        /// <summary>
        /// The check returns an empty log when no attribute named "title" is found or when its
        /// value is set. A value made only of spaces passes, since only null and "" are rejected.
        /// </summary>
        public TaskLog CheckValues()
        {
            TaskLog rs = new TaskLog();
            DataFormAttribute attribute;
            attribute = ObjectFormBox_Labels.DataForm.GetAttributeWithName("title");
            if (attribute != null) { string t = attribute.GetValue(); if (t == null || t == "") rs.AddTaskError("Title empty.", TaskResult.TaskResultCriticality.High, "pelviTec", ""); }
            return rs;
        }
        #endregion
        #region CloseOK, CloseCancel

        private void Window_DocumentFolder_Edit_KeyDown(object sender, KeyEventArgs e)
        {
            // Any other key is ignored. Escape closes without touching IsEchaped, which stays true
            // from Initialize.
            if (e.Key != Key.Escape) return;
            this.Close();
        }

        private void CloseCancel_Button_Click(object sender, RoutedEventArgs e)
        {
            IsEchaped = true;
            this.Close();
        }

        private void CloseOK_Button_Click(object sender, RoutedEventArgs e)
        {
            IsEchaped = false;
            this.Close();
        }

        #endregion
    }
}
