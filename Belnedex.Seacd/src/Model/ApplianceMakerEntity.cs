/*
 * Loads an appliance data workbook and keeps its sheets as typed record lists. TryLoadFile finds
 * the file under a directory tree, sets FilePath, FigureDirPath and IsEncrypted, and then calls
 * LoadData. LoadData opens the workbook through ApplianceMaker.TryDecryptExcelFile and fills one
 * collection per sheet. Only the collections carry DataMember, so serialization keeps the loaded
 * data but not the file settings. The private ValueItem type reads key and value rows and converts
 * values by key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Json;
using C1.WPF.Excel;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 機器情報ファイル情報型
    /// </summary>
    [DataContract()]
    public class ApplianceMakerEntity : EntityUidBase
    {
        #region Constants
        /// <summary> 暗号化パスワード </summary>
        private const string DecryptPassWord = "MasterData";
        #endregion

        #region Constructors

        /// <summary>
        /// コンストラクター
        /// </summary>
        public ApplianceMakerEntity()
        {
            // デシリアライズ
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// 機器情報新規作成時に行われる初期化処理です。
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context) { }

        /// <summary>
        /// デシリアライズ開始時に行われる処理です。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        /// <summary>
        /// デシリアライズ終了時に行われる処理です。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) { }
        #endregion

        #region Properties
        /// ファイルパス
        public string FilePath { get; set; }

        /// <summary>姿図ディレクトリパス</summary>
        public string FigureDirPath { get; set; }

        /// <summary>暗号化しているか</summary>
        public bool IsEncrypted { get; set; }

        /// <summary>機器系統型データ格納用コレクション</summary>
        [DataMember]
        public DoRecordKeyList<string, ApplianceGroup> ApplianceGroups { get; set; }

        /// <summary>機器姿図型データ格納用コレクション</summary>
        [DataMember]
        public DoRecordKeyList<string, ApplianceFigure> ApplianceFigures { get; set; }

        /// <summary>機器型式型データ格納用コレクション</summary>
        [DataMember]
        public DoRecordList<ApplianceSpec> ApplianceSpecs { get; set; }

        /// <summary>機器型式系統型データ格納用コレクション</summary>
        [DataMember]
        public DoRecordList<ApplianceSpecGroup> ApplianceSpecGroups { get; set; }

        /// <summary>室内機指定組み合わせ機種特殊分類型データ格納用コレクション</summary>
        [DataMember]
        public DoRecordList<AcGroupCombination> AcGroupCombinations { get; set; }

        /// <summary>室外機セット型特殊分類型データ格納用コレクション</summary>
        [DataMember]
        public DoRecordList<AcSetCombination> AcSetCombinations { get; set; }

        /// <summary>エアコン（非室外機比較）型特殊分類型データ格納用コレクション</summary>
        [DataMember]
        public DoRecordList<AcNonOutdoorGroup> AcNonOutdoorGroups { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// データ読み込み
        /// </summary>
        public void LoadData()
        {
            // When no book comes back, nothing is loaded and the collections keep their previous
            // values, which are null on a new instance. TryLoadFile can then return an entity with
            // unset collections and no message.
            var book = ApplianceMaker.TryDecryptExcelFile(this.FilePath, this.IsEncrypted);

            if (book != null)
            {
                try
                {
                    // Sheets are read in this order under the names given; only the
                    // appliance_figure sheet receives an args value, the others get null.
                    this.ApplianceGroups = ExcelDBTools.LoadSheet<DoRecordKeyList<string, ApplianceGroup>, ApplianceGroup>(book, this.FilePath, "appliance_group", ApplianceGroup.FromRowInfo, null);

                    // FigureDirPath becomes the args object passed on to
                    // ApplianceFigure.FromRowInfo for each row.
                    this.ApplianceFigures = ExcelDBTools.LoadSheet<DoRecordKeyList<string, ApplianceFigure>, ApplianceFigure>(book, this.FilePath,
                           "appliance_figure", ApplianceFigure.FromRowInfo, this.FigureDirPath);

                    this.ApplianceSpecs = ExcelDBTools.LoadSheet<DoRecordList<ApplianceSpec>, ApplianceSpec>(book, this.FilePath,
                        "appliance_spec", ApplianceSpec.FromRowInfo, null);

                    this.ApplianceSpecGroups = ExcelDBTools.LoadSheet<DoRecordList<ApplianceSpecGroup>, ApplianceSpecGroup>(book, this.FilePath,
                        "appliance_spec_group", ApplianceSpecGroup.FromRowInfo, null);

                    this.AcGroupCombinations = ExcelDBTools.LoadSheet<DoRecordList<AcGroupCombination>, AcGroupCombination>(book, this.FilePath,
                        "ac_group_combination", AcGroupCombination.FromRowInfo, null);

                    this.AcSetCombinations = ExcelDBTools.LoadSheet<DoRecordList<AcSetCombination>, AcSetCombination>(book, this.FilePath,
                        "ac_set_combination", AcSetCombination.FromRowInfo, null);

                    this.AcNonOutdoorGroups = ExcelDBTools.LoadSheet<DoRecordList<AcNonOutdoorGroup>, AcNonOutdoorGroup>(book, this.FilePath,
                       "ac_non_outdoor_group", AcNonOutdoorGroup.FromRowInfo, null);

                }
                catch
                {
                    throw;
                }

                // Reached only when every sheet has loaded, since an exception from any LoadSheet
                // call is rethrown to the caller.
                book.Dispose();
            }

        }

        /// <summary>
        ///ファイルパスを文字列として表示
        /// </summary>
        /// <returns>ファイルパス</returns>
        public override string ToString()
        {
            // Returns null when FilePath has not been set.
            return this.FilePath;
        }

        /// <summary>
        /// 機器情報ファイルを読み込む
        /// </summary>
        /// <param name="topDirPath"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static ApplianceMakerEntity TryLoadFile(string topDirPath, string fileName, string figureDirPath, bool isEncrypted)
        {
            ApplianceMakerEntity entity = null;

            string findFilePath = null;
            // fileName is used as a search pattern over topDirPath and all subdirectories, so
            // wildcards apply; when several files match, only the first one returned is loaded.
            // Exceptions here, such as a missing topDirPath, are not caught.
            var itemFilePaths = Directory.GetFiles(topDirPath, fileName, SearchOption.AllDirectories);
            if (itemFilePaths.Length > 0)
            {
                findFilePath = itemFilePaths[0];
            }

            // No match returns null without any message.
            if (findFilePath != null)
            {
                try
                {

                    // データ作成
                    entity = new ApplianceMakerEntity();
                    // These three must be set before LoadData, which reads them to locate the
                    // file, decide on decoding and resolve figures.
                    entity.FilePath = findFilePath;
                    entity.FigureDirPath = figureDirPath;
                    entity.IsEncrypted = isEncrypted;

                    // ファイル読み込み
                    entity.LoadData();
                }
                catch (System.Exception ex)
                {
                    // The message begins with two line breaks and names only the file, not its
                    // folder.
                    var message = "\n\n" + Path.GetFileName(findFilePath) + "のロード失敗";
                    // Shows the error and returns null, as when no file was found.
                    ExceptionLogic.Show(ex, System.Windows.MessageBoxImage.Hand, message);
                    entity = null;
                }
            }

            return entity;
        }
        /// <summary>
        /// 復号処理
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="isEncrypted"></param>
        /// <returns></returns>
        public static C1XLBook TryDecryptExcelFile(string filePath, bool isEncrypted)
        {
            C1XLBook book = null;

            try
            {
                // ファイルを復号する
                byte[] encrypted = File.ReadAllBytes(filePath);
                byte[] decrypted = encrypted;
                // Plain files are loaded from the raw bytes; encrypted ones are first passed
                // through XorEncodeTools.EncodeBytes with the class's fixed password.
                if (isEncrypted)
                {
                    decrypted = XorEncodeTools.EncodeBytes(encrypted, DecryptPassWord);
                }

                var stream = new MemoryStream(decrypted);
                book = new C1XLBook();
                // The bytes are always parsed as OpenXml, so a file in another format, or one read
                // with the wrong isEncrypted setting, fails to load.
                book.Load(stream, FileFormat.OpenXml);
                stream.Close();
            }
            catch
            {
                // Every failure, from reading the file to parsing the workbook, is reported only
                // as a null book.
                book = null;
            }

            return book;
        }


        #endregion

        #region ValueItem

        /// <summary>
        /// キーと値の見えているかの設定用データ型
        /// </summary>
        private class ValueItem : Belnedex.DoRecord.EntityKeyBase<string>
        {
            /// <summary>
            /// 値
            /// </summary>
            public string Value { get; set; }

            /// <summary>
            /// XLSXファイルから読み込んだデータをを実体化する
            /// </summary>
            /// <param name="reader"></param>
            /// <param name="args"></param>
            /// <returns></returns>
            public static ApplianceMakerEntity.ValueItem FromRowInfo(ExcelDBTools.RowInfo reader, object args)
            {
                var item = new ApplianceMakerEntity.ValueItem();

                // Rows supply only the key and value columns; both are read as strings.
                item.Key = ExcelDBTools.ToStringValue(reader, "key");
                item.Value = ExcelDBTools.ToStringValue(reader, "value");

                return item;
            }

            /// <summary>
            /// int値を取得
            /// </summary>
            /// <param name="items"></param>
            /// <param name="key"></param>
            /// <returns></returns>
            public static int GetValueInt(IEnumerable<ApplianceMakerEntity.ValueItem> items, string key)
            {
                int intValue = 0;
                // A missing key or text that does not parse as an int gives 0; e.g. "12" gives 12,
                // while "12.5" gives 0.
                int.TryParse(GetValueString(items, key), out intValue);
                return intValue;
            }


            /// <summary>
            /// bool値を取得
            /// </summary>
            /// <param name="items"></param>
            /// <param name="key"></param>
            /// <returns></returns>
            public static bool GetValueBool(IEnumerable<ApplianceMakerEntity.ValueItem> items, string key)
            {
                bool boolValue = false;
                // bool.TryParse accepts only "true" or "false" in any letter case, so "1" or "yes"
                // yields false.
                bool.TryParse(GetValueString(items, key), out boolValue);
                return boolValue;
            }

            /// <summary>
            /// DateTimeを取得
            /// </summary>
            /// <param name="items"></param>
            /// <param name="key"></param>
            /// <returns></returns>
            public static System.DateTime GetValueDateTime(IEnumerable<ApplianceMakerEntity.ValueItem> items, string key)
            {
                System.DateTime datetimeValue = new System.DateTime();
                // On failure TryParse leaves DateTime.MinValue, the same value the variable
                // started with.
                System.DateTime.TryParse(GetValueString(items, key), out datetimeValue);
                return datetimeValue;
            }

            /// <summary>
            /// string値を取得
            /// </summary>
            /// <param name="items"></param>
            /// <param name="key"></param>
            /// <returns></returns>
            public static string GetValueString(IEnumerable<ApplianceMakerEntity.ValueItem> items, string key)
            {
                string value = null;

                // Keys compare case-insensitively by lowering both sides, e.g. "Version" finds a
                // row keyed "version". The first match wins when keys repeat, and a null key on
                // either side throws.
                var valueItem = items.FirstOrDefault(x => x.Key.ToLower() == key.ToLower());
                if (valueItem != null)
                {
                    value = valueItem.Value;
                }

                return value;
            }
        }
        #endregion

    }
}
