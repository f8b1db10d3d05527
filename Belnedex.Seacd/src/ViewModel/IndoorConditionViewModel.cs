/*
 * Backs a dialog that edits the list of indoor-condition master items in a grid and, on OK, writes
 * the edited rows back into the shared container. The grid's rows are built lazily from the
 * container's items other than direct-input ones, and each row wraps a deep clone, so edits stay
 * in the rows until OkExecute replaces the container's editable items with them. Cancel closes
 * without touching the container. Rows are looked up by their Row number through a dictionary that
 * Update discards, and the insert and delete helpers renumber rows by shifting that number. When
 * the item passed in from the building information has changed, the user is asked whether to carry
 * it over, and the answer is left in IsUpdateBuildingInfo.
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
    /// The view model owns one IndoorGrid, which in turn owns a cell view and insert and delete
    /// helpers; each of these holds back-references to this view model and that grid.
    /// </summary>
    class IndoorConditionViewModel : ViewModelBase
    {
        /// <summary>
        /// Only used to build Title.
        /// </summary>
        private readonly ModelConstants.StabroNumbers stabroNumber;
        /// <summary>
        /// May be null. When set, its Uid is used after OK to find the matching edited master item,
        /// and its value is compared against that item.
        /// </summary>
        private readonly IndoorConditionMaster buildingInfoIndoorCondition;

        public IndoorConditionViewModel(ModelConstants.StabroNumbers stabroNumber,
            IndoorConditionMasterContainer indoorConditionMasterContainer,
            IndoorConditionMaster buildingInfoIndoorCondition)
        {
            this.stabroNumber = stabroNumber;
            this.IndoorConditionMasterContainer = indoorConditionMasterContainer;
            this.buildingInfoIndoorCondition = buildingInfoIndoorCondition;

            // The grid is created here but reads IsReadOnly only when RowItems is first built, so
            // the rows get whatever IsReadOnly holds at that first access; rows built earlier do
            // not see later changes.
            this.IndoorConditionGrid = new IndoorGrid(this);
            // OK can execute only when the dialog is not read-only, as decided by OkCanExecute.
            this.OkCommand = new DelegateCommand(
                () => OkCanExecute(),
                () => OkExecute());
            // Cancel can always execute and closes through CloseView, leaving the container and
            // IsUpdateBuildingInfo untouched, whereas OK closes through EnterCloseView.
            this.CancelCommand = new DelegateCommand(
                () => true,
                () =>
                {
                    this.CloseView();
                });
        }

        /// <summary>
        /// 「閲覧専用」のBooleanのプロパティ。
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// 試験体番号を含めたタイトルのプロパティ。タイトルバーに表示される文字列です。
        /// </summary>
        public string Title => "設計用屋内条件 " + stabroNumber.DisplayName();

        /// <summary>
        /// 案件情報の設計用屋内条件を、マスターデータから取得したもので更新するかどうかのプロパティです。
        /// </summary>
        public bool IsUpdateBuildingInfo { get; private set; }

        /// <summary>
        /// IndoorConditionMasterContainerのプロパティ。ViewModelのコンストラクタで設定される。
        /// マスターデータを編集したものが格納されます。
        /// </summary>
        public IndoorConditionMasterContainer IndoorConditionMasterContainer { get; }

        /// <summary>
        /// IndoorConditionブロックのグリッドの表示や編集を実装したViewModelのプロパティ。
        /// </summary>
        public IndoorGrid IndoorConditionGrid { get; private set; }

        /// <summary>
        /// 設計用屋内条件を編集して、ダイアログの右上の「データ維持」ボタンでViewModelに伝達されて実行されるコマンドのプロパティです。
        /// </summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// ダイアログの右上の「戻る」ボタンに結びついているコマンドのプロパティです。
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// 「データ維持」ボタンのCan_バインディングに対応したメソッド。
        /// </summary>
        private bool OkCanExecute()
        {
            // A read-only dialog can still be opened and browsed, but the command reports that it
            // cannot execute, so the container is not written from a read-only view.
            return !IsReadOnly;
        }

        /// <summary>
        /// 「データ維持」ボタンのExecute_バインディングに対応したメソッド。
        /// </summary>
        private void OkExecute()
        {
            // 編集されているかどうか設定
            bool isModified = false;

            // マスターデータとして登録する行で
            var rowItems = from item in this.IndoorConditionGrid.RowItems
                           where !item.IsReadOnly
                               && !string.IsNullOrWhiteSpace(item.Name)
                           select item;
            // rowItems is a deferred query, so Count here and each ElementAt below re-run the
            // filter over RowItems. Rows with a blank name and read-only rows are left out, so
            // they are neither compared nor written back.
            int rowItemCount = rowItems.Count();
            // 行数を確認する
            var editableMasterItems = this.IndoorConditionMasterContainer.Items.Where(item => !item.IsDirectInput && !item.IsReadOnly).ToList();
            // Only the editable part is compared, because this method never removes or adds
            // read-only or direct-input master items. Example: 3 editable master items against 4
            // named editable rows is a count mismatch and marks the data modified.
            if (rowItemCount != editableMasterItems.Count)
            {
                // 入力されている行数がマスターデータと異なる場合は、マスターデータを更新する必要がある
                isModified = true;
            }
            else
            {
                // 行数が同じ場合、行内容が同じか確認する
                for (int i = 0; i < rowItemCount; i++)
                {
                    // 異なる場合はループを抜ける
                    if (!ReferenceEquals(rowItems.ElementAt(i).IndoorConditionMaster,
                        editableMasterItems[i]))
                    {
                        // With equal counts, rows are compared in order by object identity with
                        // the master items, not by value, so any position whose row does not hold
                        // the very same instance marks the data modified and stops the loop.
                        isModified = true;
                        break;
                    }
                }
            }

            if (isModified)
            {
                // This is the container's own list, so the removals and additions below change the
                // master data that the caller passed in.
                DoRecordList<IndoorConditionMaster> items = this.IndoorConditionMasterContainer.Items;

                // 入力されている行数がマスターデータと異なる場合はマスターデータを更新します
                // 後ろから処理しないとインデックスが壊れる
                for (int i = items.Count - 1; 0 <= i; i--)
                {
                    // Walking from the end keeps the indexes of items not yet visited valid after
                    // RemoveAt; e.g. with items [A, B, C] where A and C are editable, i=2 removes
                    // C and i=0 removes A, leaving [B].
                    IndoorConditionMaster item = items[i];

                    // 直接入力以外且つ編集可能な項目は走査して削除します
                    if (!item.IsDirectInput && !item.IsReadOnly)
                    {
                        // Only editable, non-direct-input items are dropped; read-only and
                        // direct-input items keep their relative order, and the edited rows are
                        // appended after them.
                        items.RemoveAt(i);
                    }
                }

                // Rows are appended in RowItems order, which CreateIndoorCondition keeps sorted by
                // Row, so the new master order follows the grid's row order. The filter matches
                // the one used for rowItems, with an extra direct-input test.
                foreach (IndoorCondition item in this.IndoorConditionGrid.RowItems.Where(item =>
                    !item.IndoorConditionMaster.IsDirectInput
                    && !item.IsReadOnly
                    && !string.IsNullOrWhiteSpace(item.Name)))
                {
                    // The row's own IndoorConditionMaster instance goes into the container, so
                    // from here on the row and the container share that object.
                    items.Add(item.IndoorConditionMaster);
                }

                // 編集してOKボタンを押されているとき編集済みフラグを立てる
                MasterData.Current.IsSaved = false;

                // 引数で設計用屋内条件が渡されている場合
                if (buildingInfoIndoorCondition != null)
                {
                    // 引数で渡されている設計用屋内条件と同じUidのマスターデータを取得する
                    IndoorConditionMaster indoorConditionMasterNew = this.IndoorConditionMasterContainer.Items.FirstOrDefault(item =>
                        item.Uid == buildingInfoIndoorCondition.Uid);

                    // The lookup is by Uid in the updated container. If the matching row was
                    // deleted or its name blanked, it was not appended, so nothing is found and no
                    // question is asked. Equals decides whether the value actually differs.
                    if (indoorConditionMasterNew != null && !buildingInfoIndoorCondition.Equals(indoorConditionMasterNew))
                    {
                        // Only Yes sets IsUpdateBuildingInfo to true. It stays false on No and on
                        // every path that skips this prompt: unchanged data, no building
                        // condition, no Uid match, or an equal value.
                        MessageBoxResult result = this.ShowYesNoMessage($"マスターデータの設計用屋内条件'{indoorConditionMasterNew.Name}'が変更されました。案件のデフォルト設計用屋内条件に反映しますか？", "設計用屋内条件");

                        this.IsUpdateBuildingInfo = result == MessageBoxResult.Yes;
                    }
                }
            }

            // Reached for both modified and unmodified data, so OK on an unchanged grid just
            // closes without marking the master data unsaved.
            this.EnterCloseView();
        }

        /// <summary>
        /// 「OK」と「キャンセル」があるメッセージダイアログを表示するメソッド。
        /// </summary>
        /// <param name="message">メッセージダイアログの表示文字。</param>
        /// <param name="caption">メッセージのタイトル。</param>
        /// <param name="button">ダイアログボタンのタイプ。</param>
        /// <param name="icon">ダイアログのアイコン。</param>
        /// <returns>ダイアログのボタンの結果。</returns>
        MessageBoxResult ShowMessage(
            string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Sends the request through Messenger with the given buttons and icon and returns the
            // result that comes back. The grid and row helpers use it for delete confirmations and
            // the insert warning.
            return Messenger.Send(
                new MessengerMessage(message, caption, button, icon));
        }

        /// <summary>
        /// データ内容を変更してもよいか尋ねるメッセージダイアログを表示するメソッド。
        /// </summary>
        /// <param name="message">問い合わせたいメッセージの内容。</param>
        /// <param name="caption">問い合わせたいメッセージのタイトル。</param>
        /// <returns>問い合わせに対する、「はい」か「いいえ」の結果。</returns>
        private MessageBoxResult ShowYesNoMessage(
            string message, string caption)
        {
            // Same as ShowMessage, with the Yes/No buttons and the Asterisk icon fixed.
            return Messenger.Send(
                new MessengerMessage(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Asterisk));
        }

        /// <summary>
        /// 編集不可のマスターデータの行数を返すメソッド。
        /// </summary>
        /// <returns>編集不可の行数。</returns>
        public int GetRowIndex()
        {
            // Counts read-only master items from the container at call time, so unlike
            // MasterDataCount it follows the current list; with 5 read-only items it returns 5
            // wherever they sit.
            return this.IndoorConditionMasterContainer.Items.Count(item => item.IsReadOnly);
        }

        /// <summary>
        /// 行の中に一つでもマスターデータそのものの行が含まれているか返すメソッド。
        /// </summary>
        /// <returns>マスターデータの行が含まれていたかどうかの真偽値。</returns>
        public bool ContainReadOnlyRows()
        {
            bool containReadOnlyRows = false;

            // True as soon as one selected row is locked by isReadonly. In a read-only dialog any
            // non-empty selection returns true, and an empty selection always returns false.
            if (this.IndoorConditionGrid.SelectedRows.Any(row =>
                isReadonly(row)))
            {
                containReadOnlyRows = true;
            }

            return containReadOnlyRows;
        }

        /// <summary>
        /// 画面の表示が更新されたときに呼び出されるメソッド。
        /// </summary>
        public override void Update()
        {
            // Only discards the row dictionary; the next RowItemExists or GetRowItem call rebuilds
            // it from RowItems.
            this.IndoorConditionGrid.Update();
        }

        /// <summary>
        /// ラムダ式を渡して使うためのメソッド。
        /// </summary>
        /// <param name="row">データ行の整数。</param>
        /// <returns>編集不可の行かどうか。</returns>
        bool isReadonly(int row)
        {
            bool isReadonly = false;

            // A read-only dialog makes every row count as locked, including row numbers that have
            // no item.
            if (this.IsReadOnly)
            {
                isReadonly = true;
            }
            else
            {
                IndoorCondition rowItem = this.IndoorConditionGrid.GetRowItem(row);
                // When the dialog itself is editable, a row number with no item, such as an empty
                // grid line, is treated as editable.
                if (rowItem != null && rowItem.IsReadOnly)
                {
                    isReadonly = true;
                }
            }

            return isReadonly;
        }

        /// <summary>
        /// IndoorGridは、複数のデータを抽象的に表示するグリッドのViewModelです。
        /// </summary>
        public class IndoorGrid : AbstractGrid<IndoorCondition>
        {
            private readonly IndoorConditionViewModel vm;
            /// <summary>
            /// Maps each row's Row number to its row object. It is built on demand from RowItems
            /// and set to null by Update; ToDictionary throws if two rows share a Row number, so
            /// renumbering has to keep the numbers unique.
            /// </summary>
            IDictionary<int, IndoorCondition> indoorConditionRowDic;

            /// <summary>
            /// IndoorGridクラスのコンストラクタ。
            /// </summary>
            /// <param name="vm">このViewModelでのView。</param>
            public IndoorGrid(IndoorConditionViewModel vm)
            {
                this.vm = vm;

                // Computed once at construction. It sizes the initial row list, and the insert
                // helper adds 100 to it to cap how far editable rows may reach.
                this.MasterDataCount = vm.IndoorConditionMasterContainer.Items.Count(item => item.IsReadOnly);

                // The helpers each hold this view model and this grid, so they see the same
                // RowItems list and the same row dictionary.
                this.CellView = new IndoorGridCellView(vm, this);
                this.Insert = new InsertRows(vm, this);
                this.Delete = new DeleteRows(vm, this);
            }

            /// <summary>
            /// 編集不可のマスターデータの行数
            /// </summary>
            public int MasterDataCount { get; }

            /// <summary>
            /// データを行として操作する為のプロパティ。<br></br>
            /// 行として扱われるオブジェクトのインスタンスを管理する。
            /// </summary>
            public override IList<IndoorCondition> RowItems 
            { 
                get
                {
                    // Built once, on first access, and kept in rowItemList. Later edits change
                    // this list in place rather than rebuilding it.
                    if (this.rowItemList == null)
                    {
                        // Capacity is MasterDataCount + 100; e.g. 5 read-only items give room for
                        // 105 rows before the list grows.
                        List<IndoorCondition> list = new List<IndoorCondition>(MasterDataCount + 100);

                        int row = 0;
                        // Direct-input items get no row, and rows are numbered 0, 1, 2 and so on
                        // in container order, so the grid starts without gaps.
                        foreach (var item in vm.IndoorConditionMasterContainer.Items.Where(item => !item.IsDirectInput))
                        {
                            IndoorCondition condition = new IndoorCondition(item, row);

                            // Read-only master items stay locked. Other rows take the dialog's
                            // IsReadOnly, which is written into the row's cloned master item, not
                            // into the container's item.
                            if (!condition.IsReadOnly)
                            {
                                condition.IsReadOnly = this.vm.IsReadOnly;
                            }
                            list.Add(condition);
                            row++;
                        }
                        this.rowItemList = list;
                    }
                    return this.rowItemList;
                } 
            }

            /// <summary>
            /// 行列直書きの値をオブジェクトに反映させて編集状況等を編集するメソッド。
            /// </summary>
            /// <param name="row">行。</param>
            /// <param name="col">列。</param>
            /// <param name="value">値。</param>
            /// <returns>設定成功</returns>
            public override bool SetItemValue(int row, int col, object value)
            {
                bool isSet = false;
                // A row number with no item gives null, which is how a value typed on an empty
                // line is recognised.
                IndoorCondition rowRec = GetRowItem(row);

                // A null value on an empty line creates nothing, so clearing an already empty cell
                // leaves no blank row behind.
                if (rowRec == null && value != null)
                {
                    // The new row holds a fresh master item and takes the edited row number as its
                    // Row, which can leave gaps in the numbering.
                    rowRec = this.CreateIndoorCondition(row);
                    // Without this, the stale dictionary would not contain the new row, and
                    // GetRowItem would still return null for it.
                    this.Update();  // 行が追加されたため行の辞書を作り直す
                }

                // The value counts as set only when a row exists and the base call reports
                // success; otherwise isSet stays false.
                if (rowRec != null && base.SetItemValue(row, col, value))
                {
                    isSet = true;
                    // An empty name means the row is being deleted. Columns 1 to 11, every column
                    // after the name in InitDic, are set to null, and the row object is taken out
                    // of RowItems; Remove runs on each pass, but only the first pass finds the
                    // row.
                    if (col == 0 && StringTools.IsNullOrEmpty(value))
                    {
                        // 「名前」が空白になる場合は行を削除するため各列のデータを空白に一旦設定する
                        for (int i = 1; i <= 11; i++)
                        {
                            base.SetItemValue(row, i, null);
                            this.RowItems.Remove(rowRec);
                        }
                        // The dictionary still maps the row number to the removed object until it
                        // is rebuilt.
                        this.Update();  // 行が削除されたため行の辞書を作り直す
                    }
                }

                return isSet;
            }

            /// <summary>
            /// 新たな行を作成するメソッド。
            /// SetItemValueメソッドから呼ばれており、そちらの説明が詳しい。
            /// </summary>
            /// <param name="row">新たな行。</param>
            /// <returns>作成した行。</returns>
            IndoorCondition CreateIndoorCondition(int row)
            {
                // The IndoorCondition constructor clones the new master item, so the row holds its
                // own copy from the start.
                IndoorCondition indoorCondition = new IndoorCondition(new IndoorConditionMaster(), row);

                // inertする行の次の行のインデックスになるindex
                int index = this.RowItems.Count;
                // Inserts before the first row numbered after the target, keeping RowItems ordered
                // by Row; e.g. with rows 0, 1, 2, 5, row 3 gives index 3 in front of row 5, and
                // row 7 finds nothing and is appended.
                IndoorCondition inertNextCondition = this.RowItems.FirstOrDefault(item => item.Row > row);
                if (inertNextCondition != null)
                {
                    index = this.RowItems.IndexOf(inertNextCondition);
                }

                this.RowItems.Insert(index, indoorCondition);

                return indoorCondition;
            }

            /// <summary>
            /// 行の値を変更してよいか返すメソッド。
            /// </summary>
            /// <param name="row">行。</param>
            /// <param name="col">列。</param>
            /// <returns>先の真偽値。</returns>
            public override bool CanClearItemValue(int row, int col)
            {
                // Every cell may be cleared; whether the clear goes ahead is asked in
                // WhetherClearItemValue.
                bool canClear = true;

                return canClear;
            }

            /// <summary>
            /// 行の削除をユーザに尋ね、その結果を返すメソッド。
            /// </summary>
            /// <param name="row">行番号。</param>
            /// <param name="col">列番号。</param>
            /// <param name="value">値。</param>
            /// <returns>はい・いいえ</returns>
            public override MessageBoxResult WhetherClearItemValue(int row, int col, object value)
            {
                MessageBoxResult result = MessageBoxResult.None;

                // 名前が空白の場合は行削除
                if (col == 0 && StringTools.IsNullOrEmpty(value))
                {
                    // Only clearing the name column asks, since that deletes the row; any other
                    // column returns None and no question is put.
                    result = this.vm.ShowMessage("削除しますか?", "削除", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                }

                return result;
            }

            /// <summary>
            /// データ行が存在するか判定するメソッド。
            /// </summary>
            /// <param name="row">対象行のインデックス。</param>
            /// <returns>データ行が存在するかどうか。</returns>
            public override bool RowItemExists(int row)
            {
                // Rebuilt lazily after Update, so the whole mapping is built only on the first
                // lookup after a change.
                if (this.indoorConditionRowDic == null)
                {
                    this.indoorConditionRowDic = this.RowItems.ToDictionary(item => item.Row);
                }

                return indoorConditionRowDic.ContainsKey(row);
            }

            /// <summary>
            /// 指定行の行オブジェクトを返すメソッド。
            /// </summary>
            /// <param name="row">返す行のインデックス。</param>
            /// <returns>行オブジェクト。存在しない場合はnull。</returns>
            public override IndoorCondition GetRowItem(int row)
            {
                // Going through RowItemExists rebuilds the dictionary when needed before it is
                // indexed.
                if (!this.RowItemExists(row))
                {
                    return null;
                }
                return this.indoorConditionRowDic[row];
            }

            /// <summary>
            /// このグリッドの情報を更新する。
            /// </summary>
            /// <remarks>行数が変わった場合などに呼び出す必要がある。</remarks>
            public override void Update()
            {
                // Dropping the map rather than rebuilding it keeps this cheap; the next lookup
                // rebuilds it from the current Row numbers.
                this.indoorConditionRowDic = null;
            }

            /// <summary>
            /// IndoorCondtionの情報（データ行）を再描画する。再描画が必要と伝える通知を出す。
            /// </summary>
            public override void Redraw()
            {
                base.Redraw();

                // After the base redraw, the owning view model is also told through OnBindReset.
                this.vm.OnBindReset();
            }

            /// <summary>
            /// データ行を再描画する。
            /// </summary>
            public override void RedrawRow()
            {
                base.RedrawRow();

                // After the base row redraw, raises a property change named UpdateGridRow on the
                // view model.
                this.vm.OnPropertyChanged(UpdateGridRow);
            }

            /// <summary>
            /// 列番号と列の情報を辞書に登録する。
            /// </summary>
            protected override void InitDic()
            {
                // Each entry binds a column number to the property of that name. The key, not the
                // order of the Add calls, fixes the column, so column 3 is SummerWB and column 1
                // SummerDB, as in IndoorConditionCols.
                var gridColDic = this.GridColInfo.Dictionary;
                var type = typeof(IndoorCondition);
                gridColDic.Add(0, new GridValueColInfo(nameof(IndoorCondition.Name), type));
                // These are .NET custom numeric formats; "#0.0" shows one decimal and at least one
                // integer digit, e.g. 26 as 26.0.
                gridColDic.Add(3, new GridValueColInfo(nameof(IndoorCondition.SummerWB), type, format: "#0.0"));
                gridColDic.Add(1, new GridValueColInfo(nameof(IndoorCondition.SummerDB), type, format: "#0.0"));
                gridColDic.Add(2, new GridValueColInfo(nameof(IndoorCondition.SummerRH), type, format: "##0.0"));
                gridColDic.Add(4, new GridValueColInfo(nameof(IndoorCondition.SummerH), type, format: "##0.0"));
                // The humidity-ratio columns show four decimals, e.g. 0.0105, and pass two further
                // arguments that the other columns leave at their defaults.
                gridColDic.Add(5, new GridValueColInfo(nameof(IndoorCondition.SummerX), type, "0.0000", null, 0.0300M));
                gridColDic.Add(6, new GridValueColInfo(nameof(IndoorCondition.WinterDB), type, format: "#0.0"));
                gridColDic.Add(7, new GridValueColInfo(nameof(IndoorCondition.WinterRH), type, format: "##0.0"));
                gridColDic.Add(8, new GridValueColInfo(nameof(IndoorCondition.WinterWB), type, format: "#0.0"));
                gridColDic.Add(9, new GridValueColInfo(nameof(IndoorCondition.WinterH), type, format: "##0.0"));
                gridColDic.Add(10, new GridValueColInfo(nameof(IndoorCondition.WinterX), type, "0.0000", null, 0.0300M));
                gridColDic.Add(11, new GridValueColInfo(nameof(IndoorCondition.Note), type));
            }

            /// <summary>
            /// このグリッドのデータ行の列の名称を設定する列舉型。
            /// </summary>
            public enum IndoorConditionCols
            {
                /// <summary>
                /// The values match the keys in InitDic, so a member of this enum can stand for a
                /// column index.
                /// </summary>
                名前 = 0,
                夏期_乾球温度 = 1,
                夏期_相対湿度 = 2,
                夏期_湿球温度 = 3,
                夏期_比エンタルピー = 4,
                夏期_絶対湿度 = 5,
                冬期_乾球温度 = 6,
                冬期_相対湿度 = 7,
                冬期_湿球温度 = 8,
                冬期_比エンタルピー = 9,
                冬期_絶対湿度 = 10,
                備考 = 11,
            }
        }

        // Gridのオブジェクト
        /// <summary>
        /// IndoorGridの個別行のインスタンスを管理するクラス。
        /// </summary>
        public class IndoorCondition
        {
            /// <summary>
            /// IndoorConditionクラスのコンストラクタ。
            /// </summary>
            /// <param name="indoorConditionMaster">行の元になる設計用屋内条件</param>
            /// <param name="row">対象行のインデックス</param>
            public IndoorCondition(IndoorConditionMaster indoorConditionMaster, int row)
            {
                // Cloning keeps edits off the container's item until OkExecute puts this clone
                // into the container.
                this.IndoorConditionMaster = indoorConditionMaster.DeepClone();
                this.Row = row;
            }

            /// <summary>
            /// 行が保持する設計用屋内条件のプロパティ。
            /// </summary>
            public IndoorConditionMaster IndoorConditionMaster { get; }

            /// <summary>
            /// 編集不可かどうかのプロパティ。
            /// </summary>
            public bool IsReadOnly
            {
                get
                {
                    return this.IndoorConditionMaster.IsReadOnly;
                }
                set
                {
                    // Writes through to the cloned master item, so this is the flag that
                    // OkExecute's filters read.
                    this.IndoorConditionMaster.IsReadOnly = value;
                }
            }

            /// <summary>
            /// 行数のプロパティ。
            /// </summary>
            public int Row { get; set; }

            /// <summary>
            /// 名前。
            /// </summary>
            public string Name
            {
                get
                {
                    return this.IndoorConditionMaster?.Name;
                }
                set
                {
                    this.IndoorConditionMaster.Name = value;
                }
            }

            /// <summary>
            /// 夏期の乾球温度の変数
            /// </summary>
            public decimal? SummerDB
            {
                get
                {
                    // The getters use ?. on the season, so a missing Summer reads as null, while
                    // the setters dereference it directly and need Summer to be present.
                    return this.IndoorConditionMaster.Summer?.DB;
                }
                set
                {
                    this.IndoorConditionMaster.Summer.DB = value;
                    // Setting dry-bulb temperature or relative humidity runs CalcAirTemperature on
                    // the season after the value is stored.
                    this.IndoorConditionMaster.Summer.CalcAirTemperature();
                }
            }

            /// <summary>
            /// 夏期の相対湿度変数
            /// </summary>
            public decimal? SummerRH
            {
                get
                {
                    return this.IndoorConditionMaster.Summer?.RH;
                }
                set
                {
                    this.IndoorConditionMaster.Summer.RH = value;
                    this.IndoorConditionMaster.Summer.CalcAirTemperature();
                }
            }

            /// <summary>
            /// 夏期の湿球温度
            /// </summary>
            public decimal? SummerWB
            {
                get
                {
                    return this.IndoorConditionMaster.Summer?.WB;
                }
                set
                {
                    // Unlike the DB and RH setters, no CalcAirTemperature call follows here or in
                    // the enthalpy and humidity-ratio setters.
                    this.IndoorConditionMaster.Summer.WB = value;
                }
            }

            /// <summary>
            /// 夏期の比エンタルピーの変数
            /// </summary>
            public decimal? SummerH
            {
                get
                {
                    return this.IndoorConditionMaster.Summer?.H;
                }
                set
                {
                    this.IndoorConditionMaster.Summer.H = value;
                }
            }

            /// <summary>
            /// 夏期の絶対湿度の変数
            /// </summary>
            public decimal? SummerX
            {
                get
                {
                    return this.IndoorConditionMaster.Summer?.X;
                }
                set
                {
                    this.IndoorConditionMaster.Summer.X = value;
                }
            }

            /// <summary>
            /// 冬期の乾球温度
            /// </summary>
            public decimal? WinterDB
            {
                get
                {
                    // Winter mirrors Summer: ?. in the getters, direct access in the setters, and
                    // CalcAirTemperature only after DB or RH changes.
                    return this.IndoorConditionMaster.Winter?.DB;
                }
                set
                {
                    this.IndoorConditionMaster.Winter.DB = value;
                    this.IndoorConditionMaster.Winter.CalcAirTemperature();
                }
            }

            /// <summary>
            /// 冬期の相対湿度
            /// </summary>
            public decimal? WinterRH
            {
                get
                {
                    return this.IndoorConditionMaster.Winter?.RH;
                }
                set
                {
                    this.IndoorConditionMaster.Winter.RH = value;
                    this.IndoorConditionMaster.Winter.CalcAirTemperature();
                }
            }

            /// <summary>
            /// 冬期の湿球温度
            /// </summary>
            public decimal? WinterWB
            {
                get
                {
                    return this.IndoorConditionMaster.Winter?.WB;
                }
                set
                {
                    this.IndoorConditionMaster.Winter.WB = value;
                }
            }

            /// <summary>
            /// 冬期の比エンタルピー変数
            /// </summary>
            public decimal? WinterH
            {
                get
                {
                    return this.IndoorConditionMaster.Winter?.H;
                }
                set
                {
                    this.IndoorConditionMaster.Winter.H = value;
                }
            }

            /// <summary>
            /// 絶対湿度変数
            /// </summary>
            public decimal? WinterX
            {
                get
                {
                    return this.IndoorConditionMaster.Winter?.X;
                }
                set
                {
                    this.IndoorConditionMaster.Winter.X = value;
                }
            }

            /// <summary>
            /// 備考。
            /// </summary>
            public string Note
            {
                get
                {
                    return this.IndoorConditionMaster?.Note;
                }
                set
                {
                    this.IndoorConditionMaster.Note = value;
                }
            }
        }

        /// <summary>
        /// IndoorGridのセルの表示状態を示すビューモデル。
        /// </summary>
        public class IndoorGridCellView : ICellView
        {
            private readonly IndoorConditionViewModel vm;
            private readonly IndoorGrid viewModelGrid;

            /// <summary>
            /// IndoorGridCellViewクラスのコンストラクタ。
            /// </summary>
            /// <param name="vm">呼び出し元のビューモデル。</param>
            /// <param name="viewModelGrid">対象のデータ行のビューモデル。</param>
            public IndoorGridCellView(IndoorConditionViewModel vm, IndoorGrid viewModelGrid)
            {
                this.vm = vm;
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// IndoorCondtionの個別のセルの編集可否を行と列の座標で按取するメソッド。
            /// </summary>
            /// <param name="row">行</param>
            /// <param name="col">列</param>
            /// <returns>ロックする場合はtrue、指定しない場合はnull。</returns>
            public bool? IsLocked(int row, int col)
            {
                IndoorCondition rowRec = this.viewModelGrid.GetRowItem(row);
                if (rowRec == null)
                {
                    // With no row object, a read-only dialog locks the cell outright.
                    if (this.vm.IsReadOnly)
                    {
                        return true;
                    }

                    if (col == 0)
                    {
                        // Returning null leaves the decision to the grid rather than forcing an
                        // unlock; typing a name here is what lets SetItemValue create the row.
                        return null;    // 新規行は名前列のみ入力可能
                    }
                    return true;
                }

                if (rowRec.IsReadOnly)
                {
                    // An existing row is locked as a whole through its own IsReadOnly; otherwise
                    // every one of its columns is left open.
                    return true;
                }
                return null;
            }

            /// <summary>
            /// Trueを返すinterfaceの継承コードです。
            /// </summary>
            /// <param name="row">行。</param>
            /// <param name="col">列。</param>
            /// <returns>真偽値</returns>
            public bool IsValueVisible(int row, int col)
            {
                // Every cell is always shown; only locking controls editing.
                bool isVisible = true;

                return isVisible;
            }
        }

        /// <summary>
        /// 行の挿入の処理をするクラス。
        /// </summary>
        public class InsertRows : IEditRows
        {
            private readonly IndoorConditionViewModel vm;
            private readonly IndoorGrid viewModelGrid;

            /// <summary>
            /// InsertRowsクラスのコンストラクタ。
            /// </summary>
            /// <param name="vm">このビューモデルでのViewであるグリッドのビューモデル。</param>
            /// <param name="viewModelGrid">このビューモデルのViewのビューモデル。</param>
            public InsertRows(IndoorConditionViewModel vm, IndoorGrid viewModelGrid)
            {
                this.vm = vm;
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// 行の挿入などが可能化を判定するメソッド。
            /// </summary>
            /// <returns>前述の真偽値。</returns>
            public bool CanEditRows()
            {
                bool canEdit = true;

                // With no editable row, an insert is always allowed. Otherwise the last editable
                // row's number plus the number of selected rows must stay below MasterDataCount +
                // 100.
                if (this.viewModelGrid.RowItems.Any(item => !item.IsReadOnly))
                {
                    var lastEditableRow = this.viewModelGrid.RowItems.LastOrDefault(item => !item.IsReadOnly);

                    // Example: MasterDataCount 5 gives a limit of 105; a last editable row at 103
                    // with two rows selected reaches 105, so the warning is shown and the insert
                    // is refused.
                    if (lastEditableRow.Row + this.viewModelGrid.SelectedRows.Count() >= this.viewModelGrid.MasterDataCount + 100)
                    {
                        this.vm.ShowMessage("入力した行がシート外にはみ出してしまうため、行挿入できません。", "行挿入", MessageBoxButton.OK, MessageBoxImage.Warning);
                        canEdit = false;
                    }
                }

                return canEdit;
            }

            /// <summary>
            /// 行の挿入や削除をユーザに尋ねるメソッド。
            /// </summary>
            /// <param name="row">挿入する行。</param>
            /// <returns>放置する値か挿入した値。</returns>
            public MessageBoxResult WhetherEditRow(int row)
            {
                // Always returns None, so no question is put for an insert.
                return MessageBoxResult.None;
            }

            /// <summary>
            /// 行を編集する処理のメソッドで行の挿入と行の削除のメソッドに使われます。
            /// </summary>
            /// <param name="startRow">開始する行。</param>
            /// <param name="rowCount">開始する行からどれだけ離れているか。</param>
            /// <returns>成功を返す真偽値。</returns>
            public bool EditRows(int startRow, int rowCount)
            {
                // The insert only renumbers rows and adds no row object; the freed numbers become
                // empty lines, which SetItemValue fills when a name is typed.
                return this.ShiftRows(startRow, rowCount);
            }

            /// <summary>
            /// 行の編集で行をずらす処理のメソッド。
            /// </summary>
            /// <param name="startRow">開始する行。</param>
            /// <param name="shiftRowCount">編集が実行される行。</param>
            /// <returns>成功を返すか返さないか。</returns>
            public bool ShiftRows(int startRow, int shiftRowCount)
            {
                bool isEdit = false;
                // Returns false only when there is no editable row. A start past the last editable
                // row shifts nothing but still returns true.
                var lastEditableRow = this.viewModelGrid.RowItems.LastOrDefault(item => !item.IsReadOnly);
                if (lastEditableRow != null)
                {
                    int lastRow = lastEditableRow.Row;
                    // The lookups use the dictionary as it was built before any number changed, so
                    // each row is found once by its old number even as its Row grows; e.g. rows 3,
                    // 4, 5 shifted by 2 become 5, 6, 7, leaving 3 and 4 empty.
                    for (int r = startRow; r <= lastRow; r++)
                    {
                        var rowItem = this.viewModelGrid.GetRowItem(r);
                        if (rowItem != null)
                        {
                            rowItem.Row += shiftRowCount;
                        }
                    }
                    isEdit = true;
                }

                return isEdit;
            }
        }

        /// <summary>
        /// 行の削除の処理をするクラス。
        /// </summary>
        public class DeleteRows : IEditRows
        {
            private readonly IndoorConditionViewModel vm;
            private readonly IndoorGrid viewModelGrid;

            /// <summary>
            /// DeleteRowsクラスのコンストラクタ
            /// </summary>
            /// <param name="vm">このビューモデルでのView。</param>
            /// <param name="viewModelGrid">このビューモデルでのグリッドのViewである行のビューモデル。</param>
            public DeleteRows(IndoorConditionViewModel vm, IndoorGrid viewModelGrid)
            {
                this.vm = vm;
                this.viewModelGrid = viewModelGrid;
            }

            public bool CanEditRows()
            {
                // Deleting is always allowed here; the question comes from WhetherEditRow.
                return true;
            }

            public MessageBoxResult WhetherEditRow(int row)
            {
                // Asks with the same Yes/No prompt the grid uses when a name is cleared.
                return this.vm.ShowMessage("削除しますか?", "削除", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            }

            public bool EditRows(int startRow, int rowCount)
            {
                // 行を削除
                for (int r = startRow; r < startRow + rowCount; r++)
                {
                    // GetRowItem gives null for an empty line in the range, and removing null from
                    // RowItems finds nothing. The dictionary keeps mapping the removed numbers
                    // until Update runs.
                    var rowItem = this.viewModelGrid.GetRowItem(r);
                    this.viewModelGrid.RowItems.Remove(rowItem);
                }

                // Rows after the deleted block move up by its size; e.g. deleting rows 2 and 3
                // (startRow 2, rowCount 2) shifts rows 4 onward by -2, so row 4 becomes row 2.
                return this.ShiftRows(startRow + rowCount, -1 * rowCount);
            }

            public bool ShiftRows(int startRow, int shiftRowCount)
            {
                bool isEdit = false;
                // The last editable row is found after the removals, so if every editable row was
                // deleted, nothing is shifted and false is returned.
                var lastEditableRow = this.viewModelGrid.RowItems.LastOrDefault(item => !item.IsReadOnly);
                if (lastEditableRow != null)
                {
                    int lastRow = lastEditableRow.Row;
                    // As in InsertRows, the lookups use the dictionary built before renumbering,
                    // so each row moves once.
                    for (int r = startRow; r <= lastRow; r++)
                    {
                        var rowItem = this.viewModelGrid.GetRowItem(r);
                        if (rowItem != null)
                        {
                            rowItem.Row += shiftRowCount;
                        }
                    }
                    isEdit = true;
                }

                return isEdit;
            }
        }
    }
}
