/*
 * Wraps one row of the ventilation appliance selection grid. As told by DataType, the row is a
 * room, a natural duct, an in-room exhaust duct, an appliance on a duct, or a hand-entered
 * appliance. It holds no values of its own beyond the row kind, the first-row flag and the
 * special-ventilation flag. Every column property reads through to the VRoom, the VDuct, or the
 * RoomApplianceInfo's ApplianceInfo and Spec, and most setters write straight back into those
 * model objects. Which of these references are set depends on the row kind, so getters use
 * null-conditional chains and answer null, false or a fixed text when a piece is absent. The
 * grid's InitDic binds each column to one of these properties by name.
 */
using System;
using BelnedexFw.Common;
using Belnedex.Seacd.Model;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.ViewModel
{
    public partial class VSelectionApplianceGridViewModel
    {
        /// <summary>
         /// 換気機器選定Gridアイテムクラスです。
         /// </summary>
        public class VSelectionAppliance
        {
            /// <summary>
            /// This is the room the row belongs to. The getters tolerate null here and then return
            /// null or Guid.Empty.
            /// </summary>
            private readonly VRoom vRoom;

            /// <summary>
            /// コンストラクタです。室番号や案件名を取得する目的はここで。
            /// </summary>
            public VSelectionAppliance(DataTypes dataType, VRoom vRoom) : this(dataType, vRoom, true, default(VDuct), default(RoomApplianceInfo)) { }
            /// <summary>
            /// コンストラクタです。室番号や案件名を取得する目的はここで。
            /// </summary>
            public VSelectionAppliance(DataTypes dataType, VRoom vRoom, bool isRoomDisplayed, VDuct duct, RoomApplianceInfo roomApplianceInfo)
            {
                // The two-argument constructor forwards here with isRoomDisplayed true and a null
                // duct and appliance info. Room-only rows are built that way.
                this.DataType = dataType;
                this.vRoom = vRoom;
                // 識別確認「子ダクト」をみて特殊換気室かどうか判定する。
                if (vRoom != null && vRoom.IsChild)
                {
                    // A child VRoom marks a special-ventilation row. The flag is fixed at
                    // construction and drives the name text, column visibility and locking.
                    this.IsSpecialVentilation = true;
                }
                this.Duct = duct;
                this.RoomApplianceInfo = roomApplianceInfo;
                // The grid passes true here only for the first row a room contributes, so it can
                // blank and lock the room columns on the rows after it.
                this.IsRoomDisplayed = isRoomDisplayed;
            }

            /// <summary>
            /// レコードの種別を取得します。
            /// </summary>
            public DataTypes DataType { get; }


            /// <summary>
            /// 自然給排気アイテムかどうか取得します。
            /// </summary>
            public bool IsNaturalDuct
            {
                get { return this.DataType == DataTypes.自然換気; }
            }

            /// <summary>
            /// 室内排気ダクトアイテムかどうか取得します。
            /// </summary>
            public bool IsFromExDuct
            {
                get { return this.DataType == DataTypes.室内排気; }
            }

            /// <summary>
            /// 室UIDを取得します。
            /// </summary>
            public Guid RoomUid
            {
                get
                {
                    if (this.vRoom == null)
                    {
                        // Rows without a room report Guid.Empty.
                        return Guid.Empty;
                    }
                    return this.vRoom.Uid;
                }
            }

            /// <summary>
            /// スペースレコードを表示するかどうかを取得します。
            /// </summary>
            public bool IsRoomDisplayed { get; }

            /// <summary>
            /// 換気室情報_階名称を取得します。
            /// </summary>
            public string FloorName
            {
                get
                {
                    // Room-side columns read through VRoom.Room. A null link anywhere in the chain
                    // yields null, which shows as an empty cell.
                    return this.vRoom?.Room?.Floor?.Name;
                }
            }

            /// <summary>
            /// 換気室情報_室番号を取得します。
            /// </summary>
            public string Number
            {
                get
                {
                    return this.vRoom?.Room?.Number;
                }
            }

            /// <summary>
            /// 換気室情報_室名称を取得します。
            /// </summary>
            public string Name
            {
                get
                {
                    // 特殊換気
                    if (this.IsSpecialVentilation)
                    {
                        // Special-ventilation rows show this fixed label in place of the room
                        // name. IsValueVisible keeps this column visible for them while it hides
                        // most other room columns.
                        return "(特殊換気)";
                    }

                    return this.vRoom?.Room?.Name;
                }
            }

            /// <summary>
            /// 換気室情報_室面積を取得します。
            /// </summary>
            public decimal? Area
            {
                get
                {
                    // Area and Volume come from the room and are read-only here; the grid formats
                    // them with two decimals and one decimal.
                    return this.vRoom?.Room?.Area;
                }
            }

            /// <summary>
            /// 換気室情報_室容積を取得します。
            /// </summary>
            public decimal? Volume
            {
                get
                {
                    return this.vRoom?.Room?.Volume;
                }
            }

            /// <summary>
            /// 換気.必要換気量_計画値を取得します。
            /// </summary>
            public decimal? NecessaryVentilationVolume
            {
                get
                {
                    // Reads the room's planned required ventilation volume, or null when the room
                    // has no ventilation data.
                    return this.vRoom?.Room?.Ventilation?.NecessaryVentilationVolume;
                }
            }
            /// <summary>
            /// 識別確認「子ダクト」をみて特殊換気室かどうか判定して、結果を置くところです。
            /// </summary>
            public bool IsSpecialVentilation { get; }

            /// <summary>
            /// 換気特殊換気設置場所を取得します。
            /// </summary>
            // 換気特殊換気設置場所
            public string Location
            {
                get
                {
                    return this.vRoom?.Room?.Ventilation?.SpecialVentilationLocation;
                }
                set
                {
                    // The setter writes straight into the room's ventilation data, so an edit in
                    // the grid changes the project model at once. vRoom, Room and Ventilation must
                    // all be present.
                    this.vRoom.Room.Ventilation.SpecialVentilationLocation = value;
                }
            }

            /// <summary>
            /// 換気特殊換気必要換気量を取得します。
            /// </summary>
            public decimal? SpecialVentilationVolume
            {
                get
                {
                    return this.vRoom?.Room?.Ventilation?.SpecialVentilationValue;
                }
                set
                {
                    // Writes through to the room's special ventilation value. Like Location, it
                    // needs the whole vRoom chain.
                    this.vRoom.Room.Ventilation.SpecialVentilationValue = value;
                }
            }

            /// <summary>
            /// 換気設計換気量を取得します。
            /// </summary>
            // 換気設計換気量
            public decimal? DesigningVentilationVolume
            {
                get
                {
                    // This value comes from VRoom itself rather than from its Room.
                    return this.vRoom?.DesigningVentilationVolume;
                }
            }

            /// <summary>
            /// シックハウス非居室を取得、設定します。
            /// </summary>
            public bool? IsNonLiving
            {
                get
                {
                    // A row without a room or Room reads null, and the grid then shows an empty
                    // checkbox cell.
                    return this.vRoom?.Room?.IsNonLiving;
                }
                set
                {
                    // A null from the grid is stored as false, so the room always receives a
                    // definite bool.
                    this.vRoom.Room.IsNonLiving = value.GetValueOrDefault();
                }
            }

            /// <summary>
            /// シックハウス換気回数を取得、設定します。
            /// </summary>
            public decimal? SickHouseVentilationCount
            {
                get
                {
                    // 【非居室】がTrueの場合はnullを返す
                    if (this.IsNonLiving.GetValueOrDefault())
                    {
                        // Non-living rooms blank this column, and IsLocked also locks it for them.
                        return null;
                    }

                    return this.vRoom?.Room?.Ventilation?.SickHouseVentilationCount;
                }
                set
                {
                    // The input is passed to MathUtilities.RoundDown with one decimal place.
                    // Adding 0.0M gives the decimal a scale of at least one, so a whole number
                    // such as 5 is kept as 5.0.
                    var st1 = MathUtilities.RoundDown(value, 1) + 0.0M;
                    decimal? result = st1;
                    // The range check uses the raw input, not the rounded value. For example, 150
                    // is stored as 99.9 and -2 as 0.0; anything in between keeps the rounded
                    // value.
                    if (value > 99.9M)
                    {
                        result = 99.9M; // 最大値
                    }
                    else if (value < 0.0M)
                    {
                        result = 0.0M; // 最小値
                    }

                    // Like the other room setters, this needs vRoom.Room.Ventilation to exist.
                    this.vRoom.Room.Ventilation.SickHouseVentilationCount = result;
                }
            }

            /// <summary>
            /// シックハウス換気量計画値を取得、設定します。
            /// </summary>
            public decimal? SickHouseVentilationVolume
            {
                get
                {
                    // 【非居室】がTrueの場合はnullを返す
                    if (this.IsNonLiving.GetValueOrDefault())
                    {
                        return null;
                    }

                    // Non-living rooms show no sick-house volume. Other rooms read the value
                    // stored in their ventilation data, which this row never writes.
                    return this.vRoom?.Room?.Ventilation?.SickHouseVentilationVolume;
                }
            }

            /// <summary>
            /// シックハウス判定を取得、設定します。
            /// </summary>
            public string SickHouseJudge
            {
                get
                {
                    // Null is returned for non-living rooms and for rooms without ventilation
                    // data.
                    string result = null;

                    // 【非居室】がTrueの場合はnullを返す
                    if (!this.IsNonLiving.GetValueOrDefault())
                    {
                        if (this.vRoom?.Room?.Ventilation != null)
                        {
                            // The judgment flag is shown as ○ when true and × when false.
                            result = this.vRoom.Room.Ventilation.IsSickHouseJudge ? "○" : "×";
                        }
                    }

                    return result;
                }
            }

            /// <summary>
            /// 換気機器のダクトを取得.設定します。
            /// </summary>
            public VDuct Duct { get; }

            // 換気機器設計書作成用
            /// <summary>
            /// 選定機器情報を取得.設定します。
            /// </summary>
            public RoomApplianceInfo RoomApplianceInfo { get; }

            /// <summary>
            /// 換気設計風量_給気を指定します。
            /// </summary>
            public decimal? DesigningSupplyAirVolume
            {
                get
                {
                    // The three designing values are read-only and come from the appliance spec.
                    // Room rows and duct rows have no ApplianceInfo, so they show these values
                    // blank.
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.換気_設計風量_給気);
                }
            }

            /// <summary>
            /// 換気設計風量_排気を指定します。
            /// </summary>
            public decimal? DesigningExhaustAirVolume
            {
                get
                {
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.換気_設計風量_排気);
                }
            }

            /// <summary>
            /// 換気設計機外静圧を指定します。
            /// </summary>
            public decimal? DesigningStaticPressureResult
            {
                get
                {
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.換気_設計機外静圧);
                }
            }

            /// <summary>
            /// 換気設置場所を指定します。
            /// </summary>
            public string VApplianceLocation
            {
                get
                {
                    // The location is derived from the current project and the appliance info,
                    // which may be null, and is shown through ToString. A null location leaves the
                    // cell blank.
                    var location = ApplianceLocation.GetApplianceLocation(Belnedex.Seacd.Model.Project.Current, this.RoomApplianceInfo?.ApplianceInfo);
                    if (location == null)
                    {
                        return null;
                    }
                    return location.ToString();
                }
            }
            /// <summary>
            /// 換気機器番号を取得設定します。
            /// </summary>
            public string MachineNumber
            {
                get
                {
                    // The machine number lives on ApplianceInfo itself, not in its spec. ToString
                    // appends it after the room text.
                    return this.RoomApplianceInfo?.ApplianceInfo?.Number;
                }
                set
                {
                    // Rows without an ApplianceInfo ignore edits to the number.
                    if (this.RoomApplianceInfo?.ApplianceInfo != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Number = value;
                    }
                }
            }

            /// <summary>
            /// 換気区分を取得設定します。
            /// </summary>
            public string Classification
            {
                get
                {
                    // Later checks override earlier ones. A natural duct gives 自然給気 or 自然排気 from
                    // Duct.IsSupply, and an in-room exhaust row gives 給気. A present spec replaces
                    // either with its stored 共通_区分. The grid builds duct rows with a null
                    // RoomApplianceInfo, so the spec branch never applies to them.
                    string result = null;
                    if (this.IsNaturalDuct)
                    {
                        result = this.Duct.IsSupply ? "自然給気" : "自然排気";
                    }
                    if (this.IsFromExDuct)
                    {
                        result = "給気";
                    }
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        result = this.RoomApplianceInfo.ApplianceInfo.Spec.GetStringValue(ApplianceSpecItemKeys.共通_区分);
                    }
                    return result;
                }
                set
                {
                    // Only rows with a spec store the value; writes on all other rows are dropped.
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.共通_区分, value);
                    }
                }
            }

            /// <summary>
            /// ボタン(Viewで無いと、使われない)を取得します。
            /// </summary>
            public object Button
            {
                get
                {
                    // This always returns null. The 機器変更 column is bound to it in InitDic and has
                    // no data of its own.
                    return null;
                }
            }

            /// <summary>
            /// チェックボックス直接入力を取得します。
            /// </summary>
            public bool IsDirectInput
            {
                get
                {
                    // Example: a row whose selection info is not maker data reads true even when
                    // ApplianceInfo.IsDirectInput is false. A maker-data row reads that flag, and
                    // a row with no RoomApplianceInfo reads false.
                    var isDirectInput = this.RoomApplianceInfo?.ApplianceInfo?.IsDirectInput ?? false;

                    // 選択肢が見つからない場合は直接入力
                    if (this.RoomApplianceInfo != null && !this.RoomApplianceInfo.SelectionInfo.IsMakerData)
                    {
                        return true;
                    }

                    return isDirectInput;
                }
                set
                {
                    // Only maker-data rows accept the change. True sets the auto-selection target
                    // to 手動. False sets it to None and also sets IsVApplianceSelecion. Rows that
                    // are not maker data ignore the write, which matches the lock IsLocked puts on
                    // their checkbox.
                    if (this.RoomApplianceInfo != null && this.RoomApplianceInfo.SelectionInfo.IsMakerData)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.AutoSelectionTarget = value ? ModelConstants.AutoSelectionTargets.手動 : ModelConstants.AutoSelectionTargets.None;
                        if (value == false)
                        {
                            this.RoomApplianceInfo.IsVApplianceSelecion = true;
                        }
                    }
                }
            }

            /// <summary>
            /// 換気型式を取得設定します。
            /// </summary>
            public string Model
            {
                get
                {
                    // Model maps to the 共通_型名 spec key. The grid's search, replace and replacement
                    // count all work on this value.
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.共通_型名);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.共通_型名, value);
                    }
                }
            }

            /// <summary>
            /// 換気参考型式を取得設定します。
            /// </summary>
            public string ModelNumber
            {
                get
                {
                    // The reference model number maps to 共通_型番. Registering a user appliance
                    // compares this key to find duplicates.
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.共通_型番);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.共通_型番, value);
                    }
                }
            }

            /// <summary>
            /// 換気番手を取得設定します。
            /// </summary>
            public string FanNumber
            {
                get
                {
                    // FanNumber reads and writes the 換気_番手 spec key, and is blank on rows without
                    // a spec.
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.換気_番手);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_番手, value);
                    }
                }
            }

            /// <summary>
            /// 換気機器台数を取得設定します。
            /// </summary>
            public decimal? MachineCount
            {
                get
                {
                    // Both steps are null-conditional, so a row with RoomApplianceInfo but no
                    // ApplianceInfo gives null here.
                    return this.RoomApplianceInfo?.ApplianceInfo?.Count;
                }
                set
                {
                    if (this.RoomApplianceInfo.ApplianceInfo != null)
                    {
                        // The count is stored on ApplianceInfo, not in the spec.
                        this.RoomApplianceInfo.ApplianceInfo.Count = value;
                    }
                }
            }

            /// <summary>
            /// 風量_給気を指定します。
            /// </summary>
            public decimal? SupplyAirVolume
            {
                get
                {
                    decimal? result = null;

                    // Supply volume comes from the duct's base room connection for natural supply
                    // ducts and for in-room exhaust ducts. Every other row reads 換気_最大風量_給気 from
                    // the spec. A natural exhaust duct row therefore falls to the spec branch and,
                    // having no RoomApplianceInfo, shows blank.
                    if (this.IsNaturalDuct && this.Duct.IsSupply)
                    {
                        result = this.Duct.BaseRoomConnection.AirVolume;
                    }
                    else if (this.IsFromExDuct)
                    {
                        result = this.Duct.BaseRoomConnection.AirVolume;
                    }
                    else
                    {
                        result = this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.換気_最大風量_給気);
                    }

                    return result;
                }
                set
                {
                    // Rows built on a natural or in-room exhaust duct ignore edits, because their
                    // volume comes from the duct connection.
                    if (!this.IsNaturalDuct && !this.IsFromExDuct)
                    {
                        if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                        {
                            if (this.DataType == DataTypes.換気機器)
                            {
                                // Selected appliances pass the value to Spec.SetAirVolume together
                                // with their system's AirSectionType. Hand-entered appliances
                                // write the maximum supply key directly.
                                this.RoomApplianceInfo.ApplianceInfo.Spec.SetAirVolume(this.RoomApplianceInfo.VSystem.AirSectionType, value);
                            }
                            else if (this.DataType == DataTypes.手入力機器)
                            {
                                this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_最大風量_給気, value);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// 風量_排気を指定します。
            /// </summary>
            public decimal? ExhaustAirVolume
            {
                get
                {
                    decimal? result = null;

                    // Natural exhaust ducts read the duct connection, and in-room exhaust rows
                    // show nothing. All other rows read 換気_最大風量_排気 from the spec.
                    if (this.IsNaturalDuct && this.Duct.IsExhaust)
                    {
                        result = this.Duct.BaseRoomConnection.AirVolume;
                    }
                    // 室内排気ダクトの場合は排気風量を表示しない
                    else if (!this.IsFromExDuct)
                    {
                        result = this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.換気_最大風量_排気);
                    }

                    return result;
                }
                set
                {
                    if (this.DataType == DataTypes.換気機器)
                    {
                        // This is the same SetAirVolume call as in the supply setter, keyed by the
                        // system's AirSectionType. Hand-entered rows write the maximum exhaust key
                        // instead.
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetAirVolume(this.RoomApplianceInfo.VSystem.AirSectionType, value);
                    }
                    else if (this.DataType == DataTypes.手入力機器)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_最大風量_排気, value);
                    }
                }
            }

            /// <summary>
            /// 換気機外静圧を指定します。
            /// </summary>
            public decimal? StaticPressureResult
            {
                get
                {
                    // The upper static-pressure key is read and written. The numeric properties
                    // below follow the same pattern: a spec read that gives null without a spec,
                    // and a write that is skipped without one.
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.換気_機外静圧_上限);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_機外静圧_上限, value);
                    }
                }
            }

            /// <summary>
            /// 換気 外気負荷処理能力_冷房を指定します。
            /// </summary>
            public decimal? CoolingCapacity
            {
                get
                {
                    // Both outside-air capacities are editable only for IsOAA groups, as decided
                    // in the cell view.
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.換気_外気負荷処理能力_冷房);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_外気負荷処理能力_冷房, value);
                    }
                }
            }

            /// <summary>
            /// 換気 外気負荷処理能力_暖房を指定します。
            /// </summary>
            public decimal? HeatingCapacity
            {
                get
                {
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.換気_外気負荷処理能力_暖房);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_外気負荷処理能力_暖房, value);
                    }
                }
            }

            /// <summary>
            /// 換気 エンタルピ交換効率_冷房を指定します。
            /// </summary>
            public decimal? CoolingEnthalpyExchangeEfficiency
            {
                get
                {
                    // The efficiency columns read the maximum values from the spec. The cell view
                    // keeps them editable only for IsHEX groups.
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.換気_冷房エンタルピ交換効率_最大);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_冷房エンタルピ交換効率_最大, value);
                    }
                }
            }

            /// <summary>
            /// 換気 エンタルピ交換効率_暖房を指定します。
            /// </summary>
            public decimal? HeatingEnthalpyExchangeEfficiency
            {
                get
                {
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.換気_暖房エンタルピ交換効率_最大);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_暖房エンタルピ交換効率_最大, value);
                    }
                }
            }

            /// <summary>
            /// 換気 温度交換効率を指定します。
            /// </summary>
            public decimal? TemperatureExchangeEfficiency
            {
                get
                {
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.換気_温度交換効率_最大);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_温度交換効率_最大, value);
                    }
                }
            }

            /// <summary>
            /// 換気 電動機出力を指定します。
            /// </summary>
            public decimal? MotorOutput
            {
                get
                {
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.換気_電動機出力);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_電動機出力, value);
                    }
                }
            }

            /// <summary>
            /// 換気 消費電力_Wを指定します。
            /// </summary>
            public decimal? PowerConsumptionFan
            {
                get
                {
                    // The fan's maximum power consumption in W is read from the spec. The grid
                    // shows it with no decimals.
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.換気_最大消費電力_W);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_最大消費電力_W, value);
                    }
                }
            }

            /// <summary>
            /// 換気 電源 相を指定します。
            /// </summary>
            public decimal? Phase
            {
                get
                {
                    // Phase and voltage are the last columns of the 型式 to 電源_電圧 range, which is
                    // locked on maker-data rows that are not direct input.
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.共通_電源_相);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.共通_電源_相, value);
                    }
                }
            }

            /// <summary>
            /// 換気 電源 電圧を指定します。
            /// </summary>
            public decimal? Voltage
            {
                get
                {
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.共通_電源_電圧);

                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.共通_電源_電圧, value);
                    }
                }
            }

            /// <summary>
            /// 換気 制御　高効率電動機を指定します。
            /// </summary>
            public bool IsHighEfficiencyElectricMotor
            {
                get
                {
                    // Flag columns read false rather than null when there is no spec, so rows
                    // without an appliance show an unchecked box.
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec == null)
                    {
                        return false;
                    }

                    return this.RoomApplianceInfo.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.換気_高効率電動機);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_高効率電動機, value);
                    }
                }
            }

            /// <summary>
            /// 換気 制御　インバーターを指定します。
            /// </summary>
            public bool IsInverter
            {
                get
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec == null)
                    {
                        return false;
                    }
                    return this.RoomApplianceInfo.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.換気_インバーター);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_インバーター, value);
                    }
                }
            }

            /// <summary>
            /// 換気 制御 送風量制御_CO_CO2濃度を指定します。
            /// </summary>
            public bool IsControlAirVolumeConcentration
            {
                get
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec == null)
                    {
                        return false;
                    }
                    return this.RoomApplianceInfo.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.換気_送風量制御_CO_CO2濃度);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_送風量制御_CO_CO2濃度, value);
                    }
                }
            }

            /// <summary>
            /// 換気 制御 送風量制御_温度を指定します。
            /// </summary>
            public bool IsControlAirVolumeTemperature
            {
                get
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec == null)
                    {
                        return false;
                    }
                    return this.RoomApplianceInfo.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.換気_送風量制御_温度);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_送風量制御_温度, value);
                    }
                }
            }

            /// <summary>
            /// 換気 制御　24H換気を指定します。
            /// </summary>
            public bool IsVentilate24Hour
            {
                get
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec == null)
                    {
                        return false;
                    }
                    return this.RoomApplianceInfo.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.換気_24時間換気);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_24時間換気, value);
                    }
                }
            }

            /// <summary>
            /// 換気 非常用電源(仕様)の有無を指定します。
            /// </summary>
            public bool IsEmergencyPowerSupply
            {
                get
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec == null)
                    {
                        return false;
                    }
                    return this.RoomApplianceInfo.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.共通_非常用電源有無);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.共通_非常用電源有無, value);
                    }
                }
            }

            /// <summary>
            /// 換気 始動方式を指定します。
            /// </summary>
            public string StartingMethod
            {
                get
                {
                    // The starting method is plain text stored under 換気_始動方式 in the spec.
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.換気_始動方式);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        // Empty text is stored as null. Other text passes through
                        // StringUtilities.Substring from index 0 with length 255 before it is
                        // stored. The same rule applies to installation method, vibration
                        // isolation and filter, but not to linkage or remark.
                        var setValue = !string.IsNullOrEmpty(value) ? StringUtilities.Substring(value, 0, 255) : null;
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_始動方式, setValue);
                    }
                }
            }

            /// <summary>
            /// 換気 据付方式を指定します。
            /// </summary>
            public string InstallationMethod
            {
                get
                {
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.換気_据付方式);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        var setValue = !string.IsNullOrEmpty(value) ? StringUtilities.Substring(value, 0, 255) : null;
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_据付方式, setValue);
                    }
                }
            }

            /// <summary>
            /// 換気 付属品 防振種類を指定します。
            /// </summary>
            public string VibrationIsolation
            {
                get
                {
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.共通_防振種類);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        var setValue = !string.IsNullOrEmpty(value) ? StringUtilities.Substring(value, 0, 255) : null;
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.共通_防振種類, setValue);
                    }
                }
            }

            /// <summary>
            /// 「換気 付属品 フィルター種類	」を取得、設定します。
            /// </summary>
            public string Filter
            {
                get
                {
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.共通_フィルター種類);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        var setValue = !string.IsNullOrEmpty(value) ? StringUtilities.Substring(value, 0, 255) : null;
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.共通_フィルター種類, setValue);
                    }
                }
            }

            /// <summary>
            /// 「換気 連動」を取得、設定します。
            /// </summary>
            public string Linkage
            {
                get
                {
                    // Linkage and remark are stored exactly as entered, with no empty-to-null
                    // step.
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.換気_連動);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.換気_連動, value);
                    }
                }
            }

            /// <summary>
            /// 「備考」を取得、設定します。
            /// </summary>
            public string Remark
            {
                get
                {
                    return this.RoomApplianceInfo?.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.共通_備考);
                }
                set
                {
                    if (this.RoomApplianceInfo?.ApplianceInfo?.Spec != null)
                    {
                        this.RoomApplianceInfo.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.共通_備考, value);
                    }
                }
            }

            /// <summary>
            /// 室と機器番号を表す文字列を返します。
            /// </summary>
            /// <returns>室と機器番号を表す文字列。</returns>
            public override string ToString()
            {
                if (this.vRoom == null)
                {
                    return null;
                }
                // Example: a room whose ToString gives R1, with machine number EF-1, yields R1
                // EF-1. With a null number the result ends in a space, and rows without a room
                // return null.
                return this.vRoom.ToString() + " " + this.MachineNumber;
            }

            /// <summary>
            /// 名称選択選定行千項目種別を表します。
            /// </summary>
            public enum DataTypes
            {
                /// <summary>
                /// 室レコードです。
                /// </summary>
                室 = 0,

                /// <summary>
                /// 換気機器レコードです。
                /// </summary>
                換気機器 = 1,

                /// <summary>
                /// 手入力機器。
                /// </summary>
                手入力機器 = 2,

                /// <summary>
                /// 自然給排気ダクトです。
                /// </summary>
                自然換気 = 3,

                /// <summary>
                /// 室内排気ダクトです。
                /// </summary>
                室内排気 = 4,
            }
        }
    }
}
