/*
 * Represents a repository document as an object attribute that can be linked to a document folder
 * and a meta object, and can be serialized to XML under a fixed namespace. Folder and MetaObject
 * are skipped by XML serialization, so MetaObjectId is what carries the meta object link in XML.
 * Setting MetaObject keeps MetaObjectId in step with it. The Folder and MetaObject setters raise
 * PropertyChanged when the reference changes. GetSubMetaObjects walks from the document's folder
 * up through its parents, and Clone builds a new Document from the current field values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using raldelio.business.entities;
using pbl_bizLibEcm_blb.classes.schema;
using raldelio.data.information;
using raldelio.data.objects;

namespace pbl_bizLibEcm_blb.classes.documents
{
	[Serializable]
	[XmlRoot("document", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	[XmlType("Document", Namespace = "http://www.w3.org/2001/dkm.xsd")]
	public class Document : ObjectAttribute, INotifyPropertyChanged
	{
		// members

		private DocumentFolder myFolder = null;
		private MetaObject myMetaObject = null;
		/// <summary>
		/// The MetaObject setter keeps this in step, but it can also be set on its own, for example
		/// by XML deserialization, which leaves myMetaObject null.
		/// </summary>
		private string myMetaObjectId;
		/// <summary>
		/// Starts as an empty list rather than null.
		/// </summary>
		private List<string> myExecutionTaskLogFilePaths = new List<string>();

		// properties

		[XmlIgnore]
		public DocumentFolder Folder
		{
			get
			{
				return myFolder;
			}

			set
			{
				if (myFolder != value)
				{
					myFolder = value;
					RaizePropertyChanged("Folder");
				}
			}
		}

		[XmlIgnore]
		public MetaObject MetaObject
		{
			get
			{
				return myMetaObject;
			}

			set
			{
				// The change test is taken before assignment, but the id is synced even when the
				// reference is the same, so a MetaObjectId set directly is overwritten.
				bool isChanged = myMetaObject != value;
				myMetaObject = value;

				MetaObjectId = myMetaObject != null ? myMetaObject.Id : null;

				// Only MetaObject is announced; the id change raises no event.
				if(isChanged)
					RaizePropertyChanged("MetaObject");
			}
		}

		[XmlElement("metaObjectId")]
		public string MetaObjectId
		{
			get { return myMetaObjectId; }
			set { myMetaObjectId = value; }
		}

		[XmlArray("execution.taskLogFilePaths")]
		[XmlArrayItem("filePath")]
		public List<string> ExecutionTaskLogFilePaths
		{
			get
			{
				return myExecutionTaskLogFilePaths;
			}
			set
			{
				myExecutionTaskLogFilePaths = value;
			}
		}

		// construction

		public Document()
			: base(nameof(Document) + '_', BasicBusinessEntity.None)
		{
			// These are defaults; the two-argument constructor chains here first and then
			// overwrites InformationCarrierKind.
			InformationCarrierKind = InformationCarrier.InformationCarrierKind.RepositoryFile;
			ValueType = ObjectAttributeValueType.Object;
		}

		public Document(InformationCarrier.InformationCarrierKind aInformationCarrierKind, MetaObject aMetaObject)
			: this()
		{
			InformationCarrierKind = aInformationCarrierKind;
			// Goes through the property setter so that MetaObjectId follows the given meta object.
			MetaObject = aMetaObject;
		}

		// internal

		public Document Clone()
		{
			// Lists are copied into new lists, and Configuration, Description, PropertyStatement
			// and Title are cloned, but Folder and MetaObject are the same references. Setting
			// MetaObject also sets MetaObjectId, and the later MetaObjectId entry then copies the
			// source's id, even if it differs from MetaObject.Id.
			Document clone = new Document
			{
				AvailableInformationFormatUniqueNames = new List<string>(AvailableInformationFormatUniqueNames),
				BasicBusinessEntity = BasicBusinessEntity,
				Configuration = Configuration.Clone(),
				ConfigurationRequirementLevel = ConfigurationRequirementLevel,
				ControlType = ControlType,
				ControlWidth = ControlWidth,
				CreationDate = CreationDate,
				Description = Description.Clone(),
				DesignOptions = new List<string>(DesignOptions),
				ExecutionTaskLogFilePaths = new List<string>(ExecutionTaskLogFilePaths),
				Folder = Folder,
				GroupId = GroupId,
				Index = Index,
				InformationCarrierKind = InformationCarrierKind,
				InformationKindUniqueName = InformationKindUniqueName,
				InheritanceLevel = InheritanceLevel,
				IsAllocatable = IsAllocatable,
				IsGlobal = IsGlobal,
				IsLocked = IsLocked,
				IsReferenceable = IsReferenceable,
				IsValueList = IsValueList,
				MetaObject = MetaObject,
				MetaObjectId = MetaObjectId,
				Name = Name,
				PropertyStatement = PropertyStatement.Clone(),
				PropertyStatementRequirementLevel = PropertyStatementRequirementLevel,
				Script = Script,
				SpecificationLevels = new List<InformationSpecificationLevel>(SpecificationLevels),
				Title = Title.Clone(),
				UniqueName = UniqueName,
				ValueConstraintStatement = ValueConstraintStatement,
				ValueReference = ValueReference == null ? null : ValueReference.Clone(),
				Values = new List<string>(Values),
				ValueSpecificationLevels = new List<InformationSpecificationLevel>(ValueSpecificationLevels),
				ValueType = ValueType,
				Visibility = Visibility
			};
			return clone;
		}

		public List<MetaObject> GetSubMetaObjects()
		{
			// A null entry stands for generic sub objects. It is added at most once. Example: a
			// child folder whose group lists A and group G, with a parent folder that has no meta
			// object, gives [A, null].
			List<MetaObject> subMetaObjects = new List<MetaObject>();

			// add first level sub objects of the metaobjects of the document folder and all super folders

			DocumentFolder folder = Folder;

			while(folder != null)
			{
				MetaObjectGroup folderMetaObjectGroup = null;

				if (folder.MetaObject != null)
					folderMetaObjectGroup = folder.MetaObject;

				if (folderMetaObjectGroup == null)
				{
					if (!subMetaObjects.Contains(null))
						subMetaObjects.Add(null);
				}
				else
				{
					if (folderMetaObjectGroup.DoesAllowGenericSubObjects)
					{
						if (!subMetaObjects.Contains(null))
							subMetaObjects.Add(null);
					}

					// Takes only direct sub objects that are not groups themselves. Contains keeps
					// each one once even when several folders list it.
					foreach (MetaObject foldersSubMetaObject in folderMetaObjectGroup.SubMetaObjects)
						if (!(foldersSubMetaObject is MetaObjectGroup) && !subMetaObjects.Contains(foldersSubMetaObject))
							subMetaObjects.Add(foldersSubMetaObject);
				}

				// The loop stops at a folder whose Parent is null. If Folder is null, the result
				// is empty.
				folder = folder.Parent;
			}

			return subMetaObjects;
		}

		/// <summary>
		/// Links the document to aMetaObject and takes its title for aVariantId.
		/// </summary>
		public void UpdateMetaObject(MetaObject aMetaObject, string aVariantId = "*")
		{
			MetaObject = aMetaObject;

			// With null, the link and id are cleared and Title is left unchanged.
			if (aMetaObject != null)
				Title.AddValue(aVariantId, aMetaObject.GetTitleLabel(aVariantId, "*"));
		}

		// events

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaizePropertyChanged(string aPropertyName)
		{
			// Returns early when no handler is subscribed, so raising the event with no listeners
			// does nothing.
			if (PropertyChanged == null)
				return;

			PropertyChanged(this, new PropertyChangedEventArgs(aPropertyName));
		}
	}
}
