/*
 * Edits a working copy of the project's floor list in a grid and writes it back to the project
 * only when OK passes validation and a change is found. FloorEditViewModel owns a nested FloorGrid
 * whose rows are FloorEx wrappers around deep clones of the project's floors, so adding, deleting,
 * moving and merging rows touch only those clones until OkExecute replaces the container's items.
 * Each command pairs a CanExecute, which returns false in bloop mode, with a grid method that does
 * the work. Grid methods report refusals through the view model's message boxes and call
 * OnBindReset after changing rows. Moving the grid's active row raises property changes for the
 * selected floor's count and roof-top flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    public class FloorEditViewModel : ViewModelBase
    {
        public FloorEditViewModel(Project project)
        {
            Project = project;

            // FloorTypes is assigned only after the grid exists, and FloorEx's FloorType setter
            // reads it, so the array must be in place before any cell edit reaches that setter.
            FloorEditGrid = new FloorGrid(this);
            // The order of this array is both the order of the floor-type choices and the search
            // order used when FloorEx maps a display name back to a type.
            FloorTypes = new[] { ModelConstants.FloorTypes.地上階, ModelConstants.FloorTypes.地下階, ModelConstants.FloorTypes.塔屋階, ModelConstants.FloorTypes.屋上 };
            AddCommand = new DelegateCommand(AddCanExecute, AddExecute);
            DeleteCommand = new DelegateCommand(DeleteCanExecute, DeleteExecute);
            UpCommand = new DelegateCommand(UpCanExecute, UpExecute);
            DownCommand = new DelegateCommand(DownCanExecute, DownExecute);
            CombineCommand = new DelegateCommand(CombineCanExecute, CombineExecute);
            // OK and Cancel are always enabled, even in bloop mode. Cancel closes the view without
            // touching Project, which discards every change made to the cloned rows.
            OkCommand = new DelegateCommand(() => { return true; }, OkExecute);
            CancelCommand = new DelegateCommand(() => { return true; }, () => { CloseView(); });
        }

        public Project Project { get; private set; }

        /// <summary>
        /// ブループモードか
        /// </summary>
        public bool IsBloopMode => Root.Current.StartParam.IsBloopMode;

        public FloorGrid FloorEditGrid { get; private set; }

        /// <summary>
        /// Grid over the cloned floor rows. It holds the add, delete, move, merge and validation
        /// logic, and it reaches back to the owning view model for the project, message boxes and
        /// rebinding.
        /// </summary>
        public class FloorGrid : AbstractGrid<FloorEx>
        {
            private readonly FloorEditViewModel vm;

            public FloorGrid(FloorEditViewModel vm)
            {
                this.vm = vm;

                // ブループモードの場合は、CelView を差し替える
                if (Root.Current.StartParam.IsBloopMode)
                {
                    // This cell view reports every cell as locked, and it is installed only when
                    // bloop mode is on.
                    this.CellView = new BloopModeFloorGridCellView();
                }
            }

            public override IList<FloorEx> RowItems
            {
                get
                {
                    // The row list is built once, on first read, from deep clones of the project's
                    // floors. Later reads return the same list instance, which Add, Remove,
                    // RemoveAt and the index swaps then change in place.
                    if (this.rowItemList == null)
                    {
                        this.rowItemList = vm.Project.FloorContainer.Items
                           .Select((item) => new FloorEx(vm, item.DeepClone()))
                           .ToList();
                    }
                    return this.rowItemList;
                }
            }

            public override int ActiveRow
            {
                get
                {
                    return base.ActiveRow;
                }
                set
                {
                    // The notifications are raised after the base setter runs, so bindings for the
                    // count and roof-top flag read the floor of the new active row.
                    base.ActiveRow = value;

                    this.vm?.RaisePropertyChangedEvent(nameof(vm.SelectedFloorCount));
                    this.vm?.RaisePropertyChangedEvent(nameof(vm.IsRoofTop));
                }
            }

            /// <summary>
            /// These values are the column indexes. InitDic maps them to FloorEx properties, and
            /// CanSetItemValue and CanCombineFloors test against them.
            /// </summary>
            public enum FloorCols
            {
                階名 = 0,
                区分
            }

            public override bool CanSetItemValue(int row, int col, object value)
            {
                switch (col)
                {
                    // Only the floor-type column is validated here. Every other column accepts any
                    // value.
                    case (int)FloorCols.区分:
                        {
                            FloorEx item = this.GetRowItem(row);
                            return this.CanChangeFloorType(item, value.ToString());
                        }
                }
                return true;
            }

            /// <summary>
            /// floorType に変更できるかチェック
            /// </summary>
            /// <returns></returns>
            public bool CanChangeFloorType(FloorEx floorEx, string floorType)
            {
                bool ret = true;
                // Only a change to 屋上 is checked. It is refused, with a message, when any room in
                // the project's room container refers to this floor's Uid.
                if (floorType.ToEnum<ModelConstants.FloorTypes>() == ModelConstants.FloorTypes.屋上)
                {
                    if (vm.Project.RoomContainer.Items.Any((item) => item.FloorUid == floorEx.Floor.Uid))
                    {
                        vm.ShowOkMessage($"'{floorEx.Name}' は室で使用しているため、階の区分を屋上に変更できません。", "階編集");
                        ret = false;
                    }
                }

                return ret;
            }

            /// <summary>
            /// 追加可能か?
            /// </summary>
            /// <returns></returns>
            public bool CanAddFloor()
            {
                return true;
            }

            /// <summary>
            /// 追加
            /// </summary>
            public void AddFloor()
            {
                // 屋上を除く階数を計算
                var floorCount = RowItems.Count((item) => !item.Floor.IsRoofTop);
                // Roof rows are left out of the count. For example, with 119 non-roof rows plus
                // one roof row, a new row is refused.
                if (floorCount >= 119)
                {
                    vm.ShowOkMessage($"これ以上追加できません。 (上限: {119})", "階追加");
                    return;
                }

                // Add
                var exFloor = new FloorEx(vm, Model.Floor.CreateFloor(null, ModelConstants.FloorTypes.地上階));
                this.RowItems.Add(exFloor);
                this.ActiveRow = RowCount - 1;
                this.ActiveColumn = 0;

                vm.OnBindReset();
            }

            /// <summary>
            /// 削除可能か?
            /// </summary>
            /// <returns></returns>
            public bool CanDeleteFloor()
            {
                // Returns false when the active row index has no row item.
                return GetRowItem(ActiveRow) != null;
            }

            /// <summary>
            /// 削除
            /// </summary>
            /// <returns></returns>
            public void DeleteFloor()
            {
                var selectedItem = this.GetRowItem(this.ActiveRow);
                // 室外機が置いてあるなら、削除しない。
                if (vm.Project.AcContainer.Systems.Any((system) => system.OutdoorFloorUid == selectedItem.Floor.Uid))
                {
                    vm.ShowOkMessage($"'{selectedItem.Name}' は室外機が設置されているため、削除できません。", "階削除");
                    return;
                }
                // ゾーンが置いてあるなら、削除しない。
                if (selectedItem.Floor.Rooms.Any())
                {
                    vm.ShowOkMessage($"'{selectedItem.Name}' は室で使用しているため、削除できません。", "階削除");
                    return;
                }
                // もう、一つしか残っていなければ、削除しない。
                if (RowCount == 1)
                {
                    vm.ShowOkMessage($"これ以上削除できません。", "階削除");
                    return;
                }
                else
                {
                    // The selection stays at the same index, so the row below moves up into it.
                    // For example, with 5 rows, deleting index 4 leaves RowCount 4; newactive then
                    // equals RowCount and is set to 3.
                    var newactive = ActiveRow;
                    RowItems.Remove(selectedItem);
                    // 末尾の行を削除した場合は、最終行を選択する
                    if (newactive == RowCount)
                    {
                        newactive = this.RowCount - 1;
                    }
                    ActiveRow = newactive;
                    vm.OnBindReset();
                }

            }

            /// <summary>
            /// UPボタン押下可能か?
            /// </summary>
            /// <returns></returns>
            public bool CanMoveUpFloor()
            {
                var enable = true;

                // 最上部行では無効とする
                if (ActiveRow <= 0)
                {
                    enable = false;
                }
                return enable;
            }

            /// <summary>
            /// UPボタンを押下したとき
            /// </summary>
            public void MoveUpFloor()
            {
                // CanMoveUpFloor guarantees that ActiveRow is at least 1. The active row is
                // swapped with the row above it, and the selection follows the moved row.
                var targetIndex = ActiveRow;

                var target = GetRowItem(targetIndex);
                this.RowItems[targetIndex] = this.RowItems[targetIndex - 1];
                this.RowItems[targetIndex - 1] = target;
                ActiveRow = ActiveRow - 1;

                vm.OnBindReset();
            }

            /// <summary>
            /// DOWNボタン押下可能か?
            /// </summary>
            /// <returns></returns>
            public bool CanMoveDownFloor()
            {
                var enable = true;

                // 最下部行では無効とする
                if (ActiveRow == RowCount - 1)
                {
                    enable = false;
                }

                return enable;
            }

            /// <summary>
            /// DOWNボタンを押下したとき
            /// </summary>
            public void MoveDownFloor()
            {
                var targetIndex = ActiveRow;

                var target = GetRowItem(targetIndex);
                this.RowItems[targetIndex] = this.RowItems[targetIndex + 1];
                this.RowItems[targetIndex + 1] = target;
                ActiveRow = ActiveRow + 1;

                vm.OnBindReset();
            }

            /// <summary>
            /// 基準階にするボタンを押下可能か?
            /// </summary>
            /// <returns></returns>
            public bool CanCombineFloors()
            {
                var enable = true;

                // 階名のセルで複数行が選択されていない場合は無効
                if (SelectedRows.Count <= 1 || !SelectedColumns.Contains((int)FloorCols.階名))
                {
                    enable = false;
                }

                // 非連続な複数行が選択されていたら無効
                if (enable)
                {
                    // The first selected row is treated as the smallest index and the last as the
                    // largest.
                    var minRow = SelectedRows.FirstOrDefault();
                    var maxRow = SelectedRows.LastOrDefault();
                    var count = (maxRow - minRow + 1);
                    // Example: rows 2,3,4 give count 3 and s = (2+4)*3/2 = 9, which equals their
                    // sum, so the button is enabled. Rows 2 and 4 also give s = 9, but their sum
                    // is 6, so it is disabled.
                    var s = (minRow + maxRow) * count / 2; // 等差数列の和 Sn = (初項+末項)*項数/2
                    if (SelectedRows.Sum() != s)
                    {
                        enable = false;
                    }
                }
                if (enable)
                {
                    // 種別が混在していたら無効
                    var rows = SelectedRows.Select((row) => GetRowItem(row)).Where((item) => item != null);
                    // The first test groups rows by the display string, and the second reads the
                    // enum on the floor. Together they allow a merge only when every row is 地上階 or
                    // every row is 地下階.
                    if (rows.GroupBy((item) => item.FloorType).Count() > 1 ||
                        !rows.Any((item) => item.Floor.FloorType == ModelConstants.FloorTypes.地上階) &&
                        !rows.Any((item) => item.Floor.FloorType == ModelConstants.FloorTypes.地下階))
                    {
                        enable = false;
                    }
                }

                return enable;
            }

            /// <summary>
            /// 基準階にするボタンを押下した
            /// </summary>
            public void CombineFloors()
            {
                // 選択した行のうち、室を持っていたらエラー
                var ok = true;
                // The loop starts at 1 because the first selected row survives the merge. Only the
                // rows that will be deleted must be free of rooms and outdoor units.
                for (int i = 1; i < SelectedRows.Count; i++)
                {
                    var row = SelectedRows[i];
                    var item = GetRowItem(row);

                    // Outdoor units are matched by Uid against the project's AC systems. Rooms are
                    // read from the cloned floor.
                    if (vm.Project.AcContainer.Systems.Any((system) => system.OutdoorFloorUid == item.Floor.Uid))
                    {
                        vm.ShowOkMessage($"'{item.Name}' は室外機が設置されているため、基準階にできません。", "基準階");
                        ok = false;
                        break;
                    }

                    var hasZone = item.Floor.Rooms.Any();

                    if (hasZone)
                    {
                        vm.ShowOkMessage($"'{item.Name}' は室で使用しているため、基準階にできません。", "基準階");
                        ok = false;
                        break;
                    }
                }

                if (ok)
                {
                    // 上限を超える場合は確認
                    var minRow = SelectedRows.FirstOrDefault();
                    var maxRow = SelectedRows.LastOrDefault();
                    var firstItem = GetRowItem(minRow);
                    var lastItem = GetRowItem(maxRow);
                    // The confirmation names the first and last selected rows, using their names
                    // before GetStandardFloorName changes them.
                    var result = vm.ShowMessage($"'{firstItem.Name}' から '{lastItem.Name}' を基準階として、まとめますか?",
                                            "基準階",
                                            MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    if (result == MessageBoxResult.Yes)
                    {
                        // メッセージが承認された場合
                        var newName = GetStandardFloorName();
                        // The merged count is the sum of every selected row's Count, capped at 99.
                        // For example, counts 1, 1 and 1 give 3, while 60 and 50 give 110, which
                        // is cut to 99.
                        var newCount = SelectedRows.Select((row) => GetRowItem(row)).Where((item) => item != null).Sum((item) => item.Floor.Count);
                        if (newCount > 99)
                        {
                            newCount = 99;
                        }
                        firstItem.Name = newName;
                        firstItem.Floor.Count = newCount;

                        // Rows are removed from the highest index down, so the lower indexes still
                        // to be removed do not shift. The loop stops before index 0, so the first
                        // row remains.
                        for (int i = SelectedRows.Count - 1; i >= 1; i--)
                        {
                            var row = SelectedRows[i];
                            // 2つ目以降の行を削除
                            RowItems.RemoveAt(row);
                        }

                        ActiveRow = minRow;

                        vm.OnBindReset();
                    }
                }
            }

            // precondition:SelectedRows.Countが2以上であること。
            public string GetStandardFloorName()
            {
                // Builds "first～last" from the outer ends of the two names. Example: "1F～3F" and
                // "4F～6F" split into ["1F","3F"] and ["4F","6F"]; dropping the last part of the
                // first and the first part of the last gives "1F" and "6F", so the result is
                // "1F～6F". An empty name is skipped and adds nothing to its side, so "" and "6F"
                // give "～6F".
                string ret = null;
                char firstFloorNameSeparator = '～';

                var minRow = SelectedRows.FirstOrDefault();
                var maxRow = SelectedRows.LastOrDefault();
                var firstItem = GetRowItem(minRow);
                var lastItem = GetRowItem(maxRow);

                if (!String.IsNullOrEmpty(firstItem.Name))
                {
                    var nameSplited = firstItem.Name.Split(firstFloorNameSeparator).ToList();
                    if (nameSplited.Count > 1)
                    {
                        nameSplited.RemoveAt(nameSplited.Count - 1);
                    }
                    firstItem.Name = String.Join(firstFloorNameSeparator.ToString(), nameSplited);
                }

                if (!String.IsNullOrEmpty(lastItem.Name))
                {
                    var nameSplited = lastItem.Name.Split(firstFloorNameSeparator).ToList();
                    if (nameSplited.Count > 1)
                    {
                        nameSplited.RemoveAt(0);
                    }
                    lastItem.Name = String.Join(firstFloorNameSeparator.ToString(), nameSplited);
                }

                ret = $"{firstItem.Name}{firstFloorNameSeparator}{lastItem.Name}";

                // 20文字に編集 基準階名は、20字まで
                ret = StringTools.Substring(ret, 0, 20);

                return ret;
            }

            /// <summary>
            /// 重複する場合は true を返す。
            /// </summary>
            public bool DuplicateNameExists()
            {
                var exists = false;
                // Names are grouped with ordinary string equality, so two rows whose names differ
                // only in case are not duplicates, and rows with null names fall into one group.
                if (RowItems.GroupBy((item) => item.Name).Any((item) => item.Count() > 1))
                {
                    exists = true;
                }
                return exists;
            }

            /// <summary>
            /// Redraw rebinds the whole view, while RedrawRow only raises a property change for
            /// UpdateGridRow.
            /// </summary>
            public override void Redraw()
            {
                this.vm.OnBindReset();
            }

            public override void RedrawRow()
            {
                this.vm.OnPropertyChanged(UpdateGridRow);
            }

            protected override void InitDic()
            {
                // Each column index is mapped to the FloorEx property that the column shows, by
                // property name.
                var dic = GridColInfo.Dictionary;
                var clsType = typeof(FloorEx);
                dic.Add((int)FloorCols.階名, new GridValueColInfo(nameof(FloorEx.Name), clsType));
                dic.Add((int)FloorCols.区分, new GridValueColInfo(nameof(FloorEx.FloorType), clsType));
            }
        }

        public class BloopModeFloorGridCellView : ICellView
        {
            public bool? IsLocked(int row, int col)
            {
                return true;
            }

            public bool IsValueVisible(int row, int col)
            {
                return true;
            }
        }

        /// <summary>
        /// Wraps one cloned Floor for the grid. It exposes the name and the floor type as strings
        /// and keeps the owning view model so that it can reach the allowed types.
        /// </summary>
        public class FloorEx
        {
            public FloorEx(FloorEditViewModel vm, Floor floor)
            {
                this.vm = vm;
                Floor = floor;
            }

            private readonly FloorEditViewModel vm;

            public Floor Floor { get; set; }

            public string Name
            {
                get
                {
                    return Floor?.Name;
                }
                set
                {
                    Floor.Name = value;
                }
            }

            [GridUndeleteValue]
            [GridComboBoxCloseConfirm]
            public string FloorType
            {
                get
                {
                    // The grid receives the display name, not the enum value.
                    return Floor?.FloorType.DisplayName();
                }
                set
                {
                    // A value that matches no display name in FloorTypes is ignored, and the floor
                    // keeps its current type.
                    if (vm.FloorTypes.Any((item) => item.DisplayName() == value))
                    {
                        var floorType = vm.FloorTypes.FirstOrDefault((item) => item.DisplayName() == value);
                        Floor.FloorType = floorType;
                    }
                }
            }

            public override string ToString()
            {
                return Floor?.ToString();
            }
        }

        /// <summary>
        /// 階種別コンボボックスの選択肢
        /// </summary>
        public ModelConstants.FloorTypes[] FloorTypes { get; }

        /// <summary>
        /// 選択中の階
        /// </summary>
        private Floor SelectedFloor
        {
            get
            {
                // The floor of the grid's active row. SelectedFloorCount and IsRoofTop both read
                // it.
                var floorEx = FloorEditGrid.GetRowItem(FloorEditGrid.ActiveRow);
                return floorEx.Floor;
            }
        }

        /// <summary>
        /// 階連続数
        /// </summary>
        public string SelectedFloorCount
        {
            get
            {
                return SelectedFloor.Count.ToString();
            }
            set
            {
                // A blank value becomes 1, and values below 1 are raised to 1; for example "0" and
                // "-3" both store 1. No upper limit is applied here.
                int v = 1;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    v = ConvertUtilities.ToInt(value);
                }
                if (v < 1)
                {
                    v = 1;
                }

                // Viewから設定する場合、ここに入る。
                if (SelectedFloor.Count != v)
                {
                    SelectedFloor.Count = v;
                }
            }
        }

        /// <summary>
        /// 屋上か
        /// </summary>
        public bool IsRoofTop => SelectedFloor.IsRoofTop;

        public ICommand AddCommand { get; private set; }

        public ICommand DeleteCommand { get; private set; }

        public ICommand UpCommand { get; private set; }

        public ICommand DownCommand { get; private set; }

        public ICommand CombineCommand { get; private set; }

        public ICommand OkCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        private bool AddCanExecute()
        {
            // ブループモードでは何もしない
            if (Root.Current.StartParam.IsBloopMode) return false;

            // CanAddFloor always returns true, so Add is blocked only in bloop mode. The row limit
            // is enforced inside AddFloor, which shows a message when it is reached.
            return FloorEditGrid.CanAddFloor();
        }

        private void AddExecute()
        {
            FloorEditGrid.AddFloor();
        }

        private bool DeleteCanExecute()
        {
            // ブループモードでは何もしない
            if (Root.Current.StartParam.IsBloopMode) return false;

            return FloorEditGrid.CanDeleteFloor();
        }

        private void DeleteExecute()
        {
            FloorEditGrid.DeleteFloor();
        }

        private bool UpCanExecute()
        {
            // ブループモードでは何もしない
            if (Root.Current.StartParam.IsBloopMode) return false;

            return FloorEditGrid.CanMoveUpFloor();
        }

        private void UpExecute()
        {
            FloorEditGrid.MoveUpFloor();
        }

        private bool DownCanExecute()
        {
            // ブループモードでは何もしない
            if (Root.Current.StartParam.IsBloopMode) return false;

            return FloorEditGrid.CanMoveDownFloor();
        }

        private void DownExecute()
        {
            FloorEditGrid.MoveDownFloor();
        }

        private bool CombineCanExecute()
        {
            // ブループモードでは何もしない
            if (Root.Current.StartParam.IsBloopMode) return false;

            return FloorEditGrid.CanCombineFloors();
        }

        private void CombineExecute()
        {
            FloorEditGrid.CombineFloors();
        }

        private void OkExecute()
        {
            // Focus is moved to the OK button before any row data is read.
            SetOkButtonFocus();

            // None means every check passed and no message was shown. After any message the view
            // stays open.
            var result = GetMessageBoxResult();
            if (result == MessageBoxResult.None)
            {
                // 変更点があったか?
                var isEdited = false;
                var rowItems = FloorEditGrid.RowItems;
                // 項目数が変化していたら確実に異なる。
                if (rowItems.Count != Project.FloorContainer.Items.Count)
                {
                    isEdited = true;
                }
                else
                {
                    // 項目数が同じなら、中身をチェック
                    for (int i = 0; i < rowItems.Count; i++)
                    {
                        // Floors are compared by JSON with the project floor at the same index, so
                        // reordering rows alone counts as an edit.
                        if (rowItems[i].Floor.SerializeJson() != Project.FloorContainer.Items[i].SerializeJson())
                        {
                            isEdited = true;
                            break;
                        }
                    }
                }

                if (isEdited)
                {
                    // The project's list is replaced with the cloned Floor objects, in grid order.
                    // An unchanged list leads to CloseView instead of EnterCloseView.
                    Project.FloorContainer.Items.Clear();
                    Project.FloorContainer.Items.AddRange(this.FloorEditGrid.RowItems.Select((item) => item.Floor));

                    EnterCloseView();
                }
                else
                {
                    CloseView();
                }
            }
        }

        private MessageBoxResult GetMessageBoxResult()
        {
            var result = MessageBoxResult.None;

            var rowItems = FloorEditGrid.RowItems;
            if (rowItems.Any((item) => String.IsNullOrWhiteSpace(item.Name)))
            {
                result = ShowOkMessage($"階名は必ず入力してください。", "階編集");
            }
            else if (FloorEditGrid.DuplicateNameExists())
            {
                result = ShowOkMessage($"階名は重複できません。", "階編集");
            }
            else
            {
                // Checks every value of the enum, comparing the display names of the rows. The
                // first type whose row count exceeds its maximum shows that maximum and stops the
                // checks.
                foreach (ModelConstants.FloorTypes floorType in Enum.GetValues(typeof(ModelConstants.FloorTypes)))
                {
                    var max = Floor.GetMaxFloorCount(floorType);
                    var count = rowItems.Count((item) => item.FloorType == floorType.DisplayName());

                    if (count > max)
                    {
                        result = ShowOkMessage($"{floorType}の上限を超えています。 (上限: {max})", "階編集");
                        break;
                    }
                }
            }
            return result;
        }

        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // The messenger returns the button the user chose, and CombineFloors compares that
            // result with Yes.
            var result = Messenger.Send(new MessengerMessage(message, caption, button, icon));
            return result;
        }

        private MessageBoxResult ShowOkMessage(string message, string caption)
        {
            return ShowMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// 画面を最新にする
        /// </summary>
        public override void Update()
        {
            // The refresh is passed to the grid.
            FloorEditGrid.Update();
        }
    }
}
