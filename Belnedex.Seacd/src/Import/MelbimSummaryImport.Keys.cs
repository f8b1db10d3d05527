/*
 * Defines the number schemes the summary import uses for its row data. The appliance-key enums
 * give each air-conditioning or ventilation field a fixed integer slot. The Excel-key enums number
 * spreadsheet items from 0 in declaration order, and the info-list enums give list positions from
 * 0. The region, post-processing and fan-ledger enums take their values straight from
 * AcApplianceKeys or VApplianceKeys, so each of their items reads the same slot as the key it
 * copies. Because of that coupling, renumbering or inserting a member in an appliance-key enum
 * moves every enum that points at it.
 */
using Belnedex.Seacd.Model;


namespace Belnedex.Seacd.Import
{
	public partial class MelbimSummaryImport
	{

		/// <summary>
		/// Starts at 1, so the default value 0 matches no member; the Display names hold the
		/// frequency as text.
		/// </summary>
		enum PowerSupplyFrequencyKeys
		{
			[Display(Name = "50")] Value50Hz = 1,
			[Display(Name = "60")] Value60Hz = 2
		}

		/// <summary>
		/// Values are fixed slots with gaps between groups (0–5, 10–15, 20–21, 30–47, 60–67, 80–83,
		/// 200–204), so a new field can go in a gap without moving any other value.
		/// </summary>
		enum AcApplianceKeys
		{
			共通_機器番号 = 0,
			共通_階 = 1,
			共通_室名 = 2,
			共通_系統名 = 3,
			共通_品名 = 4,
			共通_型番 = 5,

			空調_セット型番 = 10,
			空調_構成型番1 = 11,
			空調_構成型番2 = 12,
			空調_構成型番3 = 13,
			空調_構成型番4 = 14,
			空調_運転方法 = 15,

			共通_電源_相 = 20,
			共通_電源_電圧 = 21,

			空調_冷房能力 = 30,
			空調_冷房能力_最大 = 31,
			空調_暖房能力 = 32,
			空調_暖房能力_最大 = 33,
			空調_冷房定格運転時の顕熱比 = 34,
			空調_冷房消費電力_kW = 35,
			空調_暖房消費電力_kW = 36,
			空調_圧縮機_電動機出力 = 37,
			空調_ファン_電動機出力_kW = 38,
			空調_ファン_風量_min = 39,
			空調_ファン_機外静圧 = 40,
			空調_ファン_機外静圧_上限値 = 41,
			空調_ファン_機外静圧_下限値 = 42,

			空調_冷媒種 = 43,
			空調_冷媒充填量 = 44,

			空調_接続配管口径_液 = 45,
			空調_接続配管口径_ガス = 46,

			空調_ドレン配管 = 47,

			共通_加湿器_加湿量 = 60,
			共通_フィルター種類 = 61,

			共通_寸法H = 62,
			共通_寸法W = 63,
			共通_寸法D = 64,
			共通_質量 = 65,

			共通_製品情報サイト名 = 66,
			共通_製品情報サイトアドレス = 67,

			騒音_室外_冷房 = 80,
			騒音_室外_暖房 = 81,
			騒音_室内_冷房 = 82,
			騒音_室内_暖房 = 83,

			室Uid = 200,
			室番号 = 201,
			周波数 = 202,
			台数 = 203,
			タイプ = 204,

			/// <summary>
			/// From here values are implicit: 空調機分類 is 300, 空調機区分 301, 換気機器有無 310, 室統合Uid一覧 311 and
			/// 空調ゾーンUid 312. Inserting a member in this run shifts every later value, and
			/// AcRegionKeys and MelbimSummaryItems copy several of them.
			/// </summary>
			空調機分類 = 300,
			空調機区分,

			既存機器有無,

			旧系統番号,
			旧スペック,
			旧機器情報,
			旧選定情報,
			旧室内機機器情報,
			新スペック,

			メーカーデータ有無,
			換気機器有無,
			室統合Uid一覧,

			空調ゾーンUid
		}

