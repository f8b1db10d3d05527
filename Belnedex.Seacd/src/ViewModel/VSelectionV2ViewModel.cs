/*
 * Lazily builds and caches an icon that shows the highest error level among the current project's
 * V-selection error infos. Update clears the cache, so the next read recomputes it from the
 * current errors.
 */
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// V選 V2ヘッダー
    /// </summary>
    public class VSelectionV2ViewModel : ViewModelBase
    {
        /// <summary>
        /// 対象アイコン
        /// </summary>
        private System.Windows.Media.ImageSource image;

        /// <summary>
        /// コンストラクター
        /// </summary>
        public VSelectionV2ViewModel()
        {


        }

        //###################################################プロパティ###################################################
        /// <summary>
        /// 対象アイコンを返す
        /// </summary>
        public System.Windows.Media.ImageSource ErrorImageSource
        {
            get
            {
                // Null means no icon is cached, either before the first read or after Update.
                if (image == null)
                {
                    // Reduces the V-selection error infos to the single most severe level.
                    var errorlevel = ErrorInfoContainer.GetMaxErrorLevel
                                            (Project.Current.ErrorInfoContainer.GetVSelectionErrorInfos());
                    image = ErrorInfo.GetLevelImageSource(errorlevel);
                }

                return image;
            }
        }

        //###################################################メソッド#####################################################
        /// <summary>
        /// 対象アイコンを破棄し、次回取得時に再作成させる
        /// </summary>
        public override void Update()
        {
            // Clearing the cache here forces the next read to rebuild the icon.
            image = null;
        }
    }
}
