/*
 * Collects ApplianceMaker instances from a data directory. FromDirPath finds every info file by
 * suffix and extension and loads each with this container as its owner. It drops maker data in the
 * Free edition, reports files that fail to load, and sorts the result by ViewOrder. Every loaded
 * maker reads FigureDirPath from here.
 */
using Belnedex.DoRecord;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 機器カタログ一覧
    /// </summary>
    [DataContract()]
    public class ApplianceMakerContainer : Belnedex.CommonEntity.EntityBase
    {
        public ApplianceMakerContainer()
        {
            Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
            this.Items = new DoRecordUidList<ApplianceMaker>();
        }
        /// <summary>
        /// Recreates Items before deserialization, because the constructor does not run then.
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


        public string FigureDirPath { get; private set; }

        [DataMember()]
        public DoRecordUidList<ApplianceMaker> Items { get; private set; }

        public static ApplianceMakerContainer FromDirPath(string dataDirPath, EditionManager.EditionModes editionMode, bool isEncrypted, List<string> nonLoadAppFilePathList)
        {
            var ret = new ApplianceMakerContainer();

            // A fixed Figures subfolder; each maker reads it through Container.FigureDirPath.
            ret.FigureDirPath = Path.Combine(dataDirPath, "Figures");
            // Matches names ending in _Info.dat in every subdirectory; each match is loaded on its
            // own.
            var appDataPathList = Directory.GetFiles(dataDirPath, "*" + ApplianceMaker.MakerDataFileSuffix + ApplianceMaker.MakerDataFileExp, SearchOption.AllDirectories);

            List<ApplianceMaker> items = new List<ApplianceMaker>();
            foreach (var appFilePath in appDataPathList)
            {
                // 情報ファイル用
                var appMaker = ApplianceMaker.TryLoadFile(ret, appFilePath, isEncrypted);
                if (appMaker != null)
                {
                    // Free版ではメーカーデータを読み込まない
                    if (appMaker.IsMakerData == false || editionMode != EditionManager.EditionModes.Free)
                    {
                        // Non-maker data is always kept, and maker data is kept in every edition
                        // except Free. Makers dropped this way are not added to
                        // nonLoadAppFilePathList.
                        items.Add(appMaker);
                    }
                }
                else
                {
                    if (nonLoadAppFilePathList != null)
                    {
                        // Only paths whose load returned null are recorded, and only when the
                        // caller supplied a list.
                        nonLoadAppFilePathList.Add(appFilePath);
                    }
                }
            }

            // 表示順に並べ替え
            items.Sort();
            // The preceding Sort uses CompareTo, so makers come out by ascending ViewOrder.
            // List.Sort is not stable, so makers with equal ViewOrder may appear in any order.
            ret.Items.AddRange(items);

            return ret;
        }

    }
}
