/*
 * Holds the figure entities of one workbook as a keyed list, filled by LoadData. LoadData asks
 * ApplianceMaker.TryDecryptExcelFile for the workbook, reads its "appliance_figure" sheet one row
 * per entity, and appends the results to Items. As in the other model classes, Initialize runs
 * from both the constructor and OnDeserializing, so Items is never null after either path.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Belnedex.DoRecord;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using System.IO;

namespace Belnedex.Seacd.Model
{
	/// <summary>
	/// アプライアンス図面一覧情報エンティティを表します。
	/// </summary>
	[DataContract]
	public class ApplianceFigureEntityContainer : EntityBase
	{
		#region コンストラクタ

		/// <summary>
		/// ApplianceFigureEntityContainerクラスの新しいインスタンスを初期化します。
		/// </summary>
		public ApplianceFigureEntityContainer()
		{
			Initialize(default(StreamingContext));
		}

		void Initialize(StreamingContext context)
		{
			Items = new DoRecordKeyList<string, ApplianceFigureEntity>();
		}

		/// <summary>
		/// デシリアライズする前に呼び出されるリスナです。
		/// </summary>
		/// <param name="context">シリアライズ ストリームのコンテキスト情報を表す StreamingContext 構造体。</param>
		[OnDeserializing]
		void OnDeserializing(StreamingContext context)
		{
			Initialize(context);
		}

		/// <summary>
		/// デシリアライズされたあとに呼び出されるリスナです。
		/// </summary>
		/// <param name="context">シリアライズ ストリームのコンテキスト情報を表す StreamingContext 構造体。</param>
		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
		}

		#endregion /* コンストラクタ */

		/// <summary>
		/// 機器種別判定キーをキーとする ApplianceFigureEntity のコレクションを取得します。
		/// </summary>
		[DataMember]
		public DoRecordKeyList<string, ApplianceFigureEntity> Items { get; private set; }

		/// <summary>
		/// Excel ファイルから ApplianceFigureEntityContainer を作成します。
		/// </summary>
		/// <param name="filePath">アプライアンス図面情報が格納されている Excel ファイルパス。</param>
		/// <returns>作成したインスタンス。</returns>
		public static ApplianceFigureEntityContainer LoadData(string filePath)
		{
			var result = new ApplianceFigureEntityContainer();

			// A null book means nothing could be opened. The method then returns an empty
			// container, not null and not an exception.
			var book = ApplianceMaker.TryDecryptExcelFile(filePath, true);
			if(book != null)
			{
				try
				{
					var dirPath = Path.GetDirectoryName(filePath);
					// The directory of the Excel file goes to each row factory as its argument, so
					// figure paths resolve next to the workbook itself.
					var container = ExcelDBTools.LoadSheet<DoRecordKeyList<string, ApplianceFigureEntity>, ApplianceFigureEntity>(
						book, filePath,
						"appliance_figure",
						ApplianceFigureEntity.FromRowInfo,
						dirPath
					);

					// Appends rather than replaces, though the container here is always new.
					result.Items.AddRange(container);
				}
				catch
				{
					throw;
				}

				book.Dispose();
			}

			return result;
		}

	}
}
