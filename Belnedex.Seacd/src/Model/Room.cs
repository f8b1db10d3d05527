/*
 * Holds one room of the project: its geometry, flags and the child objects for ventilation, indoor
 * conditions, lighting, people, equipment, draft and two load results, each pointing back to this
 * room. Property changes are routed through DoRecordServer, and some setters chain recalculations,
 * so setting Area recomputes Volume, which in turn recomputes the draft wind volumes, unless the
 * isNoCalculation flag is set. Deserialization rebuilds defaults first, can suppress those chains
 * while data loads, then re-links the children. Static helpers recheck specs, recalculate loads,
 * build an air-conditioned room from project masters and read a room's designed ventilation
 * volume.
 */
using System;

using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using BelnedexFw.Common;
using System.Runtime.Serialization;
using Belnedex.Seacd.Logic;
using System.Linq;

namespace Belnedex.Seacd.Model {
	/// <summary>室データ</summary>
	[DataContract]
	public class Room : EntityUidBase, IRoomEntity {

		#region フィールド

		/// <summary>計算するかどうか（計算対象から除外する用）</summary>
		private bool isNoCalculation;

		/// <summary>行インデックス</summary>
		private int row;

		/// <summary>階GUID</summary>
		private Guid floorUid;

		/// <summary>名称</summary>
		private string name;

		/// <summary>面積[m^2]</summary>
		private decimal? area;

		/// <summary>階高[m]</summary>
		private decimal? floorHeight;

		/// <summary>天井高[m]</summary>
		private decimal? ceilingHeight;

		/// <summary>番号</summary>
		private string number;

		/// <summary>室容積[m^3]</summary>
		private decimal? volume;

		/// <summary>負荷エリアGUID</summary>
		private Guid? groupUid;

		/// <summary>空調対象室かどうか</summary>
		private bool isAirCondition;

		/// <summary>空調負荷計算方法</summary>
		private ModelConstants.AirConditionCalcTypes airConditionCalcType;

		/// <summary>非居室かどうか</summary>
		private bool isNonLiving;

		/// <summary>天井チャンバー対象室かどうか</summary>
		private bool isCeiling;

		/// <summary>換気</summary>
		private RoomVentilation ventilation;

		/// <summary>室内条件</summary>
		private RoomIndoorCondition indoorCondition;

		/// <summary>照明発熱</summary>
		private RoomLighting lighting;

		/// <summary>人体発熱</summary>
		private RoomHuman human;

		/// <summary>機器発熱</summary>
		private RoomOtherInnerHeat otherInnerHeat;

		/// <summary>すきま風</summary>
		private RoomDraft draft;

		/// <summary>負荷</summary>
		private RoomLoad loadValue;

		/// <summary>ローカル空調用室熱負荷計算結果</summary>
		private RoomLocalLoad localLoad;

		/// <summary>空調対象室かどうか_オートチェック</summary>
		private bool? c_IsAirCondition = false;
		#endregion

		#region プロパティ

