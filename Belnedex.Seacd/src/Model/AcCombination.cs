/*
 * Holds the pairing of one outdoor unit spec key with a list of indoor unit spec key ranges,
 * filled from one Excel row by FromRowInfo. The constructor and the OnDeserializing hook both call
 * Initialize, so the indoor list exists for new objects and for deserialized ones, whose
 * constructors the data contract serializer does not run.
 */
using System.Runtime.Serialization;
using Belnedex.DoRecord;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
	/// <summary>
	/// 空調機の組み合わせ情報。
	/// </summary>
	[DataContract]
	public class AcCombination : EntityBase
	{
		#region コンストラクタ

		/// <summary>
		/// AcCombinationクラスの新しいインスタンスを初期化します。
		/// </summary>
		public AcCombination()
		{
			Initialize(default(StreamingContext));
		}

		void Initialize(StreamingContext context)
		{
			IndoorApplianceSpecKeyRanges = new DoRecordList<string>();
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

		#region 室内機

		/// <summary>
		/// 室内機のスペックキーを配列のように取得、設定します。
		/// 変更不可能です。
		/// </summary>
		[DataMember]
		public DoRecordList<string> IndoorApplianceSpecKeyRanges { get; private set; }

		/// <summary>
		/// 室内機1つのスペックキーを取得、設定します。
		/// </summary>
		public string IndoorApplianceSpecKeyRange
		{
			// Reads and writes slot 0 of the list, so it relies on the list already holding an
			// entry; rows read by FromRowInfo always have five.
			get { return IndoorApplianceSpecKeyRanges[0]; }
			set { IndoorApplianceSpecKeyRanges[0] = value; }
		}

		#endregion

		string outdoorApplianceSpecKey;
		/// <summary>
		/// 室外機のスペックキーを取得、設定します。
		/// </summary>
		[DataMember]
		public string OutdoorApplianceSpecKey
		{
			get { return outdoorApplianceSpecKey; }
			// The value is handed to DoRecordServer.SetNewValue along with the old value and two
			// assignment callbacks, rather than being written to the field directly.
			set { DoRecordServer.SetNewValue(new DoRecordValue<string>(value, outdoorApplianceSpecKey, obj => outdoorApplianceSpecKey = obj, obj => outdoorApplianceSpecKey = obj)); }
		}

		#endregion /* プロパティ */
		
		/// <summary>
		/// Excel 行情報からインスタンスを作成します。
		/// </summary>
		/// <param name="reader">行情報オブジェクト。</param>
		/// <param name="args">任意の引数。</param>
		/// <returns>作成したインスタンス。</returns>
		public static AcCombination FromRowInfo(ExcelDBTools.RowInfo reader, object args)
		{
			var item = new AcCombination();

			item.OutdoorApplianceSpecKey = ExcelDBTools.ToStringValue(reader, "outdoor_appliance_spec_key");
			// Reads columns indoor_appliance_spec_key_range1 through
			// indoor_appliance_spec_key_range5 in that order, so index 0 holds range1 and index 4
			// holds range5. Each column adds exactly one entry whatever its value.
			for(var i = 1; i <= 5; i++)
			{
				var fieldName = "indoor_appliance_spec_key_range" + i.ToString();
				item.IndoorApplianceSpecKeyRanges.Add(
					ExcelDBTools.ToStringValue(reader, fieldName)
				);
			}

			return item;
		}

	}
}
