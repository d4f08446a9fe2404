/*
 * Builds the WPF control used to view or edit an object attribute, choosing the control class from
 * the attribute's information carrier kind and configuring it from the main controller, an
 * optional action profile and a list of design options. UpdateDesignOptions turns the option names
 * stored on an attribute into Option values, filling a list that a caller can then pass to
 * GetAttributeViewer.
 */
namespace pelviTec.controls.attributes
{
	using raldelio.data.objects;
	using raldelio.data.information;
	using raldelio.data.schema;
	using sydeVan.projects.bpm;
	using pelviTec.controls.bpm;
	using pelviTec.main;
	using pbl_bizLibBpm_blb.classes.actions;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.IO;

	public static class AttributeViewerHandler
	{
		public enum EditionMode
		{
			DefineSettings,
			SelectDocument
		}

		public enum Option
		{
			HideFormatSection,
			HideAutoDetectOption,
			HideConnectionSection,
			HideKindSection,
			HideReferenceCheckBox,
			HideKindComboBox,
			HideSchemaSection,
			AllowCustomizedSchema,
			OnlyAllowCustomizedSchema,
			EditFileName,
			HideSchemaComboBox,
			DoNotAutomaticallyAutoDetect,
			DoNotAutomaticallyUpdateSchema,
			DoNotAutomaticallyEditSchema,
			DoNotAllowDocumentSelection, 
			DoNotAllowSettingsDefinition,
			OnlyShowAttributeAvailableFormats,
			DoNotAllowConnectionConfigurationLink
		}

		/// <summary>
		/// Appends to the caller's list rather than replacing it, so options already present stay
		/// and repeated names are added again; names that do not parse as an Option are skipped,
		/// and a null list means nothing is done.
		/// </summary>
		public static void UpdateDesignOptions(ObjectAttribute aObjectAttribute, List<AttributeViewerHandler.Option> someDesignOptions)
		{
			if (someDesignOptions != null)
			{
				foreach (string anOption in aObjectAttribute.DesignOptions)
				{
					AttributeViewerHandler.Option anAttributeViewerHandlerOption;
					if (Enum.TryParse(anOption, out anAttributeViewerHandlerOption))
						someDesignOptions.Add(anAttributeViewerHandlerOption);
				}
			}
		}

		/// <summary>
		/// Returns null when the carrier kind is not a database table, repository file or email, or
		/// when a database-table attribute does not hold text.
		/// </summary>
		public static UserControl GetAttributeViewer(MainController aMainController, ObjectAttribute aObjectAttribute, EditionMode aDefaultEditionMode, bool aIsAttributeOptionConsidered, List<Option> someDesignOptions, BpmActionProfile aActionProfile = null, BpmActionProfileEditor aBpmActionProfileEditor = null)
		{
			UserControl anAttributeViewer = null;

			switch (aObjectAttribute.InformationCarrierKind)
			{
				case InformationCarrier.InformationCarrierKind.DatabaseTable:
					if (aObjectAttribute.ValueType == ObjectAttributeValueType.Text)
					{
						AttributeViewer_DataSchema anAttributeViewer_DataSchema = new AttributeViewer_DataSchema();
						anAttributeViewer_DataSchema.Width = 700;
						anAttributeViewer = anAttributeViewer_DataSchema;

						anAttributeViewer_DataSchema.MainController = aMainController;
						anAttributeViewer_DataSchema.BusinessUniverse = aMainController.ProjectManager.BusinessUniverse;
						anAttributeViewer_DataSchema.ActionProfile = aActionProfile;

						// The control's own options come first and the design options are appended
						// after them; Concat throws on a null list, so someDesignOptions must not
						// be null here.
						anAttributeViewer_DataSchema.Options = anAttributeViewer_DataSchema.Options.Concat(someDesignOptions).ToList();

						anAttributeViewer_DataSchema.ObjectAttribute = aObjectAttribute;
					}
					break;
				// Repository files and emails share the document viewer, which works at design
				// specification level.
				case InformationCarrier.InformationCarrierKind.RepositoryFile:
				case InformationCarrier.InformationCarrierKind.Email:
					AttributeViewer_Document anAttributeViewer_Document = new AttributeViewer_Document();
					anAttributeViewer_Document.SpecificationLevel = InformationSpecificationLevel.Design;
					anAttributeViewer_Document.Width = 750;
					anAttributeViewer = anAttributeViewer_Document;

					anAttributeViewer_Document.MainController = aMainController;

					// The schema-updated handler is attached only when an action profile editor is
					// given, so that the editor refreshes whenever the viewer changes the schema.
					if (aBpmActionProfileEditor != null)
						anAttributeViewer_Document.OnSchemaUpdated += (e, aSchema) => { aBpmActionProfileEditor.Refresh(false); };

					anAttributeViewer_Document.CurrentEditionMode = aDefaultEditionMode;
					anAttributeViewer_Document.ActionProfile = aActionProfile;
					anAttributeViewer_Document.IsAttributeOptionConsidered = aIsAttributeOptionConsidered;
					// As in the data-schema case, the design options are added to the viewer's
					// existing options, and a null list throws.
					anAttributeViewer_Document.Options = anAttributeViewer_Document.Options.Concat(someDesignOptions).ToList();

					// The project folder is used only when a project is selected and its
					// CurrentFolderPath exists on disk; otherwise the repository folder is the
					// default.
					if (aMainController.SelectedProject == null || !Directory.Exists(aMainController.SelectedProject.CurrentFolderPath))
						anAttributeViewer_Document.DefaultFolderPath = aMainController.GetRepositoryFolder();
					else
						anAttributeViewer_Document.DefaultFolderPath = aMainController.ProjectManager.GetProjectFilesFolder();

					anAttributeViewer_Document.BusinessUniverse = aMainController.ProjectManager.BusinessUniverse;
					anAttributeViewer_Document.ObjectAttribute = aObjectAttribute;
					break;
			}
			return anAttributeViewer;
		}
	}
}
