/*
 * Extends BpmProject with business entities, business roles, connection configurations, data
 * schemas, organization rules, master data attributes, a meta schema and a document library, and
 * reads and writes the whole project as XML in a .mlp file. Data schemas and organization rules
 * are stored indirectly. UpdateForSaving turns each live object into an InformationReference
 * holding its XML and lowercased kind name. After deserialization, UpdateForLoadingBusiness must
 * be called with a RuntimeBusinessUniverse to turn those references back into objects, since Load
 * leaves the live lists empty. The document library is not part of the project XML: Save writes it
 * to a sibling .dlb file, Load reads it back, and a FileSystemWatcher reloads it in place when
 * that file changes on disk. Save serializes a clone holding only unlocked objects and keeps a
 * _bkp.mlp copy of the previous file, which it restores if writing fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using raldelio.business.entities;
using raldelio.data;
using raldelio.data.connections;
using raldelio.data.context;
using raldelio.data.database;
using raldelio.data.global;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.schema;
using raldelio.data.serialization;
using raldelio.data.strings;
using raldelio.system.script;
using raldelio.system.tracking;
using cor_bizLibDatabase_blb.connectionKinds;
using cor_bizLibStandard_blb.connectionKinds.fileLocal;
using cor_runtime_wdl.application.rights;
using cor_runtime_wdl.business.roles;
using cor_runtime_wdl.business.universe;
using cor_runtime_wdl.data;
using sydeVan.projects.bpm;
using sydeVan.projects.extensions;
using selneRia.classes.encryption;
using selneRia.classes.limitations;
using pbl_bizLibBpm_blb.classes.actions;
using pbl_bizLibEcm_blb.classes.documents;
using pbl_bizLibEcm_blb.classes.organization;
using pbl_bizLibEcm_blb.classes.schema;

namespace sydeVan.projects.bpm_ecm
{
    /// <summary>
    /// Root type of the project file. XmlInclude lets the serializer recognise
    /// OperationRuleSet_OrganizationRule instances. The element names declared on this class and
    /// its members must agree with the embedded XSD that Load validates against when asked.
    /// </summary>
    [Serializable]
    [XmlType("BpmProject_Ecm", Namespace = "http://www.w3.org/2001/galdevio.xsd")]
    [XmlRoot(ElementName = "bpmProject_Ecm", Namespace = "http://www.w3.org/2001/galdevio.xsd", IsNullable = false)]
    [XmlInclude(typeof(OperationRuleSet_OrganizationRule))]
    public class BpmProject_Ecm
        :
            BpmProject
    {
        /// <summary>
        /// Runs UpdateForLoading on every new instance, including those XmlSerializer creates in
        /// Load and the one Clone creates, so the collections it guards start out non-null.
        /// </summary>
        public BpmProject_Ecm()
        {
            UpdateForLoading();
        }
        

        /// <summary>
        /// Builds a new project with a fresh Id and both date strings formatted as yyyy-MM-dd
        /// HH:mm:ss.fff. Title and description are only set when given, and FilePath is only set
        /// when a folder is given.
        /// </summary>
        public static BpmProject_Ecm Create(
            string aName,
            GlobalObjectAttribute aTitle,
            GlobalObjectAttribute aDescription,
            string aFolderPath)
        {
            BpmProject_Ecm vResult;

            BpmProject_Ecm vProject = new BpmProject_Ecm
                {
                    Id = BaseObject.NewGuid(),
                    Name = aName,
                    CreationDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    LastModificationDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    LastSaveDate = DateTime.Now.AddDays(0)
                };

            vResult = vProject;

            if (aTitle != null)
            {
                vResult.Title = aTitle;
            }
            if (aDescription != null)
            {
                vResult.Description = aDescription;
            }
            if (aFolderPath != null)
            {
                // The project gets its own subfolder named after its Id, holding a file of the
                // same name: for Id abc the path ends in \abc\abc.mlp.
                vResult.FilePath = StringHelper.GetEndedString(aFolderPath, @"\") + vResult.Id + @"\" + vResult.Id + ".mlp";
            }
            
            // A watcher is only created when a document library exists and the file at FilePath is
            // already on disk; otherwise no watcher is set up.
            vResult.InitializeWatcher(vResult.FilePath);
            
            String vFolderPath = Path.GetDirectoryName(vResult.FilePath);

            // Removes whatever is already at the project folder before ResetFolders runs, so the
            // new project starts from an empty location.
            RepositoryConnectionManager_FileLocal.DeleteFolder(vFolderPath);
            vResult.ResetFolders();

            
            return vResult;
        }

        /// <summary>
        /// Copies the base-project settings into a new instance. Title, Description and
        /// OptionDetail are cloned, and the lists are new lists over the same elements. Id and the
        /// collections this class adds are not copied; they keep what the constructor gives them
        /// until a caller fills them, as GetCloneWithNoRestrictedObjects does.
        /// </summary>
        public BpmProject_Ecm Clone()
        {
            BpmProject_Ecm vResult;
            
            BpmProject_Ecm vProject = new BpmProject_Ecm
                {
                    Name = Name,
                    ImageFileName = ImageFileName,
                    Version = Version,
                    CreationDate = CreationDate,
                    LastExecutionDate = LastExecutionDate,
                    LastModificationDate = LastModificationDate,
                    Title = Title.Clone(),
                    Description = Description.Clone(),
                    ModuleExtensionId = ModuleExtensionId,
                    BusinessLibraryReferences = new List<ExtensionReference>(BusinessLibraryReferences),
                    OptionDetail = OptionDetail.Clone(),
                    BasicBusinessEntity = BasicBusinessEntity,
                    OwnerDomainId = OwnerDomainId,
                    FilePath = FilePath,
                    RegistrationModes = new List<String>(RegistrationModes),
                    Limitations = new List<ProductLimitation>(Limitations),
                    DisplayElements = new List<BaseObject>(DisplayElements),
                    InformationMessages = new List<AutomaticMessage>(InformationMessages)
                };

            vResult = vProject;

            return vResult;
        }

        /// <summary>
        /// Maps an object to its BasicBusinessEntity by runtime type. The tests run in the order
        /// written and the first match wins, so moving a branch can change the result for a type
        /// that passes two tests. Null, and any type not listed, gives Custom.
        /// </summary>
        public static BasicBusinessEntity DetectBusinessEntity(BaseObject aBaseObject)
        {
            BasicBusinessEntity vResult = BasicBusinessEntity.Custom;

            if (aBaseObject is BpmAction)
            {
                vResult = BasicBusinessEntity.Action;
            }
            else if (aBaseObject is BpmActionProfile)
            {
                vResult = BasicBusinessEntity.ActionProfile;
            }
            else if (aBaseObject is BusinessEntity)
            {
                vResult = BasicBusinessEntity.BusinessEntity;
            }
            else if (aBaseObject is Document)
            {
                vResult = BasicBusinessEntity.Document;
            }
            else if (aBaseObject is DocumentLibrary)
            {
                vResult = BasicBusinessEntity.DocumentLibrary;
            }
            else if (aBaseObject is DocumentFolder)
            {
                vResult = BasicBusinessEntity.DocumentFolder;
            }
            else if (aBaseObject is DocumentSchema)
            {
                vResult = BasicBusinessEntity.DocumentSchema;
            }
            else if (aBaseObject is OperationRuleSet)
            {
                vResult = BasicBusinessEntity.OperationRuleSet;
            }
            else if (aBaseObject is MetaObject)
            {
                vResult = BasicBusinessEntity.MetaObject;
            }
            else if (aBaseObject is MetaObjectGroup)
            {
                vResult = BasicBusinessEntity.MetaObjectGroup;
            }
            else if (aBaseObject is MetaSchema)
            {
                vResult = BasicBusinessEntity.MetaSchema;
            }
            else if (aBaseObject is BusinessRole)
            {
                vResult = BasicBusinessEntity.BusinessRole;
            }

            return vResult;
        }
        public override void UpdateForLoading()
        {
            base.UpdateForLoading();

            // Meta library
            if (MetaSchema != null)
            {
                // The meta schema tree is built from the business entities and actions first,
                // because the document library tree below is built against this MetaSchema.
                MetaSchema vMetaSchema = MetaSchema;

                vMetaSchema.BuildTree(
                    BusinessEntities,
                    Actions);
            }

            // Document library
            if (DocumentLibrary != null)
            {
                DocumentLibrary.Root.BuildTree(DocumentLibrary, MetaSchema);
            }

            // Optiondetail
            if (OptionDetail == null)
            {
                OptionDetail = new BasicObjectDetail();
            }

            // Replacing null with an empty list lets Clone, MergeModule and Save pass these
            // collections to List constructors, which throw on a null source.
            if (RegistrationModes == null)
            {
                RegistrationModes = new List<string>();
            }

            if (Limitations == null)
            {
                Limitations = new List<ProductLimitation>();
            }

            if (InformationMessages == null)
            {
                InformationMessages = new List<AutomaticMessage>();
            }

            if (DisplayElements == null)
            {
                DisplayElements = new List<BaseObject>();
            }
        }

        /// <summary>
        /// Turns the serialized references in _DataSchemas and _OrganizationRules back into
        /// objects, resolving each reference's concrete type from its DataType through the business
        /// universe. With a null universe it returns an empty log and leaves both live lists
        /// untouched. Otherwise both lists are replaced, not appended to, so calling it twice does
        /// not duplicate entries.
        /// </summary>
        public override TaskLog UpdateForLoadingBusiness(RuntimeBusinessUniverse aBusinessUniverse)
        {
            TaskLog vResult = new TaskLog();

            if (aBusinessUniverse != null)
            {
                DataSchemas = new List<BaseDataSchema>();

                foreach (InformationReference vInformationReference in _DataSchemas)
                {
                    // DataType holds the lowercased kind name written by UpdateForSaving, or an
                    // empty string when the schema had none.
                    Type vInformationKind = aBusinessUniverse.GetBusinessObjectType(BasicBusinessEntity.DataSchema, vInformationReference.DataType);

                    // Failures while loading a reference are recorded in the returned log.
                    // Anything that does not come back as a BaseDataSchema, including null, is
                    // skipped.
                    object vObjectResult = InformationReferenceLoader.Load(
                        vInformationReference,
                        vInformationKind,
                        vResult);

                    if (vObjectResult is BaseDataSchema)
                    {
                        DataSchemas.Add(vObjectResult as BaseDataSchema);
                    }
                }

                // Organization rules are rebuilt from _OrganizationRules the same way.
                OrganizationRules = new List<OperationRuleSet_OrganizationRule>();

                // A missing _OrganizationRules list, as XmlSerializer leaves it when the file has
                // no such element, is treated as empty. Each type is resolved through the same
                // DataSchema category used for schemas.
                foreach (InformationReference vInformationReference in _OrganizationRules ?? new List<InformationReference>())
                {
                    Type vInformationKind = aBusinessUniverse.GetBusinessObjectType(BasicBusinessEntity.DataSchema, vInformationReference.DataType);

                    // Only results of type OperationRuleSet_OrganizationRule are kept; this code
                    // adds no log entry for the others.
                    if (InformationReferenceLoader.Load(vInformationReference, vInformationKind, vResult) is OperationRuleSet_OrganizationRule vRule)
                    {
                        OrganizationRules.Add(vRule);
                    }
                }
            }

            return vResult;
        }

        /// <summary>
        /// Watches the document library file. It is replaced by each InitializeWatcher call and
        /// handed to DocumentLibrary.Load.
        /// </summary>
        private FileSystemWatcher myFileSystemWatcher_Library;

        /// <summary>
        /// Raised after an external change to the library file has been reloaded, with a null
        /// sender and null arguments. XmlIgnore keeps this delegate out of the project XML.
        /// </summary>
        [XmlIgnore]
        public EventHandler OnLibraryExternallyModified;

        /// <summary>
        /// Runs when the watched file's last-write time changes. Since no SynchronizingObject is
        /// set, this runs on a thread-pool thread, and subscribers to OnLibraryExternallyModified
        /// are called on that thread too.
        /// </summary>
        private void OnLibraryFileChanged(object aSender, FileSystemEventArgs aE)
        {
            // A single save on disk often raises several Changed events; switching events off
            // during the reload keeps them from starting overlapping reloads.
            myFileSystemWatcher_Library.EnableRaisingEvents = false;

            // File properties may have been modified
            TaskLog vTaskLog = new TaskLog();

            DocumentLibrary vDocumentLibrary = DocumentLibrary;
            if (vDocumentLibrary != null)
            {
                // The library is reloaded from its own FilePath, and the watcher is passed along
                // just as Load does at startup.
                DocumentLibrary vReloadedDocumentLibrary = DocumentLibrary.Load(DocumentLibrary.FilePath, false, vTaskLog, myFileSystemWatcher_Library);

                if (vReloadedDocumentLibrary != null)
                {
                    // The current library instance stays in place: it is updated from the reloaded
                    // one and takes over its Root, so references to DocumentLibrary held elsewhere
                    // remain valid. That is why the new tree is built against the current
                    // instance.
                    vReloadedDocumentLibrary.Root.BuildTree(DocumentLibrary, MetaSchema);

                    DocumentLibrary.Update(vReloadedDocumentLibrary);
                    DocumentLibrary.Root = vReloadedDocumentLibrary.Root;

                    // The event is only raised when a reload produced a library; if Load returns
                    // null, nothing changes and no one is notified.
                    if (OnLibraryExternallyModified != null)
                    {
                        OnLibraryExternallyModified.Invoke(null, null);
                    }
                }
            }

            myFileSystemWatcher_Library.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Disposes any existing watcher. When a document library exists and aFilePath names an
        /// existing file, it watches that single file for last-write changes in its directory; with
        /// an empty path or a missing file, no new watcher is created.
        /// </summary>
        public void InitializeWatcher(string aFilePath)
        {
            if (myFileSystemWatcher_Library != null)
            {
                myFileSystemWatcher_Library.Dispose();
            }

            if (DocumentLibrary != null && !String.IsNullOrEmpty(aFilePath) && File.Exists(aFilePath))
            {
                myFileSystemWatcher_Library = new FileSystemWatcher
                    {
                        Path = Path.GetDirectoryName(aFilePath),
                        Filter = Path.GetFileName(aFilePath),
                        NotifyFilter = NotifyFilters.LastWrite,
                        EnableRaisingEvents = true
                    };

                myFileSystemWatcher_Library.Changed += OnLibraryFileChanged;
            }
        }

        private List<BusinessEntity> myBusinessEntities = new List<BusinessEntity>();

        [XmlArray("businessEntities")]
        [XmlArrayItem("businessEntity")]
        public List<BusinessEntity> BusinessEntities
        {
            get { return myBusinessEntities; }

            set { myBusinessEntities = value; }
        }
        
        /// <summary>
        /// Id and name lookups here, and in the matching groups below, ignore case by comparing
        /// current-culture ToLower results. They skip elements whose Id or Name is null and return
        /// false or null for a null or empty argument. Get returns the first match when several
        /// elements share a key.
        /// </summary>
        public bool HasBusinessEntityWithId(string aId)
        {
            if (String.IsNullOrEmpty(aId))
            {
                return false;
            }

            return myBusinessEntities.Any(aD => aD.Id != null && aD.Id.ToLower() == aId.ToLower());
        }

        public BusinessEntity GetBusinessEntityWithId(string aId)
        {
            if (String.IsNullOrEmpty(aId))
            {
                return null;
            }

            return myBusinessEntities.Where(aD => aD.Id != null && aD.Id.ToLower() == aId.ToLower()).FirstOrDefault();
        }

        public bool HasBusinessEntityWithName(string aName)
        {
            if (String.IsNullOrEmpty(aName))
            {
                return false;
            }

            return myBusinessEntities.Any(aD => aD.Name != null && aD.Name.ToLower() == aName.ToLower());
        }

        public BusinessEntity GetBusinessEntityWithName(string aName)
        {
            if (String.IsNullOrEmpty(aName))
            {
                return null;
            }

            return myBusinessEntities.Where(aD => aD.Name != null && aD.Name.ToLower() == aName.ToLower()).FirstOrDefault();
        }

        /// <summary>
        /// Contains relies on the element's Equals, so unless BusinessEntity overrides it only the
        /// very same instance is refused; another object with an Id or name already in use is still
        /// added. A null argument is ignored.
        /// </summary>
        public void AddBusinessEntity(BusinessEntity aBusinessEntity)
        {
            if (aBusinessEntity != null)
            {
                if (!BusinessEntities.Contains(aBusinessEntity))
                {
                    BusinessEntities.Add(aBusinessEntity);
                }
            }
        }

        /// <summary>
        /// Kind names registered for the project, which AddInformationKindUniqueName keeps unique
        /// without regard to case.
        /// </summary>
        private List<string> myInformationKindUniqueNames = new List<string>();

        [XmlArray("informationKindUniqueNames")]
        [XmlArrayItem("informationKindUniqueName")]
        public List<String> InformationKindUniqueNames
        {
            get { return myInformationKindUniqueNames; }

            set { myInformationKindUniqueNames = value; }
        }

        public bool HasInformationKindWithUniqueName(string aName)
        {
            if (String.IsNullOrEmpty(aName))
            {
                return false;
            }

            return myInformationKindUniqueNames.Any(aD => aD != null && aD.ToLower() == aName.ToLower());
        }

        /// <summary>
        /// Replaces a duplicate rather than skipping it: every entry equal when case is ignored is
        /// removed, and the new spelling is appended. Adding INVOICE to a list holding Invoice
        /// leaves only INVOICE, now at the end.
        /// </summary>
        public void AddInformationKindUniqueName(string aInformationKindUniqueName)
        {
            if (aInformationKindUniqueName != null)
            {
                InformationKindUniqueNames.RemoveAll(aNameToDelete => aNameToDelete != null && aNameToDelete.ToLower() == aInformationKindUniqueName.ToLower());
                InformationKindUniqueNames.Add(aInformationKindUniqueName);
            }
        }

        private List<ConnectionConfiguration> myConnectionConfigurations = new List<ConnectionConfiguration>();

        [XmlArray("connections")]
        [XmlArrayItem("connection")]
        public List<ConnectionConfiguration> ConnectionConfigurations
        {
            get { return myConnectionConfigurations; }
            set { myConnectionConfigurations = value; }
        }

        public bool HasConnectionConfigurationWithId(string aId)
        {
            if (String.IsNullOrEmpty(aId))
            {
                return false;
            }

            return myConnectionConfigurations.Any(aD => aD.Id != null && aD.Id.ToLower() == aId.ToLower());
        }

        public ConnectionConfiguration GetConnectionConfigurationWithId(string aId)
        {
            if (String.IsNullOrEmpty(aId))
            {
                return null;
            }

            return myConnectionConfigurations.Where(aD => aD.Id != null && aD.Id.ToLower() == aId.ToLower()).FirstOrDefault();
        }

        public bool HasConnectionConfigurationWithName(string aName)
        {
            if (String.IsNullOrEmpty(aName))
            {
                return false;
            }

            return myConnectionConfigurations.Any(aD => aD.Name != null && aD.Name.ToLower() == aName.ToLower());
        }

        public ConnectionConfiguration GetConnectionConfigurationWithName(string aName)
        {
            if (String.IsNullOrEmpty(aName))
            {
                return null;
            }

            return myConnectionConfigurations.Where(aD => aD.Name != null && aD.Name.ToLower() == aName.ToLower()).FirstOrDefault();
        }

        /// <summary>
        /// Same instance check as AddBusinessEntity; a null argument is ignored.
        /// </summary>
        public void AddConnectionConfiguration(ConnectionConfiguration aConnectionConfiguration)
        {
            if (aConnectionConfiguration != null)
            {
                if (!ConnectionConfigurations.Contains(aConnectionConfiguration))
                {
                    ConnectionConfigurations.Add(aConnectionConfiguration);
                }
            }
        }

        /// <summary>
        /// Serialized form of DataSchemas. In this class it is filled by UpdateForSaving and read
        /// by UpdateForLoadingBusiness, and the live list is XmlIgnore, so edits to DataSchemas
        /// reach the file only through UpdateForSaving.
        /// </summary>
        [XmlArray("dataSchemas")]
        [XmlArrayItem("dataSchema")]
        public List<InformationReference> _DataSchemas { get; set; }

        private List<BaseDataSchema> myDataSchemas = new List<BaseDataSchema>();

        [XmlIgnore]
        public List<BaseDataSchema> DataSchemas
        {
            get { return myDataSchemas; }
            set { myDataSchemas = value; }
        }

        public bool HasDataSchemaWithId(string aId)
        {
            if (String.IsNullOrEmpty(aId))
            {
                return false;
            }

            return myDataSchemas.Any(aD => aD.Id != null && aD.Id.ToLower() == aId.ToLower());
        }

        public BaseDataSchema GetDataSchemaWithId(string aId)
        {
            if (String.IsNullOrEmpty(aId))
            {
                return null;
            }

            return myDataSchemas.Where(aD => aD.Id != null && aD.Id.ToLower() == aId.ToLower()).FirstOrDefault();
        }

        public bool HasDataSchemaWithName(string aName)
        {
            if (String.IsNullOrEmpty(aName))
            {
                return false;
            }

            return myDataSchemas.Any(aD => aD.Name != null && aD.Name.ToLower() == aName.ToLower());
        }

        public BaseDataSchema GetDataSchemaWithName(string aName)
        {
            if (String.IsNullOrEmpty(aName))
            {
                return null;
            }

            return myDataSchemas.Where(aD => aD.Name != null && aD.Name.ToLower() == aName.ToLower()).FirstOrDefault();
        }

        public void AddDataSchema(BaseDataSchema aSchema)
        {
            if (aSchema != null)
            {
                if (!myDataSchemas.Contains(aSchema))
                {
                    myDataSchemas.Add(aSchema);
                }
            }
        }

        /// <summary>
        /// Not part of the project XML. Save writes it to the .dlb file next to the project, and
        /// Load replaces this default instance with the one read from there.
        /// </summary>
        private DocumentLibrary myDocumentLibrary = new DocumentLibrary();

        [XmlIgnore]
        public DocumentLibrary DocumentLibrary
        {
            get { return myDocumentLibrary; }
            set { myDocumentLibrary = value; }
        }

        /// <summary>
        /// Master data elements are the Attributes of this detail; MergeModule replaces the whole
        /// detail with a clone of the module's.
        /// </summary>
        private ObjectDetail myMasterDataDetail = new ObjectDetail();

        [XmlElement("masterDataDetail")]
        public ObjectDetail MasterDataDetail
        {
            get { return myMasterDataDetail; }
            set { myMasterDataDetail = value; }
        }

        /// <summary>
        /// Compares with ==, an ordinal, case-sensitive match. A null aId therefore matches an
        /// attribute whose Id is null, and an empty aId is searched for like any other value.
        /// </summary>
        public bool HasMasterDataElementWithId(string aId)
        {
            bool vResult = false;
            foreach (ObjectAttribute vElement in MasterDataDetail.Attributes)
            {
                if (vElement.Id == aId)
                {
                    vResult = true;
                    break;
                }
            }

            return vResult;
        }

        /// <summary>
        /// Matches ignoring case and returns the first attribute found. A null aId returns null,
        /// and attributes with a null Id are skipped.
        /// </summary>
        public ObjectAttribute GetMasterDataElementWithId(string aId)
        {
            ObjectAttribute vResult = null;

            if (aId == null)
            {
                return null;
            }

            foreach (ObjectAttribute vElement in MasterDataDetail.Attributes)
            {
                if (vElement.Id == null || vElement.Id.ToLower() != aId.ToLower())
                {
                    continue;
                }

                vResult = vElement;
                break;
            }

            return vResult;
        }

        /// <summary>
        /// A null argument, or an instance already in Attributes, is ignored.
        /// </summary>
        public void AddMasterDataElement(ObjectAttribute aMasterDataElement)
        {
            if (aMasterDataElement != null)
            {
                if (!MasterDataDetail.Attributes.Contains(aMasterDataElement))
                {
                    MasterDataDetail.Attributes.Add(aMasterDataElement);
                }
            }
        }

        /// <summary>
        /// Serialized with the project. UpdateForLoading builds its tree, and
        /// GetCloneWithNoRestrictedObjects gives the clone this same instance instead of a filtered
        /// copy.
        /// </summary>
        private MetaSchema myMetaSchema = new MetaSchema();

        [XmlElement("metaSchema")]
        public MetaSchema MetaSchema
        {
            get { return myMetaSchema; }
            set { myMetaSchema = value; }
        }

        /// <summary>
        /// Plays the same role for OrganizationRules that _DataSchemas plays for DataSchemas. It
        /// stays null when the file has no such element, a case UpdateForLoadingBusiness allows
        /// for.
        /// </summary>
        [XmlArray("organizationRules")]
        [XmlArrayItem("organizationRule")]
        public List<InformationReference> _OrganizationRules { get; set; }

        private List<OperationRuleSet_OrganizationRule> myOrganizationRules = new List<OperationRuleSet_OrganizationRule>();

        [XmlIgnore]
        public List<OperationRuleSet_OrganizationRule> OrganizationRules
        {
            get { return myOrganizationRules; }
            set { myOrganizationRules = value; }
        }

        public bool HasOrganizationRuleWithId(string aId)
        {
            if (String.IsNullOrEmpty(aId))
            {
                return false;
            }

            return myOrganizationRules.Any(aD => aD.Id != null && aD.Id.ToLower() == aId.ToLower());
        }

        public OperationRuleSet_OrganizationRule GetOrganizationRuleWithId(string aId)
        {
            if (String.IsNullOrEmpty(aId))
            {
                return null;
            }

            return myOrganizationRules.Where(aD => aD.Id != null && aD.Id.ToLower() == aId.ToLower()).FirstOrDefault();
        }

        public bool HasOrganizationRuleWithName(string aName)
        {
            if (String.IsNullOrEmpty(aName))
            {
                return false;
            }

            return myOrganizationRules.Any(aD => aD.Name != null && aD.Name.ToLower() == aName.ToLower());
        }

        public OperationRuleSet_OrganizationRule GetOrganizationRuleWithName(string aName)
        {
            if (String.IsNullOrEmpty(aName))
            {
                return null;
            }

            return myOrganizationRules.Where(aD => aD.Name != null && aD.Name.ToLower() == aName.ToLower()).FirstOrDefault();
        }

        public void AddOrganizationRule(OperationRuleSet_OrganizationRule aOrganizationRule)
        {
            if (aOrganizationRule != null)
            {
                if (!myOrganizationRules.Contains(aOrganizationRule))
                {
                    myOrganizationRules.Add(aOrganizationRule);
                }
            }
        }

        private List<BusinessRole> myBusinessRoles = new List<BusinessRole>();

        [XmlArray("businessRoles")]
        [XmlArrayItem("businessRole")]
        public List<BusinessRole> BusinessRoles
        {
            get { return myBusinessRoles; }
            set { myBusinessRoles = value; }
        }

        public bool HasBusinessRoleWithId(string aId)
        {
            if (String.IsNullOrEmpty(aId))
            {
                return false;
            }

            return myBusinessRoles.Any(aR => aR.Id != null && aR.Id.ToLower() == aId.ToLower());
        }

        /// <summary>
        /// Returns the first role flagged IsDefault, or null when none is; nothing here stops
        /// several roles from being flagged.
        /// </summary>
        public BusinessRole GetDefaultBusinessRole()
        {
            return myBusinessRoles.Where(aR => aR.IsDefault).FirstOrDefault();
        }

        public BusinessRole GetBusinessRoleWithId(string aId)
        {
            if (String.IsNullOrEmpty(aId))
            {
                return null;
            }

            return myBusinessRoles.Where(aR => aR.Id != null && aR.Id.ToLower() == aId.ToLower()).FirstOrDefault();
        }

        public bool HasBusinessRoleWithName(string aName)
        {
            if (String.IsNullOrEmpty(aName))
            {
                return false;
            }

            return myBusinessRoles.Any(aR => aR.Name != null && aR.Name.ToLower() == aName.ToLower());
        }

        public BusinessRole GetBusinessRoleWithName(string aName)
        {
            if (String.IsNullOrEmpty(aName))
            {
                return null;
            }

            return myBusinessRoles.Where(aR => aR.Name != null && aR.Name.ToLower() == aName.ToLower()).FirstOrDefault();
        }

        public void AddBusinessRole(BusinessRole aBusinessRole)
        {
            if (aBusinessRole != null)
            {
                if (!BusinessRoles.Contains(aBusinessRole))
                {
                    BusinessRoles.Add(aBusinessRole);
                }
            }
        }

        /// <summary>
        /// Rebuilds both serialized reference lists from the live lists each time, so objects
        /// removed since the last save are dropped from the file. Each object is stored as its own
        /// XML string, with its kind name lowercased, or empty when it has none, as the DataType
        /// that UpdateForLoadingBusiness later resolves. Save calls this on its filtered clone, not
        /// on this instance.
        /// </summary>
        public override void UpdateForSaving()
        {
            base.UpdateForSaving();

            _DataSchemas = new List<InformationReference>();

            foreach (BaseDataSchema vSchema in DataSchemas)
            {
                _DataSchemas.Add(
                    new InformationReference
                    { 
                        SourceKind = InformationReferenceSourceKind.XmlString,
                        DataType = vSchema.InformationKindUniqueName == null ? "" : vSchema.InformationKindUniqueName.ToLower(),
                        DataString = vSchema.ToXml()
                    });
            }

            _OrganizationRules = new List<InformationReference>();

            foreach (OperationRuleSet_OrganizationRule vRule in OrganizationRules)
            {
                _OrganizationRules.Add(
                    new InformationReference
                    {
                        SourceKind = InformationReferenceSourceKind.XmlString,
                        DataType = vRule.InformationKindUniqueName == null ? "" : vRule.InformationKindUniqueName.ToLower(),
                        DataString = vRule.ToXml()
                    });
            }
        }

        /// <summary>
        /// Folds a module project into this one after the base merge. A module that is not a
        /// BpmProject_Ecm gets only the base merge.
        /// </summary>
        public override void MergeModule(BpmProject aModuleProject)
        {
            base.MergeModule(aModuleProject);

            BpmProject_Ecm vModuleProject = aModuleProject as BpmProject_Ecm;

            if (vModuleProject == null)
            {
                return;
            }

            // Collections are concatenated without removing duplicates: 2 entities here and 3 in
            // the module give 5, even if two share an Id. The same holds for roles, kind names,
            // connections, data schemas and organization rules.
            BusinessEntities = new List<BusinessEntity>(BusinessEntities.Concat(vModuleProject.BusinessEntities));
            BusinessRoles = new List<BusinessRole>(BusinessRoles.Concat(vModuleProject.BusinessRoles));
            InformationKindUniqueNames = new List<string>(InformationKindUniqueNames.Concat(vModuleProject.InformationKindUniqueNames));
            ConnectionConfigurations = new List<ConnectionConfiguration>(ConnectionConfigurations.Concat(vModuleProject.ConnectionConfigurations));
            DataSchemas = new List<BaseDataSchema>(DataSchemas.Concat(vModuleProject.DataSchemas));

            // Master data, option detail and the settings below are not merged but replaced by the
            // module's values, as cloned details or new lists over the module's elements.
            ObjectDetail vMasterDataDetail = vModuleProject.MasterDataDetail.Clone();

            MasterDataDetail = vMasterDataDetail;
            OptionDetail = vModuleProject.OptionDetail.Clone();
            OrganizationRules = new List<OperationRuleSet_OrganizationRule>(OrganizationRules.Concat(vModuleProject.OrganizationRules));
            BusinessLibraryReferences = new List<ExtensionReference>(vModuleProject.BusinessLibraryReferences);
            OwnerDomainId = vModuleProject.OwnerDomainId;

            RegistrationModes = new List<string>(vModuleProject.RegistrationModes);
            Limitations = new List<ProductLimitation>(vModuleProject.Limitations);
            InformationMessages = new List<AutomaticMessage>(vModuleProject.InformationMessages);
            DisplayElements = new List<BaseObject>(vModuleProject.DisplayElements);
            
            IsExpirable = vModuleProject.IsExpirable;
            ExpirationDate = vModuleProject.ExpirationDate;
        }

        /// <summary>
        /// Builds the copy that Save writes: it has the same Id, and each collection is filtered to
        /// entries whose IsLocked is false. Kind names are copied in full, and DocumentLibrary and
        /// MetaSchema are the same instances as in this project, not filtered copies.
        /// </summary>
        public BpmProject GetCloneWithNoRestrictedObjects()
        {
            BpmProject_Ecm vProjectResult = Clone();

            vProjectResult.Id = Id;
            vProjectResult.Actions = new List<BpmAction>(Actions.Where(aAction => aAction.IsLocked == false));
            vProjectResult.BusinessEntities = new List<BusinessEntity>(BusinessEntities.Where(aAction => aAction.IsLocked == false));
            vProjectResult.BusinessRoles = new List<BusinessRole>(BusinessRoles.Where(aAction => aAction.IsLocked == false));
            vProjectResult.ConnectionConfigurations = new List<ConnectionConfiguration>(ConnectionConfigurations.Where(aAction => aAction.IsLocked == false));
            vProjectResult.InformationKindUniqueNames = new List<String>(InformationKindUniqueNames);
            vProjectResult.DataSchemas = new List<BaseDataSchema>(DataSchemas.Where(aAction => aAction.IsLocked == false));
            vProjectResult.DocumentLibrary = DocumentLibrary;
            // The clone's own MasterDataDetail receives only the filtered attributes; its other
            // settings keep the defaults of a new ObjectDetail.
            vProjectResult.MasterDataDetail.Attributes = new List<ObjectAttribute>(MasterDataDetail.Attributes.Where(aAction => aAction.IsLocked == false));

            vProjectResult.MetaSchema = MetaSchema;
            vProjectResult.OrganizationRules = new List<OperationRuleSet_OrganizationRule>(OrganizationRules.Where(aAction => aAction.IsLocked == false));

            return vProjectResult;
        }

        /// <summary>
        /// Applies private visibility, with the extra flag set, to every data schema, business
        /// entity, role, action and connection and to the meta schema and document library. Master
        /// data attributes and organization rules are left as they are.
        /// </summary>
        public void Restrict()
        {
            foreach (BaseDataSchema vSchema in DataSchemas)
            {
                vSchema.ApplyVisibility(ObjectVisibility.Private, true);
            }

            foreach (BusinessEntity vEntity in BusinessEntities)
            {
                vEntity.ApplyVisibility(ObjectVisibility.Private, true);
            }

            foreach (BusinessRole vRole in BusinessRoles)
            {
                vRole.ApplyVisibility(ObjectVisibility.Private, true);
            }

            MetaSchema.ApplyVisibility(ObjectVisibility.Private, true);
            DocumentLibrary.ApplyVisibility(ObjectVisibility.Private, true);

            foreach (BpmAction vAction in Actions)
            {
                vAction.ApplyVisibility(ObjectVisibility.Private, true);
            }
            foreach (ConnectionConfiguration vConnection in ConnectionConfigurations)
            {
                vConnection.ApplyVisibility(ObjectVisibility.Private, true);
            }
        }

        /// <summary>
        /// After the base lock, calls Lock(true) on data schemas, business entities, roles, the
        /// meta schema, the document library and connections. Master data attributes and
        /// organization rules are not locked here. Save writes only objects whose IsLocked is
        /// false.
        /// </summary>
        public override void Lock()
        {
            base.Lock();

            foreach (BaseDataSchema vSchema in DataSchemas)
            {
                vSchema.Lock(true);
            }

            foreach (BusinessEntity vEntity in BusinessEntities)
            {
                vEntity.Lock(true);
            }

            foreach (BusinessRole vRole in BusinessRoles)
            {
                vRole.Lock(true);
            }

            MetaSchema.Lock(true);
            DocumentLibrary.Lock(true);

            foreach (ConnectionConfiguration vConnection in ConnectionConfigurations)
            {
                vConnection.Lock(true);
            }
        }

        /// <summary>
        /// Writes the project to aFilePath, or to the current FilePath when none is given, and
        /// returns a log instead of throwing. With neither path available, it returns an empty log
        /// and writes nothing.
        /// </summary>
        public override TaskLog Save(String aFilePath = null, bool aIsSaveLogged = true)
        {
            TaskLog vTaskLog = new TaskLog();
            // Built from the current FilePath before any move, by plain concatenation, so
            // CurrentFolderPath must end with a separator: folder C:\P\abc\ and file abc.mlp give
            // C:\P\abc\abc_bkp.mlp.
            string vBackupFilePath = CurrentFolderPath + Path.GetFileNameWithoutExtension(FilePath) + "_bkp.mlp";
            StreamWriter vStreamWriter = null;

            string vLastFilePath = FilePath ?? "";
            string vNewFilePath = aFilePath ?? FilePath;

            if (String.IsNullOrEmpty(vNewFilePath))
            {
                return vTaskLog;
            }

            try
            {
                // Project folder must have changed
                if (vLastFilePath.ToLower() != vNewFilePath.ToLower())
                {
                    // Paths are compared ignoring case, so a change of case alone does not trigger
                    // Move. The results of moving to the new folder go into the same log.
                    vTaskLog.AddTaskResults(Move(Path.GetDirectoryName(vNewFilePath)));
                }

                // Any other extension gets .mlp appended: D:\p\x becomes D:\p\x.mlp, while
                // D:\p\x.MLP is kept because the check lowercases first.
                if (vNewFilePath != null && Path.GetExtension(vNewFilePath.ToLower()) != ".mlp")
                {
                    vNewFilePath += ".mlp";
                }

                // An old backup is cleared first because File.Copy without an overwrite flag
                // throws when the target exists. A backup is only made when a file is already at
                // the target.
                RepositoryConnectionManager_FileLocal.DeleteFile(vBackupFilePath);

                if (File.Exists(vNewFilePath))
                {
                    File.Copy(vNewFilePath, vBackupFilePath);
                }

                ResetFolders();

                // The live project is not serialized. A clone without locked objects is prepared
                // and written instead, so this instance's _DataSchemas and _OrganizationRules stay
                // as they were.
                BpmProject vProject = GetCloneWithNoRestrictedObjects();

                vProject.UpdateForSaving();

                // The serializer is built for the clone's runtime type, and the target file is
                // overwritten as UTF-8.
                XmlSerializer vXmlSerializer = new XmlSerializer(vProject.GetType());
                vStreamWriter = new StreamWriter(vNewFilePath, false, Encoding.UTF8);
                vXmlSerializer.Serialize(vStreamWriter, vProject);
                vStreamWriter.Close();

                if (DocumentLibrary != null)
                {
                    // The library file takes the project file's name with a .dlb extension, in
                    // CurrentFolderPath. The watcher is recreated on it after it has been written.
                    string vDocumentLibraryFilePath = CurrentFolderPath + Path.GetFileNameWithoutExtension(vNewFilePath) + ".dlb";
                    DocumentLibrary.Save(vDocumentLibraryFilePath);

                    InitializeWatcher(vDocumentLibraryFilePath);
                }

                // Reaching this line means both files were written, so the backup is no longer
                // needed.
                RepositoryConnectionManager_FileLocal.DeleteFile(vBackupFilePath);

                // With aIsSaveLogged false, the file is written but FilePath and LastSaveDate stay
                // as they were.
                if (aIsSaveLogged)
                {
                    FilePath = vNewFilePath;
                    LastSaveDate = DateTime.Now;
                }
            }
            catch (Exception vExcept)
            {
                // Failures, including those from Move and from the library save, are logged with
                // very high criticality rather than rethrown.
                vTaskLog.AddTaskException(vExcept, TaskResult.TaskResultCriticality.VeryHigh, "sydeVan");

                if (vStreamWriter != null)
                {
                    vStreamWriter.Close();
                }
                // Only a file that was being written is removed; a failure before writing leaves it
                // as it was.
                if (vStreamWriter != null)
                    RepositoryConnectionManager_FileLocal.DeleteFile(vNewFilePath);
                try
                {
                    // The backup is put back only when no file remains at the target. If the
                    // restore itself fails, the error is swallowed and the backup stays on disk.
                    if (!File.Exists(vNewFilePath) && File.Exists(vBackupFilePath))
                    {
                        File.Copy(vBackupFilePath, vNewFilePath);

                        if (File.Exists(vNewFilePath))
                        {
                            File.Delete(vBackupFilePath);
                        }
                    }
                }
                catch
                {
                }
            }
            finally
            {
                // Closing again after the earlier Close calls does no harm; a closed StreamWriter
                // can be closed repeatedly.
                if (vStreamWriter != null)
                {
                    vStreamWriter.Close();
                }
            }

            return vTaskLog;
        }

        /// <summary>
        /// Reads a project file, optionally validating it against the XSD embedded in the executing
        /// assembly and optionally decrypting it, then attaches its document library. Errors go to
        /// aLoadTaskLog, and callers should check it rather than rely on a null result, since an
        /// exception after deserialization still returns the partly prepared object.
        /// </summary>
        public static BpmProject_Ecm Load(
            string aFilePath,
            bool aIsCheckXml,
            TaskLog aLoadTaskLog,
            string aPrivateKey = null,
            string aPrivateKeyIV = null)
        {
            BpmProject_Ecm vResult = null;

            StreamReader vStreamReader = null;
            BinaryReader vReader = null;
            MemoryStream vEncrypedStream = null;

            try
            {
                string vFilePath = aFilePath;

                if (aIsCheckXml)
                {
                    XDocument vXDocument;
                    // DTDs are ignored and no resolver is set, so parsing fetches no external
                    // resources.
                    XmlReaderSettings vXmlReaderSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                    using (XmlReader vXmlReader = XmlReader.Create(vFilePath, vXmlReaderSettings))
                    {
                        vXDocument = XDocument.Load(vXmlReader);
                    }

                    XmlSchemaSet vXmlSchemaSet = null;

                    vXmlSchemaSet = XsdLoader.LoadXmlSchemaSet(vXmlSchemaSet,
                        Assembly.GetExecutingAssembly(),
                        new List<string> { "sydeVan.data.xsd.BpmProject_Ecm.xsd" });

                    // Each validation problem is added to the log as an error; validation does not
                    // stop at the first one.
                    vXDocument.Validate(vXmlSchemaSet, (aSender, aE) => aLoadTaskLog.AddTaskError("File '" + vFilePath + "' not valid.", TaskResult.TaskResultCriticality.VeryHigh, "", aE.Message));
                }

                // This test also sees entries the caller put in aLoadTaskLog before the call, so a
                // log that already holds an error makes Load return null without deserializing.
                if (!aLoadTaskLog.HasTaskErrorsOrExceptions())
                {
                    // Load data collection
                    XmlSerializer vXmlSerializer = new XmlSerializer(typeof(BpmProject_Ecm));

                    // Key and IV must both be non-empty to take the encrypted path; if either is
                    // missing, the file is read as plain UTF-8 XML.
                    if (String.IsNullOrEmpty(aPrivateKey) || String.IsNullOrEmpty(aPrivateKeyIV))
                    {
                        vStreamReader = new StreamReader(vFilePath, Encoding.UTF8);
                        vResult = vXmlSerializer.Deserialize(XmlReader.Create(vStreamReader)) as BpmProject_Ecm;
                    }
                    else
                    {
                        // The whole file is copied into memory, decrypted with the given key and
                        // IV, decoded as UTF-8, and deserialized from the resulting string.
                        vReader = new BinaryReader(File.Open(vFilePath, FileMode.Open), Encoding.UTF8);

                        vEncrypedStream = new MemoryStream();
                        vReader.BaseStream.CopyTo(vEncrypedStream);

                        byte[] vEncryptedData = vEncrypedStream.ToArray();

                        byte[] vData = EncryptionHelper.DecryptData(aPrivateKey, aPrivateKeyIV, vEncryptedData);

                        string vXmlString = Encoding.UTF8.GetString(vData);
                        StringReader vStringReader = new StringReader(vXmlString);

                        vResult = vXmlSerializer.Deserialize(vStringReader) as BpmProject_Ecm;
                    }

                    // The path the file was read from becomes the project's FilePath.
                    vResult.FilePath = vFilePath;
                    vResult.ResetFolders();

                    // document library
                    string vDocumentLibraryFilePath = Path.GetDirectoryName(vFilePath) + @"\" + Path.GetFileNameWithoutExtension(vFilePath) + ".dlb";

                    // The .dlb path is the project path with its extension changed, so
                    // C:\P\abc\abc.mlp gives C:\P\abc\abc.dlb. The watcher is set up before the
                    // library is loaded, which passes InitializeWatcher's null check because the
                    // field initializer's default DocumentLibrary is still in place. The new
                    // watcher is then handed to DocumentLibrary.Load.
                    vResult.InitializeWatcher(vDocumentLibraryFilePath);
                    vResult.DocumentLibrary = DocumentLibrary.Load(vDocumentLibraryFilePath, false, aLoadTaskLog, vResult.myFileSystemWatcher_Library);

                    // LastSaveDate records the load time, not when the file was written.
                    vResult.LastSaveDate = DateTime.Now;
                }
            }
            catch (Exception vExcept)
            {
                // Exceptions are logged instead of thrown; the readers are closed in finally
                // either way.
                aLoadTaskLog.AddTaskException(vExcept, TaskResult.TaskResultCriticality.VeryHigh, "");
            }
            finally
            {
                if (vStreamReader != null)
                {
                    vStreamReader.Close(); 
                }
                if (vReader != null)
                {
                    vReader.Close();
                }
                if (vEncrypedStream != null)
                {
                    vEncrypedStream.Close();
                }
            }

            return vResult;
        }
    }
}
