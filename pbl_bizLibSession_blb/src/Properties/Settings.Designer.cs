namespace pbl_bizLibSession_blb.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=dbhost.example\\DEVBDD;Initial Catalog=ENT_CENTRAL_DB;Integrated Security=True")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string ENT_CENTRAL_DBConnectionString {
            get {
                return ((string)(this["ENT_CENTRAL_DBConnectionString"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=dbhost.example\\DEVBDD;Initial Catalog=PTF_CENTRAL_DB;Integrated Security=True")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string PTF_CENTRAL_DBConnectionString {
            get {
                return ((string)(this["PTF_CENTRAL_DBConnectionString"]));
            }
        }
    }
}
