/*
 * Builds the indoor-condition list for one edition from three sources: a fixed "(直接入力)" entry,
 * read-only rows from one sheet of an embedded spreadsheet chosen by edition, and user-defined
 * entries from a per-edition JSON file. LoadData and RecreateMastarData both call AddResource
 * before UpdateUserJson, so user entries always follow the built-in ones. SaveUserJson writes back
 * only entries that are neither read-only nor direct-input, which keeps the JSON file limited to
 * user entries. IndoorConditionMaster is one entry, and GetIndoorConditionMaster maps a room's
 * condition to an entry of the current project's container.
 */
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
    /// 室内条件マスタ集
    /// </summary>
    [DataContract]
    public class IndoorConditionMasterContainer :
        EntityContainer<DoRecordList<IndoorConditionMaster>, IndoorConditionMaster>
    {
        /// <summary>
        /// 組み込みリソースのファイル名
        /// </summary>
        private const string embeddedResourceName = ".Resource.Excel.IndoorCondition.xlsx";

        /// <summary>
        /// The JSON file names for user entries, one per edition; GetFilePath chooses between them.
        /// </summary>
        public static readonly string IndoorConditionFileNameR03 = "IndoorConditionR03.json";
        public static readonly string IndoorConditionFileNameR06 = "IndoorConditionR06.json";

        #region 生成コンストラクタ

        public IndoorConditionMasterContainer()
        {
            this.Initialize(new StreamingContext());
        }
        #endregion

        #region 初期化

        private void Initialize(StreamingContext context)
        {
        }
        #endregion

        #region データ連携の作成

        #region シリアライズ生成コンストラクタ
        /// <summary>
        /// DataContract deserialization does not run the constructor, so this hook runs the same
        /// Initialize step instead.
        /// </summary>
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
        #endregion data

        /// <summary>
        /// If the file is missing or reading it throws, master stays null and the container is left
        /// unchanged; the user entries are replaced only after a successful read.
        /// </summary>
        public void UpdateUserJson(string filePath)
        {
            IndoorConditionMasterContainer master = null;

            try
            {
                if (File.Exists(filePath))
                {
                    master = DeserializeJsonFile<IndoorConditionMasterContainer>(filePath);
                }
            }
            catch
            {

            }

            if (master != null)
            {
                // The loop runs backwards so that RemoveAt does not shift entries still to be
                // visited; removing index 3 of 5 leaves indices 0 to 2 where they were.
                for (int loop = this.Items.Count - 1; 0 <= loop; loop--)
                {
                    // Only earlier user entries are removed and resource rows and the direct-input
                    // entry are kept, so repeated calls do not pile up copies of the user entries.
                    if (!this.Items[loop].IsReadOnly && !this.Items[loop].IsDirectInput)
                    {
                        this.Items.RemoveAt(loop);
                    }
                }

                // The loaded user entries are appended in file order after the kept entries.
                this.Items.AddRange(master.Items);
            }
        }
        /// <summary>
        /// Items is replaced by a fresh resource-built list before the file is read, so user
        /// entries that are only in memory and not saved are dropped.
        /// </summary>
        public void RecreateMastarData(string filePath, ModelConstants.StabroNumbers stabroNumber)
        {
            IndoorConditionMasterContainer master = new IndoorConditionMasterContainer();
            AddResource(master, stabroNumber);
            this.Items = master.Items;

            this.UpdateUserJson(filePath);
        }

        public void SaveUserJson(string filePath)
        {
            IndoorConditionMasterContainer master = new IndoorConditionMasterContainer();

            // The same filter that UpdateUserJson uses for removal, so a save followed by a load
            // gives back the same set of user entries.
            foreach (IndoorConditionMaster indoorCondition in this.Items)
            {
                if (indoorCondition.IsReadOnly == false && indoorCondition.IsDirectInput == false)
                    master.Items.Add(indoorCondition);
            }

            // A failed write is shown to the user, so a lost save does not go unnoticed.
            try
            {
                File.WriteAllText(filePath, master.SerializeJson(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                ExceptionLogic.Show(ex);
            }
        }

        public static IndoorConditionMasterContainer LoadData(string generalDirPath, ModelConstants.StabroNumbers stabroNumber)
        {
            IndoorConditionMasterContainer master = new IndoorConditionMasterContainer();
            AddResource(master, stabroNumber);
            // The user file path depends on the edition, so each edition keeps its own user
            // entries.
            master.UpdateUserJson(GetFilePath(generalDirPath, stabroNumber));

            return master;
        }

        private static void AddResource(IndoorConditionMasterContainer container, ModelConstants.StabroNumbers stabroNumber)
        {
            Stream stream = ResourceTools.GetEmbeddedResourceStream(embeddedResourceName);

            var book = new C1.WPF.Excel.C1XLBook();
            book.Load(stream);

            // The direct-input entry always comes first and is the only one given a null Uid; for
            // an edition outside the two cases below it is the only entry added.
            container.Items.Add(new IndoorConditionMaster() { Uid = null, Name = "(直接入力)", IsDirectInput = true });
            switch (stabroNumber)
            {
                case ModelConstants.StabroNumbers.令和03年版:
                    ReadIndoorConditionMaster(container, book.Sheets[0]);
                    break;
                case ModelConstants.StabroNumbers.令和06年版:
                    ReadIndoorConditionMaster(container, book.Sheets[1]);
                    break;
            }
        }

        private static void ReadIndoorConditionMaster(IndoorConditionMasterContainer container, C1.WPF.Excel.XLSheet sheet)
        {
            // Rows 0 and 1 are skipped, and reading stops at the first row whose first column is
            // blank, even if rows below it have data.
            for (var loop = 2; loop < sheet.Rows.Count; loop++)
            {
                if (string.IsNullOrWhiteSpace(sheet[loop, 0].Text))
                {
                    break;
                }

                var indoor = new IndoorConditionMaster();
                // Entries marked read-only are kept by UpdateUserJson and never written by
                // SaveUserJson.
                indoor.IsReadOnly = true;
                // Guid.Parse throws on text that is not a GUID, and Convert.ToDecimal turns an
                // empty (null) cell into 0.
                indoor.Uid = Guid.Parse(sheet[loop, 0].Text);
                indoor.Name = sheet[loop, 1].Text;
                // Columns 2 to 7 hold the summer values and columns 8 to 13 hold the winter
                // values, in the same order: DB, WB, DP, RH, H, X.
                indoor.Summer.DB = Convert.ToDecimal(sheet[loop, 2].Value);
                indoor.Summer.WB = Convert.ToDecimal(sheet[loop, 3].Value);
                indoor.Summer.DP = Convert.ToDecimal(sheet[loop, 4].Value);
                indoor.Summer.RH = Convert.ToDecimal(sheet[loop, 5].Value);
                indoor.Summer.H = Convert.ToDecimal(sheet[loop, 6].Value);
                indoor.Summer.X = Convert.ToDecimal(sheet[loop, 7].Value);
                indoor.Winter.DB = Convert.ToDecimal(sheet[loop, 8].Value);
                indoor.Winter.WB = Convert.ToDecimal(sheet[loop, 9].Value);
                indoor.Winter.DP = Convert.ToDecimal(sheet[loop, 10].Value);
                indoor.Winter.RH = Convert.ToDecimal(sheet[loop, 11].Value);
                indoor.Winter.H = Convert.ToDecimal(sheet[loop, 12].Value);
                indoor.Winter.X = Convert.ToDecimal(sheet[loop, 13].Value);
                container.Items.Add(indoor);
            }
        }

        public static string GetFilePath(string generalMasterDirPath, ModelConstants.StabroNumbers stabroNumber)
        {
            string fileName = null;
            switch (stabroNumber)
            {
                case ModelConstants.StabroNumbers.令和03年版:
                    fileName = IndoorConditionFileNameR03;
                    break;
                case ModelConstants.StabroNumbers.令和06年版:
                    fileName = IndoorConditionFileNameR06;
                    break;
            }
            return System.IO.Path.Combine(generalMasterDirPath, fileName);
        }
    }

    /// <summary>
    /// 室内条件のアルゴリズムコード
    /// </summary>
    [DataContract]
    public class IndoorConditionMaster : IndoorConditionBase
    {
        #region 生成コンストラクタ

        public IndoorConditionMaster()
        {
            // Every new entry gets a fresh Uid, and AddResource and the sheet reader overwrite it;
            // on deserialization the Uid comes from the data instead.
            this.Uid = Guid.NewGuid();
            this.Initialize(new StreamingContext());
        }

        #endregion

        #region 初期化

        private void Initialize(StreamingContext context)
        {
        }

        #endregion

        #region データ連携の作成

        #region シリアライズ生成コンストラクタ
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

        [DataMember]
        public Guid? Uid { get; set; }

        #region 読み取り専用

        private bool isReadOnly;
        [DataMember]
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            // Rather than assigning the field directly, the setter passes the new value, the old
            // value and two setters to DoRecordServer.SetNewValue.
            set { DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isReadOnly, (obj) => this.isReadOnly = obj, (obj) => this.isReadOnly = obj)); }
        }
        #endregion

        #region 備考

        private string note;
        [DataMember]
        public string Note
        {
            get { return this.note; }
            set { DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.note, (obj) => this.note = obj, (obj) => this.note = obj)); }
        }
        #endregion
        #endregion data

        #region 型変換

        /// <summary>
        /// Direct-input rooms resolve to the shared direct-input entry, and other rooms are matched
        /// by Uid in the current project's container.
        /// </summary>
        public static IndoorConditionMaster GetIndoorConditionMaster(RoomIndoorCondition indoorCondition)
        {
            IndoorConditionMaster inCondMaster = null;
            if (indoorCondition.IsDirectInput)
            {
                inCondMaster = Project.Current.BuildingInfo.IndoorConditionMasterContainer.Items.FirstOrDefault(item => item.IsDirectInput == true);
            }
            else
            {
                inCondMaster = Project.Current.BuildingInfo.IndoorConditionMasterContainer.Items.FirstOrDefault(item => item.Uid == indoorCondition.Uid);
                if (inCondMaster == null)
                {
                    // When no Uid matches, a new entry with a fresh Uid is built from the room's
                    // name and summer and winter values; it is returned without being added to the
                    // container.
                    inCondMaster = new IndoorConditionMaster();
                    inCondMaster.Name = indoorCondition.Name;
                    inCondMaster.Summer = indoorCondition.Summer;
                    inCondMaster.Winter = indoorCondition.Winter;
                }
            }
            return inCondMaster;
        }
        #endregion

        /// <summary>
        /// Only the summer and winter values are compared, so entries with different names or Uids
        /// but the same values count as equal.
        /// </summary>
        public bool Equals(IndoorConditionMaster indoorCondition)
        {
            if (indoorCondition == null)
                return false;

            return this.Summer.Equals(indoorCondition.Summer) && this.Winter.Equals(indoorCondition.Winter);
        }
    }
}
