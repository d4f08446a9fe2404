using System;
using raldelio.system.tasks;
using pbl_bizLibBpm_blb.classes.tasks.runtime;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.schema;
using raldelio.data.@global;
using pbl_bizLibBpm_blb.extensions;
using raldelio.system.tracking;
using raldelio.data.repository;
using garbeRen.informationKinds.schemas;
using garbeRen.classes.documents.handlers;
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
            TaskLog repairLog = UpdateInputPropertiesFromInputValues();
            repairLog = UpdateNonValueOutputPropertiesFromOutputValues();
            // The rule set is created when absent, so the steps below can always set references on
            // it.
            if (myCrossReferenceStatement == null)
            {
                myCrossReferenceStatement = new OperationRuleSet_Comparison_TextTable();
            }
            // Both schema references are cleared first, so a removed or unconfigured file does not
            // keep a stale schema from an earlier repair.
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
            // The rule set is refreshed against the current source and destination schemas. Either
            // one is passed as null when its reference is missing.
            myCrossReferenceStatement.UpdateSchemas(myCrossReferenceStatement.SourceSchemaReference != null ? (BaseDataSchema)myCrossReferenceStatement.SourceSchemaReference.Object : null, myCrossReferenceStatement.DestinationSchemaReference != null ? (BaseDataSchema)myCrossReferenceStatement.DestinationSchemaReference.Object : null);
            ObjectAttribute inputAttribute = GetInputWithName("CrossReferenceStatement");
            if (inputAttribute != null)
            {
                if (inputAttribute.Configuration != null)
                {
                    if (inputAttribute.Configuration.SchemaDefinitionReference != null)
                    {
                        // Only a null or data-kind schema reference on the input is overwritten.
                        // Any other source kind is left untouched, and the method returns.
                        if (inputAttribute.Configuration.SchemaDefinitionReference.SourceKind == raldelio.data.references.InformationReferenceSourceKind.None | inputAttribute.Configuration.SchemaDefinitionReference.SourceKind == InformationReferenceSourceKind.XmlString)
                        {
                            //No features
                        }
                        else
                        {
                            return;
                        }
                    }
                    // The rule set is stored inline as XML, together with the live object, so the
                    // input's schema definition reflects the rebuilt statement.
                    inputAttribute.Configuration.SchemaDefinitionReference = new InformationReference()
                    {
                        SourceKind = InformationReferenceSourceKind.XmlString,
                        DataString = myCrossReferenceStatement.ToXml(),
                        Object = myCrossReferenceStatement
                    };
                }
            }
        }


    }
}
