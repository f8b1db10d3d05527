namespace Belnedex.WpfControls
{
    /// <summary>
    /// Column widths of the grids, in device-independent pixels.
    /// </summary>
    public static class GridPanel
    {
        /// <summary>Width of a column that shows a number.</summary>
        public const double WIDTH_VALUE = 100;
    }
}
