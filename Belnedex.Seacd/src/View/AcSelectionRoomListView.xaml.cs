/*
 * Shows rooms for the selected floor and keeps a separate scroll position for each floor. When the
 * floor selection changes, it saves the room list's vertical offset under the previous floor's Uid
 * and restores the new floor's offset, or 0 if none is stored. Those positions are cleared on
 * every Loaded. List selection is mirrored into each ViewRoom's IsSelected. A drag shows a ghost
 * with the room count, swaps the items for Room objects, and blocks the drop if a dragged room's
 * zone already has an appliance with a System.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View{
    public partial class AcSelectionRoomListView : UserControl, IClearViewable{
        /// <summary>
        /// Floor Uid to saved VerticalOffset; Guid.Empty is never used as a key.
        /// </summary>
        private Dictionary<Guid, double> scrollPosDic = new Dictionary<Guid, double>();

        AcSelectionRoomListViewModel vm;
        ListViewDrag<AcSelectionRoomListViewModel.ViewRoom> roomListViewDrag;
        /// <summary>
        /// Guid.Empty until a floor is first selected, so no offset is saved on the first selection
        /// change.
        /// </summary>
        Guid lastSelectedFloorUid;

        public AcSelectionRoomListView(){
            InitializeComponent();
            roomListViewDrag = new ListViewDrag<AcSelectionRoomListViewModel.ViewRoom>(this.roomListView);
            roomListViewDrag.Dragging += new DraggingEventHandler(listViewDrag_Dragging);
        }

        #region IClearViewable メンバ

        public void ClearView(){
            //平面図リストのセレクトを確実にクリア
            this.floorListBox.SelectedItem = null;
            // NaN returns the list box to automatic width.
            this.floorListBox.Width = double.NaN;
        }

        #endregion

        private void this_Loaded(object sender, RoutedEventArgs e){
            if (vm == null && DataContext != null){
                vm = (AcSelectionRoomListViewModel)DataContext;
                vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
            }
            // Runs on every load, so saved scroll positions do not outlive an unload and reload.
            scrollPosDic.Clear();
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e){
            if (e.PropertyName == "this"){
                // リストボックスのフォーカスを退避
                var listBox = this.floorListBox;
                // listBox.SelectedItemがnullの場合に
                // listBoxItem=nullの可能性があるのでisFocuseddの初期値をfalseにする
                bool isFocused = false;
                // ContainerFromItem gives null when nothing is selected or no container has been
                // generated, so the pattern match fails and isFocused stays false.
                if (listBox.ItemContainerGenerator.ContainerFromItem(
                    listBox.SelectedItem) is ListBoxItem listBoxItem){
                    isFocused = listBoxItem.IsFocused;
                }

                //スクロール位置は変えず、各プロパティの更新だけする
                //バインディングの更新を行わないと、ドラッグ＆ドロップの図形表示が正常に行われない。
                object dataContext = DataContext;
                // Resetting DataContext to the same object re-evaluates all bindings without
                // changing the scroll position.
                DataContext = null;
                DataContext = dataContext;

                if (isFocused){
                    // フォーカスを再設定
                    listBox.UpdateLayout();
                    if (listBox.ItemContainerGenerator.ContainerFromItem(
                        listBox.SelectedItem) is ListBoxItem lit){
                        lit.Focus();
                    }
                }
            }
        }

        private void listView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e){
            var li = sender as ListView;
            if (!li.IsFocused){
                li.Focus();
            }
        }

        private void listView_SelectionChanged(object sender
            ,SelectionChangedEventArgs e){
            // Deselected rooms are cleared before added rooms are set.
            foreach (AcSelectionRoomListViewModel.ViewRoom room in
                e.RemovedItems.Cast<AcSelectionRoomListViewModel.ViewRoom>()){
                room.IsSelected = false;
            }

            foreach (AcSelectionRoomListViewModel.ViewRoom room in
                e.AddedItems.Cast<AcSelectionRoomListViewModel.ViewRoom>()){
                room.IsSelected = true;
            }
        }

        private void floorListBox_SelectionChanged(object sender, SelectionChangedEventArgs e){
            ScrollViewer scrollViewer = WpfTools.GetVisualChildControl<ScrollViewer>(this.roomListView);
            // Without a ScrollViewer, nothing is saved or restored, and lastSelectedFloorUid is
            // not updated.
            if (scrollViewer != null){
                if (lastSelectedFloorUid != Guid.Empty){
                    if (scrollPosDic.ContainsKey(lastSelectedFloorUid)){
                        // Example: moving from floor A scrolled to 120 to floor B stores A→120 and
                        // scrolls B to 0; returning to A stores B's offset and scrolls back to
                        // 120.
                        scrollPosDic[lastSelectedFloorUid] = scrollViewer.VerticalOffset;
                    }
                    else{
                        scrollPosDic.Add(lastSelectedFloorUid, scrollViewer.VerticalOffset);
                    }
                }

                // SelectedValue is null when the selection is cleared, as in ClearView;
                // lastSelectedFloorUid then keeps the previous floor.
                if (this.floorListBox.SelectedValue != null){
                    // SelectedValue must be a boxed Guid for this cast.
                    Guid uid = (Guid)this.floorListBox.SelectedValue;
                    if (uid != Guid.Empty){
                        if (scrollPosDic.ContainsKey(uid)){
                            scrollViewer.ScrollToVerticalOffset(scrollPosDic[uid]);
                        }
                        else{
                            scrollViewer.ScrollToVerticalOffset(0.0);
                        }
                    }
                    // Recorded even when Empty, which stops the next change from saving an offset
                    // for the floor left before.
                    lastSelectedFloorUid = uid;
                }
            }
        }

        private void listViewDrag_Dragging(object sender, DraggingEventArgs e){
            //ゴースト作成
            var ghost = new RoomDragGhost();
            //カーソル設定
            e.Effect = DragDropEffects.Move;
            //選択している数分「＋ｎ」情報を渡して表示する
            ghost.Title = e.DragItems.Count.ToString() + " 室";
            //タイトル表示場所調整
            e.GhostPosition = new Point(ghost.Width / 2, ghost.Height * 4 / 5);
            //ゴーストセット
            e.Ghost = ghost;

            //Drag対象をAcRoomに変換しておく
            for (int i = 0; i < e.DragItems.Count; i++){
                var vRoom = (AcSelectionRoomListViewModel.ViewRoom)e.DragItems[i];
                // Drop targets receive Room objects; each item must be a ViewRoom or the cast
                // throws.
                e.DragItems[i] = vRoom.Room;
            }

            //SystemがNullじゃない→追加されたAppliance配下=室IDが存在する場合
            foreach (var dragItem in e.DragItems){
                // Finds the AcContainer rooms with the dragged room's Uid and joins their ZoneUid
                // to ZoneApps by Uid; if no zone appliance matches, the result is null.
                var zoneApp = (from zoneApps in Project.Current.ApplianceContainer.ZoneApps
                                join a in from item in Project.Current.AcContainer.Rooms
                                            where item.Uid == ((Room)dragItem).Uid
                                            select item on zoneApps.Uid equals a.ZoneUid
                                select zoneApps).FirstOrDefault();
                // One dragged room whose zone appliance has a System is enough to forbid the drop
                // for the whole drag.
                if (zoneApp != null && zoneApp.System != null){
                    e.Effect = DragDropEffects.None;
                    break;
                }
            }
        }
    }
}
