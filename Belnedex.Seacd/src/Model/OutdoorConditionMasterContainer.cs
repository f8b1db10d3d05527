/*
 * Builds the list of outdoor condition master records. First it loads read-only rows from an
 * embedded Excel workbook, choosing the sheet by revision. Then it merges user-editable rows from
 * a JSON file chosen by revision. UpdateUserJson removes only non-read-only items, so the resource
 * rows must be loaded first for the merge to keep them; LoadData and RecreateMastarData both
 * follow that order. SaveUserJson writes back only the editable rows, so master rows always come
 * from the workbook and never from the user file. The number of editable rows is capped at 100
 * after each merge.
 */
using C1.WPF.Excel;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 外気条件情報のコンテナクラスです。
    /// </summary>
    public class OutdoorConditionMasterContainer : EntityContainer<DoRecordUidList<OutdoorConditionMaster>, OutdoorConditionMaster>
    {

        #region Fields (4)

        /// <summary>
        /// 外気条件情報ファイル名（令和03年版）
        /// </summary>
        public static readonly string OutdoorConditionFileNameR03 = "OutdoorConditionR03.json";
        /// <summary>
        /// 外気条件情報ファイル名（令和06年版）
        /// </summary>
        public static readonly string OutdoorConditionFileNameR06 = "OutdoorConditionR06.json";

        // まとめ用変数

        /// <summary>
        /// 外気条件情報リソース名
        /// </summary>
        private const string embeddedResourceName = ".Resource.Excel.OutdoorCondition.xlsx";

        // まとめ用変数
        private bool isMasterDataVisibled;

        #endregion Fields
        #region Constructors (1)

        /// <summary>
        /// コンストラクターです。
        /// </summary>
        public OutdoorConditionMasterContainer()
        {
            // Initialize sets IsMasterDataVisibled to true through DoRecordServer, so even a
            // temporary container created inside the methods below makes that call.
            this.Initialize(default(StreamingContext));
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="context">StreamingContextが渡されます。</param>
        private void Initialize(StreamingContext context)
        {
            this.IsMasterDataVisibled = true;
        }

        /// <summary>
        /// XmlSerializerでのデシリアライズ中に実行。
        /// </summary>
        /// <param name="context">StreamingContextが渡されます。</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Runs before stored members are applied, so the default of true holds when the stored
            // data has no value for IsMasterDataVisibled.
            this.Initialize(context);
        }

        /// <summary>
        /// XmlSerializerでのデシリアライズ後に実行。
        /// </summary>
        /// <param name="context">StreamingContextが渡されます。</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion Constructors
        #region Properties (1)

        /// <summary>
        /// データ一覧モードを切り替えるかどうかを取得または設定します。
        /// </summary>
        [DataMember]
        public bool IsMasterDataVisibled
        {
            get { return this.isMasterDataVisibled; }
            set
            {
                Action<bool> setter = v => this.isMasterDataVisibled = v;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isMasterDataVisibled, setter, setter));
            }
        }

        #endregion Properties
        #region Methods (7)

        // Public Methods (4) 

        /// <summary>
        /// マスタデータの外気条件情報を更新
        /// </summary>
        /// <param name="filePath">ユーザー追加の外気条件情報ファイルのパス</param>
        public void UpdateUserJson(string filePath)
        {
            // Stays null if the file is missing or deserialization throws; the empty catch turns
            // either case into "no user data", and the current items are left as they are.
            OutdoorConditionMasterContainer outdoorContainer = null;
            try
            {
                if (File.Exists(filePath))
                {
                    outdoorContainer = EntityBase.DeserializeJsonFile<OutdoorConditionMasterContainer>(filePath);
                }
            }
            catch
            {

            }

            // OutdoorConditionMasterに保存された外気条件情報の値を更新
            if (outdoorContainer != null)
            {
                // Walks backwards so that RemoveAt does not shift the indexes still to be visited;
                // read-only rows from the workbook are kept.
                for (int i = this.Items.Count - 1; i >= 0; i--)
                {
                    if (this.Items[i].IsReadOnly == false) this.Items.RemoveAt(i);
                }

                // Editable rows from the file are appended after the read-only rows, in file
                // order.
                this.Items.AddRange(outdoorContainer.Items);
            }

            // 個数調整
            int writableCount = this.Items.Count(x => x.IsReadOnly == false);
            // Example: 103 editable rows. The backward loop removes the last 3 editable rows it
            // meets and skips read-only ones, so the rows that survive are the first 100 editable
            // rows in list order.
            if (writableCount > 100)
            {
                for (int i = this.Items.Count - 1; i >= 0 && writableCount > 100; i--)
                {
                    if (this.Items[i].IsReadOnly == false)
                    {
                        this.Items.RemoveAt(i);
                        writableCount--;
                    }
                }
            }
        }

        /// <summary>
        /// 外気条件情報を再作成
        /// </summary>
        /// <param name="filePath">ユーザー追加の外気条件情報ファイルのパス</param>
        /// <param name="stabroNumber">改定年</param>
        public void RecreateMastarData(string filePath, ModelConstants.StabroNumbers stabroNumber)
        {
            // The temporary container gets a fresh read-only set from the workbook for the
            // requested revision.
            OutdoorConditionMasterContainer container = new OutdoorConditionMasterContainer();
            AddResource(container, stabroNumber);


            // マスタデータの外気条件情報を適用する
            this.Items = container.Items;
            // Its list object replaces this.Items, so the user file is merged onto a clean set
            // instead of onto the old editable rows.
            UpdateUserJson(filePath);
        }

        /// <summary>
        /// ユーザー追加の外気条件情報を保存
        /// </summary>
        /// <param name="filePath">保存先ファイルのパス</param>
        public void SaveUserJson(string filePath)
        {
            // The new container only collects the rows; they are added by reference, not copied.
            OutdoorConditionMasterContainer container = new OutdoorConditionMasterContainer();

            // 編集可能(ユーザ編集可)の場合のみ
            foreach (var item in this.Items)
            {
                if (item.IsReadOnly == false)
                {
                    container.Items.Add(item);
                }
            }

            // A write failure is shown to the user, so a lost save does not go unnoticed.
            try
            {
                // 外気条件情報
                File.WriteAllText(filePath, container.SerializeJson(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                ExceptionLogic.Show(ex);
            }
        }

        /// <summary>
        /// 外気条件情報を読み込んで変換します。
        /// </summary>
        /// <param name="generalDirPath">マスタデータのパス</param>
        /// <param name="stabroNumber">改定年</param>
        /// <returns>OutdoorConditionMasterContainerを返します。</returns>
        public static OutdoorConditionMasterContainer LoadData(string generalDirPath, ModelConstants.StabroNumbers stabroNumber)
        {
            // Same sequence as RecreateMastarData, but it builds and returns a new container
            // instead of refilling this one.
            var masterContainer = new OutdoorConditionMasterContainer();

            AddResource(masterContainer, stabroNumber);

            // The user file name depends on the revision. The file may not exist yet;
            // UpdateUserJson then keeps only the workbook rows.
            string filePath = GetFilePath(generalDirPath, stabroNumber);
            masterContainer.UpdateUserJson(filePath);

            return masterContainer;
        }


        // Private Methods (3) 

        /// <summary>
        /// エクセルリソースを読み込んでコンテナに登録します。
        /// </summary>
        /// <param name="container">コンテナを渡します。</param>
        /// <param name="stabroNumber">改定年</param>
        private static void AddResource(OutdoorConditionMasterContainer container, ModelConstants.StabroNumbers stabroNumber)
        {
            // One workbook holds every revision, and each revision is on its own sheet.
            var stream = ResourceTools.GetEmbeddedResourceStream(embeddedResourceName);
            var book = new C1XLBook();
            book.Load(stream);

            // Any revision other than the two below adds no rows, which leaves the container
            // empty.
            switch (stabroNumber)
            {
                case ModelConstants.StabroNumbers.令和03年版:
                    // 1枚目のシートを読み込み
                    ReadOutdoorConditionMasterR03(container, book.Sheets[0]);
                    break;
                case ModelConstants.StabroNumbers.令和06年版:
                    // 2枚目のシートを読み込み
                    ReadOutdoorConditionMasterR06(container, book.Sheets[1]);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// シートを処理して、コンテナに外気条件情報を登録します。
        /// </summary>
        /// <param name="container">コンテナを渡します。</param>
        /// <param name="sheet">令和06年版のマスタデータシート</param>
        private static void ReadOutdoorConditionMasterR06(OutdoorConditionMasterContainer container, XLSheet sheet)
        {
            // インデックス3の行から最終行まで
            for (int rowIndex = 3; rowIndex < sheet.Rows.Count; rowIndex++)
            {
                // マスタデータを読み込み終了
                if (string.IsNullOrWhiteSpace(sheet[rowIndex, 0].Text)) break;

                // Rows from index 3 on are read until the first row whose column 0 is blank.
                // Guid.Parse or int.Parse throws on a malformed cell, and that exception leaves
                // AddResource and the load uncaught.
                OutdoorConditionMaster master = new OutdoorConditionMaster();
                // The read-only mark is what makes UpdateUserJson keep this row and SaveUserJson
                // skip it.
                master.IsReadOnly = true;
                master.Uid = Guid.Parse(sheet[rowIndex, 0].Text);
                master.Number = int.Parse(sheet[rowIndex, 1].Text);
                master.Name = sheet[rowIndex, 2].Text;

                // 冷房 - 日最高
                master.CoolingDailyMax.DB = Convert.ToDecimal(sheet[rowIndex, 3].Value);

                // 冷房 - 09時～16時
                master.Cooling9.DB = Convert.ToDecimal(sheet[rowIndex, 4].Value);
                // Columns 4 to 7 hold DB at 9, 12, 14 and 16 o'clock. Each block of four below
                // follows the same hour order. Convert.ToDecimal turns a null Value into 0, not an
                // error.
                master.Cooling12.DB = Convert.ToDecimal(sheet[rowIndex, 5].Value);
                master.Cooling14.DB = Convert.ToDecimal(sheet[rowIndex, 6].Value);
                master.Cooling16.DB = Convert.ToDecimal(sheet[rowIndex, 7].Value);

                // Columns 8 to 11 hold WB.
                master.Cooling9.WB = Convert.ToDecimal(sheet[rowIndex, 8].Value);
                master.Cooling12.WB = Convert.ToDecimal(sheet[rowIndex, 9].Value);
                master.Cooling14.WB = Convert.ToDecimal(sheet[rowIndex, 10].Value);
                master.Cooling16.WB = Convert.ToDecimal(sheet[rowIndex, 11].Value);

                // Columns 12 to 15 hold X.
                master.Cooling9.X = Convert.ToDecimal(sheet[rowIndex, 12].Value);
                master.Cooling12.X = Convert.ToDecimal(sheet[rowIndex, 13].Value);
                master.Cooling14.X = Convert.ToDecimal(sheet[rowIndex, 14].Value);
                master.Cooling16.X = Convert.ToDecimal(sheet[rowIndex, 15].Value);

                // Columns 16 to 19 hold RH.
                master.Cooling9.RH = Convert.ToDecimal(sheet[rowIndex, 16].Value);
                master.Cooling12.RH = Convert.ToDecimal(sheet[rowIndex, 17].Value);
                master.Cooling14.RH = Convert.ToDecimal(sheet[rowIndex, 18].Value);
                master.Cooling16.RH = Convert.ToDecimal(sheet[rowIndex, 19].Value);

                // Columns 20 to 23 hold H.
                master.Cooling9.H = Convert.ToDecimal(sheet[rowIndex, 20].Value);
                master.Cooling12.H = Convert.ToDecimal(sheet[rowIndex, 21].Value);
                master.Cooling14.H = Convert.ToDecimal(sheet[rowIndex, 22].Value);
                master.Cooling16.H = Convert.ToDecimal(sheet[rowIndex, 23].Value);

                // 暖房
                master.Heating.DB = Convert.ToDecimal(sheet[rowIndex, 24].Value);
                // Columns 24 to 28 hold the heating values DB, WB, X, RH and H, in that order.
                master.Heating.WB = Convert.ToDecimal(sheet[rowIndex, 25].Value);
                master.Heating.X = Convert.ToDecimal(sheet[rowIndex, 26].Value);
                master.Heating.RH = Convert.ToDecimal(sheet[rowIndex, 27].Value);
                master.Heating.H = Convert.ToDecimal(sheet[rowIndex, 28].Value);

                // Added in sheet order, so the container's order follows the workbook rows.
                container.Items.Add(master);
            }
        }

        /// <summary>
        /// シートを処理して、コンテナに外気条件情報を登録します。
        /// </summary>
        /// <param name="container">コンテナを渡します。</param>
        /// <param name="sheet">令和03年版のマスタデータシート</param>
        private static void ReadOutdoorConditionMasterR03(OutdoorConditionMasterContainer container, XLSheet sheet)
        {
            // インデックス3の行から最終行まで
            for (int rowIndex = 3; rowIndex < sheet.Rows.Count; rowIndex++)
            {
                // マスタデータを読み込み終了
                if (string.IsNullOrWhiteSpace(sheet[rowIndex, 0].Text)) break;

                // Uses the same column layout as the R06 reader; only the sheet index chosen in
                // AddResource differs.
                OutdoorConditionMaster master = new OutdoorConditionMaster();
                master.IsReadOnly = true;
                master.Uid = Guid.Parse(sheet[rowIndex, 0].Text);
                master.Number = int.Parse(sheet[rowIndex, 1].Text);
                master.Name = sheet[rowIndex, 2].Text;

                // 冷房 - 日最高
                master.CoolingDailyMax.DB = Convert.ToDecimal(sheet[rowIndex, 3].Value);

                // 冷房 - 09時～16時
                master.Cooling9.DB = Convert.ToDecimal(sheet[rowIndex, 4].Value);
                master.Cooling12.DB = Convert.ToDecimal(sheet[rowIndex, 5].Value);
                master.Cooling14.DB = Convert.ToDecimal(sheet[rowIndex, 6].Value);
                master.Cooling16.DB = Convert.ToDecimal(sheet[rowIndex, 7].Value);

                master.Cooling9.WB = Convert.ToDecimal(sheet[rowIndex, 8].Value);
                master.Cooling12.WB = Convert.ToDecimal(sheet[rowIndex, 9].Value);
                master.Cooling14.WB = Convert.ToDecimal(sheet[rowIndex, 10].Value);
                master.Cooling16.WB = Convert.ToDecimal(sheet[rowIndex, 11].Value);

                master.Cooling9.X = Convert.ToDecimal(sheet[rowIndex, 12].Value);
                master.Cooling12.X = Convert.ToDecimal(sheet[rowIndex, 13].Value);
                master.Cooling14.X = Convert.ToDecimal(sheet[rowIndex, 14].Value);
                master.Cooling16.X = Convert.ToDecimal(sheet[rowIndex, 15].Value);

                master.Cooling9.RH = Convert.ToDecimal(sheet[rowIndex, 16].Value);
                master.Cooling12.RH = Convert.ToDecimal(sheet[rowIndex, 17].Value);
                master.Cooling14.RH = Convert.ToDecimal(sheet[rowIndex, 18].Value);
                master.Cooling16.RH = Convert.ToDecimal(sheet[rowIndex, 19].Value);

                master.Cooling9.H = Convert.ToDecimal(sheet[rowIndex, 20].Value);
                master.Cooling12.H = Convert.ToDecimal(sheet[rowIndex, 21].Value);
                master.Cooling14.H = Convert.ToDecimal(sheet[rowIndex, 22].Value);
                master.Cooling16.H = Convert.ToDecimal(sheet[rowIndex, 23].Value);

                // 暖房
                master.Heating.DB = Convert.ToDecimal(sheet[rowIndex, 24].Value);
                master.Heating.WB = Convert.ToDecimal(sheet[rowIndex, 25].Value);
                master.Heating.X = Convert.ToDecimal(sheet[rowIndex, 26].Value);
                master.Heating.RH = Convert.ToDecimal(sheet[rowIndex, 27].Value);
                master.Heating.H = Convert.ToDecimal(sheet[rowIndex, 28].Value);

                container.Items.Add(master);
            }
        }
        #endregion Methods

        #region File(--- Static Method ---)

        /// <summary>
        /// 外気条件情報パスを取得
        /// </summary>
        /// <param name="generalMasterDirPath">マスタデータのフォルダパス</param>
        /// <param name="stabroNumber">改定年</param>
        /// <returns>外気条件情報ファイルのパスを返します。</returns>
        public static string GetFilePath(string generalMasterDirPath, ModelConstants.StabroNumbers stabroNumber)
        {
            // For any revision other than the two cases, fileName stays null and Path.Combine
            // throws ArgumentNullException.
            string fileName = null;
            switch (stabroNumber)
            {
                case ModelConstants.StabroNumbers.令和03年版:
                    fileName = OutdoorConditionFileNameR03;
                    break;
                case ModelConstants.StabroNumbers.令和06年版:
                    fileName = OutdoorConditionFileNameR06;
                    break;
            }
            // Example: generalMasterDirPath "Master" with 令和06年版 gives
            // Master\OutdoorConditionR06.json.
            return Path.Combine(generalMasterDirPath, fileName);
        }
        #endregion
    }
}
