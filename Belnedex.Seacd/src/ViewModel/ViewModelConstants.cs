namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// ビューモデル定数クラス
    /// </summary>
    public static class ViewModelConstants
    {
        /// <summary>
        /// 屋外条件一覧の画像の幅のサイズ
        /// </summary>
        public const double OutdoorListImageWidth = 20;

        /// <summary>
        /// 屋外条件一覧の画像の高さのサイズ
        /// </summary>
        public const double OutdoorListImageHeight = 20;

        /// <summary>
        /// アプリケーション一覧の画像の幅のサイズ
        /// </summary>
        public const double AppListImageWidth = 32;

        /// <summary>
        /// アプリケーション一覧の画像の高さのサイズ
        /// </summary>
        public const double AppListImageHeight = 32;

        /// <summary>
        /// アプリケーションドラッグの画像の幅のサイズ
        /// </summary>
        public const double AppDragImageWidth = 48;

        /// <summary>
        /// アプリケーションドラッグの画像の高さのサイズ
        /// </summary>
        public const double AppDragImageHeight = 48;

        /// <summary>
        /// 描画ツール一覧の画像の幅のサイズ
        /// </summary>
        public const double DrawingToolListImageWidth = 16;

        /// <summary>
        /// 描画ツール一覧の画像の高さのサイズ
        /// </summary>
        public const double DrawingToolListImageHeight = 16;
    }
}
