/*
 * Holds the inputs for the heat given off by transformers and UPS equipment in a specially
 * ventilated electrical room, as a data-contract entity. Each field is a flag, an enum choice, or
 * a nullable number. Every property setter sends the new and current value through
 * DoRecordServer.SetNewValue instead of assigning the field directly. A static table gives a fixed
 * decimal value for each combination of capacity, type and phase, keyed by the three enum member
 * names joined with underscores. Construction and deserialization both run the same Initialize
 * step.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
	/// <summary>
	/// 特殊換気_電気室_変圧器のモデルデータ
	/// </summary>
	[DataContract]
	public class SpecialVentilationElectricalRoomTransformer : EntityBase
	{
		#region メンバ-変数 ------

		/// <summary>
		/// 変圧器発熱量を手動入力
		/// </summary>
		private bool isTransformerCalorificValueInput;

		/// <summary>
		/// 変圧器_容量
		/// </summary>
		private TransformerCapacities transformerCapacity;

		/// <summary>
		/// 変圧器_油入
		/// </summary>
		private TransformerTypes transformerType;

		/// <summary>
		/// 変圧器_三相
		/// </summary>
		private TransformerPhases transformerPhase;

		/// <summary>
		/// 変圧器_発熱量
		/// </summary>
		private decimal? transformerCalorificValue;

		/// <summary>
		/// 変圧器_数量
		/// </summary>
		private int? transformerUnits;

		/// <summary>
		/// UPS設備を設置する
		/// </summary>
		private bool isUPSInstallation;

		/// <summary>
		/// UPS_発生熱量
		/// </summary>
		private decimal? uPSCalorificValue;

		/// <summary>
		/// UPS_数量
		/// </summary>
		private int? uPSUnits;


		#endregion / メンバ-変数 ------


		#region 定数 ------

		/// <summary>
		/// 発熱量計算内容
		/// </summary>
		public static readonly IDictionary<string, decimal> TransformerCalorificValues = new Dictionary<string, decimal>
		{
			{$"{TransformerCapacities.Capacity20}_{TransformerTypes.油入}_{TransformerPhases.単相}", 0.4m},
			{$"{TransformerCapacities.Capacity30}_{TransformerTypes.油入}_{TransformerPhases.単相}", 0.6m},
			{$"{TransformerCapacities.Capacity50}_{TransformerTypes.油入}_{TransformerPhases.単相}", 0.9m},
			{$"{TransformerCapacities.Capacity75}_{TransformerTypes.油入}_{TransformerPhases.単相}", 1.1m},
			{$"{TransformerCapacities.Capacity100}_{TransformerTypes.油入}_{TransformerPhases.単相}", 1.4m},
			{$"{TransformerCapacities.Capacity150}_{TransformerTypes.油入}_{TransformerPhases.単相}", 2.1m},
			{$"{TransformerCapacities.Capacity200}_{TransformerTypes.油入}_{TransformerPhases.単相}", 2.6m},
			{$"{TransformerCapacities.Capacity300}_{TransformerTypes.油入}_{TransformerPhases.単相}", 3.6m},
			{$"{TransformerCapacities.Capacity500}_{TransformerTypes.油入}_{TransformerPhases.単相}", 5.7m},
			{$"{TransformerCapacities.Capacity20}_{TransformerTypes.油入}_{TransformerPhases.三相}", 0.5m},
			{$"{TransformerCapacities.Capacity30}_{TransformerTypes.油入}_{TransformerPhases.三相}", 0.7m},
			{$"{TransformerCapacities.Capacity50}_{TransformerTypes.油入}_{TransformerPhases.三相}", 1.1m},
			{$"{TransformerCapacities.Capacity75}_{TransformerTypes.油入}_{TransformerPhases.三相}", 1.3m},
			{$"{TransformerCapacities.Capacity100}_{TransformerTypes.油入}_{TransformerPhases.三相}", 1.7m},
			{$"{TransformerCapacities.Capacity150}_{TransformerTypes.油入}_{TransformerPhases.三相}", 2.4m},
			{$"{TransformerCapacities.Capacity200}_{TransformerTypes.油入}_{TransformerPhases.三相}", 3.0m},
			{$"{TransformerCapacities.Capacity300}_{TransformerTypes.油入}_{TransformerPhases.三相}", 4.4m},
			{$"{TransformerCapacities.Capacity500}_{TransformerTypes.油入}_{TransformerPhases.三相}", 6.6m},
			{$"{TransformerCapacities.Capacity20}_{TransformerTypes.モールド}_{TransformerPhases.単相}", 0.5m},
			{$"{TransformerCapacities.Capacity30}_{TransformerTypes.モールド}_{TransformerPhases.単相}", 0.7m},
			{$"{TransformerCapacities.Capacity50}_{TransformerTypes.モールド}_{TransformerPhases.単相}", 1.0m},
			{$"{TransformerCapacities.Capacity75}_{TransformerTypes.モールド}_{TransformerPhases.単相}", 1.3m},
			{$"{TransformerCapacities.Capacity100}_{TransformerTypes.モールド}_{TransformerPhases.単相}", 1.6m},
			{$"{TransformerCapacities.Capacity150}_{TransformerTypes.モールド}_{TransformerPhases.単相}", 2.2m},
			{$"{TransformerCapacities.Capacity200}_{TransformerTypes.モールド}_{TransformerPhases.単相}", 2.7m},
			{$"{TransformerCapacities.Capacity300}_{TransformerTypes.モールド}_{TransformerPhases.単相}", 3.9m},
			{$"{TransformerCapacities.Capacity500}_{TransformerTypes.モールド}_{TransformerPhases.単相}", 6.1m},
			{$"{TransformerCapacities.Capacity20}_{TransformerTypes.モールド}_{TransformerPhases.三相}", 0.8m},
			{$"{TransformerCapacities.Capacity30}_{TransformerTypes.モールド}_{TransformerPhases.三相}", 1.0m},
			{$"{TransformerCapacities.Capacity50}_{TransformerTypes.モールド}_{TransformerPhases.三相}", 1.4m},
			{$"{TransformerCapacities.Capacity75}_{TransformerTypes.モールド}_{TransformerPhases.三相}", 1.8m},
			{$"{TransformerCapacities.Capacity100}_{TransformerTypes.モールド}_{TransformerPhases.三相}", 2.1m},
			{$"{TransformerCapacities.Capacity150}_{TransformerTypes.モールド}_{TransformerPhases.三相}", 2.8m},
			{$"{TransformerCapacities.Capacity200}_{TransformerTypes.モールド}_{TransformerPhases.三相}", 3.3m},
			{$"{TransformerCapacities.Capacity300}_{TransformerTypes.モールド}_{TransformerPhases.三相}", 4.5m},
			{$"{TransformerCapacities.Capacity500}_{TransformerTypes.モールド}_{TransformerPhases.三相}", 6.4m},
		};

		#endregion

		#region コンストラクタ ------
		/// <summary>
		/// Runs the same Initialize as the deserializing callback, so new instances and restored
		/// instances start from one initialization path; the data-contract serializer does not call
		/// this constructor.
		/// </summary>
		public SpecialVentilationElectricalRoomTransformer()
		{
			// No context exists outside deserialization, so the default StreamingContext is
			// passed; Initialize does not read it.
			Initialize(default(StreamingContext));
		}

		/// <summary>
		/// インスタンス生成時の初期化
		/// </summary>
		/// <param name="context"></param>
		private void Initialize(StreamingContext context)
		{
		}

		/// <summary>
		/// 逆直列化 直前
		/// </summary>
		/// <param name="context">コンテキスト</param>
		[OnDeserializing]
		private void OnDeserializing(StreamingContext context)
		{
			// Runs before any data member is filled in, so anything Initialize sets is later
			// overwritten by stored values where they are present.
			Initialize(context);
		}

		/// <summary>
		/// 逆直列化 直後
		/// </summary>
		/// <param name="context">コンテキスト</param>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
		}
		#endregion / コンストラクタ ------


		#region プロパティ ------

		/// <summary>
		/// 変圧器発熱量を手動入力
		/// </summary>
		[DataMember]
		public bool IsTransformerCalorificValueInput
		{
			// With the default 0 member, a fresh instance has capacity, type and phase all set to
			// their None members.
			get { return this.isTransformerCalorificValueInput; }
			// DoRecordServer.SetNewValue receives the new value, the current value and two
			// assignment delegates that both write the backing field. The field changes only
			// through that call. The other setters here follow the same shape.
			set { DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isTransformerCalorificValueInput, (obj) => this.isTransformerCalorificValueInput = obj, (obj) => this.isTransformerCalorificValueInput = obj)); }
		}

		/// <summary>
		/// 変圧器_油入
		/// </summary>
		[DataMember]
		public TransformerTypes TransformerType
		{
			// Together with TransformerCapacity and TransformerPhase, this builds the lookup key,
			// for example Capacity20, 油入 and 単相 give "Capacity20_油入_単相", which maps to 0.4.
			get { return this.transformerType; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<TransformerTypes>(value, this.transformerType, (obj) => this.transformerType = obj, (obj) => this.transformerType = obj)); }
		}

		/// <summary>
		/// 変圧器_三相
		/// </summary>
		[DataMember]
		public TransformerPhases TransformerPhase
		{
			get { return this.transformerPhase; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<TransformerPhases>(value, this.transformerPhase, (obj) => this.transformerPhase = obj, (obj) => this.transformerPhase = obj)); }
		}

		/// <summary>
		/// 変圧器_容量
		/// </summary>
		[DataMember]
		public TransformerCapacities TransformerCapacity
		{
			// If any of the three choices is still at its None member, the key built from them
			// does not exist in TransformerCalorificValues.
			get { return this.transformerCapacity; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<TransformerCapacities>(value, this.transformerCapacity, (obj) => this.transformerCapacity = obj, (obj) => this.transformerCapacity = obj)); }
		}

		/// <summary>
		/// 変圧器_発熱量
		/// </summary>
		[DataMember]
		public decimal? TransformerCalorificValue
		{
			// Nullable, so a value that was never entered stays null and is kept apart from an
			// entered zero.
			get { return this.transformerCalorificValue; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.transformerCalorificValue, (obj) => this.transformerCalorificValue = obj, (obj) => this.transformerCalorificValue = obj)); }
		}

		/// <summary>
		/// 変圧器_数量
		/// </summary>
		[DataMember]
		public int? TransformerUnits
		{
			// Nullable like the calorific value; null means no count has been entered.
			get { return this.transformerUnits; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<int?>(value, this.transformerUnits, (obj) => this.transformerUnits = obj, (obj) => this.transformerUnits = obj)); }
		}
		/// <summary>
		/// UPS設備を設置する
		/// </summary>
		[DataMember]
		public bool IsUPSInstallation
		{
			get { return this.isUPSInstallation; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isUPSInstallation, (obj) => this.isUPSInstallation = obj, (obj) => this.isUPSInstallation = obj)); }
		}

		/// <summary>
		/// UPS_発生熱量
		/// </summary>
		[DataMember]
		public decimal? UPSCalorificValue
		{
			// A separate value from the transformer figures; the lookup table does not cover it.
			get { return this.uPSCalorificValue; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.uPSCalorificValue, (obj) => this.uPSCalorificValue = obj, (obj) => this.uPSCalorificValue = obj)); }
		}

		/// <summary>
		/// UPS_数量
		/// </summary>
		[DataMember]
		public int? UPSUnits
		{
			get { return this.uPSUnits; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<int?>(value, this.uPSUnits, (obj) => this.uPSUnits = obj, (obj) => this.uPSUnits = obj)); }
		}

		#endregion プロパティ ------

		#region 列挙体 ------
		/// <summary>
		/// 変圧器_三相の列挙体
		/// </summary>
		public enum TransformerPhases
		{
			/// <summary>
			/// Member 0 with empty display text is the default value and counts as "not selected";
			/// no table key contains None.
			/// </summary>
			[Display(Name = "")]
			None = 0,
			/// <summary>
			/// The member name itself, not the display text, goes into the
			/// TransformerCalorificValues keys, so renaming a member changes which entries match.
			/// </summary>
			[Display(Name = "単相")]
			単相,
			[Display(Name = "三相")]
			三相,
		}

		/// <summary>
		/// 変圧器_油入の列挙体
		/// </summary>
		public enum TransformerTypes
		{
			/// <summary>
			/// Default "not selected" member, as in TransformerPhases; the table holds only 油入 and
			/// モールド entries.
			/// </summary>
			[Display(Name = "")]
			None = 0,
			[Display(Name = "油入")]
			油入,
			/// <summary>
			/// The table covers both types for both phases, so every non-None combination has an
			/// entry: 9 capacities × 2 types × 2 phases = 36 keys.
			/// </summary>
			[Display(Name = "モールド")]
			モールド,
		}

		/// <summary>
		/// 変圧器_容量の列挙体
		/// </summary>
		public enum TransformerCapacities
		{
			/// <summary>
			/// Named CapacityNone rather than None, and it is the default; it never appears in a
			/// table key.
			/// </summary>
			[Display(Name = "")]
			CapacityNone = 0,
			/// <summary>
			/// The display text is the bare number, while the table key uses the member name, for
			/// example "Capacity20".
			/// </summary>
			[Display(Name = "20")]
			Capacity20,
			[Display(Name = "30")]
			Capacity30,
			[Display(Name = "50")]
			Capacity50,
			[Display(Name = "75")]
			Capacity75,
			[Display(Name = "100")]
			Capacity100,
			[Display(Name = "150")]
			Capacity150,
			[Display(Name = "200")]
			Capacity200,
			[Display(Name = "300")]
			Capacity300,
			/// <summary>
			/// Largest listed capacity. Capacity500 with モールド and 三相 maps to 6.4, which is lower
			/// than the 6.6 for 油入 and 三相 at the same capacity.
			/// </summary>
			[Display(Name = "500")]
			Capacity500,
		}
		#endregion / 列挙体 ------

	}
}