		/// <summary>
		/// Two meanings share each value: 1 is both 室外機 and 給気, and 2 is both 室内機 and 還気. A stored
		/// number tells which only through the kind of row it came from, and turning a number back
		/// into a name cannot tell them apart.
		/// </summary>
		enum AcClassificationKeys
		{
			室外機 = 1,
			室内機,

			// 換気へ変換した行の区分（1:給気、2:還気）
			給気 = 1,
			還気 = 2,
		}
		/// <summary>
		/// Numbered from 1, so 0 is no type.
		/// </summary>
		enum AcTypeKeys
		{
			マルチエアコン = 1,
			パッケージエアコン,
			セット品,
			室外機,
		}
		/// <summary>
		/// Implicit values from 0 in declaration order, 機器番号 0 through WIN2Kリンク 106; reordering
		/// members changes which item each name reads.
		/// </summary>
		enum AcExcelKeys
		{
			機器番号,
			系統番号,
			階,
			室番号,
			室名,
			室Uid,
			型番,
			セット型番,
			台数,
			周波数,
			タイプ,
			機器種別,
			シリーズ名,
			品名,
			機器Uid,
			冷房能力,
			暖房能力,
			冷房能力_最大,
			暖房能力_最大,
			SHF,
			風量,
			風量1,
			風量2,
			風量3,
			風量4,
			風量_冷房,
			風量_暖房,
			静圧,
			静圧1,
			静圧2,
			静圧3,
			静圧4,
			電源_相,
			電源_電圧,
			圧縮機定格出力,
			送風機電動機出力,
			消費電力_冷房,
			消費電力_暖房,
			循環水量,
			冷媒配管サイズ_液,
			冷媒配管サイズ_ガス,
			ドレン配管サイズ,
			エアフィルター仕様,
			質量,
			寸法H,
			寸法W,
			寸法D,
			冷媒種別,
			冷媒充填量,
			騒音_室外_定格_PWL,
			騒音_室外_冷房_PWL,
			騒音_室外_暖房_PWL,
			騒音_室内1_PWL,
			騒音_室内2_PWL,
			騒音_室内3_PWL,
			騒音_室内4_PWL,
			騒音_室内セット_冷房1_PWL,
			騒音_室内セット_冷房2_PWL,
			騒音_室内セット_冷房3_PWL,
			騒音_室内セット_冷房4_PWL,
			騒音_室内セット_暖房1_PWL,
			騒音_室内セット_暖房2_PWL,
			騒音_室内セット_暖房3_PWL,
			騒音_室内セット_暖房4_PWL,
			騒音_室外_定格_SPL,
			騒音_室外_冷房_SPL,
			騒音_室外_暖房_SPL,
			騒音_室内1_SPL,
			騒音_室内2_SPL,
			騒音_室内3_SPL,
			騒音_室内4_SPL,
			水頭損失,
			冷却水出入口,
			エンタルピー交換効率_定格_冷房,
			エンタルピー交換効率_特強_冷房,
			エンタルピー交換効率_強_冷房,
			エンタルピー交換効率_弱_冷房,
			エンタルピー交換効率_微弱_冷房,
			エンタルピー交換効率_定格_暖房,
			エンタルピー交換効率_特強_暖房,
			エンタルピー交換効率_強_暖房,
			エンタルピー交換効率_弱_暖房,
			エンタルピー交換効率_微弱_暖房,
			温度交換効率_定格,
			温度交換効率_特強,
			温度交換効率_強,
			温度交換効率_弱,
			温度交換効率_微弱,
			加湿量,
			余熱時外気取入れ停止の有無,
			自動換気切替機能の有無,
			構成型番1,
			冷房能力1,
			暖房能力1,
			消費電力_冷房1,
			消費電力_暖房1,
			構成型番2,
			冷房能力2,
			暖房能力2,
			消費電力_冷房2,
			消費電力_暖房2,
			構成型番3,
			冷房能力3,
			暖房能力3,
			消費電力_冷房3,
			消費電力_暖房3,
			WIN2Kリンク,
		}

