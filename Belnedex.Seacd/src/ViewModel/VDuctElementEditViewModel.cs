/*
 * Edits the project's list of named duct element resistances in a grid and writes it back only on
 * OK. ElementAbstractGrid copies DuctResistanceDefine.ElementResistances into new ElementRowItem
 * objects the first time RowItems is read, and the add, delete and move commands change only that
 * copy. OkExecute validates the names through GetMessageBoxResult. When no message was raised, it
 * replaces the stored list with the rows in grid order and then calls UpdateElementCounts on every
 * DuctResistances entry. Cancel closes without writing, so edits to the copied rows leave the
 * project as it was.
 */
using Belnedex.DoRecord;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Belnedex.Seacd.ViewModel
{
    public class VDuctElementEditViewModel : ViewModelBase
    {
        public VDuctElementEditViewModel(Project project)
        {
            Project = project;
            ElementGrid = new ElementAbstractGrid(this);

            AddCommand = new DelegateCommand(AddCanExecute, AddExecute);
            DeleteCommand = new DelegateCommand(DeleteCanExecute, DeleteExecute);
            UpCommand = new DelegateCommand(UpCanExecute, UpExecute);
            DownCommand = new DelegateCommand(DownCanExecute, DownExecute);
            // OK and Cancel are always enabled, while the other four commands defer to the grid's
            // current row state.
            OkCommand = new DelegateCommand(() => true, OkExecute);
            CancelCommand = new DelegateCommand(() => true, () => CloseView());
        }

        public Project Project { get; private set; }

        public ElementAbstractGrid ElementGrid { get; private set; }

        public ICommand AddCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand UpCommand { get; private set; }
        public ICommand DownCommand { get; private set; }
        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        private bool AddCanExecute() => ElementGrid.CanAddItem();
        private void AddExecute() => ElementGrid.AddItem();
        private bool DeleteCanExecute() => ElementGrid.CanDeleteItem();
        private void DeleteExecute() => ElementGrid.DeleteItem();
        private bool UpCanExecute() => ElementGrid.CanMoveUpItem();
        private void UpExecute() => ElementGrid.MoveUpItem();
        private bool DownCanExecute() => ElementGrid.CanMoveDownItem();
        private void DownExecute() => ElementGrid.MoveDownItem();

        private void OkExecute()
        {
            SetOkButtonFocus();

            var result = GetMessageBoxResult();
            // GetMessageBoxResult stays None when both name checks pass; a result from a shown
            // message keeps the dialog open for correction.
            if (result == MessageBoxResult.None)
            {
                // Pairs are built in current row order, so the up and down moves decide the stored
                // order; Resistance may still be null here.
                var elementResistances = new DoRecordKeyList<string, KeyValuePair<decimal?>>();
                foreach (var item in ElementGrid.RowItems)
                {
                    var element = new KeyValuePair<decimal?>(item.Name, item.Resistance);
                    elementResistances.Add(element);
                }

                // Clear followed by AddRange replaces the whole definition, so rows deleted in the
                // grid disappear from the project.
                Project.VContainer.DuctResistanceDefine.ElementResistances.Clear();
                Project.VContainer.DuctResistanceDefine.ElementResistances.AddRange(elementResistances);

                // This must follow the replacement so each duct resistance recounts against the
                // new element list.
                foreach (var resistance in Project.VContainer.DuctResistances)
                {
                    resistance.UpdateElementCounts(Project.VContainer.DuctResistanceDefine);
                }

                EnterCloseView();
            }
        }

        private MessageBoxResult GetMessageBoxResult()
        {
            var result = MessageBoxResult.None;

            var rows = ElementGrid.RowItems;

            // Whitespace-only names count as missing, and this check runs before the duplicate
            // check, so at most one message appears per OK.
            if (rows.Any(item => string.IsNullOrWhiteSpace(item.Name)))
            {
                result = ShowOkMessage("部材名は必ず入力してください。", "ダクト部材の編集");
            }
            else if (ElementGrid.DuplicateNameExists())
            {
                // Reached only when every name is filled; names are compared exactly, so names
                // that differ in case or spacing count as distinct.
                result = ShowOkMessage("部材名は重複できません。", "ダクト部材の編集");
            }

            return result;
        }

        /// <summary>
        /// Routes the dialog through Messenger and returns whatever result it reports.
        /// </summary>
        private MessageBoxResult ShowMessage(
            string message,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon)
            => Messenger.Send(new MessengerMessage(message, caption, button, icon));

        private MessageBoxResult ShowOkMessage(string message, string caption) =>
            ShowMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);

        public override void Update()
        {
            ElementGrid.Update();
        }

        public class ElementAbstractGrid : AbstractGrid<ElementRowItem>
        {
            private readonly VDuctElementEditViewModel vm;

            public ElementAbstractGrid(VDuctElementEditViewModel vm)
            {
                this.vm = vm;
            }

            /// <summary>
            /// Built once while rowItemList is null; later reads return the same list, so grid
            /// edits accumulate there and never touch the project until OK.
            /// </summary>
            public override IList<ElementRowItem> RowItems
            {
                get
                {
                    if (rowItemList == null)
                    {
                        rowItemList = vm.Project.VContainer.DuctResistanceDefine.ElementResistances.Select(m =>
                            new ElementRowItem(
                                m.Key,
                                m.Value)).ToList();
                    }

                    return rowItemList;
                }
            }

            /// <summary>
            /// Column indices shared by InitDic and AddItem.
            /// </summary>
            public enum ItemCols
            {
                材料名,
                抵抗,
            }

            /// <summary>
            /// Every cell value is accepted; name validation is deferred to OK.
            /// </summary>
            public override bool CanSetItemValue(int row, int col, object value)
            {
                return true;
            }

            public bool CanAddItem() => true;

            public void AddItem()
            {
                // Caps the grid at ten rows; at ten a message is shown and nothing is added.
                if (RowItems.Count() >= 10)
                {
                    vm.ShowOkMessage($"これ以上追加できません。 (上限: {10})", "部材追加");
                    return;
                }

                var newItem = new ElementRowItem(null, null);
                RowItems.Add(newItem);
                // The new row goes at the end and becomes active in the 材料名 column, ready for a
                // name.
                ActiveRow = RowCount - 1;
                ActiveColumn = (int)ItemCols.材料名;

                vm.OnBindReset();
            }

            public bool CanDeleteItem()
            {
                if (RowCount <= 0)
                {
                    return false;
                }

                return GetRowItem(ActiveRow) != null;
            }

            public void DeleteItem()
            {
                var rowItem = GetRowItem(ActiveRow);
                var delRow = ActiveRow;
                RowItems.Remove(rowItem);
                // If the removed row was the last one, its old index now equals RowCount: with
                // three rows, deleting index 2 leaves RowCount 2, so ActiveRow becomes 1.
                if (delRow == RowCount)
                {
                    delRow = RowCount - 1;
                }

                ActiveRow = delRow;

                vm.OnBindReset();
            }

            public bool CanMoveUpItem()
            {
                var canMove = true;

                // Row 0 has nothing above it.
                if (ActiveRow <= 0)
                {
                    canMove = false;
                }

                return canMove;
            }

            public void MoveUpItem()
            {
                var rowIndex = ActiveRow;
                var selectedItem = GetRowItem(rowIndex);
                // Swaps the selected row with the one above it, then ActiveRow moves with the item
                // so the selection stays on it.
                RowItems[rowIndex] = RowItems[rowIndex - 1];
                RowItems[rowIndex - 1] = selectedItem;

                ActiveRow--;

                vm.OnBindReset();
            }

            public bool CanMoveDownItem()
            {
                var canMove = true;

                // The last row has nothing below it, and an empty grid has no row to move.
                if (RowCount <= 0 || ActiveRow == RowCount - 1)
                {
                    canMove = false;
                }

                return canMove;
            }

            public void MoveDownItem()
            {
                var rowIndex = ActiveRow;
                var selectedItem = GetRowItem(rowIndex);
                RowItems[rowIndex] = RowItems[rowIndex + 1];
                RowItems[rowIndex + 1] = selectedItem;

                ActiveRow++;

                vm.OnBindReset();
            }

            public bool DuplicateNameExists()
            {
                var duplicate = false;

                // Any group with more than one member means a repeated name; null names would also
                // group together, but OkExecute rejects those earlier.
                var itemNameGroup = RowItems.GroupBy(item => item.Name);

                if (itemNameGroup.Any(item => item.Count() > 1))
                {
                    duplicate = true;
                }

                return duplicate;
            }

            public override void Redraw()
            {
                vm.OnBindReset();
            }

            public override void RedrawRow()
            {
                // Raises a change notice for UpdateGridRow only, instead of the full rebind that
                // Redraw triggers.
                vm.OnPropertyChanged(UpdateGridRow);
            }

            protected override void InitDic()
            {
                var dic = GridColInfo.Dictionary;
                var type = typeof(ElementRowItem);

                // Columns are keyed by ItemCols index and name the ElementRowItem property they
                // display.
                dic.Add((int)ItemCols.材料名, new GridValueColInfo("Name", type));
                // Resistance is shown with at least one digit before and exactly one after the
                // point, for example 12 as "12.0" and 0.5 as "0.5".
                dic.Add((int)ItemCols.抵抗, new GridValueColInfo("Resistance", type, "##0.0"));
            }
        }

        /// <summary>
        /// One editable grid row, holding a name and an optional resistance; ToString returns the
        /// name.
        /// </summary>
        public class ElementRowItem
        {
            public ElementRowItem(string name, decimal? resistance = null)
            {
                Name = name;
                Resistance = resistance;
            }

            public string Name { get; set; }
            public decimal? Resistance { get; set; }

            public override string ToString() => Name;
        }
    }
}
