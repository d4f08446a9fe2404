/*
 * Exposes an OLE DB connection configuration as typed settings, reading the server name, database
 * kind and connection string from its option detail by attribute name. Initialize supplies an
 * empty configuration when none is held, stamps the kind name and swaps in a fresh three-attribute
 * option detail merged with the existing one. Both DatabaseConnectionManager.Create overloads
 * build any manager they return around this class, and GetSettings casts to it, so other settings
 * types come back as null there.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace cor_bizLibDatabase_blb.connectionKinds.oleDb {
    public class ConnectionSettings_OleDb : raldelio.data.settings.ConnectionSettings {
        [XmlElement("serverName")]
        public string ServerName {
            get {
                // With no configuration held this returns null instead of reading the option
                // detail; ConnectionString behaves the same way.
                return myConnectionConfiguration?.OptionDetail.GetAttributeStringValue("ServerName");
            }
        }

        public raldelio.data.database.DatabaseKind DatabaseKind {
            get {
                // Example: a DatabaseKind attribute of "Oracle", as
                // DatabaseConnectionManager.Create writes for DatabaseKind.Oracle, parses back to
                // DatabaseKind.Oracle.
                switch(myConnectionConfiguration) {
                    case null:
                    return raldelio.data.database.DatabaseKind.None;
                    default:
                    var lDatabaseKindAttributeValue = myConnectionConfiguration.OptionDetail.GetAttributeStringValue("DatabaseKind");
                    // The parse ignores case. A missing or unparseable value gives None. A
                    // numeric string parses even if the number names no defined kind.
                    if(Enum.TryParse<raldelio.data.database.DatabaseKind>(lDatabaseKindAttributeValue, true, out var lDatabaseKind)) {
                        return lDatabaseKind;
                    } else {
                        return raldelio.data.database.DatabaseKind.None;
                    }
                }
            }
        }

        [XmlElement("connectionString")]
        public string ConnectionString {
            get {
                return myConnectionConfiguration?.OptionDetail.GetAttributeStringValue("ConnectionString");
            }
        }

        public ConnectionSettings_OleDb() : base() { }

        public ConnectionSettings_OleDb(raldelio.data.connections.ConnectionConfiguration aConnectionConfiguration) : base(aConnectionConfiguration) { }

        protected override void Initialize() {
            switch(myConnectionConfiguration) {
                case null:
                    myConnectionConfiguration = new raldelio.data.connections.ConnectionConfiguration();
                    break;
            }
            // The kind name is overwritten unconditionally, so a configuration built by
            // DatabaseConnectionManager.Create under a name such as "database$oracle" becomes
            // "database$oledb" once Initialize runs on it.
            myConnectionConfiguration.ConnectionKindUniqueName = "database$oledb";
            // Unlike the SqlClient templates, this one also declares DatabaseKind as a text
            // attribute.
            raldelio.data.objects.ObjectDetail lOptionDetail = new raldelio.data.objects.ObjectDetail() {
                Attributes = new List<raldelio.data.objects.ObjectAttribute> {
                    new raldelio.data.objects.ObjectAttribute("ServerName", raldelio.data.objects.ObjectAttributeValueType.Text),
                    new raldelio.data.objects.ObjectAttribute("DatabaseKind", raldelio.data.objects.ObjectAttributeValueType.Text),
                    new raldelio.data.objects.ObjectAttribute("ConnectionString", raldelio.data.objects.ObjectAttributeValueType.Text)
                }
            };
            // The merge runs between this template and the stored detail using the two incremental
            // modes listed.
            lOptionDetail.Update(myConnectionConfiguration.OptionDetail, null, new List<raldelio.data.UpdateMode>() { raldelio.data.UpdateMode.Incremental_AddItemsMissingInTarget, raldelio.data.UpdateMode.Incremental_UpdateCommonItems });
            // The template object, not the stored one, becomes the option detail, so code still
            // holding the old OptionDetail reference no longer sees the configuration's detail.
            myConnectionConfiguration.OptionDetail = lOptionDetail;
        }
    }
}
