namespace Belnedex.WpfControls
{
    /// <summary>
    /// 表の列幅の既定値
    /// </summary>
    public static class GridPanel
    {
        /// <summary>数値の列の幅</summary>
        public const double WIDTH_VALUE = 120.0;
    }
}
