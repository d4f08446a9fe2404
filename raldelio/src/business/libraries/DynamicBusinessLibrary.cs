/*
 * Abstract base for a business library tied to a loaded assembly, holding in-memory lists of
 * connection kinds, metrics, information kinds with their formats, and business tasks, plus a tree
 * of script words. Nothing in this class adds to these collections; they are protected fields. The
 * class offers filtered listings and case-insensitive lookups by unique name over them. The
 * copying constructor takes the descriptive fields of a plain BusinessLibrary and normalises the
 * library folder path. Script words nest through SubScriptWords, and both script-word lookups walk
 * that tree depth-first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Xml.Schema;
using System.Xml.Serialization;

using raldelio.business.metrics;
using raldelio.business.tasks;
using raldelio.data;
using raldelio.data.connections;
using raldelio.data.information;
using raldelio.data.references;
using raldelio.data.schema;
using raldelio.system.script;

namespace raldelio.business.libraries {
  //---

  [Serializable]
  public abstract class DynamicBusinessLibrary : BusinessLibrary {

    /// <summary>
    /// Excluded from XML, so it is lost on a ToXml round trip and must be set again after a library
    /// is read back.
    /// </summary>
    [XmlIgnore]
    public Assembly Assembly {
      get { return myAssembly; }
      set { myAssembly = value; }
      }
    private Assembly myAssembly;

    /// <summary>
    /// Not marked XmlIgnore, so unlike Assembly it is written by ToXml.
    /// </summary>
    public InformationReferenceSourceKind LoadingSource {
      get { return myLoadingSource; }
      set { myLoadingSource = value; }
      }
    protected InformationReferenceSourceKind myLoadingSource;

    //---

    protected List<ConnectionKind>            myConnectionKinds            = new List<ConnectionKind>();
    protected List<BusinessMetrics>           myBusinessMetrics            = new List<BusinessMetrics>();
    protected List<InformationKind>           myInformationKinds           = new List<InformationKind>();
    /// <summary>
    /// The lookups below ignore the keys and scan the values by unique name, descending into each
    /// word's SubScriptWords.
    /// </summary>
    protected Dictionary
      <DynamicScriptWordKey, 
      DynamicScriptWord>                      myScriptWords                = new Dictionary
      <DynamicScriptWordKey, 
      DynamicScriptWord>();
    protected List<BusinessTask>              myBusinessTasks              = new List<BusinessTask>();

    protected string myLibFolderPath = "";

    //---

    public DynamicBusinessLibrary() {
      }

    /// <summary>
    /// With a null argument nothing is copied, and the folder path stays "" before the backslash
    /// step below turns it into "\\".
    /// </summary>
    public DynamicBusinessLibrary(BusinessLibrary aBusinessLibrary, string aLibFolderPath = null) {
      if(aBusinessLibrary != null) {
        AssemblyName = aBusinessLibrary.AssemblyName;
        FileName = aBusinessLibrary.FileName;

        CreationDate = aBusinessLibrary.CreationDate;
        Description = aBusinessLibrary.Description;
        Id = aBusinessLibrary.Id;
        LastModificationDate = aBusinessLibrary.LastModificationDate;
        Name = aBusinessLibrary.Name;
        myLibFolderPath = aLibFolderPath;
        // Title and Description go through their Clone methods instead of plain assignment.
        Title = aBusinessLibrary.Title.Clone();
        Description = aBusinessLibrary.Description.Clone();
        // A new list, so later adds or removes on either library's using list do not affect the
        // other.
        myUsingAssemblyFileNames = new List<string>(aBusinessLibrary.UsingAssemblyFileNames);
        }
      // Examples: "C:\\lib" becomes "C:\\lib\\", "" becomes "\\", and a null path passed with a
      // non-null library stays null.
      if(myLibFolderPath != null && !myLibFolderPath.EndsWith("\\")) {
        myLibFolderPath += "\\";
        }
      }

    /// <summary>
    /// Any acts as a wildcard returning every entry; otherwise the match is exact. Each call
    /// returns a new list, so callers may change it freely.
    /// </summary>
    public List<ConnectionKind> GetConnectionKinds(DataSourceKind aDataSourceKind = DataSourceKind.Any) {
      return myConnectionKinds.Where(as_ck => as_ck.DataSourceKind == aDataSourceKind || aDataSourceKind == DataSourceKind.Any).ToList();
      }

    /// <summary>
    /// Both sides are upper-cased, so "sqlserver" finds "SqlServer"; entries with a null or empty
    /// unique name are skipped, and the first match in list order wins.
    /// </summary>
    public ConnectionKind GetConnectionKindWithUniqueName(string aUniqueName) {
      if (aUniqueName == null) { return null; }
      foreach (ConnectionKind xConnectionKind in myConnectionKinds) {
        if (!string.IsNullOrEmpty(xConnectionKind.UniqueName) && xConnectionKind.UniqueName.ToUpper().Equals(aUniqueName.ToUpper())) {
          return xConnectionKind;
          }
        }
      return null;
      }

    /// <summary>
    /// A null unit code returns all metrics; a non-null code matches exactly and case-sensitively,
    /// so metrics with a null UnitCode appear only in the unfiltered result.
    /// </summary>
    public List<BusinessMetrics> GetBusinessMetrics(string aUnitCode = null) {
      return myBusinessMetrics.Where(as_bm => as_bm.UnitCode == aUnitCode || aUnitCode == null).ToList();
      }

    public BusinessMetrics GetBusinessMetricsWithUniqueName(string aUniqueName) {
      if (aUniqueName == null) { return null; }
      foreach (BusinessMetrics xBusinessMetrics in myBusinessMetrics) {
        if (!string.IsNullOrEmpty(xBusinessMetrics.UniqueName) && xBusinessMetrics.UniqueName.ToUpper().Equals(aUniqueName.ToUpper())) {
          return xBusinessMetrics;
          }
        }
      return null;
      }

    public List<InformationKind> GetInformationKinds(BaseDataSchema.BaseDataSchemaKind aBaseDataSchemaKind = BaseDataSchema.BaseDataSchemaKind.Any) {
      return myInformationKinds.Where(as_ik => as_ik.DataSchemaKind == aBaseDataSchemaKind || aBaseDataSchemaKind == BaseDataSchema.BaseDataSchemaKind.Any).ToList();
      }

    public InformationKind GetInformationKindWithUniqueName(string aUniqueName) {
      if (aUniqueName == null) { return null; }
      foreach (InformationKind xInformationKind in myInformationKinds) {
        if (!string.IsNullOrEmpty(xInformationKind.UniqueName) && xInformationKind.UniqueName.ToUpper().Equals(aUniqueName.ToUpper())) {
          return xInformationKind;
          }
        }
      return null;
      }

    /// <summary>
    /// Kinds are filtered by schema kind first, then each kind's formats by carrier kind, with Any
    /// a wildcard at both steps; the result keeps kind order and is empty when nothing matches.
    /// </summary>
    public List<InformationFormat> GetInformationFormats(BaseDataSchema.BaseDataSchemaKind aBaseDataSchemaKind = BaseDataSchema.BaseDataSchemaKind.Any, InformationCarrier.InformationCarrierKind aInformationCarrierKind = InformationCarrier.InformationCarrierKind.Any) {
      List<InformationFormat> xInformationFormats = new List<InformationFormat>();
      foreach(InformationKind xInformationKind in GetInformationKinds(aBaseDataSchemaKind)) {
        xInformationFormats.AddRange(xInformationKind.Formats.Where(as_if => as_if.InformationCarrierKind == aInformationCarrierKind || aInformationCarrierKind == InformationCarrier.InformationCarrierKind.Any).ToList());
        }
      return xInformationFormats;
      }

    /// <summary>
    /// Searches every format of every kind with no filter; the first match in kind order, then
    /// format order, wins.
    /// </summary>
    public InformationFormat GetInformationFormatWithUniqueName(string aUniqueName) {
      if (aUniqueName == null) { return null; }
      foreach (InformationKind xInformationKind in myInformationKinds) {
        foreach (InformationFormat xInformationFormat in xInformationKind.Formats) {
          if (!string.IsNullOrEmpty(xInformationFormat.UniqueName) && xInformationFormat.UniqueName.ToUpper().Equals(aUniqueName.ToUpper())) {
            return xInformationFormat;
            }
          }
        }
      return null;
      }

    /// <summary>
    /// Returns the live dictionary, not a copy, so caller changes alter this library's script
    /// words.
    /// </summary>
    public Dictionary
      <DynamicScriptWordKey, 
      DynamicScriptWord> GetScriptWords() {
      return myScriptWords;
      }

    /// <summary>
    /// Depth-first: a non-null word that does not match has its SubScriptWords searched before the
    /// next sibling, so a deep match under an earlier entry wins over a shallow one under a later
    /// entry, in dictionary enumeration order.
    /// </summary>
    public DynamicScriptWord GetScriptWordWithUniqueName(string aUniqueName, DynamicScriptWord aParentScriptWord = null) {
      if (aUniqueName == null) { return null; }
      Dictionary
        <DynamicScriptWordKey, 
        DynamicScriptWord> xDynamicScriptWords;
      if (aParentScriptWord != null) {
        xDynamicScriptWords = aParentScriptWord.SubScriptWords;
        }
      else {
        xDynamicScriptWords = myScriptWords;
        }
      DynamicScriptWord xFoundScriptWord = null; 
      foreach(KeyValuePair
        <DynamicScriptWordKey, 
        DynamicScriptWord> xKeyValuePair in xDynamicScriptWords) {
        DynamicScriptWord xDynamicScriptWord = null;
        if((xDynamicScriptWord = xKeyValuePair.Value) != null) {
          if(xDynamicScriptWord.UniqueName != null && xDynamicScriptWord.UniqueName.ToUpper().Equals(aUniqueName.ToUpper())) {
            xFoundScriptWord = xDynamicScriptWord;
            break;
            }
          else {
            xDynamicScriptWord = this.GetScriptWordWithUniqueName(aUniqueName, xDynamicScriptWord);
            if (xDynamicScriptWord != null) { 
              xFoundScriptWord = xDynamicScriptWord;
              break; }
            }
          }
        }
      return xFoundScriptWord;
      }

    /// <summary>
    /// Returns null only for a null name; otherwise a possibly empty list of every match in
    /// depth-first order.
    /// </summary>
    public List<DynamicScriptWord> GetScriptWordsWithUniqueName(string aUniqueName, DynamicScriptWord aParentScriptWord = null) {
        if (aUniqueName == null) { return null; }
        Dictionary
          <DynamicScriptWordKey,
          DynamicScriptWord> xDynamicScriptWords;
        if (aParentScriptWord != null) {
            xDynamicScriptWords = aParentScriptWord.SubScriptWords;
        }
        else {
            xDynamicScriptWords = myScriptWords;
        }
        List < DynamicScriptWord > xFoundScriptWords = new List<DynamicScriptWord>();
        foreach (KeyValuePair
          <DynamicScriptWordKey,
          DynamicScriptWord> xKeyValuePair in xDynamicScriptWords) {
            DynamicScriptWord xDynamicScriptWord = null;
            if ((xDynamicScriptWord = xKeyValuePair.Value) != null) {
                if (xDynamicScriptWord.UniqueName != null && xDynamicScriptWord.UniqueName.ToUpper().Equals(aUniqueName.ToUpper())) {
                    xFoundScriptWords.Add(xDynamicScriptWord);
                }
                else {
                    // Recursion happens only under non-matching words, so a word nested inside a
                    // matching word is never collected, even if its name also matches.
                    xFoundScriptWords.AddRange(this.GetScriptWordsWithUniqueName(aUniqueName, xDynamicScriptWord));
                    
                }
            }
        }
        return xFoundScriptWords;
    }



    /// <summary>
    /// Returns the live list, so caller changes alter this library's tasks.
    /// </summary>
    public List<BusinessTask> GetBusinessTasks() {
      return myBusinessTasks;
      }

    /// <summary>
    /// Only null unique names are skipped here, so an empty search string finds a task whose name
    /// is empty, which the other lookups would pass over.
    /// </summary>
    public BusinessTask GetBusinessTaskWithUniqueName(string aUniqueName) {
      if (aUniqueName == null) { return null; }
      foreach (BusinessTask xBusinessTask in myBusinessTasks) {
        if (xBusinessTask.UniqueName != null && xBusinessTask.UniqueName.ToUpper().Equals(aUniqueName.ToUpper())) {
          return xBusinessTask;
          }
        }
      return null;
      }
    }

  }
