using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
	/// <summary>
	/// 機器スペックのグループ情報を表します。
	/// </summary>
	[DataContractAttribute()]
	public class ApplianceSpecGroup : EntityBase
	{
		#region コンストラクタ

		/// <summary>
		/// ApplianceSpecGroupクラスの新しいインスタンスを初期化します。
		/// </summary>
		public ApplianceSpecGroup()
		{
			// Same Initialize path for construction and deserialization.
			Initialize(default(StreamingContext));
		}

		void Initialize(StreamingContext context)
		{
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

		#region プロパティ

		string specKey;
		/// <summary>
		/// スペック名称のキーを取得、設定します。
		/// </summary>
		[DataMember]
		public string SpecKey
		{
			get { return specKey; }
			// Setting through DoRecordServer records old and new values so the change can be
			// undone and redone; writing the field directly would bypass undo.
			set { DoRecordServer.SetNewValue(new DoRecordValue<string>(value, specKey, obj => specKey = obj, obj => specKey = obj)); }
		}

		string groupKey;
		/// <summary>
		///  スペックグループ名称のキーを取得します。
		/// </summary>
		[DataMember]
		public string GroupKey
		{
			get { return groupKey; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<string>(value, groupKey, obj => groupKey = obj, obj => groupKey = obj)); }
		}

		#endregion

		#region メソッド

		/// <summary>
		/// Excel から取得した行データ格納クラスから、機器スペックのグル―ピング情報を生成します。
		/// </summary>
		/// <param name="reader">行データ格納クラス。内容は Excel テーブル ApplianceSpecGroup の 1 行に準拠。</param>
		/// <returns>生成したインスタンスの情報。</returns>
		public static ApplianceSpecGroup FromRowInfo(ExcelDBTools.RowInfo reader, object args)
		{
			// args is not used; the signature matches the row-factory delegate expected by
			// ExcelDBTools.LoadSheet.
			var group = new ApplianceSpecGroup();

			group.SpecKey = ExcelDBTools.ToStringValue(reader, "spec_key");
			group.GroupKey = ExcelDBTools.ToStringValue(reader, "group_key");

			return group;
		}

		#endregion
	}
}
