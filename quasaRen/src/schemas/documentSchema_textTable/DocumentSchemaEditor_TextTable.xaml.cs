/*
 * A WPF editor for a schema of type DocumentSchema_TextTable, which edits its general data, its
 * labels, its fields and its variants. The constructor stores the controller, the schema, an
 * optional object attribute and an optional action profile, and wires the field list events.
 * Initialize then sets up tabs, the read-only state and columns, and ends in Refresh, which
 * reloads both lists from the schema. The field and variant handlers write straight into mySchema,
 * open panels through the main controller, mark the schema or project as updated, and after
 * structural field changes ask the project analyzer to repair the schema.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

using garbeRen.informationKinds.schemas;
using pbl_bizLibFormsGrids_blb.classes.grids;
using System.Windows.Controls.Primitives;
using pelviTec.controls;
using pelviTec.controls.information;
using pelviTec.controls.attributes;

using raldelio.data.configuration;
using raldelio.data.schema;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.information;
using raldelio.data.@global;
using pelviTec.converters;
using pelviTec.main;
using zallelor_winControls_wdl.controls.databind.forms.viewers;
using raldelio.data.repository;
using pbl_bizLibFormsGrids_blb.classes.forms;
using raldelio.system.tracking;
using zallelor_winControls_wdl.classes.actions;
using pbl_bizLibBpm_blb.classes.actions;
using sydeVan.projects.bpm_ecm;




namespace quasaRen.controls.schemas.documentSchema_textTable
{
    /// <summary>
    /// Interaktionslogik für DocumentSchemaEditor_TextTable.xaml
    /// </summary>
    [Serializable]
    public partial class DocumentSchemaEditor_TextTable : UserControl
    {


        /* ##################################################################################################################################################################################
         * Constructors
         * ################################################################################################################################################################################## */
        #region constructors

                pelviTec.main.MainController myMainController;
        DocumentSchema_TextTable mySchema;
        ObjectAttribute myObjectAttribute;
        BpmActionProfile myActionProfile;
        /// <summary>
        /// Fixed tab index handed to the attribute editor when a field is edited, so that editor
        /// opens on its fourth tab.
        /// </summary>
        ControlIndex myAttributeViewer_TabIndex = new ControlIndex { Index = 3 };
        public DocumentSchemaEditor_TextTable(pelviTec.main.MainController aMainController, BaseDataSchema aSchema, ObjectAttribute aObjectAttribute = null, BpmActionProfile aActionProfile = null)
        {

            this.myMainController = aMainController;
            // The cast uses `as`, so a schema of any other type leaves mySchema null; Initialize
            // and Refresh tolerate that, but the list handlers do not check for it.
            this.mySchema = aSchema as DocumentSchema_TextTable;
            this.myObjectAttribute = aObjectAttribute;
            this.myActionProfile = aActionProfile;

            // InitializeComponent has to run before the handlers below are attached, because
            // SmartListView_Fields and the other named elements only exist once the XAML has been
            // loaded.
            InitializeComponent();

            /* Fields */
            this.SmartListView_Fields.UpdateObjectList += delegate (List<object> aList)
            {
                // The list view sends back its reordered or changed list, and it replaces
                // Detail.Attributes wholesale; Cast throws if any item is not an ObjectAttribute.
                this.mySchema.Detail.Attributes = aList.Cast<ObjectAttribute>().ToList();
            };
            this.SmartListView_Fields.OnAdding += SmartListView_Fields_OnAdding;
            this.SmartListView_Fields.OnAdded += SmartListView_Fields_OnAdded;
            this.SmartListView_Fields.OnEditing += SmartListView_Fields_OnEditing;
            this.SmartListView_Fields.OnDuplicating += SmartListView_Fields_OnDuplicating;
            this.SmartListView_Fields.OnDuplicated += SmartListView_Fields_OnDuplicated;
            this.SmartListView_Fields.OnDeleting += SmartListView_Fields_OnDeleting;
            this.SmartListView_Fields.OnDeleted += SmartListView_Fields_OnDeleted;
            this.SmartListView_Fields.OnMovedDown += SmartListView_Fields_OnMovedDown;
            this.SmartListView_Fields.OnMovedUp += SmartListView_Fields_OnMovedUp;
            

            /* Initialize */
            this.Initialize();

        }

        #endregion

        /* ################################################################################################################################
         * Initialize
         * ################################################################################################################################ */
        #region initialize

        public void Initialize ()
        {

            // The first two tabs are the general and id tabs; the casts throw if the XAML order of
            // TabControl items changes.
            TabItem tabItem_General = (TabItem)this.TabControl.Items[0];
            TabItem tabItem_Id = (TabItem)this.TabControl.Items[1];

            // The third tab is selected before the first two may be collapsed, so the editor never
            // opens on a hidden tab.
            this.TabControl.SelectedIndex = 2;
            // The general and id tabs show only when a project is selected and its DataSchemas
            // already holds this schema; a schema reached some other way, such as through an
            // attribute, gets them collapsed.
            if (this.myMainController.SelectedProject != null && this.myMainController.SelectedProject.DataSchemas.Contains(this.mySchema))
            {
                tabItem_General.Visibility = tabItem_Id.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                tabItem_General.Visibility = tabItem_Id.Visibility = System.Windows.Visibility.Collapsed;
            }

            /* ReadOnly */
            bool tryedit;
            // A null schema counts as editable. Only a schema whose Visibility is something other
            // than Public makes the boxes and lists read-only.
            if (this.mySchema != null && this.mySchema.Visibility != ObjectVisibility.Public)
            {
                tryedit = false;
            }
            else
            {
                tryedit = true;
            }
            // Both object boxes share the one flag, so a non-public schema locks general data and
            // labels together.
            this.BaseObjectBox_General.IsReadOnly = this.BaseObjectBox_Labels.IsReadOnly = !tryedit;

            // ContextMenuEdition enables the add, edit, move, duplicate and delete menu; ViewOnly
            // shows the same rows with no actions.
            this.SmartListView_Variants.CurrentMode = tryedit ? SmartListView.SmartListViewMode.ContextMenuEdition : SmartListView.SmartListViewMode.ViewOnly;
            this.SmartListView_Fields.CurrentMode = tryedit ? SmartListView.SmartListViewMode.ContextMenuEdition : SmartListView.SmartListViewMode.ViewOnly;

            /* Basic Object Boxes */
            this.BaseObjectBox_Labels.Initialize(this.mySchema);
            // The boxes are bound to the schema before their culture is set from the user's
            // preferences.
            this.BaseObjectBox_General.Initialize(this.mySchema);
            this.BaseObjectBox_Labels.CurrentUICulture = this.BaseObjectBox_General.CurrentUICulture = this.myMainController.UserPreferenceStatement.CurrentUICultureName;

            /* Fields */
            this.SmartListView_Fields.AvailableActions = new List<SmartListView.SmartListViewOption> { SmartListView.SmartListViewOption.AllowAdd, SmartListView.SmartListViewOption.AllowMove, SmartListView.SmartListViewOption.AllowMove, SmartListView.SmartListViewOption.AllowDuplicate, SmartListView.SmartListViewOption.AllowDelete, SmartListView.SmartListViewOption.AllowEdit };
            // The list views share the controller's icon set rather than each loading their own.
            this.SmartListView_Fields.ImageSourceSet = myMainController.SmartListView_ImageSourceSet;
            // The Description binding string carries a converter class and the current culture
            // name, so each field's multilingual description appears in the user's UI language.
            List<CustomDataColumn> DataColumns_Fields = new List<CustomDataColumn> {
                new CustomDataColumn { Text = "Index", BoundDataField = "Index", Width = "50"},
                new CustomDataColumn { Text = "Name", BoundDataField = "Name", Width = "180"},
                new CustomDataColumn { Text = "Description", BoundDataField = "Description, ExtractorClass=pelviTec.converters.ICustomConverter_GlobalObjectAttribute, ExtractorParameter=" + this.myMainController.UserPreferenceStatement.CurrentUICultureName, Width = "350"}
            };
            this.SmartListView_Fields.DataColumns = DataColumns_Fields;

            /* Variants */
            this.SmartListView_Variants.AvailableActions = new List<SmartListView.SmartListViewOption> { SmartListView.SmartListViewOption.AllowAdd, SmartListView.SmartListViewOption.AllowMove, SmartListView.SmartListViewOption.AllowMove, SmartListView.SmartListViewOption.AllowDuplicate, SmartListView.SmartListViewOption.AllowEdit };
            this.SmartListView_Variants.ImageSourceSet = myMainController.SmartListView_ImageSourceSet;
            // The "." path binds the whole variant object, which the label converter turns into
            // its title in the current culture.
            List<CustomDataColumn> DataColumns_Variants = new List<CustomDataColumn> {
                new CustomDataColumn { Text = "Name", BoundDataField = "Name", Width = "220"},
                new CustomDataColumn { Text = "Title", BoundDataField = "., ExtractorClass=pelviTec.converters.ICustomConverter_BaseObjectLabel, ExtractorParameter=" + this.myMainController.UserPreferenceStatement.CurrentUICultureName, Width = "220"},
            };
            this.SmartListView_Variants.DataColumns = DataColumns_Variants;

            /* Refresh */
            this.Refresh();
        }

        /* ################################################################################################################################
         * Refresh
         * ################################################################################################################################ */
        #region refresh

        public void Refresh ()
        {

            // A schema with no attributes triggers the update routine on every Refresh; that
            // routine only acts when an object attribute is present and the user confirms,
            // otherwise nothing happens.
            if (this.mySchema != null && this.mySchema.Attributes.Count == 0)
            {
                this.SchemaDetailEditor_General_Button_Update_Click(null, null);
            }

            // The object boxes are refreshed before the lists so their displayed values follow any
            // update made just above.
            this.BaseObjectBox_Labels.Refresh();
            this.BaseObjectBox_General.Refresh();

            /* Fields */
            if (this.mySchema != null)
            {
                // Indexes are renumbered before loading so the Index column matches the current
                // order.
                this.mySchema.UpdateFieldIndexes();
                // The list view gets a new copy of the attributes; edits to that copy return to
                // the schema only through the UpdateObjectList handler.
                this.SmartListView_Fields.CurrentObjectList = new List<object>(this.mySchema.Attributes);
            }
            else this.SmartListView_Fields.CurrentObjectList = new List<object>();

            /* Variants */
            if (this.mySchema != null)
            {
                // Variants are copied the same way, and SmartListView_Variant_UpdateObjectList
                // writes changes back.
                this.SmartListView_Variants.CurrentObjectList = new List<object>(this.mySchema.Variants);
            }
            else this.SmartListView_Variants.CurrentObjectList = new List<object>();

            // The update-fields link appears only when an object attribute exists, the same
            // condition the update routine needs to do anything.
            this.TextBlock_UpdateFields.Visibility = this.myObjectAttribute != null ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        private void Hyperlink_MouseEnter(object sender, EventArgs e)
        {
            // The sender is cast directly, so these handlers suit only Hyperlink elements.
            Hyperlink link = (Hyperlink)sender;
            link.TextDecorations = TextDecorations.Underline;
        }

        private void Hyperlink_MouseLeave(object sender, EventArgs e)
        {
            Hyperlink link = (Hyperlink)sender;
            // Setting TextDecorations to null removes the underline added on mouse enter.
            link.TextDecorations = null;
        }

        #endregion

        /* ################################################################################################################################
         * BasePackageBox Events
         * ################################################################################################################################ */
        #region basePackageBox events

        private void BaseObjectBox_OnAttributeUpdating(DataFormAttribute aDataFormAttribute, TaskLog aLog)
        {
            // Validation of the general box is merged into the caller's log, so the box sees these
            // errors along with its own.
            TaskLog log = this.CheckValues(aDataFormAttribute);
            aLog.AddTaskResults(log);

            // When errors or exceptions are present, the combined log is shown to the user over
            // the main window.
            if (aLog.HasTaskErrorsOrExceptions())
            {
                pelviTec.controls.TaskLogMessageBox.Show(aLog, this.myMainController.MainWindow);
                return;
            }
        }

        private void BaseObjectBox_OnAttributeUpdated(DataFormAttribute aDataFormAttribute, TaskLog aLog)
        {
            BpmProject_Ecm project = this.myMainController.SelectedProject;
            // Any accepted attribute change marks the whole project as modified before the view is
            // redrawn, when a project is selected.
            project?.DeclareUpdate();
            this.Refresh();
        }

        #endregion

        /* ################################################################################################################################
         * Schema Detail Editor events
         * ################################################################################################################################ */

        private void SchemaDetailEditor_General_Button_Import_Click(Object aSender, RoutedEventArgs aArgs)
        {
            // The editor's own attribute is used when there is one; otherwise a new one is built
            // so the import panel always receives an attribute.
            ObjectAttribute currentObjectAttribute = this.myObjectAttribute;
            if (currentObjectAttribute == null)
            {
                // A freshly created attribute gets a configuration with only the Design
                // specification level.
                currentObjectAttribute = RepositoryFile.CreateObjectAttribute();
                currentObjectAttribute.Configuration = new InformationConfigurationStatement();
                currentObjectAttribute.Configuration.SettingsSpecificationLevels = new List<InformationSpecificationLevel>
                    {
                        InformationSpecificationLevel.Design
                    };
            }

            // The import panel receives both the schema and the attribute so it can fill the
            // schema's fields from that attribute.
            this.myMainController.ShowPanel("Project_Configuration_DocumentSchema_TextTable_Fields_Import", true, true, true, true, this.mySchema, currentObjectAttribute);
        }

        /// <summary>
        /// Also called from Refresh with null sender and args, which the body never reads.
        /// </summary>
        private void SchemaDetailEditor_General_Button_Update_Click(object aSender, RoutedEventArgs aArgs)
        {

            if (this.mySchema != null)
            {

                if (this.myObjectAttribute != null)
                {
                    // Cancelling here leaves the schema and the project unchanged.
                    bool res = pelviTec.controls.information.Window_MessageBox.Show(this.myMainController.MainWindow, "Do you really want to update the fields?", "Question", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
                    if (!res) return;

                    // The schema is rebuilt from the attribute and the project folder first, and
                    // then the project manager records the rebuilt schema against that attribute
                    // and action profile.
                    this.mySchema.Update(this.myObjectAttribute, this.myMainController.ProjectManager.GetProjectFolder());
                    this.myMainController.ProjectManager.UpdateDocumentSchema(this.myObjectAttribute, this.myActionProfile, this.mySchema);

                    // Marking the project updated happens only after both update calls have
                    // returned.
                    this.myMainController.SelectedProject?.DeclareUpdate();

                    this.Refresh();
                }

            }
        }

        #region Fields

        public void SmartListView_Fields_OnAdding(Object aField, TaskLog aTaskLog)
        {
            // The add panel is given the schema's Detail, the schema itself and the kind "field",
            // and is responsible for creating the new attribute.
            this.myMainController.ShowPanel("Project_Configuration_Attributes_Add", true, true, true, true, this.mySchema.Detail, this.mySchema, "field");
        }

        public void SmartListView_Fields_OnAdded(Object aField, TaskLog aTaskLog)
        {
            // After any add the analyzer repairs the schema so its fields stay consistent.
            this.myMainController.ProjectManager.Analyzer.RepairSchema(this.mySchema);
        }

        public void SmartListView_Fields_OnEditing(Object aObject, TaskLog aTaskLog)
        {
            // The cast throws if the list ever holds anything other than ObjectAttribute.
            ObjectAttribute field = (ObjectAttribute)aObject;
            // The attribute editor opens on the field, at tab index 3, with only the options
            // listed here enabled.
            this.myMainController.ShowEditor_Attribute(field, this.myAttributeViewer_TabIndex, this.mySchema, new List<AttributeEditor.Option> { AttributeEditor.Option.Field, AttributeEditor.Option.General, AttributeEditor.Option.EditSection, AttributeEditor.Option.LanguageElement, AttributeEditor.Option.DocumentAttributes_TextTable });
            if (this.myObjectAttribute != null)
            {
                // After editing, the editor's attribute is pointed at this schema again so its
                // configuration reflects the edited fields.
                this.myObjectAttribute.Configuration.SetSchemaObject(this.mySchema);
            }

            this.Refresh();
        }

        public void SmartListView_Fields_OnDuplicating(Object aField, TaskLog aTaskLog)
        {
            // For the list view, a refusal takes the form of an error written into aTaskLog, which
            // is how cancellation is reported below.
            bool res = pelviTec.controls.information.Window_MessageBox.Show(this.myMainController.MainWindow, "Do you really want to duplicate this field?", "Question", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;

            if (!res)
            {
                aTaskLog.AddTaskError("User canceled");
                return;
            }
            // Both the schema and the project are flagged as changed before the list view performs
            // the duplication.
            this.mySchema.DeclareUpdate();
            this.myMainController.SelectedProject?.DeclareUpdate();

        }

        public void SmartListView_Fields_OnDuplicated(Object aField, TaskLog aTaskLog)
        {
            // The copy changes positions, so indexes are renumbered before the analyzer repairs
            // the schema.
            this.mySchema.UpdateFieldIndexes();
            this.myMainController.ProjectManager.Analyzer.RepairSchema(this.mySchema);
        }

        public void SmartListView_Fields_OnDeleting(Object aField, TaskLog aTaskLog)
        {
            // Same confirmation pattern as duplication: cancelling records an error instead of
            // deleting.
            bool res = pelviTec.controls.information.Window_MessageBox.Show(this.myMainController.MainWindow, "Do you really want to delete this field?", "Question", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;

            if (!res)
            {
                aTaskLog.AddTaskError("User canceled");
                return;
            }
            this.mySchema.DeclareUpdate();
            this.myMainController.SelectedProject?.DeclareUpdate();
        }

        public void SmartListView_Fields_OnDeleted(Object aField, TaskLog aTaskLog)
        {
            // Deletion can leave gaps or broken references, which the repair pass resolves.
            this.myMainController.ProjectManager.Analyzer.RepairSchema(this.mySchema);
        }

        public void SmartListView_Fields_OnMovedUp(Object aField)
        {
            // Moves change field order, so the schema is repaired after each one.
            this.myMainController.ProjectManager.Analyzer.RepairSchema(this.mySchema);
        }

        public void SmartListView_Fields_OnMovedDown(Object aField)
        {
            this.myMainController.ProjectManager.Analyzer.RepairSchema(this.mySchema);
        }

        #endregion

        /* ################################################################################################################################
         * Variants Events
         * ################################################################################################################################ */
        #region variants

        private void SmartListView_Variant_UpdateObjectList(List<object> aList)
        {
            // The variant list view's current list replaces the schema's Variants; any
            // non-BaseObject item makes Cast throw.
            this.mySchema.Variants = aList.Cast<BaseObject>().ToList();
        }

        #region Button

        private void SmartListView_Variants_OnAdded(Object aObject, TaskLog aTaskLog)
        {

            // A new variant gets a name generated by the schema and a title with a single value
            // under the "*" key.
            BaseObject newVariant = new BaseObject()
            {
                Name = this.mySchema.GenerateVariantName(),
                Title = new GlobalObjectAttribute
                {
                    Values = new List<GlobalObjectAttributeValue>()
                    {
                        new GlobalObjectAttributeValue("*", "New variant")
                    }
                }
            };

            // The variant is added to the schema before the view panel opens, so the panel edits
            // an object already in Variants.
            this.mySchema.AddVariant(newVariant);

            this.myMainController.ShowPanel("Project_Configuration_BaseObject_View", true, true, true, true, newVariant, this.mySchema.Variants);
        }

        public void SmartListView_Variants_OnEditing(Object aObject, TaskLog aTaskLog)
        {
            // With `as`, a non-BaseObject item reaches the panel as null.
            BaseObject currentVariant = aObject as BaseObject;

            // The panel receives the variant and the schema's live Variants list, not a copy.
            this.myMainController.ShowPanel("Project_Configuration_BaseObject_View", true, true, true, true, currentVariant, this.mySchema.Variants);
        }

        public void SmartListView_Variants_OnDuplicating(Object aObject, TaskLog aTaskLog)
        {
            // Duplicating a variant marks only the project as updated, not the schema.
            bool res = pelviTec.controls.information.Window_MessageBox.Show(this.myMainController.MainWindow, "Do you really want to duplicate this variant?", "Question", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;

            if (!res)
            {
                aTaskLog.AddTaskError("User canceled");
                return;
            }
            this.myMainController.SelectedProject?.DeclareUpdate();
        }

        private void SmartListView_Variants_OnDuplicated (Object aObject, TaskLog aTaskLog)
        {
            // The copy made by the list view is appended to the schema's own list.
            this.mySchema.Variants.Add((BaseObject)aObject);
        }

        public void SmartListView_Variants_OnDeleting(Object aObject, TaskLog aTaskLog)
        {
            BaseObject variant = aObject as BaseObject;
            // The variant named "*" is protected: the user is warned and an empty error is logged
            // so the list view does not delete it.
            if (variant != null && variant.Name == "*")
            {
                Window_MessageBox.Show(myMainController.MainWindow, "You cannot delete this variant", "Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                aTaskLog.AddTaskError("");
                return;
            }
            else
            {
                // Any other variant is deleted only after confirmation, with the project marked
                // updated first.
                bool res = pelviTec.controls.information.Window_MessageBox.Show(this.myMainController.MainWindow, "Do you really want to delete this variant?", "Question", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
                if (res)
                {
                    this.myMainController.SelectedProject?.DeclareUpdate();
                    return;
                }
                else
                {
                    aTaskLog.AddTaskError("User canceled");
                    return;
                }

            }
        }

        private void SmartListView_Variants_OnDeleted(Object aObject, TaskLog aTaskLog)
        {
            // Removal from the schema happens only here, after OnDeleting has let the deletion go
            // ahead.
            this.mySchema.Variants.Remove((BaseObject)aObject);
        }


        private void Test_Button_UpdateLanguageVariants_Click(Object aSender, RoutedEventArgs aArgs)
        {

            // The schema aligns its variants with its common languages, then the view reloads to
            // show the result.
            this.mySchema.UpdateVariantsWithCommonLanguages();
            this.Refresh();
        }

        #endregion
        #endregion

        #region check values
        /// <summary>
        /// Returns an empty log when the attribute is null; otherwise only the general box's checks
        /// are gathered, not the labels box.
        /// </summary>
        public TaskLog CheckValues(DataFormAttribute aDataFormAttribute)
        {

            TaskLog log = new TaskLog();

            if (aDataFormAttribute != null)
            {
                log.AddTaskResults(this.BaseObjectBox_General.CheckValues());
            }

            return log;
        }

        #endregion



    }
}