		/// <summary>
		/// Positions 0 to 3 in a per-appliance info list.
		/// </summary>
		enum AcOutdoorInfoListKeys
		{
			空調系統図用DXFファイル名 = 0,
			画像ファイル名 = 1,
			機器種類キー = 2,
			機器カテゴリーコード = 3,
		}

		/// <summary>
		/// Same names as the outdoor list at 0, 1 and 3, but position 2 holds MELBIM室内機タイプ instead
		/// of 機器種類キー, and 室内機設置位置種類 adds position 4.
		/// </summary>
		enum AcIndoorInfoListKeys
		{
			空調系統図用DXFファイル名 = 0,
			画像ファイル名 = 1,
			MELBIM室内機タイプ = 2,
			機器カテゴリーコード = 3,
			室内機設置位置種類 = 4,
		}

		enum AcIndoorApplianceInfoKeys
		{
			機器情報 = 0,
			選定情報 = 1,
			スペック = 2,
		}

		/// <summary>
		/// A slot numbering separate from AcApplianceKeys, where the same name can sit at another
		/// value. 共通_品名 is 3 here and 4 there, and 共通_型番 is 10 here and 5 there, so keys must not
		/// be mixed between the two row kinds.
		/// </summary>
		enum VApplianceKeys
		{
			共通_機器番号 = 0,
			共通_階 = 1,
			共通_室名 = 2,
			共通_品名 = 3,

			共通_型番 = 10,

			共通_電源_相 = 11,
			共通_電源_電圧 = 12,

			空調_冷房能力 = 20,
			空調_冷房能力_最大 = 21,
			空調_暖房能力 = 22,
			空調_暖房能力_最大 = 23,
			空調_冷房定格運転時の顕熱比 = 24,
			空調_冷房消費電力_kW = 25,
			空調_暖房消費電力_kW = 26,
			空調_ファン_電動機出力_kW = 27,
			空調_ファン_風量_min = 28,

			空調_接続配管口径_液 = 29,
			空調_接続配管口径_ガス = 30,

			空調_ドレン配管 = 31,

			換気_番手 = 40,
			換気_ノッチ = 41,
			換気_風量_給気 = 42,
			換気_風量_排気 = 43,
			換気_機外静圧_給気 = 44,
			換気_機外静圧_排気 = 45,
			換気_電動機出力_給気 = 46,
			換気_電動機出力_排気 = 47,
			換気_消費電力_W = 48,
			換気_エンタルピー交換効率_冷房 = 49,
			換気_エンタルピー交換効率_暖房 = 50,
			換気_温度交換効率_冷房 = 51,
			換気_温度交換効率_暖房 = 52,
			換気_外気負荷処理能力_冷房 = 53,
			換気_外気負荷処理能力_暖房 = 54,
			換気_騒音 = 55,
			換気_接続ダクト径 = 56,

			共通_加湿器_加湿量 = 70,
			共通_フィルター種類 = 71,

			共通_寸法H = 72,
			共通_寸法W = 73,
			共通_寸法D = 74,
			共通_質量 = 75,

			共通_製品情報サイト名 = 76,
			共通_製品情報サイトアドレス = 77,

			周波数 = 200,
			台数 = 201,

			分類1 = 202,
			分類2 = 203,
			分類3 = 204,

			グループ名1 = 205,
			グループ名2 = 206,
			グループ名3 = 207,

			機器カテゴリーコード = 208,
			室内機設置位置種類 = 209,
			MELBIM室内機タイプ = 210,
			MELBIM換気分類 = 211,

			換気DXFファイル名 = 212,
			空調DXFファイル名 = 213,
			画像ファイル名 = 214,

			MELBIM給排区分 = 215,

			室Uid = 300,
			室番号 = 301,
			換気対象室Uid = 302,
			/// <summary>
			/// These take 303, 304 and 305 after 換気対象室Uid at 302, and 空調からのコンバート有無 takes 306.
			/// </summary>
			旧スペック, 旧機器情報, 旧選定情報,

			空調からのコンバート有無,
			/// <summary>
			/// Pinned at 307, the value it would get implicitly anyway. A member added before it
			/// would also take 307 and share that value, and 室統合Uid一覧 follows at 308.
			/// </summary>
			共通_系統名 = 307,

