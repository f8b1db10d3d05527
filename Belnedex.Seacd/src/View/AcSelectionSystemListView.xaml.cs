/*
 * Lists air-conditioning systems and routes create, edit, delete, move-front and move-back
 * commands to the view model. Command and input bindings are added on every Loaded and cleared on
 * Unloaded. Every command except create also needs isMenuItemEnabled to be true. That flag follows
 * the selection, the item under the mouse when double-clicking or opening the context menu, and
 * menu closing. A "this" notification rebinds the view and keeps keyboard focus on the selected
 * item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View{
    public partial class AcSelectionSystemListView : UserControl, IClearViewable{
        AcSelectionSystemListViewModel vm;
        /// <summary>
        /// ANDed with the view model's own can-execute check for delete, edit and the two move
        /// commands.
        /// </summary>
        bool isMenuItemEnabled;

        public AcSelectionSystemListView(){
            InitializeComponent();
        }

        #region IClearViewable メンバ

        public void ClearView(){
            systemListView.SelectedItem = null;
        }

        #endregion

        #region バインド

        private void this_Loaded(object sender, RoutedEventArgs e){
            if (vm == null && DataContext != null){
                vm = (AcSelectionSystemListViewModel)DataContext;
                vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
            }
            // Context-menu commands are enabled only while a system is selected; mouse hit tests,
            // selection changes and menu closing later update this flag.
            isMenuItemEnabled = vm != null && vm.SelectedSystem != null;

            // Added on each load; Unloaded clears both collections, so repeated load and unload
            // cycles do not pile up duplicate bindings.
            CommandBindings.Add(new CommandBinding(EditCommands.Delete
                , delete_Executed, delete_CanExecute));
            CommandBindings.Add(new CommandBinding(EditCommands.MoveFront
                , moveFront_Executed, moveFront_CanExecute));
            CommandBindings.Add(new CommandBinding(EditCommands.MoveBack
                , moveBack_Executed, moveBack_CanExecute));

            CommandBindings.Add(new CommandBinding(ViewCommands.AcSystemCreate
                , create_Executed, create_CanExecute));
            CommandBindings.Add(new CommandBinding(ViewCommands.AcSystemEdit
                , edit_Executed, edit_CanExecute));

            // Lets the Delete key gesture raise the delete command.
            InputBindings.Add(new InputBinding(EditCommands.Delete
                , EditCommands.DeleteKeyGesture));
        }

        private void this_Unloaded(object sender, RoutedEventArgs e){
            CommandBindings.Clear();
            InputBindings.Clear();
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e){
            if (e.PropertyName == "this"){
                // リストボックスのフォーカスを退避
                var listView = this.systemListView;
                // listView.SelectedItemがnullの場合に
                // listViewItem=nullの可能性があるのでIsFoucusedの初期値をfalseにする
                bool isFocused = false;
                // ContainerFromItem is null when nothing is selected, so isFocused stays false in
                // that case.
                if (listView.ItemContainerGenerator.ContainerFromItem(
                    listView.SelectedItem) is ListViewItem listViewItem){
                    isFocused = listViewItem.IsFocused;
                }

                //スクロール位置は変えず、各プロパティの更新だけする
                //バインディングの更新を行わないと、ドラッグ＆ドロップの図形表示が正常に行われない。
                object dataContext = DataContext;
                // Resetting DataContext to the same object re-evaluates all bindings without
                // moving the scroll position.
                DataContext = null;
                DataContext = dataContext;

                if (isFocused){
                    // フォーカスを再設定
                    listView.UpdateLayout();
                    if (listView.ItemContainerGenerator.ContainerFromItem(
                        listView.SelectedItem) is ListViewItem lvi){
                        lvi.Focus();
                        // The flag is recomputed here only when focus was restored.
                        isMenuItemEnabled = vm.SelectedSystem != null;
                    }
                }
            }
        }
        #endregion

        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e){
            if (e.LeftButton == MouseButtonState.Pressed){
                var listView = sender as ListView;
                // UpdateLayout first so the hit test runs against current containers.
                listView.UpdateLayout();
                // A double-click not on an item clears the flag that edit_CanExecute checks.
                SetClickedListViewItem(listView, e.GetPosition(listView));
                //編集コマンドを実行
                if (ViewCommands.AcSystemEdit.CanExecute(sender)){
                    ViewCommands.AcSystemEdit.Execute(sender);
                }
            }
        }

        private void listView_ContextMenuOpening(object sender, ContextMenuEventArgs e){
            var listView = sender as ListView;
            // Focus is given before the menu opens, and the hit test below decides whether the
            // item commands are enabled.
            listView.UpdateLayout();
            if (!listView.IsFocused){
                listView.Focus();
            }

            Point pt = new Point(e.CursorLeft, e.CursorTop);
            SetClickedListViewItem(listView, pt);
        }

        private void listView_ContextMenuClosing(object sender, ContextMenuEventArgs e){
            // Restores the flag from the selection, since opening the menu may have cleared it for
            // a click on empty space.
            isMenuItemEnabled = vm.SelectedSystem != null;
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e){
            var listView = this.systemListView;
            isMenuItemEnabled = listView.SelectedItem != null;
            // Keeps the newly selected system visible.
            listView.ScrollIntoView(listView.SelectedItem);
        }

        private void create_CanExecute(object sender, CanExecuteRoutedEventArgs e){
            // Create is always allowed and ignores isMenuItemEnabled.
            e.CanExecute = true;
        }

        private void create_Executed(object sender, RoutedEventArgs e){
            vm.CreateExecuted();
        }

        private void delete_CanExecute(object sender, CanExecuteRoutedEventArgs e){
            e.CanExecute = isMenuItemEnabled && vm.DeleteCanExecute();
        }

        private void edit_CanExecute(object sender, CanExecuteRoutedEventArgs e){
            e.CanExecute = isMenuItemEnabled && vm.EditCanExecute();
        }

        private void edit_Executed(object sender, ExecutedRoutedEventArgs e){
            vm.EditExecuted();
        }

        private void delete_Executed(object sender, ExecutedRoutedEventArgs e){
            vm.DeleteExecuted();
        }

        private void moveFront_CanExecute(object sender, CanExecuteRoutedEventArgs e){
            e.CanExecute = isMenuItemEnabled && vm.MoveFrontCanExecute();
        }

        private void moveFront_Executed(object sender, ExecutedRoutedEventArgs e){
            vm.MoveFrontExecuted();
        }

        private void moveBack_CanExecute(object sender, CanExecuteRoutedEventArgs e){
            e.CanExecute = isMenuItemEnabled && vm.MoveBackCanExecute();
        }

        private void moveBack_Executed(object sender, ExecutedRoutedEventArgs e){
            vm.MoveBackExecuted();
        }

        /// <summary>
        /// Sets the flag true only when the point hits an element whose DataContext has a generated
        /// ListViewItem; if nothing is hit, the flag stays as it was.
        /// </summary>
        private void SetClickedListViewItem(ListView listView, Point point){
            var element = listView.InputHitTest(point) as FrameworkElement;
            if (element != null){
                var li = listView.ItemContainerGenerator.ContainerFromItem(
                        element.DataContext) as ListViewItem;
                isMenuItemEnabled = li != null;
            }
        }
    }
}
