/*
 * Resolves the objects behind a configuration statement's two references. For each one it asks the
 * runtime business universe for the class registered under an entity kind and unique name, loads
 * the reference as that type through InformationReferenceLoader, and stores the result on the
 * reference only when it has the expected base type. Each step returns silently when the
 * statement, its reference or the universe is missing.
 */
using System;
using raldelio.business.entities;
using raldelio.data.configuration;
using raldelio.data.context;
using raldelio.data.schema;
using raldelio.data.settings;
using raldelio.system.script;
using raldelio.system.tracking;
using cor_bizLibDatabase_blb.connectionKinds;
using cor_runtime_wdl.business.universe;

namespace cor_runtime_wdl.data.configuration
{
    /// <summary>
    /// Loads the format settings and the schema a configuration statement refers to, as the types
    /// the business universe gives for its information format and kind.
    /// </summary>
    public static class InformationConfigurationLoader
    {
        public static void LoadSettingsObject(TaskLog taskLog, InformationConfigurationStatement configurationStatement, RuntimeBusinessUniverse businessUniverse, DataContext dataContext, ScriptInterpreter scriptInterpreter, DynamicDbConnectionManager connectionManager = null)
        {
            if (configurationStatement == null || configurationStatement.SettingsDefinitionReference == null || businessUniverse == null)
                return;
            // The settings type is keyed by the format's unique name. A null type makes XML
            // sources end in a logged warning, while text, script and context sources are still
            // read.
            Type lType = businessUniverse.GetBusinessObjectType(BasicBusinessEntity.DocumentFormatSettings, configurationStatement.InformationFormatUniqueName);
            object lObject = InformationReferenceLoader.Load(configurationStatement.SettingsDefinitionReference, lType, taskLog, dataContext, scriptInterpreter, connectionManager);
            // Any other result, including null or a plain string from a text source, leaves the
            // reference's Object as it was.
            if (lObject is FormatSettings)
                configurationStatement.SettingsDefinitionReference.Object = lObject;
        }

        public static void LoadSchemaObject(TaskLog taskLog, InformationConfigurationStatement configurationStatement, RuntimeBusinessUniverse businessUniverse, DataContext dataContext, ScriptInterpreter scriptInterpreter, DynamicDbConnectionManager connectionManager = null)
        {
            if (configurationStatement == null || configurationStatement.SchemaDefinitionReference == null || businessUniverse == null)
                return;
            // Unlike the settings, the schema type is keyed by the information kind's unique name.
            Type lType = businessUniverse.GetBusinessObjectType(BasicBusinessEntity.DataSchema, configurationStatement.InformationKindUniqueName);
            object lObject = InformationReferenceLoader.Load(configurationStatement.SchemaDefinitionReference, lType, taskLog, dataContext, scriptInterpreter, connectionManager);
            if (lObject is BaseDataSchema)
                configurationStatement.SchemaDefinitionReference.Object = lObject;
        }

        /// <summary>
        /// Loads both the settings and the schema. The two database field names are taken in the
        /// callers' form; none of the sources read here uses them.
        /// </summary>
        public static void LoadObjects(TaskLog taskLog, InformationConfigurationStatement configurationStatement, RuntimeBusinessUniverse businessUniverse, DataContext dataContext, ScriptInterpreter scriptInterpreter, DynamicDbConnectionManager connectionManager = null, string dbField_LogicallyDeleted = null, string dbField_Desactivation = null)
        {
            // Settings come first. Because the loader catches and logs its own exceptions, a
            // settings reference that fails to load does not keep the schema from being tried.
            LoadSettingsObject(taskLog, configurationStatement, businessUniverse, dataContext, scriptInterpreter, connectionManager);
            LoadSchemaObject(taskLog, configurationStatement, businessUniverse, dataContext, scriptInterpreter, connectionManager);
        }
    }
}
