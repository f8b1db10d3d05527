/*
 * Lets the user edit the supply (入口) and exhaust (出口) airflow volumes and direct-input flags for
 * one or more nodes together, using a single grid row. The grid constructor collects the matching
 * junctions from every node and reduces each value to one shared value, or to null when the
 * junctions disagree. VAirflowRoomSettingInfo holds the edited values and keeps a copy of the
 * values it was loaded with. When OK is pressed, the handler writes the edits back to every
 * junction of every node and then closes the view. The cell view and the colour and checkbox
 * helpers all read their state from that single row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 給気／排気設備区間グリッドの設定
    /// </summary>
    public class VAirflowRoomSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// 風量を表示するグリッド用ViewModel
        /// </summary>
        public class VAirflowRoomSettingGrid : AbstractGrid<VAirflowRoomSettingInfo>
        {
            /// <summary>
            /// カラム
            /// </summary>
            public enum Cols
            {
                /// <summary>
                /// The integer value of each member is the column key in InitDic and in the cell
                /// checks, so reordering the members changes which property each column binds to.
                /// </summary>
                給気_設計風量,
                給気_直接入力,
                排気_設計風量,
                排気_直接入力
            }

            /// <summary>
            /// 親viewModel
            /// </summary>
            private readonly VAirflowRoomSettingViewModel vm;

            /// <summary>
            /// 給排気風量
            /// </summary>
            private List<VAirflowRoomSettingInfo> rowItems;

            /// <summary>
            /// constructor
            /// </summary>
            public VAirflowRoomSettingGrid(VAirflowRoomSettingViewModel vm)
            {
                // vm must be assigned before GetGridRowItems runs, because that method reads
                // vm.Nodes and vm.Project.
                this.vm = vm;

                // The cell view keeps a reference to this grid and calls GetRowItem on it to
                // decide locking and visibility.
                CellView = new VAirflowRoomSettingGridCellView(this);

                // The row is built only once, here, so the grid shows the junction values as they
                // were when the dialog opened.
                rowItems = GetGridRowItems();
            }

            /// <summary>
            /// グリッドの行情報
            /// </summary>
            /// <returns></returns>
            private List<VAirflowRoomSettingInfo> GetGridRowItems()
            {
                // The list always receives exactly one row that merges the values of all nodes,
                // whatever the number of nodes.
                var ret = new List<VAirflowRoomSettingInfo>();

                //入口と出口の風量い要素は最初に設定されたノードから取得する A-9583
                var supplyNodeJunctions = new List<VAirflowJunction>();
                var exhstNodeJunctions = new List<VAirflowJunction>();
                // Junctions from every node are pooled, so the agreement checks below span all
                // selected nodes and not one node at a time.
                foreach (var node in vm.Nodes)
                {
                    supplyNodeJunctions.AddRange(vm.Project.VAirflowContainer.GetNodeJunctions(node, VAirflowJunction.GateTypes.入口, false));
                    exhstNodeJunctions.AddRange(vm.Project.VAirflowContainer.GetNodeJunctions(node, VAirflowJunction.GateTypes.出口, false));
                }
                decimal? supplyAirVolume = null;
                bool? isSupplyAirVolumeInput = null;
                // A value is kept only when every junction agrees. Volumes 100 and 100 give 100,
                // while 100 and 200 give null. With no junctions the count is 0 and the value
                // stays null, so FirstOrDefault is only reached when at least one junction exists.
                if (supplyNodeJunctions.Select(x => x.AirVolume).Distinct().Count() == 1)
                {
                    supplyAirVolume = supplyNodeJunctions.FirstOrDefault().AirVolume;
                }
                // Mixed flags give null. This null later shows as the third checkbox state and
                // tells OkExecute to leave each junction's own flag unchanged.
                if (supplyNodeJunctions.Select(x => x.IsAirVolumeInput).Distinct().Count() == 1)
                {
                    isSupplyAirVolumeInput = supplyNodeJunctions.FirstOrDefault().IsAirVolumeInput;
                }

                decimal? exhaustAirVolume = null;
                bool? isExhaustAirVolumeInput = null;
                // Exhaust junctions are reduced by the same all-or-nothing rule as supply,
                // independently, so supply can agree while exhaust is null.
                if (exhstNodeJunctions.Select(x => x.AirVolume).Distinct().Count() == 1)
                {
                    exhaustAirVolume = exhstNodeJunctions.FirstOrDefault().AirVolume;
                }
                if (exhstNodeJunctions.Select(x => x.IsAirVolumeInput).Distinct().Count() == 1)
                {
                    isExhaustAirVolumeInput = exhstNodeJunctions.FirstOrDefault().IsAirVolumeInput;
                }

                // The merged values also become the row's Init values, which OkExecute compares
                // against to detect edits.
                ret.Add(new VAirflowRoomSettingInfo(vm, supplyAirVolume, isSupplyAirVolumeInput, exhaustAirVolume, isExhaustAirVolumeInput));

                return ret;
            }

            /// <summary>
            /// 見出しとグリッドの行
            /// </summary>
            public override IList<VAirflowRoomSettingInfo> RowItems
            {
                get
                {
                    // Whenever rowItemList is null, it is filled from the list built in the
                    // constructor rather than by reading the junctions again.
                    if (rowItemList == null)
                    {
                        rowItemList = rowItems;
                    }

                    return rowItemList;
                }
            }

            /// <summary>
            /// 再描画
            /// </summary>
            public override void Redraw()
            {
                base.Redraw();
                // After the base redraw, the parent view model resets its bindings so the view
                // picks up the redrawn grid.
                vm.OnBindReset();
            }

            /// <summary>
            /// 行を再描画
            /// </summary>
            public override void RedrawRow()
            {
                base.RedrawRow();
                // The parent raises a change notification for UpdateGridRow so the view refreshes
                // the row.
                vm.OnPropertyChanged(UpdateGridRow);
            }

            /// <summary>
            /// 辞書の初期化
            /// </summary>
            protected override void InitDic()
            {
                var dic = GridColInfo.Dictionary;
                var ownerType = typeof(VAirflowRoomSettingInfo);
                // The property names are strings resolved against VAirflowRoomSettingInfo, so they
                // must match its property names exactly. The format renders 12345 as "12,345" and
                // 0 as "0".
                dic.Add((int)Cols.給気_設計風量, new GridValueColInfo("SupplyAirVolume", ownerType, "###,###,##0"));
                // The flag columns have no format string, since they hold a checkbox state rather
                // than a number.
                dic.Add((int)Cols.給気_直接入力, new GridValueColInfo("IsSupplyAirVolumeInput", ownerType, null));
                dic.Add((int)Cols.排気_設計風量, new GridValueColInfo("ExhaustAirVolume", ownerType, "###,###,##0"));
                dic.Add((int)Cols.排気_直接入力, new GridValueColInfo("IsExhaustAirVolumeInput", ownerType, null));
            }

            /// <summary>
            /// セルの表示 文字色
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool GetCellForegroundIsChanged(int row, int col)
            {
                VAirflowRoomSettingInfo r = GetRowItem(row);

                // A volume cell gets the changed text colour unless its flag is explicitly false.
                // A null (mixed) flag or a true flag both return true.
                if (col == (int)Cols.給気_設計風量)
                {
                    //明示的にfalseが設定されていないことを確認
                    if (r.IsSupplyAirVolumeInput == null || r.IsSupplyAirVolumeInput != false)
                    {
                        return true;
                    }
                }
                // Same rule for the exhaust volume column, driven only by the exhaust flag.
                if (col == (int)Cols.排気_設計風量)
                {
                    //明示的にfalseが設定されていないことを確認
                    if (r.IsExhaustAirVolumeInput == null || r.IsExhaustAirVolumeInput != false)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// セルの表示　CheckBoxの3状態
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool GetCheckBoxCellThreeStateIsChanged(int row, int col)
            {
                VAirflowRoomSettingInfo r = GetRowItem(row);

                if (col == (int)Cols.給気_直接入力)
                {
                    // The three-state checkbox appears only with several nodes whose flags
                    // disagreed at load. It checks the Init value, so it stays true even after the
                    // user picks a state. With a single node this always returns false.
                    if (vm.IsSingleNode == false)
                    {
                        //InitIsSupplyAirVolumeInputはnullの場合がある
                        if (r.InitIsSupplyAirVolumeInput == null)
                        {
                            return true;
                        }
                    }
                }
                if (col == (int)Cols.排気_直接入力)
                {
                    if (vm.IsSingleNode == false)
                    {
                        //InitIsExhaustAirVolumeInputはnullの場合がある
                        if (r.InitIsExhaustAirVolumeInput == null)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// 表示行　単一人数・複数人数兼用
        /// </summary>
        public class VAirflowRoomSettingInfo
        {
            /// <summary>
            /// 親viewModel
            /// </summary>
            private readonly VAirflowRoomSettingViewModel vm;

            /// <summary>
            /// 給気設計風量（値）
            /// </summary>
            private decimal? supplyAirVolume;

            /// <summary>
            /// 給気直接入力（フラグ）
            /// </summary>
            private bool? isSupplyAirVolumeInput = false; //A-6034 直接入力の初期値をfalseにしておく。初期値falseなので表示はされる。

            /// <summary>
            /// 排気設計風量（値）
            /// </summary>
            private decimal? exhaustAirVolume;

            /// <summary>
            /// 排気直接入力（フラグ）
            /// </summary>
            private bool? isExhaustAirVolumeInput = false; //A-6034 直接入力の初期値をfalseにしておく。初期値falseなので表示はされる。

            /// <summary>
            /// constructor
            /// </summary>
            public VAirflowRoomSettingInfo(
                VAirflowRoomSettingViewModel vm,
                decimal? supplyAirVolume,
                bool? isSupplyAirVolumeInput,
                decimal? exhaustAirVolume,
                bool? isExhaustAirVolumeInput)
            {
                this.vm = vm;

                // The constructor arguments replace the fields' initial false values, so a null
                // argument leaves the flag null.
                this.supplyAirVolume = supplyAirVolume;
                this.isSupplyAirVolumeInput = isSupplyAirVolumeInput;
                this.exhaustAirVolume = exhaustAirVolume;
                this.isExhaustAirVolumeInput = isExhaustAirVolumeInput;

                // The Init properties are read-only after this point and serve as the baseline for
                // change detection on OK.
                InitSupplyAirVolume = supplyAirVolume;
                InitIsSupplyAirVolumeInput = isSupplyAirVolumeInput;
                InitExhaustAirVolume = exhaustAirVolume;
                InitIsExhaustAirVolumeInput = isExhaustAirVolumeInput;
            }

            /// <summary>
            /// 給気設計風量
            /// </summary>
            public decimal? SupplyAirVolume
            {
                get { return supplyAirVolume; }

                set
                {
                    // The comparison uses the raw incoming value, before
                    // GetEffectiveRangeAirVolume adjusts it. Any differing value, including
                    // clearing the cell to null, turns the direct-input flag on.
                    if (supplyAirVolume != value)
                    {
                        supplyAirVolume = VContainer.GetEffectiveRangeAirVolume(value);

                        //設計風量が入力されたら直接入力もONにする
                        IsSupplyAirVolumeInput = true;
                    }
                }
            }

            /// <summary>
            /// 給気直接入力
            /// </summary>
            public bool? IsSupplyAirVolumeInput
            {
                get { return isSupplyAirVolumeInput; }

                set
                {
                    // No change notification is raised here; the view refreshes through the grid's
                    // redraw calls.
                    if (isSupplyAirVolumeInput != value)
                    {
                        isSupplyAirVolumeInput = value;
                    }
                }
            }

            /// <summary>
            /// 排気設計風量
            /// </summary>
            public decimal? ExhaustAirVolume
            {
                get { return exhaustAirVolume; }

                set
                {
                    if (exhaustAirVolume != value)
                    {
                        // Exhaust follows the supply rule: the value is passed through
                        // GetEffectiveRangeAirVolume and the exhaust flag is set to true.
                        exhaustAirVolume = VContainer.GetEffectiveRangeAirVolume(value);

                        //設計風量が入力されたら直接入力もONにする
                        IsExhaustAirVolumeInput = true;
                    }
                }
            }

            /// <summary>
            /// 排気直接入力
            /// </summary>
            public bool? IsExhaustAirVolumeInput
            {
                get { return isExhaustAirVolumeInput; }

                set
                {
                    if (isExhaustAirVolumeInput != value)
                    {
                        // Stores the flag only; nothing else on the row depends on it until OK is
                        // pressed.
                        isExhaustAirVolumeInput = value;
                    }
                }
            }


            /// <summary>
            /// 給気設計風量の初期値
            /// </summary>
            public decimal? InitSupplyAirVolume { get; }

            /// <summary>
            /// 給気直接入力の初期値
            /// </summary>
            public bool? InitIsSupplyAirVolumeInput { get; }

            /// <summary>
            /// 排気設計風量の初期値
            /// </summary>
            public decimal? InitExhaustAirVolume { get; }

            /// <summary>
            /// 排気直接入力の初期値
            /// </summary>
            public bool? InitIsExhaustAirVolumeInput { get; }

        }

        /// <summary>
        /// セルのレイアウトを制御する
        /// </summary>
        public class VAirflowRoomSettingGridCellView : ICellView
        {
            /// <summary>
            /// グリッドのViewModel
            /// </summary>
            private readonly VAirflowRoomSettingGrid viewModelGrid;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public VAirflowRoomSettingGridCellView(VAirflowRoomSettingGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// セル編集可否判定
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool? IsLocked(int row, int col)
            {
                VAirflowRoomSettingInfo r = viewModelGrid.GetRowItem(row);
                // A missing row is locked. For an existing row it returns null instead of false,
                // so this method imposes no lock of its own.
                if (r == null) return true;

                return null;
            }

            /// <summary>
            /// ボタン表示のみセル用
            /// </summary>
            public bool IsValueVisible(int row, int col)
            {
                VAirflowRoomSettingInfo r = viewModelGrid.GetRowItem(row);
                // The value is hidden only when the row does not exist.
                if (r == null) return false;

                return true;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="project"></param>
        /// <param name="nodes"></param>
        public VAirflowRoomSettingViewModel(Project project, List<VAirflowNode> nodes)
        {
            Project = project;
            Nodes = nodes;

            // Zero or one node counts as single. Grid checks use this to decide whether the third
            // checkbox state can appear.
            IsSingleNode = nodes.Count <= 1;

            //単一人数区間は、室評価因子で一つしか存在しないので、必要換気量を表示
            if (IsSingleNode)
            {
                // With a single node, its room's required ventilation is shown directly.
                NecessaryVentilationVolume = nodes.FirstOrDefault().GetRoom(project.RoomContainer).Ventilation.NecessaryVentilationVolume;
            }
            //複数人数区間は、必要換気量が全て同一なら値を表示して、異なる場合は表示しない
            else
            {
                var rooms = nodes.Select(x => x.GetRoom(project.RoomContainer)).ToList();
                // All rooms agreeing gives their common value, for example 300 and 300 give 300.
                // Any difference, such as 300 and 400, gives null, and the string property then
                // returns null.
                NecessaryVentilationVolume = rooms.Select(x => x.Ventilation.NecessaryVentilationVolume).Distinct().Count() <= 1
                        ? rooms.FirstOrDefault().Ventilation.NecessaryVentilationVolume : (decimal?)null;
            }

            // The grid is created after Project, Nodes, IsSingleNode and the ventilation value are
            // set, because its constructor and cell checks read them from this view model.
            ItemGrid = new VAirflowRoomSettingGrid(this);

            //キャンセル・×ボタン
            CancelCommand = new DelegateCommand(
                () => true,
                () => CloseView()
            );

            //Okボタンの制御
            OkCommand = new DelegateCommand(
                () => true,
                OkExecute //行の入力判定を削除したら、特にチェック処理は必要なくなり、コマンド処理だけして無効化状態を常にfalseにするのとほぼ同じだが、挙動が変化するので、判定を残す見た目方式にしておく
            );
        }


        #region プロパティ

        /// <summary>
        /// プロジェクト
        /// </summary>
        public Project Project { get; }

        /// <summary>
        /// 給気／排気設備区間
        /// </summary>
        public List<VAirflowNode> Nodes { get; }

        /// <summary>
        /// 単一人数区間の場合に true
        /// </summary>
        public bool IsSingleNode { get; }


        /// <summary>
        /// 必要換気量の文字列
        /// </summary>
        public string NecessaryVentilationVolumeString
        {
            get
            {
                // Returning null when the rooms disagree leaves the label empty rather than
                // showing a number.
                if (NecessaryVentilationVolume == null) return null;
                // For example, 1500 becomes "1,500  m³/h", with two spaces before the unit.
                return NecessaryVentilationVolume.Value.ToString("#,###,##0") + "  m³/h";
            }
        }

        public VAirflowRoomSettingGrid ItemGrid { get; private set; }

        #endregion

        /// <summary>
        /// 必要換気量.
        /// </summary>
        private decimal? NecessaryVentilationVolume { get; }

        #region Command
        /// <summary>
        /// [OK]ボタンコマンドプロパティ.
        /// </summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// キャンセルボタンコマンドプロパティ.
        /// </summary>
        public ICommand CancelCommand { get; private set; }
        #endregion


        #region Publicメソッド


        /// <summary>
        /// 更新
        /// </summary>
        public override void Update()
        {
            // Updating the view model only forwards to the grid.
            ItemGrid.Update();
        }

        #endregion


        /// <summary>
        /// OKボタンを押し、viewを閉じる.
        /// </summary>
        private void OkExecute()
        {
            // Focus moves to the OK button before the row values are read and written to the
            // junctions.
            SetOkButtonFocus();

            // There is only one row, so its values apply to every node.
            var info = ItemGrid.RowItems.FirstOrDefault();
            if (info != null)
            {
                //給気／排気設備区間の風量を設定する
                foreach (var node in Nodes)
                {
                    //入口と出口の要素 A-9583
                    foreach (var supply in Project.VAirflowContainer.GetNodeJunctions(node, VAirflowJunction.GateTypes.入口, false))
                    {
                        // The volume is written only if it differs from the loaded value. With
                        // mixed loaded volumes (Init null) and no edit, each junction keeps its
                        // own value. Entering 150 writes 150 to all of them.
                        if (info.SupplyAirVolume != info.InitSupplyAirVolume)
                        {
                            supply.AirVolume = info.SupplyAirVolume;
                        }
                        // The flag is written whenever it is not null, even if unchanged. A null
                        // flag, meaning mixed and untouched, leaves each junction's flag as it
                        // was.
                        if (info.IsSupplyAirVolumeInput != null)
                        {
                            supply.IsAirVolumeInput = (bool)info.IsSupplyAirVolumeInput;
                        }
                    }
                    foreach (var exhasut in Project.VAirflowContainer.GetNodeJunctions(node, VAirflowJunction.GateTypes.出口, false))
                    {
                        // The exhaust side follows the same rules using its own Init values and
                        // flag.
                        if (info.ExhaustAirVolume != info.InitExhaustAirVolume)
                        {
                            exhasut.AirVolume = info.ExhaustAirVolume;
                        }
                        if (info.IsExhaustAirVolumeInput != null)
                        {
                            exhasut.IsAirVolumeInput = (bool)info.IsExhaustAirVolumeInput;
                        }
                    }
                }
            }

            // The view closes only after all junctions have been updated.
            EnterCloseView();
        }

        #region private method

        /// <summary>
        /// メッセージ表示
        /// </summary>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        private void ShowMessage(string message, string caption = "")
        {
            // Shows a message with a single OK button and an exclamation icon; the caption
            // defaults to empty.
            Messenger.Send(new Belnedex.Seacd.Logic.MessengerMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation));
        }

        /// <summary>
        /// メッセージ表示（button, icon指定）
        /// </summary>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        /// <param name="button"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Returns the button the user chose, as reported back through the messenger.
            return Messenger.Send(new Belnedex.Seacd.Logic.MessengerMessage(message, caption, button, icon));
        }

        /// <summary>
        /// OK表示のメッセージ
        /// </summary>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        /// <returns></returns>
        private MessageBoxResult ShowOkMessage(string message, string caption)
        {
            // Fixes the button to OK and the icon to exclamation, and still returns the result
            // from the messenger.
            return ShowMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
        #endregion
    }
}
