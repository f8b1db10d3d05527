/*
 * Code-behind for the user ventilation appliance dialog. A tree selects an appliance and a grid
 * edits its specifications. The first load wires the view model, builds headers from the UserCols
 * enum, sizes the grid to MaxRowCount, attaches an EditGridControl and binds the user commands to
 * view-model methods. Every load refreshes the grid, loads its settings and adds its command
 * bindings, and unload calls UnloadSetting. Tree selection and reset notifications push changes to
 * the view model and redraw the grid.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// ユーザー換気機器の登録ダイアログ（DataContext は UserVApplianceViewModel）。
    /// 左の木で機器を選び、右の表で仕様を編集する。
    /// </summary>
    public partial class UserVApplianceView : Window
    {
        private UserVApplianceViewModel vm;
        private EditGridControl<UserVApplianceViewModel.UserApplianceSpec> gridControl;

        public UserVApplianceView()
        {
            InitializeComponent();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs once. Repeating it on a later Loaded would duplicate the event handlers
            // and command bindings.
            if (vm == null && this.DataContext != null)
            {
                vm = (UserVApplianceViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;
                vm.EnterCloseViewHandler = () => DialogResult = true;
                vm.CloseViewHandler = Close;

                string[] headers = Enum.GetNames(typeof(UserVApplianceViewModel.UserApplianceGrid.UserCols));
                dataGrid.ColumnCount = headers.Length;
                for (int col = 0; col < headers.Length; col++)
                {
                    dataGrid.ColumnHeader[0, col].Value = headers[col].Replace('_', ' ');
                }
                // The row count is fixed by MaxRowCount and does not follow the number of
                // specifications.
                dataGrid.RowCount = vm.ApplianceGrid.MaxRowCount;
                gridControl = new EditGridControl<UserVApplianceViewModel.UserApplianceSpec>(dataGrid, vm.ApplianceGrid, true);
                gridControl.AddEventHandler();

                // Each binding pairs an execute method with its CanExecute check on the view
                // model. WPF asks for the check again when command state is requeried.
                CommandBindings.Add(new CommandBinding(UserCommand.Rename, (s, a) => vm.RenameExecuted(), (s, a) => a.CanExecute = vm.RenameCanExecute()));
                CommandBindings.Add(new CommandBinding(UserCommand.Add, (s, a) => vm.AddExecuted(), (s, a) => a.CanExecute = vm.AddCanExecute()));
                CommandBindings.Add(new CommandBinding(UserCommand.Delete, (s, a) => vm.DeleteExecuted(), (s, a) => a.CanExecute = vm.DeleteCanExecute()));
                CommandBindings.Add(new CommandBinding(UserCommand.LevelDelete, (s, a) => vm.LevelDeleteExecuted(), (s, a) => a.CanExecute = vm.LevelDeleteCanExecute()));
                CommandBindings.Add(new CommandBinding(UserCommand.MoveUp, (s, a) => vm.MoveUpExecuted(), (s, a) => a.CanExecute = vm.MoveUpCanExecute()));
                CommandBindings.Add(new CommandBinding(UserCommand.MoveDown, (s, a) => vm.MoveDownExecuted(), (s, a) => a.CanExecute = vm.MoveDownCanExecute()));
                CommandBindings.Add(new CommandBinding(UserCommand.ChangeImage, (s, a) => vm.ChangeImageExecuted(), (s, a) => a.CanExecute = vm.ChangeImageCanExecute()));
            }
            // This block runs on every Loaded, not only the first.
            if (gridControl != null)
            {
                gridControl.UpdateGrid(null);
                gridControl.LoadSetting();
                gridControl.AddCommandBindings();
            }
        }

        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            gridControl?.UnloadSetting();
        }

        private void userTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (vm != null)
            {
                // A selection that is not a UserTreeNode, or a cleared selection, sets
                // SelectedItem to null. The view model's grid data is updated before the grid is
                // redrawn from it.
                vm.SelectedItem = e.NewValue as UserTreeNode<UserVApplianceViewModel.UserApplianceSpec>;
                vm.ApplianceGrid.Update();
                gridControl?.UpdateGrid(null);
            }
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ViewModelBase.BindResetPropertyName)
            {
                // Clearing and restoring DataContext makes every binding read its values again.
                // The grid, which is not bound, is refreshed separately.
                object tmp = DataContext;
                DataContext = null;
                DataContext = tmp;
                gridControl?.UpdateGrid(null);
            }
        }

        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            e.Result = MessageBox.Show(this, e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }
    }
}