		/// <summary>このデータが有効かどうか</summary>
		public bool IsEnabled {
			// A null IsBySeacd reads as disabled, since only an exact true counts.
			get { return C_IsEnabled.IsBySeacd == true; }
			// Writes go through DoRecordServer.SetNewValue with the new value, the current value
			// and two lambdas that assign the field, and the other recorded properties follow the
			// same shape instead of writing fields directly.
			set { DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, C_IsEnabled.IsBySeacd == true, obj => C_IsEnabled.IsBySeacd = obj, obj => C_IsEnabled.IsBySeacd = obj)); }
		}

		/// <summary>行インデックス</summary>
		[DataMember]
		public int Row {
			get { return this.row; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<int>(value, this.row, obj => this.row = obj,obj => this.row = obj)); }
		}

		/// <summary>階GUID</summary>
		[DataMember]
		public Guid FloorUid {
			get { return this.floorUid; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, this.floorUid, obj => this.floorUid = obj, obj => this.floorUid = obj)); }
		}

		/// <summary>階</summary>
		public Floor Floor {
			// Looked up on every read by scanning Project.Current's floors for a matching Uid;
			// gives null when FloorUid names no floor.
			get { return Project.Current.FloorContainer.Items.FirstOrDefault(item => item.Uid == this.FloorUid); }
		}

		/// <summary>番号</summary>
		[DataMember]
		public string Number {
			get { return this.number; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.number, obj => this.number = obj, obj => this.number = obj)); }
		}

		/// <summary>名称</summary>
		[DataMember]
		public string Name {
			get { return this.name; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.name, obj => this.name = obj, obj => this.name = obj)); }
		}

		/// <summary>面積[m^2]</summary>
		[DataMember]
		public decimal? Area {
			get { return this.area; }
			set {
				// Recalculation runs only when SetNewValue returns true and calculation is not
				// suppressed. It relies on Ventilation, Lighting and Draft being non-null, which
				// Initialize provides, and cascades: volume, then through the Volume setter the
				// draft wind volumes, then people count and light load.
				if (DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.area, obj => this.area = obj, obj => this.area = obj)) && this.isNoCalculation == false) {
					//影響のある値の再計算
					CalcVolume();
					Ventilation.CalcPeopleCount();
					this.Lighting.CalcLightLoadByIllumination();
				}
			}
		}

		/// <summary>階高[m]</summary>
		[DataMember]
		public decimal? FloorHeight {
			get { return this.floorHeight; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.floorHeight, obj => this.floorHeight = obj, obj => this.floorHeight = obj)); }
		}

		/// <summary>天井高[m]</summary>
		[DataMember]
		public decimal? CeilingHeight {
			get { return this.ceilingHeight; }
			set {
				// Ceiling height feeds only the volume, but the Volume setter reached through
				// CalcVolume then carries the change on to the draft wind volumes.
				if (DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.ceilingHeight, obj => this.ceilingHeight = obj, obj => this.ceilingHeight = obj)) && this.isNoCalculation == false) {
					//影響のある値の再計算
					CalcVolume();
				}
			}
		}

		/// <summary>室容積[m^3]</summary>
		[DataMember]
		public decimal? Volume {
			get { return this.volume; }
			set {
				// Reached both by direct edits and by CalcVolume, so any recorded volume change
				// refreshes cooling and heating draft wind volumes.
				if (DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.volume, obj => this.volume = obj, obj => this.volume = obj)) && this.isNoCalculation == false) {
					//影響のある値の再計算
					Draft.CalcWindVolumeCooling();
					Draft.CalcWindVolumeHeating();
				}
			}
		}

		/// <summary>負荷エリアGUID</summary>
		[DataMember]
		public Guid? GroupUid {
			get { return this.groupUid; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(value, this.groupUid, obj => this.groupUid = obj, obj => this.groupUid = obj)); }
		}

		/// <summary>空調対象室かどうか</summary>
		[DataMember]
		public bool IsAirCondition {
			get { return this.isAirCondition; }
			set {
				// The auto-check value is updated before the flag itself and is recorded too, so
				// one assignment makes two SetNewValue calls; Initialize's true therefore also
				// overrides the false field initializer.
				this.C_IsAirCondition = value;
				DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isAirCondition, obj => this.isAirCondition = obj, obj => this.isAirCondition = obj));
			}
		}

		/// <summary>空調対象室かどうか_オートチェック</summary>
		[DataMember]
		public bool? C_IsAirCondition {
			get { return this.c_IsAirCondition; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<bool?>(value, this.c_IsAirCondition, obj => this.c_IsAirCondition = obj, obj => this.c_IsAirCondition = obj)); }
		}

		/// <summary>空調負荷計算方法</summary>
		[DataMember]
		public ModelConstants.AirConditionCalcTypes AirConditionCalcType {
			get { return this.airConditionCalcType; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.AirConditionCalcTypes>(value, this.airConditionCalcType, obj => this.airConditionCalcType = obj, obj => this.airConditionCalcType = obj)); }
		}

		/// <summary>非居室かどうか</summary>
		[DataMember]
		public bool IsNonLiving {
			get { return this.isNonLiving; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isNonLiving, obj => this.isNonLiving = obj, obj => this.isNonLiving = obj)); }
		}

		/// <summary>天井チャンバー対象室かどうか</summary>
		[DataMember]
		public bool IsCeiling {
			get { return this.isCeiling; }
			set { DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isCeiling, obj => this.isCeiling = obj, obj => this.isCeiling = obj)); }
		}

		/// <summary>換気</summary>
		[DataMember]
		public RoomVentilation Ventilation {
			get { return this.ventilation; }
			private set {
				this.ventilation = value;
				// Each child setter stores the object and, when non-null, points its Room back to
				// this instance; apart from Draft, children can only be replaced from inside this
				// class or by the serializer.
				if (this.ventilation != null) this.ventilation.Room = this;
			}
		}

		/// <summary>室内条件</summary>
		[DataMember]
		public RoomIndoorCondition IndoorCondition {
			get { return this.indoorCondition; }
			private set {
				this.indoorCondition = value;
				if (this.indoorCondition != null) this.indoorCondition.Room = this;
			}
		}

		/// <summary>照明発熱</summary>
		[DataMember]
		public RoomLighting Lighting {
			get { return this.lighting; }
			private set {
				this.lighting = value;
				if (this.lighting != null) this.lighting.Room = this;
			}
		}

		/// <summary>人体発熱</summary>
		[DataMember]
		public RoomHuman Human {
			get { return this.human; }
			private set {
				this.human = value;
				if (this.human != null) this.human.Room = this;
			}
		}

		/// <summary>機器発熱</summary>
		[DataMember]
		public RoomOtherInnerHeat OtherInnerHeat {
			get { return this.otherInnerHeat; }
			private set {
				this.otherInnerHeat = value;
				if (this.otherInnerHeat != null) this.otherInnerHeat.Room = this;
			}
		}

		/// <summary>すきま風</summary>
		[DataMember]
		public RoomDraft Draft {
			get { return this.draft; }
			set {
				this.draft = value;
				if (this.draft != null) this.draft.Room = this;
			}
		}

		/// <summary>負荷</summary>
		[DataMember]
		public RoomLoad LoadValue {
			get { return this.loadValue; }
			private set {
				this.loadValue = value;
				if (this.loadValue != null) this.loadValue.Room = this;
			}
		}

		/// <summary>ローカル空調用室熱負荷計算結果</summary>
		[DataMember]
		public RoomLocalLoad LocalLoad {
			get { return this.localLoad; }
			private set {
				this.localLoad = value;
				if (this.localLoad != null) this.localLoad.Room = this;
			}
		}
		#endregion

		#region コンストラクター

		/// <summary>コンストラクター</summary>
		public Room() {
			// Initialize is shared with OnDeserializing because the data contract serializer does
			// not run this constructor, so both paths start from the same defaults.
			Initialize(new StreamingContext());
		}
		#endregion

		private void Initialize(StreamingContext context) {
			// Defaults are air-conditioned, ceiling chamber on, calc type 冷暖房負荷, and a ventilation
			// object preset to 自然換気 with a sick-house count of 0.5; every child is created here so
			// later setters have objects to recalculate.
			this.IsAirCondition = true;
			this.IsCeiling = true;
			this.AirConditionCalcType = ModelConstants.AirConditionCalcTypes.冷暖房負荷;
			this.Ventilation = new RoomVentilation();
			this.Ventilation.VentilationType = ModelConstants.VentilationTypes.自然換気;
			this.Ventilation.SickHouseVentilationCount = 0.5m;
			this.IndoorCondition = new RoomIndoorCondition();
			this.Lighting = new RoomLighting();
			this.Human = new RoomHuman();
			this.OtherInnerHeat = new RoomOtherInnerHeat();
			this.Draft = new RoomDraft();
			this.LoadValue = new RoomLoad();
			this.LocalLoad = new RoomLocalLoad();
		}

		#region デシリアライズ

		/// <summary>デシリアライズ開始時の処理</summary>
		/// <param name="context">初期化情報</param>
		[OnDeserializing]
		private void OnDeserializing(StreamingContext context) {
			// The plugin decides whether recalculation stays off during loading; when it does,
			// deserialized Area, CeilingHeight and Volume are stored as they are instead of being
			// recomputed from partly loaded values.
			this.isNoCalculation = PluginManager.Current.CallCanExecute("IsNoCalculationDeserializing");
			Initialize(context);
		}

		/// <summary>デシリアライズ後の処理</summary>
		/// <param name="context">初期化情報</param>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context) {
			// Recalculation is re-enabled and each child's back-reference is reset to this room,
			// whatever the plugin returned.
			this.isNoCalculation = false;
			this.Ventilation.Room = this;
			this.IndoorCondition.Room = this;
			this.Lighting.Room = this;
			this.Human.Room = this;
			this.OtherInnerHeat.Room = this;
			this.Draft.Room = this;
			this.LoadValue.Room = this;
			this.LocalLoad.Room = this;

			// Only when a project file is being loaded in Bloop mode: a room assigned to a load
			// area whose ventilation type is 常時居住UA値 is switched to 自然換気.
			if (Root.Current.StartParam.IsBloopMode && Root.Current.IsProjectFileDeserializing ) {
				if (GroupUid.HasValue && Ventilation.VentilationType == ModelConstants.VentilationTypes.常時居住UA値) {
					Ventilation.VentilationType = ModelConstants.VentilationTypes.自然換気;
                }
			}
        }
        #endregion

        #region メソッド

        /// <summary>簡易入力用に空のデータを作成する</summary>
        /// <param name="row">行</param>
        /// <returns>データ</returns>
        public static Room CreateRoom(int row) {
			Room result = new Room();
			// Row goes through its recorded setter after the constructor has applied all defaults.
			result.Row = row;
			return result;
		}

		/// <summary>室容積の計算</summary>
		public void CalcVolume() {
			// Lifted decimal? multiplication gives null if either input is null; otherwise, for
			// example, Area 20.5 times CeilingHeight 2.7 gives 55.35, rounded to two places and
			// assigned through Volume, which triggers the draft recalculation.
			decimal? calc = Area * CeilingHeight;
			this.Volume = MathUtilities.Round(calc, 2);
		}

		/// <summary>負荷の値を取得する</summary>
		/// <returns>室熱負荷かローカル空調用室熱負荷計算結果</returns>
		public ILoadValue GetLoadValue() {
			// Same switch as CalculationLoad but read from Project.Current: 簡易選定モード_熱負荷 selects
			// the local load, any other mode the regular load.
			if (Project.Current.BuildingInfo.SelectionMode == ModelConstants.SelectionModes.簡易選定モード_熱負荷) {
				return this.LocalLoad;
			} else {
				return this.LoadValue;
			}
		}

		/// <summary>ToStringの実装</summary>
		/// <returns>文字列</returns>
		public override string ToString() {
			// When the plugin answers false only Name is returned; otherwise a non-blank floor
			// name is prefixed with a space, so floor 3F and room Office give "3F Office", while a
			// missing or blank floor gives just the name.
			if (PluginManager.Current.CallCanExecute(System.Reflection.MethodBase.GetCurrentMethod(), this) == false) return Name;
			string floorName = (string.IsNullOrWhiteSpace(Floor?.Name)) ? "" : Floor.Name + " ";
			return floorName + Name;
		}

		/// <summary>自動計算処理用のキャッシュをクリアする</summary>
		public void ClearCache() {
			// Clears every child's cache, including both load results regardless of selection
			// mode.
			this.Ventilation.ClearCache();
			this.IndoorCondition.ClearCache();
			this.Lighting.ClearCache();
			this.Human.ClearCache();
			this.OtherInnerHeat.ClearCache();
			this.Draft.ClearCache();
			this.LocalLoad.ClearCache();
			this.LoadValue.ClearCache();
		}

		/// <summary>仕様の再計算</summary>
		/// <param name="project">プロジェクト</param>
		/// <param name="room">室</param>
		public static void CalculationSpec(Project project, Room room) {
			//負荷エリアのチェック
			if (room.GroupUid.HasValue && !project.RoomGroupContainer.Items.Any(item => item.Uid == room.GroupUid)) {
				// A GroupUid naming no load area in the project is cleared before the ventilation
				// calculations run, so they work with the cleaned reference.
				room.GroupUid = null;
			}

			SpecialVentilationDetail.Calculation(project, room);
			RoomVentilation.Calculation(project, room);
		}

		/// <summary>負荷の再計算</summary>
		/// <param name="project">プロジェクト</param>
		/// <param name="room">室</param>
		public static void CalculationLoad(Project project, Room room) {
			// Only one of the two load results is recalculated; the other keeps whatever values it
			// already had.
			if (project.BuildingInfo.SelectionMode == ModelConstants.SelectionModes.簡易選定モード_熱負荷) {
				room.LocalLoad.Calculation(project);
			} else {
				room.LoadValue.Calculation(project);
			}
		}

		/// <summary>一元入力モード用の熱負荷計算対象室の生成</summary>
		/// <param name="project">プロジェクト</param>
		/// <returns>空調対象室</returns>
		public static Room CreateAcRoom(Project project) {
			Room room = new Room();
			// Already true from the constructor; assigned again through the recorded setter.
			room.IsAirCondition = true;

			//室内条件
			IndoorConditionMaster indoorConditionMaster = project.BuildingInfo.IndoorCondition;
			room.IndoorCondition.Name = indoorConditionMaster.Name;
			room.IndoorCondition.Uid = indoorConditionMaster.Uid;
			// Recording is paused only while the master's summer and winter conditions are cloned
			// and resumed before the clones are assigned, so the assignments themselves still go
			// through the record.
			Project.PauseRecord();
			var summer = indoorConditionMaster.Summer.DeepClone();
			var winter = indoorConditionMaster.Winter.DeepClone();
			Project.ResumeRecord();
			room.IndoorCondition.Summer = summer;
			room.IndoorCondition.Winter = winter;

			//照明
			RoomLightingMaster roomLightingMaster = project.BuildingInfo.RoomLightingMasterContainer.Items.FirstOrDefault(item => item.IsDirectInput == false && item.IsClacByPower == false);
			// The lighting master is the first that is neither direct input nor calculated by
			// power; its standard power is taken for the room's current LightingFormType, which is
			// whatever RoomLighting starts with.
			room.Lighting.Name = roomLightingMaster.Name;
			room.Lighting.StandardIllumination = roomLightingMaster.StandardIllumination;
			room.Lighting.StandardPower = roomLightingMaster.GetStandardPower(room.Lighting.LightingFormType);
			room.Lighting.Illumination = roomLightingMaster.StandardIllumination;

			//人体
			RoomHumanMaster roomHumanMaster = MasterData.Current.RoomHumanMasterContainer.Items[1];
			// Human values come from the global master data entry at index 1, whereas equipment
			// below uses index 1 of the project's own master container.
			room.Human.Name = roomHumanMaster.Name;
			room.Human.ValueSH = roomHumanMaster.ValueSH;
			room.Human.ValueLH = roomHumanMaster.ValueLH;
			
			//機器
			RoomOtherInnerHeatMaster roomOtherInnerHeatMaster = project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items[1];
			room.OtherInnerHeat.Name = roomOtherInnerHeatMaster.Name;
			// The equipment master's StandardPower becomes the room's AppPower.
			room.OtherInnerHeat.AppPower = roomOtherInnerHeatMaster.StandardPower;
			return room;
		}

		/// <summary>設計風量の取得</summary>
		/// <param name="project">プロジェクト</param>
		/// <param name="roomUid">室GUID</param>
		/// <returns>設計風量</returns>
		public static decimal GetDesigningVentilationVolume(Project project, Guid roomUid) {
			decimal result = 0;
			// Matches only a room with the given Uid whose ventilation exists and has a designed
			// volume; otherwise the result stays 0, so a missing room and a stored zero return the
			// same value.
			Room room = project.RoomContainer.Items.FirstOrDefault(item => item.Uid == roomUid && item.Ventilation != null && item.Ventilation.DesigningVentilationVolume.HasValue);
			if (room != null) {
				result = room.Ventilation.DesigningVentilationVolume.Value;
			}
			return result;
		}
		#endregion
	}
}
