using GrapeCity.Windows.SpreadGrid;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.Logic;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Seacd.View
{ /// <summary>
  /// 換気パネル兼用基数設定-居室毎（様式３兼用様式）-Ｒ６省令準拠のビュークラスです。
  /// </summary>
    public partial class VentilationCountPanelViewR06 : UserControl
    {
        private GridControlBase gridControl;

        /// <summary> コンストラクタです。 </summary>
        public VentilationCountPanelViewR06()
        {
            
            this.InitializeComponent();
            // The grid helper allows only one selected cell or range.
            gridControl = new GridControlBase(dataGrid, isSingleSelectionMode: true);
        }

        /// <summary> ロードで呼び出されるハンドラです。 </summary>
        /// <param name="sender"> 起動元です。 </param>
        /// <param name="e"> ロードのイベント情報です。 </param>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The rows are made again on every load, from the rooms as they stand.
            if (DataContext is VentilationCountViewModel vm)
            {
                vm.Update();
                VentilationCountView.ShowRows(dataGrid, vm);
            }

            // Settings and command bindings are applied on every load, because unloading undoes
            // the settings.
            gridControl.LoadSetting();

            gridControl.AddCommandBindings();
        }

        /// <summary> アンロードで呼び出されるハンドラです。 </summary>
        /// <param name="sender"> 起動元です。 </param>
        /// <param name="e"> アンロードのイベント情報です。 </param>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (gridControl != null)
            {
                gridControl.UnloadSetting();
            }
        }

    }
}
