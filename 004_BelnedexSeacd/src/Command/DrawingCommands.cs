using System.Windows.Input;

namespace Belnedex.Seacd.Command
{
    /// <summary>
    /// コマンド用の静的クラス
    /// </summary>
    public static class DrawingCommands
    {
        // コマンド１つにつき identifier は一意にすること

        #region バーチャルAIRFLOW

        /// <summary>
        /// バーチャルAIRFLOWシートを追加
        /// </summary>
        public static ICommand AddVAirflowSheet { get; } = new RoutedCommand("AddVAirflowSheet", typeof(DrawingCommands));
        /// <summary>
        /// バーチャルAIRFLOWシート名変更
        /// </summary>
        public static ICommand RenameVAirflowSheet { get; } = new RoutedCommand("RenameVAirflowSheet", typeof(DrawingCommands));
        /// <summary>
        /// バーチャルAIRFLOWページ削除
        /// </summary>
        public static ICommand DeleteVAirflowPage { get; } = new RoutedCommand("DeleteVAirflowPage", typeof(DrawingCommands));

        /// <summary>
        /// Adds a page, as the counterpart to DeleteVAirflowPage. Like every command here, it is a
        /// RoutedCommand, so it does nothing by itself; it is handled by whichever CommandBinding
        /// the routing reaches first from the command target.
        /// </summary>
        public static ICommand AddVAirflowPage { get; } = new RoutedCommand("AddVAirflowPage", typeof(DrawingCommands));

        #endregion
        #region オブジェクト選択・天井高さ・室内属性
        /// <summary>
        /// 天井を表示にする
        /// </summary>
        public static ICommand ShowCeiling { get; } = new RoutedCommand("ShowCeiling", typeof(DrawingCommands));
        /// <summary>
        /// 天井を非表示にする
        /// </summary>
        public static ICommand HideCeiling { get; } = new RoutedCommand("HideCeiling", typeof(DrawingCommands));
        /// <summary>
        /// Sets where an indoor unit is placed. The three commands that follow are the fixed
        /// choices ceiling, wall and floor, each with its own name so bindings and handlers can
        /// tell them apart.
        /// </summary>
        public static ICommand IndoorLocationType { get; } = new RoutedCommand("IndoorLocationType", typeof(DrawingCommands));
        /// <summary>
        /// The name passed to RoutedCommand must stay unique within this class, as the existing
        /// note requires.
        /// </summary>
        public static ICommand IndoorLocationTypeCeiling { get; } = new RoutedCommand("IndoorLocationTypeCeiling", typeof(DrawingCommands));
        public static ICommand IndoorLocationTypeWall { get; } = new RoutedCommand("IndoorLocationTypeWall", typeof(DrawingCommands));
        public static ICommand IndoorLocationTypeFloor { get; } = new RoutedCommand("IndoorLocationTypeFloor", typeof(DrawingCommands));
        #endregion
        #region ゾーン
        /// <summary>
        /// ゾーンを結合する
        /// </summary>
        public static ICommand JoinZone { get; } = new RoutedCommand("JoinZone", typeof(DrawingCommands));
        /// <summary>
        /// ゾーンの結合を解除する
        /// </summary>
        public static ICommand UnjoinZone { get; } = new RoutedCommand("UnjoinZone", typeof(DrawingCommands));
        #endregion

    }
}
