// Stand-in for the H27 load-calculation file access's humid-air formulas (Belnedex.AlmFileAccess.AirTempXAndH): the usual psychrometric relations at sea-level pressure.
using System;
using System.Globalization;

namespace Belnedex.AlmFileAccess
{
    /// <summary>
    /// Relative humidity and enthalpy of humid air from its dry-bulb temperature (℃) and
    /// absolute humidity (kg/kg(DA)), at 101.325 kPa.
    /// </summary>
    public static class AirTempXAndH
    {
        private const double Pressure = 101.325; // kPa

        /// <summary>Relative humidity (%); texts that are no numbers give 0.</summary>
        public static decimal GetAirRH(string db, string x)
        {
            if (!TryParse(db, out double t) || !TryParse(x, out double humidity))
            {
                return 0m;
            }
            double pw = Pressure * humidity / (0.622 + humidity);
            return (decimal)(pw / SaturationPressure(t) * 100);
        }

        /// <summary>Specific enthalpy (kJ/kg(DA)): 1.006 t + x (2501 + 1.805 t).</summary>
        public static decimal GetAirH(decimal db, decimal x)
        {
            return 1.006m * db + x * (2501m + 1.805m * db);
        }

        /// <summary>The relative humidity text kept within 0 to 100.</summary>
        public static string ValidateTempRH(string rh)
        {
            return Clamp(rh, 0m, 100m);
        }

        /// <summary>The enthalpy text kept within -999.9 to 999.9.</summary>
        public static string ValidateTempH(string h)
        {
            return Clamp(h, -999.9m, 999.9m);
        }

        private static string Clamp(string text, decimal min, decimal max)
        {
            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value))
            {
                return text;
            }
            return Math.Max(min, Math.Min(max, value)).ToString(CultureInfo.InvariantCulture);
        }

        // Saturation vapour pressure (kPa), Wexler-Hyland over water above 0 ℃ and over ice below.
        private static double SaturationPressure(double t)
        {
            double tk = t + 273.15;
            double lnPws = t > 0
                ? -5800.2206 / tk + 1.3914993 - 0.048640239 * tk + 0.41764768e-4 * tk * tk - 0.14452093e-7 * tk * tk * tk + 6.5459673 * Math.Log(tk)
                : -5674.5359 / tk + 6.3925247 - 0.9677843e-2 * tk + 0.62215701e-6 * tk * tk + 0.20747825e-8 * tk * tk * tk - 0.9484024e-12 * tk * tk * tk * tk + 4.1635019 * Math.Log(tk);
            return Math.Exp(lnPws) / 1000;
        }

        private static bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
