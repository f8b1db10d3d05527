/*
 * Models one range hood in a room where fire is used: its fuel, exhaust-system constant, hood
 * dimensions and air velocities, derived ventilation volumes, and the fire appliances fitted to
 * it. Every stored property write goes through DoRecordServer rather than assigning the field
 * directly. Two static calculations write into the same BuildingStandardVentilationVolume field:
 * one from gas fuel figures, the other from the fitted equipment and the surface-velocity volume,
 * so whichever runs last decides the stored value. Shape and ExhaustSystemConstant are two enum
 * views of one field, converted by integer cast.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 火気使用室-レンジフード換気設備
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class SpecialVentilationFireRoomHood : EntityBase
    {
        #region Constructors
        public SpecialVentilationFireRoomHood()
        {
            // DataContract deserialization does not run this constructor, so the same Initialize
            // is also called from OnDeserializing to keep Equipments non-null in both paths.
            Initialize(new System.Runtime.Serialization.StreamingContext());
        }

        // 共通初期化
        private void Initialize(System.Runtime.Serialization.StreamingContext context)
        {
            // Creating the list here, before members are read, means an object deserialized from
            // data that lacks Equipments still has an empty list, which the loop in
            // CalcVentilationVolumeByBuildingStandard depends on.
            this.Equipments = new DoRecordList<SpecialVentilationFireRoomEquipment>();
        }

        // 逆シリアル化(デシリアライズ)時の挙動
        [System.Runtime.Serialization.OnDeserializing]
        private void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            this.Initialize(context);
        }

        // 逆シリアル化(デシリアライズ)後の挙動
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// 室名称
        /// </summary>
        private string name;
        [System.Runtime.Serialization.DataMember]
        public string Name
        {
            get => name;
            set
            {
                // Each setter follows the same pattern: the field is not assigned inline; the same
                // assignment lambda is passed twice to DoRecordValue along with the new value and
                // the current value, and DoRecordServer decides when it runs.
                Action<string> setter = obj =>
                {
                    name = obj;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, name, setter, setter));
            }
        }

        /// <summary>
        /// 燃料種別
        /// </summary>
        private FuelTypes fuelType;
        [System.Runtime.Serialization.DataMember]
        public FuelTypes FuelType
        {
            get => fuelType;
            set
            {
                Action<FuelTypes> setter = obj =>
                {
                    fuelType = obj;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<FuelTypes>(value, fuelType, setter, setter));
            }
        }

        /// <summary>
        /// 理論廃ガス量[m3/kg/h]
        /// </summary>
        public const decimal DefaultTheoreticalFlueGasVolume = 0.93m;
        /// <summary>
        /// Null means no value has been entered; the calculation below reads null as 0, not as
        /// DefaultTheoreticalFlueGasVolume.
        /// </summary>
        private decimal? theoreticalFlueGasVolume;
        [System.Runtime.Serialization.DataMember]
        public decimal? TheoreticalFlueGasVolume
        {
            get => theoreticalFlueGasVolume;
            set
            {
                Action<decimal?> setter = obj =>
                {
                    theoreticalFlueGasVolume = obj;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, theoreticalFlueGasVolume, setter, setter));
            }
        }

        /// <summary>
        /// 燃料消費量[kg/h]
        /// </summary>
        public const decimal DefaultFuelConsumption = 25.00m;
        /// <summary>
        /// As with the flue gas volume, a null here counts as 0 in the calculation rather than
        /// DefaultFuelConsumption.
        /// </summary>
        private decimal? fuelConsumption;
        [System.Runtime.Serialization.DataMember]
        public decimal? FuelConsumption
        {
            get => fuelConsumption;
            set
            {
                Action<decimal?> setter = obj =>
                {
                    fuelConsumption = obj;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, fuelConsumption, setter, setter));
            }
        }

        /// <summary>
        /// 排気系統Rを算定する上での定数
        /// </summary>
        private ExhaustSystemConstants exhaustSystemConstant;
        [System.Runtime.Serialization.DataMember]
        public ExhaustSystemConstants ExhaustSystemConstant
        {
            get => exhaustSystemConstant;
            set
            {
                Action<ExhaustSystemConstants> setter = obj =>
                {
                    exhaustSystemConstant = obj;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<ExhaustSystemConstants>(value, exhaustSystemConstant, setter, setter));
            }
        }

        public enum ExhaustSystemConstants
        {
            /// <summary>
            /// None is member 0, so an unset field reads as None, which maps to constant 0 and to a
            /// null display name.
            /// </summary>
            [Display(Name = "")]
            None,
            [Display(Name = "なし")]
            なし,
            [Display(Name = "Ⅰ型")]
            Ⅰ型,
            [Display(Name = "Ⅱ型")]
            Ⅱ型,
            [Display(Name = "煙突")]
            煙突,
        }

        public static int GetExhaustSystemConstant(ExhaustSystemConstants exhaustSystemConstant)
        {
            // With the default figures, Ⅱ型 gives 20 × 0.93 × 25.00 = 465 m3/h in
            // CalcBuildingStandardVentilationVolume; None, and any value outside the listed
            // members, falls to 0.
            switch (exhaustSystemConstant)
            {
                case ExhaustSystemConstants.なし:
                    return 40;
                case ExhaustSystemConstants.Ⅰ型:
                    return 30;
                case ExhaustSystemConstants.Ⅱ型:
                    return 20;
                case ExhaustSystemConstants.煙突:
                    return 2;
                default:
                    return 0;
            }
        }

        public static string GetExhaustSystemConstantDisplayName(ExhaustSystemConstants exhaustSystemConstant)
        {
            // None returns null instead of a label; any other member yields its display text plus
            // the constant, e.g. なし gives "なし(40)".
            if (exhaustSystemConstant == ExhaustSystemConstants.None)
                return null;
            else
                return string.Format("{0}({1})", exhaustSystemConstant.DisplayName(), GetExhaustSystemConstant(exhaustSystemConstant));
        }

        /// <summary>
        /// 建築設備基準の必要換気量[m3/h]
        /// </summary>
        private decimal? buildingStandardVentilationVolume;
        [System.Runtime.Serialization.DataMember]
        public decimal? BuildingStandardVentilationVolume
        {
            get => buildingStandardVentilationVolume;
            set
            {
                Action<decimal?> setter = obj =>
                {
                    buildingStandardVentilationVolume = obj;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, buildingStandardVentilationVolume, setter, setter));
            }
        }

        public static void CalcBuildingStandardVentilationVolume(SpecialVentilationFireRoomHood hood)
        {
            decimal? buildingStandardVentilationVolume = null;
            // Only gas produces a value; for 電気 or None the result stays null, and that null is
            // still written below, clearing any earlier figure.
            if (hood.FuelType == FuelTypes.ガス)
            {
                // K × flue gas volume × consumption, rounded with RoundUp at 0 digits; e.g. Ⅰ型
                // with the defaults is 30 × 0.93 × 25.00 = 697.5 before rounding, and a null input
                // makes the whole product 0.
                buildingStandardVentilationVolume =
                    MathUtilities.RoundUp(
                        GetExhaustSystemConstant(hood.ExhaustSystemConstant) *
                        (hood.TheoreticalFlueGasVolume ?? 0) *
                        (hood.FuelConsumption ?? 0), 0);
            }
            // Assigned through the property, not the field, so the change passes through
            // DoRecordServer; CalcVentilationVolumeByBuildingStandard writes the same field via
            // its alias.
            hood.BuildingStandardVentilationVolume = buildingStandardVentilationVolume;
        }

        public enum FuelTypes
        {
            [Display(Name = "")]
            None,
            [Display(Name = "ガス")]
            ガス,
            [Display(Name = "電気")]
            電気,
        }

        /// <summary>
        /// フード幅
        /// </summary>
        private decimal? hoodWidth;
        [System.Runtime.Serialization.DataMember]
        public decimal? HoodWidth
        {
            get => hoodWidth;
            set
            {
                Action<decimal?> setter = obj =>
                {
                    hoodWidth = obj;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, hoodWidth, setter, setter));
            }
        }

        /// <summary>
        /// フード奥行
        /// </summary>
        private decimal? hoodDepth;
        [System.Runtime.Serialization.DataMember]
        public decimal? HoodDepth
        {
            get => hoodDepth;
            set
            {
                Action<decimal?> setter = obj =>
                {
                    hoodDepth = obj;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, hoodDepth, setter, setter));
            }
        }

        /// <summary>
        /// フード下端開口部面積
        /// </summary>
        private decimal? hoodOpeningArea;
        [System.Runtime.Serialization.DataMember]
        public decimal? HoodOpeningArea
        {
            get => hoodOpeningArea;
            set
            {
                Action<decimal?> setter = obj =>
                {
                    hoodOpeningArea = obj;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, hoodOpeningArea, setter, setter));
            }
        }

        /// <summary>
        /// フード面風速
        /// </summary>
        private decimal? hoodSurfaceVelocity;
        [System.Runtime.Serialization.DataMember]
        public decimal? HoodSurfaceVelocity
        {
            get => hoodSurfaceVelocity;
            set
            {
                Action<decimal?> setter = obj =>
                {
                    hoodSurfaceVelocity = obj;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, hoodSurfaceVelocity, setter, setter));
            }
        }

        /// <summary>
        /// フード面風速による必要換気量
        /// </summary>
        private decimal? hoodSurfaceVelocityVentilationVolume;
        [System.Runtime.Serialization.DataMember]
        public decimal? HoodSurfaceVelocityVentilationVolume
        {
            get => hoodSurfaceVelocityVentilationVolume;
            set
            {
                Action<decimal?> setter = obj =>
                {
                    hoodSurfaceVelocityVentilationVolume = obj;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, hoodSurfaceVelocityVentilationVolume, setter, setter));
            }
        }

        /// <summary>
        /// 必要換気量
        /// </summary>
        private decimal? hoodVentilationVolume;
        [System.Runtime.Serialization.DataMember]
        public decimal? HoodVentilationVolume
        {
            get => hoodVentilationVolume;
            set
            {
                Action<decimal?> setter = obj =>
                {
                    hoodVentilationVolume = obj;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, hoodVentilationVolume, setter, setter));
            }
        }

        /// <summary>
        /// フード形状（排気系統の定数 K を決める形。ExhaustSystemConstant と同じ値を持つ）
        /// </summary>
        public FireRoomHoodShapes Shape
        {
            // Shape has no backing field and no DataMember; it is serialized only through
            // ExhaustSystemConstant.
            get => (FireRoomHoodShapes)ExhaustSystemConstant;
            // The cast converts by underlying integer, so it maps the right member only while both
            // enums declare the same members in the same order from 0 to 4; reordering or
            // inserting a member in either enum silently changes the meaning.
            set => ExhaustSystemConstant = (ExhaustSystemConstants)value;
        }

        /// <summary>
        /// フード形状（ExhaustSystemConstants と同じ並び・同じ値）
        /// </summary>
        public enum FireRoomHoodShapes
        {
            [Display(Name = "")]
            None,
            [Display(Name = "なし")]
            なし,
            [Display(Name = "Ⅰ型")]
            Ⅰ型,
            [Display(Name = "Ⅱ型")]
            Ⅱ型,
            [Display(Name = "煙突")]
            煙突,
        }

        /// <summary>
        /// フード形状の定数（なし 40、Ⅰ型 30、Ⅱ型 20、煙突 2、None 0）
        /// </summary>
        public static int GetHoodShapeConstant(FireRoomHoodShapes shape)
        {
            // Relies on the same positional match between the two enums as Shape does.
            return GetExhaustSystemConstant((ExhaustSystemConstants)shape);
        }

        /// <summary>
        /// フード形状の表示名（例 "Ⅱ型(20)"、None は null）
        /// </summary>
        public static string GetHoodShapeDisplayName(FireRoomHoodShapes shape)
        {
            return GetExhaustSystemConstantDisplayName((ExhaustSystemConstants)shape);
        }

        /// <summary>
        /// 面風速による有効換気量[m3/h]
        /// </summary>
        public decimal? VentilationVolumeBySurfaceVelocity
        {
            // An alias with no storage of its own; writes go through
            // HoodSurfaceVelocityVentilationVolume and its DoRecordServer path.
            get => HoodSurfaceVelocityVentilationVolume;
            set => HoodSurfaceVelocityVentilationVolume = value;
        }

        /// <summary>
        /// フードの有効換気量[m3/h]
        /// </summary>
        public decimal? VentilationVolumeByBuildingStandard
        {
            // Also an alias; BuildingStandardVentilationVolume is therefore overwritten both by
            // CalcBuildingStandardVentilationVolume and by
            // CalcVentilationVolumeByBuildingStandard.
            get => BuildingStandardVentilationVolume;
            set => BuildingStandardVentilationVolume = value;
        }

        /// <summary>
        /// フードに設置された火気器具
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DoRecordList<SpecialVentilationFireRoomEquipment> Equipments { get; set; }

        /// <summary>
        /// フードの有効換気量を、設置された火気器具から求める。
        /// 各器具の燃料による必要換気量の合計と、面風速による有効換気量の大きい方
        /// （器具も面風速もなければ null）。
        /// </summary>
        public static void CalcVentilationVolumeByBuildingStandard(SpecialVentilationFireRoomHood hood)
        {
            // Starting from null rather than 0 means that with no equipment, or only null entries,
            // the loop adds nothing and fuelTotal stays null.
            decimal? fuelTotal = null;
            foreach (var equipment in hood.Equipments)
            {
                // Null entries are skipped so they neither throw nor count toward the total.
                if (equipment == null)
                {
                    continue;
                }
                // Each appliance is recalculated against this hood before its
                // NecessaryVentilationByFuel is read, so the sum uses values derived from the
                // hood's current settings rather than stale ones.
                SpecialVentilationFireRoomEquipment.CalcSpecialVentilationFireRoomEquipment(hood, equipment);
                fuelTotal = MathUtilities.AddValue(fuelTotal, equipment.NecessaryVentilationByFuel);
            }
            // For example, appliances needing 200 and 300 give a total of 500; with a
            // surface-velocity volume of 450, the stored value is 500.
            hood.VentilationVolumeByBuildingStandard = MathUtilities.MaxValue(hood.VentilationVolumeBySurfaceVelocity, fuelTotal);
        }

        #endregion

    }
}
