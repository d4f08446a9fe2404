/*
 * Holds the values of an FTP repository inside a generic connection configuration. Initialize
 * makes sure a configuration exists, marks it as the FTP kind and gives it an option detail with
 * the four expected attributes. The properties read those attributes on each access, so a change
 * to the detail shows at once.
 */
using System;
using System.Collections.Generic;
using raldelio.data.connections;
using raldelio.data.objects;

namespace cor_bizLibStandard_blb.connectionKinds.ftp {
    /// <summary>
    /// FTP settings. Every value is read from the ServerName, Port, UserName and Password option
    /// attributes of the configuration; an empty port is FTP's 21, an empty user name logs in
    /// anonymously.
    /// </summary>
    public class ConnectionSettings_Ftp : raldelio.data.settings.ConnectionSettings {
        public string ServerName {
            get {
                return myConnectionConfiguration.OptionDetail.GetAttributeStringValue("ServerName");
            }
        }

        public int Port {
            get {
                // TryParse fails on empty, missing or non-numeric text, so "" gives 21 while
                // "2121" gives 2121.
                int lPort;
                return int.TryParse(myConnectionConfiguration.OptionDetail.GetAttributeStringValue("Port"), out lPort) ? lPort : 21;
            }
        }

        public string UserName {
            get {
                return myConnectionConfiguration.OptionDetail.GetAttributeStringValue("UserName");
            }
        }

        public string Password {
            get {
                return myConnectionConfiguration.OptionDetail.GetAttributeStringValue("Password");
            }
        }

        public ConnectionSettings_Ftp() : base() { }

        public ConnectionSettings_Ftp(ConnectionConfiguration aConnectionConfiguration) : base(aConnectionConfiguration) { }

        protected override void Initialize() {
            if(myConnectionConfiguration == null) {
                myConnectionConfiguration = new ConnectionConfiguration();
            }
            // Create lower-cases this kind name, so "Ftp" makes it pick the FTP manager again for
            // this configuration.
            myConnectionConfiguration.ConnectionKindUniqueName = BasicConnectionKind.Ftp.ToString();
            // The template takes the stored option values before it replaces the old detail.
            ObjectDetail lOptionDetail = new ObjectDetail() {
                Attributes = new List<ObjectAttribute> {
                    new ObjectAttribute("ServerName", ObjectAttributeValueType.Text),
                    new ObjectAttribute("Port", ObjectAttributeValueType.Text),
                    new ObjectAttribute("UserName", ObjectAttributeValueType.Text),
                    new ObjectAttribute("Password", ObjectAttributeValueType.Text)
                }
            };
            lOptionDetail.Update(myConnectionConfiguration.OptionDetail, null, new List<raldelio.data.UpdateMode>() { raldelio.data.UpdateMode.Incremental_AddItemsMissingInTarget, raldelio.data.UpdateMode.Incremental_UpdateCommonItems });
            // The configuration now holds the rebuilt detail with the four attributes that the
            // properties read.
            myConnectionConfiguration.OptionDetail = lOptionDetail;
        }
    }
}
