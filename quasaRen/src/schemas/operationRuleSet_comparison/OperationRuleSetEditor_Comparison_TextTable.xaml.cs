/*
 * Hosts an editor for a text-table comparison rule set. It resolves the rule set's source and
 * destination text-table schemas and lets the user edit its labels, general data, comparison
 * level, similarity rules, the fields shown for each side and three advanced thresholds. The
 * constructor stores its inputs and calls Initialize, which resolves mySchema1 and mySchema2 and
 * sets up the list views and the form; it does not call Refresh, so the controls show rule-set
 * data only after Refresh runs. Edit handlers write directly into myRuleSet, and most then mark
 * the project and rule set as updated and call Refresh, which rebuilds every control from the rule
 * set and the two schemas. Saving passes the rule set to the project manager only when an owning
 * attribute was supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.IO;

using raldelio.data.schema;

using garbeRen.informationKinds.schemas;
using garbeRen.classes.crossReferences;
using pelviTec.main;
using raldelio.system.tracking;
using garbeRen.classes.crossReferences.rules;
using garbeRen.classes.crossReferences.algorithms;
using pelviTec.controls;
using zallelor_winControls_wdl.controls.databind.forms;
using pbl_bizLibFormsGrids_blb.classes.forms;
using raldelio.data.controls;
using zallelor_winControls_wdl.controls.databind;
using zallelor_winControls_wdl.controls.databind.forms.viewers;
using raldelio.data.objects;
using raldelio.data.@global;
using pbl_bizLibFormsGrids_blb.classes.grids;

using pbl_bizLibBpm_blb.classes.actions;
using pelviTec.controls.objects;


namespace quasaRen.controls.schemas.operationRuleSet_comparison
{
	/// <summary>
	/// Interaction logic for OperationRuleSetEditor_Comparison_TextTable.xaml
	/// </summary>
	public partial class OperationRuleSetEditor_Comparison_TextTable : UserControl
	{
		/// <summary>
		/// Owner of the rule set; on save it is passed with myRuleSet to UpdateOperationRuleSet,
		/// and when it is null saving only navigates back.
		/// </summary>
		private ObjectAttribute myObjectAttribute = null;

		private BpmActionProfile myActionProfile = null;

		private MainController myMainController = null;

		/// <summary>
		/// Null when the rule set given to the constructor is not of this comparison type; Refresh
		/// and the slider handler test for that, while the other handlers use it directly.
		/// </summary>
		private garbeRen.informationKinds.schemas.OperationRuleSet_Comparison_TextTable myRuleSet = null;

		/// <summary>
		/// Holds only the text-table schemas taken from someSchemas in the constructor; schemas of
		/// other kinds are dropped.
		/// </summary>
		private List<DocumentSchema_TextTable> mySchemas = new List<DocumentSchema_TextTable>();

		/// <summary>
		/// Source-side schema resolved in Initialize; it can be non-null only when myRuleSet is
		/// non-null, which the field filtering in Refresh depends on.
		/// </summary>
		private DocumentSchema_TextTable mySchema1 = null;

		/// <summary>
		/// Destination-side schema resolved the same way; it also controls whether the algorithm
		/// and weight combo boxes are filled.
		/// </summary>
		private DocumentSchema_TextTable mySchema2 = null;

		//
		// Constructors
		//

		public OperationRuleSetEditor_Comparison_TextTable( MainController aMainController, OperationRuleSet aOperationRuleSet,
			ObjectAttribute aObjectAttribute = null, BpmActionProfile aActionProfile = null,
			List<BaseDataSchema> someSchemas = null )
		{
			InitializeComponent();

			myMainController = aMainController;

			// The 'as' cast yields null instead of throwing when a different rule-set type is
			// passed.
			myRuleSet = aOperationRuleSet as garbeRen.informationKinds.schemas.OperationRuleSet_Comparison_TextTable;

			// schemas
			if ( someSchemas != null )
			{
				// A null someSchemas list leaves mySchemas empty.
				foreach ( BaseDataSchema S in someSchemas )
				{
					if ( S is DocumentSchema_TextTable )
						mySchemas.Add( S as DocumentSchema_TextTable );
				}
			}

			// other
			myObjectAttribute = aObjectAttribute;
			myActionProfile = aActionProfile;

			// Initialize
			Initialize();
		}
		
		//
		// public
		//

		public void Initialize()
		{
			// Opens the editor on the first tab each time Initialize runs.
			TabControl.SelectedIndex = 0;

			{
				TabItem aTab = (TabItem) TabControl.Items[ 0 ];
				// Tabs 0 and 4 are shown only when the selected project contains this rule set
				// among its data schemas; both get the same visibility.
				TabItem aTab2 = (TabItem) TabControl.Items[ 4 ];
				// Contains is called on DataSchemas even when myRuleSet is null, so a null
				// rule set gives Collapsed.
				Visibility aVisibility = ( (myMainController.SelectedProject != null) && (myMainController.SelectedProject.DataSchemas.Contains( myRuleSet )) ) ? Visibility.Visible : Visibility.Collapsed;
				aTab2.Visibility = aTab.Visibility = aVisibility;
			}

			{
				// Both object boxes are bound to the same rule set and receive the user's current
				// UI culture name.
				BaseObjectBox_Labels.Initialize( myRuleSet );
				BaseObjectBox_General.Initialize( myRuleSet );

				BaseObjectBox_Labels.CurrentUICulture = BaseObjectBox_General.CurrentUICulture = myMainController.UserPreferenceStatement.CurrentUICultureName;

				// init
				// mySchema1
				mySchema1 = null;
				// A schema reference is resolved in one of two ways: an id is looked up in the
				// selected project, and an XML string is parsed in place. Any other source kind
				// leaves mySchema1 null.
				if ( (myRuleSet != null) && (myMainController.SelectedProject != null) &&
					(myRuleSet.SourceSchemaReference != null) )
				{

					if ( myRuleSet.SourceSchemaReference.SourceKind == raldelio.data.references.InformationReferenceSourceKind.ReferenceSourceId )
					{
						// The project lookup is done twice, once for the type test and once for
						// the cast; a schema that exists but is not a text table leaves mySchema1
						// null.
						if ( myMainController.SelectedProject.GetDataSchemaWithId( myRuleSet.SourceSchemaReference.ObjectId ) is DocumentSchema_TextTable )
							mySchema1 = myMainController.SelectedProject.GetDataSchemaWithId( myRuleSet.SourceSchemaReference.ObjectId ) as DocumentSchema_TextTable;
					}
					else
					if ( myRuleSet.SourceSchemaReference.SourceKind == raldelio.data.references.InformationReferenceSourceKind.XmlString )
						mySchema1 = DocumentSchema_TextTable.LoadFromXmlString( myRuleSet.SourceSchemaReference.DataString ) as DocumentSchema_TextTable;
				}

				// mySchema2
				mySchema2 = null;
				// Same resolution as for mySchema1, applied to the destination reference.
				if ( (myRuleSet != null) && (myMainController.SelectedProject != null) &&
					(myRuleSet.DestinationSchemaReference != null) )
				{
					if ( myRuleSet.DestinationSchemaReference.SourceKind == raldelio.data.references.InformationReferenceSourceKind.ReferenceSourceId )
					{
						if ( myMainController.SelectedProject.GetDataSchemaWithId( myRuleSet.DestinationSchemaReference.ObjectId ) is DocumentSchema_TextTable )
							mySchema2 = myMainController.SelectedProject.GetDataSchemaWithId( myRuleSet.DestinationSchemaReference.ObjectId ) as DocumentSchema_TextTable;
					}
					else
					if ( myRuleSet.DestinationSchemaReference.SourceKind == raldelio.data.references.InformationReferenceSourceKind.XmlString )
						mySchema2 = DocumentSchema_TextTable.LoadFromXmlString( myRuleSet.DestinationSchemaReference.DataString ) as DocumentSchema_TextTable;
				}

				// SimilarityRule
				viewEditBox_SimilarityRules.AvailableActions = new List<SmartListView.SmartListViewOption>()
				{
					SmartListView.SmartListViewOption.AllowEdit, SmartListView.SmartListViewOption.AllowView, SmartListView.SmartListViewOption.AllowDelete
				};
				// The three list views share the controller's image set and allow edit, view and
				// delete.
				viewEditBox_SimilarityRules.ImageSourceSet = myMainController.SmartListView_ImageSourceSet;
				// Detaching before attaching keeps a single OnDeleted subscription if Initialize
				// runs more than once on this control.
				viewEditBox_SimilarityRules.OnDeleted -= viewEditBox_SimilarityRules_OnDeleted;
				viewEditBox_SimilarityRules.OnDeleted += viewEditBox_SimilarityRules_OnDeleted;
				viewEditBox_SimilarityRules.UpdateObjectList += new SmartListView.MultipleObjectEventHandler( viewEditBox_SimilarityRules_UpdateObjectList );

				List<CustomDataColumn> aCustomDataColumnList = new List<CustomDataColumn>();
				// The bound paths point into CrossReferenceSimilarityRule, so each row shows the
				// two column names, the algorithm and the weight of one rule.
				aCustomDataColumnList.Add( new CustomDataColumn() { Text = "File 1", BoundDataField = "SourceTableColumnReference.ColumnName", Width = "200" } );
				aCustomDataColumnList.Add( new CustomDataColumn() { Text = "File 2", BoundDataField = "DestinationTableColumnReference.ColumnName", Width = "200" } );
				aCustomDataColumnList.Add( new CustomDataColumn() { Text = "Algorithm", BoundDataField = "Algorithm", Width = "100" } );
				aCustomDataColumnList.Add( new CustomDataColumn() { Text = "Weight", BoundDataField = "Weight", Width = "100" } );
				viewEditBox_SimilarityRules.DataColumns = aCustomDataColumnList;
				viewEditBox_SimilarityRules.Initialize();


				// SourceShowedFields
				viewEditBox_SourceShowedFields.AvailableActions = new List<SmartListView.SmartListViewOption>()
				{
					SmartListView.SmartListViewOption.AllowEdit, SmartListView.SmartListViewOption.AllowView, SmartListView.SmartListViewOption.AllowDelete
				};
				viewEditBox_SourceShowedFields.ImageSourceSet = myMainController.SmartListView_ImageSourceSet;
				viewEditBox_SourceShowedFields.OnDeleted -= viewEditBox_SourceShowedFields_OnDeleted;
				viewEditBox_SourceShowedFields.OnDeleted += viewEditBox_SourceShowedFields_OnDeleted;
				viewEditBox_SourceShowedFields.UpdateObjectList += new SmartListView.MultipleObjectEventHandler( viewEditBox_SourceShowedFields_UpdateObjectList );

				// A single Name column bound to TableColumnReference.ColumnName; the same list is
				// reused for the destination list view.
				aCustomDataColumnList = new List<CustomDataColumn>();
				aCustomDataColumnList.Add( new CustomDataColumn() { Text = "Name", BoundDataField = "ColumnName", Width = "200" } );
				viewEditBox_SourceShowedFields.DataColumns = aCustomDataColumnList;
				viewEditBox_SourceShowedFields.Initialize();

				// DestinationShowedFields
				viewEditBox_DestinationShowedFields.AvailableActions = new List<SmartListView.SmartListViewOption>()
				{
					SmartListView.SmartListViewOption.AllowEdit, SmartListView.SmartListViewOption.AllowView, SmartListView.SmartListViewOption.AllowDelete
				};
				viewEditBox_DestinationShowedFields.ImageSourceSet = myMainController.SmartListView_ImageSourceSet;
				viewEditBox_DestinationShowedFields.OnDeleted -= viewEditBox_DestinationShowedFields_OnDeleted;
				viewEditBox_DestinationShowedFields.OnDeleted += viewEditBox_DestinationShowedFields_OnDeleted;
				viewEditBox_DestinationShowedFields.UpdateObjectList += new SmartListView.MultipleObjectEventHandler( viewEditBox_DestinationShowedFields_UpdateObjectList );


				viewEditBox_DestinationShowedFields.DataColumns = aCustomDataColumnList;
				viewEditBox_DestinationShowedFields.Initialize();
			}

			// The edit, save and cancel icons are loaded from pack URIs inside the pelviTec
			// assembly.
			formBox_AdvancedSettings.ImageSourceSet =
				new FormBoxAttributeViewer.FormBoxAttributeViewer_ImageSourceSet()
				{
					Source_Edit = new BitmapImage( new Uri( "pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png" ) ),

					Source_Save = new BitmapImage( new Uri( "pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png" ) ),

					Source_SaveCancel = new BitmapImage( new Uri( "pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png" ) )
				};
		}

		/// <summary>
		/// Reloads the current data. 
		/// </summary>
		public void Refresh()
		{
			// Reloads both object boxes before the rest of the view is rebuilt from the rule set.
			BaseObjectBox_Labels.Refresh();
			BaseObjectBox_General.Refresh();

			{
				// comparison level
				if ( myRuleSet != null )
				{
					// Clamps the stored level to the slider range 0 to 2 before it is displayed.
					// For example, a stored 5 becomes 2 and a stored -1 becomes 0, and the clamped
					// value is written back into the rule set.
					if ( myRuleSet.ComparisonLevel < 0 )
						myRuleSet.ComparisonLevel = 0;
					else if ( myRuleSet.ComparisonLevel > 2 )
						myRuleSet.ComparisonLevel = 2;

					// The handler is detached while Value is set because
					// Slider_ComparisonLevel_ValueChanged calls Refresh, which would set Value
					// again and re-enter.
					Slider_ComparisonLevel.ValueChanged -= Slider_ComparisonLevel_ValueChanged;
					Slider_ComparisonLevel.Maximum = 2;
					Slider_ComparisonLevel.Value = myRuleSet.ComparisonLevel;
					GlobalObjectAttribute aGlobalObjectAttribute = myRuleSet.GetComparisonLevelTitle();
					// The level title uses its "en" label; when the rule set returns no title the
					// label is left empty.
					Label_ComparisonLevel.Content = ( aGlobalObjectAttribute != null ) ? aGlobalObjectAttribute.GetLabel( "en" ) : "";
					Slider_ComparisonLevel.ValueChanged += Slider_ComparisonLevel_ValueChanged;
				}

				// Each list view gets a new List<object> copy, so changes in the view reach the
				// rule set only through the UpdateObjectList handlers.
				viewEditBox_SimilarityRules.CurrentObjectList = ( myRuleSet == null ) ? null : new List<object>(myRuleSet.SimilarityRules);
				viewEditBox_SourceShowedFields.CurrentObjectList = ( myRuleSet == null ) ? null : new List<object>( myRuleSet.SourceShowedFields );
				viewEditBox_DestinationShowedFields.CurrentObjectList = ( myRuleSet == null ) ? null : new List<object>( myRuleSet.DestinationShowedFields );

				// advanced settings
				{
					List<DataFormAttribute> aDataFormAttributes = new List<DataFormAttribute>();
					// Binds three rule-set properties as text boxes; SetObject is called on every
					// Refresh, so the form always reflects the current myRuleSet.
					aDataFormAttributes.Add( new DataFormAttribute() { BoundDataField = "FoundItemThreshold", Text = "Found item threshold (%)", ControlType = DataControlType.TextBox } );
					aDataFormAttributes.Add( new DataFormAttribute() { BoundDataField = "ToBeDefinedItemThreshold", Text = "Undefined threshold (%)", ControlType = DataControlType.TextBox } );
					aDataFormAttributes.Add( new DataFormAttribute() { BoundDataField = "BestFoundItemRatio", Text = "Best found item ratio", ControlType = DataControlType.TextBox } );
					formBox_AdvancedSettings.SetObject( myRuleSet, aDataFormAttributes );
				}

				// ComboBox_SimilarityRuleToAdd_SourceField
				{
					ComboBox_SimilarityRuleToAdd_SourceField.SelectedItem = null;
					// Removes items from index 1 until one item is left, keeping the entry at
					// index 0. That entry means "nothing chosen" to the add handler. For example,
					// Count 5 leads to four RemoveAt(1) calls.
					for ( int n = ComboBox_SimilarityRuleToAdd_SourceField.Items.Count; n > 1; n-- )
						ComboBox_SimilarityRuleToAdd_SourceField.Items.RemoveAt( 1 );

					// Offers every attribute of the source schema, using the attribute name both
					// as the displayed text and as the Tag.
					if ( mySchema1 != null )
						foreach ( ObjectAttribute A in mySchema1.Detail.Attributes )
							ComboBox_SimilarityRuleToAdd_SourceField.Items.Add( new ComboBoxItem() { Content = A.Name, Tag = A.Name } );

					// With no selection, or with the list holding only the first entry, the first
					// entry is selected.
					if ( ComboBox_SimilarityRuleToAdd_SourceField.SelectedItem == null )
						ComboBox_SimilarityRuleToAdd_SourceField.SelectedIndex = 0;
				}

				// ComboBox_SimilarityRuleToAdd_DestinationField
				{
					ComboBox_SimilarityRuleToAdd_DestinationField.SelectedItem = null;
					for ( int n = ComboBox_SimilarityRuleToAdd_DestinationField.Items.Count; n > 1; n-- )
						ComboBox_SimilarityRuleToAdd_DestinationField.Items.RemoveAt( 1 );

					if ( mySchema2 != null )
						foreach ( ObjectAttribute A in mySchema2.Detail.Attributes )
							ComboBox_SimilarityRuleToAdd_DestinationField.Items.Add( new ComboBoxItem() { Content = A.Name, Tag = A.Name } );

					if ( ComboBox_SimilarityRuleToAdd_DestinationField.SelectedItem == null )
						ComboBox_SimilarityRuleToAdd_DestinationField.SelectedIndex = 0;
				}

				// ComboBox_SimilarityRuleToAdd_Algorithm
				{
					ComboBox_SimilarityRuleToAdd_Algorithm.SelectedItem = null;
					for ( int n = ComboBox_SimilarityRuleToAdd_Algorithm.Items.Count; n > 1; n-- )
						ComboBox_SimilarityRuleToAdd_Algorithm.Items.RemoveAt( 1 );

					// The algorithm list is filled only when the destination schema resolved; each
					// item's Tag holds the enum value itself.
					if ( mySchema2 != null )
						foreach ( CrossReferenceAlgorithm S in Enum.GetValues( typeof( CrossReferenceAlgorithm ) ) )
							ComboBox_SimilarityRuleToAdd_Algorithm.Items.Add( new ComboBoxItem() { Content = S.ToString(), Tag = S } );

					if ( ComboBox_SimilarityRuleToAdd_Algorithm.SelectedItem == null )
						ComboBox_SimilarityRuleToAdd_Algorithm.SelectedIndex = 0;
				}

				// ComboBox_SimilarityRuleToAdd_Weight
				{
					ComboBox_SimilarityRuleToAdd_Weight.SelectedItem = null;
					for ( int n = ComboBox_SimilarityRuleToAdd_Weight.Items.Count; n > 1; n-- )
						ComboBox_SimilarityRuleToAdd_Weight.Items.RemoveAt( 1 );

					if ( mySchema2 != null )
					{
						// Adds weights 1 to 17 and marks 17 as selected, so after a rebuild the
						// weight box shows 17 (item index 17) rather than the empty first entry.
						for ( int n = 1; n < 18; n++ )
							ComboBox_SimilarityRuleToAdd_Weight.Items.Add( new ComboBoxItem() { Content = n.ToString(), Tag = n, IsSelected = n == 17 } );
					}

					if ( ComboBox_SimilarityRuleToAdd_Weight.SelectedItem == null )
						ComboBox_SimilarityRuleToAdd_Weight.SelectedIndex = 0;
				}

				// SourceShowedFields
				{
					// Detached during the rebuild so that clearing and refilling the items does
					// not trigger the handler, which would add fields to the rule set.
					ComboBox_SourceShowedFields.SelectionChanged -= ComboBox_SourceShowedFields_SelectionChanged;

					// Saves the tag of the current selection, in lower case, so the choice can be
					// restored after the items are rebuilt; an empty string when nothing is
					// selected.
					string aSelectedTag = ( ComboBox_SourceShowedFields.SelectedItem == null ) ? "" : ( (ComboBoxItem) ComboBox_SourceShowedFields.SelectedItem ).Tag.ToString().ToLower();
					ComboBox_SourceShowedFields.SelectedItem = null;
					// Keeps the first two items (index 0 and 1) and removes every item after them;
					// the selection handler treats a Tag of "ALL" as the command to add all
					// fields.
					for ( int n = ComboBox_SourceShowedFields.Items.Count; n > 2; n-- )
						ComboBox_SourceShowedFields.Items.RemoveAt( 2 );

					if ( mySchema1 != null )
					{
						// Offers only attributes not yet shown, comparing names
						// case-insensitively. For example, a shown field "name" hides the
						// attribute "Name".
						foreach ( ObjectAttribute aObjectAttribute in mySchema1.Detail.Attributes )
							if ( !myRuleSet.SourceShowedFields.Any( x => x.ColumnName.ToLower() == aObjectAttribute.Name.ToLower() ) )
							ComboBox_SourceShowedFields.Items.Add( new ComboBoxItem() { Content = aObjectAttribute.Name, Tag = aObjectAttribute.Name } );

						// Re-selects an item whose Tag string equals the saved tag, fixed items
						// included; if none matches, the fallback below selects index 0.
						ComboBox_SourceShowedFields.SelectedItem = ComboBox_SourceShowedFields.Items.Cast<ComboBoxItem>().Where( e => e.Tag.ToString() == aSelectedTag ).FirstOrDefault();
					}
					if ( ComboBox_SourceShowedFields.SelectedItem == null )
						ComboBox_SourceShowedFields.SelectedIndex = 0;

					ComboBox_SourceShowedFields.SelectionChanged += ComboBox_SourceShowedFields_SelectionChanged;
				}

				// DestinationShowedFields
				{
					ComboBox_DestinationShowedFields.SelectionChanged -= ComboBox_DestinationShowedFields_SelectionChanged;

					// Same rebuild as for the source side, based on mySchema2 and
					// DestinationShowedFields.
					string aSelectedTag = ( ComboBox_DestinationShowedFields.SelectedItem == null ) ? "" : ( (ComboBoxItem) ComboBox_DestinationShowedFields.SelectedItem ).Tag.ToString().ToLower();
					ComboBox_DestinationShowedFields.SelectedItem = null;
					for ( int n = ComboBox_DestinationShowedFields.Items.Count; n > 2; n-- )
						ComboBox_DestinationShowedFields.Items.RemoveAt( 2 );

					if ( mySchema2 != null )
					{
						foreach ( ObjectAttribute aObjectAttribute in mySchema2.Detail.Attributes )
							if ( !myRuleSet.DestinationShowedFields.Any( x => x.ColumnName.ToLower() == aObjectAttribute.Name.ToLower() ) )
							ComboBox_DestinationShowedFields.Items.Add( new ComboBoxItem() { Content = aObjectAttribute.Name, Tag = aObjectAttribute.Name } );

						ComboBox_DestinationShowedFields.SelectedItem = ComboBox_DestinationShowedFields.Items.Cast<ComboBoxItem>().Where( e => e.Tag.ToString() == aSelectedTag ).FirstOrDefault();
					}
					if ( ComboBox_DestinationShowedFields.SelectedItem == null )
						ComboBox_DestinationShowedFields.SelectedIndex = 0;

					ComboBox_DestinationShowedFields.SelectionChanged += ComboBox_DestinationShowedFields_SelectionChanged;
				}
			}

			// Runs after every rebuild so that visibility and enablement can follow the refreshed
			// data.
			RefreshVisibilityEnablement();
		}

		public void RefreshVisibilityEnablement()
		{
		}



		/// <summary>
		/// Underlines the hyperlink while the mouse is over it; the Leave handler below removes the
		/// decoration again.
		/// </summary>
		private void hyperLink_MouseEnter( object sender, EventArgs e )
		{
			Hyperlink hyperLink = (Hyperlink)sender;
			hyperLink.TextDecorations = TextDecorations.Underline;
		}

		private void hyperLink_MouseLeave( object sender, EventArgs e )
		{
			Hyperlink hyperLink = (Hyperlink)sender;
			hyperLink.TextDecorations = null;
		}


		private void CustomizedButton_Save_Click( object sender, RoutedEventArgs e )
		{
			// The rule set is written back to the project only when an owning attribute was
			// supplied; navigation back to the anchor page happens in both cases.
			if ( myObjectAttribute != null )
				myMainController.ProjectManager.UpdateOperationRuleSet( myObjectAttribute, myRuleSet );

			myMainController.GoBackToAnchorPage( true );
		}

		private void DataForm_OnAttributeUpdated( DataFormAttribute aDataFormAttribute, TaskLog aTaskLog )
		{
			// Adds the results of the view's own checks to the form's task log, and shows a
			// message box only when that log holds errors or exceptions.
			aTaskLog.AddTaskResults( CheckValues( aDataFormAttribute ) );
			if ( aTaskLog.HasTaskErrorsOrExceptions() == false )
				return;

			pelviTec.controls.TaskLogMessageBox.Show( aTaskLog );
		}

		private void DataForm_OnObjectUpdated( DataFormAttribute aDataFormAttribute, TaskLog aTaskLog )
		{
			// Any change committed in the advanced-settings form marks both the project and the
			// rule set as updated before the view is rebuilt.
			myMainController.SelectedProject.DeclareUpdate();
			myRuleSet.DeclareUpdate();

			Refresh();
		}


		private void ComboBox_SimilarityRuleToAdd_SourceField_Add( object sender, RoutedEventArgs e )
		{
			TaskLog aTaskLog = new TaskLog();

			// Index 0 in each combo box is the empty first entry, so any of the four left unchosen
			// adds an error. All errors are collected and shown together; for example, a missing
			// field 1 and a missing weight give two messages in one box.
			if ( ComboBox_SimilarityRuleToAdd_SourceField.SelectedIndex == 0 )
				aTaskLog.AddTaskError( "File 1 field missing.", TaskResult.TaskResultCriticality.High, "pelviTec", "" );
			if ( ComboBox_SimilarityRuleToAdd_DestinationField.SelectedIndex == 0 )
				aTaskLog.AddTaskError( "File 2 field missing.", TaskResult.TaskResultCriticality.High, "pelviTec", "" );
			if ( ComboBox_SimilarityRuleToAdd_Algorithm.SelectedIndex == 0 )
				aTaskLog.AddTaskError( "Algorithm missing.", TaskResult.TaskResultCriticality.High, "pelviTec", "" );
			if ( ComboBox_SimilarityRuleToAdd_Weight.SelectedIndex == 0 )
				aTaskLog.AddTaskError( "Weight missing.", TaskResult.TaskResultCriticality.High, "pelviTec", "" );

			if ( aTaskLog.HasTaskErrorsOrExceptions() )
			{
				pelviTec.controls.TaskLogMessageBox.Show( aTaskLog );
				return;
			}

			// SourceSchema
			{
				// Builds the rule from the selected items' Tags: the column names are used as they
				// are, while the algorithm and weight are turned into strings and parsed back.
				CrossReferenceSimilarityRule aCrossReferenceSimilarityRule = new CrossReferenceSimilarityRule();
				aCrossReferenceSimilarityRule.SourceTableColumnReference = new TableColumnReference() { ColumnName = ( (ComboBoxItem) ComboBox_SimilarityRuleToAdd_SourceField.SelectedItem ).Tag.ToString() };
				aCrossReferenceSimilarityRule.DestinationTableColumnReference = new TableColumnReference() { ColumnName = ( (ComboBoxItem) ComboBox_SimilarityRuleToAdd_DestinationField.SelectedItem ).Tag.ToString() };
				CrossReferenceAlgorithm aCrossReferenceAlgorithm = CrossReferenceAlgorithm.Dice;
				Enum.TryParse<CrossReferenceAlgorithm>( ( (ComboBoxItem) ComboBox_SimilarityRuleToAdd_Algorithm.SelectedItem ).Tag.ToString(), out aCrossReferenceAlgorithm );
				aCrossReferenceSimilarityRule.Algorithm = aCrossReferenceAlgorithm;
				int aWeight = 17;
				int.TryParse( ( (ComboBoxItem) ComboBox_SimilarityRuleToAdd_Weight.SelectedItem ).Tag.ToString(), out aWeight );
				aCrossReferenceSimilarityRule.Weight = aWeight;
				// The new rule is appended to the rule set's list, and Refresh then shows it in
				// the list view.
				myRuleSet.SimilarityRules.Add( aCrossReferenceSimilarityRule );
			}

			Refresh();
		}

		private void viewEditBox_SimilarityRules_OnDeleted( object objectViewer, TaskLog aTaskLog )
		{
			// Declining the prompt adds a VeryHigh-criticality error to the list view's task log
			// and returns without marking any update.
			if ( MessageBoxResult.Yes != MessageBox.Show( "Do you really want to delete this rule?", "Question", MessageBoxButton.YesNo, MessageBoxImage.Question ) )
			{
				aTaskLog.AddTaskError( "User canceled", TaskResult.TaskResultCriticality.VeryHigh, "", "" );
				return;
			}

			myMainController.SelectedProject.DeclareUpdate();
			myRuleSet.DeclareUpdate();
			Refresh();
		}

		/// <summary>
		/// Respond to Update List Controller
		/// </summary>
		/// <param name="aObjectList"></param>
		public void viewEditBox_SimilarityRules_UpdateObjectList( List<object> aObjectList )
		{
			// Reads the list view's CurrentObjectList rather than the argument, casting each entry
			// back to a similarity rule, and then gives the view a fresh copy of the stored list.
			myRuleSet.SimilarityRules = viewEditBox_SimilarityRules.CurrentObjectList.ConvertAll( e => (CrossReferenceSimilarityRule) e );

			viewEditBox_SimilarityRules.CurrentObjectList = new List<object>( myRuleSet.SimilarityRules );
		}


		private void ComboBox_SourceShowedFields_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			if ( ComboBox_SourceShowedFields.SelectedItem != null )
			{
				// Choosing the "ALL" item adds every schema attribute not yet shown, compared
				// case-insensitively. For example, attributes A, B and C with "b" already shown
				// add A and C. This path rebuilds the view without marking the project or rule set
				// as updated.
				if ( ( ( ComboBoxItem) ComboBox_SourceShowedFields.SelectedItem ).Tag.ToString() == "ALL" )
				{
					if ( mySchema1 != null )
					{
						foreach ( ObjectAttribute aObjectAttribute in mySchema1.Detail.Attributes )
						{
							bool aFound = false;
							foreach ( TableColumnReference TCR in myRuleSet.SourceShowedFields )
							{
								if ( TCR.ColumnName.ToLower() == aObjectAttribute.Name.ToLower() )
								{
									aFound = true;
									break;
								}
							}
							if ( ! aFound )
								myRuleSet.SourceShowedFields.Add( new TableColumnReference( aObjectAttribute.Name ));
						}
					}

					Refresh();
					return;
				}

				// An item whose Tag is an empty string adds nothing; any other Tag is added as a
				// shown column, and the rebuild then drops that attribute from the combo box.
				if ( ( (ComboBoxItem) ComboBox_SourceShowedFields.SelectedItem).Tag.ToString() != "" )
				{
					myRuleSet.SourceShowedFields.Add( new TableColumnReference( ( (ComboBoxItem) ComboBox_SourceShowedFields.SelectedItem).Tag.ToString() ) );
					myMainController.SelectedProject.DeclareUpdate();
					myRuleSet.DeclareUpdate();

					Refresh();
				}
			}
		}

		/// <summary>
		/// The list view has already removed the entry, so this only marks the update and rebuilds
		/// the combo boxes so the removed field can be chosen again.
		/// </summary>
		private void viewEditBox_SourceShowedFields_OnDeleted( object objectViewer, TaskLog aTaskLog )
		{
			myMainController.SelectedProject.DeclareUpdate();
			myRuleSet.DeclareUpdate();
			Refresh();
		}

		/// <summary>
		/// Respond to Update List Controller
		/// </summary>
		/// <param name="aObjectList"></param>
		public void viewEditBox_SourceShowedFields_UpdateObjectList( List<object> aObjectList )
		{
			// Copies the list view's current entries back into the rule set as column references,
			// then gives the view a new copy of the stored list.
			myRuleSet.SourceShowedFields = viewEditBox_SourceShowedFields.CurrentObjectList.ConvertAll( e => (TableColumnReference) e );

			viewEditBox_SourceShowedFields.CurrentObjectList = new List<object>( myRuleSet.SourceShowedFields );
		}

		private void ButtonView_DocumentSchema1_Click( object sender, RoutedEventArgs e )
		{
			// Opens the schema view panel for the source schema; mySchema1 may be null when the
			// reference did not resolve.
			myMainController.ShowPanel( "Project_Configuration_DocumentSchema_View", false, false, false, false, mySchema1 );
		}

		private void Slider_ComparisonLevel_ValueChanged( object sender, RoutedPropertyChangedEventArgs<double> e )
		{
			if ( myRuleSet == null )
				return;

			// Truncates the slider value to an int. Refresh clamps it to 0 to 2 and updates the
			// level title.
			myRuleSet.ComparisonLevel = (int) Slider_ComparisonLevel.Value;

			Refresh();
		}


		private void ComboBox_DestinationShowedFields_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			if ( ComboBox_DestinationShowedFields.SelectedItem != null )
			{
				// Mirrors the source-side handler, using mySchema2 and DestinationShowedFields.
				if ( ( (ComboBoxItem) ComboBox_DestinationShowedFields.SelectedItem ).Tag.ToString() == "ALL" )
				{
					if ( mySchema2 != null )
					{
						foreach ( ObjectAttribute aObjectAttribute in mySchema2.Detail.Attributes )
						{
							bool aFound = false;
							foreach ( TableColumnReference TCR in myRuleSet.DestinationShowedFields )
							{
								if ( TCR.ColumnName.ToLower() == aObjectAttribute.Name.ToLower() )
								{
									aFound = true;
									break;
								}
							}
							if ( !aFound )
								myRuleSet.DestinationShowedFields.Add( new TableColumnReference( aObjectAttribute.Name ) );
						}
					}

					Refresh();
					return;
				}

				if ( ( (ComboBoxItem) ComboBox_DestinationShowedFields.SelectedItem ).Tag.ToString() != "" )
				{
					myRuleSet.DestinationShowedFields.Add( new TableColumnReference( ( (ComboBoxItem) ComboBox_DestinationShowedFields.SelectedItem ).Tag.ToString() ) );
					myMainController.SelectedProject.DeclareUpdate();
					myRuleSet.DeclareUpdate();

					Refresh();
				}
			}
		}

		/// <summary>
		/// Marks the update and rebuilds the view after the list view has removed a destination
		/// field.
		/// </summary>
		private void viewEditBox_DestinationShowedFields_OnDeleted( object objectViewer, TaskLog aTaskLog )
		{
			myMainController.SelectedProject.DeclareUpdate();
			myRuleSet.DeclareUpdate();
			Refresh();
		}

		/// <summary>
		/// Respond to Update List Controller
		/// </summary>
		/// <param name="aObjectList"></param>
		public void viewEditBox_DestinationShowedFields_UpdateObjectList( List<object> aObjectList )
		{
			// Copies the list view's entries back into DestinationShowedFields and gives the view
			// a new copy of the list.
			myRuleSet.DestinationShowedFields = viewEditBox_DestinationShowedFields.CurrentObjectList.ConvertAll( e => (TableColumnReference) e );

			viewEditBox_DestinationShowedFields.CurrentObjectList = new List<object>( myRuleSet.DestinationShowedFields );
		}

		private void ButtonView_DocumentSchema2_Click( object sender, RoutedEventArgs e )
		{
			// Opens a schema view panel for the destination schema; the panel name differs from
			// the one used for the source schema.
			myMainController.ShowPanel( "Project_Studio_DocumentSchema_View", false, false, false, false, mySchema2 );
		}


		private void ButtonExport_Click( object sender, RoutedEventArgs e )
		{
			// Opens the export panel with this rule set as its argument.
			myMainController.ShowPanel( "Project_Export", false, false, false, false, myRuleSet );
		}

		private void ButtonCheck_Click( object sender, RoutedEventArgs e )
		{
			// Opens the check panel with this rule set as its argument.
			myMainController.ShowPanel( "Project_Check", false, false, false, false, myRuleSet );
		}

        #region Form methods

        /// <summary>This enforces data checking rules for the controllers in this view.</summary>
        public TaskLog CheckValues(DataFormAttribute aDataFormAttribute)
        {
            // A null attribute means the whole form is being checked, so the general box runs its
            // checks; for a specific attribute the returned log is empty.
            TaskLog aTaskLog = new TaskLog();

            if (aDataFormAttribute == null)
            {
                aTaskLog.AddTaskResults(BaseObjectBox_General.CheckValues());
            }

            return aTaskLog;
        }

        #endregion
    }
}
