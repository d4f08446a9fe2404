/*
 * Cross-references the rows of two table files. Repair copies each file's schema reference into
 * the comparison rule set and stores the rule set as XML on the CrossReferenceStatement input.
 * Process loads both files as DataTables and scores each source row against each destination row
 * through Estimate and GetCellValue. It sorts the candidates, classifies the row and saves a
 * CrossReferenceResult to the report path. GetShowedColumns copies the configured display columns
 * of each row into that result. Process needs the source file, destination file, rule set and
 * report file, and does nothing otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using raldelio.system.tasks;
using pbl_bizLibBpm_blb.classes.tasks.runtime;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.schema;
using raldelio.data.@global;
using raldelio.system.tracking;
using raldelio.data.repository;
using garbeRen.informationKinds.schemas;
using garbeRen.classes.documents.handlers;
using garbeRen.classes.crossReferences;
using garbeRen.classes.crossReferences.algorithms;
using garbeRen.classes.crossReferences.results;
using garbeRen.classes.crossReferences.rules;
using cor_bizLibStandard_blb.connectionKinds;


namespace garbeRen.tasks
{
    [Serializable()]
    public class Ecm_CompareTableFileToTableFile: RuntimeBusinessTask
    {


        private RepositoryFile mySourceFile { get; set; }
        private RepositoryFile myDestinationFile { get; set; }

        private OperationRuleSet_Comparison_TextTable myCrossReferenceStatement { get; set; }

        private RepositoryFile myOutputReportFile { get; set; }
        

        /// <summary>
        /// Defaults to -1 and is passed unchanged to LoadDocumentDataTable for both files.
        /// </summary>
        private int myMaximumLineNumber = -1;

        public RepositoryFile SourceFile
        {
            get
            {
                return mySourceFile;
            }
            set
            {
                mySourceFile = value;
            }
        }

        public RepositoryFile DestinationFile
        {
            get
            {
                return myDestinationFile;
            }
            set
            {
                myDestinationFile = value;
            }
        }

        public OperationRuleSet_Comparison_TextTable CrossReferenceStatement
        {
            get
            {
                return myCrossReferenceStatement;
            }
            set
            {
                myCrossReferenceStatement = value;
            }
        }

        public RepositoryFile OutputReportFile
        {
            get
            {
                return myOutputReportFile;
            }
            set
            {
                myOutputReportFile = value;
            }
        }

        public int MaximumLineNumber
        {
            get
            {
                return myMaximumLineNumber;
            }
            set
            {
                myMaximumLineNumber = value;
            }
        }



        public override void Repair()
        {
            // Input and output properties are refreshed from their attribute values before the
            // file configurations are read below.
            UpdateInputPropertiesFromInputValues();
            UpdateNonValueOutputPropertiesFromOutputValues();
            if (myCrossReferenceStatement == null)
            {
                // A missing rule set is created empty so the schema updates below always have an
                // object to work on.
                myCrossReferenceStatement = new OperationRuleSet_Comparison_TextTable();
            }
            // Both references are reset to null first, so a file with no configuration clears the
            // schema left from an earlier call instead of keeping it.
            myCrossReferenceStatement.SourceSchemaReference = null;
            if (mySourceFile != null && mySourceFile.Configuration != null)
            {
                myCrossReferenceStatement.SourceSchemaReference = mySourceFile.Configuration.SchemaDefinitionReference;
            }
            myCrossReferenceStatement.DestinationSchemaReference = null;
            if (myDestinationFile != null && myDestinationFile.Configuration != null)
            {
                myCrossReferenceStatement.DestinationSchemaReference = myDestinationFile.Configuration.SchemaDefinitionReference;
            }
            // UpdateSchemas receives the resolved schema objects, or null for a side whose
            // reference is null.
            myCrossReferenceStatement.UpdateSchemas(myCrossReferenceStatement.SourceSchemaReference != null ? (BaseDataSchema)myCrossReferenceStatement.SourceSchemaReference.Object : null, myCrossReferenceStatement.DestinationSchemaReference != null ? (BaseDataSchema)myCrossReferenceStatement.DestinationSchemaReference.Object : null);
            ObjectAttribute inputAttribute = GetInputWithName("CrossReferenceStatement");
            if (inputAttribute != null)
            {
                if (inputAttribute.Configuration != null)
                {
                    if (inputAttribute.Configuration.SchemaDefinitionReference != null)
                    {
                        // Only an attribute whose schema reference is absent, of kind None or
                        // already an XmlString is overwritten; any other source kind makes Repair
                        // return and keeps that reference as it is.
                        if (inputAttribute.Configuration.SchemaDefinitionReference.SourceKind == raldelio.data.references.InformationReferenceSourceKind.None | inputAttribute.Configuration.SchemaDefinitionReference.SourceKind == InformationReferenceSourceKind.XmlString)
                        {
                            //No features
                        }
                        else
                        {
                            return;
                        }
                    }
                    // The rule set is stored both as its XML text and as the live object under the
                    // same reference.
                    inputAttribute.Configuration.SchemaDefinitionReference = new InformationReference()
                    {
                        SourceKind = InformationReferenceSourceKind.XmlString,
                        DataString = myCrossReferenceStatement.ToXml(),
                        Object = myCrossReferenceStatement
                    };
                }
            }
        }

        /// <summary>
        /// Scores every destination row against every source row with the rule set's similarity
        /// rules (weighted mean of the marks, 0 to 100) and files each source row as found, to be
        /// defined or not found by the rule set's thresholds; the result is saved as the report
        /// that the comparison viewer reads.
        /// </summary>
        protected override void Process(ref TaskLog aTaskLog)
        {
            base.Process(ref aTaskLog);
            // With any of the four settings missing, the task completes as having done nothing,
            // without loading either file.
            if (mySourceFile == null || myDestinationFile == null || myCrossReferenceStatement == null || myOutputReportFile == null)
            {
                aTaskLog.Declare_ExecutionCompletionWithNothingDone();
                return;
            }
            try
            {
                // Both files are read with the same line limit, and load messages go into
                // aTaskLog.
                DataTable sourceTable = TableDocumentHandler.LoadDocumentDataTable(mySourceFile, ref aTaskLog, myMaximumLineNumber);
                DataTable destinationTable = TableDocumentHandler.LoadDocumentDataTable(myDestinationFile, ref aTaskLog, myMaximumLineNumber);
                // A null table from either load stops the task with an error before any scoring.
                if (sourceTable == null || destinationTable == null)
                {
                    aTaskLog.AddTaskError("Table file not readable.");
                    aTaskLog.Declare_ExecutionStopByError();
                    return;
                }
                CrossReferenceResult crossReferenceResult = new CrossReferenceResult()
                {
                    SourceShowedFields = myCrossReferenceStatement.SourceShowedFields,
                    DestinationShowedFields = myCrossReferenceStatement.DestinationShowedFields
                };
                // Read once outside the loops; it is the divisor that turns the summed weighted
                // estimates into a mark.
                float globalWeight = myCrossReferenceStatement.GetGlobalSimilarityRuleWeight();
                for (int sourceRowIndex = 0; sourceRowIndex < sourceTable.Rows.Count; sourceRowIndex++)
                {
                    DataRow sourceRow = sourceTable.Rows[sourceRowIndex];
                    List<TableRowReference_Estimated> candidates = new List<TableRowReference_Estimated>();
                    for (int destinationRowIndex = 0; destinationRowIndex < destinationTable.Rows.Count; destinationRowIndex++)
                    {
                        DataRow destinationRow = destinationTable.Rows[destinationRowIndex];
                        float mark = 0;
                        foreach (CrossReferenceSimilarityRule rule in myCrossReferenceStatement.SimilarityRules)
                        {
                            // Each rule compares one source cell with one destination cell; a
                            // missing column gives the algorithm a null string.
                            mark += rule.Weight * Estimate(rule.Algorithm, GetCellValue(sourceRow, rule.SourceTableColumnReference), GetCellValue(destinationRow, rule.DestinationTableColumnReference), myCrossReferenceStatement.ComparisonLevel);
                        }
                        // Example: two rules weighted 2 and 1 with estimates 100 and 40 and a
                        // global weight of 3 give (200 + 40) / 3 = 80. A global weight of zero or
                        // less makes every mark 0.
                        mark = globalWeight > 0 ? mark / globalWeight : 0;
                        // Destinations with a zero mark are never listed, so a source row whose
                        // every mark is 0 has an empty candidate list and is filed as not found.
                        if (mark > 0)
                        {
                            // Row indexes in the report are one-based, so the first destination
                            // row is 1.
                            TableRowReference_Estimated candidate = new TableRowReference_Estimated() { RowIndex = destinationRowIndex + 1, Mark = mark };
                            candidate.RowShowedColumns = GetShowedColumns(destinationRow, myCrossReferenceStatement.DestinationShowedFields);
                            candidates.Add(candidate);
                        }
                    }
                    // Best mark first; OrderByDescending keeps destinations with equal marks in
                    // their table order.
                    candidates = candidates.OrderByDescending(candidate => candidate.Mark).ToList();
                    TableRowCrossReference crossReference = new TableRowCrossReference()
                    {
                        SourceTableRowReference = new TableRowReference_Showed() { RowIndex = sourceRowIndex + 1, RowShowedColumns = GetShowedColumns(sourceRow, myCrossReferenceStatement.SourceShowedFields) },
                        DestinationTableRowReferences = candidates
                    };
                    // Found: the best mark reaches the found threshold and beats the runner-up by
                    // the best-found ratio; it is then the only destination kept.
                    if (candidates.Count > 0 && candidates[0].Mark >= myCrossReferenceStatement.FoundItemThreshold * 100 && (candidates.Count == 1 || candidates[0].Mark >= myCrossReferenceStatement.BestFoundItemRatio * candidates[1].Mark))
                    {
                        crossReference.DestinationTableRowReferences = candidates.GetRange(0, 1);
                        crossReferenceResult.FoundCrossReferences.Add(crossReference);
                    }
                    else if (candidates.Count > 0 && candidates[0].Mark >= myCrossReferenceStatement.ToBeDefinedItemThreshold * 100)
                    {
                        // Example: with a found threshold of 0.8, a best-found ratio of 1.2 and
                        // marks 90 and 80, 90 reaches 80 but not 1.2 × 80 = 96, so the found
                        // branch is missed; with a to-be-defined threshold of 0.5 the row lands
                        // here with both candidates kept.
                        crossReferenceResult.ToBeDefinedCrossReferences.Add(crossReference);
                    }
                    else
                    {
                        // Rows with no candidates or a best mark below the to-be-defined
                        // threshold; any candidates they have are still kept in the report.
                        crossReferenceResult.NotFoundCrossReferences.Add(crossReference);
                    }
                    // Integer percent of source rows done: with 3 rows the index goes 33, 66, 100.
                    // It is never set when the source table is empty, since the loop body does not
                    // run.
                    this.CurrentIndex = (sourceRowIndex + 1) * 100 / sourceTable.Rows.Count;
                    aTaskLog.SetExecutionProgressIndex(this.CurrentIndex);
                }
                // A false return stops the task with an error and leaves the output attribute
                // untagged.
                if (!crossReferenceResult.SaveXml(myOutputReportFile.GetPath()))
                {
                    aTaskLog.AddTaskError("Comparison report not saved: '" + myOutputReportFile.GetPath() + "'.");
                    aTaskLog.Declare_ExecutionStopByError();
                    return;
                }
                // The output is linked to both compared files, which the comparison viewer
                // requires before it reads the report.
                ObjectAttribute outputReportAttribute = GetOutputWithName("OutputReportFile");
                if (outputReportAttribute != null && outputReportAttribute.InformationCarrierKind == InformationCarrier.InformationCarrierKind.RepositoryFile)
                {
                    outputReportAttribute.InformationKindUniqueName = "ECM_Generic$Report_CompareTextTable";
                    outputReportAttribute.PropertyStatement.AddAttribute("sourceFile", mySourceFile, ObjectAttributeValueType.Object);
                    outputReportAttribute.PropertyStatement.AddAttribute("destinationFile", myDestinationFile, ObjectAttributeValueType.Object);
                }
                aTaskLog.Declare_ExecutionCompletion();
            }
            catch (Exception ex)
            {
                // Any exception during loading, scoring or saving is logged as high criticality
                // and stops the task by exception.
                aTaskLog.AddTaskException(ex, TaskResult.TaskResultCriticality.High, "");
                aTaskLog.Declare_ExecutionStopByException();
            }
        }

        /// <summary>
        /// Picks the helper by algorithm: Exactitude and Dice have their own helpers, and every
        /// other value goes to the global-similarity helper. The comparison level is passed through
        /// untouched.
        /// </summary>
        private static float Estimate(CrossReferenceAlgorithm aAlgorithm, string aSourceString, string aDestinationString, int aComparisonLevel)
        {
            switch (aAlgorithm)
            {
                case CrossReferenceAlgorithm.Exactitude:
                    return CrossReferenceHelper_Exactitude.Estimate(aSourceString, aDestinationString, aComparisonLevel);
                case CrossReferenceAlgorithm.Dice:
                    return CrossReferenceHelper_WordMatching.Estimate(aSourceString, aDestinationString, aComparisonLevel);
                default:
                    return CrossReferenceHelper_GlobalSimilarity.Estimate(aSourceString, aDestinationString, aComparisonLevel);
            }
        }

        /// <summary>
        /// Reads a cell as text by column name or by column index, depending on the reference's
        /// kind. A null reference, a name not in the table or an index at or beyond the column
        /// count gives null; a database null cell gives an empty string through ToString.
        /// </summary>
        private static string GetCellValue(DataRow aRow, TableColumnReference aColumnReference)
        {
            if (aColumnReference == null)
            {
                return null;
            }
            if (aColumnReference.GetKind() == TableColumnReference.TableColumnReferenceKind.Name)
            {
                return aRow.Table.Columns.Contains(aColumnReference.ColumnName) ? aRow[aColumnReference.ColumnName].ToString() : null;
            }
            return aColumnReference.ColumnIndex < aRow.Table.Columns.Count ? aRow[aColumnReference.ColumnIndex].ToString() : null;
        }

        /// <summary>
        /// Builds one valued entry per configured field, keeping its name and index and the cell
        /// text from GetCellValue. someShowedFields must not be null, and a field whose column is
        /// missing gets a null value.
        /// </summary>
        private static List<TableColumnReference_Valued> GetShowedColumns(DataRow aRow, List<TableColumnReference> someShowedFields)
        {
            List<TableColumnReference_Valued> showedColumns = new List<TableColumnReference_Valued>();
            foreach (TableColumnReference showedField in someShowedFields)
            {
                showedColumns.Add(new TableColumnReference_Valued(showedField.ColumnName, GetCellValue(aRow, showedField)) { ColumnIndex = showedField.ColumnIndex });
            }
            return showedColumns;
        }
    }
}
