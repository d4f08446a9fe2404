/*
 * Models one node of a document library tree. Each folder owns observable collections of sub
 * folders and documents, a back link to its parent, and a meta object group that limits which
 * groups and meta objects its children may take. Only ids and child collections are written to
 * XML, so BuildTree must be run on the root after a load before path, descendant or meta object
 * queries give correct answers. Visibility, lock and unlock walk the same tree recursively.
 */
namespace pbl_bizLibEcm_blb.classes.documents {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;

    using raldelio.business.entities;
    using raldelio.data.objects;

    using pbl_bizLibEcm_blb.classes.schema;

    /// <summary>
    /// A folder of a DocumentLibrary: sub folders and documents, serialized with the library. The
    /// parent links and the meta object are not serialized; BuildTree sets them again after a load.
    /// </summary>
    [Serializable]
    [XmlRoot("documentFolder", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
    [XmlType("DocumentFolder", Namespace="http://www.w3.org/2001/dkm.xsd")]
    public class DocumentFolder : BaseObject, INotifyPropertyChanged {
        #region Fields
        /// <summary>
        /// Null after a load until the parent's BuildTree or AddSubFolder sets it again.
        /// </summary>
        private DocumentFolder myParent = null;
        private MetaObjectGroup myMetaObject = null;
        /// <summary>
        /// The MetaObject setter keeps this id in step, but setting the id directly does not change
        /// MetaObject.
        /// </summary>
        private string myMetaObjectId;
        private ObservableCollection<DocumentFolder> mySubFolders = new ObservableCollection<DocumentFolder>();
        private ObservableCollection<Document> myDocuments = new ObservableCollection<Document>();
        #endregion Fields

        #region Properties
        [XmlIgnore]
        public DocumentFolder Parent {
            get { return this.myParent; }
            set {
                if (this.myParent != value) {
                    this.myParent = value;
                    this.RaizePropertyChanged("Parent");
                }
            }
        }

        [XmlIgnore]
        public MetaObjectGroup MetaObject {
            get { return this.myMetaObject; }
            set {
                // There is no equality check, so every assignment raises PropertyChanged, and
                // assigning null clears MetaObjectId too.
                this.myMetaObject = value;
                this.MetaObjectId = (value != null ? value.Id : null);
                this.RaizePropertyChanged("MetaObject");
            }
        }

        [XmlElement("metaObjectId")]
        public string MetaObjectId {
            get { return this.myMetaObjectId; }
            set { this.myMetaObjectId = value; }
        }

        [XmlArray("subFolders")]
        [XmlArrayItem("subFolder")]
        public ObservableCollection<DocumentFolder> SubFolders {
            get { return this.mySubFolders; }
            set { this.mySubFolders = value; }
        }

        [XmlArray("documents")]
        [XmlArrayItem("document")]
        public ObservableCollection<Document> Documents {
            get { return this.myDocuments; }
            set { this.myDocuments = value; }
        }

        /// <summary>
        /// The sub folders, then the documents.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<object> SubObjects {
            get { return this.SubFolders.Cast<object>().Concat(this.Documents); }
        }
        #endregion Properties

        #region Constructors
        public DocumentFolder() : base("Folder_", BasicBusinessEntity.DocumentFolder) {
        }
        #endregion Constructors

        #region Methodes
        public void AddSubFolder(DocumentFolder aDocumentFolder) {
            if (aDocumentFolder == null)
                return;

            // The parent is set before the duplicate check, so re-adding a listed folder only
            // refreshes its link. A folder still listed under another parent stays in that
            // parent's SubFolders.
            aDocumentFolder.Parent = this;
            if (!this.SubFolders.Contains(aDocumentFolder))
                this.SubFolders.Add(aDocumentFolder);
        }

        public bool RemoveSubFolder(DocumentFolder aDocumentFolder) {
            // Returns false, and leaves the parent link untouched, when the folder was not a sub
            // folder of this one.
            if ((aDocumentFolder == null) || !this.SubFolders.Remove(aDocumentFolder))
                return false;

            aDocumentFolder.Parent = null;
            return true;
        }

        /// <summary>
        /// Deep copy under a new id, with copies of the sub folders and documents. The copy points
        /// at aParentDocumentFolder but is not added to it.
        /// </summary>
        public DocumentFolder Clone(DocumentFolder aParentDocumentFolder) {
            DocumentFolder lClone = new DocumentFolder();
            lClone.Name = this.Name;
            // Title and Description must be non-null here, since each is copied through its own
            // Clone.
            lClone.Title = this.Title.Clone();
            lClone.Description = this.Description.Clone();
            lClone.MetaObject = this.MetaObject;
            // Set after MetaObject, whose setter writes the group's id or null. This keeps the
            // saved id when the source tree was never built and MetaObject is still null.
            lClone.MetaObjectId = this.MetaObjectId;
            lClone.Parent = aParentDocumentFolder;

            // Each sub folder copy gets lClone as its parent through its own Clone, which does not
            // add it anywhere, so it is added here.
            foreach (DocumentFolder lSubFolder in this.SubFolders)
                lClone.SubFolders.Add(lSubFolder.Clone(lClone));

            foreach (Document lDocument in this.Documents) {
                Document lDocumentClone = lDocument.Clone();
                lDocumentClone.Folder = lClone;
                lClone.Documents.Add(lDocumentClone);
            }

            return lClone;
        }

        /// <summary>
        /// Walks up the parent links, so the answer is right only once the links are restored. A
        /// folder is not its own descendant, and a null argument gives false.
        /// </summary>
        public bool IsDescendantOf(DocumentFolder aDocumentFolder) {
            DocumentFolder lParent = this.Parent;
            while (lParent != null) {
                if (lParent == aDocumentFolder)
                    return true;
                lParent = lParent.Parent;
            }
            return false;
        }

        /// <summary>
        /// The meta object groups a sub folder of this folder may take, from this folder's meta
        /// object and those of every super folder. A null entry means a folder without group is
        /// allowed.
        /// </summary>
        public List<MetaObjectGroup> GetSubMetaObjectGroups() {
            List<MetaObjectGroup> lResult = new List<MetaObjectGroup>();

            // Walks from this folder up to the root, nearest first. A folder with no group, or
            // with a group allowing generic sub groups, adds a single null entry. Each group-typed
            // sub meta object is added once.
            for (DocumentFolder lFolder = this; lFolder != null; lFolder = lFolder.Parent) {
                if ((lFolder.MetaObject == null) || lFolder.MetaObject.DoesAllowGenericSubGroups) {
                    if (!lResult.Contains(null))
                        lResult.Add(null);
                }

                if (lFolder.MetaObject == null)
                    continue;

                foreach (MetaObject lSubMetaObject in lFolder.MetaObject.SubMetaObjects)
                    if ((lSubMetaObject is MetaObjectGroup) && !lResult.Contains(lSubMetaObject))
                        lResult.Add((MetaObjectGroup)lSubMetaObject);
            }

            return lResult;
        }

        /// <summary>
        /// The meta objects a document of this folder may take (see Document.GetSubMetaObjects).
        /// </summary>
        public List<MetaObject> GetSubMetaObjects() {
            // Builds a temporary Document whose Folder is this folder and returns that document's
            // answer, so folders and documents follow one rule.
            return new Document() { Folder = this }.GetSubMetaObjects();
        }

        /// <summary>
        /// Links the folder to aMetaObjectGroup and takes its title for aVariantId.
        /// </summary>
        public void UpdateMetaObject(MetaObjectGroup aMetaObjectGroup, String aVariantId = "*") {
            // The MetaObject setter also rewrites MetaObjectId. A null group clears both and
            // leaves the title as it is.
            this.MetaObject = aMetaObjectGroup;

            if (aMetaObjectGroup != null)
                this.Title.AddValue(aVariantId, aMetaObjectGroup.GetTitleLabel(aVariantId, "*"));
        }

        /// <summary>
        /// After a load: sets the parent links, the documents' folders and the meta objects from
        /// their saved ids, through the whole tree.
        /// </summary>
        public void BuildTree(DocumentLibrary aDocumentLibrary, MetaSchema aMetaSchema) {
            // Without a schema only the structural links are restored. An id that matches nothing,
            // or a folder id naming a meta object that is not a group, leaves the current meta
            // object in place.
            if (aMetaSchema != null) {
                MetaObjectGroup lMetaObjectGroup = aMetaSchema.GetMetaObjectWithId(this.MetaObjectId) as MetaObjectGroup;
                if (lMetaObjectGroup != null)
                    this.MetaObject = lMetaObjectGroup;
            }

            foreach (Document lDocument in this.Documents) {
                lDocument.Folder = this;
                if (aMetaSchema != null) {
                    MetaObject lMetaObject = aMetaSchema.GetMetaObjectWithId(lDocument.MetaObjectId);
                    if (lMetaObject != null)
                        lDocument.MetaObject = lMetaObject;
                }
            }

            // Recursion goes depth first, so one call on the root rebuilds the whole tree.
            foreach (DocumentFolder lSubFolder in this.SubFolders) {
                lSubFolder.Parent = this;
                lSubFolder.BuildTree(aDocumentLibrary, aMetaSchema);
            }
        }

        /// <summary>
        /// The titles from the root down to this folder, each followed by aSeparator ("\" when
        /// null), e.g. "Root\Reports\".
        /// </summary>
        public String GetPath(String aVariantName = "*", String aDefaultVariantName = "*", String aSeparator = null) {
            if (aSeparator == null)
                aSeparator = "\\";

            // Prepends the parent's path recursively. With separator "/" and titles A over B, B's
            // path is "A/" + "B/" = "A/B/".
            String lPath = this.GetTitleLabel(aVariantName, aDefaultVariantName) + aSeparator;
            if (this.Parent != null)
                lPath = this.Parent.GetPath(aVariantName, aDefaultVariantName, aSeparator) + lPath;

            return lPath;
        }

        public override void ApplyVisibility(ObjectVisibility aObjectVisibility, bool aIsRecursive = true) {
            // After the base call, and only when aIsRecursive is true, the same visibility goes to
            // every sub folder and then every document, each passing it further down.
            base.ApplyVisibility(aObjectVisibility, aIsRecursive);
            if (!aIsRecursive)
                return;

            foreach (DocumentFolder lSubFolder in this.SubFolders)
                lSubFolder.ApplyVisibility(aObjectVisibility, aIsRecursive);
            foreach (Document lDocument in this.Documents)
                lDocument.ApplyVisibility(aObjectVisibility, aIsRecursive);
        }

        public override void Lock(bool aIsRecursive = true) {
            // The same pattern applies: base first, then each sub folder, then each document.
            base.Lock(aIsRecursive);
            if (!aIsRecursive)
                return;

            foreach (DocumentFolder lSubFolder in this.SubFolders)
                lSubFolder.Lock(aIsRecursive);
            foreach (Document lDocument in this.Documents)
                lDocument.Lock(aIsRecursive);
        }

        public override void Unlock(bool aIsRecursive = true) {
            base.Unlock(aIsRecursive);
            if (!aIsRecursive)
                return;

            foreach (DocumentFolder lSubFolder in this.SubFolders)
                lSubFolder.Unlock(aIsRecursive);
            foreach (Document lDocument in this.Documents)
                lDocument.Unlock(aIsRecursive);
        }

        protected void RaizePropertyChanged(string aPropertyName) {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(aPropertyName));
        }
        #endregion Methodes

        /// <summary>
        /// In this class only the Parent and MetaObject setters raise it. Changes to SubFolders,
        /// Documents or MetaObjectId do not.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
