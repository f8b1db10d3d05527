using Belnedex.DoRecord;
using System;
using System.Collections.Generic;
using System.IO;
using C1.WPF.Excel;

namespace Belnedex.EqDataModel
{
    /// <summary>
    /// エアコン仕様一覧
    /// </summary>
    public class ApplianceSpecItemCollection : DoRecordKeyList<ApplianceSpecItemKeys,ApplianceSpecItem>
    {
        /// <summary>
        /// The embedded spreadsheet name; its Items sheet is the source of all spec items.
        /// </summary>
        private const string embeddedResourceName = ".Resource.Excel.AppSpecItems.xlsx";

        /// <summary>
        /// 現在の規格一覧
        /// </summary>
        public static ApplianceSpecItemCollection Current  {get;set;}

        /// <summary>
        /// Built lazily from the items present on first TryItem call; items added later are not
        /// seen, and duplicate Uids make Add throw.
        /// </summary>
        private Dictionary<Guid, ApplianceSpecItem> uidDic;

        public ApplianceSpecItem TryItem(Guid uid)
        {
            if (uidDic == null)
            {
                uidDic = new Dictionary<Guid, ApplianceSpecItem>();
                foreach (var item in this)
                {
                    uidDic.Add(item.Uid, item);
                }
            }

            ApplianceSpecItem ret = null;
            if (uidDic.ContainsKey(uid))
            {
                ret = uidDic[uid];
            }
            return ret;
        }

        /// <summary>
        /// 機器仕様項目一覧を読み込む
        /// </summary>
        public static void LoadDataCurrent()
        {
            Stream stream = ResourceTools.GetEmbeddedResourceStream(embeddedResourceName);
            // Replaces Current for the whole process; specs read earlier keep pointing at item
            // Uids, not at the old collection.
            Current = LoadData(stream);
        }

        /// <summary>
        /// 読み込む
        /// </summary>
        public static ApplianceSpecItemCollection LoadData(Stream stream)
        {
            ApplianceSpecItemCollection list = null;
            try
            {
                C1XLBook book = new C1XLBook();
                book.Load(stream, true);

                list = ExcelDBTools.LoadSheet<ApplianceSpecItemCollection, ApplianceSpecItem>(book, "", "Items", ApplianceSpecItem.FromRowInfo, null);
            }
            catch
            {
                throw;
            }
            return list;
        }
    }

    #region 機器仕様項目キー

    /// <summary>
    /// Values from 10000 on are sequential, so inserting a key in the middle shifts every later
    /// number; stored values are keyed by Uid, not by these numbers.
    /// </summary>
    public enum ApplianceSpecItemKeys
    {
        None,

        /// <summary>
        /// 規格詳細-適用規格
        /// </summary>
        規格詳細_適用規格 = 10000,
        
        /// <summary>
        /// 基本情報
        /// </summary>
        基本情報_本体重量,
        基本情報_電源相数,
        基本情報_電源ソース,
        基本情報_制限電圧範囲下限,
        基本情報_制限電圧範囲上限,
        基本情報_屋外室内種別,
        /// <summary>
        /// 空調機器
        /// </summary>
        空調_冷房能力,
        空調_冷房消費電力,
        空調_暖房能力,
        空調_暖房消費電力,
        空調_屋外室内種別,
   }

    #endregion 
}
