/*
 * Describes one fire-using appliance under a hood in a room, including its fuel type, its
 * output-based flue gas factor and consumption, and two derived airflows.
 * CalcSpecialVentilationFireRoomEquipment first computes the fuel-based airflow for gas
 * appliances, then calls CalcNecessaryVentilationByHoodEquipment. That call takes the larger of
 * the hood's face-velocity airflow and that fuel-based value. Both steps yield null when the hood
 * shape is None or the fuel type does not qualify.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

#nullable enable
#pragma warning disable CS8618 // Non-nullable field is uninitialized.

namespace Belnedex.Seacd.Model
{

    /// <summary>
    /// 特機換気（火気使用室）の火気器具情報
    /// </summary>
    [DataContract]
    public class SpecialVentilationFireRoomEquipment : EntityBase
    {
        /// <summary>
        /// None, 0, is the unselected state with an empty display name; the gas and electric
        /// members are the only values that the calculation methods act on.
        /// </summary>
        public enum FuelTypes
        {
            [Display(Name = "")]
            None = 0,
            [Display(Name = "ガス")] ガス = 1,
            [Display(Name = "電気")] 電気 = 2,
        }

        #region 初期化

        /// <summary>
        /// 出力歩掛理論排ガス量
        /// </summary>
        public const decimal DefaultTheoreticalFlueGasVolume = 0.93m;

        /// <summary>
        /// 出力歩掛燃焼量
        /// </summary>
        public const decimal DefaultFuelConsumption = 25.00m;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpecialVentilationFireRoomEquipment()
        {
            // Constructor and deserialization both go through Initialize, so FuelType starts as
            // None on either path.
            Initialize(default);
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
            // Writes the backing field directly rather than through the FuelType setter, so this
            // initial value is not passed to DoRecordServer.
            this.fuelType = FuelTypes.None;
        }

        /// <summary>
        /// デシリアライズ時処理
        /// </summary>
        /// <param name="context"></param>
        /// <returns>None.</returns>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize(context);
        }

        /// <summary>
        /// デシリアライズ時処理（デシリアライズ完了時）
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion

        /// <summary>
        /// 火気名称（任意入力）
        /// </summary>
        [DataMember]
        public string Name
        {
            get => this.name;
            // As with every setter here, the new and current values plus assignment delegates go
            // to DoRecordServer.SetNewValue instead of a direct field write.
            set => DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.name, obj => this.name = obj, obj => this.name = obj));
        }
        private string name;

        /// <summary>
        /// 燃料種別（ガス/電気）
        /// </summary>
        [DataMember]
        public FuelTypes FuelType
        {
            get => this.fuelType;
            set => DoRecordServer.SetNewValue(new DoRecordValue<FuelTypes>(value, this.fuelType, obj => this.fuelType = obj, obj => this.fuelType = obj));
        }
        private FuelTypes fuelType;

        /// <summary>
        /// 出力歩掛理論排ガス量[m3/kWh]
        /// </summary>
        [DataMember]
        public decimal? TheoreticalFlueGasVolume
        {
            get => this.theoreticalFlueGasVolume;
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.theoreticalFlueGasVolume, obj => this.theoreticalFlueGasVolume = obj, obj => this.theoreticalFlueGasVolume = obj));
        }
        /// <summary>
        /// Starts as null; public constants 0.93 and 25.00 are exposed separately, and a null here
        /// counts as 0 in the fuel-based airflow.
        /// </summary>
        private decimal? theoreticalFlueGasVolume;

        /// <summary>
        /// 出力歩掛燃焼量[kW]
        /// </summary>
        [DataMember]
        public decimal? FuelConsumption
        {
            get => this.fuelConsumption;
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.fuelConsumption, obj => this.fuelConsumption = obj, obj => this.fuelConsumption = obj));
        }
        private decimal? fuelConsumption;

        /// <summary>
        /// 燃料別必要換気量[m3/h]
        /// </summary>
        [DataMember]
        public decimal? NecessaryVentilationByFuel
        {
            get => this.necessaryVentilationByFuel;
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.necessaryVentilationByFuel, obj => this.necessaryVentilationByFuel = obj, obj => this.necessaryVentilationByFuel = obj));
        }
        /// <summary>
        /// Non-null only for gas appliances under a hood whose shape is not None; otherwise
        /// CalcSpecialVentilationFireRoomEquipment sets it to null.
        /// </summary>
        private decimal? necessaryVentilationByFuel;

        /// <summary>
        /// 当機器の必要換気量[m3/h]
        /// </summary>
        [DataMember]
        public decimal? NecessaryVentilationByHoodEquipment
        {
            get => this.necessaryVentilationByHoodEquipment;
            set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.necessaryVentilationByHoodEquipment, obj => this.necessaryVentilationByHoodEquipment = obj, obj => this.necessaryVentilationByHoodEquipment = obj));
        }
        /// <summary>
        /// Larger of the hood's face-velocity airflow and the fuel-based airflow, for gas or
        /// electric appliances under a shaped hood.
        /// </summary>
        private decimal? necessaryVentilationByHoodEquipment;

        /// <summary>
        /// 火気器具ごとに計算を実施する
        /// </summary>
        /// <param name="hood">火気使用室.フード</param>
        /// <param name="equipment">火気器具</param>
        public static void CalcSpecialVentilationFireRoomEquipment(SpecialVentilationFireRoomHood hood, SpecialVentilationFireRoomEquipment equipment)
        {
            // Both a hood shape and gas fuel are required, and electric or unselected appliances
            // fall to the null branch.
            if (hood.Shape != SpecialVentilationFireRoomHood.FireRoomHoodShapes.None &&
                equipment.FuelType == FuelTypes.ガス)
            {
                // Shape constant K from GetHoodShapeConstant times flue gas factor times
                // consumption, passed to MathUtilities.RoundUp with 0; for example, 0.93 and 25.00
                // give K × 23.25, and a null input makes the product 0 rather than null.
                equipment.NecessaryVentilationByFuel =
                    MathUtilities.RoundUp(
                        SpecialVentilationFireRoomHood.GetHoodShapeConstant(hood.Shape) *
                        (equipment.TheoreticalFlueGasVolume ?? 0.0m) * (equipment.FuelConsumption ?? 0.0m), 0);
            }
            else
            {
                equipment.NecessaryVentilationByFuel = default;
            }

            // Runs after the fuel-based value is set because the hood step reads
            // NecessaryVentilationByFuel.
            CalcNecessaryVentilationByHoodEquipment(hood, equipment);
        }

        /// <summary>
        /// フードに設置された火気器具の必要換気量[m3/h]を計算する
        /// </summary>
        /// <param name="hood">火気使用室.フード</param>
        /// <param name="equipment">火気器具</param>
        public static void CalcNecessaryVentilationByHoodEquipment(SpecialVentilationFireRoomHood hood, SpecialVentilationFireRoomEquipment equipment)
        {
            if (hood.Shape != SpecialVentilationFireRoomHood.FireRoomHoodShapes.None &&
                (equipment.FuelType == FuelTypes.ガス || equipment.FuelType == FuelTypes.電気))
            {
                // For electric appliances reached through CalcSpecialVentilationFireRoomEquipment,
                // the fuel term is null, so the result depends on how MathUtilities.MaxValue
                // treats a null argument.
                equipment.NecessaryVentilationByHoodEquipment = MathUtilities.MaxValue(hood.VentilationVolumeBySurfaceVelocity, equipment.NecessaryVentilationByFuel);
            }
            else
            {
                // A None hood shape or None fuel type clears the airflow to null.
                equipment.NecessaryVentilationByHoodEquipment = default;
            }
        }
    }
}
