/*
 * Turns an information reference into an object by switching on its source kind. XML sources go
 * through an XmlSerializer for the requested type, with DTDs prohibited and no resolver. Text
 * sources come back as strings, scripts are evaluated by the given interpreter, and data-context
 * sources are fetched by object id and entity kind. Exceptions are logged as high-criticality
 * exceptions, missing prerequisites fall through to one shared high-criticality warning, and both
 * of these paths return null.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using raldelio.data.context;
using raldelio.data.references;
using raldelio.system.script;
using raldelio.system.tracking;
using cor_bizLibDatabase_blb.connectionKinds;

namespace cor_runtime_wdl.data
{
    /// <summary>
    /// Builds the object an information reference points at, as an instance of the given type.
    /// </summary>
    public static class InformationReferenceLoader
    {
        /// <summary>
        /// Reads the reference's source (XML file or string, text file or string, a script, an
        /// element of the data context) and returns its object; XML sources are deserialized as
        /// aType. Null, with the reason in the log, when nothing can be read.
        /// </summary>
        public static object Load(InformationReference aReference, Type aType, TaskLog aTaskLog, DataContext aDataContext = null, ScriptInterpreter aScriptInterpreter = null, DynamicDbConnectionManager aDynamicDbConnectionManager = null)
        {
            // A null reference returns null without logging anything, unlike every other failure
            // here.
            if (aReference == null)
                return null;
            try
            {
                switch (aReference.SourceKind)
                {
                    case InformationReferenceSourceKind.XmlFile:
                        // Without a target type there is nothing to deserialize into, so the case
                        // breaks to the shared warning instead of opening the file.
                        if (aType == null || !File.Exists(aReference.FilePath))
                            break;
                        using (StreamReader lReader = new StreamReader(aReference.FilePath))
                            return Deserialize(lReader, aType);
                    case InformationReferenceSourceKind.XmlString:
                        if (aType == null || String.IsNullOrEmpty(aReference.DataString))
                            break;
                        using (StringReader lReader = new StringReader(aReference.DataString))
                            return Deserialize(lReader, aType);
                    case InformationReferenceSourceKind.TextFile:
                        // There is no existence check here, so a missing file throws and is logged
                        // by the catch as an exception rather than a warning.
                        return File.ReadAllText(aReference.FilePath);
                    case InformationReferenceSourceKind.TextString:
                        // Returned as it is, so a null DataString gives null without any warning.
                        return aReference.DataString;
                    case InformationReferenceSourceKind.DkMScript:
                    case InformationReferenceSourceKind.FormatedDkMScript:
                        if (aScriptInterpreter == null)
                            break;
                        return aScriptInterpreter.Evaluate(aReference.Script, aTaskLog, null);
                    case InformationReferenceSourceKind.DynamicDataContext:
                        if (aDataContext == null)
                            break;
                        return aDataContext.GetDynamicElement(aReference.ObjectId, aReference.DataBusinessEntity);
                }
            }
            catch (Exception e)
            {
                // aTaskLog may be null, and the null-conditional call then drops the exception
                // without a trace.
                aTaskLog?.AddTaskException(e, TaskResult.TaskResultCriticality.High, "", "Loading the " + aReference.SourceKind + " reference.");
                return null;
            }
            // Reached by each case that breaks and by any source kind the switch does not list.
            aTaskLog?.AddTaskWarning("Reference not loaded.", TaskResult.TaskResultCriticality.High, "", "Nothing could be read from the " + aReference.SourceKind + " reference" + (aType == null ? " (no type given)." : "."));
            return null;
        }

        private static object Deserialize(TextReader aReader, Type aType)
        {
            return new XmlSerializer(aType).Deserialize(XmlReader.Create(aReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
        }
    }
}
