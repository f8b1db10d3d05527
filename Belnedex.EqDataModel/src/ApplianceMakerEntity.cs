/*
 * Loads one maker's model data workbook into lists of groups, figures, specs and combinations.
 * TryLoadFile searches a folder tree for the named file, creates an instance holding the path, the
 * figure folder and the encryption flag, and then calls LoadData. LoadData decrypts the workbook
 * through ApplianceMaker.TryDecryptExcelFile and fills each DataMember list from a sheet of the
 * same name. A failure anywhere in loading is caught by TryLoadFile, which returns null and
 * reports the error as a new exception naming the file. ApplianceMaker.GetEntity calls TryLoadFile
 * and caches the result, so each entity file is normally parsed once.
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
    /// 機種エンティティ
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute()]
    public class ApplianceMakerEntity : EntityUidBase
    {
        private const string DecryptPassWord = "MasterData";

        #region Serializationシステム

        /// <summary>
        /// Initialize does nothing, so every list property stays null until LoadData assigns it.
        /// </summary>
        public ApplianceMakerEntity()
        {
            this.Initialize(new global::System.Runtime.Serialization.StreamingContext());
        }

        private void Initialize(global::System.Runtime.Serialization.StreamingContext context)
        {

        }

        /// <summary>
        /// Data-contract deserialization skips the constructor, so this hook runs the same
        /// Initialize in its place.
        /// </summary>
        [global::System.Runtime.Serialization.OnDeserializingAttribute()]
        private void OnDeserializing(global::System.Runtime.Serialization.StreamingContext context)
        {
            this.Initialize(context);
        }

        [global::System.Runtime.Serialization.OnDeserializedAttribute()]
        private void OnDeserialized(global::System.Runtime.Serialization.StreamingContext context)
        {

        }

        #endregion

        /// <summary>
        /// エンティティファイルのパス
        /// </summary>
        public string FilePath
        {
            // TryLoadFile sets this to the first file its search finds. LoadData passes it to
            // every LoadSheet call, and ToString returns it.
            get;
            set;
        }

        /// <summary>
        /// This value is not read from the workbook. LoadData passes it as args to
        /// ApplianceFigure.FromRowInfo, and GetEntity takes it from the maker's container.
        /// </summary>
        public string FigureDirPath
        {
            get;
            set;
        }

        /// <summary>
        /// Decides whether LoadData XOR-decodes the file bytes before parsing them. GetEntity
        /// always passes true here, whatever the maker's own IsEncrypted value is.
        /// </summary>
        public bool IsEncrypted
        {
            get;
            set;
        }

        /// <summary>
        /// 機種区分
        /// </summary>
        [DataMember()]
        public DoRecordKeyList<string, ApplianceGroup> ApplianceGroups
        {
            get;
            set;
        }

        /// <summary>
        /// 図
        /// </summary>
        [DataMember()]
        public DoRecordKeyList<string, ApplianceFigure> ApplianceFigures
        {
            get;
            set;
        }

        /// <summary>
        /// 仕様（型番）
        /// </summary>
        [DataMember()]
        public DoRecordList<ApplianceSpec> ApplianceSpecs
        {
            get;
            set;
        }

        /// <summary>
        /// 型番区分
        /// </summary>
        [DataMember()]
        public DoRecordList<ApplianceSpecGroup> ApplianceSpecGroups
        {
            get;
            set;
        }

        /// <summary>
        /// 室外機の組み合わせ
        /// </summary>
        [DataMember()]
        public DoRecordList<AcGroupCombination> AcGroupCombinations
        {
            get;
            set;
        }

        /// <summary>
        /// 組み合わせ仕様
        /// </summary>
        [DataMember()]
        public DoRecordList<AcSetCombination> AcSetCombinations
        {
            get;
            set;
        }

        /// <summary>
        /// This list is filled from the "ac_non_outdoor_group" sheet, the last one LoadData reads.
        /// It therefore stays null whenever any earlier sheet throws.
        /// </summary>
        [DataMember()]
        public DoRecordList<AcNonOutdoorGroup> AcNonOutdoorGroups
        {
            get;
            set;
        }

        /// <summary>
        /// データのロード
        /// </summary>
        public void LoadData()
        {
            // Uses ApplianceMaker's decryption routine, so the same XOR key applies; the copy in
            // this class goes unused here.
            var workbook = ApplianceMaker.TryDecryptExcelFile(this.FilePath, this.IsEncrypted);

            if (workbook != null)
            {
                try
                {
                    // Sheets load in a fixed order, and the first missing or bad sheet throws
                    // while the earlier properties have already been set.
                    this.ApplianceGroups = ExcelDBTools.LoadSheet<DoRecordKeyList<string, ApplianceGroup>, ApplianceGroup>(workbook,
                        this.FilePath, "appliance_group", ApplianceGroup.FromRowInfo);

                    // This is the only sheet that receives extra args: the figure folder path,
                    // which each figure row gets as its object argument.
                    this.ApplianceFigures = ExcelDBTools.LoadSheet<DoRecordKeyList<string, ApplianceFigure>, ApplianceFigure>(workbook,
                        this.FilePath, "appliance_figure", ApplianceFigure.FromRowInfo, this.FigureDirPath);

                    this.ApplianceSpecs = ExcelDBTools.LoadSheet<DoRecordList<ApplianceSpec>, ApplianceSpec>(workbook,
                        this.FilePath, "appliance_spec", ApplianceSpec.FromRowInfo);

                    this.ApplianceSpecGroups = ExcelDBTools.LoadSheet<DoRecordList<ApplianceSpecGroup>, ApplianceSpecGroup>(workbook,
                        this.FilePath, "appliance_spec_group", ApplianceSpecGroup.FromRowInfo);

                    this.AcGroupCombinations = ExcelDBTools.LoadSheet<DoRecordList<AcGroupCombination>, AcGroupCombination>(workbook,
                        this.FilePath, "ac_group_combination", AcGroupCombination.FromRowInfo);

                    this.AcSetCombinations = ExcelDBTools.LoadSheet<DoRecordList<AcSetCombination>, AcSetCombination>(workbook,
                        this.FilePath, "ac_set_combination", AcSetCombination.FromRowInfo);

                    this.AcNonOutdoorGroups = ExcelDBTools.LoadSheet<DoRecordList<AcNonOutdoorGroup>, AcNonOutdoorGroup>(workbook,
                        this.FilePath, "ac_non_outdoor_group", AcNonOutdoorGroup.FromRowInfo);
                }
                catch
                {
                    // A bare throw keeps the original exception and stack trace. TryLoadFile
                    // catches it and keeps only its Message.
                    throw;
                }

                // Reached only when every sheet loads, since the catch rethrows.
                workbook.Dispose();
            }
            else
            {
                // An unreadable or undecryptable file shows up as FileNotFoundException, with the
                // real cause lost.
                throw new FileNotFoundException();
            }
        }

        /// <summary>
        /// Returns FilePath, so an instance not built by TryLoadFile prints as null.
        /// </summary>
        public override string ToString()
        {
            return this.FilePath;
        }

        /// <summary>
        /// Returns null with resultEx null when no file matches. When a file is found but fails to
        /// load, it returns null with resultEx set. Directory.GetFiles runs outside the try, so a
        /// missing or null topDirPath throws to the caller and does not set resultEx.
        /// </summary>
        public static ApplianceMakerEntity TryLoadFile(string topDirPath, string fileName, string figureDirPath,
            bool isEncrypted, out Exception resultEx)
        {
            ApplianceMakerEntity res = null;
            resultEx = null;
            string filePath = null;

            // fileName acts as a search pattern across all subfolders; with several matches the
            // first path returned is used.
            var paths = System.IO.Directory.GetFiles(topDirPath,
                fileName, SearchOption.AllDirectories);

            //ファイルパスを取り出す
            if (paths.Length > 0)
            {
                filePath = paths[0];
            }

            // A null filePath means the search found nothing. That case skips loading and leaves
            // resultEx null, which GetEntity reads as "no file".
            if (filePath != null)
            {
                try
                {
                    res = new ApplianceMakerEntity();
                    res.FilePath = filePath;
                    res.FigureDirPath = figureDirPath;
                    res.IsEncrypted = isEncrypted;

                    // The three properties must be set before this call, because LoadData reads
                    // FilePath, IsEncrypted and FigureDirPath.
                    res.LoadData();
                }
                catch (Exception ex)
                {
                    // The message is the file name followed by a fixed Japanese load-failure note,
                    // a blank line and the inner message. The caught exception is not attached as
                    // InnerException, so its type and stack trace are lost.
                    string err = System.IO.Path.GetFileName(filePath) + " のロード失敗";
                    resultEx = new Exception(err + "\n\n" + ex.Message);
                    // Any partly filled instance is dropped, so callers never get an entity with
                    // some lists null because a sheet failed.
                    res = null;
                }
            }

            return res;
        }

        public static C1.WPF.Excel.C1XLBook TryDecryptExcelFile(string filePath, bool isEncrypted)
        {
            C1.WPF.Excel.C1XLBook res = null;

            try
            {
                var bytes = File.ReadAllBytes(filePath);

                //XORで暗号化したデータを複合化する
                byte[] fileBytes = bytes;

                if (isEncrypted)
                {
                    fileBytes = XorEncodeTools.EncodeBytes(bytes, DecryptPassWord);
                }

                //エクセルファイルを読み込む
                System.IO.MemoryStream stream = new System.IO.MemoryStream(fileBytes);

                res = new C1.WPF.Excel.C1XLBook();
                res.Load(stream, C1.WPF.Excel.FileFormat.OpenXml);

                stream.Close();
            }
            catch
            {
                res = null;
            }

            return res;
        }

        private class ValueItem : EntityKeyBase<string>
        {
            public string Value
            {
                get;
                set;
            }

            public static ValueItem FromRowInfo(ExcelDBTools.RowInfo reader, object args)
            {
                ValueItem res = new ValueItem()
                {
                    Key = ExcelDBTools.ToStringValue(reader, "key"),
                    Value = ExcelDBTools.ToStringValue(reader, "value")
                };

                return res;
            }

            public static int GetValueInt(IEnumerable<ValueItem> items, string key)
            {
                int.TryParse(GetValueString(items, key), out var res);

                return res;
            }

            public static bool GetValueBool(IEnumerable<ValueItem> items, string key)
            {
                bool.TryParse(GetValueString(items, key), out var res);

                return res;
            }

            public static DateTime GetValueDateTime(IEnumerable<ValueItem> items, string key)
            {
                DateTime.TryParse(GetValueString(items, key), out var res);

                return res;
            }

            public static string GetValueString(IEnumerable<ValueItem> items, string key)
            {
                string res = null;
                // Keys match ignoring case and the first match wins.
                var item = items.FirstOrDefault(x => x.Key.ToLower() == key.ToLower());

                if (item != null)
                {
                    res = item.Value;
                }

                return res;
            }
        }
    }
}
