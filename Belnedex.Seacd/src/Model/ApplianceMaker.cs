/*
 * Represents one catalog source, read from an info workbook and the data files beside it.
 * TryLoadFile finds the data files and opens the info workbook through TryDecryptExcelFile. It
 * then reads the key/value overview sheet into the header properties and the catalog sheet into
 * Catalogs, returning null when the workbook or its sheets fail. Entities are not read at load
 * time: GetEntity loads each one from its file on first request and caches it. Container points to
 * the owning ApplianceMakerContainer, which supplies FigureDirPath and orders makers through
 * CompareTo.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using C1.WPF.Excel;


namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 機器カタログ情報
    /// </summary>
    [DataContract()]
    public class ApplianceMaker : EntityUidBase, IComparable<ApplianceMaker>
    {
        #region 固有設定
        /// <summary>
        /// The info file is recognised by this suffix. The container searches for this suffix plus
        /// MakerDataFileExp, and TryLoadFile treats any file with the same extension whose name
        /// lacks the suffix, compared case-insensitively, as a data file.
        /// </summary>
        public const string MakerDataFileSuffix = "_Info";
        public const string MakerDataFileExp = ".dat";
        #endregion

        #region 復号化情報
        /// <summary>
        /// Key passed to XorEncodeTools.EncodeBytes when an info file is opened with isEncrypted
        /// set.
        /// </summary>
        private const string decryptPassWord = "<decrypt-password>";
        #endregion

        public ApplianceMaker()
        {
            Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
        }
        /// <summary>
        /// Runs Initialize before DataContractSerializer fills the members, because the serializer
        /// bypasses the constructor.
        /// </summary>
        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize(context);
        }
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }
        /// <summary>
        /// Write-only from outside. FigureDirPath reads through it, so it must be set before
        /// FigureDirPath or GetEntity is used; TryLoadFile and CreateUserMaseter both set it.
        /// </summary>
        public ApplianceMakerContainer Container { private get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public bool IsMakerData { get; set; }

        /// <summary>
        /// 表示順序
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// カタログ更新日
        /// </summary>
        [DataMember]
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// 空調標準仕様書 管理番号
        /// </summary>
        [DataMember]
        public int? StabroNumber { get; set; }

        /// <summary>
        /// GetEntity resolves entity files relative to this file's directory. Like DataFilePathList
        /// and IsEncrypted, it is not a data member, so deserialization does not restore it.
        /// </summary>
        public string InfoFilePath { get; set; }

        public IList<string> DataFilePathList { get; set; }
        public bool IsEncrypted { get; set; }

        public string FigureDirPath
        {
            get
            {
                return this.Container.FigureDirPath;
            }
        }

        [DataMember()]
        public DoRecordUidList<ApplianceMakerCatalog> Catalogs { get; set; }

        [DataMember()]
        public DoRecordUidList<ApplianceMakerEntity> Entities { get; set; }

        public void LoadData()
        {
            // 本体データの読み込みは、機器選択時に
            // TryLoadFile取得時に取得済み扱いに変更しました。
        }

        /// <summary>
        /// Returns the entity behind a catalog and loads it on first use. The catalog is found in
        /// Catalogs by catalogUid and the cache is searched by the catalog's EntityUid. On a miss,
        /// the entity file named by the catalog is read from the info file's directory. A failed
        /// load returns null and caches nothing, so the next call tries the file again.
        /// </summary>
        public ApplianceMakerEntity GetEntity(Guid catalogUid)
        {
            if (Entities == null)
            {
                Entities = new DoRecordUidList<ApplianceMakerEntity>();
            }

            var catalog = this.Catalogs[catalogUid];
            ApplianceMakerEntity ret = Entities.TryItem(catalog.EntityUid);
            if (ret == null)
            {
                ret = ApplianceMakerEntity.TryLoadFile(Path.GetDirectoryName(InfoFilePath), catalog.EntityFileName, this.FigureDirPath, true);
                if (ret != null)
                {
                    // カタログのUIDを更新する
                    foreach (var catalogItem in this.Catalogs)
                    {
                        if (catalogItem.EntityFileName == catalog.EntityFileName)
                        {
                            // Several catalogs can name the same entity file. Pointing all of them
                            // at the loaded Uid lets later calls for any of them hit the cache
                            // instead of reading the file again.
                            catalogItem.EntityUid = ret.Uid;
                        }
                    }
                    Entities.Add(ret);
                }
            }
            return ret;
        }

        public IEnumerable<ApplianceMakerCatalog> GetLatestCatalogCollection()
        {
            List<ApplianceMakerCatalog> ret = new List<ApplianceMakerCatalog>();
            // EqTypeKey、VAcTypeで分類して新しいカタログのみを
            foreach (var items in this.Catalogs.GroupBy(item => new g<string, ModelConstants.VAcTypes>(item.EqTypeKey, item.VAcType)))
            {
                // Within each EqTypeKey and VAcType pair, the catalog with the latest CreationDate
                // wins; for example, two catalogs under one pair that were created a year apart
                // yield only the newer one. OrderByDescending is stable, so on equal dates the one
                // earlier in Catalogs is kept. A group is never empty, so no null is added.
                var target = items.OrderByDescending(item => item.CreationDate).FirstOrDefault();
                ret.Add(target);
            }

            return ret;
        }

        public override string ToString()
        {
            return Title;
        }

        /// <summary>
        /// Orders makers by ascending ViewOrder. Equal ViewOrder values compare as 0, and a null
        /// other returns -1, which places this maker first.
        /// </summary>
        public int CompareTo(ApplianceMaker other)
        {
            int ret = 0;
            if (other == null)
            {
                ret = -1;
            }
            else if (this.ViewOrder < other.ViewOrder)
            {
                ret = -1;
            }
            else if (this.ViewOrder > other.ViewOrder)
            {
                ret = 1;
            }
            return ret;
        }

        /// <summary>
        /// Returns null when no data file lies under the info file's directory, when the workbook
        /// cannot be opened, or when reading its sheets throws. Exceptions from Directory.GetFiles
        /// are not caught here.
        /// </summary>
        public static ApplianceMaker TryLoadFile(ApplianceMakerContainer container, string infoFilePath, bool isEncrypted)
        {
            ApplianceMaker ret = null;
            List<string> dataFilePathList = null;
            C1XLBook book = null;

            // 暗号化しているファイルについては
            // 情報ファイルに引き続き本体ファイルも暗号化ファイルである
            string exp = Path.GetExtension(infoFilePath);
            // Searches recursively with the info file's own extension, so data files in
            // subdirectories count. The info file itself, and any other info file, is excluded by
            // the suffix check below.
            var fileNames = Directory.GetFiles(Path.GetDirectoryName(infoFilePath), "*" + exp, SearchOption.AllDirectories);
            foreach (string fileName in fileNames)
            {
                // ファイル名に "_Info" が含まれていないファイルは、ファイル一覧ファイル以外は外部データファイルとする
                string fName = Path.GetFileNameWithoutExtension(fileName).ToLower();
                if (fName.IndexOf(MakerDataFileSuffix.ToLower()) < 0 && File.Exists(fileName))
                {
                    if (dataFilePathList == null)
                    {
                        dataFilePathList = new List<String>();
                    }

                    dataFilePathList.Add(fileName);
                }

            }

            // 外部データファイルが存在する場合のみ情報ファイルを読み込む
            if (dataFilePathList != null)
            {
                book = TryDecryptExcelFile(infoFilePath, isEncrypted);
            }

            // 情報ファイルは暗号化されたExcelブックである前提
            if (book != null)
            {
                try
                {
                    ret = new ApplianceMaker();
                    ret.Container = container;
                    ret.InfoFilePath = infoFilePath;
                    ret.DataFilePathList = dataFilePathList;
                    ret.IsEncrypted = isEncrypted;

                    var valueItems =
                        ExcelDBTools.LoadSheet<List<ValueItem>, ValueItem>(book, infoFilePath, "overview", ValueItem.FromRowInfo, null);

                    // new Guid throws when the Uid key is missing or malformed; the catch below
                    // turns that into a null result.
                    ret.Uid = new Guid(ValueItem.GetValueString(valueItems, "Uid"));
                    ret.Title = ValueItem.GetValueString(valueItems, "Title");
                    ret.IsMakerData = ValueItem.GetValueBool(valueItems, "IsMakerData");
                    ret.ViewOrder = ValueItem.GetValueInt(valueItems, "ViewOrder");
                    ret.UpdateDate = ValueItem.GetValueDateTime(valueItems, "UpdateDate");
                    ret.StabroNumber = ConvertUtilities.ToNullableInt(ValueItem.GetValueString(valueItems, "StabroNumber"));

                    // The maker is passed as args to ApplianceMakerCatalog.FromRowInfo for each
                    // catalog row.
                    ret.Catalogs = ExcelDBTools.LoadSheet<DoRecordUidList<ApplianceMakerCatalog>, ApplianceMakerCatalog>(book, infoFilePath, "catalog", ApplianceMakerCatalog.FromRowInfo, ret);

                    // entityは、使用時まで読み込まない

                }
                catch
                {
                    // Any failure discards the partly filled maker instead of returning it.
                    ret = null;
                }

                // Reached on both success and failure, so the workbook is released either way; the
                // maker keeps only the values copied out of it.
                book.Dispose();
            }

            return ret;
        }

        /// <summary>
        /// Reads the whole file. Only when isEncrypted is true, the bytes are passed through
        /// XorEncodeTools.EncodeBytes with the key. The result is then opened from memory as an
        /// OpenXml workbook. Any exception, from a missing file to bytes that are not a valid
        /// workbook, returns null.
        /// </summary>
        public static C1XLBook TryDecryptExcelFile(string filePath, bool isEncrypted)
        {

            C1XLBook ret = null;
            try
            {
                byte[] org = File.ReadAllBytes(filePath);

                byte[] decrypty = org;
                // 暗号化済みファイルの場合のみ内容を復号する
                if (isEncrypted)
                {
                    decrypty = XorEncodeTools.EncodeBytes(org, decryptPassWord);
                }

                MemoryStream ms = new MemoryStream(decrypty);
                ret = new C1XLBook();
                ret.Load(ms, FileFormat.OpenXml);

                ms.Close();
            }
            catch
            {
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Builds an empty maker for user appliances, with fresh Entities and Catalogs lists that
        /// can be added to without any file load. ViewOrder 10000 sorts it after makers with a
        /// smaller ViewOrder, and Container comes from MasterData.Current.
        /// </summary>
        public static ApplianceMaker CreateUserMaseter(Guid makerGuid)
        {
            ApplianceMaker ret = new ApplianceMaker()
            {
                Uid = makerGuid,
                Title = "ユーザー機器",
                IsMakerData = true,
                ViewOrder = 10000,
                UpdateDate = DateTime.Now,
                Entities = new DoRecordUidList<ApplianceMakerEntity>(),
                Catalogs = new DoRecordUidList<ApplianceMakerCatalog>(),
                Container = MasterData.Current.ApplianceMakerContainer
            };
            return ret;
        }

        /// <summary>
        /// 値アイテム
        /// </summary>
        private class ValueItem : EntityKeyBase<string>
        {
            /// <summary>
            /// Holds the value column of one row of the overview sheet; Key holds the key column.
            /// </summary>
            public string Value { get; set; }

            public static ValueItem FromRowInfo(ExcelDBTools.RowInfo reader, object args)
            {
                ValueItem item = new ValueItem();
                item.Key = reader.ToStringValue("key");
                item.Value = reader.ToStringValue("value");
                return item;
            }

            public static int GetValueInt(IEnumerable<ValueItem> items, string key)
            {
                int ret = 0;
                // A missing or unparsable value yields 0, because TryParse leaves ret at 0 on
                // failure.
                int.TryParse(GetValueString(items, key), out ret);
                return ret;
            }

            public static bool GetValueBool(IEnumerable<ValueItem> items, string key)
            {
                bool ret = false;
                // bool.TryParse accepts True or False in any letter case. Other text such as 1
                // yields false, as does a missing key.
                bool.TryParse(GetValueString(items, key), out ret);
                return ret;
            }

            public static DateTime GetValueDateTime(IEnumerable<ValueItem> items, string key)
            {
                DateTime ret = new DateTime();
                // A missing or unparsable value yields the default DateTime value.
                DateTime.TryParse(GetValueString(items, key), out ret);
                return ret;
            }

            public static string GetValueString(IEnumerable<ValueItem> items, string key)
            {
                string ret = null;
                // Keys match case-insensitively and the first matching row wins; for example, a
                // lookup of viewOrder finds a row keyed ViewOrder. No match returns null.
                var item = items.FirstOrDefault((x) =>
                {
                    return x.Key.ToLower() == key.ToLower();
                });
                if (item != null)
                {
                    ret = item.Value;
                }
                return ret;
            }
        }
    }
}
