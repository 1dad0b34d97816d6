namespace Quaneren.Nesting.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.6.0.0")]
    internal sealed partial class Nesting : global::System.Configuration.ApplicationSettingsBase {
        
        private static Nesting defaultInstance = ((Nesting)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Nesting())));
        
        public static Nesting Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("NestJob.xml")]
        public string NestJobFile {
            get {
                return ((string)(this["NestJobFile"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("NestResult.xml")]
        public string NestResultFile {
            get {
                return ((string)(this["NestResultFile"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Nest")]
        public string NestFolder {
            get {
                return ((string)(this["NestFolder"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Quaneren")]
        public string QuanerenFolder {
            get {
                return ((string)(this["QuanerenFolder"]));
            }
            set {
                this["QuanerenFolder"] = value;
            }
        }
    }
}
