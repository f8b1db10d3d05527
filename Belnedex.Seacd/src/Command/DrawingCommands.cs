/*
 * Declares the application's drawing commands as WPF routed commands, grouped by area: virtual
 * airflow sheets and pages, ceiling visibility and indoor location type, zone joining, and the
 * ventilation equipment diagram. Each one is a getter-only static property whose initializer
 * builds a single RoutedCommand, with its name string equal to the property name and
 * DrawingCommands as owner type. A RoutedCommand carries no logic of its own: invoking it routes
 * through the element tree until a CommandBinding for that same instance supplies the execute and
 * can-execute handlers. Because each instance is created once and kept for the whole run, controls
 * and bindings that name the same property refer to the same command.
 */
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
        /// This command has no summary. As with its neighbours, its name string matches the
        /// property name, which keeps identifiers unique as the comment at the top of the class
        /// requires.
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
        /// These four commands share one name prefix but are separate RoutedCommand objects. A
        /// binding for this one does not handle the ceiling, wall or floor variants; each needs its
        /// own CommandBinding.
        /// </summary>
        public static ICommand IndoorLocationType { get; } = new RoutedCommand("IndoorLocationType", typeof(DrawingCommands));
        /// <summary>
        /// This command and the two below are distinguished only by their instance and name string.
        /// A shared handler has to compare the routed command it receives against each property to
        /// tell which location was chosen.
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

        #region 換気機器図
        /// <summary>
        /// ノードにダクトを追加する
        /// </summary>
        public static ICommand AddNodeDuct { get; } = new RoutedCommand("AddNodeDuct", typeof(DrawingCommands));
        /// <summary>
        /// パスダクトを編集する
        /// </summary>
        public static ICommand PassDuctEdit { get; } = new RoutedCommand("PassDuctEdit", typeof(DrawingCommands));
        /// <summary>
        /// グループ構成（サブメニューの親）
        /// </summary>
        public static ICommand VGroup { get; } = new RoutedCommand("VGroup", typeof(DrawingCommands));
        /// <summary>
        /// グループを作成する
        /// </summary>
        public static ICommand VGroupCreate { get; } = new RoutedCommand("VGroupCreate", typeof(DrawingCommands));
        /// <summary>
        /// グループを解除する
        /// </summary>
        public static ICommand VGroupReleace { get; } = new RoutedCommand("VGroupReleace", typeof(DrawingCommands));
        /// <summary>
        /// グループを編集する
        /// </summary>
        public static ICommand VGroupEdit { get; } = new RoutedCommand("VGroupEdit", typeof(DrawingCommands));
        /// <summary>
        /// 室の高さを広げる
        /// </summary>
        public static ICommand UpSizeRoomHeight { get; } = new RoutedCommand("UpSizeRoomHeight", typeof(DrawingCommands));
        /// <summary>
        /// 室の高さを狭める
        /// </summary>
        public static ICommand DownSizeRoomHeight { get; } = new RoutedCommand("DownSizeRoomHeight", typeof(DrawingCommands));
        /// <summary>
        /// 自然給気を設定する
        /// </summary>
        public static ICommand NaturalSupplyConfiguration { get; } = new RoutedCommand("NaturalSupplyConfiguration", typeof(DrawingCommands));
        /// <summary>
        /// 自然排気を設定する
        /// </summary>
        public static ICommand NaturalExhaustConfiguration { get; } = new RoutedCommand("NaturalExhaustConfiguration", typeof(DrawingCommands));
        #endregion

    }
}
