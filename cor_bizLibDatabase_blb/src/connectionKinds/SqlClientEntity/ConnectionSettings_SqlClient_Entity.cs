/*
 * Exposes a SqlClient entity connection configuration as typed settings, reading the server name,
 * database kind and connection string from its option detail by attribute name. Initialize
 * supplies an empty configuration when none is held, stamps the kind name and repairs the option
 * detail against a two-attribute template. The kind name it writes is the one
 * DatabaseConnectionManager.CreateConnectionSettings matches to return this class, while
 * DatabaseConnectionManager.Create returns null for that same name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace cor_bizLibDatabase_blb.connectionKinds.SqlClientEntity {
    public class ConnectionSettings_SqlClient_Entity : raldelio.data.settings.ConnectionSettings {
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
                // Example: a stored value of "mssqlserver" yields DatabaseKind.MSSqlServer, and
                // with no configuration at all the result is None without looking at any
                // attribute.
                switch(myConnectionConfiguration) {
                    case null:
                    return raldelio.data.database.DatabaseKind.None;
                    default:
                    var lDatabaseKindAttributeValue = myConnectionConfiguration.OptionDetail.GetAttributeStringValue("DatabaseKind");
                    // The parse ignores case. A missing or unparseable value gives None.
                    // DatabaseKind is not in the repair template, so this depends on what the
                    // stored configuration already holds.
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

        public ConnectionSettings_SqlClient_Entity() : base() { }

        public ConnectionSettings_SqlClient_Entity(raldelio.data.connections.ConnectionConfiguration aConnectionConfiguration) : base(aConnectionConfiguration) { }

        protected override void Initialize() {
            switch(myConnectionConfiguration) {
                case null:
                    myConnectionConfiguration = new raldelio.data.connections.ConnectionConfiguration();
                    break;
            }
            // The kind name is overwritten whatever it held before, so a configuration passed in
            // under another kind is relabelled as this one.
            myConnectionConfiguration.ConnectionKindUniqueName = "database$sqlclient_entity";
            myConnectionConfiguration.OptionDetail.Repair(new raldelio.data.objects.ObjectDetail {
                Attributes = new List<raldelio.data.objects.ObjectAttribute> {
                    new raldelio.data.objects.ObjectAttribute("ServerName", raldelio.data.objects.ObjectAttributeValueType.Text),
                    new raldelio.data.objects.ObjectAttribute("ConnectionString", raldelio.data.objects.ObjectAttributeValueType.Text)
                }
            }, null, null);
        }
    }
}
