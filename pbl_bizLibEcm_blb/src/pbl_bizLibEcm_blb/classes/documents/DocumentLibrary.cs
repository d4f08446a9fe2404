/*
 * Holds a document library as a tree of DocumentFolder objects under one Root and stores the whole
 * tree as one XML file through XmlSerializer. The lookup methods search the tree depth-first. The
 * create, add, copy, duplicate, move and delete methods change the links between folders and
 * documents, then call Save unless told not to. Each batch method passes false for the save flag
 * to the single-item method it loops over and saves once at the end, so a batch writes the file
 * one time. Load builds an instance from a file, can first check it against an XSD, and hands the
 * instance the FileSystemWatcher that Save pauses while it writes.
 */
namespace pbl_bizLibEcm_blb.classes.documents {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using raldelio.business.entities;
    using raldelio.data.objects;
    using raldelio.system.tracking;
    using raldelio.data.serialization;
    using cor_bizLibStandard_blb.connectionKinds.fileLocal;

    using pbl_bizLibEcm_blb.classes.schema;
    using pbl_bizLibEcm_blb.classes.documents;

    /// <summary>
    /// The XmlRoot and XmlType attributes fix the element name and namespace that Save writes and
    /// Load expects; XmlSerializer rejects a file whose root element has another name or namespace.
    /// </summary>
    [Serializable]
    [XmlRoot("documentLibrary", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
    [XmlType("DocumentLibrary", Namespace="http://www.w3.org/2001/dkm.xsd")]
    public class DocumentLibrary : BaseObject, INotifyPropertyChanged {
        #region Fields
        /// <summary>
        /// Set only by Load. Save turns off its events while writing and then restores their
        /// earlier state; when this is null, both steps are skipped.
        /// </summary>
        private FileSystemWatcher myFileSystemWatcher;
        private DocumentFolder myRootDocumentFolder = null;
        /// <summary>
        /// Read only by ApplyVisibility, Lock and Unlock, each of which skips it when it is null.
        /// </summary>
        private ObservableCollection<Document>  myDocuments = null;
        /// <summary>
        /// Backing delegate for the PropertyChanged event; the custom add and remove accessors
        /// update it with a compare-and-swap loop.
        /// </summary>
        private PropertyChangedEventHandler myPropertyChanged;

        private string myVersion;        
        /// <summary>
        /// FilePath is marked XmlIgnore, so the path is never written into the file. Load sets it
        /// to the path it read, and a successful Save sets it to the path it wrote.
        /// </summary>
        private String filePath = null;
        #endregion Fields
        
        #region Properties
        /// <summary>
        /// Written as the version element; nothing else in this class reads or sets it.
        /// </summary>
        [XmlElement("version")]
        public string Version {
            get { return this.myVersion; }
            set { this.myVersion = value; }
        }        

        [XmlIgnore]
        public string FilePath {
            get { return this.filePath; }
            set { this.filePath = value; }
        }

        /// <summary>
        /// When XmlSerializer reads a file, the root element's content replaces the constructor's
        /// default Root through this setter.
        /// </summary>
        [XmlElement("root")]
        public DocumentFolder Root {
            get { 
                return this.myRootDocumentFolder; 
            }
            set {
                // Compared by reference, so assigning the same folder again raises no
                // PropertyChanged event.
                if (this.myRootDocumentFolder != value) {
                    this.myRootDocumentFolder = value;
                    this.RaizePropertyChanged("Root");
                }
            }
        }
        #endregion Properties
        
        #region Constructors
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor and calls this one before reading
        /// a file, so these defaults hold only until the file supplies other values.
        /// </summary>
        public DocumentLibrary() : base("Library_", BasicBusinessEntity.DocumentLibrary)  {
            this.Name = "MyLibrary";
            this.Title.SetValue("My library");
            this.Description.SetValue("View and organize documents and folders.");

            // A new library always has a Root with Id "root" and Name "Root", so Root is not null
            // right after construction.
            myRootDocumentFolder = new DocumentFolder();
            myRootDocumentFolder.Id = "root";
            myRootDocumentFolder.Name = "Root";
        }
        #endregion Constructors
        
        #region Methodes
        #region Public
        /// <summary>
        /// Depth-first search that returns the first folder whose Id matches aId, ignoring case;
        /// for example, aId "Docs" finds a folder with Id "docs". A null aId returns null. With a
        /// parent given, that folder is tested first and then each subfolder in order. With no
        /// parent, the search starts at Root's subfolders, so Root itself is never compared.
        /// </summary>
        public DocumentFolder GetFolderWithId(string aId, DocumentFolder aParentDocumentFolder = null) {
            if (aId == null)
                return null;

            if (aParentDocumentFolder != null) {
                if ((aParentDocumentFolder.Id != null) && (aParentDocumentFolder.Id.ToLower() == aId.ToLower()))
                    return aParentDocumentFolder;

                foreach (DocumentFolder lDocumentFolder in aParentDocumentFolder.SubFolders) {
                    DocumentFolder lSubDocumentFolder = this.GetFolderWithId(aId, lDocumentFolder);
                    if (lSubDocumentFolder != null)
                        return lSubDocumentFolder;
                }
            }
            else {
                foreach (DocumentFolder lDocumentFolder in this.Root.SubFolders) {
                    DocumentFolder lSubDocumentFolder = this.GetFolderWithId(aId, lDocumentFolder);
                    if (lSubDocumentFolder != null)
                        return lSubDocumentFolder;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks the parent's own documents before its subfolders, depth-first, and returns the
        /// first Document whose Id equals aId exactly; unlike the folder lookups, this match is
        /// case-sensitive. With no parent, only Root's subfolders are walked, so documents held
        /// directly in Root.Documents are not examined.
        /// </summary>
        public Document GetDocumentWithId(string aId, DocumentFolder aParentDocumentFolder = null) {
            if (aId == null)
                return null;

            if (aParentDocumentFolder != null) {
                Document lDocument = aParentDocumentFolder.Documents.FirstOrDefault(doc => doc.Id == aId);
                if (lDocument != null)
                    return lDocument;

                foreach (DocumentFolder lDocumentFolder in aParentDocumentFolder.SubFolders) {
                    Document lSubDocument = this.GetDocumentWithId(aId, lDocumentFolder);
                    if (lSubDocument != null)
                        return lSubDocument;
                }
            }
            else {
                foreach (DocumentFolder lDocumentFolder in this.Root.SubFolders) {
                    Document lSubDocument = this.GetDocumentWithId(aId, lDocumentFolder);
                    if (lSubDocument != null)
                        return lSubDocument;
                }
            }

            return null;
        }

        /// <summary>
        /// Same walk as GetFolderWithId but on Name, again ignoring case; when several folders
        /// share a name, the first one met in depth-first order wins.
        /// </summary>
        public DocumentFolder GetFolderWithName(string aName, DocumentFolder aParentDocumentFolder = null) {
            if (aName == null)
                return null;

            if (aParentDocumentFolder != null) {
                if ((aParentDocumentFolder.Name != null) && (aParentDocumentFolder.Name.ToLower() == aName.ToLower()))
                    return aParentDocumentFolder;

                foreach (DocumentFolder lDocumentFolder in aParentDocumentFolder.SubFolders) {
                    DocumentFolder lSubDocumentFolder = this.GetFolderWithName(aName, lDocumentFolder);
                    if (lSubDocumentFolder != null)
                        return lSubDocumentFolder;
                }
            }
            else {
                foreach (DocumentFolder lDocumentFolder in this.Root.SubFolders) {
                    DocumentFolder lSubDocumentFolder = this.GetFolderWithName(aName, lDocumentFolder);
                    if (lSubDocumentFolder != null)
                        return lSubDocumentFolder;
                }
            }

            return null;
        }

        /// <summary>
        /// Name counterpart of GetDocumentWithId. It uses the same exact, case-sensitive match and
        /// likewise skips Root's own documents when no parent is given.
        /// </summary>
        public Document GetDocumentWithName(string aName, DocumentFolder aParentDocumentFolder = null) {
            if (aName == null)
                return null;

            if (aParentDocumentFolder != null) {
                Document lDocument = aParentDocumentFolder.Documents.FirstOrDefault(doc => doc.Name == aName);
                if (lDocument != null)
                    return lDocument;

                foreach (DocumentFolder lDocumentFolder in aParentDocumentFolder.SubFolders) {
                    Document lSubDocument = this.GetDocumentWithName(aName, lDocumentFolder);
                    if (lSubDocument != null)
                        return lSubDocument;
                }
            }
            else {
                foreach (DocumentFolder lDocumentFolder in this.Root.SubFolders) {
                    Document lSubDocument = this.GetDocumentWithName(aName, lDocumentFolder);
                    if (lSubDocument != null)
                        return lSubDocument;
                }
            }

            return null;
        }

        public TaskLog Repair() {
            TaskLog lResult = new TaskLog();

            return lResult;
        }

        /// <summary>
        /// Detaches the folder from its parent and saves when the flag is set. When
        /// aIsDeleteInnerDocuments is true, the folder's own documents get Folder set to Root, but
        /// they are not added to Root.Documents, and documents in nested subfolders are not
        /// touched. Returns false for null, or when the parent refuses the removal, and then
        /// nothing is saved. A folder with no parent stays in place, and the method returns true.
        /// </summary>
        public bool DeleteFolder(DocumentFolder aDocumentFolder, Boolean aIsDeleteInnerDocuments = true, bool aIsMustBeSaved = true) {
            if (aDocumentFolder == null)
                return false;

            if (aIsDeleteInnerDocuments) {
                foreach (Document lDocument in aDocumentFolder.Documents) {
                    lDocument.Folder = this.Root;
                }
            }

            // Do not destroy Root folder.
            if (aDocumentFolder.Parent != null) {
                if (!aDocumentFolder.Parent.RemoveSubFolder(aDocumentFolder))
                    return false;
            }

            if (aIsMustBeSaved == true)
                this.Save();

            return true;
        }

        /// <summary>
        /// Deletes each folder without saving, then saves once; a failed deletion is ignored and
        /// the remaining folders are still processed.
        /// </summary>
        public void DeleteFolders(List<DocumentFolder> someDocumentFolders, Boolean aIsDeleteInnerDocuments = true) {
            if (someDocumentFolders == null)
                return;

            foreach (DocumentFolder lDocumentFolder in someDocumentFolders)
                this.DeleteFolder(lDocumentFolder, aIsDeleteInnerDocuments, false);

            this.Save();
        }

        /// <summary>
        /// The clone comes from aDocumentFolder.Clone with the target parent and gets a "Copy_"
        /// prefix. Duplicating "Invoices" gives "Copy_Invoices", and duplicating that copy gives
        /// "Copy_Copy_Invoices". The clone is appended to SubFolders directly rather than through
        /// AddSubFolder.
        /// </summary>
        public DocumentFolder DuplicateFolder(DocumentFolder aDocumentFolder, DocumentFolder aParentDocumentFolder, bool aIsMustBeSaved = true) {
            if (aDocumentFolder == null)
                return null;

            DocumentFolder lDocumentFolder = aDocumentFolder.Clone(aParentDocumentFolder);
            lDocumentFolder.Name = "Copy_" + aDocumentFolder.Name;

            aParentDocumentFolder.SubFolders.Add(lDocumentFolder);

            if (aIsMustBeSaved == true)
                this.Save();


            return lDocumentFolder;
        }

        /// <summary>
        /// Puts one clone of the same folder under each listed parent and collects each non-null
        /// result. It saves once, even when the list is empty and an empty list is returned.
        /// </summary>
        public List<DocumentFolder> DuplicateFolders(DocumentFolder aDocumentFolder, List<DocumentFolder> someParentDocumentFolder) {
            List<DocumentFolder> lInternalResult = new List<DocumentFolder>();
            if (someParentDocumentFolder == null)
                return lInternalResult;

            foreach (DocumentFolder lParentDocumentFolder in someParentDocumentFolder) {
                DocumentFolder lDocumentFolder = this.DuplicateFolder(aDocumentFolder, lParentDocumentFolder, false);
                if (lDocumentFolder != null)
                    lInternalResult.Add(lDocumentFolder);
            }

            this.Save();

            return lInternalResult;
        }

        /// <summary>
        /// Duplicates the folder beside the original by using the original's own Parent as the
        /// target.
        /// </summary>
        public DocumentFolder DuplicateFolder(DocumentFolder aDocumentFolder, bool aIsMustBeSaved = true) {
            if (aDocumentFolder == null)
                return null;

            return this.DuplicateFolder(aDocumentFolder, aDocumentFolder.Parent, aIsMustBeSaved);
        }

        /// <summary>
        /// Clones each listed folder under the same parent and saves once at the end.
        /// </summary>
        public List<DocumentFolder> DuplicateFolders(List<DocumentFolder> someDocumentFolders, DocumentFolder aParentDocumentFolder) {
            List<DocumentFolder> lInternalResult = new List<DocumentFolder>();
            if (someDocumentFolders == null)
                return lInternalResult;

            foreach (DocumentFolder lDocumentFolder in someDocumentFolders) {
                DocumentFolder lNewDocumentFolder = this.DuplicateFolder(lDocumentFolder, aParentDocumentFolder, false);
                if (lNewDocumentFolder != null)
                    lInternalResult.Add(lNewDocumentFolder);
            }

            this.Save();

            return lInternalResult;
        }

        /// <summary>
        /// Clones each listed folder beside itself, under its own parent, and saves once at the
        /// end.
        /// </summary>
        public List<DocumentFolder> DuplicateFolders(List<DocumentFolder> someDocumentFolders) {
            List<DocumentFolder> lInternalResult = new List<DocumentFolder>();
            if (someDocumentFolders == null)
                return lInternalResult;

            foreach (DocumentFolder lDocumentFolder in someDocumentFolders) {
                DocumentFolder lNewDocumentFolder = this.DuplicateFolder(lDocumentFolder, false);
                if (lNewDocumentFolder != null)
                    lInternalResult.Add(lNewDocumentFolder);
            }

            this.Save();

            return lInternalResult;
        }

        public bool MoveFolder(DocumentFolder aDocumentFolder, DocumentFolder aDestinationDocumentFolder, bool aIsMustBeSaved = true) {
            if ((aDocumentFolder == null) || (aDestinationDocumentFolder == null))
                return false;

            // Refuses a move into the folder itself or into one of its descendants, since either
            // would make the folder its own ancestor and break the tree.
            if ((aDestinationDocumentFolder == aDocumentFolder) || (aDestinationDocumentFolder.IsDescendantOf(aDocumentFolder)))
                return false;

            // A destination whose meta schema does not allow this folder's MetaObject among its
            // sub-groups refuses the move.
            if (!aDestinationDocumentFolder.GetSubMetaObjectGroups().Contains(aDocumentFolder.MetaObject))
                return false;

            // The folder is taken out of its old parent before its Parent is changed, so after a
            // successful move it is listed under the destination only.
            if (aDocumentFolder.Parent != null)
                aDocumentFolder.Parent.RemoveSubFolder(aDocumentFolder);

            aDocumentFolder.Parent = aDestinationDocumentFolder;
            if (!aDestinationDocumentFolder.SubFolders.Contains(aDestinationDocumentFolder))
                aDestinationDocumentFolder.AddSubFolder(aDocumentFolder);
            
            if (aIsMustBeSaved == true)
                this.Save();

            return true;
        }

        /// <summary>
        /// Returns true when at least one folder moved; with three folders of which only one is
        /// allowed by the destination's meta schema, the OR gives true. Refused folders are
        /// skipped, and the file is saved once even when none moved.
        /// </summary>
        public bool MoveFolders(List<DocumentFolder> someDocumentFolders, DocumentFolder aDestinationDocumentFolder) {
            if (someDocumentFolders == null)
                return false;

            Boolean lResult = false;
            foreach (DocumentFolder lDocumentFolder in someDocumentFolders)
                lResult |= this.MoveFolder(lDocumentFolder, aDestinationDocumentFolder, false);

            this.Save();

            return lResult;
        }

        /// <summary>
        /// Creates a folder, sets its meta object from aMetaObjectGroup and aVariantId, and
        /// attaches it through AddDocumentFolder without saving, so this method writes the file at
        /// most once. If aParentDocumentFolder is null, AddDocumentFolder returns early and the new
        /// folder is returned without being placed in the tree.
        /// </summary>
        public DocumentFolder CreateDocumentFolder(DocumentFolder aParentDocumentFolder, MetaObjectGroup aMetaObjectGroup = null, String aVariantId = "*", bool aIsMustBeSaved = true) {
            DocumentFolder lDocumentFolder = new DocumentFolder();

            lDocumentFolder.UpdateMetaObject(aMetaObjectGroup, aVariantId);

            this.AddDocumentFolder(lDocumentFolder, aParentDocumentFolder, false);
            
            if (aIsMustBeSaved == true)
                this.Save();

            return lDocumentFolder;
        }

        /// <summary>
        /// Reparents a folder: it is removed from its current parent's SubFolders, then Parent is
        /// set and it is added through AddSubFolder. If either argument is null, the method returns
        /// without changes and without saving.
        /// </summary>
        public void AddDocumentFolder(DocumentFolder aToAddDocumentFolder, DocumentFolder aParentDocumentFolder, bool aIsMustBeSaved = true) {
            if ((aToAddDocumentFolder == null) || (aParentDocumentFolder == null))
                return;

            if (aToAddDocumentFolder.Parent != null)
                aToAddDocumentFolder.Parent.SubFolders.Remove(aToAddDocumentFolder);

            aToAddDocumentFolder.Parent = aParentDocumentFolder;
            if (aParentDocumentFolder != null)
                aParentDocumentFolder.AddSubFolder(aToAddDocumentFolder);
            else
                this.Root.AddSubFolder(aToAddDocumentFolder);

            if (aIsMustBeSaved == true)
                this.Save();
        }

        /// <summary>
        /// Attaches every listed folder to the same parent and saves once.
        /// </summary>
        public void AddDocumentFolders(List<DocumentFolder> someToAddDocumentFolders, DocumentFolder aParentDocumentFolder = null) {
            if (someToAddDocumentFolders == null)
                return;

            foreach (DocumentFolder lDocumentFolder in someToAddDocumentFolders)
                this.AddDocumentFolder(lDocumentFolder, aParentDocumentFolder, false);

            this.Save();
        }

        /// <summary>
        /// A null folder gives null and no save. Any "Attribute" text in the new document's default
        /// Name becomes "Document", so a default name "Attribute_3" would become "Document_3". The
        /// meta object is then set, and the document is linked both ways with aDocumentFolder.
        /// </summary>
        public Document CreateDocument(DocumentFolder aDocumentFolder, MetaObject aMetaObject = null, String aVariantId = "*", bool aIsMustBeSaved = true) {
            if (aDocumentFolder == null)
                return null;

            Document lDocument = new Document();
            lDocument.Name = lDocument.Name.Replace("Attribute", "Document");
            lDocument.UpdateMetaObject(aMetaObject, aVariantId);
            
            lDocument.Folder = aDocumentFolder;
            aDocumentFolder.Documents.Add(lDocument);

            if (aIsMustBeSaved == true)
                this.Save();

            return lDocument;
        }

        /// <summary>
        /// Accepts only a document that has no Folder yet; a document already in a folder is left
        /// as it is and nothing is saved. With a folder given, both the Folder link and the
        /// folder's Documents list are set.
        /// </summary>
        public void AddDocument(Document aDocument, DocumentFolder aDocumentFolder, bool aIsMustBeSaved = true) {
            if ((aDocument == null) || (aDocument.Folder != null))
                return;

            if (aDocumentFolder != null) {
                aDocument.Folder = aDocumentFolder;
                aDocumentFolder.Documents.Add(aDocument);
            }
            else
                this.CopyDocumentToDocumentFolder(aDocument, aDocumentFolder, false);

            if (aIsMustBeSaved == true)
                this.Save();
        }

        /// <summary>
        /// Removes the document from its folder's list and returns true; the document's Folder
        /// reference still points at that folder. A null document, or one with no folder, returns
        /// false without saving.
        /// </summary>
        public bool DeleteDocument(Document aDocument, bool aIsMustBeSaved = true) {
            if ((aDocument == null) || (aDocument.Folder == null))
                return false;

            if (aDocument.Folder != null) {
                aDocument.Folder.Documents.Remove(aDocument);
            }

            if (aIsMustBeSaved == true)
                this.Save();

            return true;
        }

        public void DeleteDocuments(List<Document> someDocuments) {
            if (someDocuments == null)
                return;

            foreach (Document lDocument in someDocuments)
                this.DeleteDocument(lDocument, false);

            this.Save();
        }

        /// <summary>
        /// Works like DeleteDocument, but afterwards sets the document's Folder to Root; the
        /// document is not added to Root.Documents.
        /// </summary>
        public bool RemoveDocumentFromFolder(Document aDocument, bool aIsMustBeSaved = true) {
            if ((aDocument == null) || (aDocument.Folder == null))
                return false;

            if (aDocument.Folder != null) {
                aDocument.Folder.Documents.Remove(aDocument);
                aDocument.Folder = this.Root;
            }

            if (aIsMustBeSaved == true)
                this.Save();

            return true;
        }

        public void RemoveDocumentsFromFolder(List<Document> someDocuments) {
            if (someDocuments == null)
                return;

            foreach (Document lDocument in someDocuments)
                this.RemoveDocumentFromFolder(lDocument, false);

            this.Save();
        }

        /// <summary>
        /// Adds a clone with a "Copy_" prefix to aDocumentFolder, so "Report" gives "Copy_Report",
        /// and the original stays where it is. If either argument is null, nothing happens.
        /// </summary>
        public void CopyDocumentToDocumentFolder(Document aDocument, DocumentFolder aDocumentFolder, bool aIsMustBeSaved = true) {
            if ((aDocument == null) || (aDocumentFolder == null))
                return;

            Document lDocument = aDocument.Clone();
            lDocument.Name = "Copy_" + aDocument.Name;
            lDocument.Folder = aDocumentFolder;

            aDocumentFolder.Documents.Add(lDocument);

            if (aIsMustBeSaved == true)
                this.Save();
        }

        /// <summary>
        /// Copies every document into every folder, so two documents and three folders give six new
        /// copies, then saves once.
        /// </summary>
        public void CopyDocumentsToDocumentFolders(List<Document> someDocuments, List<DocumentFolder> someDocumentFolders) {
            if (someDocuments == null)
                return;

            foreach (Document lDocument in someDocuments) {
                foreach (DocumentFolder lDocumentFolder in someDocumentFolders)
                    this.CopyDocumentToDocumentFolder(lDocument, lDocumentFolder, false);
            }

            this.Save();
        }

        /// <summary>
        /// The clone points at the parent but is not placed in it here; DuplicateDocuments adds it
        /// to the parent.
        /// </summary>
        public Document DuplicateDocument(Document aDocument, DocumentFolder aParentDocumentFolder, bool aIsMustBeSaved = true) {
            if (aDocument == null)
                return null;

            // Clones the document and adds the "Copy_" prefix as the copy methods do. With the
            // save flag on, the file is written before any caller has added the clone to a folder
            // list.
            Document lDocument = aDocument.Clone();
            lDocument.Name = "Copy_" + aDocument.Name;
            lDocument.Folder = aParentDocumentFolder;

            if (aIsMustBeSaved == true)
                this.Save();

            return lDocument;
        }

        /// <summary>
        /// Adds each returned clone to aParentDocumentFolder.Documents. This completes the link
        /// that DuplicateDocument sets only from the document side. Saves once at the end.
        /// </summary>
        public void DuplicateDocuments(List<Document> someDocuments, DocumentFolder aParentDocumentFolder) {
            if (someDocuments == null)
                return;

            foreach (Document lDocument in someDocuments)
                aParentDocumentFolder.Documents.Add(this.DuplicateDocument(lDocument, aParentDocumentFolder, false));

            this.Save();
        }

        /// <summary>
        /// Null for any argument returns false without saving.
        /// </summary>
        public bool MoveDocumentToDocumentFolder(Document aDocument, DocumentFolder aSourceDocumentFolder, DocumentFolder aDestinationDocumentFolder, bool aIsMustBeSaved = true) {
            if ((aDocument == null) || (aSourceDocumentFolder == null) || (aDestinationDocumentFolder == null))
                return false;

            // A destination whose meta schema does not allow the document's MetaObject refuses the
            // move and returns false.
            if (!aDestinationDocumentFolder.GetSubMetaObjects().Contains(aDocument.MetaObject))
                return false;

            // The document is removed from the source list and then linked to the destination,
            // with a Contains check so it is not listed twice. A document missing from the source
            // list is still linked to the destination.
            aSourceDocumentFolder.Documents.Remove(aDocument);
            aDocument.Folder = aDestinationDocumentFolder;
            if (!aDestinationDocumentFolder.Documents.Contains(aDocument))
                aDestinationDocumentFolder.Documents.Add(aDocument);
            
            if (aIsMustBeSaved == true)
                this.Save();

            return true;
        }

        /// <summary>
        /// Returns true when at least one document moved; refused documents stay in the source
        /// folder.
        /// </summary>
        public bool MoveDocumentsToDocumentFolder(List<Document> someDocuments, DocumentFolder aSourceDocumentFolder, DocumentFolder aDestinationDocumentFolder) {
            if (someDocuments == null)
                return false;

            Boolean lResult = false;
            foreach (Document lDocument in someDocuments)
                lResult |= this.MoveDocumentToDocumentFolder(lDocument, aSourceDocumentFolder, aDestinationDocumentFolder, false);

            this.Save();

            return lResult;
        }

        /// <summary>
        /// Runs MoveDocumentsToDocumentFolder once per destination, in list order. Each of those
        /// calls saves, and this method saves once more, so n destinations give n + 1 saves.
        /// </summary>
        public bool MoveDocumentsToDocumentFolders(List<Document> someDocuments, DocumentFolder aSourceDocumentFolder, List<DocumentFolder> someDestinationDocumentFolders) {
            if (someDocuments == null)
                return false;

            Boolean lResult = false;
            foreach (DocumentFolder lDestinationDocumentFolder in someDestinationDocumentFolders)
                lResult |= this.MoveDocumentsToDocumentFolder(someDocuments, aSourceDocumentFolder, lDestinationDocumentFolder);

            this.Save();

            return lResult;
        }

        /// <summary>
        /// Applies the visibility to Root with aIsRecursive, then to each document in myDocuments
        /// when that list is not null.
        /// </summary>
        public override void ApplyVisibility(ObjectVisibility aObjectVisibility, bool aIsRecursive = true) {
            this.Root.ApplyVisibility(aObjectVisibility, aIsRecursive);

            if (myDocuments == null)
                return;

            foreach (Document lDocument in myDocuments)
                lDocument.ApplyVisibility(aObjectVisibility, aIsRecursive);
        }

        /// <summary>
        /// Locks Root with aIsRecursive, then each document in myDocuments when that list is not
        /// null.
        /// </summary>
        public override void Lock(bool aIsRecursive = true) {
            this.Root.Lock(aIsRecursive);

            if (myDocuments == null)
                return;

            foreach (Document lDocument in myDocuments)
                lDocument.Lock(aIsRecursive);
        }

        /// <summary>
        /// Unlocks Root with aIsRecursive, then each document in myDocuments when that list is not
        /// null.
        /// </summary>
        public override void Unlock(bool aIsRecursive = true) {
            this.Root.Unlock(aIsRecursive);

            if (myDocuments == null)
                return;

            foreach (Document lDocument in myDocuments)
                lDocument.Unlock(aIsRecursive);
        }

        /// <summary>
        /// Writes the whole library as UTF-8 XML to aFilePath, or to FilePath when no path is
        /// given, and returns true on success. The current file is first copied to a backup beside
        /// it, and the backup is deleted again after a successful write.
        /// </summary>
        public bool Save(String aFilePath = null) {
            // The earlier state is read before events are switched off, so a watcher that was
            // already off stays off afterwards.
            bool lWasRaisingEvents = (myFileSystemWatcher != null) && myFileSystemWatcher.EnableRaisingEvents;
            if (myFileSystemWatcher != null)
                myFileSystemWatcher.EnableRaisingEvents = false;

            Boolean lReturn = false;

            if (aFilePath == null) 
                aFilePath = FilePath;

            // The write happens only when WaitForFile, called with 2, returns false; otherwise
            // Save returns false and leaves the file alone.
            if (!RepositoryConnectionManager_FileLocal.WaitForFile(aFilePath, 2)) {
                // The backup path is the file's directory, its name without extension plus "_bkp",
                // and the extension ".dlb", so "lib\a.xml" gives "lib\a_bkp.dlb".
                String lFilePath_Bkp = Path.GetDirectoryName(aFilePath) + "\\" + Path.GetFileNameWithoutExtension(aFilePath) + "_bkp.dlb";

                StreamWriter writer = null;
                try {
                    // Any backup left from an earlier failure is removed first, because File.Copy
                    // without the overwrite flag throws when the target exists.
                    RepositoryConnectionManager_FileLocal.DeleteFile(lFilePath_Bkp);
                    if (File.Exists(aFilePath))
                        File.Copy(aFilePath, lFilePath_Bkp);

                    // Creates the directory when saving to a location that does not exist yet.
                    if (!System.IO.Directory.Exists(Path.GetDirectoryName(aFilePath)))
                        Directory.CreateDirectory(Path.GetDirectoryName(aFilePath));

                    XmlSerializer serializer = new XmlSerializer(this.GetType());
                    // Passing false for append means an existing file is overwritten from the
                    // start.
                    writer = new StreamWriter(aFilePath, false, Encoding.UTF8);

                    serializer.Serialize(writer, this);
                    writer.Close();

                    // Reached only after Serialize has finished, so the backup is dropped only
                    // once the new file is complete.
                    RepositoryConnectionManager_FileLocal.DeleteFile(lFilePath_Bkp);

                    // Saving to another path makes that path the default for later saves.
                    this.FilePath = aFilePath;

                    lReturn = true;
                }
                catch (Exception) {
                    lReturn = false;

                    if (writer != null)
                        writer.Close();

                    // A partly written file is removed and the backup is copied back; a failure
                    // before writing leaves the file as it was. A failed restore is ignored, and
                    // Save still returns false.
                    if (writer != null)
                        RepositoryConnectionManager_FileLocal.DeleteFile(aFilePath);
                    if ((!File.Exists(aFilePath)) && (File.Exists(lFilePath_Bkp))) {
                        try {
                            File.Copy(lFilePath_Bkp, aFilePath);
                        } 
                        catch { } 
                    }
                }
                finally {
                    if (writer != null)
                        writer.Close();
                }
            }

            if (myFileSystemWatcher != null)
                myFileSystemWatcher.EnableRaisingEvents = lWasRaisingEvents;

            return lReturn;
        }

        /// <summary>
        /// Returns a new library read from aFilePath, or null; problems go into aLoadTaskLog
        /// instead of being thrown. The watcher, if given, is off while the file is read, is stored
        /// in the result for Save, and is switched on again only when the file exists.
        /// </summary>
        public static DocumentLibrary Load(String aFilePath, bool aIsCheckXml, TaskLog aLoadTaskLog, FileSystemWatcher aFileSystemWatcher = null) {
            DocumentLibrary lResult = null;

            if (aFileSystemWatcher != null)
                aFileSystemWatcher.EnableRaisingEvents = false;

            // Reading happens only when WaitForFile, called with 2, returns false; otherwise the
            // method returns null.
            if (!RepositoryConnectionManager_FileLocal.WaitForFile(aFilePath, 2)) {
                StreamReader reader = null;
                try {
                    if (aIsCheckXml) {
                        XDocument lXDocument;
                        // DTD processing is prohibited and no resolver is set, so this reader does
                        // not fetch external entities while loading the file for validation.
                        using (XmlReader lXmlReader = XmlReader.Create(aFilePath, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                            lXDocument = XDocument.Load(lXmlReader);
                        XmlSchemaSet lSchemaSet = null;
                        // The schema is read from the named resource in the assembly loaded under
                        // the name "raldelio".
                        lSchemaSet = XsdLoader.LoadXmlSchemaSet(lSchemaSet, Assembly.Load("raldelio"),
                                                   new List<String> {
                                                        "pbl_bizLibBpm_blb.data.xsd.DocumentLibrary.xsd"});

                        // Validate calls the handler for each schema problem instead of throwing,
                        // so every problem is logged as a high-criticality error before the check
                        // below.
                        lXDocument.Validate(lSchemaSet, (sender, e) =>
                                                            {
                                                                aLoadTaskLog.AddTaskError(
                                                                    "File '" + aFilePath + "' not valid."
                                                                    , TaskResult.TaskResultCriticality.High, "", e.Message);
                                                            }
                                                            );
                    }

                    // Deserialization runs only when the log holds no errors, exceptions or
                    // warnings. Entries the caller put into aLoadTaskLog before this call also
                    // block it, and the result stays null.
                    if (!aLoadTaskLog.HasTaskErrorsOrExceptionsOrWarnings()) {
                        XmlSerializer serializer = new XmlSerializer(typeof(DocumentLibrary));
                        reader = new StreamReader(aFilePath, System.Text.Encoding.UTF8);

                        lResult = (DocumentLibrary)serializer.Deserialize(XmlReader.Create(reader));

                        if (lResult != null) {
                            lResult.FilePath = aFilePath;
                            // Hands the watcher to the instance so that its Save can pause it.
                            lResult.myFileSystemWatcher = aFileSystemWatcher;
                        }
                    }
                }
                catch (Exception e) {
                    // Any exception from reading, validating or deserializing is logged at high
                    // criticality instead of being thrown.
                    aLoadTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.High, "");
                }
                finally {
                    if (reader != null) reader.Close();
                }
            }

            // The watcher is not re-enabled when the file is missing, and any exception from
            // enabling it is discarded.
            if ((aFileSystemWatcher != null) && (File.Exists(aFilePath))) {
                try {
                    aFileSystemWatcher.EnableRaisingEvents = true;
                }
                catch { }
            }

            return lResult;
        }
        #endregion Public

        #region Protected
        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        protected void RaizePropertyChanged(string aPropertyName) {
            if (myPropertyChanged != null)
                myPropertyChanged(this, new PropertyChangedEventArgs(aPropertyName));
        }
        #endregion Protected
        #endregion Methodes

        #region INotifyPropertyChanged members
        /// <summary>
        /// Lock-free add: the current delegate is combined with value and swapped in only if the
        /// field still holds the delegate that was read. If another thread changed it meanwhile,
        /// CompareExchange returns the newer delegate and the loop retries with it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                var lPropertyChanged = myPropertyChanged;
                PropertyChangedEventHandler comparand;
                do {
                    comparand = lPropertyChanged;
                    lPropertyChanged = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref myPropertyChanged, (PropertyChangedEventHandler)Delegate.Combine(comparand, value), comparand);
                } while (lPropertyChanged != comparand);
            }

            // Same retry loop as add, using Delegate.Remove, so concurrent unsubscribes are not
            // lost.
            remove {
                var lPropertyChanged = myPropertyChanged;
                PropertyChangedEventHandler comparand;
                do {
                    comparand = lPropertyChanged;
                    lPropertyChanged = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref myPropertyChanged, (PropertyChangedEventHandler)Delegate.Remove(comparand, value), comparand);
                } while (lPropertyChanged != comparand);
            }
        }
        #endregion INotifyPropertyChanged members
    }
}
