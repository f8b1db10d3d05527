/*
 * Loads every maker info file under a data folder through ApplianceMaker.TryLoadFile, passing
 * itself so that each maker can reach the shared figure folder. The loaded makers are kept in
 * Items, sorted by ViewOrder. Load failures do not stop the scan; they are collected into a text
 * returned through nonLoadInfo.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System;
using System.Collections.Generic;

namespace Belnedex.EqDataModel
{
    /// <summary>
    /// メーカーコンテナ
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute()]
    public class ApplianceMakerContainer : EntityBase
    {
        #region Serialization用

        /// <summary>
        /// 使用しないこと
        /// </summary>
        public ApplianceMakerContainer()
        {
            this.Initialize(new global::System.Runtime.Serialization.StreamingContext());
        }

        private void Initialize(global::System.Runtime.Serialization.StreamingContext context)
        {
            // Items must exist before deserialization fills it and before FromDirPath adds to it,
            // so both the constructor and OnDeserializing run this.
            this.Items = new DoRecordUidList<ApplianceMaker>();
        }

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

        public string FigureDirPath
        {
            get;
            private set;
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public DoRecordUidList<ApplianceMaker> Items
        {
            get;
            private set;
        }

        /// <summary>
        /// ディレクトリからのロード
        /// </summary>
        /// <param name="dataDirPath"></param>
        /// <param name="isEncrypted"></param>
        /// <param name="nonLoadInfo"></param>
        /// <returns></returns>
        public static ApplianceMakerContainer FromDirPath(string dataDirPath, bool isEncrypted, out string nonLoadInfo)
        {
            ApplianceMakerContainer res = new ApplianceMakerContainer();

            nonLoadInfo = null;

            // Each maker reads this path through its Container reference when loading entities. It
            // is not a data member.
            res.FigureDirPath = System.IO.Path.Combine(dataDirPath, EqDataConstants.FigureDirName); ;

            // Matches names ending in "_Info.dat" in the folder and all its subfolders.
            var files = System.IO.Directory.GetFiles(dataDirPath,
                "*" + ApplianceMaker.MakerDataFileSuffix + ApplianceMaker.MakerDataFileExp, System.IO.SearchOption.AllDirectories);

            var itemList = new List<ApplianceMaker>();
            foreach (var file in files)
            {
                Exception ex;
                var item = ApplianceMaker.TryLoadFile(res, file, isEncrypted, out ex);

                if (item != null)
                {
                    itemList.Add(item);
                }
                else
                {
                    // Stays null when every file loads. Each failure adds one line, "name のロード失敗 -
                    // message", with lines joined by a newline, and a null ex leaves the message
                    // part empty.
                    if (nonLoadInfo == null)
                    {
                        nonLoadInfo = "";
                    }
                    else if (nonLoadInfo.Length > 0)
                    {
                        nonLoadInfo += "\n";
                    }
                    nonLoadInfo += (System.IO.Path.GetFileName(file) + " のロード失敗 - " + ex?.Message);
                }
            }

            // Sort uses ApplianceMaker.CompareTo, so Items ends up in ascending ViewOrder.
            itemList.Sort();
            res.Items.AddRange(itemList);

            return res;
        }

    }
}
