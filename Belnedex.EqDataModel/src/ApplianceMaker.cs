/*
 * Reads a maker's master data from spreadsheet files and serves its catalogs and entities.
 * ApplianceMaker.TryLoadFile opens the maker's info workbook through TryDecryptExcelFile. It reads
 * the overview sheet as key/value rows with the private ValueItem helpers, then reads the catalog
 * sheet into Catalogs, passing the maker to each row. Entities are not read at that point:
 * GetEntity loads an entity file the first time a catalog asks for it and caches it in Entities.
 * GetLatestCatalogCollection picks the newest catalog per EqTypeKey and VAcType, and CompareTo
 * orders makers by ViewOrder. The separate ApplianceModelNumberRegex class turns slash-separated
 * text into a list of regular expressions for matching.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace Belnedex.EqDataModel
{
    /// <summary>
    /// メーカー
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute()]
    public class ApplianceMaker : EntityUidBase, IComparable<ApplianceMaker>
    {
        /// <summary>
        /// Marks info files. ApplianceMakerContainer searches for names ending in this suffix plus
        /// MakerDataFileExp, and TryLoadFile treats any file with the same extension that lacks it
        /// (compared lowercased) as a data file.
        /// </summary>
        public const string MakerDataFileSuffix = "_Info";
        public const string MakerDataFileExp = ".dat";
        /// <summary>
        /// Key handed to XorEncodeTools.EncodeBytes in TryDecryptExcelFile, used only when the
        /// workbook is flagged as encrypted.
        /// </summary>
        private const string DecryptPassWord = "MasterData";

        /// <summary>
        /// ユーザーメーカーの最初のバージョン
        /// </summary>
        public static readonly Version UserMasterVersion1_0_1_0 = new Version(1, 0, 1, 0);
        /// <summary>
        /// UserMasterWriteVersion below refers to this same instance.
        /// </summary>
        public static readonly Version UserMasterVersion2_0_520_0 = new Version(2, 0, 520, 0);

        /// <summary>
        /// ユーザーメーカーの書き込み用バージョン
        /// </summary>
        public static readonly Version UserMasterWriteVersion = UserMasterVersion2_0_520_0;

        #region Serializationシステム

        public ApplianceMaker()
        {
            this.Initialize(new global::System.Runtime.Serialization.StreamingContext());
        }

        private void Initialize(global::System.Runtime.Serialization.StreamingContext context)
        {
        }

        [global::System.Runtime.Serialization.OnDeserializingAttribute()]
        private void OnDeserializing(global::System.Runtime.Serialization.StreamingContext context)
        {
            // DataContractSerializer does not run constructors, so this hook runs the same
            // Initialize that the constructor calls.
            this.Initialize(context);
        }

        [global::System.Runtime.Serialization.OnDeserializedAttribute()]
        private void OnDeserialized(global::System.Runtime.Serialization.StreamingContext context)
        {

        }

        #endregion

        /// <summary>
        /// マスコンテナ紐づけ時のコンテナへの参照
        /// </summary>
        public ApplianceMakerContainer Container
        {
            // The getter is private because the reference is only used to resolve FigureDirPath.
            // TryLoadFile sets it to the loading container.
            private get;
            set;
        }

        /// <summary>
        /// メーカーのタイトル
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// ユーザーマスタであるか
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsMakerData
        {
            get;
            set;
        }

        /// <summary>
        /// 表示順
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ViewOrder
        {
            get;
            set;
        }

        /// <summary>
        /// 更新日時
        /// </summary>
        [DataMember()]
        public DateTime UpdateDate
        {
            get;
            set;
        }

        /// <summary>
        /// スタブロ掲載番号
        /// </summary>
        [DataMember()]
        public int? StabroNumber
        {
            get;
            set;
        }

        /// <summary>
        /// フォーマットのバージョン
        /// </summary>
        [DataMember()]
        public Version FormatVersion
        {
            get;
            set;
        }

        /// <summary>
        /// 機種カタログ
        /// </summary>
        [DataMember()]
        public DoRecordUidList<ApplianceMakerCatalog> Catalogs
        {
            get;
            set;
        }

        /// <summary>
        /// 機種エンティティ
        /// </summary>
        [DataMember()]
        public DoRecordUidList<ApplianceMakerEntity> Entities
        {
            get;
            set;
        }

        /// <summary>
        /// インフォファイルのパス
        /// </summary>
        public string InfoFilePath
        {
            get;
            set;
        }

        /// <summary>
        /// データファイルのパス
        /// </summary>
        public IList<string> DataFilePathList
        {
            get;
            set;
        }

        /// <summary>
        /// 図面フォルダのパス
        /// </summary>
        public string FigureDirPath
        {
            get
            {
                // Requires Container to be set, as TryLoadFile does. The path is shared by all
                // makers of one container and is passed on to entity loading.
                return this.Container.FigureDirPath;
            }
        }

        public bool IsEncrypted
        {
            get;
            set;
        }

        public void LoadData()
        {
        }

        /// <summary>
        /// エンティティを取得する
        /// ロードは遅延でおこなう
        /// </summary>
        /// <param name="catalogUid">カタログのUid</param>
        /// <param name="resultEx"></param>
        /// <returns></returns>
        public ApplianceMakerEntity GetEntity(Guid catalogUid, out Exception resultEx)
        {
            // Stays null unless entity loading reports an error, so a cache hit always leaves it
            // null.
            resultEx = null;

            // TryLoadFile does not fill Entities, so the list is created on first use and then
            // serves as a cache of loaded entities keyed by Uid.
            if (this.Entities == null)
            {
                this.Entities = new DoRecordUidList<ApplianceMakerEntity>();
            }

            var current = this.Catalogs[catalogUid];
            var res = this.Entities.TryItem(current.EntityUid);

            if (res == null)
            {
                // On a cache miss, the entity file named by the catalog is loaded from the folder
                // that holds the info file, together with the container's figure folder.
                res = ApplianceMakerEntity.TryLoadFile(
                    Path.GetDirectoryName(this.InfoFilePath), current.EntityFileName, this.FigureDirPath, true, out resultEx);

                if (res != null)
                {
                    // Every catalog that names the same file gets the loaded entity's Uid. A later
                    // GetEntity for any of them then finds the entity in the cache instead of
                    // reading the file again. Example: catalogs A and B both name file X; loading
                    // through A also sets B.EntityUid.
                    foreach (var item in this.Catalogs)
                    {
                        if (item.EntityFileName == current.EntityFileName)
                        {
                            item.EntityUid = res.Uid;
                        }
                    }

                    // Only a successful load is cached, so a failed load is tried again on the
                    // next call.
                    this.Entities.Add(res);
                }
            }

            return res;
        }

        /// <summary>
        /// 各機種区分の最後に作成されたカタログを抜き出しコレクションを返す
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ApplianceMakerCatalog> GetLatestCatalogCollection()
        {
            var res = new List<ApplianceMakerCatalog>();

            // Groups by the pair of EqTypeKey and VAcType, so the same key with a different
            // VAcType forms a separate group.
            var viewCatalogList = from catalog in this.Catalogs
                              group catalog by new { catalog.EqTypeKey, catalog.VAcType } into g
                              select g;

            foreach (var viewGroup in viewCatalogList)
            {
                // A group is never empty, so c is never null. The newest CreationDate wins, and
                // ties keep the earlier catalog in Catalogs order because OrderByDescending is
                // stable. Example: two ventilation catalogs with key K, one older and one newer,
                // give only the newer.
                var c = viewGroup.OrderByDescending(item => item.CreationDate).FirstOrDefault();

                res.Add(c);
            }

            return res;
        }

        public override string ToString()
        {
            // Null when the overview sheet had no Title row.
            return this.Title;
        }

        /// <summary>
        /// IComparable実装
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(ApplianceMaker other)
        {
            // Sorts by ViewOrder ascending, and equal orders give 0. A null other gives -1, so
            // null sorts after every maker. Example: ViewOrder 3 against 5 gives -1, and 5 against
            // 3 gives 1.
            int res = 0;

            if (other == null)
            {
                res = -1;
            }
            else
            {
                if (this.ViewOrder < other.ViewOrder)
                {
                    res = -1;
                }
                else if (this.ViewOrder > other.ViewOrder)
                {
                    res = 1;
                }
            }

            return res;
        }

        #region ファイル操作

        /// <summary>
        /// Excel DBの読み込み
        /// </summary>
        /// <param name="infoFilePath"></param>
        /// <param name="resultEx"></param>
        /// <returns></returns>
        public static ApplianceMaker TryLoadFile(ApplianceMakerContainer container, string infoFilePath, bool isEncrypted, out Exception resultEx)
        {
            ApplianceMaker res = null;
            resultEx = null;
            // Stays null when no data file is found. In that case no workbook is opened, and the
            // method returns null with resultEx also null.
            List<string> exceptFileNames = null;

            C1.WPF.Excel.C1XLBook book = null;

            var infoExp = Path.GetExtension(infoFilePath);
            // Searches the info file's folder and all its subfolders for files with the info
            // file's extension.
            var files = Directory.GetFiles(Path.GetDirectoryName(infoFilePath), "*" + infoExp, SearchOption.AllDirectories);

            foreach (var file in files)
            {
                var fileName = Path.GetFileNameWithoutExtension(file).ToLower();

                // The info file's own name contains the suffix, so it is excluded. Example: with
                // "Maker_Info.dat" and "Pumps.dat" in the folder, only "Pumps.dat" is kept.
                if (fileName.IndexOf(ApplianceMaker.MakerDataFileSuffix.ToLower()) < 0 && File.Exists(file))
                {
                    if (exceptFileNames == null)
                    {
                        exceptFileNames = new List<string>();
                    }

                    exceptFileNames.Add(file);
                }
            }
            
            if (exceptFileNames != null)
            {
                // The workbook is opened only once a data file exists. TryDecryptExcelFile returns
                // null on any failure, and that also leads to a null result.
                book = ApplianceMaker.TryDecryptExcelFile(infoFilePath, isEncrypted);
            }

            if (book != null)
            {
                try
                {
                    res = new ApplianceMaker();
                    res.Container = container;
                    res.InfoFilePath = infoFilePath;
                    res.DataFilePathList = exceptFileNames;
                    res.IsEncrypted = isEncrypted;

                    // The overview sheet is a key/value list. The lookups below match keys
                    // case-insensitively and take the first matching key.
                    var headerInfoItems = ExcelDBTools.LoadSheet<List<ApplianceMaker.ValueItem>, ApplianceMaker.ValueItem>(book,
                        infoFilePath, "overview", ApplianceMaker.ValueItem.FromRowInfo);

                    // A missing or malformed Uid or FormatVersion throws here, and the catch turns
                    // that into a null result with the exception in resultEx. The other fields
                    // fall back to defaults instead: 0, false, DateTime.MinValue or null.
                    res.Uid = new Guid(ApplianceMaker.ValueItem.GetValueString(headerInfoItems, "Uid"));
                    res.Title = ApplianceMaker.ValueItem.GetValueString(headerInfoItems, "Title");
                    res.IsMakerData = ApplianceMaker.ValueItem.GetValueBool(headerInfoItems, "IsMakerData");
                    res.ViewOrder = ApplianceMaker.ValueItem.GetValueInt(headerInfoItems, "ViewOrder");
                    res.UpdateDate = ApplianceMaker.ValueItem.GetValueDateTime(headerInfoItems, "UpdateDate");
                    res.StabroNumber = ApplianceMaker.ValueItem.GetValueNullableInt(headerInfoItems, "StabroNumber");
                    res.FormatVersion = new Version(ApplianceMaker.ValueItem.GetValueString(headerInfoItems, "FormatVersion"));

                    // The maker is passed as the row argument so that
                    // ApplianceMakerCatalog.FromRowInfo sets each catalog's Maker back-reference.
                    res.Catalogs = ExcelDBTools.LoadSheet<DoRecordUidList<ApplianceMakerCatalog>, ApplianceMakerCatalog>(book,
                        infoFilePath, "catalog", ApplianceMakerCatalog.FromRowInfo, res);
                }
                catch (Exception ex)
                {
                    resultEx = ex;
                    res = null;
                }

                // Runs after success and after a caught exception alike.
                book.Dispose();
            }

            return res;
        }

        public static C1.WPF.Excel.C1XLBook TryDecryptExcelFile(string filePath, bool isEncrypted)
        {
            C1.WPF.Excel.C1XLBook res = null;

            try
            {
                // Any failure, from reading the file to parsing the workbook, is swallowed by the
                // catch and shows up only as a null result.
                var bytes = File.ReadAllBytes(filePath);

                //XORで暗号化したデータを複合化する
                byte[] fileBytes = bytes;

                if (isEncrypted)
                {
                    // When isEncrypted is false, the bytes are loaded unchanged.
                    fileBytes = XorEncodeTools.EncodeBytes(bytes, DecryptPassWord);
                }

                //エクセルファイルを読み込む
                System.IO.MemoryStream stream = new System.IO.MemoryStream(fileBytes);

                res = new C1.WPF.Excel.C1XLBook();
                // The content must be an OpenXml (xlsx) workbook.
                res.Load(stream, C1.WPF.Excel.FileFormat.OpenXml);

                stream.Close();
            }
            catch
            {
                res = null;
            }

            return res;
        }

        #endregion

        #region KeyValueItem　クラス
        /// <summary>
        /// ディクショナリの代替クラス
        /// </summary>
        private class ValueItem : EntityKeyBase<string>
        {
            public string Value
            {
                get;
                set;
            }

            /// <summary>
            /// Reads one row of the overview sheet from its "key" and "value" columns.
            /// </summary>
            public static ValueItem FromRowInfo(ExcelDBTools.RowInfo reader, object args)
            {
                ValueItem res = new ValueItem();

                res.Key = ExcelDBTools.ToStringValue(reader, "key");
                res.Value = ExcelDBTools.ToStringValue(reader, "value");

                return res;
            }

            public static int GetValueInt(IEnumerable<ValueItem> items, string key)
            {
                // TryParse leaves 0 when the key is missing or the text is not an integer; for
                // example, "abc" gives 0.
                int.TryParse(GetValueString(items, key), out var res);

                return res;
            }

            public static int? GetValueNullableInt(IEnumerable<ValueItem> items, string key)
            {
                int? res = null;

                // Unlike GetValueInt, missing or unparsable text gives null rather than 0.
                if(int.TryParse(GetValueString(items, key), out var r))
                {
                    res = r;
                }

                return res;
            }

            public static bool GetValueBool(IEnumerable<ValueItem> items, string key)
            {
                // Only "true" or "false" text, in any letter case, parses; anything else gives
                // false.
                bool.TryParse(GetValueString(items, key), out var res);

                return res;
            }

            public static DateTime GetValueDateTime(IEnumerable<ValueItem> items, string key)
            {
                // A failed parse gives DateTime.MinValue.
                DateTime.TryParse(GetValueString(items, key), out var res);

                return res;
            }

            public static string GetValueString(IEnumerable<ValueItem> items, string key)
            {
                string res = null;
                // Both sides are lowercased, so "uid" matches "Uid". The first match wins among
                // duplicate keys, and no match gives null.
                var item = items.FirstOrDefault(x => x.Key.ToLower() == key.ToLower());

                if (item != null)
                {
                    res = item.Value;
                }

                return res;
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds a list of regular expressions built from slash-separated Text.
    /// </summary>
    public class ApplianceModelNumberRegex
    {
        private const char separatorChar = '/';

        private string text;

        private List<System.Text.RegularExpressions.Regex> items = new List<System.Text.RegularExpressions.Regex>();

        public ApplianceModelNumberRegex()
        {

        }

        public string Text
        {
            get
            {
                return text;
            }

            set
            {
                // The patterns are rebuilt only when the value changes, so assigning the same text
                // again keeps the existing instances.
                if (text != value)
                {
                    text = value;
                    items.Clear();

                    if (!string.IsNullOrEmpty(text))
                    {
                        // Each slash-separated piece becomes its own pattern, so a slash cannot
                        // appear inside a pattern. Example: "AB-1/CD.*" gives "AB-1" and "CD.*".
                        var vals = text.Split(separatorChar);

                        foreach (var val in vals)
                        {
                            items.Add(new System.Text.RegularExpressions.Regex(val));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 項目一覧を取得する
        /// </summary>
        public IEnumerable<System.Text.RegularExpressions.Regex> Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// 検索文字列を含むか
        /// </summary>
        /// <param name="findText"></param>
        /// <returns></returns>
        public bool Contains(string findText)
        {
            // IsMatch is unanchored, so "CD.*" matches "XCD9". With no patterns (Text null or
            // empty), the result is false.
            var res = items.Any(item => item.IsMatch(findText));

            return res;
        }
    }
}
