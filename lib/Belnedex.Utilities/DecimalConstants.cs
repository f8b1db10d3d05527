namespace Belnedex.Utilities
{
    /// <summary>
    /// Decimal constants.
    /// </summary>
    public static class DecimalConstants
    {
        public const decimal Ten = 10m;
    }
}