			室統合Uid一覧,
		}

		/// <summary>
		/// Positions from 0 in declaration order, independent of AcExcelKeys: 室番号 is 2 here but 3
		/// there.
		/// </summary>
		enum VExcelKeys
		{
			機器番号,
			階,
			室番号,
			室名,
			室Uid,
			型番,
			台数,
			周波数,
			分類1,
			分類2,
			分類3,
			機器Uid,
			給排区分,
			羽サイズ,
			番手,
			接続ダクト径,
			電源_相,
			電源_電圧,
			機外静圧_定格_排気,
			機外静圧_特強_排気,
			機外静圧_強_排気,
			機外静圧_中_排気,
			機外静圧_弱_排気,
			機外静圧_微弱_排気,
			機外静圧_定格_給気,
			機外静圧_特強_給気,
			機外静圧_強_給気,
			機外静圧_中_給気,
			機外静圧_弱_給気,
			機外静圧_微弱_給気,
			風量_定格_排気,
			風量_特強_排気,
			風量_強_排気,
			風量_中_排気,
			風量_弱_排気,
			風量_微弱_排気,
			風量_定格_給気,
			風量_特強_給気,
			風量_強_給気,
			風量_中_給気,
			風量_弱_給気,
			風量_微弱_給気,
			電流_定格,
			電流_特強,
			電流_強,
			電流_中,
			電流_弱,
			電流_微弱,
			消費電力_定格,
			消費電力_特強,
			消費電力_強,
			消費電力_中,
			消費電力_弱,
			消費電力_微弱,
			騒音_定格_排気,
			騒音_特強_排気,
			騒音_強_排気,
			騒音_中_排気,
			騒音_弱_排気,
			騒音_微弱_排気,
			騒音_定格_給気,
			騒音_特強_給気,
			騒音_強_給気,
			騒音_中_給気,
			騒音_弱_給気,
			騒音_微弱_給気,
			起動電流,
			電動機定格出力,
			寸法H,
			寸法W,
			寸法D,
			質量,
			極数,
			エンタルピー交換効率_定格_冷房,
			エンタルピー交換効率_特強_冷房,
			エンタルピー交換効率_強_冷房,
			エンタルピー交換効率_弱_冷房,
			エンタルピー交換効率_微弱_冷房,
			エンタルピー交換効率_定格_暖房,
			エンタルピー交換効率_特強_暖房,
			エンタルピー交換効率_強_暖房,
			エンタルピー交換効率_弱_暖房,
			エンタルピー交換効率_微弱_暖房,
			温度交換効率_定格,
			温度交換効率_特強,
			温度交換効率_強,
			温度交換効率_弱,
			温度交換効率_微弱,
			加湿量,
			WIN2Kリンク,

			設定系統,
			一台当たりの換気量,

			機外静圧
		}

		/// <summary>
		/// None is 0, the value of an unset field; the other Display names repeat their member
		/// names.
		/// </summary>
		enum VClassificationKeys
		{
			[Display(Name = "")] None,
			[Display(Name = "給気")] 給気,
			[Display(Name = "排気")] 排気,
			[Display(Name = "給排気")] 給排気,
			[Display(Name = "同時給排")] 同時給排
		}

		enum VInfoListKeys
		{
			換気系統図用DXFファイル名 = 0,
			空調系統図用DXFファイル名 = 1,
			画像ファイル名 = 2,
			機器カテゴリーコード = 3,
			室内機設置位置種類 = 4,
		}

		/// <summary>
		/// Implicit from 0 and ordered differently from VInfoListKeys: 機器カテゴリーコード is 4 here but 3
		/// there, so an index from one enum does not fit the other list.
		/// </summary>
		enum VExchangerInfoListKeys
		{
			換気系統図用DXFファイル名,
			空調系統図用DXFファイル名,
			画像ファイル名,
			MELBIM室内機タイプ,
			機器カテゴリーコード,
			室内設置位置種類,
			MELBIM給排区分,
		}

