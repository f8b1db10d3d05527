using Belnedex.Seacd.Logic;
using Xunit;

namespace Seacd.Tests.Seacd.Logic
{
    /// <summary>
    /// The air states the heat-load recalculation fills in for a room's indoor conditions
    /// (ProjectRecalculation → AirTemperature.CalcX/CalcH/CalcWB → HeatCalc). Expected values are
    /// worked out by hand from HeatCalc's formulas: saturation pressure pws (over water above 0 ℃,
    /// over ice at or below), x = 0.62198 pw / (101.325 - pw) with pw = pws × RH / 100, rounded to
    /// 4 places; h = (1005 t + (1846 t + 2501000) x) / 1000; the wet bulb by Newton's method on the
    /// enthalpy; h and the wet bulb rounded to 0.1.
    /// </summary>
    public class HeatCalcTests
    {
        [Fact]
        public void IndoorSummerAir_26Degrees50Percent()
        {
            // pws 3.3631 kPa, pw 1.6816 kPa: x 0.010496 → 0.0105; h 52.894 → 52.9; wet bulb 18.71 → 18.7
            Assert.Equal(0.0105m, HeatCalc.CalcX(26m, 50m));
            Assert.Equal(52.9m, HeatCalc.CalcH(26m, 50m));
            Assert.Equal(18.7m, HeatCalc.CalcWB(26m, 50m));
        }

        [Fact]
        public void AirBelowFreezing_UsesTheSaturationPressureOverIce()
        {
            // pws over ice 0.5177 kPa, pw 0.3106 kPa: x 0.0019; h 2.73 → 2.7; wet bulb -4.15 → -4.1
            Assert.Equal(0.0019m, HeatCalc.CalcX(-2m, 60m));
            Assert.Equal(2.7m, HeatCalc.CalcH(-2m, 60m));
            Assert.Equal(-4.1m, HeatCalc.CalcWB(-2m, 60m));
        }
    }
}
