/*
 * Shows a dialog grid of import conditions whose rows come from the view model taken from
 * DataContext, and colors each cell by comparing it with current data. On the first Loaded event
 * the view subscribes to the view model, hands it closing callbacks and wraps the grid in an edit
 * control. Each Loaded then fills the grid, sets an initial active cell and loads grid settings,
 * which Unloaded releases. A property change named "this" rebinds DataContext and refills the
 * grid, and window placement is restored from and saved to app config.
 */
using System;
using Belnedex.Seacd.ViewModel;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System.Windows;
using GrapeCity.Windows.SpreadGrid;
using System.Windows.Media;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// StabroファイルImportView.xaml の相互作用ロジック
    /// </summary>
    public partial class StabroFileImportView : Window
    {
        #region フィールド

        private StabroFileImportViewModel vm;
        private EditGridControl<StabroFileImportViewModel.ImportCondition> gridControl;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// StabroFileImportViewインスタンスを生成する。
        /// </summary>
        public StabroFileImportView()
        {
            InitializeComponent();
        }

        #endregion

        #region イベントハンドラ

        /// <summary>
        /// The vm == null guard makes subscriptions and control creation one-time, while the grid
        /// fill and initial active cell run on every Loaded.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            var grid = itemGrid;
            if (vm == null && DataContext != null)
            {
                vm = (StabroFileImportViewModel)DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;
                vm.EnterCloseViewHandler = () => DialogResult = true;
                vm.CloseViewHandler = () => Close();

                gridControl = new EditGridControl<StabroFileImportViewModel.ImportCondition>(grid, vm.ImportEditGrid);
                gridControl.AddEventHandler();
            }
            if (vm != null)
            {
                UpdateGrid(grid);
                // Replaces the active cell that UpdateGrid restored with the first unlocked cell
                // found by GetInitActivCellPosition.
                grid.ActiveCellPosition = GetInitActivCellPosition(grid);
            }

            if (gridControl != null)
            {
                gridControl.LoadSetting();
                grid.Focus();
                gridControl.AddCommandBindings();
            }

            // Runs even without a view model, so header highlighting is always turned off.
            grid.HighlightHeader = HighlightHeader.None;
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (gridControl != null)
            {
                gridControl.UnloadSetting();
            }
        }

        /// <summary>
        /// ViewModlオブジェクトのプロパティ変更時のイベント。
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト。</param>
        /// <param name="e"><see cref="System.ComponentModel.PropertyChangedEventArgs"/>インスタンス。</param>
        void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the "this" property name triggers work; any other name is ignored.
            if (e.PropertyName == "this")
            {
                // DataContext更新のためViewModelを一度外してから戻す
                var oldVm = DataContext;
                DataContext = null;
                DataContext = oldVm;

                UpdateGrid(itemGrid);
            }
        }

        /// <summary>
        /// グリッドを更新する。
        /// </summary>
        /// <param name="grid">グリッド</param>
        private void UpdateGrid(GcSpreadGrid grid)
        {
            // Row count is set directly without first resetting it to zero, and only the active
            // cell is kept, not the selection.
            var oldPosition = grid.ActiveCellPosition;

            grid.RowCount = vm.ImportEditGrid.RowCount;

            for (int r = 0; r < grid.RowCount; r++)
            {
                // IsAllMatch is read once per row. When true, every cell in the row turns gray;
                // otherwise each cell is red when IsMatch is false and default otherwise. For
                // example, a row with one differing column shows that cell red and the rest in the
                // default color.
                bool isAllMatch = vm.IsAllMatch(r);

                for (int c = 0; c < grid.ColumnCount; c++)
                {
                    gridControl.UpdateCellValue(r, c);
                    gridControl.SetCellLockedAndBackground(r, c);

                    if (isAllMatch)
                    {
                        // 全列一致ならグレーで表示
                        grid[r, c].Foreground = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                    }
                    else if (!vm.IsMatch(r, c))
                    {
                        // 現在データと異なるデータなら赤で表示
                        grid[r, c].Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                    }
                    else
                    {
                        // Null restores the default foreground, clearing a color set on the same
                        // cell by an earlier fill.
                        grid[r, c].Foreground = null;
                    }
                }
            }

            // The old row and column are handed to GetNewActiveCellPosition, which returns the
            // cell that becomes active after the refill.
            grid.ActiveCellPosition = gridControl.GetNewActiveCellPosition(oldPosition.Row, oldPosition.Column);
        }

        /// <summary>
        /// 初期選択セルを返却する。
        /// </summary>
        /// <param name="grid">グリッド</param>
        /// <returns>初期選択セル</returns>
        public CellPosition GetInitActivCellPosition(GcSpreadGrid grid)
        {
            // Returns CellPosition.Empty when the scan finds no unlocked cell, which includes a
            // grid with no rows.
            var initPosition = CellPosition.Empty;
            bool isBreakLoop = true;

            // アクティブセルを初期化, Lockセルでない最初のセルにフォーカスを設定
            for (int r = 0; r < grid.RowCount; r++)
            {
                for (int c = 0; c < grid.ColumnCount; c++)
                {
                    if (vm.ImportEditGrid.CellView.IsLocked(r, c) != true)
                    {
                        initPosition = new CellPosition(r, c);
                        // This break exits only the column loop; the outer loop is left by the
                        // isBreakLoop check below.
                        break;
                    }
                }
                if (isBreakLoop) break;
            }
            return initPosition;
        }

        /// <summary>
        /// ダイアログ起動前に呼ばれるメソッド。
        /// </summary>
        /// <param name="e">イベント引数。</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The stored key is the type name plus _Placement, i.e.
            // StabroFileImportView_Placement, the same key OnClosing writes.
            base.OnSourceInitialized(e);

            // Placement復元
            string placementJsonString = AppConfig.Current.GetValue(GetType().Name + "_Placement", null);
            if (placementJsonString != null)
            {
                var placementInfo = CommonEntity.EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(placementJsonString);
                WindowInitializeTools.SetPlacement(this, placementInfo);
            }
            WindowInitializeTools.SetMinMaxButton(this, false, true);
        }

        /// <summary>
        /// ダイアログ終了時のイベント。
        /// </summary>
        /// <param name="e">イベント引数。</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // Placement is saved on every close and written to the config file immediately.
            var placementInfo = WindowInitializeTools.GetPlacement(this);
            string placementJsonString = CommonEntity.EntityBase.SerializeJson(placementInfo);
            // Placement保存
            AppConfig.Current.SetValue(GetType().Name + "_Placement", placementJsonString);
            AppConfig.Current.SaveFile();
        }

        /// <summary>
        /// メッセージボックス出力イベント。
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト。</param>
        /// <param name="e">イベント引数。</param>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // Passing this as owner ties the message box to this dialog, and the pressed button is
            // stored in e.Result for the view model to read.
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        #endregion
    }
}