		/// <summary>
		/// The only enum declared public; the others are private nested types used inside
		/// MelbimSummaryImport. Values run from 正常 0 to エラー 4 in declaration order.
		/// </summary>
		public enum ProcessResultKeys
		{
			正常,
			中止,
			確認,
			注意,
			エラー
		}

		/// <summary>
		/// 空調の行データで、室の照合に使う項目（AcApplianceKeys と同じ番号）
		/// </summary>
		enum AcRegionKeys
		{
			/// <summary>
			/// Resolves to slots 2, 200 and 301 of AcApplianceKeys.
			/// </summary>
			室名 = AcApplianceKeys.共通_室名,
			室ID = AcApplianceKeys.室Uid,
			機器区分 = AcApplianceKeys.空調機区分,
		}

		/// <summary>
		/// 換気の行データで、室の照合に使う項目（VApplianceKeys と同じ番号）
		/// </summary>
		enum VRegionKeys
		{
			/// <summary>
			/// 室名 is 2 and 室ID is 300 in VApplianceKeys, so 室ID differs from the 200 used by
			/// AcRegionKeys.
			/// </summary>
			室名 = VApplianceKeys.共通_室名,
			室ID = VApplianceKeys.室Uid,
			// 空調から変換した行か（変換した行は照合しない）
			排気機器名称 = VApplianceKeys.空調からのコンバート有無,
		}

		/// <summary>
		/// 取り込み後の後処理で読み書きする項目（空調は AcApplianceKeys、換気は VApplianceKeys と同じ番号）
		/// </summary>
		enum MelbimSummaryItems
		{
			/// <summary>
			/// Mixes both numbering schemes, so a value means something only for the row kind its
			/// prefix names. 2 is both Ac室名称 and V室名称, and 201 is both Ac室番号 and V系統風量. 階 has no
			/// prefix and is 1 in both schemes.
			/// </summary>
			階 = AcApplianceKeys.共通_階,
			Ac室名称 = AcApplianceKeys.共通_室名,
			Ac系統番号 = AcApplianceKeys.共通_系統名,
			Ac室Uid = AcApplianceKeys.室Uid,
			Ac室番号 = AcApplianceKeys.室番号,
			Ac統合Uidリスト = AcApplianceKeys.室統合Uid一覧,
			Ac可視化試用図面用ゾーンUid = AcApplianceKeys.空調ゾーンUid,
			// 換気の行へ統合室を渡す室か（換気機器のある室）
			Ac設計図面風量指定対象室フラグ = AcApplianceKeys.換気機器有無,

			V室名称 = VApplianceKeys.共通_室名,
			V機器型式名 = VApplianceKeys.共通_型番,
			// VImport が VSystem.Count（台数）に入れる値：どちらの行も台数を 201 に持ち、CheckImportData が 0 でないことを確かめる
			V系統風量 = VApplianceKeys.台数,
			V機器分類コード = VApplianceKeys.機器カテゴリーコード,
			V区分 = VApplianceKeys.MELBIM給排区分,
			V室Uid = VApplianceKeys.室Uid,
			V連携対象室Uid = VApplianceKeys.換気対象室Uid,
			// 換気シートの行も空調から変換した行も機器番号（VSystem.AppNumber）を 0 に持つ（307 は変換行の空調系統番号）
			Vダクト番号 = VApplianceKeys.共通_機器番号,
			/// <summary>
			/// AC統合Uidリスト is 308 on ventilation rows, while Ac統合Uidリスト is 311 on air-conditioning
			/// rows.
			/// </summary>
			AC統合Uidリスト = VApplianceKeys.室統合Uid一覧,
		}

