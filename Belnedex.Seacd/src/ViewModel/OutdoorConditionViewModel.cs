/*
 * Provides the dialog behind the design outdoor-condition master grid: read-only master rows come
 * first, followed by rows the user can add, edit, insert and delete. Each grid row wraps a deep
 * clone of a container entry, so edits stay off the container until OK. OutdoorGrid builds those
 * rows lazily and finds them by grid row through a cached dictionary that Update clears.
 * InsertRows and DeleteRows move rows by changing their Row numbers, and OutdoorCondition exposes
 * the cloned values as the columns that InitDic defines. On OK, if the editable rows differ from
 * the container, the container's editable entries are replaced by the named grid rows and master
 * data is marked unsaved. When the building's own condition then differs from its master entry,
 * the user is asked whether to apply it, and IsUpdateBuildingInfo holds the answer.
 */
using Belnedex.DoRecord;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 設計用屋外条件の編集可能行ViewModel
    /// </summary>
    class OutdoorConditionViewModel : ViewModelBase
    {
        /// <summary>
        /// Passed to OutdoorConditionMaster.Equals in OkExecute when the building's condition is
        /// compared with the edited master entry.
        /// </summary>
        private readonly ModelConstants.StabroNumbers stabroNumber;
        /// <summary>
        /// The building's current condition, matched to a master entry by Uid after OK; when null,
        /// no comparison or question happens.
        /// </summary>
        private readonly OutdoorConditionMaster buildingInfoOutdoorCondition;

        public OutdoorConditionViewModel(ModelConstants.StabroNumbers stabroNumber, OutdoorConditionMasterContainer outdoorConditionMasterContainer, OutdoorConditionMaster buildingInfoOutdoorCondition)
        {
            this.stabroNumber = stabroNumber;
            OutdoorConditionMasterContainer = outdoorConditionMasterContainer;
            this.buildingInfoOutdoorCondition = buildingInfoOutdoorCondition;

            // Must run after OutdoorConditionMasterContainer is assigned, because the OutdoorGrid
            // constructor counts the container's read-only items to set MasterDataCount.
            OutdoorConditionGrid = new OutdoorGrid(this);

            // OK is enabled only while the view is not read-only; OkExecute does the work.
            this.OkCommand = new DelegateCommand(this.OkCanExecute, this.OkExecute);
            // Cancel is always enabled and just closes. Grid edits live on cloned masters, so
            // nothing reaches the container on this path.
            this.CancelCommand = new DelegateCommand(() => { return true; }, () => CloseView());
        }

        /// <summary>
        /// 入力制限をかける
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// 案件の値をマスターデータの値を更新するかどうか
        /// </summary>
        public bool IsUpdateBuildingInfo { get; private set; }

        /// <summary>
        /// 設計用屋外条件マスター
        /// </summary>
        public OutdoorConditionMasterContainer OutdoorConditionMasterContainer { get; }

        /// <summary>
        /// マスターデータの表示フラグ
        /// </summary>
        public bool IsMasterDataVisible
        {
            get => OutdoorConditionMasterContainer.IsMasterDataVisibled;
            set
            {
                // The flag is kept on the container rather than on this view model, so it is
                // shared with whatever else reads the container.
                OutdoorConditionMasterContainer.IsMasterDataVisibled = value;
                // 行の再表示（入力行の色を戻すため）
                UpdateRowDiplay();
                // グリッドにフォーカスを当てる
                this.GridFocusHandler();
            }
        }

        /// <summary>
        /// グリッド
        /// </summary>
        public AbstractGrid<OutdoorConditionBase> OutdoorConditionGrid { get; private set; }

        /// <summary>
        ///　グリッドフォーカス
        /// </summary>
        public Action GridFocusHandler { protected get; set; }

        /// <summary>
        /// OKボタン押下時のコマンド
        /// </summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// キャンセルボタン押下時のコマンド
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Rechecks IsReadOnly every time it is asked, so changing IsReadOnly after construction
        /// still disables OK.
        /// </summary>
        private bool OkCanExecute()
        {
            return !this.IsReadOnly;
        }

        /// <summary>
        /// Applies the grid to the container only when the editable rows changed, asks about the
        /// building condition if needed, and always closes the view at the end.
        /// </summary>
        private void OkExecute()
        {
            bool hasGridUpdated = false;
            // 読取専用以外行のNoを採番し直す
            int no = 0;
            var outdoorConditionBases = this.OutdoorConditionGrid.RowItems;
            // The counter advances on every row, read-only ones included, so an editable row's
            // Number is its position in RowItems. Example: rows RO, RO, E, E give the two editable
            // rows Numbers 2 and 3.
            foreach (var outdoorConditionBase in outdoorConditionBases)
            {
                if (!outdoorConditionBase.IsReadOnly)
                {
                    outdoorConditionBase.OutdoorConditionMaster.Number = no;
                }
                no++;
            }

            // グリッドのデータ行数を比較する
            var outdoorConditionBaseWithNames = outdoorConditionBases.Where(item => !item.IsReadOnly && !string.IsNullOrWhiteSpace(item.OutdoorConditionMaster.Name));
            // This Where query is deferred, so Count here and each ElementAt below enumerate
            // RowItems again. Editable rows whose name is blank or whitespace are never counted
            // and are dropped on OK.
            int count = outdoorConditionBaseWithNames.Count();
            // Materialised with ToList, so the snapshot stays fixed while the container is changed
            // further down.
            var editableMasterItems = this.OutdoorConditionMasterContainer.Items.Where(item => !item.IsReadOnly).ToList();
            // When both sides have zero editable entries, the loop below does not run,
            // hasGridUpdated stays false and the container is left untouched.
            if (count != editableMasterItems.Count)
            {
                // データ行数違いの場合
                hasGridUpdated = true;
            }
            else
            {
                // 各行を比較する
                for (int gridRow = 0; gridRow < count; gridRow++)
                {
                    // Each editable master entry is matched against the named editable grid row
                    // at the same position. This check only tells whether the same object
                    // references are still in place.
                    var item1 = outdoorConditionBaseWithNames.ElementAt(gridRow).OutdoorConditionMaster;
                    var item2 = editableMasterItems[gridRow];
                    if (!ReferenceEquals(item1, item2))
                    {
                        hasGridUpdated = true;
                        break;
                    }
                }
            }

            if (hasGridUpdated)
            {
                // The container's own list is modified in place, which is why MasterData is marked
                // unsaved afterwards.
                DoRecordUidList<OutdoorConditionMaster> outdoorConditions = this.OutdoorConditionMasterContainer.Items;
                // 読み取り専用以外を削除する（読み取り専用行はマスター使用）
                for (int row = outdoorConditions.Count - 1; row >= 0; row--)
                {
                    // The loop walks backwards so that RemoveAt does not shift indices that have
                    // not been visited yet. Read-only master rows keep their places and order.
                    var item = outdoorConditions[row];
                    if (!item.IsReadOnly)
                    {
                        outdoorConditions.RemoveAt(row);
                    }
                }
                // グリッドから取得した値でマスターを更新する
                foreach (var item in this.OutdoorConditionGrid.RowItems.Where(item => !item.IsReadOnly && !string.IsNullOrWhiteSpace(item.OutdoorConditionMaster.Name)))
                {
                    // The row's cloned master object goes into the container, so editable entries
                    // end up after the read-only ones, in RowItems order.
                    outdoorConditions.Add(item.OutdoorConditionMaster);
                }

                // Set only on this path. OK with no detected change leaves the saved state as it
                // was.
                MasterData.Current.IsSaved = false;

                if (this.buildingInfoOutdoorCondition != null)
                {
                    // Searches the container after replacement, so a building condition whose
                    // master entry was deleted in the grid is not found and no question is asked.
                    var masterOutdoorConditionMaster = this.OutdoorConditionMasterContainer.Items.FirstOrDefault(item => item.Uid == this.buildingInfoOutdoorCondition.Uid);
                    if (masterOutdoorConditionMaster != null)
                    {
                        // The comparison also takes stabroNumber. The question appears only when
                        // the values differ under that comparison.
                        if (!this.buildingInfoOutdoorCondition.Equals(masterOutdoorConditionMaster, this.stabroNumber))
                        {
                            var result = this.ShowYesNoMessage($"マスターデータの設計用屋外条件'{masterOutdoorConditionMaster.Name}'が変更されました。案件の設計用屋外条件に反映しますか？", "設計用屋外条件");
                            // Stays false unless the user answers Yes. The property has a private
                            // setter and nothing else in this class sets it.
                            this.IsUpdateBuildingInfo = result == MessageBoxResult.Yes;
                        }
                    }
                }
            }

            // Runs on every path, whether or not anything changed.
            this.EnterCloseView();
        }

        /// <summary>
        /// Both helpers route through the Messenger and return the button the user picked, so the
        /// caller can act on the answer.
        /// </summary>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
            => this.Messenger.Send(new MessengerMessage(message, caption, button, icon));

        private MessageBoxResult ShowYesNoMessage(string message, string caption)
            => this.Messenger.Send(new MessengerMessage(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Information));

        /// <summary>
        /// 次の行Noを取得する
        /// ※変更不可マスタ単位しか入力されないため、MasterDataCountを返す
        /// </summary>
        /// <returns>次の行No</returns>
        public int GetRowIndex()
        {
            // Counts the container's read-only entries at call time. MasterDataCount is the same
            // count taken once when the grid is built.
            return this.OutdoorConditionMasterContainer.Items.Count(item => item.IsReadOnly);
        }

        /// <summary>
        /// 変更不可行（マスター使用行）が含まれているか
        /// </summary>
        /// <returns>含んでいればtrue、それ以外はfalse</returns>
        public bool ContainReadOnlyRows()
        {
            bool readOnly = false;

            // An empty selection gives false. Any one selected row that CheckReadOnly accepts
            // gives true.
            if (this.OutdoorConditionGrid.SelectedRows.Any(row => CheckReadOnly(row)))
            {
                readOnly = true;
            }

            return readOnly;
        }

        /// <summary>
        /// グリッド更新
        /// </summary>
        public override void Update()
        {
            // Delegates to the grid, which drops its Row-keyed lookup cache so the next lookup
            // rebuilds it.
            this.OutdoorConditionGrid.Update();
        }

        /// <summary>
        /// 行の再表示
        /// </summary>
        public void UpdateRowDiplay()
        {
            // Raises property-changed under AbstractGridBase.UpdateGridRow, the same notification
            // RedrawRow sends.
            this.OnPropertyChanged(AbstractGridBase.UpdateGridRow);
        }

        private bool CheckReadOnly(int row)
        {
            bool readOnly = false;

            // While the whole view is read-only, every row counts as read-only, empty rows
            // included.
            if (this.IsReadOnly)
            {
                readOnly = true;
            }
            else
            {
                // A grid row with no item (an empty row) is not treated as read-only.
                var rowItem = this.OutdoorConditionGrid.GetRowItem(row);
                if (rowItem != null && rowItem.IsReadOnly)
                {
                    readOnly = true;
                }
            }
            return readOnly;
        }

        /// <summary>
        /// 設計用屋外条件グリッド
        /// </summary>
        public class OutdoorGrid : AbstractGrid<OutdoorConditionBase>
        {
            /// <summary>
            /// Back-reference used to read the container and IsReadOnly, and to send messages and
            /// property notifications.
            /// </summary>
            private readonly OutdoorConditionViewModel vm;

            /// <summary>
            /// Cache from Row to row item, built on first lookup and cleared by Update. Between
            /// those calls it reflects Row values as they were when it was built.
            /// </summary>
            private IDictionary<int, OutdoorConditionBase> outdoorConditionRowDic;

            public OutdoorGrid(OutdoorConditionViewModel vm)
            {
                this.vm = vm;

                // Fixed when the grid is created. InsertRows gets this value to limit how far rows
                // may be pushed.
                this.MasterDataCount = vm.OutdoorConditionMasterContainer.Items.Count(item => item.IsReadOnly);

                this.CellView = new OutdoorGridCellView(vm, this);
                // Insert gets MasterDataCount so it can cap rows at MasterDataCount + 100 - 1,
                // which matches the list capacity reserved in RowItems.
                this.Insert = new InsertRows(vm, this, this.MasterDataCount);
                this.Delete = new DeleteRows(vm, this);
            }

            /// <summary>
            /// マスターコードの件数
            /// </summary>
            public int MasterDataCount { get; }

            /// <summary>
            /// 設計用屋外条件リスト
            /// </summary>
            public override IList<OutdoorConditionBase> RowItems
            {
                get
                {
                    if (this.rowItemList == null)
                    {
                        // Built on first access from the container, so IsReadOnly on the view
                        // model has to be set before then to affect the rows.
                        this.rowItemList = new List<OutdoorConditionBase>(this.MasterDataCount + 100);
                        // マスターデータからモデルを作成し対象リストへ追加する
                        int row = 0;
                        foreach (var outdoorConditionMaster in vm.OutdoorConditionMasterContainer.Items)
                        {
                            var outdoorConditionModel = new OutdoorCondition(outdoorConditionMaster, row);
                            // Read-only master rows stay locked. Editable ones copy the view's
                            // IsReadOnly onto their cloned master. Example: with container entries
                            // RO A, RO B, E C, the rows get Row 0, 1 and 2, and C is locked only
                            // while the view is read-only.
                            if (!outdoorConditionModel.IsReadOnly)
                            {
                                outdoorConditionModel.IsReadOnly = vm.IsReadOnly;
                            }
                            this.rowItemList.Add(outdoorConditionModel);
                            row += 1;
                        }
                    }
                    return this.rowItemList;
                }
            }

            // コピーインを除くセルの値を変更するとき処理
            public override bool SetItemValue(int row, int col, object value)
            {
                bool set = false;
                var outdoorCondition = this.GetRowItem(row);
                // Creates a row only for a non-null value. A null written to an empty row leaves
                // it empty, and the method returns false.
                if (outdoorCondition == null && value != null)
                {
                    // 空行に1列目以外の値を入力した場合は空データを作成する
                    outdoorCondition = this.CreateOutdoorCondition(row);
                    // Clears the lookup cache so that base.SetItemValue can find the row that was
                    // just created.
                    this.Update();
                }
                if (outdoorCondition != null && base.SetItemValue(row, col, value))
                {
                    set = true;
                    // Clearing the name wipes every value column, from the first cooling column to
                    // the last heating column, and takes the row out of RowItems.
                    if (col == (int)OutdoorConditionCols.名前 && value.IsNullOrEmpty())
                    {
                        // 1列目を空にしたら行を削除する
                        for (int i = (int)OutdoorConditionCols.冷房_乾球温度_日最高; i <= (int)OutdoorConditionCols.暖房_絶対湿度; i++)
                        {
                            // 値を全てクリアして行を削除
                            base.SetItemValue(row, i, null);
                            // Runs once per column, but only the first Remove finds the item;
                            // later calls leave the list unchanged.
                            this.RowItems.Remove(outdoorCondition);
                        }
                    }
                }
                return set;
            }

            /// <summary>
            /// 空のモデルを作成して指定行に追加する
            /// </summary>
            /// <param name="row">行Index</param>
            /// <returns>空モデル</returns>
            protected OutdoorConditionBase CreateOutdoorCondition(int row)
            {
                // The new row wraps a fresh, empty OutdoorConditionMaster, which the base
                // constructor deep-clones.
                var outdoorCondition = new OutdoorCondition(new OutdoorConditionMaster(), row);
                int index = this.RowItems.Count;
                // Inserts before the first item whose Row is greater, keeping RowItems in Row
                // order when it already was. Example: for Rows 0, 1 and 5, a new row 3 goes in at
                // index 2, before the row with Row 5.
                var outdoorConditionNext = this.RowItems.FirstOrDefault(item => item.Row > row);
                if (outdoorConditionNext != null)
                {
                    index = this.RowItems.IndexOf(outdoorConditionNext);
                }
                this.RowItems.Insert(index, outdoorCondition);
                return outdoorCondition;
            }

            // クリア前のブリーフィング
            public override MessageBoxResult WhetherClearItemValue(int row, int col, object value)
            {
                MessageBoxResult rst = MessageBoxResult.None;
                // Only clearing the name asks for confirmation, because SetItemValue then deletes
                // the row. Other edits return None.
                if (col == (int)OutdoorConditionCols.名前 && value.IsNullOrEmpty())
                {
                    rst = vm.ShowMessage("削除しますか?", "削除", MessageBoxButton.YesNo, MessageBoxImage.Information);
                }
                return rst;
            }

            /// <summary>
            /// 指定行に編集可能行が含まれているか
            /// </summary>
            /// <param name="row">行Index</param>
            /// <returns>含まれていればtrue、それ以外はfalse</returns>
            public override bool RowItemExists(int row)
            {
                if (this.outdoorConditionRowDic == null)
                {
                    // ToDictionary throws if two items share a Row, so Row values must stay unique
                    // across RowItems.
                    this.outdoorConditionRowDic = this.RowItems.ToDictionary(item => item.Row);
                }

                return this.outdoorConditionRowDic.ContainsKey(row);
            }

            /// <summary>
            /// 指定行の編集可能行を取得する
            /// </summary>
            /// <param name="row">行Index</param>
            /// <returns>設計用屋外条件ViewModel、編集可能行が含まれていない場合はnull</returns>
            public override OutdoorConditionBase GetRowItem(int row)
            {
                if (!this.RowItemExists(row))
                {
                    return null;
                }
                return this.outdoorConditionRowDic[row];
            }

            public override void Update()
            {
                // Must be called after RowItems or Row values change, or lookups keep using the
                // old keys.
                this.outdoorConditionRowDic = null;
            }

            public override void Redraw()
            {
                base.Redraw();
                // After the base redraw, the view model is told to reset its bindings.
                vm.OnBindReset();
            }

            public override void RedrawRow()
            {
                base.RedrawRow();
                // Notifies with the same property name that UpdateRowDiplay uses.
                vm.OnPropertyChanged(AbstractGridBase.UpdateGridRow);
            }

            protected override void InitDic()
            {
                // Keys are OutdoorConditionCols values. The name strings match the properties
                // declared on OutdoorCondition, the type passed with them, so renaming a property
                // means changing its string here.
                var dic = this.GridColInfo.Dictionary;
                var type = typeof(OutdoorCondition);
                // 列名、型、フォーマット、Zero、Min、Maxを定義
                dic.Add((int)OutdoorConditionCols.名前, new GridValueColInfo("Name", type, null, null, null));
                // "#0.0" shows one decimal place with at least one integer digit, and "##0.0"
                // works the same way.
                dic.Add((int)OutdoorConditionCols.冷房_乾球温度_日最高, new GridValueColInfo("CoolingDBDailyMax", type, "#0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_乾球温度_9時, new GridValueColInfo("CoolingDB9", type, "#0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_乾球温度_12時, new GridValueColInfo("CoolingDB12", type, "#0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_乾球温度_14時, new GridValueColInfo("CoolingDB14", type, "#0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_乾球温度_16時, new GridValueColInfo("CoolingDB16", type, "#0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_相対湿度_9時, new GridValueColInfo("CoolingRH9", type, "##0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_相対湿度_12時, new GridValueColInfo("CoolingRH12", type, "##0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_相対湿度_14時, new GridValueColInfo("CoolingRH14", type, "##0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_相対湿度_16時, new GridValueColInfo("CoolingRH16", type, "##0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_湿球温度_9時, new GridValueColInfo("CoolingWB9", type, "#0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_湿球温度_12時, new GridValueColInfo("CoolingWB12", type, "#0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_湿球温度_14時, new GridValueColInfo("CoolingWB14", type, "#0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_湿球温度_16時, new GridValueColInfo("CoolingWB16", type, "#0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_比エンタルピー_9時, new GridValueColInfo("CoolingH9", type, "##0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_比エンタルピー_12時, new GridValueColInfo("CoolingH12", type, "##0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_比エンタルピー_14時, new GridValueColInfo("CoolingH14", type, "##0.0", null, null));
                dic.Add((int)OutdoorConditionCols.冷房_比エンタルピー_16時, new GridValueColInfo("CoolingH16", type, "##0.0", null, null));
                // Absolute-humidity columns use four decimal places and are the only columns with
                // a value in the last argument.
                dic.Add((int)OutdoorConditionCols.冷房_絶対湿度_9時, new GridValueColInfo("CoolingX9", type, "0.0000", null, 0.0300m));
                dic.Add((int)OutdoorConditionCols.冷房_絶対湿度_12時, new GridValueColInfo("CoolingX12", type, "0.0000", null, 0.0300m));
                dic.Add((int)OutdoorConditionCols.冷房_絶対湿度_14時, new GridValueColInfo("CoolingX14", type, "0.0000", null, 0.0300m));
                dic.Add((int)OutdoorConditionCols.冷房_絶対湿度_16時, new GridValueColInfo("CoolingX16", type, "0.0000", null, 0.0300m));
                dic.Add((int)OutdoorConditionCols.暖房_乾球温度, new GridValueColInfo("HeatingDB", type, "#0.0", null, null));
                dic.Add((int)OutdoorConditionCols.暖房_相対湿度, new GridValueColInfo("HeatingRH", type, "##0.0", null, null));
                dic.Add((int)OutdoorConditionCols.暖房_湿球温度, new GridValueColInfo("HeatingWB", type, "#0.0", null, null));
                dic.Add((int)OutdoorConditionCols.暖房_比エンタルピー, new GridValueColInfo("HeatingH", type, "##0.0", null, null));
                dic.Add((int)OutdoorConditionCols.暖房_絶対湿度, new GridValueColInfo("HeatingX", type, "0.0000", null, 0.0300m));
            }

            public class OutdoorGridCellView : ICellView
            {
                private readonly OutdoorConditionViewModel vm;
                private readonly OutdoorGrid viewModelGrid;

                public OutdoorGridCellView(OutdoorConditionViewModel vm, OutdoorGrid viewModelGrid)
                {
                    this.vm = vm;
                    this.viewModelGrid = viewModelGrid;
                }

                // 編集不可
                public bool? IsLocked(int row, int col)
                {
                    // Every branch below overwrites this, so false is never returned: locked cells
                    // get true and editable ones get null.
                    bool? isLocked = false;
                    var outdoorCondition = this.viewModelGrid.GetRowItem(row);
                    if (outdoorCondition == null)
                    {
                        if (this.vm.IsReadOnly)
                        {
                            isLocked = true;
                        }
                        else
                        {
                            // On an empty, editable row, only the name column accepts input.
                            if (col == 0)
                            {
                                isLocked = null;
                            }
                            else
                            {
                                isLocked = true;
                            }
                        }
                    }
                    else
                    {
                        // Read-only rows include master rows, and editable rows while the view is
                        // read-only (set in RowItems).
                        if (outdoorCondition.IsReadOnly)
                        {
                            isLocked = true;
                        }
                        else
                        {
                            isLocked = null;
                        }
                    }

                    return isLocked;
                }

                // 表示
                public bool IsValueVisible(int row, int col)
                {
                    // Every cell is shown, whatever its row or lock state.
                    return true;
                }
            }

            // 設計用屋外条件のGrid列記号
            public enum OutdoorConditionCols
            {
                /// <summary>
                /// The order and consecutive values matter: they are the grid column indices that
                /// InitDic uses.
                /// </summary>
                名前 = 0,
                /// <summary>
                /// SetItemValue clears the range from this member to 暖房_絶対湿度, so new value columns
                /// must fall inside that range.
                /// </summary>
                冷房_乾球温度_日最高,
                冷房_乾球温度_9時,
                冷房_乾球温度_12時,
                冷房_乾球温度_14時,
                冷房_乾球温度_16時,
                冷房_相対湿度_9時,
                冷房_相対湿度_12時,
                冷房_相対湿度_14時,
                冷房_相対湿度_16時,
                冷房_湿球温度_9時,
                冷房_湿球温度_12時,
                冷房_湿球温度_14時,
                冷房_湿球温度_16時,
                冷房_比エンタルピー_9時,
                冷房_比エンタルピー_12時,
                冷房_比エンタルピー_14時,
                冷房_比エンタルピー_16時,
                冷房_絶対湿度_9時,
                冷房_絶対湿度_12時,
                冷房_絶対湿度_14時,
                冷房_絶対湿度_16時,
                暖房_乾球温度,
                暖房_相対湿度,
                暖房_湿球温度,
                暖房_比エンタルピー,
                暖房_絶対湿度,
            }

        }

        /// <summary>
        /// 設計用屋外条件
        /// </summary>
        public class OutdoorCondition : OutdoorConditionBase
        {
            public OutdoorCondition(OutdoorConditionMaster outdoorConditionMaster, int row) : base(outdoorConditionMaster, row)
            {
            }

            public string Name
            {
                // The getter tolerates a null master, but the setter needs one.
                get => this.OutdoorConditionMaster?.Name;
                set => this.OutdoorConditionMaster.Name = value;
            }
            public decimal? CoolingDBDailyMax
            {
                get => this.OutdoorConditionMaster.CoolingDailyMax?.DB;
                // Getters return null when the time-slot object is null, and setters need it to
                // exist. Unlike the other dry-bulb setters, this one runs no recalculation.
                set => this.OutdoorConditionMaster.CoolingDailyMax.DB = value;
            }
            public decimal? CoolingDB9
            {
                get => this.OutdoorConditionMaster.Cooling9?.DB;
                set
                {
                    this.OutdoorConditionMaster.Cooling9.DB = value;
                    // Each DB and RH setter then runs CalcAirTemperature on the same time slot's
                    // object.
                    this.OutdoorConditionMaster.Cooling9.CalcAirTemperature();
                }
            }
            public decimal? CoolingDB12
            {
                get => this.OutdoorConditionMaster.Cooling12?.DB;
                set
                {
                    this.OutdoorConditionMaster.Cooling12.DB = value;
                    this.OutdoorConditionMaster.Cooling12.CalcAirTemperature();
                }
            }
            public decimal? CoolingDB14
            {
                get => this.OutdoorConditionMaster.Cooling14?.DB;
                set
                {
                    this.OutdoorConditionMaster.Cooling14.DB = value;
                    this.OutdoorConditionMaster.Cooling14.CalcAirTemperature();
                }
            }
            public decimal? CoolingDB16
            {
                get => this.OutdoorConditionMaster.Cooling16?.DB;
                set
                {
                    this.OutdoorConditionMaster.Cooling16.DB = value;
                    this.OutdoorConditionMaster.Cooling16.CalcAirTemperature();
                }
            }

            public decimal? CoolingRH9
            {
                get => this.OutdoorConditionMaster.Cooling9?.RH;
                set
                {
                    this.OutdoorConditionMaster.Cooling9.RH = value;
                    this.OutdoorConditionMaster.Cooling9.CalcAirTemperature();
                }
            }
            public decimal? CoolingRH12
            {
                get => this.OutdoorConditionMaster.Cooling12?.RH;
                set
                {
                    this.OutdoorConditionMaster.Cooling12.RH = value;
                    this.OutdoorConditionMaster.Cooling12.CalcAirTemperature();
                }
            }
            public decimal? CoolingRH14
            {
                get => this.OutdoorConditionMaster.Cooling14?.RH;
                set
                {
                    this.OutdoorConditionMaster.Cooling14.RH = value;
                    this.OutdoorConditionMaster.Cooling14.CalcAirTemperature();
                }
            }
            public decimal? CoolingRH16
            {
                get => this.OutdoorConditionMaster.Cooling16?.RH;
                set
                {
                    this.OutdoorConditionMaster.Cooling16.RH = value;
                    this.OutdoorConditionMaster.Cooling16.CalcAirTemperature();
                }
            }

            public decimal? CoolingWB9
            {
                get => this.OutdoorConditionMaster.Cooling9?.WB;
                // WB, H and X setters only store the value; no CalcAirTemperature call follows.
                set => this.OutdoorConditionMaster.Cooling9.WB = value;
            }
            public decimal? CoolingWB12
            {
                get => this.OutdoorConditionMaster.Cooling12?.WB;
                set => this.OutdoorConditionMaster.Cooling12.WB = value;
            }
            public decimal? CoolingWB14
            {
                get => this.OutdoorConditionMaster.Cooling14?.WB;
                set => this.OutdoorConditionMaster.Cooling14.WB = value;
            }
            public decimal? CoolingWB16
            {
                get => this.OutdoorConditionMaster.Cooling16?.WB;
                set => this.OutdoorConditionMaster.Cooling16.WB = value;
            }

            public decimal? CoolingH9
            {
                get => this.OutdoorConditionMaster.Cooling9?.H;
                set => this.OutdoorConditionMaster.Cooling9.H = value;
            }
            public decimal? CoolingH12
            {
                get => this.OutdoorConditionMaster.Cooling12?.H;
                set => this.OutdoorConditionMaster.Cooling12.H = value;
            }
            public decimal? CoolingH14
            {
                get => this.OutdoorConditionMaster.Cooling14?.H;
                set => this.OutdoorConditionMaster.Cooling14.H = value;
            }
            public decimal? CoolingH16
            {
                get => this.OutdoorConditionMaster.Cooling16?.H;
                set => this.OutdoorConditionMaster.Cooling16.H = value;
            }

            public decimal? CoolingX9
            {
                get => this.OutdoorConditionMaster.Cooling9?.X;
                set => this.OutdoorConditionMaster.Cooling9.X = value;
            }
            public decimal? CoolingX12
            {
                get => this.OutdoorConditionMaster.Cooling12?.X;
                set => this.OutdoorConditionMaster.Cooling12.X = value;
            }
            public decimal? CoolingX14
            {
                get => this.OutdoorConditionMaster.Cooling14?.X;
                set => this.OutdoorConditionMaster.Cooling14.X = value;
            }
            public decimal? CoolingX16
            {
                get => this.OutdoorConditionMaster.Cooling16?.X;
                set => this.OutdoorConditionMaster.Cooling16.X = value;
            }

            public decimal? HeatingDB
            {
                // Heating follows the same pattern as cooling: DB and RH recalculate, while WB, H
                // and X only store.
                get => this.OutdoorConditionMaster.Heating?.DB;
                set
                {
                    this.OutdoorConditionMaster.Heating.DB = value;
                    this.OutdoorConditionMaster.Heating.CalcAirTemperature();
                }
            }
            public decimal? HeatingRH
            {
                get => this.OutdoorConditionMaster.Heating?.RH;
                set
                {
                    this.OutdoorConditionMaster.Heating.RH = value;
                    this.OutdoorConditionMaster.Heating.CalcAirTemperature();
                }
            }
            public decimal? HeatingWB
            {
                get => this.OutdoorConditionMaster.Heating?.WB;
                set => this.OutdoorConditionMaster.Heating.WB = value;
            }
            public decimal? HeatingH
            {
                get => this.OutdoorConditionMaster.Heating?.H;
                set => this.OutdoorConditionMaster.Heating.H = value;
            }
            public decimal? HeatingX
            {
                get => this.OutdoorConditionMaster.Heating?.X;
                set => this.OutdoorConditionMaster.Heating.X = value;
            }

        }


        /// <summary>
        /// 編集可能行
        /// </summary>
        public class OutdoorConditionBase
        {
            /// <summary>
            /// Deep-cloning keeps grid edits away from the container until OkExecute adds these
            /// clones to it.
            /// </summary>
            public OutdoorConditionBase(OutdoorConditionMaster outdoorConditionMaster, int row)
            {
                // 設計用屋外条件をディープコピー
                this.OutdoorConditionMaster = outdoorConditionMaster.DeepClone<OutdoorConditionMaster>();
                // 行
                this.Row = row;
            }

            /// <summary>
            /// 設計用屋外条件
            /// </summary>
            public OutdoorConditionMaster OutdoorConditionMaster { get; }

            /// <summary>
            /// 表示制限をかける(true：編集不可、false：編集可能)
            /// </summary>
            public bool IsReadOnly
            {
                // Reads and writes the clone's flag, so locking a row here never alters the
                // container's entry.
                get => this.OutdoorConditionMaster.IsReadOnly;
                set => this.OutdoorConditionMaster.IsReadOnly = value;
            }

            /// <summary>
            /// グリッド行番号
            /// </summary>
            public int Row { get; set; }

        }

        /// <summary>
        /// グリッド行追加
        /// </summary>
        public class InsertRows : IEditRows
        {
            private readonly OutdoorConditionViewModel vm;
            private readonly AbstractGrid<OutdoorConditionBase> viewModelGrid;
            private readonly int masterDataCount;

            public InsertRows(OutdoorConditionViewModel vm, AbstractGrid<OutdoorConditionBase> viewModelGrid, int masterDataCount)
            {
                this.vm = vm;
                this.viewModelGrid = viewModelGrid;
                this.masterDataCount = masterDataCount;
            }

            public bool CanEditRows()
            {
                bool canEdit = true;
                if (viewModelGrid.RowItems.Any(item => !item.IsReadOnly))
                {
                    var lastItem = viewModelGrid.RowItems.LastOrDefault(item => !item.IsReadOnly);
                    // Uses the last editable row in list order. Example: with masterDataCount 3
                    // the limit is 102, so a last Row of 100 plus 3 selected rows gives 103 and
                    // the insert is refused.
                    if (lastItem.Row + viewModelGrid.SelectedRows.Count() > masterDataCount + 100 - 1)
                    {
                        vm.ShowMessage("入力した行がシート外にはみ出してしまうため、行挿入できません。", "行挿入", MessageBoxButton.OK, MessageBoxImage.Warning);
                        canEdit = false;
                    }
                }
                return canEdit;
            }

            public MessageBoxResult WhetherEditRow(int row)
            {
                // Inserting asks for no confirmation.
                return MessageBoxResult.None;
            }

            public bool EditRows(int startRow, int rowCount)
            {
                return this.ShiftRows(startRow, rowCount);
            }

            public bool ShiftRows(int startRow, int shiftRowCount)
            {
                bool rst = false;
                // 右端までシフトさせる
                var lastItem = viewModelGrid.RowItems.LastOrDefault(item => !item.IsReadOnly);
                if (lastItem != null)
                {
                    // GetRowItem keeps using the cache keyed by the old Row values, so each item
                    // is found and moved once. Example: rows 3 and 5 shifted by 2 from row 3
                    // become 5 and 7. Update must run afterwards before new lookups.
                    int lastRow = lastItem.Row;
                    for (int row = startRow; row <= lastRow; row++)
                    {
                        var rowItem = viewModelGrid.GetRowItem(row);
                        if (rowItem != null)
                        {
                            // With no editable rows the method returns false. If startRow is past
                            // the last editable row, nothing moves but it still returns true.
                            rowItem.Row += shiftRowCount;
                        }
                    }
                    rst = true;
                }
                return rst;
            }
        }

        /// <summary>
        /// グリッド行削除
        /// </summary>
        public class DeleteRows : IEditRows
        {
            private readonly OutdoorConditionViewModel vm;
            private readonly AbstractGrid<OutdoorConditionBase> viewModelGrid;

            public DeleteRows(OutdoorConditionViewModel vm, AbstractGrid<OutdoorConditionBase> viewModelGrid)
            {
                this.vm = vm;
                this.viewModelGrid = viewModelGrid;
            }

            public bool CanEditRows()
            {
                // Deletion is never refused up front; the user confirms each time through
                // WhetherEditRow.
                return true;
            }

            public MessageBoxResult WhetherEditRow(int row)
            {
                // Returns the user's Yes/No choice for deleting rows.
                return vm.ShowMessage("削除しますか?", "削除", MessageBoxButton.YesNo, MessageBoxImage.Information);
            }

            public bool EditRows(int startRow, int rowCount)
            {
                // 選択行をリストから削除
                for (int row = startRow; row < startRow + rowCount; row++)
                {
                    // Empty rows give null, and removing null leaves the list unchanged.
                    var outdoorConditionBase = viewModelGrid.GetRowItem(row);
                    // After removal, the rows behind the range move up by rowCount. Example:
                    // deleting rows 4 and 5 turns Row 6 into 4. If the last editable row was
                    // removed, nothing behind it is moved.
                    viewModelGrid.RowItems.Remove(outdoorConditionBase);
                }
                // 以降の行をシフトさせる
                return this.ShiftRows(startRow + rowCount, -1 * rowCount);
            }

            public bool ShiftRows(int startRow, int shiftRowCount)
            {
                bool rst = false;
                // 右端までシフトさせる
                var lastItem = viewModelGrid.RowItems.LastOrDefault(item => !item.IsReadOnly);
                if (lastItem != null)
                {
                    // Shares its logic with InsertRows.ShiftRows: the cached lookup uses the old
                    // Row keys during the loop, and false means no editable row remains.
                    int lastRow = lastItem.Row;
                    for (int row = startRow; row <= lastRow; row++)
                    {
                        var rowItem = viewModelGrid.GetRowItem(row);
                        if (rowItem != null)
                        {
                            rowItem.Row += shiftRowCount;
                        }
                    }
                    rst = true;
                }
                return rst;
            }
        }
    }
}
