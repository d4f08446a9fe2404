/*
 * Describes a business library as an XML-serializable record: a group name, an assembly name, a
 * file name and the file names of further assemblies it uses. It also holds two nested enums
 * naming business object kinds and viewer kinds. ToXml turns the instance into XML text and
 * returns an empty string if that fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using raldelio.data.objects;

namespace raldelio.business.libraries {
  //---

  [Serializable]
  [XmlRootAttribute("businessLibrary", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
  [XmlTypeAttribute("BusinessLibrary", Namespace="http://www.w3.org/2001/dkm.xsd")]
  public class BusinessLibrary : BaseObject {

    [XmlElement("groupName")]
    public string GroupName {
      get { return myGroupName; }
      set { myGroupName = value; }
    }

    [XmlElement("assemblyName")]
    public string AssemblyName {
      get { return myAssemblyName; }
      set { myAssemblyName = value; }
    }

    [XmlElement("fileName")]
    public string FileName {
      get { return myFileName; }
      set { myFileName = value; }
    }

    /// <summary>
    /// Serialized as a "using" element with one "add" child element per file name.
    /// </summary>
    [XmlArray("using")]
    [XmlArrayItem("add")]
    public List<string> UsingAssemblyFileNames {
      get { return myUsingAssemblyFileNames; }
      set { myUsingAssemblyFileNames = value; }
    }

    private string myAssemblyName = "";
    private string myFileName = "";
    private string myGroupName = "";
    /// <summary>
    /// Protected so a derived constructor can replace the whole list; it starts empty rather than
    /// null.
    /// </summary>
    protected List<string> myUsingAssemblyFileNames = new List<string>();

    //---

    [Serializable]
    [XmlTypeAttribute("BusinessObjectKind", Namespace="http://www.w3.org/2001/dkm.xsd")]
    public enum BusinessObjectKind {
      Any,
      None,
      ConnectionKind,
      BusinessMetrics,
      ScriptWord,
      BusinessTask,
      DataQuery,
      InformationKind,
      InformationFormat 
    }

    [Serializable]
    [XmlTypeAttribute("BusinessObjectViewerKind", Namespace="http://www.w3.org/2001/dkm.xsd")]
    public enum BusinessObjectViewerKind {
      FormatSettingsViewer,
      DocumentSchemaViewer 
    }

    //---

    public BusinessLibrary() {
      // No body.
      }

    //---

    public string ToXml() {
      string xXml = "";
      try {
        // Built from the runtime type, so a derived instance is written with its own public
        // members as well as the base ones.
        XmlSerializer xXmlSerializer = new XmlSerializer(GetType());
        using(StringWriter xStringWriter = new StringWriter()) {
          xXmlSerializer.Serialize(xStringWriter, this);
          xXml = xStringWriter.ToString();
          }
        }
      catch { 
        // No body; xXml is returned as "". 
        }
      // An empty string means constructing the serializer or serializing threw; the exception
      // itself is discarded.
      return xXml;
      }

    }

  }