		/// <summary>
		/// ファン台帳の行データの項目（VApplianceKeys にあるものは同じ番号、無いものは 400 から）
		/// </summary>
		enum VApplianceColumns
		{
			/// <summary>
			/// Members before 400 reuse VApplianceKeys slots, for example Quantity is 201 and
			/// FanWeight is 75. The rest count up from 400 to Remarks at 430, above every
			/// VApplianceKeys value.
			/// </summary>
			No = VApplianceKeys.共通_機器番号,
			/// <summary>
			/// Reads 共通_品名 (3), while VApplianceColumnsTem.ModelNameType reads 共通_型番 (10).
			/// </summary>
			ModelNameType = VApplianceKeys.共通_品名,
			Quantity = VApplianceKeys.台数,
			Classification = VApplianceKeys.MELBIM給排区分,
			FanSupplyAirVolume = VApplianceKeys.換気_風量_給気,
			FanExhaustAirVolume = VApplianceKeys.換気_風量_排気,
			FanSupplyStaticPressure = VApplianceKeys.換気_機外静圧_給気,
			FanExhaustStaticPressure = VApplianceKeys.換気_機外静圧_排気,
			FanWeight = VApplianceKeys.共通_質量,

			MitsubishiModel = 400,
			FanforeignModelNumber,
			TypeSpecificationDesignation,
			EstimateNumber,
			NonflammableGradeCode,
			MotorOutput,
			FanSupplyOrganizationPower,
			FanExhaustOrganizationPower,
			SupplyFanRotationSpeed,
			ExhaustFanRotationSpeed,
			MaxOperationQuantity,
			MinOperationQuantity,
			ReversibleCapacityMin,
			RightAndLeftDegree,
			ShaftDiameter,
			VibrationHeight,
			MeasuredSoundPressureLevel50Hz,
			MeasuredSoundPressureLevel60Hz,
			SilencerFormAuxiliaryUnitCategory,
			SilencerFormAuxiliaryUnitType,
			SilencerPressureLoss,
			SilencerWeight,
			SilencerR15,
			SilencerR25,
			SilencerR35,
			SilencerR45,
			SilencerR55,
			SilencerR65,
			SilencerR75,
			SilencerR85,
			Remarks,
		}

		/// <summary>
		/// ファン台帳の行データで、機器マスタから引いて入れる項目（VApplianceKeys と同じ番号）
		/// </summary>
		enum VApplianceColumnsOther
		{
			/// <summary>
			/// ApplicableMotorCapacity reads 換気_電動機出力_給気 at 46 and RatedPowerConsumption reads
			/// 換気_消費電力_W at 48.
			/// </summary>
			ApplicableMotorCapacity = VApplianceKeys.換気_電動機出力_給気,
			RatedPowerConsumption = VApplianceKeys.換気_消費電力_W,
			GroupName1 = VApplianceKeys.グループ名1,
			GroupName2 = VApplianceKeys.グループ名2,
			GroupName3 = VApplianceKeys.グループ名3,
			EqCategoryCode = VApplianceKeys.機器カテゴリーコード,
			AcIndoorLocationType = VApplianceKeys.室内機設置位置種類,
			MelbimAcIndoorType = VApplianceKeys.MELBIM室内機タイプ,
			MelbimVType = VApplianceKeys.MELBIM換気分類,
			DxfFilePathV = VApplianceKeys.換気DXFファイル名,
			DxfFilePathAc = VApplianceKeys.空調DXFファイル名,
			FigureImage = VApplianceKeys.画像ファイル名,
		}

		/// <summary>
		/// ファン台帳の行データで、前回の取り込み結果を持つ項目（VApplianceKeys と同じ番号）
		/// </summary>
		enum VApplianceColumnsTem
		{
			/// <summary>
			/// The three 旧 items resolve to 303, 304 and 305.
			/// </summary>
			ModelNameType = VApplianceKeys.共通_型番,
			ApplianceSpec = VApplianceKeys.旧スペック,
			ApplianceInfo = VApplianceKeys.旧機器情報,
			ApplianceSelectionInfo = VApplianceKeys.旧選定情報,
		}

		/// <summary>
		/// ファン台帳の行データで、機器の照合に使う電源の項目（VApplianceKeys と同じ番号）
		/// </summary>
		enum VApplianceColumnsCheck
		{
			/// <summary>
			/// Slots 11 and 12 on ventilation rows; air-conditioning rows keep phase and voltage at
			/// 20 and 21.
			/// </summary>
			Phase = VApplianceKeys.共通_電源_相,
			Voltage = VApplianceKeys.共通_電源_電圧,
		}
	}
}
