/*
 * Keeps the list of table customizations and one static default customization. The default is
 * built from the AcItems and VItems sheets of an embedded spreadsheet the first time any container
 * is constructed or deserialized. LoadData reads the user's customizations from a JSON file in the
 * given directory, preferring FileName and falling back to OldFileName. A list loaded from
 * OldFileName also has each customization passed through Convart_2_0_281. Loading refreshes every
 * user column container against the shared default before the list is replaced, and SaveUserJson
 * writes the whole container back as JSON.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 表のカスタマイズコンテナクラス
    /// </summary>
    [DataContract]
    public class ApplianceTableCustomContainer : EntityContainer<DoRecordUidList<ApplianceTableCustom>, ApplianceTableCustom>
    {
        public const string EmbeddedResourceName = ".Resource.Excel.AppTableColumn.xlsx";
        public const string OldFileName = "AppTableCustom.json";
        public const string FileName = "AppTableCustom2.json";
        /// <summary>
        /// Shared by all instances and created once; later constructions find it non-null and skip
        /// the spreadsheet load.
        /// </summary>
        public static ApplianceTableCustom DefaultCustom;
        #region コンストラクタ
        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public ApplianceTableCustomContainer()
        {
            this.Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
            if (DefaultCustom == null)
            {
                DefaultCustom = new ApplianceTableCustom();
                // Gets the reserved Uid, so IsDefault is true for this instance.
                DefaultCustom.Uid = ApplianceTableCustom.DefaultCustimUid;
                DefaultCustom.Name = "デフォルト";
                DefaultCustom.AcColumnContainer.LoadDefaultData(ApplianceTableCustomContainer.EmbeddedResourceName, "AcItems");
                DefaultCustom.VColumnContainer.LoadDefaultData(ApplianceTableCustomContainer.EmbeddedResourceName, "VItems");
            }
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }
        #endregion

        #region メソッド
        /// <summary>
        /// ユーザリストファイルが互換性のあるバージョンである場合にアップデートする。
        /// </summary>
        /// <param name="filePath">ユーザーリストファイルのパス</param>
        public void UpdateUserJson(string filePath)
        {
            try
            {
                // ファイルが存在する場合は読み込んで置き換える
                if (File.Exists(filePath))
                {
                    // Deserializing also runs OnDeserializing, which makes sure DefaultCustom
                    // exists before the loop below reads it.
                    var newCustomContainer = EntityBase.DeserializeJsonFile<ApplianceTableCustomContainer>(filePath);
                    if (newCustomContainer != null)
                    {
                        // デフォルトデータを更新
                        foreach (var newCustom in newCustomContainer.Items)
                        {
                            // Each loaded customization's appliance and ventilation containers are
                            // updated against the matching containers of the shared default.
                            newCustom.AcColumnContainer.UpdateDefault(ApplianceTableCustomContainer.DefaultCustom.AcColumnContainer);
                            newCustom.VColumnContainer.UpdateDefault(ApplianceTableCustomContainer.DefaultCustom.VColumnContainer);
                        }

                        // アイテムを置き換え
                        Items.Clear();
                        // Items are replaced only after every loaded customization is updated. An
                        // exception before Items.Clear leaves the current list as it was, and the
                        // empty catch reports nothing.
                        Items.AddRange(newCustomContainer.Items);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// カスタマイズリストをユーザリストとして保存する。
        /// </summary>
        /// <param name="filePath">ユーザーリストファイルのパス</param>
        public void SaveUserJson(string filePath)
        {
            try
            {
                // A write failure is shown to the user, so a lost save does not go unnoticed.
                File.WriteAllText(filePath, SerializeJson(), Encoding.UTF8);
            }
            catch (System.Exception ex)
            {
                ExceptionLogic.Show(ex);
            }
        }

        /// <summary>
        /// データを読み込む
        /// </summary>
        /// <param name="generalDirPath">汎用パス</param>
        public void LoadData(string generalDirPath)
        {
            // ユーザーJson
            var userJsonFilePath = Path.Combine(generalDirPath, FileName);
            // The newer file wins, and the old file is read only when the newer one is absent.
            // With neither file present, Items is left as it was.
            if (File.Exists(userJsonFilePath))
            {
                UpdateUserJson(userJsonFilePath);
            }
            else
            {
                var oldUserJsonFilePath = Path.Combine(generalDirPath, OldFileName);
                if (File.Exists(oldUserJsonFilePath))
                {
                    UpdateUserJson(oldUserJsonFilePath);
                    // 2.0.281崩壊を救済するリコンバート処理
                    foreach (var item in Items)
                    {
                        // Runs after UpdateUserJson has replaced Items, so it converts the
                        // customizations just loaded from the old file; data read from FileName
                        // never passes through it.
                        ApplianceTableCustom.Convart_2_0_281(DefaultCustom, item);
                    }
                }
            }
        }
        #endregion
    }
}
