namespace Belnedex.Seacd.Properties {
    /// <summary>
    ///  プロパティのリスト
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.13.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        ///  メソッドのスタブ
        /// </summary>
        public Settings() {
        }

        /// <summary>
        ///  メソッドのスタブ
        /// </summary>
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }

        /// <summary>
        ///  メソッドのスタブ
        /// </summary>
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
        
        /// <summary>
        ///  既定の設定値。
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// AppDataFolder 以下にあるソフトウェア毎のデータサブディレクトリパスを取得します。
        /// 
        /// 例：Belnedex System Planning\Seacd\2
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"Belnedex System Planning\Seacd\2")]
        public string AppDataSubDirPath {
            get {
                return ((string)(this["AppDataSubDirPath"]));
            }
        }
    }
}
