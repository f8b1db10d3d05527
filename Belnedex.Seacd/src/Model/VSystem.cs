/*
 * Models one ventilation system: an appliance type, its number, unit count, supply and exhaust air
 * volumes, and the rooms it serves, stored as a data contract. Each persisted property setter
 * sends its change through DoRecordServer.SetNewValue, with a lambda that writes the backing
 * field, instead of assigning the field directly. Derived values such as the air section, the
 * total volumes and the opening count are computed on each read from AppType, Count and the
 * current project's VContainer. Static helpers work on a Project: Calculation removes or corrects
 * systems after appliance changes, GetNewAppNumber picks an unused number, and CreateVSystem adds
 * a new system.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.Utilities;
using System.ComponentModel.DataAnnotations;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
	/// <summary>
	/// システム系統です。
	/// </summary>
	[DataContract]
	public class VSystem : EntityUidBase
	{
		/// <summary>
		/// タイトル塗りつぶし色
		/// </summary>
		/// <remarks>
		/// VAppTypesを数値変換したものをKeyとする
		/// </remarks>
		private static readonly Dictionary<string, Color> TitleFillColorDic = new Dictionary<string, Color>()
		{
			{ ((int)VAppTypes.給気ファン).ToString(), Color.FromArgb(204, 236, 255) }, // #body_fill-form1a
			{ ((int)VAppTypes.排気ファン).ToString(), Color.FromArgb(197, 224, 180) }, // #body_fill-form2a
			{ ((int)VAppTypes.給排同時ファン).ToString(), Color.FromArgb(51, 204, 204) }, // #body_fill-form3a
			{ ((int)VAppTypes.外気処理機).ToString(), Color.LightSkyBlue }, // #body_fill-form4a
			{ ((int)VAppTypes.外気処理機RA).ToString(), Color.FromArgb(248, 203, 173) }, // #body_fill-form7a
			{ ((int)VAppTypes.全熱交換器).ToString(), Color.FromArgb(255, 230, 153) }, // #body_fill-form5a
			{ ((int)VAppTypes.顕熱交換器).ToString(), Color.FromArgb(180, 199, 231) }, // #body_fill-form6a
		};

		/// <summary>
		/// The constructor and OnDeserializing both call Initialize, because DataContractSerializer
		/// creates instances without running constructors; members absent from the stream keep
		/// these defaults.
		/// </summary>
		public VSystem()
		{
			Initialize(new StreamingContext());
		}

		/// <summary>
		/// Defaults are assigned through the public setters, so even the initial values pass
		/// through DoRecordServer.SetNewValue. Count starts at 1, so the total volumes equal the
		/// per-unit volumes until a count is entered. AppType None keeps AirSectionType at None
		/// until a type is chosen.
		/// </summary>
		private void Initialize(StreamingContext context)
		{
			AppNumber = null;
			AppType = VAppTypes.None;
			Count = 1;
			IsSameApp = false;

			IsSupplyAirVolumeInput = false;
			SupplyAirVolume = null;

			IsExhaustAirVolumeInput = false;
			ExhaustAirVolume = null;
		}

		[OnDeserializing]
		private void OnDeserializing(StreamingContext context)
		{
			Initialize(context);
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
		}

		#region シリアライズ

		private Guid vAirflowNodeUid;
		private decimal? airVolume;
		private decimal? designingStaticPressure;
		private bool isDesigningStaticPressureInput;
		private Guid? installationRoomUid;
		private Guid? installationFloorUid;
		private Guid? targetRoomUid;
		private VAppTypes appType;
		private string appNumber;
		private decimal count;
		private bool isSameApp;

		private bool isSupplyAirVolumeInput;
		private decimal? supplyAirVolume;
		private bool isExhaustAirVolumeInput;
		private decimal? exhaustAirVolume;
		private int latestSelectionViewIndex;

		#region ver1.0専用

		private Guid? supplyDuctUid;
		private Guid? exhaustDuctUid;
		/// <summary>
		/// The -1 comes from the field initializer, so it only holds for instances made with the
		/// constructor. Deserialization skips field initializers, and Initialize does not set these
		/// two fields.
		/// </summary>
		private int supplyPosition = -1;
		private int exhaustPosition = -1;

		#endregion

		#endregion

		//シリアライズパブリック-----------------------------------

		[DataMember]
		[Obsolete("Ver1.0専用")]
		public Guid? SupplyDuctUid
		{
			get { return supplyDuctUid; }
			set
			{
				// The same assignment lambda fills both action slots of DoRecordValue, next to the
				// new value and the current field value, and the field is written only through
				// that lambda. The other recorded properties below follow the same pattern.
				Action<Guid?> undoAction =
					obj =>
					{
						supplyDuctUid = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(value, supplyDuctUid, undoAction, undoAction));
			}
		}

		[DataMember]
		[Obsolete("Ver1.0専用")]
		public int SupplyPosition
		{
			get { return supplyPosition; }
			set
			{
				Action<int> undoAction =
					obj =>
					{
						supplyPosition = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<int>(value, supplyPosition, undoAction, undoAction));
			}
		}

		[DataMember]
		[Obsolete("Ver1.0専用")]
		public Guid? ExhaustDuctUid
		{
			get { return exhaustDuctUid; }
			set
			{
				Action<Guid?> undoAction =
					obj =>
					{
						exhaustDuctUid = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(value, exhaustDuctUid, undoAction, undoAction));
			}
		}

		[DataMember]
		[Obsolete("Ver1.0専用")]
		public int ExhaustPosition
		{
			get { return exhaustPosition; }
			set
			{
				Action<int> undoAction =
					obj =>
					{
						exhaustPosition = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<int>(value, exhaustPosition, undoAction, undoAction));
			}
		}


		[DataMember]
		[Obsolete("Ver2.0.200 エアフロー代替機能の対応により廃止")]
		public Guid VAirflowNodeUid
		{
			get { return vAirflowNodeUid; }
			set
			{
				Action<Guid> undoAction =
					obj =>
					{
						vAirflowNodeUid = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, vAirflowNodeUid, undoAction, undoAction));
			}
		}

		[DataMember]
		[Obsolete("Ver2.0.200 エアフロー代替機能の対応により廃止")]
		public decimal? AirVolume
		{
			get { return airVolume; }
			set
			{
				// The value goes through VContainer.GetEffectiveRangeAirVolume before it is
				// recorded, so the range-adjusted value is stored, not the raw input.
				value = VContainer.GetEffectiveRangeAirVolume(value);

				Action<decimal?> undoAction =
					obj =>
					{
						airVolume = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, airVolume, undoAction, undoAction));
			}
		}

		/// <summary>
		/// ダクト摩擦損失
		/// </summary>
		[DataMember]
		[Obsolete("Ver2.0.40 廃止")]
		internal decimal? DuctFriction { get; set; }

		[DataMember]
		[Obsolete("Ver2.0.40 廃止")]
		internal bool IsDuctFrictionInput { get; set; }

		/// <summary>
		/// 設計風量下の機器圧力損失
		/// </summary>
		[DataMember]
		public decimal? DesigningStaticPressure
		{
			get { return designingStaticPressure; }
			set
			{
				// There is only an upper clamp: 12000 is stored as 9999. A null stays null because
				// the lifted comparison is false, and negative values pass unchanged.
				if (value > 9999)
				{
					value = 9999;
				}

				Action<decimal?> undoAction =
					obj =>
					{
						designingStaticPressure = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, designingStaticPressure, undoAction, undoAction));
			}
		}

		[DataMember]
		public bool IsDesigningStaticPressureInput
		{
			get { return isDesigningStaticPressureInput; }
			set
			{
				Action<bool> undoAction =
					obj =>
					{
						isDesigningStaticPressureInput = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, isDesigningStaticPressureInput, undoAction, undoAction));
			}
		}

		/// <summary>
		/// 設置場所
		/// </summary>
		[DataMember]
		public Guid? InstallationRoomUid
		{
			get { return installationRoomUid; }
			set
			{
				Action<Guid?> undoAction =
					obj =>
					{
						installationRoomUid = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(value, installationRoomUid, undoAction, undoAction));
			}
		}

		/// <summary>
		/// 設置所在階
		/// </summary>
		[DataMember]
		public Guid? InstallationFloorUid
		{
			get { return installationFloorUid; }
			set
			{
				Action<Guid?> undoAction =
					obj =>
					{
						installationFloorUid = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(value, installationFloorUid, undoAction, undoAction));
			}
		}

		public ModelConstants.VSystemAirSectionTypes AirSectionType
		{
			get
			{
				// Maps the appliance type to the air streams it handles. 給気ファン and 外気処理機 count as
				// supply only, while 外気処理機RA and both exchangers handle both streams. None or any
				// other value gives None, so IsSupply, IsExhaust and the volume getters treat the
				// system as having neither stream.
				switch (AppType)
				{
					case VAppTypes.給気ファン:
					case VAppTypes.外気処理機:
						return ModelConstants.VSystemAirSectionTypes.給気;
					case VAppTypes.排気ファン:
						return ModelConstants.VSystemAirSectionTypes.排気;
					case VAppTypes.給排同時ファン:
					case VAppTypes.全熱交換器:
					case VAppTypes.顕熱交換器:
					case VAppTypes.外気処理機RA:
						return ModelConstants.VSystemAirSectionTypes.給排気;
					default:
						return ModelConstants.VSystemAirSectionTypes.None;
				}
			}
		}


		/// <summary>
		/// 対象居室
		/// </summary>
		[DataMember]
		public Guid? TargetRoomUid
		{
			get { return targetRoomUid; }
			set
			{
				Action<Guid?> undoAction =
					obj =>
					{
						targetRoomUid = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(value, targetRoomUid, undoAction, undoAction));
			}
		}

		/// <summary>
		/// 機器種別
		/// </summary>
		[DataMember]
		public VAppTypes AppType
		{
			get { return appType; }
			set
			{
				Action<VAppTypes> undoAction =
					obj =>
					{
						appType = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<VAppTypes>(value, appType, undoAction, undoAction));
			}
		}

		/// <summary>
		/// 機器番号
		/// </summary>
		[DataMember]
		public string AppNumber
		{
			get { return appNumber; }
			set
			{
				Action<string> undoAction =
					obj =>
					{
						appNumber = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<string>(value, appNumber, undoAction, undoAction));
			}
		}

		/// <summary>
		/// 台数
		/// </summary>
		[DataMember]
		public decimal Count
		{
			get { return count; }
			set
			{
				Action<decimal> undoAction =
					obj =>
					{
						count = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<decimal>(value, count, undoAction, undoAction));
			}
		}

		[DataMember]
		public bool IsSameApp
		{
			get { return isSameApp; }
			set
			{
				Action<bool> undoAction =
					obj =>
					{
						isSameApp = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, isSameApp, undoAction, undoAction));
			}
		}

		/// <summary>
		/// 給気風量の入力フラグ
		/// </summary>
		[DataMember]
		public bool IsSupplyAirVolumeInput
		{
			get { return isSupplyAirVolumeInput; }
			set
			{
				Action<bool> undoAction =
					obj =>
					{
						isSupplyAirVolumeInput = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, isSupplyAirVolumeInput, undoAction, undoAction));
			}
		}

		/// <summary>
		/// 給気風量
		/// </summary>
		[DataMember]
		public decimal? SupplyAirVolume
		{
			get { return supplyAirVolume; }
			set
			{
				Action<decimal?> undoAction =
					obj =>
					{
						supplyAirVolume = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, supplyAirVolume, undoAction, undoAction));
			}
		}

		/// <summary>
		/// 給気風量（総量）
		/// </summary>
		public decimal? TotalSupplyAirVolume
		{
			get
			{
				// Multiplies the per-unit volume by Count, then range-adjusts it: Count 2 and
				// SupplyAirVolume 150 pass 300 to GetEffectiveRangeAirVolume. A null volume is
				// passed on as null and is not multiplied.
				var count = Count;
				var supplyAirVolume = SupplyAirVolume;
				return VContainer.GetEffectiveRangeAirVolume(supplyAirVolume == null ? (decimal?)null : count * supplyAirVolume.Value);
			}
		}

		/// <summary>
		/// 排気風量の入力フラグ
		/// </summary>
		[DataMember]
		public bool IsExhaustAirVolumeInput
		{
			get { return isExhaustAirVolumeInput; }
			set
			{
				Action<bool> undoAction =
					obj =>
					{
						isExhaustAirVolumeInput = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, isExhaustAirVolumeInput, undoAction, undoAction));
			}
		}

		/// <summary>
		/// 排気風量
		/// </summary>
		[DataMember]
		public decimal? ExhaustAirVolume
		{
			get { return exhaustAirVolume; }
			set
			{
				Action<decimal?> undoAction =
					obj =>
					{
						exhaustAirVolume = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, exhaustAirVolume, undoAction, undoAction));
			}
		}

		/// <summary>
		/// 排気風量（総量）
		/// </summary>
		public decimal? TotalExhaustAirVolume
		{
			get
			{
				// Same calculation as TotalSupplyAirVolume, but on the exhaust volume.
				var count = Count;
				var exhaustAirVolume = ExhaustAirVolume;
				return VContainer.GetEffectiveRangeAirVolume(exhaustAirVolume == null ? (decimal?)null : count * exhaustAirVolume.Value);
			}
		}

		[DataMember]
		public int LatestSelectionViewIndex
		{
			get { return latestSelectionViewIndex; }
			set
			{
				Action<int> undoAction =
					obj =>
					{
						latestSelectionViewIndex = obj;
					};

				DoRecordServer.SetNewValue(new DoRecordValue<int>(value, latestSelectionViewIndex, undoAction, undoAction));
			}
		}

		/// <summary>
		/// True for supply-only and both-stream systems, so a 給排同時ファン is both IsSupply and
		/// IsExhaust.
		/// </summary>
		public bool IsSupply => AirSectionType == ModelConstants.VSystemAirSectionTypes.給気 || AirSectionType == ModelConstants.VSystemAirSectionTypes.給排気;

		public bool IsExhaust => AirSectionType == ModelConstants.VSystemAirSectionTypes.排気 || AirSectionType == ModelConstants.VSystemAirSectionTypes.給排気;

		/// <summary>
		/// 開口数（管抵抗の再計算で数えた、系統に繋がる換気口の数。未算出なら 0）
		/// </summary>
		public int OpeningCount
		{
			get
			{
				// Without a current project there is no container to search, so the count reads as
				// 0.
				if (!Project.IsCurrent)
				{
					return 0;
				}
				// Only the first duct-resistance record whose VSystemUid matches this Uid is used.
				// Null entries in OpeningCounts add 0 to the sum, and no matching record also
				// gives 0.
				var resistance = Project.Current.VContainer.DuctResistances.FirstOrDefault(item => item.VSystemUid == Uid);
				return resistance == null ? 0 : (int)resistance.OpeningCounts.Sum(item => item.Value ?? 0);
			}
		}

		/// <summary>
		/// 回収（排気）ファン側の並び順のキー。給排気区分の値で、排気だけの系統が給排気の系統より先になります。
		/// </summary>
		public int CollectionFanSectionSortKey => (int)AirSectionType;

		#region ver1.0専用

		/// <summary>
		/// 給気ダクト
		/// </summary>
		[Obsolete("Ver1.0専用")]
		public VDuct SupplyDuct
		{
			get
			{
				VDuct duct = null;
				if (Project.IsCurrent)
				{
					// GetValueOrDefault turns a null SupplyDuctUid into Guid.Empty before the
					// TryItem lookup, so a missing uid and an unknown uid go through the same
					// lookup.
					duct = Project.Current.VContainer.Ducts.TryItem(SupplyDuctUid.GetValueOrDefault());
				}
				return duct;
			}
		}

		/// <summary>
		/// 排気ダクト
		/// </summary>
		[Obsolete("Ver1.0専用")]
		public VDuct ExhaustDuct
		{
			get
			{
				VDuct duct = null;
				if (Project.IsCurrent)
				{
					duct = Project.Current.VContainer.Ducts.TryItem(ExhaustDuctUid.GetValueOrDefault());
				}
				return duct;
			}
		}

		/// <summary>
		/// 系統に紐づく（最初の）室Uid。紐づけが無ければ Guid.Empty
		/// </summary>
		public Guid RoomUid
		{
			get
			{
				// Reads SystemLinkRooms, not TargetRoomUid. With several links the first in
				// container order wins, and FirstOrDefault over Guid gives Guid.Empty when there
				// are no links.
				if (!Project.IsCurrent)
				{
					return Guid.Empty;
				}
				return Project.Current.VContainer.SystemLinkRooms.Where(item => item.SystemUid == Uid).Select(item => item.RoomUid).FirstOrDefault();
			}
		}

		/// <summary>
		/// 系統が使うダクトと位置の一覧（給気、排気の順。ダクトの無いものは含めない）
		/// </summary>
		[Obsolete("Ver1.0専用")]
		public IList<VDuctPosition> DuctPositionList
		{
			get
			{
				// Adds the supply entry first, then the exhaust entry. Each duct property does a
				// fresh lookup in the current project every time it is read.
				var list = new List<VDuctPosition>();
				if (SupplyDuct != null)
				{
					list.Add(new VDuctPosition(SupplyDuct, SupplyPosition));
				}
				if (ExhaustDuct != null)
				{
					list.Add(new VDuctPosition(ExhaustDuct, ExhaustPosition));
				}
				return list;
			}
		}

		[Obsolete("Ver1.0専用")]
		public class VDuctPosition
		{
			public VDuctPosition(VDuct duct, int position)
			{
				Duct = duct;
				Position = position;
			}

			public VDuct Duct { get; }
			public int Position { get; }
		}

		#endregion

		public void Update()
		{
		}

		public bool IsTargetVCategory(ApplianceGroup group)
		{
			// A null group, an AppType of None or any type not listed here all fall through to
			// false.
			if (group != null)
			{
				switch (AppType)
				{
					// Supply fans and exhaust fans also accept combined supply-and-exhaust
					// categories, but the combined type accepts only its own category.
					case VAppTypes.給気ファン:
						return ApplianceGroup.IsSupplyFan(group.EqCategoryCode) ||
								ApplianceGroup.IsSupplyAndExhaustFan(group.EqCategoryCode);

					case VAppTypes.排気ファン:
						return ApplianceGroup.IsExhaustFan(group.EqCategoryCode) ||
								ApplianceGroup.IsSupplyAndExhaustFan(group.EqCategoryCode);

					case VAppTypes.給排同時ファン:
						return ApplianceGroup.IsSupplyAndExhaustFan(group.EqCategoryCode);
					case VAppTypes.外気処理機:
						return ApplianceGroup.IsOutdoorAirTreatmentWithOtherAir(group.EqCategoryCode);
					case VAppTypes.外気処理機RA:
						return ApplianceGroup.IsOutdoorAirTreatmentWithReturnAir(group.EqCategoryCode);
					case VAppTypes.全熱交換器:
						return ApplianceGroup.IsTotalHeatExchanger(group.EqCategoryCode);
					case VAppTypes.顕熱交換器:
						return ApplianceGroup.IsSensibleHeatExchanger(group.EqCategoryCode);
				}
			}
			return false;
		}

		public decimal? GetAirVolume()
		{
			decimal? airVolume = null;
			// For both-stream systems the larger volume wins. Enumerable.Max over nullable
			// decimals skips nulls, so supply 200 with exhaust null gives 200, and only two nulls
			// give null. Type None gives null.
			switch (AirSectionType)
			{
				case ModelConstants.VSystemAirSectionTypes.給気:
					airVolume = SupplyAirVolume;
					break;
				case ModelConstants.VSystemAirSectionTypes.排気:
					airVolume = ExhaustAirVolume;
					break;
				case ModelConstants.VSystemAirSectionTypes.給排気:
					airVolume = new[] { SupplyAirVolume, ExhaustAirVolume }.Max();
					break;
			}
			return airVolume;
		}

		public decimal? GetTotalAirVolume()
		{
			decimal? airVolume = null;
			// Same choice as GetAirVolume, but on the count-multiplied, range-adjusted totals.
			switch (AirSectionType)
			{
				case ModelConstants.VSystemAirSectionTypes.給気:
					airVolume = TotalSupplyAirVolume;
					break;
				case ModelConstants.VSystemAirSectionTypes.排気:
					airVolume = TotalExhaustAirVolume;
					break;
				case ModelConstants.VSystemAirSectionTypes.給排気:
					airVolume = new[] { TotalSupplyAirVolume, TotalExhaustAirVolume }.Max();
					break;
			}
			return airVolume;
		}

		/// <summary>
		/// 機器情報変更に対応する入力値訂正
		/// </summary>
		/// <param name="project"></param>
		public static void Calculation(Project project)
		{
			var vc = project.VContainer;
			// ToList takes a snapshot of the systems, because RemoveVSystem can change the
			// collection while the loop runs.
			foreach (var vSystem in project.VContainer.Systems.ToList())
			{
				// Checks the appNumber field directly. A type of None or a blank number counts as
				// incomplete input.
				if (vSystem.AppType == VAppTypes.None || string.IsNullOrWhiteSpace(vSystem.appNumber))
				{
					// 入力不備のあるシステムは削除する
					VContainer.RemoveVSystem(project, vSystem);
					continue;
				}
				// A system with a target room but no design room pointing back to it by VSystemUid
				// is removed. A system without a TargetRoomUid skips this check.
				if (vSystem.TargetRoomUid.HasValue && !vc.DesignRooms.Any(item => item.VSystemUid == vSystem.Uid))
				{
					// 居室に紐づいていないシステムは削除する
					VContainer.RemoveVSystem(project, vSystem);
					continue;
				}

				if (vSystem.IsSameApp)
				{
					// For a shared appliance, the target room is reset to the linked design room
					// with the lowest Row, as chosen by ChangeTargetRoomUid.
					VSystem.ChangeTargetRoomUid(project, vSystem.Uid);
				}

				#region Ver2.0.200 エアフロー代替機能の対応

				// Clears the input flag of the stream that the type does not use; both-stream and
				// None systems keep both flags. The guards call the setter, and so
				// DoRecordServer.SetNewValue, only when the flag is actually true.
				switch (vSystem.AirSectionType)
				{
					case ModelConstants.VSystemAirSectionTypes.給気:
						if (vSystem.IsExhaustAirVolumeInput)
						{
							vSystem.IsExhaustAirVolumeInput = false;
						}
						break;
					case ModelConstants.VSystemAirSectionTypes.排気:
						if (vSystem.IsSupplyAirVolumeInput)
						{
							vSystem.IsSupplyAirVolumeInput = false;
						}
						break;
				}
				#endregion
			}
		}

		/// <summary>
		/// 機器番号を取得します。新規の場合
		/// </summary>
		/// <param name="project"></param>
		/// <param name="appType"></param>
		/// <returns></returns>
		public static string GetNewAppNumber(Project project, VAppTypes appType, string name, string excludedAppNumber = null)
		{
			// None of the mapped codes is zero here, so zero marks an unmapped type such as None,
			// which returns null.
			EqDataConstants.ApplianceCategoryCodes categoryCode = 0;
			switch (appType)
			{
				case VAppTypes.給気ファン:
					categoryCode = EqDataConstants.ApplianceCategoryCodes.Z_F_SUPPLY;
					break;
				case VAppTypes.排気ファン:
					categoryCode = EqDataConstants.ApplianceCategoryCodes.Z_F_EXHAUST;
					break;
				case VAppTypes.給排同時ファン:
					categoryCode = EqDataConstants.ApplianceCategoryCodes.Z_SUPPLY_AND_EXHAUST_FAN;
					break;
				case VAppTypes.外気処理機:
					categoryCode = EqDataConstants.ApplianceCategoryCodes.Z_AIR_TREATMENT_FAN;
					break;
				case VAppTypes.外気処理機RA:
					categoryCode = EqDataConstants.ApplianceCategoryCodes.Z_EXHAUST_AIR_TREATMENT_FAN;
					break;
				case VAppTypes.全熱交換器:
					categoryCode = EqDataConstants.ApplianceCategoryCodes.Z_TOTAL_EXCHANGER;
					break;
				case VAppTypes.顕熱交換器:
					categoryCode = EqDataConstants.ApplianceCategoryCodes.Z_SENSIBLE_EXCHANGER;
					break;
			}
			if (categoryCode == 0)
			{
				return null;
			}

			var prefix = ApplianceInfo.GetApplianceNumberPrefix(categoryCode);
			// The excluded number is taken out of the set, so a system being renumbered can get
			// its own current number back instead of the next free one.
			var appNumbers = project.VContainer.Systems.Select(item => item.AppNumber);
			if (!string.IsNullOrWhiteSpace(excludedAppNumber))
			{
				appNumbers = appNumbers.Where(item => item != excludedAppNumber);
			}
			var appNumberHash = new HashSet<string>(appNumbers);
			var appNumber = "機器番号";
			// Tries suffixes 1 through 9999 in order and keeps the first free one. If X is the
			// prefix plus floor part and X-1 and X-2 exist, X-3 is returned. If every suffix is
			// taken, the literal 機器番号 string is returned.
			for (var i = 1; i < 10000; i++)
			{
				var num = prefix + ApplianceInfo.GetAppFloorNumber(name) + "-" + i;
				if (!appNumberHash.Contains(num))
				{
					appNumber = num;
					break;
				}
			}
			return appNumber;
		}

		/// <summary>
		/// 対象居室が所属する階の1番目（上から）の居室に変更します。
		/// </summary>
		/// <param name="project"></param>
		/// <param name="systemUid"></param>
		public static void ChangeTargetRoomUid(Project project, Guid? systemUid)
		{
			var vc = project.VContainer;
			// A null uid, an unknown system or no linked design room leaves TargetRoomUid
			// unchanged.
			if (systemUid.HasValue)
			{
				var vSystem = vc.Systems.TryItem(systemUid.GetValueOrDefault());
				if (vSystem != null)
				{
					// The inner join with RoomContainer drops design rooms whose room is missing.
					// The rest are ordered by Row, and the one with the lowest Row is taken.
					var newRoom = vc.DesignRooms.Where(item => item.VSystemUid == systemUid)
									.Join(project.RoomContainer.Items, designRoom => designRoom.RoomUid, room => room.Uid, (designRoom, room) => new { DesignRoom = designRoom, room.Row })
									.OrderBy(item => item.Row)
									.Select(item => item.DesignRoom)
									.FirstOrDefault();
					if (newRoom != null)
					{
						// Assigning only on change means an identical value never reaches the
						// recorded setter.
						if (vSystem.TargetRoomUid != newRoom.RoomUid)
						{
							vSystem.TargetRoomUid = newRoom.RoomUid;
						}
					}
				}
			}
		}

		/// <summary>
		/// 種別毎のタイトルの塗りつぶし色を返却します。対象外の場合にはColor.Empty。
		/// </summary>
		/// <param name="appType"></param>
		/// <returns></returns>
		public static Color GetTitleFillColor(VAppTypes appType)
		{
			// Keys are the enum's integer value as text, for example 101 for 給気ファン. For None the
			// key 0 is absent, TryGetValue leaves the default, and Color.Empty is returned.
			var key = ((int)appType).ToString();
			TitleFillColorDic.TryGetValue(key, out Color value);
			return value;
		}

		/// <summary>
		/// 選択可能な機器種別一覧を返却します。
		/// </summary>
		/// <returns></returns>
		public static IList<VAppTypes> GetVAppTypes()
		{
			// A new list is built on every call. Its order also drives CompareTo, so 外気処理機RA sorts
			// before 全熱交換器 even though its enum value is larger.
			var list = new List<VAppTypes>()
			{
				VAppTypes.給気ファン,
				VAppTypes.排気ファン,
				VAppTypes.給排同時ファン,
				VAppTypes.外気処理機,
				VAppTypes.外気処理機RA,
				VAppTypes.全熱交換器,
				VAppTypes.顕熱交換器,
			};
			return list;
		}
		/// <summary>
		/// 指定の居室を対象としたシステム系統を新規登録して返却します。
		/// </summary>
		/// <param name="project"></param>
		/// <param name="roomUid"></param>
		/// <returns></returns>
		public static VSystem CreateVSystem(Project project, Guid roomUid, VAppTypes appType)
		{
			// Sets only the target room and the type. AppNumber stays null, so Calculation removes
			// this system unless a number is assigned first.
			var vSystem = new VSystem
			{
				TargetRoomUid = roomUid,
				AppType = appType,
			};

			project.VContainer.Systems.Add(vSystem);
			return vSystem;
		}

		/// <summary>
		/// 居室の換気方式と機器種別からシステム種別変更可能か判定します
		/// </summary>
		/// <param name="room"></param>
		/// <param name="appType"></param>
		/// <returns></returns>
		public static bool IsChangeAppType(Room room, VAppTypes appType)
		{
			// Without ventilation data no change is allowed, not even to None.
			if (room.Ventilation == null)
			{
				return false;
			}
			var ventilationType = room.Ventilation.VentilationType;
			switch (appType)
			{
				// Once ventilation data exists, None is always allowed.
				case VAppTypes.None:
					// 送風機なし
					return true;

				default:
					// 一種 allows any type, 二種 allows only supply fans and 外気処理機, and 三種 allows only
					// exhaust fans. Any other ventilation type leaves the switch and returns
					// false.
					switch (ventilationType)
					{
						case ModelConstants.VentilationTypes.一種:
							return true;

						case ModelConstants.VentilationTypes.二種:
							return appType == VAppTypes.給気ファン
									|| appType == VAppTypes.外気処理機;

						case ModelConstants.VentilationTypes.三種:
							return appType == VAppTypes.排気ファン;
					}
					break;
			}
			return false;
		}

		public static int CompareTo(VSystem vSystem1, VSystem vSystem2)
		{
			// Orders systems by their position in GetVAppTypes. None is not in that list, so it
			// gets -1 and sorts before every typed system.
			var ret1 = GetVAppTypes().IndexOf(vSystem1.AppType);
			var ret2 = GetVAppTypes().IndexOf(vSystem2.AppType);

			if (ret1 > ret2)
			{
				return 1;
			}
			else if (ret1 < ret2)
			{
				return -1;
			}

			// When the types tie, TextTools.CompareNumberTo compares the numbers, with null
			// treated as an empty string.
			return TextTools.CompareNumberTo(vSystem1.AppNumber ?? "", vSystem2.AppNumber ?? "");
		}

		/// <summary>
		/// 居室毎（８）計換気量
		/// </summary>
		/// <param name="project"></param>
		/// <param name="vSystem"></param>
		/// <returns></returns>
		public static decimal? GetTotalCountVentilationVolume(Project project, VSystem vSystem)
		{
			// Starts at null, so the result stays null when none of the linked rooms is found in
			// RoomContainer. Each room that is found adds its TotalCountVentilationVolume through
			// MathUtilities.AddValue.
			decimal? totalRoomVentilationVolume = null;
			var roomUids = project.VContainer.GetSystemLinkRoomUids(vSystem);
			foreach (var roomUid in roomUids)
			{
				var linkRoom = project.RoomContainer.Items.TryItem(roomUid);
				if (linkRoom != null)
				{
					totalRoomVentilationVolume = MathUtilities.AddValue(totalRoomVentilationVolume, linkRoom.Ventilation.TotalCountVentilationVolume);
				}
			}
			return totalRoomVentilationVolume;
		}

		/// <summary>
		/// システムに紐づく室名一覧（空間名 [空間番号 室名]）
		/// </summary>
		/// <param name="project"></param>
		/// <param name="vSystemUid"></param>
		/// <returns></returns>
		public static string GetSystemLinkRoomName(Project project, Guid vSystemUid)
		{
			// Rooms are separated by 、, and each one is its floor name, number and name joined by
			// spaces, for example F1 101 A、F1 102 B. Links to missing rooms are skipped, and no
			// match gives an empty string.
			string roomNames = "";
			var systemLinkRooms = project.VContainer.SystemLinkRooms.Where(item => item.SystemUid == vSystemUid);
			foreach (var systemLinkRoom in systemLinkRooms)
			{
				var linkRoom = project.RoomContainer.Items.TryItem(systemLinkRoom.RoomUid);
				if (linkRoom != null)
				{
					if (!string.IsNullOrEmpty(roomNames))
					{
						roomNames += "、";
					}
					roomNames += string.Join(" ",
						linkRoom.Floor.Name,
						linkRoom.Number,
						linkRoom.Name);
				}
			}
			return roomNames;
		}

		/// <summary>
		/// 機器種別
		/// </summary>
		public enum VAppTypes
		{
			/// <summary>
			/// None has no display name and is the default that Initialize assigns.
			/// </summary>
			[Display(Name = null)]
			None = 0,

			[Display(Name = "給気ファン")]
			給気ファン = 101,

			[Display(Name = "排気ファン")]
			排気ファン = 102,

			[Display(Name = "給排同時ファン")]
			給排同時ファン = 103,

			[Display(Name = "外気処理機(RAなし)")]
			外気処理機 = 104,

			/// <summary>
			/// The integer values are not in declaration order: 外気処理機RA is 107, while the
			/// exchangers are 105 and 106. These values, as text, are the keys of
			/// TitleFillColorDic.
			/// </summary>
			[Display(Name = "外気処理機(RAあり)")]
			外気処理機RA = 107,

			[Display(Name = "全熱交換器")]
			全熱交換器 = 105,

			[Display(Name = "顕熱交換器")]
			顕熱交換器 = 106,
		}
	}
}
