/*
 * Holds a project's actions, business library references, display elements and export settings,
 * and reads and writes them as XML through XmlSerializer. Create gives a new project a fresh Id
 * and a file path inside a folder, then ResetFolders builds the fixed subfolder layout named in
 * _SubFolders next to that file. Move relocates the project file and those subfolders, and
 * CopyTemp and Export write the project elsewhere. Export briefly overwrites the expiration, owner
 * and purchase fields, raises Version, serializes the project (encrypted when a key and IV are
 * given), then restores those fields. Save and the UpdateFor hooks have empty or default bodies
 * here and are virtual.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using raldelio.business.libraries;
using raldelio.data.@global;
using raldelio.data.objects;
using raldelio.data.strings;
using raldelio.system.tracking;
using raldelio.system.versioning;

using cor_bizLibStandard_blb.connectionKinds.fileLocal;

using cor_runtime_wdl.application.rights;
using cor_runtime_wdl.business.universe;

using sydeVan.projects.extensions;
using selneRia.classes.encryption;
using selneRia.classes.limitations;

using pbl_bizLibBpm_blb.classes.actions;

namespace sydeVan.projects.bpm
{
    /// <summary>
    /// XmlRoot and XmlType fix the element names and namespace used for the serialized form, and
    /// XmlInclude lets the serializer also handle the ecm project subclass wherever a BpmProject is
    /// expected.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(bpm_ecm.BpmProject_Ecm))]
    [XmlRoot("bpmProject", Namespace = "http://www.w3.org/2001/galdevio.xsd", IsNullable = false)]
    [XmlType("BpmProject", Namespace = "http://www.w3.org/2001/galdevio.xsd")]
    public class BpmProject : BaseObject
    {
        #region properties

        /// <summary>
        /// Serialized as an actions element holding action items; the lookups below use myActions
        /// directly, so assigning null makes them throw.
        /// </summary>
        [XmlArray("actions")]
        [XmlArrayItem("action")]
        public List<BpmAction> Actions
        {
            get
            {
                return this.myActions;
            }
            set
            {
                this.myActions = value;
            }
        }

        /// <summary>
        /// The match ignores case by lowering both sides, so "ABC" matches an action with Id "abc";
        /// actions with a null Id are skipped, and a null or empty argument gives false.
        /// </summary>
        public bool HasActionWithId(String aId)
        {
            if (String.IsNullOrEmpty(aId))
            {
                return false;
            }
            return this.myActions.Any(el => el.Id != null && el.Id.ToLower() == aId.ToLower());
        }
        /// <summary>
        /// Returns the first match in list order, or null when nothing matches or the argument is
        /// null or empty.
        /// </summary>
        public BpmAction GetActionWithId(String aId)
        {
            if (String.IsNullOrEmpty(aId))
            {
                return null;
            }
            return this.myActions.Where(el => el.Id != null && el.Id.ToLower() == aId.ToLower()).FirstOrDefault();
        }

        /// <summary>
        /// Same rules as HasActionWithId, applied to Name instead of Id.
        /// </summary>
        public bool HasActionWithName(String aName)
        {
            if (String.IsNullOrEmpty(aName))
            {
                return false;
            }
            return this.myActions.Any(el => el.Name != null && el.Name.ToLower() == aName.ToLower());
        }
        /// <summary>
        /// First action whose Name matches ignoring case; null when the argument is null or empty
        /// or nothing matches.
        /// </summary>
        public BpmAction GetActionWithName(String aName)
        {
            if (String.IsNullOrEmpty(aName))
            {
                return null;
            }
            return this.myActions.Where(el => el.Name != null && el.Name.ToLower() == aName.ToLower()).FirstOrDefault();
        }

        /// <summary>
        /// The loop with a break acts as an if: a null action is ignored, and List.Contains uses
        /// BpmAction's Equals to skip one that is already present.
        /// </summary>
        public void AddAction(BpmAction aAction)
        {
            for (; (aAction != null); )
            {
                if (!this.Actions.Contains(aAction))
                {
                    this.Actions.Add(aAction);
                }
                break;
            }
        }

        #endregion
        #region project properties

        /// <summary>
        /// when IsExpirable is true is the property which indicate when Project is expired for ecm, mes applications
        /// </summary>
        [XmlElement("expirationDate")]
        public DateTime ExpirationDate { get; set; }
        /// <summary>
        /// indicate if project may be expired or not.
        /// </summary> 
        [XmlElement("isExpirable")]
        public bool IsExpirable { get; set; }

        [XmlElement("isPlus")]
        public bool IsPlus { get; set; }

        [XmlElement("purchaseUrl")]
        public string PurchaseUrl { get; set; }
        [XmlElement("version")]
        public string Version { get; set; }

        /// <summary>
        /// version author
        /// </summary>
        [XmlElement("author")]
        public string Author { get; set; }

        [XmlElement("price")]
        public bool Price { get; set; }

        /// <summary>
        /// Not serialized; Create and Move set it, and CurrentFolderPath is derived from it.
        /// </summary>
        [XmlIgnore]
        public string FilePath { get; set; }

        [XmlIgnore]
        public string SolutionFilePath { get; set; }

        /// <summary>
        /// Directory of FilePath passed through StringHelper.GetEndedString with a backslash; an
        /// empty FilePath yields the helper's result for "". ResetFolders and Move append subfolder
        /// names directly to this value.
        /// </summary>
        [XmlIgnore]
        public string CurrentFolderPath
        {
            get
            {
                string currentFolderPath = !String.IsNullOrEmpty(this.FilePath) ? Path.GetDirectoryName(this.FilePath) : "";
                currentFolderPath = StringHelper.GetEndedString(currentFolderPath, "\\");
                return currentFolderPath;
            }
        }

        /// <summary>
        /// this parameter is neither saved and nor exported
        /// we need it to see when project was saved last time
        /// </summary>
        [XmlIgnore]
        public DateTime LastSaveDate { get; set; }

        [XmlElement("lastExecutionDate")]
        public string LastExecutionDate { get; set; }

        /// <summary>
        /// Clone calls Clone on this value without a null check, so a project whose OptionDetail is
        /// null cannot be cloned.
        /// </summary>
        [XmlElement("optionDetail")]
        public BasicObjectDetail OptionDetail { get; set; }

        /// <summary>
        /// Rebuilt from the lib subfolder by UpdateBusinessLibraryReferences and added to one by
        /// one by RegisterBusinessLibraryReference.
        /// </summary>
        [XmlArray("businessLibraryReferences")]
        [XmlArrayItem("businessLibraryReference")]
        public List<ExtensionReference> BusinessLibraryReferences
        {
            get
            {
                return this.myBusinessLibraryReferences;
            }
            set
            {
                this.myBusinessLibraryReferences = value;
            }
        }

        [XmlArray("displayElements")]
        [XmlArrayItem("displayElement")]
        public List<BaseObject> DisplayElements
        {
            get
            {
                return this.myDisplayElements;
            }
            set
            {
                this.myDisplayElements = value;
            }
        }

        /// <summary>
        /// Serialized as moduleExtensionId but stored in myBusinessModuleId.
        /// </summary>
        [XmlElement("moduleExtensionId")]
        public string ModuleExtensionId
        {
            get
            {
                return this.myBusinessModuleId;
            }
            set
            {
                this.myBusinessModuleId = value;
            }
        }
        [XmlElement("imageFileName")]
        public string ImageFileName { get; set; }

        [XmlArray("registrationModes")]
        [XmlArrayItem("registrationMode")]
        public List<String> RegistrationModes
        {
            get
            {
                return this.myRegistrationModes;
            }
            set
            {
                this.myRegistrationModes = value;
            }
        }

        /// <summary>
        /// Unlike the list properties above, this has no backing field and the constructor does not
        /// set it, so it stays null unless assigned or deserialized; Clone checks for that.
        /// </summary>
        [XmlArray("limitations")]
        [XmlArrayItem("limitation")]
        public List<ProductLimitation> Limitations { get; set; }

        [XmlArray("information.messages")]
        [XmlArrayItem("information.message")]
        public List<AutomaticMessage> InformationMessages { get; set; }

        /// <summary>
        /// use it to identify domain creator and domain owner in order to prevent using another owner account to access content
        /// </summary>
        [XmlElement("ownerDomainId")]
        public string OwnerDomainId { get; set; }

        /// <summary>
        /// Not serialized; nothing in this class reads or writes it.
        /// </summary>
        [XmlIgnore]
        public UserBpmProject UserProject { get; set; }

        #endregion
        #region project constructor(s)

        /// <summary>
        /// constructor for BpmProject class
        /// </summary>
        public BpmProject()
        {
            // The four backed lists start empty so that lookups, AddAction and MergeModule work on
            // a fresh instance; Limitations, InformationMessages and OptionDetail remain null.
            this.myActions = new List<BpmAction>();
            this.myBusinessLibraryReferences = new List<ExtensionReference>();
            this.myRegistrationModes = new List<String>();
            this.myDisplayElements = new List<BaseObject>();

            // default version
            this.Version = "1.0";
            this.ImageFileName = null;
            this.IsExpirable = false;
            // new DateTime() is DateTime.MinValue, the same value Export writes when no expiration
            // date is given.
            this.ExpirationDate = new DateTime();
        }

        /// <summary>
        /// static method use to create a new instance of BpmProject
        /// </summary>
        /// <param name="aName"> name of project instance</param>
        /// <param name="aFolderPath">folder of the new project instance</param>
        /// <returns>new instance of BpmProject</returns>
        public static BpmProject Create(string aName, GlobalObjectAttribute aTitle, GlobalObjectAttribute aDescription, String aFolderPath)
        {
            // cleaning the path
            BpmProject result = new BpmProject()
            {
                Id = NewGuid(),
                Name = aName,
                Title = aTitle,
                Description = aDescription,
                CreationDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                LastModificationDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                LastSaveDate = DateTime.Now.AddDays(-1),
            };

            // The loop with a break acts as an if: when a folder is given, FilePath becomes that
            // folder passed through GetEndedString with "\\", then the new Id and ".mlp".
            // LastSaveDate was set one day before LastModificationDate, so IsSaved reports false
            // for a newly created project.
            for (; aFolderPath != null;)
            {
                result.FilePath = StringHelper.GetEndedString(aFolderPath, "\\") + result.Id + ".mlp";
                break;
            }
            var currentFolderPath = Path.GetDirectoryName(result.FilePath);

            // The given folder is handed to the file-local connection manager for deletion;
            // ResetFolders then works from FilePath, so FilePath has to be set before this point.
            RepositoryConnectionManager_FileLocal.DeleteFolder(aFolderPath);

            result.ResetFolders();

            return result;
        }


        /// <summary>
        /// Copies the scalar fields and builds new lists for library references, limitations and
        /// messages, while the elements themselves are shared. Actions, DisplayElements and
        /// RegistrationModes are not copied, so the clone keeps the constructor's empty lists.
        /// Title, Description and OptionDetail are cloned through their own Clone and must not be
        /// null.
        /// </summary>
        public BpmProject Clone()
        {
            BpmProject result = new BpmProject()
            {
                Id = this.Id,
                CreationDate = this.CreationDate,
                FilePath = this.FilePath,
                LastExecutionDate = this.LastExecutionDate,
                LastModificationDate = this.LastModificationDate,
                Version = this.Version,
                Author = this.Author,
                Name = this.Name,
                ImageFileName = this.ImageFileName, //because images are core dependant only when module owner run is not the same as module created run
                Title = this.Title.Clone(),
                Description = this.Description.Clone(),
                ModuleExtensionId = this.ModuleExtensionId,
                OptionDetail = this.OptionDetail.Clone(),
                BusinessLibraryReferences = new List<ExtensionReference>(this.BusinessLibraryReferences),
                BasicBusinessEntity = this.BasicBusinessEntity,
                Limitations = this.Limitations != null ? new List<ProductLimitation>(this.Limitations) : null,
                InformationMessages = this.InformationMessages != null ? new List<AutomaticMessage>(this.InformationMessages) : null,
                OwnerDomainId = this.OwnerDomainId,
            };

            return result;
        }

        /// <summary>
        /// Compares LastSaveDate with the parsed LastModificationDate string, and equal times count
        /// as saved. A string that fails to parse becomes MinValue, which makes any LastSaveDate
        /// count as saved.
        /// </summary>
        public bool IsSaved()
        {
            DateTime lastModificationDate;
            var parsed = DateTime.TryParse(this.LastModificationDate, out lastModificationDate);
            if (!parsed)
            {
                lastModificationDate = new DateTime();
            }

            if (this.LastSaveDate >= lastModificationDate)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when FilePath is null or empty, or when no file exists at that path.
        /// </summary>
        public bool HasNoSaveFile()
        {
            return !String.IsNullOrEmpty(this.FilePath) ? !File.Exists(this.FilePath) : true;
        }

        public bool HasNoSolutionFile()
        {
            return !String.IsNullOrEmpty(this.SolutionFilePath) ? !File.Exists(this.SolutionFilePath) : true;
        }

        /// <summary>
        /// Name matching ignores case and throws if aName is null. Any missing piece (no list, no
        /// element, no Title) gives "", otherwise the label for the given UI culture.
        /// </summary>
        public string GetDisplayElementTitle(string aName, string aUICulture)
        {
            if (this.myDisplayElements == null) return "";

            var bo = this.myDisplayElements.FirstOrDefault(el => el.Name != null && el.Name.ToLower() == aName.ToLower());
            if (bo == null) return "";

            if (bo.Title == null) return "";

            return bo.Title.GetLabel(aUICulture, null);
        }

        /// <summary>
        /// The base update runs first; the loop with a break then raises OnUpdated once, if a
        /// handler is attached, with a null sender and null arguments.
        /// </summary>
        public override void DeclareUpdate()
        {
            base.DeclareUpdate();
            for (; this.OnUpdated != null;)
            {
                this.OnUpdated(null, null);
                break;
            }
        }

        /// <summary>
        /// Empty here; the loading counterparts to UpdateForSaving.
        /// </summary>
        public virtual void UpdateForLoading()
        {
        }

        /// <summary>
        /// Returns an empty log here, so loading against a business universe reports no errors
        /// unless overridden.
        /// </summary>
        public virtual TaskLog UpdateForLoadingBusiness(RuntimeBusinessUniverse aBusinessUniverse)
        {
            return new TaskLog();
        }

        /// <summary>
        /// Export calls this before serializing, so an override can bring the serialized members up
        /// to date first.
        /// </summary>
        public virtual void UpdateForSaving()
        {
        }

        /// <summary>
        /// this methode is overrid to inherit parent values when project load some modules
        /// </summary>
        /// <param name="aModuleProject">module project</param>
        public virtual void MergeModule(BpmProject aModuleProject)
        {
            // A null module leaves the project unchanged.
            if (aModuleProject == null)
            {
                return;
            }

            // Module actions are appended after the project's own with no duplicate check, so the
            // same Id can appear twice, and GetActionWithId then returns the project's own action.
            this.Actions = new List<BpmAction>(this.Actions.Concat(aModuleProject.Actions));
        }

        /// <summary>
        /// this method will clone current project and delete all restricted
        /// objects. This particularly will do for projects that will be shared
        /// </summary>
        /// <returns>new project whitout restricted object</returns>

        public virtual BpmProject GetCloneWithNoRestrictedObjects()
        {
            // Clone already copies Id and leaves Actions empty, so only the unlocked actions of
            // this project end up in the copy.
            var project = this.Clone();
            project.Id = this.Id;

            project.Actions = new List<BpmAction>(this.Actions.Where(el => el.IsLocked == false));

            return project;
        }

        /// <summary>
        /// Does nothing for a null domain; the loop with a break acts as an if.
        /// </summary>
        public void UpdateBusinessLibraryReferences(AppDomain aAppDomain)
        {
            for (; aAppDomain != null;)
            {
                // Directory.GetFiles below throws if this lib folder does not exist, and nothing
                // here catches it.
                var folderPath = this.CurrentFolderPath + @"lib\";

                // The references are cleared first, so the result reflects only the files
                // currently in the lib folder.
                this.BusinessLibraryReferences = new List<ExtensionReference>();

                var libraries = new List<BusinessLibrary>();

                foreach (String file in Directory.GetFiles(folderPath, "*.*"))
                {
                    this.RegisterBusinessLibraryReference(aAppDomain, file);
                }

                this.BusinessLibraryReferences.RemoveAll(el => el.Name != null && libraries.Any(lib => !lib.UsingAssemblyFileNames.Any(ass => ass != null && lib.AssemblyName != null && ass.ToLower() == lib.AssemblyName.ToLower())));

                break;
            }
        }

        /// <summary>
        /// Does nothing for a null domain or when no named library is created from the file. The
        /// nested loops with breaks act as ifs, and the break after the null check leaves the outer
        /// loop.
        /// </summary>
        public void RegisterBusinessLibraryReference(AppDomain aAppDomain, String aFilePath)
        {
            for (; aAppDomain != null;)
            {
                ExtensionReference result = null;

                var library = RuntimeBusinessUniverse.CreateBusinessLibrary(aAppDomain, aFilePath);

                for (; library != null && library.Name != null;)
                {
                    // An existing reference with the same name, ignoring case, is removed before
                    // the new one is added, so when several files share a library name the last
                    // one registered is kept.
                    this.BusinessLibraryReferences.RemoveAll(el => el.Name != null && el.Name.ToLower() == library.Name.ToLower());

                    var tmpResult = new ExtensionReference()
                    {
                        CreationDate = library.CreationDate,
                        Description = library.Description,
                        FileName = library.FileName,
                        Id = library.Id,
                        Kind = ExtensionReference.ExtensionElementKind.BusinessLibary,
                        LastModificationDate = library.LastModificationDate,
                        Name = library.Name,
                        Title = library.Title
                    };

                    result = tmpResult;
                    break;
                }

                if (result == null) break;

                if (result.Name != null) this.BusinessLibraryReferences.Add(result);

                break;
            }
        }

        /// <summary>
        /// Creates the project folder if it is missing, asks the file-local manager to delete its
        /// temp subfolder, then creates each subfolder in _SubFolders. Creation failures for
        /// subfolders are swallowed, so a missing subfolder shows up only when it is later used.
        /// </summary>
        protected void ResetFolders()
        {
            var folderPath = this.CurrentFolderPath;
            for (; folderPath != null;)
            {
                folderPath = StringHelper.GetEndedString(folderPath, "\\");
                for (; Directory.Exists(folderPath) == false;)
                {
                    Directory.CreateDirectory(folderPath);
                    break;
                }
                RepositoryConnectionManager_FileLocal.DeleteFolder(folderPath + "temp");
                break;
            }
            // creating subfoldersNames
            foreach (var subFolderName in BpmProject._SubFolders)
            {
                if (Directory.Exists(folderPath + subFolderName) == false)
                {
                    try
                    {
                        Directory.CreateDirectory(folderPath + subFolderName);
                    }
                    catch
                    {
                    } //temporary ignored
                }
            }
        }

        /// <summary>
        /// Collects exceptions in the returned log instead of throwing.
        /// </summary>
        public TaskLog Move(String aFolderPath)
        {
            TaskLog log = new TaskLog();

            // The target is normalized the same way as CurrentFolderPath, so the comparison below
            // ignores both a trailing backslash and case.
            aFolderPath = StringHelper.GetEndedString(aFolderPath, "\\");

            // don't do any thing if current folder is right
            for (; aFolderPath.ToLower() == this.CurrentFolderPath.ToLower();)
            {
                return log;
            }

            try
            {
                var currentFolderPath = StringHelper.GetEndedString(this.CurrentFolderPath, "\\");
                for (; !Directory.Exists(aFolderPath);)
                {
                    Directory.CreateDirectory(aFolderPath);
                    break;
                }

                // The project file keeps its own name in the new folder.
                String newFilePath = aFolderPath + Path.GetFileName(this.FilePath);

                // delete file if it is already created
                for (; File.Exists(this.FilePath);)
                {
                    for (; File.Exists(newFilePath);)
                    {
                        for (; RepositoryConnectionManager_FileLocal.DeleteFile(newFilePath).HasTaskErrorsOrExceptions() == false; )
                        {
                            File.Copy(this.FilePath, newFilePath);
                            break;
                        }
                        break;
                    }

                    for (; File.Exists(newFilePath) == false;)
                    {
                        File.Copy(this.FilePath, newFilePath);
                        break;
                    }

                    break;
                }

                // Subfolders are moved, not copied, and Directory.Move throws when the target
                // subfolder already exists; the exception is logged and FilePath keeps its old
                // value, even though some folders may already have moved.
                foreach (var subFolderName in BpmProject._SubFolders)
                {
                    if (Directory.Exists(currentFolderPath + subFolderName))
                    {
                        Directory.Move(currentFolderPath + subFolderName, aFolderPath + subFolderName);
                    }
                }

                // FilePath changes only after the file copy and every folder move succeeded.
                this.FilePath = newFilePath;
            }
            catch (Exception e)
            {
                log.AddTaskException(e, TaskResult.TaskResultCriticality.High, "");
            }

            return log;
        }

        /// <summary>
        /// Saves the project beside its file as "&lt;name&gt;_temp.mlp". The out path stays null
        /// when saving throws or reports errors, so callers should check it together with the log.
        /// </summary>
        public TaskLog CopyTemp(out string aOutputFilePath)
        {
            TaskLog log = new TaskLog();

            String outputFilePath = null;

            // The loop runs once; break gives a single exit after the try.
            for (; true;)
            {
                // For a FilePath ending in "abc.mlp", the temp copy is "abc_temp.mlp" in the same
                // folder.
                var tmpPath = CurrentFolderPath + Path.GetFileNameWithoutExtension(this.FilePath) + "_temp.mlp";

                try
                {
                    // The second argument passes aIsSaveLogged as false.
                    var saveLog = this.Save(tmpPath, false);
                    if (saveLog.HasTaskErrorsOrExceptions())
                    {
                        log = saveLog;
                    }
                    else
                    {
                        outputFilePath = tmpPath;
                    }
                }
                catch (Exception exception)
                {
                    log.AddTaskException(exception, TaskResult.TaskResultCriticality.High, "sydeVan");
                }

                break;
            }

            aOutputFilePath = outputFilePath;

            return log;
        }

        /// <summary>
        /// The base implementation writes nothing and returns an empty log, so CopyTemp on a base
        /// BpmProject always reports a path.
        /// </summary>
        public virtual TaskLog Save(String aFilePath = null, bool aIsSaveLogged = true)
        {
            TaskLog result = new TaskLog();

            return result;
        }

        /// <summary>
        /// The expiration, owner and purchase fields are set only for the write and restored
        /// afterwards, even when writing fails. Version is not restored, so the incremented version
        /// stays on the project and is also returned through aNewVersion.
        /// </summary>
        public TaskLog Export(string aFilePath, string aPrivateKey, string aPrivateKeyIV,
            DateTime? aExpirationDate, string aOwnerDomainId, string aPurchaseUrl, out string aNewVersion, string aLastVersion = null, String aVersioningFormat = "0.0.0.*")
        {
            TaskLog result = new TaskLog();

            // Operations are temporary until export process ended
            var prjIsExpirable = this.IsExpirable;
            var prjExpirationDate = this.ExpirationDate;
            var prjPurchaseUrl = this.PurchaseUrl;

            // Operations are temporary until export process ended
            var prjOwnerDomainId = this.OwnerDomainId;


            // IsExpirable is true exactly when a date is given; otherwise ExpirationDate is
            // DateTime.MinValue.
            this.IsExpirable = aExpirationDate != null;
            this.ExpirationDate = aExpirationDate != null ? aExpirationDate.Value : new DateTime();
            this.OwnerDomainId = aOwnerDomainId;
            this.PurchaseUrl = aPurchaseUrl;

            // The new version comes from the current Version, the format (default "0.0.0.*") and
            // an optional last version, and it is set before anything is written.
            VersioningHelper.GetIncrementedVersion(this.Version, aVersioningFormat, out aNewVersion,
                aLastVersion);
            this.Version = aNewVersion;

            BinaryWriter binWriter = null;
            StringWriter strWriter = null;
            StreamWriter streamWriter = null;
            try
            {
                // the serialized forms (document schemas, rules) are written as they stand now
                UpdateForSaving();
                XmlSerializer formatter = new XmlSerializer(GetType());
                strWriter = new StringWriter();
                formatter.Serialize(strWriter, this);

                // Encryption needs both a key and an IV; if either is null or empty, the project
                // is written as plain UTF-8 XML instead.
                if (!String.IsNullOrEmpty(aPrivateKey) && !String.IsNullOrEmpty(aPrivateKeyIV))
                {
                    byte[] clearData = System.Text.Encoding.UTF8.GetBytes(strWriter.ToString());

                    // The XML text is turned into UTF-8 bytes, encrypted with the key and IV, and
                    // the raw encrypted bytes are written to a file created or overwritten at
                    // aFilePath.
                    byte[] cryptedData = EncryptionHelper.EncryptData(aPrivateKey, aPrivateKeyIV, clearData);

                    binWriter = new BinaryWriter(File.Create(aFilePath), System.Text.Encoding.UTF8, false);

                    binWriter.Write(cryptedData, 0, cryptedData.Length);
                }

                else
                {
                    streamWriter = new StreamWriter(aFilePath, false, System.Text.Encoding.UTF8);
                    formatter.Serialize(streamWriter, this);
                }

            }

            catch (Exception exception)
            {
                // Errors from serializing, encrypting or opening the file end up in the log, so
                // callers must check it rather than expect an exception.
                result.AddTaskException(exception, TaskResult.TaskResultCriticality.High, "sydeVan");
            }
            finally
            {
                // Each writer is closed only if it was created, so a failure partway leaves no
                // open file handle.
                if (streamWriter != null)
                    streamWriter.Close();
                if (strWriter != null)
                    strWriter.Close();
                if (binWriter != null)
                binWriter.Close();
            }

            //putting back temporary modifications
            this.IsExpirable = prjIsExpirable;
            this.ExpirationDate = prjExpirationDate;
            this.PurchaseUrl = prjPurchaseUrl;
            this.OwnerDomainId = prjOwnerDomainId;

            return result;
        }

        /// <summary>
        /// Locks the project and then every action it holds; GetCloneWithNoRestrictedObjects drops
        /// actions whose IsLocked is true.
        /// </summary>
        public virtual void Lock()
        {
            base.Lock(true);

            foreach (BpmAction VSAction in this.Actions)
            {
                VSAction.Lock(true);
            }
        }
        #endregion

        #region Members

        private List<BpmAction> myActions;

        /// <summary>
        /// Filled once by the static constructor and read by ResetFolders and Move; readonly fixes
        /// only the reference, so the list itself can still be changed.
        /// </summary>
        public static readonly List<String> _SubFolders;

        /// <summary>
        /// name of the business module extension'id use when exporting smart object
        /// </summary>
        private string myBusinessModuleId;

        private List<ExtensionReference> myBusinessLibraryReferences;

        private List<String> myRegistrationModes;

        private List<BaseObject> myDisplayElements;

        #endregion

        #region Events

        /// <summary>
        /// A public delegate field rather than an event, so any code can assign or invoke it; it is
        /// excluded from XML.
        /// </summary>
        [XmlIgnore]
        public EventHandler OnUpdated;

        #endregion

        static BpmProject()
        {
            // The eight subfolder names that ResetFolders creates and Move carries to a new
            // folder.
            BpmProject._SubFolders = new List<string>()
            {
                "logs",
                "ress",
                "settings",
                "files",
                "lib",
                "data",
                "run",
                "doc",
            };
        }
    }
}
