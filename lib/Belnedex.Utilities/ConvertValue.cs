using System;

namespace Belnedex.Utilities
{
    /// <summary>
    /// Number conversions.
    /// </summary>
    public static class ConvertValue
    {
        /// <summary>
        /// Rounds away from zero to the given number of decimals: RoundUp(120.3, 0) is 121,
        /// RoundUp(-1.21, 1) is -1.3.
        /// </summary>
        public static double RoundUp(double value, int digits)
        {
            double scale = Math.Pow(10, digits);
            double scaled = value * scale;
            // The scaled value is first rounded to 10 places, so that a binary error such as
            // 1.1 * 10 = 11.000000000000002 does not round up to 12.
            scaled = Math.Round(scaled, 10);
            return (scaled < 0 ? -Math.Ceiling(-scaled) : Math.Ceiling(scaled)) / scale;
        }
    }
}
