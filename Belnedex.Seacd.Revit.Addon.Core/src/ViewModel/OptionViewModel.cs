/*
 * Edits a copy of the family folder setting: the constructor reads it from the shared application
 * config, and Save writes it back and saves the config. The config is unchanged until Save is
 * called.
 */
using Belnedex.Seacd.Revit.Plugin.Core;

namespace Belnedex.Seacd.Revit.Addon.Core.ViewModel
{
    /// <summary>
    /// オプション画面のViewModel。設定のコピーを編集し、Saveで設定へ戻して保存する。
    /// </summary>
    public class OptionViewModel
    {
        public OptionViewModel()
        {
            RugGenericFamilyDirectoryPath = Application.SefrAppConfig.RugGenericFamilyDirectoryPath;
        }

        /// <summary>RUGファミリフォルダ</summary>
        public string RugGenericFamilyDirectoryPath { get; set; }

        /// <summary>編集した値を設定に戻してファイルに保存する。</summary>
        public void Save()
        {
            // Null is stored as an empty string.
            Application.SefrAppConfig.RugGenericFamilyDirectoryPath = RugGenericFamilyDirectoryPath ?? "";
            Application.SefrAppConfig.Save();
        }
    }
}
