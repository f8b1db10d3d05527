/*
 * Keyed collection of spec items, with a static Current instance filled from an Excel workbook
 * embedded in the assembly. LoadDataCurrent opens the embedded stream and passes it to LoadData,
 * which reads the "Items" sheet through ApplianceSpecItem.FromRowInfo. TryItem adds a lookup by
 * UID on top of the key-based access, using an index built on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Belnedex.DoRecord;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
	/// <summary>
	/// ApplianceSpecItem の DoRecordKeyList 派生クラス
	/// </summary>
	public class ApplianceSpecItemCollection : DoRecordKeyList<ApplianceSpecItemKeys, ApplianceSpecItem>
	{
		#region コンストラクタ
		
		/// <summary>
		/// ApplianceSpecItemCollectionクラスの新しいインスタンスを初期化します。
		/// </summary>
		public ApplianceSpecItemCollection()
		{
		}

		#endregion /* コンストラクタ */

		#region プロパティ

		/// <summary>
		/// Excel から読みだして staticlize した機器スペック項目情報。
		/// </summary>
		public static ApplianceSpecItemCollection Current { get; set; }

		#endregion

		#region パブリックメソッド

		Dictionary<Guid, ApplianceSpecItem> uidDic;
		/// <summary>
		/// UID からインスタンスを取得します。
		/// </summary>
		/// <param name="uid">UID</param>
		/// <returns>見つかった機器スペック項目情報。</returns>
		public ApplianceSpecItem TryItem(Guid uid)
		{
			// The index is built once, from the items present at the first call, and reused
			// afterwards. Dictionary.Add throws ArgumentException if two items share a Uid.
			if(uidDic == null)
			{
				uidDic = new Dictionary<Guid, ApplianceSpecItem>();
				foreach(var item in this)
				{
					uidDic.Add(item.Uid, item);
				}
			}

			// An unknown UID yields null rather than an exception.
			ApplianceSpecItem result = null;
			if(uidDic.ContainsKey(uid))
			{
				result = uidDic[uid];
			}

			return result;
		}

		const string embeddedResourceName = ".Resource.Excel.AppSpecItems.xlsx";
		/// <summary>
		/// 埋め込みリソースファイルから Current プロパティに値を設定します。
		/// </summary>
		public static void LoadDataCurrent()
		{
			var stream = ResourceTools.GetEmbeddedResourceStream(embeddedResourceName);
			// Replaces Current outright; anything holding the previous instance keeps that one.
			Current = LoadData(stream);
		}

		/// <summary>
		/// 埋め込みリソースから取得したストリームから、当クラスの値を
		/// ロードします。
		/// </summary>
		/// <param name="stream">空気調和・換気設備 汎用見積カタログ の Excel ファイルストリーム。</param>
		/// <returns>ロードしたインスタンス。</returns>
		public static ApplianceSpecItemCollection LoadData(Stream stream)
		{
			ApplianceSpecItemCollection results = null;

			try
			{
				// Excelテーブルの情報を取得し内部にロード
				var book = new C1.WPF.Excel.C1XLBook();
				book.Load(stream, true);

				// An empty string goes in as the file path and null as the row argument, since
				// ApplianceSpecItem.FromRowInfo ignores its args.
				results = ExcelDBTools.LoadSheet<ApplianceSpecItemCollection, ApplianceSpecItem>(
					book, "",
					"Items",
					ApplianceSpecItem.FromRowInfo,
					null
				);
			}
			catch
			{
				throw;
			}

			return results;
		}

		#endregion
	}
}
