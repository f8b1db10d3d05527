/*
 * Holds the correction inputs for one air-conditioning system and derives the ones the user has
 * not flagged for direct input. These inputs are pipe length, height difference to the outdoor-air
 * floor, and the pipe, age, capacity and temperature coefficients. Calculation is the entry point:
 * it first derives the height difference from the floors where this system's units sit, then feeds
 * that value with the pipe length into both pipe coefficients, and reads outdoor and indoor air
 * conditions for the temperature coefficients. Every property setter hands old and new values with
 * write-back delegates to DoRecordServer instead of assigning its field. System must be assigned
 * before any calculation or condition lookup.
 */
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using static Belnedex.Seacd.Model.ModelConstants;
using static Belnedex.EqDataModel.EqDataConstants;
using Belnedex.CommonEntity;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// AC系統基本情報補正値情報クラス。
    /// </summary>
    [DataContract]
    public class AcSystemCorrection : EntityBase
    {
        /// <summary>
        /// Backing fields are written only inside the undo/redo delegates built by the setters
        /// below; nothing else in the class assigns them directly, Initialize included.
        /// </summary>
        Decimal? _OutdoorPipeLength;
        Boolean _IsOutdoorHeightDifferenceDirectInput;
        Decimal? _OutdoorHeightDifference;
        Decimal? _PreOutdoorHeightDifference;
        Boolean _IsPipeCoefficientDirectInput;
        Decimal? _OutdoorPipeCooling;
        Decimal? _OutdoorPipeHeating;
        Decimal? _OutdoorAgeCoefficient;
        Decimal? _OutdoorCapacityCompensationsCoefficient;
        Boolean _IsOutdoorTempCoefficientDirectInput;
        Decimal? _OutdoorTempCooling;
        Decimal? _OutdoorTempHeating;
        Boolean _IsIndoorTempCoefficientDirectInput;
        Decimal? _IndoorTempCooling;
        Decimal? _IndoorTempHeating;

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public AcSystemCorrection()
        {
            // Runs the same default setup that deserialization triggers through OnDeserializing,
            // so a new instance and a deserialized one start from identical values before any data
            // is applied.
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// テンポラリフィールドを初期化する。
        /// </summary>
        /// <param name="context"></param>
        void Initialize(StreamingContext context)
        {
            // Pipe length and height difference start at 0, and the age and capacity coefficients
            // at 1.05; the other nullable values stay null and the flags false. These defaults go
            // through the recording setters, not the fields.
            this.OutdoorPipeLength = 0.00m;
            this.OutdoorHeightDifference = 0.00m;
            this.OutdoorAgeCoefficient = 1.05m;
            this.OutdoorCapacityCompensationsCoefficient = 1.05m;
        }

        /// <summary>
        /// 逆シリアル化直前に実行される処理。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            // DataContractSerializer does not run constructors, so defaults are applied here
            // before member data is read; a member missing from the stored data keeps the value
            // Initialize gave it.
            this.Initialize(context);
        }

        /// <summary>
        /// 逆シリアル化直後に実行される処理。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
        }
        #endregion

        /// <summary>
        /// Passed as the first argument to every AcCoefficientLogic call below; with no current
        /// project it falls back to StabroNumbers.None, so the coefficient lookups still receive a
        /// value.
        /// </summary>
        ModelConstants.StabroNumbers StabroNumber => Project.IsCurrent ? Project.Current.BuildingInfo.StabroNumber : StabroNumbers.None;
        /// <summary>
        /// PACシステム情報を取得・設定する。
        /// </summary>
        internal AcSystem System { private get; set; }

        /// <summary>
        /// 室内条件を取得する。
        /// </summary>
        public RoomIndoorCondition IndoorCondition
        {
            get
            {
                RoomIndoorCondition indoorCondition = null;

                // Works from Project.Current rather than a passed-in project; with no current
                // project the condition is null.
                if (Project.IsCurrent)
                {
                    // Takes the first zone bound to this system and then the first room in that
                    // zone, so a system spread over several zones or rooms yields only that one
                    // room's condition; null when no zone or room matches. System must be set
                    // beforehand because its Uid is read in the lookup.
                    AcZone zone = Project.Current.AcContainer.Zones.FirstOrDefault(item => item.SystemUid == System.Uid);
                    if (zone != null)
                    {
                        AcRoom acRoom = Project.Current.AcContainer.Rooms.FirstOrDefault(item => item.ZoneUid == zone.Uid);
                        indoorCondition = acRoom?.Room.IndoorCondition;
                    }
                }

                return indoorCondition;
            }
        }

        /// <summary>
        /// 配管長さ[m]の値を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? OutdoorPipeLength
        {
            get { return this._OutdoorPipeLength; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // The setter never writes the field itself: it passes the new value, the current
                // value and two delegates that store a given value to DoRecordServer.SetNewValue,
                // and the field changes only when that server invokes one of them. Both delegates
                // do the same assignment; which value each receives is up to the server.
                Action<Decimal?> undo = doValue =>
                {
                    this._OutdoorPipeLength = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._OutdoorPipeLength = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _OutdoorPipeLength, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 外気設置階との高低差を直接入力するか否かを取得・設定する。
        /// </summary>
        [DataMember]
        public Boolean IsOutdoorHeightDifferenceDirectInput
        {
            get { return _IsOutdoorHeightDifferenceDirectInput; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // Same recorded-change pattern; when true, Calculation leaves
                // OutdoorHeightDifference as entered instead of deriving it from the floors.
                Action<Boolean> undo = doValue =>
                {
                    this._IsOutdoorHeightDifferenceDirectInput = doValue;
                };
                Action<Boolean> redo = doValue =>
                {
                    this._IsOutdoorHeightDifferenceDirectInput = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Boolean>(value, _IsOutdoorHeightDifferenceDirectInput, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 外気設置階との高低差[m]の値を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? OutdoorHeightDifference
        {
            get { return _OutdoorHeightDifference; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // Overwritten by Calculation unless IsOutdoorHeightDifferenceDirectInput is true,
                // and read by both pipe coefficient calculations.
                Action<Decimal?> undo = doValue =>
                {
                    this._OutdoorHeightDifference = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._OutdoorHeightDifference = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _OutdoorHeightDifference, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// Ver2.0.570 廃止
        /// </summary>
        [Obsolete("Ver2.0.570 廃止")]
        [DataMember]
        public Decimal? PreOutdoorHeightDifference
        {
            // Still a data member, so values in stored data keep being read and written, though no
            // calculation in this class uses it.
            get { return _PreOutdoorHeightDifference; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                Action<Decimal?> undo = doValue =>
                {
                    this._PreOutdoorHeightDifference = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._PreOutdoorHeightDifference = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _PreOutdoorHeightDifference, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 配管係数を直接入力するか否かを取得・設定する。
        /// </summary>
        [DataMember]
        public Boolean IsPipeCoefficientDirectInput
        {
            get { return _IsPipeCoefficientDirectInput; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // When true, Calculation skips both pipe coefficients, so OutdoorPipeCooling and
                // OutdoorPipeHeating keep whatever was entered.
                Action<Boolean> undo = doValue =>
                {
                    this._IsPipeCoefficientDirectInput = doValue;
                };
                Action<Boolean> redo = doValue =>
                {
                    this._IsPipeCoefficientDirectInput = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Boolean>(value, _IsPipeCoefficientDirectInput, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 冷却配管係数の値を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? OutdoorPipeCooling
        {
            get { return this._OutdoorPipeCooling; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // Recomputed from StabroNumber, pipe length and height difference whenever the
                // pipe coefficients are not direct input.
                Action<Decimal?> undo = doValue =>
                {
                    this._OutdoorPipeCooling = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._OutdoorPipeCooling = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _OutdoorPipeCooling, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 加熱配管係数の値を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? OutdoorPipeHeating
        {
            get { return this._OutdoorPipeHeating; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // Computed from the same three inputs as the cooling coefficient, through the
                // heating lookup.
                Action<Decimal?> undo = doValue =>
                {
                    this._OutdoorPipeHeating = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._OutdoorPipeHeating = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _OutdoorPipeHeating, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 経年係数の値を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? OutdoorAgeCoefficient
        {
            get { return this._OutdoorAgeCoefficient; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // Starts at 1.05 from Initialize; no calculation in this class reassigns it, so it
                // changes only through this setter.
                Action<Decimal?> undo = doValue =>
                {
                    this._OutdoorAgeCoefficient = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._OutdoorAgeCoefficient = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _OutdoorAgeCoefficient, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 能力補正係数の値を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? OutdoorCapacityCompensationsCoefficient
        {
            get { return this._OutdoorCapacityCompensationsCoefficient; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // Also defaults to 1.05 and, like the age coefficient, is never recomputed here.
                Action<Decimal?> undo = doValue =>
                {
                    this._OutdoorCapacityCompensationsCoefficient = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._OutdoorCapacityCompensationsCoefficient = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _OutdoorCapacityCompensationsCoefficient, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 室外温度係数を直接入力するか否かを取得・設定する。
        /// </summary>
        [DataMember]
        public Boolean IsOutdoorTempCoefficientDirectInput
        {
            get { return _IsOutdoorTempCoefficientDirectInput; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // When true, Calculation leaves both outdoor temperature coefficients untouched.
                Action<Boolean> undo = doValue =>
                {
                    this._IsOutdoorTempCoefficientDirectInput = doValue;
                };
                Action<Boolean> redo = doValue =>
                {
                    this._IsOutdoorTempCoefficientDirectInput = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Boolean>(value, _IsOutdoorTempCoefficientDirectInput, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 冷房室外温度係数の値を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? OutdoorTempCooling
        {
            get { return this._OutdoorTempCooling; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // Recomputed only when the system has load data; without it, a previous value
                // survives a recalculation.
                Action<Decimal?> undo = doValue =>
                {
                    this._OutdoorTempCooling = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._OutdoorTempCooling = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _OutdoorTempCooling, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 暖房室外温度係数の値を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? OutdoorTempHeating
        {
            get { return this._OutdoorTempHeating; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // Recomputed from the building's heating outdoor condition, which may be absent,
                // whenever outdoor coefficients are not direct input.
                Action<Decimal?> undo = doValue =>
                {
                    this._OutdoorTempHeating = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._OutdoorTempHeating = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _OutdoorTempHeating, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 室内温度係数を直接入力するか否かを取得・設定する。
        /// </summary>
        [DataMember]
        public Boolean IsIndoorTempCoefficientDirectInput
        {
            get { return _IsIndoorTempCoefficientDirectInput; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // When true, Calculation leaves both indoor temperature coefficients untouched.
                Action<Boolean> undo = doValue =>
                {
                    this._IsIndoorTempCoefficientDirectInput = doValue;
                };
                Action<Boolean> redo = doValue =>
                {
                    this._IsIndoorTempCoefficientDirectInput = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Boolean>(value, _IsIndoorTempCoefficientDirectInput, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 冷房室内温度係数の値を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? IndoorTempCooling
        {
            get { return this._IndoorTempCooling; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // Derived from the summer indoor condition of the room found through
                // IndoorCondition.
                Action<Decimal?> undo = doValue =>
                {
                    this._IndoorTempCooling = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._IndoorTempCooling = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _IndoorTempCooling, undo, redo));
                #endregion
            }
        }


        /// <summary>
        /// 暖房室内温度係数の値を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? IndoorTempHeating
        {
            get { return this._IndoorTempHeating; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // Derived from the winter indoor condition of the same room.
                Action<Decimal?> undo = doValue =>
                {
                    this._IndoorTempHeating = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._IndoorTempHeating = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _IndoorTempHeating, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 外気設置階との高低差を取得する。
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        Decimal? GetOutdoorHeightDifference(Project project)
        {
            //屋外階と空調機器設置階との間の高低差　＋　空調機器設置階から空調機設置階の最上階までの高低差　
            Decimal heightDifference = 0;

            // Takes the project explicitly, unlike IndoorCondition, which uses Project.Current.
            // When no floor holding this system's units is found, the result stays 0, so despite
            // the nullable return type null is never returned.
            if (GetIndoorFloor(project, out Floor indoorUpperFloor, out Floor indoorLowerFloor))
            {
                // System.OutdoorFloor is the reference point; GetTotalHihetDifference returns a
                // negative value when the measured side is above it in index order and a positive
                // one below.
                heightDifference = GetTotalHihetDifference(project, System.OutdoorFloor, indoorUpperFloor, indoorLowerFloor);
            }

            return heightDifference;
        }

        /// <summary>
        /// 対象設置フロアを取得する
        /// </summary>
        /// <param name="project"></param>
        /// <param name="indoorUpperFloor">上階</param>
        /// <param name="indoorLowerFloor">下階</param>
        /// <returns>該当設置フロアが無い場合はFalse</returns>
        bool GetIndoorFloor(Project project, out Floor indoorUpperFloor, out Floor indoorLowerFloor)
        {
            bool existsData = false;
            indoorUpperFloor = null;
            indoorLowerFloor = null;
            // Sentinels: -1 is below every valid index and Count is above every valid index, so
            // the first collected floor replaces both.
            int indoorUpperFloorIndex = -1;
            int indoorLowerFloorIndex = project.FloorContainer.Items.Count; 

            //屋内機の設置場所による高さの差分を保持するリスト
            var rooms = new HashSet<Floor>();

            // Collects every floor on which this system's units count as installed, in a set so
            // each floor counts once. There are two sources per zone app: selected outdoor-air
            // processor units in the zone's rooms, and the shape location of the zone app's indoor
            // appliances.
            foreach (var zoneApp in project.ApplianceContainer.ZoneApps.Where(x=> x.SystemUid == this.System.Uid))
            {
                // Computed for each zone app but used only by the second source below, which picks
                // between them by shape location.
                var zoneTopFloor = AcZone.GetZoneTopFloor(project, zoneApp.Uid);
                var zoneBottomFloor = AcZone.GetZoneBottomFloor(project, zoneApp.Uid);


                //どうしても絞れない為、ゾーンに紐づくルームを使って室内機の設置時に選択した設置室（ゾーンフロアとか無視して設置しているユーザーがいる）
                //実際にエダチサイズ等の選定データを用意すればよいのですが、運用の簡易化と紐づいている室の設置室指定等をしていないような物件について
                //今のやり方を継続します。

                var acRooms = project.AcContainer.Rooms.Where(item => item.ZoneUid == zoneApp.Uid);

                // Rooms are matched by comparing their ZoneUid with the zone app's Uid.
                foreach (var acRoom in acRooms)
                {
                    //室内機を取得する
                    var vSystems = VContainer.GetVSystems(project, acRoom.Uid);

                    // Only the two outdoor-air processor types count, and only if some AppInfo
                    // references the VSystem, that is, a unit has been selected for it.
                    foreach (var vSystem in vSystems)
                    {
                        //屋内機
                        if (vSystem.AppType == VSystem.VAppTypes.外気処理機 || vSystem.AppType == VSystem.VAppTypes.外気処理機RA)
                        {
                            //選定されている場合
                            if (project.ApplianceContainer.AppInfos.Any(item => item.VSystemUid == vSystem.Uid))
                            {
                                //カードに記録されている室内条件・室が取得できる場合はそれで検索、取得できなかった場合は選定したゾーンフロアで決定する
                                Guid? floorUid = vSystem.InstallationFloorUid ?? project.RoomContainer.Items.TryItem(vSystem.InstallationRoomUid.GetValueOrDefault())?.FloorUid;
                                // Floor resolution order: the VSystem's own installation floor,
                                // then the floor of its installation room, then the floor of the
                                // room whose Uid matches the AcRoom; the first non-null one wins.
                                floorUid = floorUid ?? project.RoomContainer.Items.TryItem(acRoom.Uid)?.FloorUid;

                                var lastZoneFloor = project.FloorContainer.Items.TryItem(floorUid.GetValueOrDefault());

                                // An unresolved floor adds nothing, so a unit without a resolvable
                                // floor does not widen the range.
                                if (lastZoneFloor != null)
                                {
                                    rooms.Add(lastZoneFloor);
                                }
                            }
                        }
                    }
                }

                // Only infos whose selection has a group classed as an AC indoor appliance count,
                // and Distinct makes each location type map to a floor once.
                if (zoneApp.Infos.Any())
                {
                    //室内機情報の形状表示位置は、カードに設定できないので、カタログデータから取得しないといけない。
                    foreach (var pos in zoneApp.Infos.Where(item => item.SelectionInfo?.Group != null && ApplianceGroup.IsAcIndoorAppliance(item.SelectionInfo.Group.EqCategoryCode)).Select(item => AcDiagramDrawing.GetApplianceShapeLocationType(item.SelectionInfo)).Distinct())
                    {
                        // Location 上部 maps to the zone's top floor and any other location type to
                        // its bottom floor.
                        var lastZoneFloor = pos == AcIndoorLocationTypes.上部 ? zoneTopFloor : zoneBottomFloor;

                        if (lastZoneFloor != null)
                        {
                            rooms.Add(lastZoneFloor);
                        }
                    }
                }
            }

            // Keeps only the highest and lowest list index among the collected floors, so set
            // order does not matter; with one floor both outputs are that floor. An empty set
            // leaves both outputs null and returns false.
            foreach (var room in rooms)
            {
                existsData = true;
                int index = project.FloorContainer.Items.IndexOf(room);

                if (index > indoorUpperFloorIndex)
                {
                    indoorUpperFloor = room;
                    indoorUpperFloorIndex = index;
                }
                if (index < indoorLowerFloorIndex)
                {
                    indoorLowerFloor = room;
                    indoorLowerFloorIndex = index;
                }
            }

            return existsData;
        }

        /// <summary>
        /// 室内機設定場所から外気設置場所までの高低差を返す
        /// </summary>
        /// <param name="project"></param>
        /// <param name="outdoorFloor"></param>
        /// <param name="indoorUpperFloor"></param>
        /// <param name="indoorLowerFloor"></param>
        /// <returns></returns>
        private decimal GetTotalHihetDifference(Project project, Floor outdoorFloor, Floor indoorUpperFloor, Floor indoorLowerFloor)
        {
            //屋外階と空調機器設置階との間の高低差　＋　空調機器設置階から空調機設置階の最上階までの高低差　
            int outdoorIndex = project.FloorContainer.Items.IndexOf(outdoorFloor);
            // Only positions in the floor list drive the result; GetIndoorFloor passes the
            // highest-index floor as indoorUpperFloor and the lowest-index one as
            // indoorLowerFloor.
            int upperIndex = project.FloorContainer.Items.IndexOf(indoorUpperFloor);
            int lowerIndex = project.FloorContainer.Items.IndexOf(indoorLowerFloor);

            //マルチ系
            decimal upper = CalcHeightDifference(project, outdoorIndex, upperIndex);
            // upper measures from the outdoor floor to the highest indoor floor, and lower from
            // the lowest indoor floor to the outdoor floor; each is 0 when the indexes coincide or
            // one is negative. The larger value wins, with upper negated and ties going to upper.
            // Example: upper 7.5 and lower 3.0 give -7.5; upper 0 and lower 4.2 give 4.2.
            decimal lower = CalcHeightDifference(project, lowerIndex, outdoorIndex);
            //高い方が採用される
            decimal heightDifference = upper >= lower ? upper * decimal.MinusOne : lower;

            //高低差は2桁固定なので、丸める

            if (heightDifference > 99.99m)
            {
                // Clamped to ±99.99 to fit a field with two integer digits; for example, 120.5
                // becomes 99.99 and -130 becomes -99.99.
                heightDifference = 99.99m;
            }
            else if (heightDifference < -99.99m)
            {
                heightDifference = -99.99m;
            }


            return heightDifference;
        }


        /// <summary>
        /// 2つのフロアの高低差を出します
        /// </summary>
        /// <param name="project"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <returns></returns>
        decimal CalcHeightDifference(Project project,int startIndex,int endIndex)
        {
            decimal heightDifference = 0;
            // Equal indexes or any negative index return 0, which covers indoor units on the
            // outdoor floor itself.
            if (startIndex != endIndex && startIndex >=0 && endIndex >= 0)
            {
                //上に存在する場合は startIndex < endIndex となる。
                //下に存在する場合は startIndex > endIndex となる。

                //床高さを合算
                for (int i = startIndex; i < endIndex; i++)
                {
                    // Sums FloorHeight from startIndex up to but excluding endIndex, with a
                    // missing height counting as 0; the loop runs only when startIndex is below
                    // endIndex. Example: heights 4.0 and 3.5 at indexes 1 and 2, with start 1 and
                    // end 3, give 7.5 before the end-floor term.
                    var floor = project.FloorContainer.Items[i];
                    heightDifference += floor.FloorHeight.GetValueOrDefault();
                }

                //最上階の天井高を足す
                var endFloor= project.FloorContainer.Items[endIndex];
                // Adds the end floor's GetMaxFloorHeight() times one less than its Count,
                // whichever way the indexes run; a Count of 1 adds nothing.
                var lastCeilingTop= endFloor.GetMaxFloorHeight() * (endFloor.Count-1);
                heightDifference += lastCeilingTop;
            }

            return heightDifference;
        }

        /// <summary>
        /// 配管係数（冷却）を計算する。
        /// <remarks>「配管長さ」プロパティ及び「位置が異なる指定階との上下高さ差」プロパティ、シス=テム情報の値を使用する。</remarks>
        /// </summary>
        void CalcPipeCoefficientCooling()
        {
            //「配管長さ」プロパティ及び「位置が異なる指定階との上下高さ差」プロパティの値を使用して配管係数（冷却）を計算する。
            //値が変化せず、「室内機器系列」プロパティで指定された情報によって上下どちらを満たしているかが変化する
            OutdoorPipeCooling = AcCoefficientLogic.GetPipeCoefficientCooling(StabroNumber, OutdoorPipeLength, OutdoorHeightDifference);
        }

        /// <summary>
        /// 配管係数（加熱）を計算する。
        /// <remarks>「配管長さ」プロパティ及び「位置が異なる指定階との上下高さ差」プロパティ、系統情報の値を使用する。</remarks>
        /// </summary>
        void CalcPipeCoefficientHeating()
        {
            //「配管長さ」プロパティ及び「位置が異なる指定階との上下高さ差」プロパティの値を使用して配管係数（暖房）を計算する。
            //値が変化せず、「室内機器系列」プロパティで指定された情報によって上下どちらを満たしているかが変化する
            OutdoorPipeHeating = AcCoefficientLogic.GetPipeCoefficientHeating(StabroNumber, OutdoorPipeLength, OutdoorHeightDifference);
        }

        /// <summary>
        /// 室外温度係数（冷却）を計算する。
        /// <remarks>室外条件と systemSymbol の値を使用して室外温度係数（冷却）を計算する。</remarks>
        /// </summary>
        void CalcOutdoorTempCoefficientCooling(Boolean isGHPCalc)
        {
            //S毎の計算に変更する
            if (System.SystemLoad != null)
            {
                // The MaxTimeType of the load's OutdoorAirCoolingTime chooses which time's entry
                // is read from the building's outdoor condition. Without SystemLoad the method
                // does nothing, and OutdoorTempCooling keeps its previous value.
                TimeTypes maxTimeType = System.SystemLoad.LoadValue.OutdoorAirCoolingTime.MaxTimeType;
                // Reads Project.Current, not the project passed to Calculation.
                AirTemperature outdoorCondition = Project.Current.BuildingInfo.OutdoorCondition.GetValue(maxTimeType);

                //「室外条件」プロパティの冷房時間最大時の設定値  と GHP計算なら「GHP寒冷地」、それ以外は「「ビル用マルチ」を使って値を取得する
                OutdoorTempCooling = AcCoefficientLogic.GetOutdoorTempCoefficientCooling(StabroNumber, outdoorCondition, isGHPCalc);
            }
        }

        /// <summary>
        /// 室外温度係数（加熱）を計算する。
        /// <remarks>室外条件の値を使用して室外温度係数（加熱）を計算する。</remarks>
        /// </summary>
        void CalcOutdoorTempCoefficientHeating(Boolean isGHPCalc)
        {
            //ビルあたり2つしか保持できないので、取得出来ない場合があります。
            AirTemperature outdoorCondition = Project.Current.BuildingInfo.OutdoorCondition?.Heating;

            //「室外条件」プロパティの設定値と GHP計算なら「GHP寒冷地」、それ以外は「ビル用マルチ」を使って値を取得する。
            OutdoorTempHeating = AcCoefficientLogic.GetOutdoorTempCoefficientHeating(StabroNumber, outdoorCondition, isGHPCalc);
        }

        /// <summary>
        /// 室内温度係数（冷却）を計算する。
        /// <remarks>室内条件の値を使用して室内温度係数（冷却）を計算する。</remarks>
        /// </summary>
        void CalcIndoorTempCoefficientCooling(Boolean isGHPCalc)
        {
            // When no indoor condition is found, null is passed to the lookup instead of skipping
            // the call, so the coefficient is still reassigned.
            AirTemperature airTemperature = IndoorCondition?.Summer;

            //「室内条件」プロパティの設定値と GHP計算なら「GHP寒冷地」、それ以外は「ビル用マルチ」を使って値を取得する。
            IndoorTempCooling = AcCoefficientLogic.GetIndoorTempCoefficientCooling(StabroNumber, airTemperature, isGHPCalc);
        }

        /// <summary>
        /// 室内温度係数（加熱）を計算する。
        /// <remarks>室内条件の値を使用して室内温度係数（加熱）を計算する。</remarks>
        /// </summary>
        void CalcIndoorTempCoefficientHeating(Boolean isGHPCalc)
        {
            // Same as the cooling case, but with the winter condition.
            AirTemperature airTemperature = IndoorCondition?.Winter;

            //「室内条件」プロパティの設定値と GHP計算なら「GHP寒冷地」、それ以外は「ビル用マルチ」を使って値を取得する。
            IndoorTempHeating = AcCoefficientLogic.GetIndoorTempCoefficientHeating(StabroNumber, airTemperature, isGHPCalc);
        }

        #region 計算

        /// <summary>
        /// 計算する。
        /// </summary>
        /// <param name="project">物件情報</param>
        public void Calculation(Project project)
        {
            //3.外気設置場所との高低差(2)高低差計算係数
            // 外気設置場所との高低差を直接入力でない場合
            if (!this.IsOutdoorHeightDifferenceDirectInput)
            {
                // 空調分析表の「№」欄をもとにして、各行の「外気設置場所との高低差」欄に値を表示する。
                this.OutdoorHeightDifference = GetOutdoorHeightDifference(project);
            }

            //配管係数（入力/計算）
            // 配管係数を直接入力でない場合
            if (!this.IsPipeCoefficientDirectInput)
            {
                // Runs after the height difference update above because both pipe coefficients
                // read OutdoorHeightDifference; reversing the order would compute them from the
                // previous height.
                this.CalcPipeCoefficientCooling();
                this.CalcPipeCoefficientHeating();
            }

            //室外温度係数（入力/計算)
            // GHPの場合は合併計算できないので室外温度係数の最大値算出の場合はGHP：GHP寒冷地を選ぶ。
            Boolean isGHPCalc = false;
            // isGHPCalc is true only when an outdoor unit selection exists and its group's
            // category is GHPユニット; all four temperature coefficient calls share it.
            if(System.OutdoorSelectionInfo!=null && System.OutdoorSelectionInfo.Group.EqCategoryCode == EqCategoryCodes.GHPユニット)
            {
                isGHPCalc = true;
            }

            // 外気温度係数を直接入力でない場合
            if (!this.IsOutdoorTempCoefficientDirectInput)
            {
                // Each direct-input flag is checked on its own, so manual outdoor coefficients can
                // coexist with calculated indoor ones, for example.
                this.CalcOutdoorTempCoefficientCooling(isGHPCalc);
                this.CalcOutdoorTempCoefficientHeating(isGHPCalc);
            }

            //室内温度係数（入力/計算）
            // 室内条件を使用して値を設定する。
            if (!this.IsIndoorTempCoefficientDirectInput)
            {
                // Indoor coefficients come from IndoorCondition, which resolves through
                // Project.Current rather than the project parameter.
                this.CalcIndoorTempCoefficientCooling(isGHPCalc);
                this.CalcIndoorTempCoefficientHeating(isGHPCalc);
            }
        }
        #endregion

        /// <summary>
        /// キャッシュをクリアする。
        /// </summary>
        public void ClearCache()
        {
        }

        /// <summary>
        /// 配管長さ既定値を取得する。
        /// </summary>
        /// <param name="eqCategoryCode"></param>
        public static Decimal? GetDefaultPipeLength(EqCategoryCodes eqCategoryCode)
        {
            Decimal? result = null;

            // The package-type check runs first, so any code it accepts never reaches the two
            // explicit comparisons. Both remaining categories share the DefaultPipeLengthMulti
            // key, and every call passes 50 alongside its key.
            if (ApplianceGroup.IsPackageType(eqCategoryCode))
            {
                result = AppConfig.Current.GetValue("DefaultPipeLengthPackage", 50m);
            }
            else if (eqCategoryCode == EqCategoryCodes.PAC室外機)
            {
                result = AppConfig.Current.GetValue("DefaultPipeLengthMulti", 50m);
            }
            else if (eqCategoryCode == EqCategoryCodes.GHPユニット)
            {
                result = AppConfig.Current.GetValue("DefaultPipeLengthMulti", 50m);
            }

            // Stays null for any other category, meaning no default pipe length is offered.
            return result;
        }
    }
}
