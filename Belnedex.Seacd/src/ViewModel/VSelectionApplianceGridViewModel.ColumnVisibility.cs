/*
 * Decides column visibility for the ventilation appliance selection grid only through the plugin
 * manager; the class applies no column rules of its own.
 */
namespace Belnedex.Seacd.ViewModel
{
    public partial class VSelectionApplianceGridViewModel
    {
        /// <summary>
        /// 換気機器選定Gridの列の表示可否を取得するクラスです。
        /// </summary>
        public class VSelectionApplianceGridColumnVisibility : IColumnVisibility
        {
            /// <summary>
            /// 引数で指定された列のセルの自動挿入項目設定番号が表示可能かどうかを判定します。
            /// </summary>
            /// <param name="col">設定項目数値</param>
            /// <returns>表示が許可されている場合はtrue、許可されていない場合はfalse。</returns>
            public bool IsVisible(int col)
            {
                var result = false;
                var param = new object[] { this, col, result };

                // A true return from the plugin call shows the column. Otherwise the || reads slot
                // 2, which starts as false.
                return BelnedexFw.Common.PluginManager.Current.CallCanExecute(System.Reflection.MethodBase.GetCurrentMethod(), param) || (bool)param[2];
            }

        }
    }
}
