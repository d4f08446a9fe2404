/*
 * A WPF dialog for viewing a meta object, meta object group or meta schema, or for inserting one,
 * within a project. The constructor stores the controller, mode, project, culture and object, and
 * builds a default object of the requested kind when none is passed. It then hooks Escape and
 * calls Initialize, which calls Refresh. Refresh sets the title and buttons from the mode, picks
 * the form fields by the object's runtime type, and rebuilds the business entity combo box. A
 * combo box selection pushes the chosen entity into the object, and CheckValues lets the caller
 * test the title before using the object.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;

using raldelio.business.entities;
using raldelio.data.controls;
using raldelio.data.objects;
using raldelio.system.script;
using raldelio.system.tracking;

using pbl_bizLibEcm_blb.classes.schema;
using pbl_bizLibFormsGrids_blb.classes.forms;

using sydeVan.projects.bpm_ecm;

using pelviTec.main;
using zallelor_winControls_wdl.controls.databind.forms;
using zallelor_winControls_wdl.controls.databind.forms.viewers;

namespace pelviTec.controls.schema
{
	#region Window_MetaObject_Edit

	/// <summary>
	/// Interaction logic for Window_MetaObject_Edit.xaml
	/// </summary>
	public partial class Window_MetaObject_Edit : System.Windows.Window
	{
		#region Variables

		/// <summary>
		/// Set to true by Initialize and by Cancel, and to false only by the Close button. Escape
		/// and other ways of closing leave it unchanged, so a caller reading it after the window
		/// closes sees false only when Close was clicked.
		/// </summary>
		private bool isEchaped;

		public bool IsEchaped
		{
			get { return isEchaped; }
			set { isEchaped = value; }
		}

		/// <summary>
		/// May be null, since the constructor guards the Owner assignment. Creating a default
		/// object and listing any business entity both read its UserPreferenceStatement, so those
		/// paths need it.
		/// </summary>
		private MainController myMainController;

		#endregion

		#region Getters / Setters

		/// <summary>
		/// The "*" default is always replaced by the constructor argument. It becomes the
		/// CurrentKey for the title editor and the culture passed to UpdateBusinessEntity.
		/// </summary>
		private string currentUICulture = "*";

		public string CurrentUICulture
		{
			get { return currentUICulture; }
			set { currentUICulture = value; }
		}

		MetaObject currentMetaObject = null;

		public MetaObject CurrentMetaObject
		{
			get { return currentMetaObject; }
			set { currentMetaObject = value; }
		}

		/// <summary>
		/// Replaced by the constructor argument. Refresh enumerates its BusinessEntities, so the
		/// project passed in must not be null.
		/// </summary>
		BpmProject_Ecm currentProject = new BpmProject_Ecm();

		/// <summary>
		/// Shares its name with the constructor parameter, which is why the constructor assigns it
		/// through this. It drives the window title, the button visibility and both form boxes'
		/// modes.
		/// </summary>
		DataForm.FormBoxMode aFormBoxMode = DataForm.FormBoxMode.View;

		#endregion

		#region Constructor

		public Window_MetaObject_Edit(
			MainController aMainController, DataForm.FormBoxMode aFormBoxMode,
			BpmProject_Ecm aProject, string aCurrentUICulture, MetaObject aMetaObject, MetaObject.MetaObjectKind aKind)
		{
			InitializeComponent();

			if (aMainController != null)
				this.Owner = aMainController.MainWindow;

			this.myMainController = aMainController;

			this.aFormBoxMode = aFormBoxMode;

			this.currentMetaObject = aMetaObject;
			this.currentProject = aProject;
			this.currentUICulture = aCurrentUICulture;

			// With no object given, a fresh one of the requested kind is built. Objects and groups
			// get a default title in the user's culture, while a schema gets none. This path reads
			// myMainController, so it needs a main controller.
			if (currentMetaObject == null)
			{
				switch (aKind)
				{
					case MetaObject.MetaObjectKind.Object:
						currentMetaObject = new MetaObject();
	currentMetaObject.Title.AddValue(this.myMainController.UserPreferenceStatement.CurrentUICultureName, "New meta object");
						break;

					case MetaObject.MetaObjectKind.Group:
						// New groups start with both generic sub-group and sub-object flags off,
						// so they begin with both checkboxes unticked.
						currentMetaObject = new MetaObjectGroup();
	currentMetaObject.Title.AddValue(this.myMainController.UserPreferenceStatement.CurrentUICultureName, "New meta group");

						((MetaObjectGroup)currentMetaObject).DoesAllowGenericSubGroups = false;
						((MetaObjectGroup)currentMetaObject).DoesAllowGenericSubObjects = false;
						break;

					case MetaObject.MetaObjectKind.Schema:
						currentMetaObject = new MetaSchema();
						break;
				}
			}

			// Hooked before Initialize so Escape works as soon as the window is shown.
			this.KeyDown += WindowKeyDown;

			Initialize();
		}

		#endregion

		#region Overrides

		public void Initialize()
		{
			IsEchaped = true;

			Refresh();
		}

		public void Refresh()
		{
			// Only Insert counts as editing here. Every other mode falls into the view branch,
			// with Close shown instead of Add and Cancel.
			if(aFormBoxMode == DataForm.FormBoxMode.Insert)
			{
				if (currentMetaObject is MetaObjectGroup)
					this.Title = "Add a new meta object group";
				else
					this.Title = "Add a new meta object";

				button_Add.Visibility = Visibility.Visible;
				button_Cancel.Visibility = Visibility.Visible;
				button_Close.Visibility = Visibility.Collapsed;
			}
			else
			{
				if (currentMetaObject is MetaObjectGroup)
					this.Title = "View meta object group";
				else
					this.Title = "View meta object";

				button_Add.Visibility = Visibility.Collapsed;
				button_Cancel.Visibility = Visibility.Collapsed;
				button_Close.Visibility = Visibility.Visible;
			}

			// A schema hides the business entity row, but the combo box below is still rebuilt for
			// it.
			if(currentMetaObject is MetaSchema)
			{
				Label_Business.Visibility = Visibility.Collapsed;
				Grid_BusinessEntity.Visibility = Visibility.Collapsed;
			}
			else
			{
				Label_Business.Visibility = Visibility.Visible;
				Grid_BusinessEntity.Visibility = Visibility.Visible;
			}

			//====================================================

			FormBoxAttributeViewer.FormBoxAttributeViewer_ImageSourceSet imageSourceSet = new FormBoxAttributeViewer.FormBoxAttributeViewer_ImageSourceSet();
			// One image set is built per Refresh and shared by both form boxes.
			imageSourceSet.Source_Edit = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png"));
			imageSourceSet.Source_Save = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png"));
			imageSourceSet.Source_SaveCancel = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png"));

			ObjectFormBox_Labels.ImageSourceSet = imageSourceSet;
			ObjectFormBox_Cardinality.ImageSourceSet = imageSourceSet;

			ObjectFormBox_Labels.CurrentUICulture =
				ObjectFormBox_Cardinality.CurrentUICulture = CurrentUICulture;

			ObjectFormBox_Labels.CurrentMode =
				ObjectFormBox_Cardinality.CurrentMode = aFormBoxMode;

			// Fields are editable only in Insert mode. For example, View mode gives the View
			// edition mode to both boxes.
			ObjectFormBox_Labels.EditionMode =
				ObjectFormBox_Cardinality.EditionMode = (aFormBoxMode == DataForm.FormBoxMode.Insert)
				? BasicFormBoxAttributeViewer.BasicFormBoxAttributeViewer_EditionMode.Edition
				: BasicFormBoxAttributeViewer.BasicFormBoxAttributeViewer_EditionMode.View;

			//====================================================

			ObjectFormBox_Labels.SetObject(
				currentMetaObject,

				new List<DataFormAttribute>()
				{
					new DataFormAttribute()
					{
						// The memo box gets the window culture as its CurrentKey option, which
						// ties the title editor to that culture's entry.
						Name = "Title",
						BoundDataField = "Title",
		
						Text = "Title",
						Width = "250",

						ControlType = DataControlType.MemoTextBox,
						
						ControlOptions = new List<KeyValue>()
						{
							new KeyValue("CurrentKey", CurrentUICulture)
						},

						IsFocus = true,
					},
				}
			);

			// Fields are picked by runtime type, with the schema test first. A schema gets only
			// the two generic checkboxes, a group gets minimum and maximum occurrences plus both
			// checkboxes, and any other object gets only the two occurrence fields. MaxOccurences
			// has a default value expression of -1 and an empty default text.
			ObjectFormBox_Cardinality.SetObject(
				currentMetaObject,

				((currentMetaObject is MetaSchema) ? new List<DataFormAttribute>()
				{
					new DataFormAttribute()
					{
						Name = "DoesAllowGenericSubGroups",
						BoundDataField = "DoesAllowGenericSubGroups",
		
						Text = "Allow generic sub groups",
						Width = "120",

						ControlType = DataControlType.CheckBox,
					},

					new DataFormAttribute()
					{
						Name = "DoesAllowGenericSubObjects",
						BoundDataField = "DoesAllowGenericSubObjects",
		
						Text = "Allow generic sub objects",
						Width = "120",

						ControlType = DataControlType.CheckBox,
					},
				}
				: ((currentMetaObject is MetaObjectGroup) ? new List<DataFormAttribute>()
				{
					new DataFormAttribute()
					{
						Name = "MinOccurences",
						BoundDataField = "MinOccurences",
		
						Text = "Minimum occurences",
						Width = "100",
					},

					new DataFormAttribute()
					{
						Name = "MaxOccurences",
						BoundDataField = "MaxOccurences",
		
						Text = "Maximum occurences",
						Width = "100",

						DefaultValue = new DataExpression("-1"),
						DefaultText = new DataExpression(""),
					},

					new DataFormAttribute()
					{
						Name = "DoesAllowGenericSubGroups",
						BoundDataField = "DoesAllowGenericSubGroups",
		
						Text = "Allow generic sub groups",
						Width = "120",

						ControlType = DataControlType.CheckBox,
					},

					new DataFormAttribute()
					{
						Name = "DoesAllowGenericSubObjects",
						BoundDataField = "DoesAllowGenericSubObjects",
		
						Text = "Allow generic sub objects",
						Width = "120",

						ControlType = DataControlType.CheckBox,
					},
				}
				: new List<DataFormAttribute>()
				{
					new DataFormAttribute()
					{
						Name = "MinOccurences",
						BoundDataField = "MinOccurences",
		
						Text = "Minimum occurences",
						Width = "100",
					},

					new DataFormAttribute()
					{
						Name = "MaxOccurences",
						BoundDataField = "MaxOccurences",
		
						Text = "Maximum occurences",
						Width = "100",

						DefaultValue = new DataExpression("-1"),
						DefaultText = new DataExpression(""),
					},
				}))
			);

			//====================================================

ComboBox_BusinessEntity.SelectionChanged -= ComboBox_BusinessEntity_SelectionChanged;

// The selection handler was detached just above, so clearing and refilling the list cannot call
// UpdateBusinessEntity. It is attached again at the end of Refresh.
ComboBox_BusinessEntity.Items.Clear();

// The None item is always at index 0 with a null Tag. The edit-image handler relies on this, since
// it treats an index of 0 or less as no entity.
ComboBox_BusinessEntity.Items.Add(new System.Windows.Controls.ComboBoxItem

{
	Content = "-- None --",
	Tag = null
});

foreach(BusinessEntity ce in currentProject.BusinessEntities)
{

ComboBox_BusinessEntity.Items.Add(new System.Windows.Controls.ComboBoxItem

					{
	Content = ce.GetTitleLabel(this.myMainController.UserPreferenceStatement.CurrentUICultureName, "*"),
	Tag = ce
});
}

			if(this.currentMetaObject != null)
			{
				// Tag is typed object, so == compares references. An object with no entity selects
				// the None item, while an entity not in the project's list leaves nothing
				// selected.
				ComboBox_BusinessEntity.SelectedItem =
					(
						from ComboBoxItem ce in ComboBox_BusinessEntity.Items
							where ce.Tag == currentMetaObject.BusinessEntity
							select ce
					).FirstOrDefault();
			}

ComboBox_BusinessEntity.SelectionChanged += ComboBox_BusinessEntity_SelectionChanged;
		}

		void ObjectFormBox_Labels_OnAttributeUpdated(DataFormAttribute aAttribute, TaskLog aTaskLog)
		{
		}

		/// <summary>
		/// MinOccurences is written as -2 and then back to its saved value, so it ends unchanged.
		/// Any effect comes from the property setter running on each assignment.
		/// </summary>
		void ObjectFormBox_Cardinality_OnAttributeUpdated(DataFormAttribute aAttribute, TaskLog aTaskLog)
		{
			int minOccurences = currentMetaObject.MinOccurences;

			currentMetaObject.MinOccurences = -2;

			currentMetaObject.MinOccurences = minOccurences;
		}

		void ComboBox_BusinessEntity_SelectionChanged(object sender, RoutedEventArgs e)
		{
// Choosing None passes a null entity. The window's own culture field is used here, not the user
// preference culture used for the combo box labels.
BusinessEntity currentBusinessEntity = (BusinessEntity)((ComboBoxItem)this.ComboBox_BusinessEntity.SelectedItem).Tag;

string currentUICulture = this.currentUICulture;

currentMetaObject.UpdateBusinessEntity(currentBusinessEntity, currentUICulture);

// The same -2 write and restore as in the cardinality handler, done after the entity update. The
// labels box is refreshed afterwards so it re-reads the object.
int minOccurences = currentMetaObject.MinOccurences;

			currentMetaObject.MinOccurences = -2;

			currentMetaObject.MinOccurences = minOccurences;

			ObjectFormBox_Labels.Refresh();
		}

		void Image_EditBusinessEntity_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The window closes first, and then the controller opens a panel. With index 0 or
			// below (None, or nothing selected) the entity list panel opens; otherwise the view
			// panel opens for the selected entity.
			this.Close();

			if(this.ComboBox_BusinessEntity.SelectedIndex <= 0)
				myMainController.ShowPanel("Project_Configuration_BusinessEntities", true, true, true, true);
			else
				myMainController.ShowPanel("Project_Configuration_BusinessEntity_View", true, true, true, true, (BusinessEntity)((ComboBoxItem)this.ComboBox_BusinessEntity.SelectedItem).Tag);
		}

		#endregion

		#region Events

		void WindowKeyDown(object sender, KeyEventArgs e)
		{
			// Any other key is ignored. Escape closes the window without touching IsEchaped, so it
			// keeps the value set by Initialize or by an earlier button.
			if(e.Key != Key.Escape)
				return;

			this.Close();
		}

		void button_Close_Click(object sender, RoutedEventArgs e)
		{
			this.IsEchaped = false;

			this.Close();
		}

		void button_Cancel_Click(object sender, RoutedEventArgs e)
		{
			this.IsEchaped = true;

			this.Close();
		}

		#endregion

		#region Public methods

        /// <summary>
        /// Returns a Manual-mode log holding at most one low-criticality error. The error is added
        /// only when the title attribute is found and its value is null or empty; if the attribute
        /// is not found, the log stays empty.
        /// </summary>
        public TaskLog CheckValues()
		{
			TaskLog taskLog = new TaskLog(TaskLog.LogMode.Manual);

			DataFormAttribute attribute = this.ObjectFormBox_Labels.DataForm.GetAttributeWithName("title");

			if (attribute != null && string.IsNullOrEmpty(attribute.GetValue()))
			{
				taskLog.AddTaskError(
					"Title empty.",
					TaskResult.TaskResultCriticality.Low, "pelviTec", "");
			}

			return taskLog;
		}
		
		#endregion
	}

	#endregion
}
