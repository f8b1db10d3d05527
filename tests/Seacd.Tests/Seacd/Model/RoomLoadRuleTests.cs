using Belnedex.Seacd.Model;
using Xunit;

namespace Seacd.Tests.Seacd.Model
{
    /// <summary>
    /// Load rules of the room model that are worked out by hand from the code's formulas:
    /// the lighting power of a room and the fire-use room's ventilation volumes.
    /// </summary>
    public class RoomLoadRuleTests
    {
        [Fact]
        public void LightingPowerFollowsTheIlluminanceRatio()
        {
            // 500 lx of a 750 lx standard: ratio 0.666… rounds to 0.67; 20 W/㎡ × 1.0 × 0.67 = 13.4.
            var lighting = new RoomLightingBase { StandardIllumination = 750m, StandardPower = 20m, AppRevise = 1.0m };
            lighting.Illumination = 500m;
            Assert.Equal(13.4m, lighting.Power);

            // A correction of 0.85: 20 × 0.85 × 0.67 = 11.39, which rounds to 11.4.
            lighting.AppRevise = 0.85m;
            Assert.Equal(11.4m, lighting.Power);

            // In direct input the power is the user's: a change of illuminance leaves it alone.
            lighting.IsDirectInput = true;
            lighting.Power = 8m;
            lighting.Illumination = 750m;
            Assert.Equal(8m, lighting.Power);
        }

        [Fact]
        public void LightingPowerIsCappedAt999Point9()
        {
            var lighting = new RoomLightingBase { StandardIllumination = 100m, AppRevise = 1.0m, Illumination = 100m };
            lighting.StandardPower = 1500m;
            Assert.Equal(999.9m, lighting.Power);
        }

        [Fact]
        public void CoolingPeakIsTheEarliestTimeWithTheLargestLoad()
        {
            var load = new LoadTimeValue();
            load.SetValue(ModelConstants.TimeTypes.Time9, 5m);
            load.SetValue(ModelConstants.TimeTypes.Time12, 8m);
            load.SetValue(ModelConstants.TimeTypes.Time14, 8m);
            load.SetValue(ModelConstants.TimeTypes.Time16, 3m);
            Assert.Equal(12, load.MaxTime);
            Assert.Equal(8m, load.MaxValue);

            // Times without a value are passed over.
            var partial = new LoadTimeValue();
            partial.SetValue(ModelConstants.TimeTypes.Time14, 2m);
            Assert.Equal(ModelConstants.TimeTypes.Time14, partial.MaxTimeType);
            Assert.Equal(2m, partial.MaxValue);
        }

        [Fact]
        public void FireRoomEquipmentVolumeByFuelAndByHood()
        {
            // Ⅰ型 hood: K = 30. Gas 0.93 m3/kg × 25 kg/h × 30 = 697.5, rounded up to 698.
            var hood = new SpecialVentilationFireRoomHood
            {
                Shape = SpecialVentilationFireRoomHood.FireRoomHoodShapes.Ⅰ型,
                HoodSurfaceVelocityVentilationVolume = 600m,
            };
            var gas = new SpecialVentilationFireRoomEquipment
            {
                FuelType = SpecialVentilationFireRoomEquipment.FuelTypes.ガス,
                TheoreticalFlueGasVolume = 0.93m,
                FuelConsumption = 25m,
            };
            SpecialVentilationFireRoomEquipment.CalcSpecialVentilationFireRoomEquipment(hood, gas);
            Assert.Equal(698m, gas.NecessaryVentilationByFuel);
            // The hood equipment volume is the larger of the hood's face-velocity volume and the fuel volume.
            Assert.Equal(698m, gas.NecessaryVentilationByHoodEquipment);

            // Electric equipment has no fuel volume, so the hood's face-velocity volume decides.
            var electric = new SpecialVentilationFireRoomEquipment { FuelType = SpecialVentilationFireRoomEquipment.FuelTypes.電気 };
            SpecialVentilationFireRoomEquipment.CalcSpecialVentilationFireRoomEquipment(hood, electric);
            Assert.Null(electric.NecessaryVentilationByFuel);
            Assert.Equal(600m, electric.NecessaryVentilationByHoodEquipment);

            // A Ⅱ型 hood (K = 20): 20 × 0.93 × 25 = 465.
            hood.Shape = SpecialVentilationFireRoomHood.FireRoomHoodShapes.Ⅱ型;
            SpecialVentilationFireRoomEquipment.CalcSpecialVentilationFireRoomEquipment(hood, gas);
            Assert.Equal(465m, gas.NecessaryVentilationByFuel);
            Assert.Equal(600m, gas.NecessaryVentilationByHoodEquipment);

            // Without a hood shape nothing is required and old values are cleared.
            hood.Shape = SpecialVentilationFireRoomHood.FireRoomHoodShapes.None;
            SpecialVentilationFireRoomEquipment.CalcSpecialVentilationFireRoomEquipment(hood, gas);
            Assert.Null(gas.NecessaryVentilationByFuel);
            Assert.Null(gas.NecessaryVentilationByHoodEquipment);
        }
    }
}
