/*
 * Backs a dialog that re-selects ventilation appliance specs automatically and applies the chosen
 * ones to the project. The nested grid builds its rows lazily from the current project's
 * auto-selection ventilation systems, pairing each with the first appliance info whose system uid
 * matches. AutoSelection asks every row to compute a proposed spec from its maker catalog and
 * group, then redraws the grid. OK applies only checked rows whose proposed spec differs from the
 * current one, inside a single undo record, then refreshes the main view and closes. The cell view
 * locks every displayed column except the selection check box.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static Belnedex.Seacd.Model.ApplianceContainer;
using static Belnedex.Seacd.Model.VSystem;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// <see cref="VAppAutoSelectionViewModel"/>クラス
    /// </summary>
    public class VAppAutoSelectionViewModel : ViewModelBase
    {
        #region コンストラクタ・デストラクタ
        /// <summary>
        /// 新規インスタンスを生成する
        /// </summary>
        /// <param name="project"> 物件 </param>
        public VAppAutoSelectionViewModel(Project project)
        {
            this.Project = project;

            // The grid keeps a back-reference to this view model, which it uses for redraw
            // notifications and to reach the project's appliance infos when it builds rows.
            this.VAppAutoSelectionViewModelGrid = new VAppAutoSelectionGrid(this);

            // OK is enabled only while at least one row is checked.
            this.OkCommand = new DelegateCommand(this.OkCanExecute, this.OkExecute);
            // Cancel is always enabled and closes the view without touching any appliance spec.
            this.CancelCommand = new DelegateCommand(() => true, () => this.CloseView());
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 物件を取得する
        /// </summary>
        public Project Project { get; private set; }
        /// <summary>
        /// グリッド情報を取得する
        /// </summary>
        public VAppAutoSelectionGrid VAppAutoSelectionViewModelGrid { get; private set; }
        #endregion

        #region コマンド
        /// <summary>
        /// OKコマンドを取得する
        /// </summary>
        public ICommand OkCommand { get; private set; }
        /// <summary>
        /// キャンセルコマンドを取得する
        /// </summary>
        public ICommand CancelCommand { get; private set; }
        #endregion

        #region メソッド
        /// <summary>
        /// OKコマンドの実行可能状態を取得する
        /// </summary>
        /// <returns>
        /// コマンドを実行できる場合は True 
        /// コマンドを実行できない場合は False
        /// </returns>
        private bool OkCanExecute()
        {
            // Reading the grid's rows here can trigger the first, lazy build of the row list; the
            // returned sequence is filtered afresh on each call, so the current check states are
            // used.
            var updateRowItems = GetUpdateRowItems();

            return updateRowItems != null && updateRowItems.Any();
        }

        /// <summary>
        /// OKコマンドのExecuteメソッド
        /// </summary>
        private void OkExecute()
        {
            // The previous cursor is saved so that the finally block can restore it even if
            // applying the specs throws.
            var oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                // Every spec replacement and the project update below share this one record,
                // closed by EndRecord with the same id.
                var nowdoId = Project.DoRecordServer.BeginRecord("換気機器の再選定: 再選定");
                // Project.Update runs only when at least one appliance spec was actually replaced.
                if (UpdateVAppliance())
                {
                    this.Project.Update();
                }

                // The record is closed whether or not anything changed; then the main view
                // bindings are reset and the dialog closes.
                Project.DoRecordServer.EndRecord(nowdoId);
                WorkViewLogic.ResetMainViewBind();
                EnterCloseView();
            }
            finally
            {
                Mouse.OverrideCursor = oldCursor;
            }
        }

        /// <summary>
        /// Walks the checked rows and replaces each appliance spec with a clone of its proposed
        /// spec. Rows that never ran auto-selection have a null proposal and are skipped. Rows
        /// whose proposal matched or was not found hold the current spec object itself, which
        /// normally compares equal, so they are skipped too. Returns true if any spec was replaced.
        /// </summary>
        private bool UpdateVAppliance()
        {
            var isUpdatedSpec = false;

            foreach (var item in GetUpdateRowItems())
            {
                if (item.NewApplianceSpec != null && !item.ApplianceInfo.Spec.Equals(item.NewApplianceSpec))
                {
                    // The clone is made while recording is paused and resumed right after, so only
                    // the assignments below run with recording active.
                    Project.PauseRecord();
                    var newAppSpec = item.NewApplianceSpec.DeepClone<ApplianceSpec>();
                    Project.ResumeRecord();

                    // Called with the clone first and the current spec second, while the current
                    // spec is still attached, before the clone replaces it.
                    ApplianceSelectionLogic.UpdateUserInputSpecItems(newAppSpec, item.ApplianceInfo.Spec);
                    item.ApplianceInfo.Spec = newAppSpec;
                    // After a replacement the appliance is marked as no longer an auto-selection
                    // target.
                    item.ApplianceInfo.AutoSelectionTarget = ModelConstants.AutoSelectionTargets.None;

                    isUpdatedSpec = true;
                }
            }

            return isUpdatedSpec;
        }

        /// <summary>
        /// Yields the rows whose check box is on, lazily, or null when the grid has no row list.
        /// </summary>
        public IEnumerable<VAppAutoSelectionItem> GetUpdateRowItems()
        {
            if (this.VAppAutoSelectionViewModelGrid.RowItems != null)
            {
                return this.VAppAutoSelectionViewModelGrid.RowItems.Where(item => item.IsSelection);
            }

            return null;
        }

        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }

        /// <summary>
        /// 自動選定
        /// </summary>
        public void AutoSelection()
        {

            // Every row is recomputed, checked or not, and the grid is redrawn once at the end
            // rather than per row.
            if (this.VAppAutoSelectionViewModelGrid.RowItems != null)
            {
                foreach (VAppAutoSelectionItem item in this.VAppAutoSelectionViewModelGrid.RowItems)
                {
                    item.AutoSelection();
                }

                this.VAppAutoSelectionViewModelGrid.Redraw();
            }
        }
        #endregion

        #region グリッドクラス
        /// <summary>
        /// <see cref="VAppAutoSelectionGrid"/>クラス
        /// </summary>
        public class VAppAutoSelectionGrid : AbstractGrid<VAppAutoSelectionItem>
        {
            #region コンストラクタ・デストラクタ
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="vm">VAppAutoSelectionViewModel</param>
            public VAppAutoSelectionGrid(VAppAutoSelectionViewModel vm)
            {
                this.vm = vm;
                this.CellView = new VAppAutoSelectionGridCellView(this);
            }
            #endregion

            #region フィールド
            /// <summary>ビューモデル</summary>
            private readonly VAppAutoSelectionViewModel vm;
            #endregion

            /// <summary>
            /// 選定対象の全アイテムを取得する
            /// </summary>
            public override IList<VAppAutoSelectionItem> RowItems
            {
                get
                {
                    // The row list is built on first access and cached; nothing shown here clears
                    // it, so later changes to systems or rooms do not add or remove rows.
                    if (this.rowItemList == null)
                    {
                        var items = new List<VAppAutoSelectionItem>();

                        // Systems come from Project.Current and are ordered with
                        // VSystem.CompareTo, which fixes the row order.
                        var vSystems = ApplianceContainer.GetVAutoSelections(Project.Current).ToList();
                        vSystems.Sort(VSystem.CompareTo);

                        foreach (var vSystem in vSystems)
                        {
                            // Appliance infos come from the view model's project; a system with no
                            // matching info gets no row, and only the first match is used.
                            ApplianceInfo applianceInfo = vm.Project.ApplianceContainer.AppInfos.FirstOrDefault(item => item.VSystemUid == vSystem.Uid);
                            if (applianceInfo != null)
                            {
                                items.Add(new VAppAutoSelectionItem(vm.Project, vSystem, applianceInfo));
                            }
                        }

                        this.rowItemList = items;
                    }

                    return this.rowItemList;
                }
            }

            /// <summary>
            ///display  Dictionaryの作成。
            /// </summary>
            protected override void InitDic()
            {
                // Each column key is the integer value of EqTypeBulkCols, mapped to the item
                // property the column shows, so the enum's order decides column positions 0 to 9.
                var dic = this.GridColInfo.Dictionary;
                var vAppAutoSelectionItemType = typeof(VAppAutoSelectionItem);
                dic.Add((int)EqTypeBulkCols.選定チェック, new GridValueColInfo(nameof(VAppAutoSelectionItem.IsSelection), vAppAutoSelectionItemType));
                dic.Add((int)EqTypeBulkCols.機器番号, new GridValueColInfo(nameof(VAppAutoSelectionItem.MachineNumber), vAppAutoSelectionItemType));
                dic.Add((int)EqTypeBulkCols.設計機種, new GridValueColInfo(nameof(VAppAutoSelectionItem.AppType), vAppAutoSelectionItemType));
                dic.Add((int)EqTypeBulkCols.換気対象室, new GridValueColInfo(nameof(VAppAutoSelectionItem.VSystemLinkRoomName), vAppAutoSelectionItemType));
                dic.Add((int)EqTypeBulkCols.メーカー, new GridValueColInfo(nameof(VAppAutoSelectionItem.MakerTitle), vAppAutoSelectionItemType));
                dic.Add((int)EqTypeBulkCols.シリーズ, new GridValueColInfo(nameof(VAppAutoSelectionItem.Series), vAppAutoSelectionItemType));
                dic.Add((int)EqTypeBulkCols.台数, new GridValueColInfo(nameof(VAppAutoSelectionItem.MachineCount), vAppAutoSelectionItemType));
                dic.Add((int)EqTypeBulkCols.設計値, new GridValueColInfo(nameof(VAppAutoSelectionItem.DesigningApplianceSpecStr), vAppAutoSelectionItemType));
                dic.Add((int)EqTypeBulkCols.現在の機器仕様, new GridValueColInfo(nameof(VAppAutoSelectionItem.CurrentApplianceSpecStr), vAppAutoSelectionItemType));
                dic.Add((int)EqTypeBulkCols.選定後の機器仕様, new GridValueColInfo(nameof(VAppAutoSelectionItem.NewApplianceSpecStr), vAppAutoSelectionItemType));
            }

            /// <summary>
            /// 換気機器自動選定画面の列情報
            /// </summary>
            public enum EqTypeBulkCols
            {
                /// <summary>
                /// Value 0 is the only editable column; IsLocked in the cell view locks columns 1
                /// through 9.
                /// </summary>
                選定チェック,
                機器番号,
                設計機種,
                換気対象室,
                メーカー,
                シリーズ,
                台数,
                設計値,
                現在の機器仕様,
                選定後の機器仕様
            }

            public override void Redraw()
            {
                // Redraw resets the whole binding, while RedrawRow only raises the row-update
                // property change.
                this.vm.OnBindReset();
            }

            public override void RedrawRow()
            {
                this.vm.OnPropertyChanged(AbstractGridBase.UpdateGridRow);
            }
        }
        #endregion

        #region アイテムクラス
        /// <summary>
        /// One grid row: a ventilation system, its appliance info, the check state and the proposed
        /// spec computed by AutoSelection.
        /// </summary>
        public class VAppAutoSelectionItem
        {
            private readonly Project project;

            /// <summary>
            /// Room names are computed once in the constructor and are not refreshed afterwards.
            /// </summary>
            private readonly string vSystemLinkRoomName;

            /// <summary>
            /// Stays false until AutoSelection completes for this row, and NewApplianceSpecStr
            /// shows its in-progress placeholder until then.
            /// </summary>
            private bool isNewAppSpecSelected;

            public VAppAutoSelectionItem(Project project, VSystem vSystem, ApplianceInfo applianceInfo)
            {
                this.project = project;
                this.VSystem = vSystem;
                this.ApplianceInfo = applianceInfo;
                // Rows start checked, so OK becomes available once rows exist and the user has not
                // unchecked them all.
                this.IsSelection = true;

                vSystemLinkRoomName = GetSystemLinkRoomName(vSystem);

                isNewAppSpecSelected = false;
            }

            public VSystem VSystem { get; private set; }

            public ApplianceInfo ApplianceInfo { get; private set; }

            public ApplianceSpec NewApplianceSpec { get; private set; }

            public bool IsSelection { get; set; }

            public string MachineNumber
            {
                get
                {
                    return VSystem?.AppNumber;
                }
            }

            public string AppType
            {
                get
                {
                    return VSystem?.AppType.DisplayName();
                }
            }

            public string VSystemLinkRoomName
            {
                get
                {
                    return vSystemLinkRoomName;
                }
            }

            public string MakerTitle
            {
                get
                {
                    return ApplianceInfo?.SelectionInfo?.MakerTitle;
                }
            }

            public string Series
            {
                get
                {
                    // Joins the group names and the catalog equipment type name with a full-width
                    // slash separator.
                    return AccessoryBulkSettingViewModel.GetCombineGroupName(ApplianceInfo?.SelectionInfo?.Group.GroupNames, ApplianceInfo?.SelectionInfo?.CatalogEqTypeName, "／");
                }
            }

            public decimal? MachineCount
            {
                get
                {
                    return ApplianceInfo?.Count;
                }
            }

            public string DesigningApplianceSpecStr
            {
                get
                {
                    // Exhaust fans show the exhaust air volume, while all other types show the
                    // supply air volume; both use the designed static pressure.
                    if (VSystem.AppType == VAppTypes.排気ファン)
                    {
                        return GetAppSpec(VSystem?.ExhaustAirVolume, VSystem?.DesigningStaticPressure);
                    }

                    return GetAppSpec(VSystem?.SupplyAirVolume, VSystem?.DesigningStaticPressure);
                }
            }

            public string CurrentApplianceSpecStr
            {
                get
                {
                    return GetAppSpec(ApplianceInfo?.Spec);
                }
            }

            public string NewApplianceSpecStr
            {
                get
                {
                    // Three states: not yet selected shows the placeholder, selected but unchecked
                    // shows the not-selected text, and otherwise the proposed spec, which may
                    // equal the current spec when no better match was found.
                    if (!isNewAppSpecSelected)
                    {
                        return "選定中";
                    }
                    else if (isNewAppSpecSelected && !IsSelection)
                    {
                        return "選定しない";
                    }

                    return GetAppSpec(NewApplianceSpec);
                }
            }

            /// <summary>
            /// 自動選定
            /// </summary>
            public void AutoSelection()
            {
                // Rows without appliance or selection info return early, leaving the flag false,
                // so they keep showing the placeholder.
                if (ApplianceInfo == null) return;
                if (ApplianceInfo.SelectionInfo == null) return;

                // The previous proposal is cleared before each recomputation.
                NewApplianceSpec = null;

                // The designed static pressure fills both the supply and the exhaust pressure
                // slots of the filter.
                var vFilterInfo = new VFilterInfo(
                        VSystem.AirSectionType,
                        VSystem.SupplyAirVolume,
                        VSystem.DesigningStaticPressure,
                        VSystem.ExhaustAirVolume,
                        VSystem.DesigningStaticPressure);

                var powerSupplyFrequency = this.project.BuildingInfo.PowerSupplyFrequency;
                var catalog = ApplianceInfo.SelectionInfo.MakerCatalog;
                var group = ApplianceInfo.SelectionInfo.Group;

                // The search uses the building's power supply frequency together with the catalog
                // and group of the current selection.
                NewApplianceSpec = GetVAppAutoSelection(vFilterInfo, catalog, group, powerSupplyFrequency);
                // When nothing is found or the result matches the current spec, the current spec
                // object itself becomes the proposal, so the display shows the current values and
                // UpdateVAppliance normally leaves the row alone.
                if (NewApplianceSpec == null || IsVAppSpecEqual(NewApplianceSpec, ApplianceInfo.Spec))
                {
                    NewApplianceSpec = ApplianceInfo.Spec;
                }

                isNewAppSpecSelected = true;
            }

            /// <summary>
            /// Builds "floor number name" for each linked room that still exists, separated by "、".
            /// For example, rooms 101 Office and 102 Lobby on 1F give "1F 101 Office、1F 102 Lobby".
            /// A null system or one with no found rooms yields an empty string; rooms come from
            /// Project.Current.
            /// </summary>
            private static string GetSystemLinkRoomName(VSystem vSystem)
            {
                var linkRoom = "";
                if (vSystem != null)
                {
                    foreach (var roomUid in Project.Current.VContainer.GetSystemLinkRoomUids(vSystem))
                    {
                        var room = Project.Current.RoomContainer.Items.TryItem(roomUid);
                        if (room != null)
                        {
                            if (!string.IsNullOrEmpty(linkRoom))
                            {
                                linkRoom += "、";
                            }

                            linkRoom += $"{room.Floor.Name} {room.Number} {room.Name}";
                        }
                    }
                }

                return linkRoom;
            }


            /// <summary>
            /// A null spec gives null, which leaves the cell empty instead of showing dashes.
            /// </summary>
            private string GetAppSpec(ApplianceSpec spec)
            {
                if (spec == null)
                {
                    return null;
                }

                // Reads the exhaust airflow and pressure keys for exhaust fans and the general
                // airflow and pressure keys for every other type, matching
                // DesigningApplianceSpecStr.
                if (VSystem.AppType == VAppTypes.排気ファン)
                {
                    return GetAppSpec(spec.GetDecimalNValue(ApplianceSpecItemKeys.排気風量), spec.GetDecimalNValue(ApplianceSpecItemKeys.排気静圧));
                }

                return GetAppSpec(spec.GetDecimalNValue(ApplianceSpecItemKeys.風量), spec.GetDecimalNValue(ApplianceSpecItemKeys.静圧));
            }

            /// <summary>
            /// Produces two lines joined by CRLF, with "-" for a missing value; for example, 300
            /// and null give "風量 300m³/h", then "静圧 -".
            /// </summary>
            private string GetAppSpec(decimal? airVolume, decimal? staticPressure)
            {
                var dispStr = "風量 " + (airVolume == null ? "-" : $"{airVolume}m³/h");
                dispStr += "\r\n";
                dispStr += "静圧 " + (staticPressure == null ? "-" : $"{staticPressure}Pa");

                return dispStr;
            }
        }
        #endregion

        #region グリッドセルビュークラス
        public class VAppAutoSelectionGridCellView : ICellView
        {
            #region コンストラクタ・デストラクタ
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="viewModelGrid">機器一括類型リスト</param>
            public VAppAutoSelectionGridCellView(VAppAutoSelectionGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }
            #endregion

            /// <summary>
            /// グリッドセルビュー
            /// </summary>
            private readonly VAppAutoSelectionGrid viewModelGrid;

            #region メソッド
            /// <summary>
            /// セルにロックを付ける設定
            /// </summary>
            /// <param name="row">行</param>
            /// <param name="col">列</param>
            /// <returns>Nullは「設定しない」。実体はロックの有無。</returns>
            public bool? IsLocked(int row, int col)
            {
                // A row index with no item returns null, leaving its lock state unset.
                var rowItem = viewModelGrid.GetRowItem(row);
                if (rowItem == null)
                {
                    return null;
                }

                // Columns 1 to 9 are read-only; column 0, the check box, and any other index
                // return null and are left unset.
                if (col >= 1 && col <= 9)
                {
                    return true;
                }

                return null;
            }

            /// <summary>
            /// 値の表示設定
            /// </summary>
            /// <param name="row">行</param>
            /// <param name="col">列</param>
            /// <returns>値の表示有無</returns>
            public bool IsValueVisible(int row, int col)
            {
                // Every cell shows its value, whatever its row or column.
                return true;
            }
            #endregion
        }
        #endregion
    }
}
