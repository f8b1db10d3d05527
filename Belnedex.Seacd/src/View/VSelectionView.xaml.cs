/*
 * A WPF window that shows the rows of the view model's VAppGrid in a spread grid, with two child
 * views beside it, and redraws the grid when view models report changes. The constructor shows a
 * wait cursor, and the first activation puts the earlier cursor back. Loaded takes the view model
 * from DataContext, hooks up its close callbacks, builds the EditGridControl and fills the grid. A
 * PropertyChanged named "this", from the main view model or a child view model, rebuilds
 * everything and refreshes the other children; AbstractGridBase.UpdateGridRow redraws only the
 * active row. Window placement is read from AppConfig when the window's source is initialized and
 * written back when it closes.
 */
using GrapeCity.Windows.SpreadGrid;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VSelectionView.xaml の相互作用ロジック
    /// </summary>
    public partial class VSelectionView : Window
    {

        /// <summary>
        /// 振り分け選定画面のviewmodel
        /// </summary>
        private VSelectionViewModel vm;

        /// <summary>
        /// 画面が初期表示完了しているかどうかを判定するためのフラグ
        /// true:初期表示完了済み,false:初期表示完了前
        /// </summary>
        private bool isActivated;

        /// <summary>
        /// OverrideCursorを解除するために事前に持っていたカーソルを保持しておくフィールド
        /// 本来はnullを保持すれば解除になるが、もしほかのオーバーライドカーソルをすでに持っていた場合は
        /// そちらを保持しておきたいのでこのフィールドを持ってOverrideCursorを解除する
        /// </summary>
        private readonly Cursor preOverrideCursor;

        /// <summary>
        /// 共通グリッドコントロール部
        /// </summary>
        public EditGridControl<VSelectionViewModel.VApplianceInfo> gridControl;

        /// <summary>
        /// 子ビューのコントロールを格納するリスト
        /// </summary>
        private readonly List<ContentControl> childControls = new List<ContentControl>();

        /// <summary>
        /// VSelectionViewオブジェクトを初期化する
        /// </summary>
        public VSelectionView()
        {
            // Starts false so that only the first OnActivated call restores the cursor.
            this.isActivated = false;
            // Saves any override cursor already in place, so that one is put back later instead of
            // being cleared; the wait cursor stays until the window is first activated.
            this.preOverrideCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            this.InitializeComponent();
        }

        /// <summary>
        /// 子ビューのコントロールを登録し、変更を検知するハンドラを追加する
        /// </summary>
        public void SetChildControls()
        {
            // Each child's DataContext is cast to ViewModelBase when handlers are added, so the
            // children's view models must be set before this is called.
            childControls.Add(vSelectionResultListView);
            childControls.Add(vPqCurveView);
            AddChildPropertyChangedHandler();
        }

        /// <summary>
        /// Window.Loadedイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            var grid = this.itemGrid;

            // DataContextに設定されたVSelectionViewModelをここで取得する
            if (vm == null && DataContext != null)
            {
                // Runs only while vm is still null, so a repeated Loaded event does not subscribe
                // vm_PropertyChanged a second time or rebuild gridControl.
                vm = (VSelectionViewModel)DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                // Setting DialogResult to true ends a window shown with ShowDialog and reports
                // success to the caller; CloseViewHandler closes it without setting a result.
                vm.EnterCloseViewHandler = () => DialogResult = true;
                vm.CloseViewHandler = () => this.Close();

                // グリッドを構成する
                gridControl = new EditGridControl<VSelectionViewModel.VApplianceInfo>(grid, vm.VAppGrid, true);
            }

            // Runs on every Loaded event, so a reloaded window refills all rows from the view
            // model.
            if (vm != null)
            {
                UpdateGrid(grid);
            }
            if (gridControl != null)
            {
                // Enter moves the cursor to the right; the settings and command bindings added
                // here are undone in this_Unloaded.
                gridControl.LoadSetting(GridControlBase.EnterDirections.Right);
                gridControl.AddCommandBindings();
            }
        }

        /// <summary>
        /// Window.Unloadedイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (gridControl != null)
            {
                gridControl.UnloadSetting();
                // Clears every command binding on the window, not only the grid's.
                CommandBindings.Clear();
            }
        }

        /// <summary>
        /// vm.PropertyChangedイベントハンドラ
        /// ビューモデルでプロパティに変更があった時に発行されます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var grid = this.itemGrid;
            // 画面再新が必要な場合に使う
            if (e.PropertyName == "this")
            {
                // 画面を更新する前にDataContextをNullに上書きするのは、
                // そうしないとVSelectionResultListVIewViewModelのBind Resetが機能しないピンポイントな理由から。
                // DataContext自体を上から上書きするのは、
                // あとからUpdateGridを行うと日本語環境でBackgroundプロパティ変更に不具合が起きるため
                var refDataContext = this.DataContext;
                this.DataContext = null;
                this.DataContext = refDataContext;

                UpdateGrid(grid);

                // 子ビューのデータ更新前でプロパティ変更イベントを止めないと激重になる
                RemoveChildPropertyChangedHandler();
                // Skips the child whose view model raised the event, since it already holds the
                // change; every other child gets Update and then OnBindReset.
                foreach (var child in childControls)
                {
                    if (sender != child.DataContext)
                    {
                        var childVM = (ViewModelBase)child.DataContext;
                        childVM.Update();
                        childVM.OnBindReset();
                    }
                }
                // Handlers are added back only after all child updates, so events raised during
                // Update do not re-enter this method.
                AddChildPropertyChangedHandler();
                return;
            }
            // Redraws every column of the grid's active row only, without rebuilding the whole
            // grid.
            if (e.PropertyName == AbstractGridBase.UpdateGridRow)
            {
                // アクティブ行の更新が必要な場合に使う
                UpdateGridRow(grid.ActiveRowIndex, grid.ColumnCount);
            }
        }

        /// <summary>
        /// HwndSourceを含め、Windowが初期化された直後に発生するイベントのハンドラ
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            //大きさ・位置,ウインドウ状態を復元する
            string placementString = AppConfig.Current.GetValue(GetType().Name + "_Placement", null);
            // The key is the type name plus "_Placement", for example "VSelectionView_Placement";
            // with no saved value the window keeps its default size and position.
            if (placementString != null)
            {
                var placementInfo = CommonEntity.EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(placementString);
                WindowInitializeTools.SetPlacement(this, placementInfo);
            }
            WindowInitializeTools.SetMinMaxButton(this, false, true);
        }

        /// <summary>
        /// ウィンドウがアクティブになったときに発生するイベント
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (!this.isActivated)
            {
                // Restores the cursor captured in the constructor, which may be null or another
                // override cursor.
                Mouse.OverrideCursor = this.preOverrideCursor;

                this.isActivated = true;
            }
        }

        /// <summary>
        /// 窓を閉じようとするときに発生するイベント
        /// 窓を閉じれないように設定する機能などに活用される。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Placement is saved whether or not a handler has set e.Cancel.
            base.OnClosing(e);

            //大きさ、位置、並びにウインドウ状態を保存
            Belnedex.Seacd.Model.AppConfig.Current.SetValue(GetType().Name + "_Placement",
                CommonEntity.EntityBase.SerializeJson(WindowInitializeTools.GetPlacement(this)));
            // Writes the configuration to file at once, so the placement survives even if the
            // application ends later without saving.
            Belnedex.Seacd.Model.AppConfig.Current.SaveFile();
        }

        /// <summary>
        /// 子ビューの変更を検知して親ビューに伝えるハンドラを追加する
        /// </summary>
        private void AddChildPropertyChangedHandler()
        {
            // Each call adds one more subscription, so calls must pair with
            // RemoveChildPropertyChangedHandler or the handler runs more than once per event.
            foreach (var child in childControls)
            {
                ((ViewModelBase)child.DataContext).PropertyChanged += vm_PropertyChanged;
            }
        }

        /// <summary>
        /// 子ビューの変更を検知して親ビューに伝えるハンドラを除去する
        /// </summary>
        private void RemoveChildPropertyChangedHandler()
        {
            foreach (var child in childControls)
            {
                ((ViewModelBase)child.DataContext).PropertyChanged -= vm_PropertyChanged;
            }
        }

        /// <summary>
        /// SpreadGridを更新する。
        /// </summary>
        private void UpdateGrid(GcSpreadGrid grid)
        {
            VSelectionViewModel.VApplianceGrid applianceGrid = vm.VAppGrid;

            // Active cell and selection are captured before the row count is reset, so they can be
            // restored after the rows are rebuilt.
            CellPosition pos = grid.ActiveCellPosition;
            ReadOnlyCollection<CellRange> selection = grid.SelectedRanges;

            // 行数を一度0にしてから設定し直し、全行を更新する
            grid.RowCount = 0;
            grid.RowCount = applianceGrid.RowCount;

            int rowCount = grid.RowCount;
            int colCount = grid.ColumnCount;

            for (int i = 0; i < rowCount; i++)
            {
                UpdateGridRow(i, colCount);
            }

            // With zero rows there is no cell to restore, so the saved position is applied only
            // when rows exist.
            if (grid.RowCount > 0)
            {
                gridControl.SetCellPosition(pos, selection);
            }
        }

        /// <summary>
        /// For each column it writes the cell value and then sets the lock state and background;
        /// for example, columnCount 5 gives five pairs of calls for that row.
        /// </summary>
        private void UpdateGridRow(int row, int columnCount)
        {
            for (int i = 0; i < columnCount; i++)
            {
                gridControl.UpdateCellValue(row, i);
                gridControl.SetCellLockedAndBackground(row, i);
            }
        }
    }


}
