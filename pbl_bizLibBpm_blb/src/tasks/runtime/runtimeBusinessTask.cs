/*
 * Runs one business task in a fixed order. Execute first validates with Check. It then copies the
 * task's named input and output attributes into same-named public properties by reflection.
 * Process runs only when the log holds no errors or exceptions, and the output properties are then
 * copied back into the output attributes. The business universe, data context, script interpreter
 * and dynamic connection manager sit in fields that the loading steps pass to
 * InformationReferenceLoader and InformationConfigurationLoader, so they must be set before
 * Execute fills the properties. Each step reports problems as entries in TaskLog objects that are
 * merged into the caller's log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Reflection;
using System.Xml;
using raldelio.business.tasks;
using raldelio.system.tasks;
using raldelio.system.tracking;
using raldelio.data.objects;
using raldelio.data.configuration;
using raldelio.data.context;
using raldelio.data.database;
using raldelio.data.information;
using raldelio.data.repository;
using raldelio.data.schema;
using raldelio.system.script;
using cor_bizLibDatabase_blb.connectionKinds;
using cor_runtime_wdl.business.universe;
using cor_runtime_wdl.data;
using cor_runtime_wdl.data.configuration;


namespace pbl_bizLibBpm_blb.classes.tasks.runtime
{
    /// <summary>
    /// Serializable as a runtimeBusinessTask XML root. Properties matched by attribute name are
    /// looked up on the runtime type, so a subclass's public properties named like its attributes
    /// receive the values, and an override of Process supplies the work.
    /// </summary>
    [Serializable()]
    [XmlType("RuntimeBusinessTask", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [XmlRoot(ElementName = "runtimeBusinessTask", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class RuntimeBusinessTask : BusinessTask
    {
        #region Attributes / Properties
        // execution data context is a dynamic DatabaseConnectionManager containing opened database connections with global scope
        protected DynamicDbConnectionManager myExecutionDynamicDbConnectionManager = null;
        /// <summary>
        /// Passed to attribute checks and to InformationConfigurationLoader. It stays null unless a
        /// constructor or SetBusinessUniverse gives it.
        /// </summary>
        protected RuntimeBusinessUniverse myBusinessUniverse = null;
        /// <summary>
        /// Handed to every InformationReferenceLoader and InformationConfigurationLoader call. It
        /// stays null unless a constructor, SetDataContext or the four-argument Execute sets it.
        /// </summary>
        protected DataContext myDataContext = null;
        [XmlElement("isActivated")]
        public bool IsActivated { get; set; }
        #endregion Attributes / Properties
        #region constructor
        public RuntimeBusinessTask() : base()
        {
        }
        /// <summary>
        /// Has no explicit initializer, so the parameterless base constructor runs first, as C#
        /// requires, and Initialize is then called with aBusinessTask.
        /// </summary>
        public RuntimeBusinessTask(BusinessTask aBusinessTask)
        {
            this.Initialize(aBusinessTask);
        }
        /// <summary>
        /// Chains through the one-argument constructor, so Initialize has run before the universe
        /// is stored.
        /// </summary>
        public RuntimeBusinessTask(BusinessTask aBusinessTask, RuntimeBusinessUniverse aBusinessUniverse) : this(aBusinessTask)
        {
            this.myBusinessUniverse = aBusinessUniverse;
        }
        /// <summary>
        /// Chains through both shorter constructors: Initialize runs first, then the universe is
        /// stored, then the data context.
        /// </summary>
        public RuntimeBusinessTask(BusinessTask aBusinessTask, RuntimeBusinessUniverse aBusinessUniverse, DataContext aDataContext) : this(aBusinessTask, aBusinessUniverse)
        {
            this.myDataContext = aDataContext;
        }
        #endregion constructor
        #region Methods
        /// <summary>
        /// These setters let a caller supply the execution context piece by piece. The values stay
        /// in the fields across later Execute calls until they are replaced.
        /// </summary>
        public void SetBusinessUniverse(RuntimeBusinessUniverse aBusinessUniverse)
        {
            this.myBusinessUniverse = aBusinessUniverse;
        }
        public void SetDataContext(DataContext aDataContext)
        {
            this.myDataContext = aDataContext;
        }
        /// <summary>
        /// The stored interpreter is overwritten by whichever interpreter is later passed to
        /// Execute.
        /// </summary>
        public void SetExecutionScriptInterpreter(ScriptInterpreter aScriptInterpreter)
        {
            this.myExecutionScriptInterpreter = aScriptInterpreter;
        }
        public void SetExecutionDynamicDbConnectionManager(DynamicDbConnectionManager aDynamicDbConnectionManager)
        {
            this.myExecutionDynamicDbConnectionManager = aDynamicDbConnectionManager;
        }
        /// <summary>
        /// Empty hook for subclasses; nothing in this class calls it.
        /// </summary>
        public virtual void Repair()
        {
            // to overload if necessary
        }

        /// <summary>
        /// Merges incoming attributes by UniqueName. A match keeps its existing attribute and only
        /// takes the new values through SetValues, while an unmatched attribute is appended to
        /// Inputs as given. A null list does nothing.
        /// </summary>
        public void AddInputValues(List<ObjectAttribute> someAttributes)
        {
            if (someAttributes == null) return;
            foreach (ObjectAttribute lAttribute in someAttributes)
            {
                ObjectAttribute lInputAttribute = this.GetInputWithName(lAttribute.UniqueName);
                if (lInputAttribute != null) lInputAttribute.SetValues(lAttribute.Values);
                else this.Inputs.Add(lAttribute);
            }
        }

        /// <summary>
        /// Copies one attribute into the same-named property of this task and returns a log of the
        /// problems met. There are three routes. A Data carrier with Object value type loads
        /// through its ValueReference or its schema definition reference. A non-Data carrier is
        /// rebuilt from its literal XML through the property type's static LoadFromXmlString. Any
        /// other Data attribute is assigned as a value list or as a converted single value.
        /// </summary>
        private TaskLog UpdateInputPropertyFromInputValue(ObjectAttribute aObjectAttribute, BusinessTaskPropertyKind aBusinessTaskPropertyKind)
        {
            TaskLog lReturnedTaskLog = new TaskLog();
            // The skip condition: outputs carried as plain values are skipped. So for outputs only
            // object carriers such as repository files or database tables reach the reflection
            // step below.
            if (!(aBusinessTaskPropertyKind == BusinessTaskPropertyKind.Output && aObjectAttribute.InformationCarrierKind == InformationCarrier.InformationCarrierKind.Data))
            {
                // Stamps the attribute's information kind onto its configuration first, so the
                // configuration later attached to the loaded value carries the same kind as the
                // attribute.
                if (aObjectAttribute.Configuration != null) aObjectAttribute.Configuration.InformationKindUniqueName = aObjectAttribute.InformationKindUniqueName;
                Type lType = this.GetType();
                // Matched by exact name on the runtime type. A missing property is logged with
                // High criticality in the else branch below instead of throwing.
                PropertyInfo lPropertyInfo = lType.GetProperty(aObjectAttribute.Name);
                if (lPropertyInfo != null)
                {
                    try
                    {
                        // For outputs only the non-Data case can reach this point, because Output
                        // with a Data carrier was filtered out above. Output properties therefore
                        // always take the LoadFromXmlString route.
                        if (aObjectAttribute.ValueType == ObjectAttributeValueType.Object || aObjectAttribute.InformationCarrierKind != InformationCarrier.InformationCarrierKind.Data)
                        {
                            if (aObjectAttribute.InformationCarrierKind == InformationCarrier.InformationCarrierKind.Data)
                            {
                                // A reference wins over any inline content. The loader resolves it
                                // with the data context, interpreter and connection manager and is
                                // given the declared property type.
                                if (aObjectAttribute.ValueReference != null)
                                {
                                    // value over reference
                                    try
                                    {
                                        object lValue = InformationReferenceLoader.Load(aObjectAttribute.ValueReference, lPropertyInfo.PropertyType, lReturnedTaskLog, this.myDataContext, this.myExecutionScriptInterpreter, this.myExecutionDynamicDbConnectionManager);
                                        lPropertyInfo.SetValue(this, lValue, null);
                                    }
                                    catch (Exception ex)
                                    {
                                        lReturnedTaskLog.AddTaskError("Error occured when trying to deserialize attribute '" + aObjectAttribute.Name + "' value.", TaskResult.TaskResultCriticality.VeryHigh, "", "Error occured when trying to deserialize the value of the attribute '" + aObjectAttribute.Name + "' of class '" + lPropertyInfo.GetType().Name + "'. " + ex.ToString(), "BUSINESSTASK_UPDATEINPUTVALUE");
                                    }
                                }
                                else
                                {
                                    // value in the business task
                                    try
                                    {
                                        // Without a reference, the configuration's schema
                                        // definition is the only source. The loaded schema is
                                        // cached on the reference's Object and also assigned to
                                        // the property. A loaded object that is not a
                                        // BaseDataSchema fails the cast and is logged as VeryHigh.
                                        // With no schema reference the property is cleared to
                                        // null.
                                        if (aObjectAttribute.Configuration != null && aObjectAttribute.Configuration.SchemaDefinitionReference != null)
                                        {
                                            aObjectAttribute.Configuration.SchemaDefinitionReference.Object = (BaseDataSchema)InformationReferenceLoader.Load(aObjectAttribute.Configuration.SchemaDefinitionReference, lPropertyInfo.PropertyType, lReturnedTaskLog, this.myDataContext, this.myExecutionScriptInterpreter, this.myExecutionDynamicDbConnectionManager);
                                            lPropertyInfo.SetValue(this, aObjectAttribute.Configuration.SchemaDefinitionReference.Object, null);
                                        }
                                        else lPropertyInfo.SetValue(this, null, null);
                                    }
                                    catch (Exception ex)
                                    {
                                        lReturnedTaskLog.AddTaskError("Error occured when trying to deserialize attribute '" + aObjectAttribute.Name + "' value.", TaskResult.TaskResultCriticality.VeryHigh, "", "Error occured when trying to deserialize the value of the attribute '" + aObjectAttribute.Name + "' of class '" + lPropertyInfo.GetType().Name + "'. " + ex.ToString(), "BUSINESSTASK_UPDATEINPUTVALUE");
                                    }
                                }
                            }
                            else
                            {
                                // The literal value is expected to hold the carrier serialized as
                                // XML; a null or empty string clears the property.
                                string lValue = aObjectAttribute.GetStringValue(DataExpressionKind.Literal);
                                if (String.IsNullOrEmpty(lValue)) lPropertyInfo.SetValue(this, null, null);
                                else
                                {
                                    // Looks for a public static LoadFromXmlString(string) on the
                                    // declared property type. If the type lacks it, a VeryHigh
                                    // error is logged and the property keeps its previous value.
                                    MethodInfo lMethodInfo = lPropertyInfo.PropertyType.GetMethod("LoadFromXmlString", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof(String) }, null);
                                    if (lMethodInfo == null) lReturnedTaskLog.AddTaskError("Cannot deserialize attribute '" + aObjectAttribute.Name + "' value.", TaskResult.TaskResultCriticality.VeryHigh, "", "Cannot deserialize the value of the attribute '" + aObjectAttribute.Name + "' of class '" + lPropertyInfo.GetType().Name + "'.", "BUSINESSTASK_UPDATEINPUTVALUE");
                                    else
                                    {
                                        try
                                        {
                                            InformationCarrier lInformationCarrier = (InformationCarrier)lMethodInfo.Invoke(null, new object[] { lValue });
                                            // When a reference is also given, the XML supplies the
                                            // carrier and the referenced object supplies its
                                            // locations. A RepositoryFile takes a fresh copy of
                                            // the referenced Paths and a DatabaseTable a fresh
                                            // copy of Names, so the two lists stay independent.
                                            // Other carrier kinds take nothing from the reference.
                                            if (aObjectAttribute.ValueReference != null)
                                            {
                                                // value over reference
                                                try
                                                {
                                                    object lValueReference = InformationReferenceLoader.Load(aObjectAttribute.ValueReference, lPropertyInfo.PropertyType, lReturnedTaskLog, this.myDataContext, this.myExecutionScriptInterpreter, this.myExecutionDynamicDbConnectionManager);
                                                    switch (aObjectAttribute.InformationCarrierKind)
                                                    {
                                                        case InformationCarrier.InformationCarrierKind.RepositoryFile:
                                                            ((RepositoryFile)lInformationCarrier).Paths = new List<string>(((RepositoryFile)lValueReference).Paths);
                                                            break;
                                                        case InformationCarrier.InformationCarrierKind.DatabaseTable:
                                                            ((DatabaseTable)lInformationCarrier).Names = new List<string>(((DatabaseTable)lValueReference).Names);
                                                            break;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    lReturnedTaskLog.AddTaskError("Error occured when trying to deserialize attribute '" + aObjectAttribute.Name + "' value.", TaskResult.TaskResultCriticality.VeryHigh, "", "Error occured when trying to deserialize the value of the attribute '" + aObjectAttribute.Name + "' of class '" + lPropertyInfo.GetType().Name + "'. " + ex.ToString(), "BUSINESSTASK_UPDATEINPUTVALUE");
                                                }
                                            }
                                            // Runs even when loading the reference failed, so the
                                            // property then holds the carrier exactly as parsed
                                            // from the XML.
                                            lPropertyInfo.SetValue(this, lInformationCarrier, null);
                                        }
                                        catch (Exception ex)
                                        {
                                            lReturnedTaskLog.AddTaskError("Error occured when trying to deserialize attribute '" + aObjectAttribute.Name + "' value.", TaskResult.TaskResultCriticality.VeryHigh, "", "Error occured when trying to deserialize the value of the attribute '" + aObjectAttribute.Name + "' of class '" + lPropertyInfo.GetType().Name + "'. " + ex.ToString(), "BUSINESSTASK_UPDATEINPUTVALUE");
                                        }
                                    }
                                }
                                // Reads the property back, so this also runs after the property
                                // was cleared or left unchanged by an error; a null value skips
                                // the rest.
                                object lValue1 = lPropertyInfo.GetValue(this, null);
                                if (lValue1 != null)
                                {
                                    // Both lookups use the declared property type and require an
                                    // exact type match. A type lacking either property is simply
                                    // not decorated with the statement or configuration.
                                    PropertyInfo lPropertyInfoPropertyStatement = lPropertyInfo.PropertyType.GetProperty("PropertyStatement");
                                    if (lPropertyInfoPropertyStatement != null && lPropertyInfoPropertyStatement.PropertyType == typeof(ObjectDetail)) lPropertyInfoPropertyStatement.SetValue(lValue1, aObjectAttribute.PropertyStatement, null);
                                    PropertyInfo lPropertyInfoConfiguration = lPropertyInfo.PropertyType.GetProperty("Configuration");
                                    if (lPropertyInfoConfiguration != null && lPropertyInfoConfiguration.PropertyType == typeof(InformationConfigurationStatement))
                                    {
                                        lPropertyInfoConfiguration.SetValue(lValue1, aObjectAttribute.Configuration, null);
                                        // Read back through the getter instead of reusing
                                        // aObjectAttribute.Configuration. A null result stops
                                        // here, and whatever the getter returns is the object
                                        // whose settings and schema get loaded.
                                        InformationConfigurationStatement lConfiguration = (InformationConfigurationStatement)lPropertyInfoConfiguration.GetValue(lValue1, null);
                                        if (lConfiguration != null)
                                        {
                                            // load settings
                                            if (lConfiguration.GetSettingsObject() != null) InformationConfigurationLoader.LoadSettingsObject(lReturnedTaskLog, lConfiguration, this.myBusinessUniverse, this.myDataContext, this.myExecutionScriptInterpreter, this.myExecutionDynamicDbConnectionManager);
                                            // load schema definition
                                            if (lConfiguration.GetSchemaObject() != null) InformationConfigurationLoader.LoadSchemaObject(lReturnedTaskLog, lConfiguration, this.myBusinessUniverse, this.myDataContext, this.myExecutionScriptInterpreter, this.myExecutionDynamicDbConnectionManager);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A value list is assigned when IsValueList is set; otherwise a plain
                            // value, when one is set, is converted to the property's type.
                            if (aObjectAttribute.IsValueList == true) lPropertyInfo.SetValue(this, aObjectAttribute.GetValues(DataExpressionKind.Literal, this.myExecutionScriptInterpreter), null);
                            else if (aObjectAttribute.Values.Count > 0) lPropertyInfo.SetValue(this, Convert.ChangeType(aObjectAttribute.GetValue(DataExpressionKind.Literal), lPropertyInfo.PropertyType), null);
                        }
                    }
                    catch
                    {
                        // Catches what the inner handlers do not, such as a cast or conversion
                        // failure in the list or single-value branch. It logs at High rather than
                        // VeryHigh criticality and leaves out the exception text.
                        lReturnedTaskLog.AddTaskError("Bad value type (object/single value/value list) defined for the input property named '" + aObjectAttribute.Name + "' of business task called '" + this.Name + "'.", TaskResult.TaskResultCriticality.High, "", "");
                    }
                }
                else
                {
                    lReturnedTaskLog.AddTaskError("Input property named '" + aObjectAttribute.Name + "' of business task called '" + this.Name + "' not existing.", TaskResult.TaskResultCriticality.High, "", "");
                }
            }
            return lReturnedTaskLog;
        }
        /// <summary>
        /// Handles every input in order and merges each per-attribute log, so one failing input
        /// does not stop the others from being assigned.
        /// </summary>
        protected TaskLog UpdateInputPropertiesFromInputValues()
        {
            TaskLog lReturnedTaskLog = new TaskLog();
            foreach (ObjectAttribute lInput in this.Inputs)
            {
                lReturnedTaskLog.AddTaskResults(this.UpdateInputPropertyFromInputValue(lInput, BusinessTaskPropertyKind.Input));
            }
            return lReturnedTaskLog;
        }
        /// <summary>
        /// Passes Output as the kind, so outputs carried as plain Data are skipped. Only object
        /// carriers, such as repository files or database tables, get their property prepared
        /// before Process runs.
        /// </summary>
        protected TaskLog UpdateNonValueOutputPropertiesFromOutputValues()
        {
            TaskLog lReturnedTaskLog = new TaskLog();
            foreach (ObjectAttribute lOutput in this.Outputs)
            {
                lReturnedTaskLog.AddTaskResults(this.UpdateInputPropertyFromInputValue(lOutput, BusinessTaskPropertyKind.Output));
            }
            return lReturnedTaskLog;
        }
        /// <summary>
        /// Same merge by UniqueName as AddInputValues, applied to Outputs.
        /// </summary>
        public void AddOutputValues(List<ObjectAttribute> someAttributes)
        {
            foreach (ObjectAttribute lAttribute in someAttributes)
            {
                ObjectAttribute lOutputAttribute = this.GetOutputWithName(lAttribute.UniqueName);
                if (lOutputAttribute != null) lOutputAttribute.SetValues(lAttribute.Values);
                else this.Outputs.Add(lAttribute);
            }
        }
        /// <summary>
        /// Runs after Process and copies each output property back into its attribute, looking it
        /// up by Name on the runtime type. Every output is visited, object carriers included, and
        /// those receive the carrier instance through SetValue.
        /// </summary>
        protected TaskLog UpdateOutputValuesFromOutputProperties()
        {
            TaskLog lReturnedTaskLog = new TaskLog();
            Type lType = this.GetType();
            foreach (ObjectAttribute lOutput in this.Outputs)
            {
                PropertyInfo lPropertyInfo = lType.GetProperty(lOutput.Name);
                if (lPropertyInfo != null)
                {
                    try
                    {
                        // A value-list output needs a property assignable to List<string>. Any
                        // other type fails the cast and is logged as High in the catch, while a
                        // null property value passes the cast as null.
                        if (lOutput.IsValueList == true) 
                            lOutput.SetValues(((List<string>)lPropertyInfo.GetValue(this, null)));
                        else lOutput.SetValue((lPropertyInfo.GetValue(this, null)));
                    }
                    catch
                    {
                        lReturnedTaskLog.AddTaskError("Bad value type (sigle value/list) defined for the output property named '" + lOutput.Name + "' of business task called '" + this.Name + "'.", TaskResult.TaskResultCriticality.High, "", "");
                    }
                }
                else
                {
                    lReturnedTaskLog.AddTaskError("Output property named '" + lOutput.Name + "' of business task called '" + this.Name + "' not existing.", TaskResult.TaskResultCriticality.High, "", ""); 
                }
            }
            return lReturnedTaskLog;
        }
        public override TaskLog Check()
        {
            return this.Check(null);
        }
        /// <summary>
        /// Validates the attributes whose UniqueName is in the filter, or all of them when the
        /// filter is null. An empty list checks no attribute, but CustomCheck still runs. The loop
        /// body runs exactly once because of the final break.
        /// </summary>
        public TaskLog Check(List<String> someObjectAttributeUniqueNames)
        {
            TaskLog lReturnedTaskLog = new TaskLog();
            while (true)
            {
                foreach (ObjectAttribute lAttribute in this.Inputs)
                {
                    if (someObjectAttributeUniqueNames == null || someObjectAttributeUniqueNames.Any(t => t == lAttribute.UniqueName) == true)
                    {
                        string lTaskResultPrefix = "Input '" + lAttribute.Name + "': ";
                        // Inputs are checked in every area (null) with true as the last flag;
                        // outputs are checked only in MetaData and Configuration with false.
                        TaskLog lAttributeTaskLog = lAttribute.Check(null, this.myBusinessUniverse, true);
                        foreach (TaskResult lTaskResult in lAttributeTaskLog.TaskResults)
                        {
                            if (lTaskResult.Title != null) lTaskResult.Title.SetValue(lTaskResultPrefix + lTaskResult.Title.GetLabel());
                            if (lTaskResult.Description != null) lTaskResult.Description.SetValue(lTaskResultPrefix + lTaskResult.Description.GetLabel());
                            // Tags each result with its origin. Task UniqueName T1, input in1 and
                            // code E5 give T1:input:in1:E5, and for an input named Qty a title
                            // Missing value becomes Input 'Qty': Missing value.
                            lTaskResult.ResultCode = this.UniqueName + ":input:" + lAttribute.UniqueName + ":" + lTaskResult.ResultCode;
                        }
                        lReturnedTaskLog.AddTaskResults(lAttributeTaskLog);
                    }
                }
                foreach (ObjectAttribute lAttribute in this.Outputs)
                {
                    if (someObjectAttributeUniqueNames == null || someObjectAttributeUniqueNames.Any(t => t == lAttribute.UniqueName) == true)
                    {
                        string lTaskResultPrefix = "Output '" + lAttribute.Name + "': ";
                        TaskLog lAttributeTaskLog = lAttribute.Check(new List<ObjectAttribute.ObjectAttributeCheckArea>() { ObjectAttribute.ObjectAttributeCheckArea.MetaData, ObjectAttribute.ObjectAttributeCheckArea.Configuration }, this.myBusinessUniverse, false);
                        foreach (TaskResult lTaskResult in lAttributeTaskLog.TaskResults)
                        {
                            if (lTaskResult.Title != null) lTaskResult.Title.SetValue(lTaskResultPrefix + lTaskResult.Title.GetLabel());
                            if (lTaskResult.Description != null) lTaskResult.Description.SetValue(lTaskResultPrefix + lTaskResult.Description.GetLabel());
                            // Same tagging as for inputs, with output in place of input in both
                            // the prefix and the code.
                            lTaskResult.ResultCode = this.UniqueName + ":output:" + lAttribute.UniqueName + ":" + lTaskResult.ResultCode;
                        }
                        lReturnedTaskLog.AddTaskResults(lAttributeTaskLog);
                    }
                }
                // Task-specific checks come last and are appended without any prefix.
                lReturnedTaskLog.AddTaskResults(this.CustomCheck());
                break;
            }
            return lReturnedTaskLog;
        }
        /// <summary>
        /// Main entry point. The log is passed by ref, so a null log is replaced and the new one
        /// reaches the caller.
        /// </summary>
        public void Execute(ref TaskLog aOutputTaskLog, ScriptInterpreter aScriptInterpreter)
        {
            this.myExecutionScriptInterpreter = aScriptInterpreter;
            if (aOutputTaskLog == null)
            {
                aOutputTaskLog = new TaskLog();
            }
            // State and Status start as Ended and Completed. They are overwritten from the log's
            // Task at the end and stay as set here only when that Task is null.
            this.State = TaskExecutionState.Ended;
            this.Status = TaskExecutionStatus.Completed;
            // A log that already carries a Task keeps it, and that Task's State and Status are
            // what this task copies at the end.
            if (aOutputTaskLog.Task == null) aOutputTaskLog.Task = this.ToTask();
            this.CurrentIndex = 0;
            aOutputTaskLog.AddTaskResults(this.Check());
            aOutputTaskLog.AddTaskResults(this.UpdateInputPropertiesFromInputValues());
            aOutputTaskLog.AddTaskResults(this.UpdateNonValueOutputPropertiesFromOutputValues());
            // The test covers the whole log, including results present before this call, so a log
            // passed in with an error already blocks Process. Check and both property-filling
            // steps run regardless, so all their errors are collected together.
            if (aOutputTaskLog.HasTaskErrorsOrExceptions() == false)
            {
                this.Process(ref aOutputTaskLog);
                // The task log returned here is added to aOutputTaskLog. An output whose property
                // is missing or has the wrong type therefore stops the task by error.
                TaskLog lOutputTaskLog = this.UpdateOutputValuesFromOutputProperties();
                aOutputTaskLog.AddTaskResults(lOutputTaskLog);
                if (lOutputTaskLog.HasTaskErrorsOrExceptions() == true && aOutputTaskLog.Task != null) aOutputTaskLog.Declare_ExecutionStopByError();
            }
            else
            {
                // Any error from checking or filling properties skips Process and the output copy
                // entirely.
                if (aOutputTaskLog.Task != null) aOutputTaskLog.Declare_ExecutionStopByError();
            }
            if (aOutputTaskLog.Task == null) return;
            // Copies back whatever State and Status the log's Task now holds, including any change
            // made by Declare_ExecutionStopByError.
            this.State = aOutputTaskLog.Task.State;
            this.Status = aOutputTaskLog.Task.Status;
        }
        /// <summary>
        /// Stores the connection manager before delegating, so property loading in this run uses
        /// it; the data context field keeps its earlier value.
        /// </summary>
        public void Execute(ref TaskLog aOutputTaskLog, ScriptInterpreter aScriptInterpreter, DynamicDbConnectionManager aDynamicDbConnectionManager)
        {
            this.myExecutionDynamicDbConnectionManager = aDynamicDbConnectionManager;
            this.Execute(ref aOutputTaskLog, aScriptInterpreter);
        }
        /// <summary>
        /// Sets both the connection manager and the data context before delegating; the universe
        /// still comes from a constructor or SetBusinessUniverse.
        /// </summary>
        public void Execute(ref TaskLog aOutputTaskLog, ScriptInterpreter aScriptInterpreter, DynamicDbConnectionManager aDynamicDbConnectionManager, DataContext aDataContext)
        {
            this.myExecutionDynamicDbConnectionManager = aDynamicDbConnectionManager;
            this.myDataContext = aDataContext;
            this.Execute(ref aOutputTaskLog, aScriptInterpreter);
        }
        /// <summary>
        /// The default work is empty: with a log it returns at once, and only a null log is
        /// replaced. Execute always passes a non-null log, so the task's real work happens in a
        /// subclass override.
        /// </summary>
        protected virtual void Process(ref TaskLog aTaskLog)
        {
            if (aTaskLog != null) return;
            aTaskLog = new TaskLog();
        }
        #endregion Methods
    }
}
