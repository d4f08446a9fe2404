/*
 * Holds the outcome of matching source table rows against a destination table. Rows are sorted
 * into found, not-found and to-be-defined lists of TableRowCrossReference, and the showed-field
 * lists name the columns printed for each side. SaveXml and the static Load round-trip the whole
 * object graph through XmlSerializer. Export writes a tab-separated text report: summary counts,
 * then a header of source and then destination column names, then one line per row chosen by the
 * ExportationKind.
 */
using raldelio.data;
using raldelio.system.tracking;
using System;
using System.Collections.Generic;

namespace garbeRen.classes.crossReferences.results
{
    /// <summary>
    /// Cross-reference result.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Xml.Serialization.XmlTypeAttribute("CrossReferenceResult", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [global::System.Xml.Serialization.XmlRootAttribute("crossReferenceResult", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class CrossReferenceResult
    {
        /// <summary>
        /// Gets or sets the SourceShowedFields.
        /// </summary>
        [global::System.Xml.Serialization.XmlArrayItemAttribute("sourceShowedField")]
        [global::System.Xml.Serialization.XmlArrayAttribute("sourceShowedFields")]
        public System.Collections.Generic.List<TableColumnReference> SourceShowedFields
        {
            // The constructor leaves this list null, so it stays null until assigned or filled by
            // deserialization. Export enumerates it to build the header.
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the DestinationShowedFields.
        /// </summary>
        [global::System.Xml.Serialization.XmlArrayAttribute("destinationShowedFields")]
        [global::System.Xml.Serialization.XmlArrayItemAttribute("destinationShowedField")]
        public System.Collections.Generic.List<TableColumnReference> DestinationShowedFields
        {
            // This list is also not created by the constructor. Export appends its column names
            // after the source ones, so they head the destination values of found rows.
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the FoundCrossReferences.
        /// </summary>
        [global::System.Xml.Serialization.XmlArrayAttribute("foundCrossReferences")]
        [global::System.Xml.Serialization.XmlArrayItemAttribute("foundCrossReference")]
        public System.Collections.Generic.List<classes.crossReferences.results.TableRowCrossReference> FoundCrossReferences
        {
            // Each found entry carries one source row and its estimated destination rows. Export
            // writes the destination rows' showed values after the source values on the same line.
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the NotFoundCrossReferences.
        /// </summary>
        [global::System.Xml.Serialization.XmlArrayAttribute("notFoundCrossReferences")]
        [global::System.Xml.Serialization.XmlArrayItemAttribute("notFoundCrossReference")]
        public System.Collections.Generic.List<classes.crossReferences.results.TableRowCrossReference> NotFoundCrossReferences
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the ToBeDefinedCrossReferences.
        /// </summary>
        [global::System.Xml.Serialization.XmlArrayAttribute("toBeDefinedCrossReferences")]
        [global::System.Xml.Serialization.XmlArrayItemAttribute("toBeDefinedCrossReference")]
        public System.Collections.Generic.List<classes.crossReferences.results.TableRowCrossReference> ToBeDefinedCrossReferences
        {
            get;
            set;
        }
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        public CrossReferenceResult()
        {
            // The three result lists are created here, so Export can read their counts and callers
            // can add rows at once. XmlSerializer also runs this parameterless constructor before
            // filling the properties.
            FoundCrossReferences = new System.Collections.Generic.List<classes.crossReferences.results.TableRowCrossReference>();
            NotFoundCrossReferences = new System.Collections.Generic.List<classes.crossReferences.results.TableRowCrossReference>();
            ToBeDefinedCrossReferences = new System.Collections.Generic.List<classes.crossReferences.results.TableRowCrossReference>();
        }
        /// <summary>
        /// Saves the xml value.
        /// </summary>
        /// <param name="aFilePath"></param>
        /// <returns></returns>
        public bool SaveXml(string aFilePath)
        {
            // Declared outside the try so the finally block can close the writer even when
            // serialization throws.
            System.IO.StreamWriter vStreamWriter = null;
            try
            {
                // GetDirectoryName returns an empty string for a bare file name, and
                // no directory is created in that case.
                string vDirectoryPath = System.IO.Path.GetDirectoryName(aFilePath);
                // Missing parent folders are created first, because StreamWriter does not create
                // directories.
                if (!string.IsNullOrEmpty(vDirectoryPath) && !System.IO.Directory.Exists(vDirectoryPath))
                {
                    System.IO.Directory.CreateDirectory(vDirectoryPath);
                }
                // The serializer is built from the runtime type, so an instance of a derived class
                // is written under that class's XML mapping.
                System.Xml.Serialization.XmlSerializer vObjectSerializer = new System.Xml.Serialization.XmlSerializer(this.GetType());
                // StreamWriter(path) creates the file or overwrites an existing one.
                vStreamWriter = new System.IO.StreamWriter(aFilePath);
                vObjectSerializer.Serialize(vStreamWriter, this);
                return true;
            }
            catch (Exception ex)
            {
                // The exception text is not kept. Every failure, whether from the path, folder
                // creation or serialization, becomes a false result.
                ex.ToString();
                return false;
            }
            finally
            {
                if (vStreamWriter != null)
                {
                    // Closing in finally flushes the buffered XML before the caller receives the
                    // result, and releases the file after a failure.
                    vStreamWriter.Close();
                }
            }
        }
        /// <summary>
        /// Loads the cross-reference result.
        /// </summary>
        /// <param name="aLoadTaskLog"></param>
        /// <returns></returns>
        public static CrossReferenceResult Load(string aFilePath, TaskLog aLoadTaskLog)
        {
            // A fresh empty result is the fallback, so callers get a non-null object with empty
            // lists even when loading fails.
            CrossReferenceResult vCrossReferenceResult = new CrossReferenceResult();
            if (aLoadTaskLog == null)
            {
                // A null log is replaced by a local one, so failures are still recorded, but the
                // caller cannot see them.
                aLoadTaskLog = new raldelio.system.tracking.TaskLog();
            }
            try
            {
                // --- Check the XML lisibility ----
                System.Xml.Linq.XDocument.Load(aFilePath);
                // --------------------------------
                // --- General treatment ----
                System.Xml.Serialization.XmlSerializer vObjectSerializer = new System.Xml.Serialization.XmlSerializer(typeof(CrossReferenceResult));
                // Any exception while reading or deserializing, including a missing file or XML
                // that XDocument rejected just before, is caught below and leaves the empty
                // fallback in place.
                using (System.IO.StreamReader vStreamReader = new System.IO.StreamReader(aFilePath))
                {
                    vCrossReferenceResult = (CrossReferenceResult)vObjectSerializer.Deserialize(System.Xml.XmlReader.Create(vStreamReader));
                }
                // --------------------------------
            }
            catch (Exception ex)
            {
                // Failures are logged with medium criticality under the code XML_LOAD_FAILED
                // instead of being thrown.
                aLoadTaskLog.AddTaskException(ex, TaskResult.TaskResultCriticality.Medium, "XML_LOAD_FAILED");
            }
            return vCrossReferenceResult;
        }
        /// <summary>
        /// Exports the cross-reference result.
        /// </summary>
        /// <param name="aFilePath"></param>
        /// <returns></returns>
        public bool Export(string aFilePath, CrossReferenceResult.ExportationKind aExportationKind)
        {
            // Stays false unless every section is written, because any exception skips the
            // assignment below.
            bool vResult = false;
            try
            {
                // File.CreateText creates or overwrites the file and writes UTF-8.
                using (System.IO.TextWriter vTextWriter = System.IO.File.CreateText(aFilePath))
                {
                    // The percentages use this total. For example, 3 found, 1 not found and 0 to
                    // be defined print 75, 25 and 0. With no rows at all, the float division is
                    // 0/0 and prints NaN.
                    int vReferencesCount = FoundCrossReferences.Count + NotFoundCrossReferences.Count + ToBeDefinedCrossReferences.Count;
                    vTextWriter.WriteLine(FoundCrossReferences.Count + " found items (" + global::System.Math.Round((float)FoundCrossReferences.Count / (float)vReferencesCount * 100, 2).ToString() + "%)");
                    vTextWriter.WriteLine(NotFoundCrossReferences.Count + " not found items (" + global::System.Math.Round((float)NotFoundCrossReferences.Count / (float)vReferencesCount * 100, 2).ToString() + "%)");
                    vTextWriter.WriteLine(ToBeDefinedCrossReferences.Count + " to be-defined items (" + global::System.Math.Round((float)ToBeDefinedCrossReferences.Count / (float)vReferencesCount * 100, 2).ToString() + "%)");
                    vTextWriter.WriteLine("");
                    string vHeaderLine = "";
                    foreach (TableColumnReference vTableColumnReference in this.SourceShowedFields)
                    {
                        // The tab is added only once the line is non-empty, so an empty first
                        // column name suppresses the separator before the next name.
                        vHeaderLine += ((vHeaderLine == "") ? "" : "\t") + vTableColumnReference.ColumnName;
                    }
                    foreach (TableColumnReference vTableColumnReference in this.DestinationShowedFields)
                    {
                        vHeaderLine += ((vHeaderLine == "") ? "" : "\t") + vTableColumnReference.ColumnName;
                    }
                    vTextWriter.WriteLine(vHeaderLine);
                    // Full and OnlyFoundItems both write the found rows. The non-short-circuit |
                    // evaluates both comparisons but acts as a logical or.
                    if (aExportationKind == CrossReferenceResult.ExportationKind.Full | aExportationKind == CrossReferenceResult.ExportationKind.OnlyFoundItems)
                    {
                        foreach (TableRowCrossReference vTableRowCrossReference in FoundCrossReferences)
                        {
                            string vResultLine = "";
                            // A found line holds the source row's showed values, followed by each
                            // destination row's showed values in list order. A row with two
                            // destinations therefore has two value groups.
                            foreach (TableColumnReference_Valued vTableColumnReference_Valued in vTableRowCrossReference.SourceTableRowReference.RowShowedColumns)
                            {
                                vResultLine += ((vResultLine == "") ? "" : "\t") + vTableColumnReference_Valued.Value;
                            }
                            foreach (TableRowReference_Estimated vTableRowReference_Estimated in vTableRowCrossReference.DestinationTableRowReferences)
                            {
                                foreach (TableColumnReference_Valued vTableColumnReference_Valued in vTableRowReference_Estimated.RowShowedColumns)
                                {
                                    vResultLine += ((vResultLine == "") ? "" : "\t") + vTableColumnReference_Valued.Value;
                                }        
                            }
                            vTextWriter.WriteLine(vResultLine);
                        }
                    }
                    if (aExportationKind == CrossReferenceResult.ExportationKind.Full | aExportationKind == CrossReferenceResult.ExportationKind.OnlyNotFoundItems)
                    {
                        // To-be-defined rows are written before not-found rows. Both sections
                        // write only source values, so the destination header columns have no
                        // values on those lines.
                        foreach (TableRowCrossReference vTableRowCrossReference in this.ToBeDefinedCrossReferences)
                        {
                            string vResultLine = "";
                            foreach (TableColumnReference_Valued vTableColumnReference_Valued in vTableRowCrossReference.SourceTableRowReference.RowShowedColumns)
                            {
                                vResultLine += ((vResultLine == "") ? "" : "\t") + vTableColumnReference_Valued.Value;
                            }
                            vTextWriter.WriteLine(vResultLine);
                        }
                        foreach (TableRowCrossReference vTableRowCrossReference in this.NotFoundCrossReferences)
                        {
                            string vResultLine = "";
                            foreach (TableColumnReference_Valued vTableColumnReference_Valued in vTableRowCrossReference.SourceTableRowReference.RowShowedColumns)
                            {
                                vResultLine += ((vResultLine == "") ? "" : "\t") + vTableColumnReference_Valued.Value;
                            }
                            vTextWriter.WriteLine(vResultLine);
                        }
                    }
                    // The using block disposes the writer again after this Close, which has no
                    // further effect.
                    vTextWriter.Close();
                    vResult = true;
                }
            }
            catch
            {
            }
            // The empty catch means an error midway leaves a partly written file and a false
            // result.
            return vResult;
        }
        /// <summary>
        /// The kind of the CSV exportation.
        /// </summary>
        public enum ExportationKind
        {
            /// <summary>
            /// Exports all the data.
            /// </summary>
            Full,
            /// <summary>
            /// Exports only found lines.
            /// </summary>
            OnlyFoundItems,
            /// <summary>
            /// Exports only not-found lines.
            /// </summary>
            OnlyNotFoundItems
        }
    }
}
