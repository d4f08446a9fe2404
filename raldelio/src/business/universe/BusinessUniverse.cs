/*
 * Holds a list of dynamic business libraries and answers lookups across them. A unique-name lookup
 * returns the first match in list order, and a collection lookup joins every library's results. To
 * resolve a type, an entity kind and unique name become a class reference through
 * GetAssemblyReference, and ResolveType then finds that assembly by name in myAppDomain and asks
 * it for the class. GetBusinessObjectKind works the other way: it maps a live object to an entity
 * kind and unique name by matching its runtime type name against the class names the libraries
 * declare. The class derives from MarshalByRefObject and gives itself an unlimited lifetime, so it
 * can be used across application domains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using raldelio.business.libraries;
using raldelio.business.tasks;
using raldelio.business.metrics;
using raldelio.system.assembly;
using raldelio.system.script;
using raldelio.data.information;
using raldelio.data.connections;
using raldelio.data.settings;
using raldelio.data.schema;
using raldelio.data.references;
using raldelio.data;
using raldelio.business.entities;
using raldelio.data.objects;

namespace raldelio.business.universe
{
    /// <summary>
    /// Container for business library informations.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlType("BusinessUniverse", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [System.Xml.Serialization.XmlRoot(ElementName = "businessUniverse", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public abstract class BusinessUniverse : MarshalByRefObject
    {
        #region Members

        /// <summary>
        /// Order matters: every unique-name lookup stops at the first library that has a match, so
        /// a library added earlier hides a same-named definition in a later one.
        /// </summary>
        protected List<DynamicBusinessLibrary> myLibraries = new List<DynamicBusinessLibrary>();

        /// <summary>
        /// Nothing in this class assigns it, and while it is null GetAsssembly returns null, so
        /// ResolveType and GetBusinessObjectType also return null.
        /// </summary>
        protected AppDomain myAppDomain;

        #endregion


        #region Properties

        /// <summary>
        /// Exposes the live list. Assigning a list here skips the duplicate-name check and the
        /// LoadingSource update that AddLibrary performs.
        /// </summary>
        public List<DynamicBusinessLibrary> Libraries
        {
            get { return myLibraries; }
            set { myLibraries = value; }
        }

        #endregion


        #region Public and private methods

        protected Assembly GetAsssembly(string aAssemblyName)
        {
            Assembly oAssembly = null;

            // Both sides are lowered before comparing, so a request for "LIB.CORE" matches an
            // assembly named "Lib.Core". If two loaded assemblies share a name, the one
            // GetAssemblies lists first is used.
            if (myAppDomain != null && aAssemblyName != null)
            {
                oAssembly =
                    myAppDomain.GetAssemblies().Where(oItem => oItem.GetName().Name.ToLower() == aAssemblyName.ToLower()).FirstOrDefault();
            }

            return oAssembly;
        }

        /// <summary>
        /// Maps an entity kind to the class-name property of the matching definition:
        /// SchemaClassName for both schema kinds, SettingsClassName for format settings and
        /// ConnectionSettingsClassName for connections. Only the Task case fills aDictionaryObject,
        /// and aBusinessObjectKind always comes back as None. When the kind is not handled or no
        /// definition matches, a freshly constructed ClassReference is returned.
        /// </summary>
        protected AssemblyHelper.ClassReference GetAssemblyReference(BasicBusinessEntity aBasicBusinessEntity, string aUniqueName, out object aDictionaryObject, out BusinessLibrary.BusinessObjectKind aBusinessObjectKind)
        {
            AssemblyHelper.ClassReference oClassReference = new AssemblyHelper.ClassReference();
            aDictionaryObject = null;

            aBusinessObjectKind = BusinessLibrary.BusinessObjectKind.None;
            switch (aBasicBusinessEntity)
            {
                case BasicBusinessEntity.Task:
                    BusinessTask oBusinessTask = GetBusinessTaskWithUniqueName(aUniqueName);
                    if (oBusinessTask != null)
                    {
                        oClassReference = AssemblyHelper.GetClassReference(oBusinessTask.ClassName);
                    }
                    aDictionaryObject = oBusinessTask;
                    break;

                case BasicBusinessEntity.DataSchema:
                case BasicBusinessEntity.DocumentSchema:
                    InformationKind oInformationKind = GetInformationKindWithUniqueName(aUniqueName);
                    if (oInformationKind != null)
                    {
                        oClassReference = AssemblyHelper.GetClassReference(oInformationKind.SchemaClassName);
                    }
                    break;

                case BasicBusinessEntity.DocumentFormatSettings:
                    InformationFormat oInformationFormat = GetInformationFormatWithUniqueName(aUniqueName);
                    if (oInformationFormat != null)
                    {
                        oClassReference = AssemblyHelper.GetClassReference(oInformationFormat.SettingsClassName);
                    }
                    break;

                case BasicBusinessEntity.ConnectionConfiguration:
                    ConnectionKind oConnectionKind = GetConnectionKindWithUniqueName(aUniqueName);

                    if (oConnectionKind != null)
                    {
                        oClassReference =
                            AssemblyHelper.GetClassReference(oConnectionKind.ConnectionSettingsClassName);
                    }
                    break;
            }

            return oClassReference;
        }

        /// <summary>
        /// For viewers, the class name is not stored directly. The definition's ViewerClassNames is
        /// parsed with ObjectDetail.Create, and aViewerKey selects the attribute that holds the
        /// class name. Only the two viewer kinds below are handled; any other kind returns the
        /// freshly constructed reference.
        /// </summary>
        public AssemblyHelper.ClassReference GetAssemblyReference(
            BusinessLibrary.BusinessObjectViewerKind aViewerKind,
            string aBusinessObjectUniqueName,
            string aViewerKey)
        {
            AssemblyHelper.ClassReference oClassReference = new AssemblyHelper.ClassReference();

            switch (aViewerKind)
            {
                case BusinessLibrary.BusinessObjectViewerKind.DocumentSchemaViewer:

                    InformationKind oInformationKind = GetInformationKindWithUniqueName(aBusinessObjectUniqueName);

                    if (oInformationKind != null)
                    {
                        oClassReference = AssemblyHelper.GetClassReference(ObjectDetail.Create(oInformationKind.ViewerClassNames).GetAttributeStringValue(aViewerKey));
                    }
                    break;

                case BusinessLibrary.BusinessObjectViewerKind.FormatSettingsViewer:

                    InformationFormat oInformationFormat = GetInformationFormatWithUniqueName(aBusinessObjectUniqueName);

                    if (oInformationFormat != null)
                    {
                        oClassReference = AssemblyHelper.GetClassReference(ObjectDetail.Create(oInformationFormat.ViewerClassNames).GetAttributeStringValue(aViewerKey));
                    }
                    break;
                default:
                    break;
            }

            return oClassReference;
        }

        // libraries

        public List<string> GetLibraryNames()
        {
            // Names that differ only in case collapse into one entry, and Distinct keeps the
            // spelling from the first library in list order.
            return myLibraries.Select(lib => lib.Name).Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        public DynamicBusinessLibrary GetLibrary(string aName)
        {
            if (aName == null) return null;
            // Matching ignores case, and libraries with a null Name are skipped. When names
            // collide, the first library in list order is returned.
            return myLibraries.Where(library => (library.Name != null) && library.Name.ToLower() == aName.ToLower()).FirstOrDefault();
        }

        public List<DynamicBusinessLibrary> GetLibraries(List<string> someNames = null)
        {
            // A null filter returns the internal list itself rather than a copy, so a caller that
            // changes the result changes the universe.
            if (someNames == null) return myLibraries;

            // The result keeps the order of myLibraries, not the order of someNames. Null entries
            // in someNames match nothing, and an empty filter returns an empty list.
            return myLibraries.Where(library => (library.Name != null) && someNames.Any(name => name != null && library.Name.ToLower() == name.ToLower())).ToList();
        }

        // business logic

        public Dictionary<DynamicScriptWordKey, DynamicScriptWord> GetScriptWords(List<string> someBusinessLibraryNames = null, bool aIsConsiderUnbrowsableWords = false)
        {
            Dictionary<DynamicScriptWordKey, DynamicScriptWord> oScriptWords = new Dictionary<DynamicScriptWordKey, DynamicScriptWord>();

            // When several libraries define the same key, the word from the first library in list
            // order is kept and later ones are dropped.
            foreach (DynamicBusinessLibrary oLibrary in GetLibraries(someBusinessLibraryNames))
            {
                foreach (KeyValuePair<DynamicScriptWordKey, DynamicScriptWord> oItem in oLibrary.GetScriptWords())
                {
                    if (!oScriptWords.ContainsKey(oItem.Key))
                    {
                        oScriptWords.Add(oItem.Key, oItem.Value);
                    }
                }
            }

            return oScriptWords;
        }

        public DynamicScriptWord GetScriptWordWithUniqueName(string aUniqueName, List<string> someBusinessLibraryNames = null)
        {
            DynamicScriptWord oScriptWord = null;
            // Libraries are searched in list order, and the loop stops at the first one that
            // returns a word. If none matches, the result is null.
            foreach (DynamicBusinessLibrary oLibrary in GetLibraries(someBusinessLibraryNames))
            {
                oScriptWord = oLibrary.GetScriptWordWithUniqueName(aUniqueName);
                if (oScriptWord != null) break;
            }
            return oScriptWord;
        }

        public List<DynamicScriptWord> GetScriptWordsWithUniqueName(string aUniqueName, List<string> someBusinessLibraryNames = null)
        {
            List<DynamicScriptWord> oScriptWords = new List<DynamicScriptWord>();
            foreach (DynamicBusinessLibrary oLibrary in GetLibraries(someBusinessLibraryNames))
            {
                // Unlike GetScriptWordWithUniqueName, this collects every match from every
                // library, so the list can hold several words with the same unique name.
                oScriptWords.AddRange(oLibrary.GetScriptWordsWithUniqueName(aUniqueName));
            }
            return oScriptWords;
        }

        public List<BusinessTask> GetBusinessTasks(List<string> someBusinessLibraryNames = null)
        {
            List<BusinessTask> oBusinessTasks = new List<BusinessTask>();
            foreach (DynamicBusinessLibrary oLibrary in GetLibraries(someBusinessLibraryNames))
            {
                // Tasks are joined as they are, so the same task defined in two libraries appears
                // twice.
                oBusinessTasks.AddRange(oLibrary.GetBusinessTasks());
            }
            return oBusinessTasks;
        }

        public BusinessTask GetBusinessTaskWithUniqueName(string aUniqueName, List<string> someBusinessLibraryNames = null)
        {
            BusinessTask oBusinessTask = null;
            foreach (DynamicBusinessLibrary oLibrary in GetLibraries(someBusinessLibraryNames))
            {
                oBusinessTask = oLibrary.GetBusinessTaskWithUniqueName(aUniqueName);
                if (oBusinessTask != null) break;
            }
            return oBusinessTask;
        }

        // information logic

        public List<InformationKind> GetInformationKinds(List<string> someBusinessLibraryNames = null, BaseDataSchema.BaseDataSchemaKind aBaseDataSchemaKind = BaseDataSchema.BaseDataSchemaKind.Any)
        {
            List<InformationKind> oInformationKinds = new List<InformationKind>();
            foreach (DynamicBusinessLibrary oLibrary in GetLibraries(someBusinessLibraryNames))
            {
                // The schema-kind filter is applied inside each library, and the results are
                // joined in library order.
                oInformationKinds.AddRange(oLibrary.GetInformationKinds(aBaseDataSchemaKind));
            }
            return oInformationKinds;
        }

        public InformationKind GetInformationKindWithUniqueName(string aUniqueName, List<string> someBusinessLibraryNames = null)
        {
            InformationKind oInformationKind = null;
            foreach (DynamicBusinessLibrary oLibrary in GetLibraries(someBusinessLibraryNames))
            {
                oInformationKind = oLibrary.GetInformationKindWithUniqueName(aUniqueName);
                if (oInformationKind != null) break;
            }
            return oInformationKind;
        }

        public List<InformationFormat> GetInformationFormats(List<string> someBusinessLibraryNames = null, BaseDataSchema.BaseDataSchemaKind aBaseDataSchemaKind = BaseDataSchema.BaseDataSchemaKind.Any, InformationCarrier.InformationCarrierKind aInformationCarrierKind = InformationCarrier.InformationCarrierKind.Any)
        {
            List<InformationFormat> oInformationFormats = new List<InformationFormat>();
            foreach (DynamicBusinessLibrary oLibrary in GetLibraries(someBusinessLibraryNames))
            {
                // Both filters are passed down to each library, and nothing here removes
                // duplicates across libraries.
                oInformationFormats.AddRange(oLibrary.GetInformationFormats(aBaseDataSchemaKind, aInformationCarrierKind));
            }
            return oInformationFormats;
        }

        public InformationFormat GetInformationFormatWithUniqueName(string aUniqueName, List<string> someBusinessLibraryNames = null)
        {
            InformationFormat oInformationFormat = null;
            // The first library in list order that knows the name wins. The same first-match rule
            // is used by every WithUniqueName lookup below.
            foreach (DynamicBusinessLibrary oLibrary in GetLibraries(someBusinessLibraryNames))
            {
                oInformationFormat = oLibrary.GetInformationFormatWithUniqueName(aUniqueName);
                if (oInformationFormat != null) break;
            }
            return oInformationFormat;
        }

        // connections logic

        public List<ConnectionKind> GetConnectionKinds(List<string> someBusinessLibraryNames = null, DataSourceKind aDataSourceKind = DataSourceKind.Any)
        {
            List<ConnectionKind> oConnectionKinds = new List<ConnectionKind>();
            foreach (DynamicBusinessLibrary oLibrary in GetLibraries(someBusinessLibraryNames))
            {
                // Each library filters by data-source kind. GetBusinessObjectKind relies on this
                // with DataSourceKind.Repository.
                oConnectionKinds.AddRange(oLibrary.GetConnectionKinds(aDataSourceKind));
            }
            return oConnectionKinds;
        }

        public ConnectionKind GetConnectionKindWithUniqueName(string aUniqueName, List<string> someBusinessLibraryNames = null)
        {
            ConnectionKind oConnectionKind = null;
            foreach (DynamicBusinessLibrary oLibrary in GetLibraries(someBusinessLibraryNames))
            {
                oConnectionKind = oLibrary.GetConnectionKindWithUniqueName(aUniqueName);
                if (oConnectionKind != null) break;
            }
            return oConnectionKind;
        }

        // metrics logic

        public List<BusinessMetrics> GetBusinessMetrics(List<string> someBusinessLibraryNames = null, string aUnitCode = null)
        {
            List<BusinessMetrics> oMetricss = new List<BusinessMetrics>();
            foreach (DynamicBusinessLibrary oLibrary in GetLibraries(someBusinessLibraryNames))
            {
                // aUnitCode is passed down unchanged, so a null value is handled by each library.
                oMetricss.AddRange(oLibrary.GetBusinessMetrics(aUnitCode));
            }
            return oMetricss;
        }

        public BusinessMetrics GetBusinessMetricsWithUniqueName(string aUniqueName, List<string> someBusinessLibraryNames = null)
        {
            BusinessMetrics oMetrics = null;
            foreach (DynamicBusinessLibrary oLibrary in GetLibraries(someBusinessLibraryNames))
            {
                oMetrics = oLibrary.GetBusinessMetricsWithUniqueName(aUniqueName);
                if (oMetrics != null) break;
            }
            return oMetrics;
        }

        /// <summary>
        /// Get an object type definition for an c#/Business/ui associated object.
        /// </summary>
        /// <param name="aBasicBusinessEntity"></param>
        /// /<param name="aUniqueName"></param>
        /// <returns></returns>

        public Type GetBusinessObjectType(BasicBusinessEntity aBasicBusinessEntity, string aUniqueName)
        {
            object oDictionaryObject = null;
            BusinessLibrary.BusinessObjectKind oBusinessObjectKind = BusinessLibrary.BusinessObjectKind.None;
            // Only the class reference is needed here, and the two out values are discarded.
            AssemblyHelper.ClassReference oClassReference = GetAssemblyReference(aBasicBusinessEntity, aUniqueName, out oDictionaryObject, out oBusinessObjectKind);

            return ResolveType(oClassReference);
        }

        /// <summary>
        /// Get and object that defines the kind of definition.
        /// </summary>
        /// <param name="aObject"></param>
        /// <returns></returns>

        public BasicBusinessEntity GetBusinessObjectKind(object aObject, out string aUniqueName)
        {
            // Type tests run in a fixed order: task, connection configuration, format settings.
            // Any other non-null object is treated as a document schema, even if no schema
            // matches. A null object returns None with a null unique name.
            BasicBusinessEntity oBusinessObjectKind = BasicBusinessEntity.None;
            aUniqueName = null;

            if (aObject is BusinessTask)
            {
                oBusinessObjectKind = BasicBusinessEntity.Task;

                // Matching is a case-insensitive substring test of the declared class name against
                // the runtime type's full name. For example, an object of type Lib.Tasks.Copy
                // matches ClassName "Lib.Tasks.Copy" and also "Lib.Tasks.CopyAll", and the first
                // of these in task order decides the unique name.
                BusinessTask oBusinessTask = GetBusinessTasks().Where(oItem => !string.IsNullOrEmpty(oItem.ClassName) && oItem.ClassName.ToLower().Contains(aObject.GetType().ToString().ToLower())).FirstOrDefault();

                if (oBusinessTask != null)
                {
                    aUniqueName = oBusinessTask.UniqueName;
                }

            }
            else if (aObject is ConnectionConfiguration)
            {
                oBusinessObjectKind = BasicBusinessEntity.ConnectionConfiguration;

                // Only connection kinds of the Repository data-source kind are searched, so a
                // matching class under another kind leaves aUniqueName null.
                ConnectionKind oConnectionKind = GetConnectionKinds(null, DataSourceKind.Repository).Where(oItem => !string.IsNullOrEmpty(oItem.ConnectionSettingsClassName) && oItem.ConnectionSettingsClassName.ToLower().Contains(aObject.GetType().ToString().ToLower())).FirstOrDefault();
                if (oConnectionKind != null)
                {
                    aUniqueName = oConnectionKind.UniqueName;
                }

            }
            else if (aObject is FormatSettings)
            {
                oBusinessObjectKind = BasicBusinessEntity.DocumentFormatSettings;

                // Only formats whose carrier kind is RepositoryFile are searched; any schema kind
                // is accepted.
                InformationFormat oInformationFormat = GetInformationFormats(null, BaseDataSchema.BaseDataSchemaKind.Any, InformationCarrier.InformationCarrierKind.RepositoryFile).Where(oItem => !string.IsNullOrEmpty(oItem.SettingsClassName) && oItem.SettingsClassName.ToLower().Contains(aObject.GetType().ToString().ToLower())).FirstOrDefault();
                if (oInformationFormat != null)
                {
                    aUniqueName = oInformationFormat.UniqueName;
                }
            }
            else if (aObject != null)
            {
                oBusinessObjectKind = BasicBusinessEntity.DocumentSchema;

                // Schemas of any kind are searched, using the same substring rule on
                // SchemaClassName.
                InformationKind oInformationKind = GetInformationKinds(null, BaseDataSchema.BaseDataSchemaKind.Any).Where(oItem => !string.IsNullOrEmpty(oItem.SchemaClassName) && oItem.SchemaClassName.ToLower().Contains(aObject.GetType().ToString().ToLower())).FirstOrDefault();
                if (oInformationKind != null)
                {
                    aUniqueName = oInformationKind.UniqueName;
                }
            }

            return oBusinessObjectKind;
        }

        /// <summary>
        /// An empty assembly name or class name, an assembly not loaded in myAppDomain, or a class
        /// it does not contain all give null. Any exception during the lookup also ends in null.
        /// </summary>
        private Type ResolveType(AssemblyHelper.ClassReference aClassReference)
        {
            Type oType = null;

            try
            {
                if (!string.IsNullOrEmpty(aClassReference.AssemblyName))
                {
                    Assembly oAssembly = GetAsssembly(aClassReference.AssemblyName);

                    if ((oAssembly != null) && !string.IsNullOrEmpty(aClassReference.ClassName))
                    {
                        oType = oAssembly.GetType(aClassReference.ClassName);
                    }
                }
            }
            catch
            {
                // keep null
            }

            return oType;
        }

        /// <summary>
        /// Returning null gives the remoted instance an unlimited lease, so a proxy held in another
        /// domain does not expire.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void AddLibrary(DynamicBusinessLibrary aDynamicBusinessLibrary)
        {
            if (aDynamicBusinessLibrary != null)
            {
                // LoadingSource is set before the duplicate check, so a library that is then
                // rejected has still been changed.
                aDynamicBusinessLibrary.LoadingSource = InformationReferenceSourceKind.XmlFile;

                // A null name compares as "none", while existing libraries with a null name
                // compare as an empty string, so they never block a new library.
                string oLibraryName = (aDynamicBusinessLibrary.Name ?? "none").ToLower();

                // avoid duplicates

                if (!myLibraries.Any(oLibrary => (oLibrary.Name ?? "").ToLower() == oLibraryName))
                {
                    myLibraries.Add(aDynamicBusinessLibrary);
                }
            }
        }

        /// <summary>
        /// Get script word definition type.
        /// </summary>
        /// <param name="aBusinessLibraryName"></param>
        /// <returns></returns>

        public Type GetScriptWordDefinitinonClassType(string aBusinessLibraryName)
        {
            DynamicBusinessLibrary oBusinessLibrary = GetLibrary(aBusinessLibraryName);

            if (oBusinessLibrary != null)
            {
                // The class name follows a fixed pattern: AssemblyName "Lib.Core" with Name
                // "Sales" gives "Lib.Core.script.ScriptDefinition_sales". Only the library-name
                // part is lowered.
                string oClassName = oBusinessLibrary.AssemblyName + ".script.ScriptDefinition_" + oBusinessLibrary.Name.ToLower();

                // Without a loaded assembly, or when Assembly.GetType finds no class with that
                // exact name, the method returns null.
                if (oBusinessLibrary.Assembly != null)
                {
                    return oBusinessLibrary.Assembly.GetType(oClassName);
                }
            }

            return null;
        }

        #endregion
    }
}
