/*
 * Holds one room's load values on top of LoadValue and computes its outdoor air load. Every
 * cooling or heating getter passes the base value through GetCoolingValue or GetHeatingValue.
 * Those return an empty read-only LoadTimeValue or null when the room is not air-conditioned or
 * its calculation type excludes that mode. Calculation first runs CalcOutdoorLoad, which does
 * three things: it derives supply-air enthalpy (hsa) per time type, turns it into a cooling load
 * and a single heating load, and splits cooling into SH and LH. CalcTotalLoad follows. Room must
 * be assigned before any filtered getter is read, and isNoCalculation is set only while
 * deserialization runs.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室負荷値(パネル照明や色々な一定値を入れた最上流室負荷値)
    /// </summary>
    [DataContract]
    public class RoomLoad : LoadValue
    {
        /// <summary>
        /// Is true only between OnDeserializing and OnDeserialized. While true, CalcOutdoorLoad
        /// skips recomputing the total outdoor cooling and heating values but still performs the
        /// SH/LH split.
        /// </summary>
        private bool isNoCalculation = false;

        /// <summary>
        /// 簡易条件計算用の単位冷房負荷
        /// </summary>
        private decimal? simpleUnitCooling;
        /// <summary>
        /// 簡易条件計算用の単位暖房負荷
        /// </summary>
        private decimal? simpleUnitHeating;

        /// <summary>
        /// Routes through Initialize with a default StreamingContext, so construction and
        /// deserialization share one setup path. DataContract deserialization does not run
        /// constructors.
        /// </summary>
        public RoomLoad()
        {
            Initialize(new StreamingContext());
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="context">コンテキスト</param>
        private void Initialize(StreamingContext context)
        {
        }

        /// <summary>
        /// デシリアライズ時のコールバック
        /// </summary>
        /// <param name="context">コンテキスト</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Asks the plugin manager whether the named operation can execute and keeps the answer
            // for the rest of this deserialization pass.
            isNoCalculation = BelnedexFw.Common.PluginManager.Current.CallCanExecute("IsNoCalculationDeserializing");
            Initialize(context);
        }

        /// <summary>
        /// デシリアライズ終了時の処理
        /// </summary>
        /// <param name="context">コンテキスト</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Cleared once deserialization ends, so later CalcOutdoorLoad calls compute normally
            // again.
            isNoCalculation = false;
        }

        /// <summary>
        /// 室
        /// </summary>
        internal Room Room { private get; set; }

        /// <summary>
        /// 室外条件
        /// </summary>
        private OutdoorConditionMaster OutdoorCondition
        {
            // Read from Project.Current on every access, independent of the project argument
            // passed to Calculation or CalcOutdoorLoad.
            get { return Project.Current.BuildingInfo.OutdoorCondition; }
        }

        /// <summary>
        /// 室内条件
        /// </summary>
        private RoomIndoorCondition IndoorCondition
        {
            // Summer is used for the cooling calculations and Winter for heating.
            get { return Room.IndoorCondition; }
        }

        /// <summary>
        /// 室内冷房SH時刻別（W/㎡）
        /// </summary>
        public override LoadTimeValue IndoorCoolingSHTime
        {
            get
            {
                // When the room does not compute cooling, callers get the shared empty read-only
                // instance instead of the stored values. The setter below still writes to the base
                // storage unfiltered.
                return RoomLoad.GetCoolingValue(Room, base.IndoorCoolingSHTime);
            }
            protected set
            {
                base.IndoorCoolingSHTime = value;
            }
        }

        /// <summary>
        /// 室内冷房LH時刻別（W/㎡）
        /// </summary>
        public override LoadTimeValue IndoorCoolingLHTime
        {
            get
            {
                return RoomLoad.GetCoolingValue(Room, base.IndoorCoolingLHTime);
            }
            protected set
            {
                base.IndoorCoolingLHTime = value;
            }
        }

        /// <summary>
        /// 室内暖房負荷（W/㎡）
        /// </summary>
        public override decimal? IndoorHeating
        {
            get
            {
                // Yields null when the room does not compute heating, even if a value is stored.
                return RoomLoad.GetHeatingValue(Room, base.IndoorHeating);
            }
            set
            {
                base.IndoorHeating = value;
            }
        }

        /// <summary>
        /// 外気冷房SH時刻別（W/㎡）
        /// </summary>
        public override LoadTimeValue OutdoorAirCoolingSHTime
        {
            get
            {
                return RoomLoad.GetCoolingValue(Room, base.OutdoorAirCoolingSHTime);
            }
            protected set
            {
                base.OutdoorAirCoolingSHTime = value;
            }
        }

        /// <summary>
        /// 外気冷房LH時刻別（W/㎡）
        /// </summary>
        public override LoadTimeValue OutdoorAirCoolingLHTime
        {
            get
            {
                return RoomLoad.GetCoolingValue(Room, base.OutdoorAirCoolingLHTime);
            }
            protected set
            {
                base.OutdoorAirCoolingLHTime = value;
            }
        }

        /// <summary>
        /// 外気冷房時刻別（W/㎡）
        /// </summary>
        public override LoadTimeValue OutdoorAirCoolingTime
        {
            get
            {
                return RoomLoad.GetCoolingValue(Room, base.OutdoorAirCoolingTime);
            }
            protected set
            {
                base.OutdoorAirCoolingTime = value;
            }
        }

        /// <summary>
        /// 室内冷房LH（旧形式の時刻別でない値。読みは最大時刻の値、書きは全時刻に同じ値）
        /// </summary>
        public decimal? IndoorCoolingLH
        {
            get
            {
                // Reads through the filtered IndoorCoolingLHTime, so a room without cooling
                // reports the empty instance's MaxValue rather than stored data.
                return IndoorCoolingLHTime?.MaxValue;
            }
            set
            {
                // The setter writes base storage directly, bypassing the cooling filter. Setting
                // 50 stores 50 for every TimeTypes value, so the getter then returns 50.
                foreach (ModelConstants.TimeTypes timeType in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
                {
                    base.IndoorCoolingLHTime.SetValue(timeType, value);
                }
            }
        }

        /// <summary>
        /// 外気冷房負荷（旧形式の時刻別でない値。読みは最大時刻の値、書きは全時刻に同じ値）
        /// </summary>
        public decimal? OutdoorAirCooling
        {
            get
            {
                // Same pattern as IndoorCoolingLH: reading goes through the filter, and writing
                // copies one value into every time slot of the base storage.
                return OutdoorAirCoolingTime?.MaxValue;
            }
            set
            {
                foreach (ModelConstants.TimeTypes timeType in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
                {
                    base.OutdoorAirCoolingTime.SetValue(timeType, value);
                }
            }
        }

        /// <summary>
        /// 換気量決定値（外気負荷の計算に使う室の設計換気量）
        /// </summary>
        public decimal? GetTotalDesigningVentilationVolume()
        {
            // Null-conditional chain, so a missing Room or Ventilation yields null rather than
            // throwing.
            return Room?.Ventilation?.DesigningVentilationVolume;
        }

        /// <summary>
        /// 外気暖房負荷（W/㎡）
        /// </summary>
        public override decimal? OutdoorAirHeating
        {
            get
            {
                return RoomLoad.GetHeatingValue(Room, base.OutdoorAirHeating);
            }
            set
            {
                base.OutdoorAirHeating = value;
            }
        }

        /// <summary>
        /// 簡易法室冷房
        /// </summary>
        [DataMember]
        public virtual decimal? SimpleUnitCooling
        {
            get
            {
                return RoomLoad.GetCoolingValue(Room, simpleUnitCooling);
            }
            set
            {
                // The same setter delegate serves as both undo and redo action. DoRecordServer
                // receives the new value and the current field value, and the field is assigned
                // through it rather than directly.
                Action<decimal?> undo = word => simpleUnitCooling = word;
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, simpleUnitCooling, undo, undo));
            }
        }

        /// <summary>
        /// 簡易法室暖房
        /// </summary>
        [DataMember]
        public virtual decimal? SimpleUnitHeating
        {
            get
            {
                return RoomLoad.GetHeatingValue(Room, simpleUnitHeating);
            }
            set
            {
                // Same record-server pattern as SimpleUnitCooling, for the heating field.
                Action<decimal?> undo = word => simpleUnitHeating = word;
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, simpleUnitHeating, undo, undo));
            }
        }

        /// <summary>
        /// 簡易法冷房室合計
        /// </summary>
        public override decimal? SimpleTotalCooling
        {
            get
            {
                // Uses the filtered unit value, so a room without cooling yields null, as does a
                // null Area. The product is passed to RoundUp with zero decimals.
                decimal? decValue = SimpleUnitCooling * Room.Area;
                decValue = MathUtilities.RoundUp(decValue, 0);
                return decValue;
            }
        }

        /// <summary>
        /// 簡易法暖房室合計
        /// </summary>
        public override decimal? SimpleTotalHeating
        {
            get
            {
                // Heating counterpart of SimpleTotalCooling, built from the filtered
                // SimpleUnitHeating and Room.Area.
                decimal? decValue = SimpleUnitHeating * Room.Area;
                decValue = MathUtilities.RoundUp(decValue, 0);
                return decValue;
            }
        }

        /// <summary>
        /// 時刻値最大値
        /// </summary>
        private static readonly decimal MaxLoadValue = 9999999m;

        /// <summary>
        /// 読み取り専用の空のLoadTimeValue
        /// </summary>
        private static readonly LoadTimeValue EmptyLoadTimeValue = new LoadTimeValue() { IsReadOnly = true, IsDoRecord = false };

        /// <summary>
        /// 空のLoadTimeValueを取得します。
        /// </summary>
        /// <returns>読み取り専用の空のLoadTimeValue。</returns>
        public static LoadTimeValue GetEmptyLoadTimeValue()
        {
            // One static instance is shared by every caller. It has IsReadOnly set and IsDoRecord
            // cleared.
            return EmptyLoadTimeValue;
        }

        /// <summary>
        /// 室の冷房負荷を算出するかどうかを取得します。
        /// </summary>
        /// <param name="room">室。</param>
        /// <returns>室の冷房負荷を算出するかどうか。</returns>
        public static bool IsLoadCooling(Room room)
        {
            // A room that is not air-conditioned never computes cooling, whatever its calculation
            // type.
            if (room.IsAirCondition == false)
            {
                return false;
            }
            // Only None and heating-only exclude cooling. Every other calculation type counts as
            // computing cooling.
            if (room.AirConditionCalcType == ModelConstants.AirConditionCalcTypes.None
                || room.AirConditionCalcType == ModelConstants.AirConditionCalcTypes.暖房負荷のみ)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 室の暖房負荷を算出するかどうかを取得します。
        /// </summary>
        /// <param name="room">室。</param>
        /// <returns>室の暖房負荷を算出するかどうか。</returns>
        public static bool IsLoadHeating(Room room)
        {
            if (room.IsAirCondition == false)
            {
                return false;
            }
            // Mirror of IsLoadCooling: None and cooling-only exclude heating.
            if (room.AirConditionCalcType == ModelConstants.AirConditionCalcTypes.None
                || room.AirConditionCalcType == ModelConstants.AirConditionCalcTypes.冷房負荷のみ)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 室の冷房負荷値を取得します。
        /// </summary>
        /// <param name="room">室。</param>
        /// <param name="value">冷房負荷値。</param>
        /// <returns>室の冷房負荷値。</returns>
        public static decimal? GetCoolingValue(Room room, decimal? value)
        {
            // Dereferences room through IsLoadCooling, so a null room throws here.
            if (IsLoadCooling(room) == false)
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// 室の冷房負荷値を取得します。
        /// </summary>
        /// <param name="room">室。</param>
        /// <param name="value">冷房負荷値。</param>
        /// <returns>室の冷房負荷値。</returns>
        public static LoadTimeValue GetCoolingValue(Room room, LoadTimeValue value)
        {
            if (IsLoadCooling(room) == false)
            {
                // Returns the shared empty instance rather than null, so property callers can
                // chain into it.
                return GetEmptyLoadTimeValue();
            }
            return value;
        }

        /// <summary>
        /// 室の暖房負荷値を取得します。
        /// </summary>
        /// <param name="room">室。</param>
        /// <param name="value">暖房負荷値。</param>
        /// <returns>室の暖房負荷値。</returns>
        public static decimal? GetHeatingValue(Room room, decimal? value)
        {
            // Uses the heating rule, so a cooling-only room gets null here.
            if (IsLoadHeating(room) == false)
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// 外気負荷計算(冷房負荷時刻別値)
        /// </summary>
        private void CalcOutdoorAirCoolingLoad()
        {
            foreach (ModelConstants.TimeTypes timeType in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
            {
                // For each time type, hsa comes from that hour's outdoor condition and the summer
                // indoor condition. The load then uses hsa against the summer indoor enthalpy.
                decimal? h_sa = CalcHsa(OutdoorCondition.GetValue(timeType), IndoorCondition.Summer, AcCoefficientLogic.AirCondition.冷房);
                decimal? hc = CalcOutdoorAirLoad(AcCoefficientLogic.AirCondition.冷房, h_sa, IndoorCondition.Summer.H);
                // Writes through the overridden getter, so the target is whatever GetCoolingValue
                // returns for this room.
                OutdoorAirCoolingTime.SetValue(timeType, hc);
            }
        }

        /// <summary>
        /// 外気負荷計算(冷房負荷SH/LH時刻別値)
        /// </summary>
        private void CalcOutdoorAirCoolingSHLHLoad()
        {
            foreach (ModelConstants.TimeTypes timeType in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
            {
                // Outdoor values vary per time type, while the indoor summer values are the same
                // for every slot.
                decimal? outdoorH = OutdoorCondition.GetValue(timeType).H;
                decimal? indoorH = IndoorCondition.Summer.H;
                decimal? outdoorDB = OutdoorCondition.GetValue(timeType).DB;
                decimal? indoorDB = IndoorCondition.Summer.DB;
                decimal? allCoolingValue = OutdoorAirCoolingTime.GetValue(timeType);
                decimal? shValue = null;
                {
                    // A null total leaves shValue null, so both SH and LH are stored as null for
                    // that time slot.
                    if (allCoolingValue != null)
                    {
                        decimal? denominator = outdoorH - indoorH;
                        // A zero or null enthalpy difference skips the division, and SH then comes
                        // from RoundUp of 0.
                        if ((denominator ?? 0m) != 0m)
                        {
                            decimal? numerator = allCoolingValue * (outdoorDB - indoorDB);
                            denominator = (outdoorH - indoorH);
                            // SH = total × (To − Ti) / (Ho − Hi). With total 300, To 34, Ti 26, Ho
                            // 84 and Hi 52, this gives 300 × 8 / 32 = 75 before rounding.
                            shValue = numerator / denominator;
                        }
                        shValue = MathUtilities.RoundUp(shValue ?? 0m, 0);
                    }
                }
                if (allCoolingValue != null && shValue != null)
                {
                    // Caps SH at the total so the LH derived below cannot go negative.
                    if (allCoolingValue < shValue)
                    {
                        shValue = allCoolingValue;
                    }
                }

                // 最大値チェック
                if ((shValue ?? 0m) > MaxLoadValue)
                {
                    // Clamps SH to the same ceiling used for outdoor loads.
                    shValue = MaxLoadValue;
                }
                // ゼロ下限チェック
                if ((shValue ?? 0m) < 0)
                {
                    // Negative SH, for example when outdoor dry bulb is below indoor, becomes 0,
                    // and the whole total goes to LH.
                    shValue = 0;
                }
                OutdoorAirCoolingSHTime.SetValue(timeType, shValue);
                // LH is the remainder, so SH + LH always equals the total. In the example above,
                // LH = 300 − 75 = 225.
                OutdoorAirCoolingLHTime.SetValue(timeType, allCoolingValue - shValue);
            }
        }

        /// <summary>
        /// 外気負荷計算(暖房負荷値)
        /// </summary>
        private void CalcOutdoorAirHeatingLoad()
        {
            // Heating yields one value rather than one per time type. It uses the outdoor heating
            // condition against winter indoor air.
            decimal? h_sa = CalcHsa(OutdoorCondition.Heating, IndoorCondition.Winter, AcCoefficientLogic.AirCondition.暖房);
            decimal? hc = CalcOutdoorAirLoad(AcCoefficientLogic.AirCondition.暖房, h_sa, IndoorCondition.Winter.H);
            OutdoorAirHeating = hc;
        }

        /// <summary>
        /// ｈｓａを算出する
        /// </summary>
        /// <param name="outdoorAirTemp">外気温</param>
        /// <param name="indoorAirTemp">室内温</param>
        /// <param name="airCondition">冷房か暖房か</param>
        /// <returns></returns>
        private decimal? CalcHsa(AirTemperature outdoorAirTemp, AirTemperature indoorAirTemp, AcCoefficientLogic.AirCondition airCondition)
        {
            // Total heat exchange takes precedence when either enthalpy efficiency is set. The
            // efficiency for the other mode then defaults to 0, which makes hsa equal the outdoor
            // enthalpy.
            decimal? hsa;
            // 換気経路 < 全熱交換入力の場合
            if (Room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency != null
                || Room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency != null)
            {
                decimal temperatureExchangeEfficiency = airCondition == AcCoefficientLogic.AirCondition.冷房
                    ? Room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency ?? 0m
                    : Room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency ?? 0m;
                hsa = CalcHsaFromTotalHeatExchanger(temperatureExchangeEfficiency, outdoorAirTemp, indoorAirTemp);
            }
            // 上記以外
            else
            {
                decimal temperatureExchangeEfficiency = airCondition == AcCoefficientLogic.AirCondition.冷房
                    ? Room.Ventilation.DesigningCoolingSensibleExchangeEfficiency ?? 0m
                    : Room.Ventilation.DesigningHeatingSensibleExchangeEfficiency ?? 0m;
                hsa = CalcHsaFromSensibleHeatExchanger(temperatureExchangeEfficiency, outdoorAirTemp, indoorAirTemp);
            }
            // Rounds hsa to one decimal before it is used in the load formula.
            hsa = MathUtilities.Round(hsa, 1);
            return hsa;
        }

        /// <summary>
        /// 全熱交換のhsaを算出
        /// </summary>
        /// <param name="enthalpyExchangeEfficiency">交換効率</param>
        /// <param name="outdoorAirTemp">外気温度</param>
        /// <param name="indoorAirTemp">室内気温度</param>
        /// <returns>hsa</returns>
        private decimal? CalcHsaFromTotalHeatExchanger(decimal? enthalpyExchangeEfficiency, AirTemperature outdoorAirTemp, AirTemperature indoorAirTemp)
        {
            decimal? hsa;
            // hsa = Ho − (Ho − Hi) × efficiency / 100. With Ho 84, Hi 52 and efficiency 60: 84 −
            // 19.2 = 64.8.
            decimal? numerator = outdoorAirTemp.H - indoorAirTemp.H;
            decimal? denominator = enthalpyExchangeEfficiency / 100;
            decimal? value2 = numerator * denominator;
            hsa = outdoorAirTemp.H - value2;
            return hsa;
        }

        /// <summary>
        /// 顕熱交換、Ｈｓａ算出（温度交換効率から、外気温度と内気温度を使用してＨｓａを算出する）
        /// General Expression
        /// Hsa = Ho ; if 交換効率 = 0
        /// Hsa = H(Tsa, Xo) ; if 交換効率 != 0
        /// 
        /// Tsa = To - (To - Ti) * 交換効率 / 100
        /// 
        /// Parameters
        /// Hsa    ：   Ｈｓａ
        /// Ho     ：   エンタルピー（外気）
        /// Tsa    ：   交換後温度
        /// </summary>
        /// <param name="temperatureExchangeEfficiency">交換効率</param>
        /// <param name="outdoorAirTemp">外気温度</param>
        /// <param name="indoorAirTemp">室内気温度</param>
        /// <returns>Hsa</returns>
        private decimal? CalcHsaFromSensibleHeatExchanger(decimal? temperatureExchangeEfficiency, AirTemperature outdoorAirTemp, AirTemperature indoorAirTemp)
        {
            // Efficiency 0 or null leaves hsa at the outdoor enthalpy without recomputation.
            decimal? hsa = outdoorAirTemp.H;
            if ((temperatureExchangeEfficiency ?? 0m) != 0)
            {
                // Tsa = To − (To − Ti) × efficiency / 100. With To 34, Ti 26 and efficiency 50,
                // Tsa is 30.
                decimal? diff = outdoorAirTemp.DB - ((outdoorAirTemp.DB - indoorAirTemp.DB) * (temperatureExchangeEfficiency / 100));
                // Enthalpy is recomputed from Tsa at the outdoor humidity ratio. A null Tsa or
                // humidity ratio is treated as 0.
                hsa = HeatCalc.GetAirH(diff ?? 0, outdoorAirTemp.X ?? 0);
            }
            return hsa;
        }

        /// <summary>
        /// 外気負荷を算出する
        /// </summary>
        /// <param name="airConditionType">冷房か暖房か</param>
        /// <param name="h_sa">hsa</param>
        /// <param name="h_i">h_i</param>
        /// <returns>外気負荷(kW)</returns>
        private decimal? CalcOutdoorAirLoad(AcCoefficientLogic.AirCondition airConditionType, decimal? h_sa, decimal? h_i)
        {
            decimal?[] tempArray = new decimal?[7];

            // 給気h-排気hh'
            decimal? hh;
            // The sign flips between modes so the load is positive when supply air is warmer than
            // indoor air for cooling, or cooler for heating.
            if (airConditionType == AcCoefficientLogic.AirCondition.冷房)
            {
                // 冷房の場合
                hh = h_sa - h_i;
            }
            else
            {
                // 暖房の場合
                hh = h_i - h_sa;
            }

            // 送風量
            tempArray[0] = Room.Ventilation.DesigningVentilationVolume;

            // qi = 送風量 * hh' / 3
            tempArray[1] = (tempArray[0] * hh);
            // load = ventilation volume × enthalpy difference / 3. With volume 600 and difference
            // 12.8: 7680 / 3 = 2560.
            decimal decValue = 3;
            tempArray[2] = (tempArray[1] / decValue);

            // 外気負荷（整数に丸める）
            tempArray[4] = MathUtilities.Round(tempArray[2], 0);
            // The result is clamped to MaxLoadValue.
            if (tempArray[4] > MaxLoadValue)
            {
                return MaxLoadValue;
            }
            if (tempArray[4] < 0)
            {
                // A negative result, meaning supply air already helps the current mode, is
                // reported as 0.
                return 0;
            }
            return tempArray[4];
        }

        /// <summary>
        /// 外気負荷計算
        /// </summary>
        public void CalcOutdoorLoad(Project project)
        {
            // Automatic totals run only when outdoor air load is not entered manually and no
            // deserialization is in progress.
            if (project.Properties.IsOutdoorAirLoadManualInput == false && !isNoCalculation)
            {
                // IsDoRecord is on only while the automatic cooling values are written. The SH/LH
                // writes happen after it is switched off.
                OutdoorAirCoolingTime.IsDoRecord = true;

                CalcOutdoorAirCoolingLoad();
                CalcOutdoorAirHeatingLoad();
                OutdoorAirCoolingTime.IsDoRecord = false;
            }
            // Runs in every case, so manually entered or deserialized totals are still split into
            // SH and LH.
            CalcOutdoorAirCoolingSHLHLoad();
        }

        /// <summary>
        /// 室負荷の計算
        /// </summary>
        public override void Calculation(Project project)
        {
            //外気負荷計算
            if (Room.IsAirCondition)
            {
                // Only air-conditioned rooms get outdoor load recomputed, while CalcTotalLoad runs
                // for every room.
                CalcOutdoorLoad(project);
            }

            //各経路負荷の合計
            CalcTotalLoad();
        }

        /// <summary>
        /// キャッシュを消去する
        /// </summary>
        public override void ClearCache()
        {
            // Adds nothing beyond the base cache clearing.
            base.ClearCache();
        }
    }
}
