/*
 * Edit commands for the ventilation selection drawing, written as pairs of a CanExecute check and
 * an Executed action that read the active page's selected shapes and branch on each shape's Tag
 * type (VRoom, SystemInfoTag or DuctInfoTag). Most actions that change data follow one order:
 * BeginRecord opens an undo step, the model is changed, Project.Current.Update runs, EndRecord
 * closes the step, and OnBindReset refreshes the bindings. The room and equipment move commands
 * then also call ExecuteOnObjectSelected(false). The CanExecute checks require a current project,
 * and those that read the selection also require it to be non-null; the Executed methods read both
 * without checking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;
using static Belnedex.Seacd.Logic.VDiagramDrawing;

namespace Belnedex.Seacd.ViewModel
{
    public partial class VSelectionDrawingViewModel : ViewModelBase
    {
        /// <summary>
        /// グループの追加
        /// </summary>
        public void GroupAddExecuted(Guid selectVGroupUid)
        {
            // The record opened here wraps both the room reassignments and any group removals
            // below, so a single undo reverts the whole group change.
            var record = Project.Current.DoRecordServer.BeginRecord("換気選定: グループの追加");

            //選択された部屋のグループを変更する
            var vContainer = Project.Current.VContainer;

            //選択部屋
            var selectedRooms = new HashSet<VRoom>(ActivePageInfo.SelectedShapes
                .Where(shape => shape.Tag is VRoom)
                .Select(shape => (VRoom)shape.Tag));
            //選択部屋のUid
            var selectedRoomUids = new HashSet<Guid>(ActivePageInfo.SelectedShapes
                .Where(shape => shape.Tag is VRoom)
                .Select(shape => ((VRoom)shape.Tag).RoomUid));

            // Collects the groups that the reassigned rooms are leaving. Floor-wide groups never
            // enter this set, so this method never removes them.
            var targetGroupUids = new HashSet<Guid>();

            // Iterates room Uids rather than the selected VRoom objects, so every VRoom in the
            // container that shares a selected RoomUid is reassigned, including ones whose shapes
            // were not selected.
            foreach (var roomUid in selectedRoomUids)
            {
                // Lazy query over the container's rooms, enumerated by the loop below; changing
                // GroupUid does not add or remove rooms, so the enumeration stays valid.
                var vRooms = vContainer.Rooms.Where(room => room.RoomUid == roomUid);

                //RoomUidと一致するVRoomを検出し、VRoomのGroupUidを書き換える
                foreach (var vRoom in vRooms)
                {
                    // A null result means there is no group to clean up for this room, so only the
                    // reassignment below happens.
                    var connectVGroup = vContainer.Groups.TryItem(vRoom.GroupUid);

                    //フロア全体以外のグループが以前の部屋に割り当てられていた場合削除対象にする
                    if (connectVGroup != null && connectVGroup.IsFloorGroup == false)
                    {
                        // The old GroupUid must be captured before the overwrite below; the
                        // HashSet collapses duplicates when several rooms leave the same group.
                        targetGroupUids.Add(vRoom.GroupUid);
                    }

                    //GroupUidを変更
                    vRoom.GroupUid = selectVGroupUid;
                    //シェイプのAfterのフォントを検出に登録
                    SetAddObjectToFillAfterTags(vRoom);
                }
            }

            //削除対象のグループのGroupUidが付与されている部屋が無い場合グループを削除する
            foreach (var groupUid in targetGroupUids)
            {
                //削除対象のGroupが使われているか検出
                bool isUse = vContainer.Rooms.Any(vRoom => vRoom.GroupUid == groupUid);

                //削除対象のGroupが他の部屋で使われていない場合はデータから削除
                if (isUse == false)
                {
                    // This runs only after every reassignment, so the Any check sees final state.
                    // Example: rooms A and B are both in non-floor group G1 and only A moves to
                    // G2; B still uses G1, so G1 is kept. If a room is reassigned to the non-floor
                    // group it already had, that group is a target but is still in use, so it
                    // survives.
                    vContainer.Groups.Remove(groupUid);
                }
            }

            // Update runs inside the open record, before EndRecord, in the same order the other
            // commands use.
            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(record);


            // Bindings are reset after the record is closed so the view reflects the new group
            // assignments.
            this.OnBindReset();
        }

        /// <summary>
        /// 削除 実行可否
        /// </summary>
        public bool DeleteCanExecute(object obj)
        {
            // A missing project or a null selection disables Delete before the loop reads any
            // shapes.
            if (Project.IsCurrent == false || ActivePageInfo.SelectedShapes == null) { return false; }

            var isExecute = false;
            // Returns true at the first selected system or duct shape; a selection of rooms only
            // leaves Delete disabled.
            foreach (var shape in ActivePageInfo.SelectedShapes)
            {
                if (shape.Tag is SystemInfoTag)
                {
                    isExecute = true;
                    break;
                }
                else if (shape.Tag is DuctInfoTag)
                {
                    isExecute = true;
                    break;
                }
            }
            return isExecute;
        }

        /// <summary>
        /// 削除
        /// </summary>
        public void DeleteExecuted(object obj)
        {
            // The window mode is reset before the undo record is opened.
            this.SetWindowModeNone();

            var record = Project.Current.DoRecordServer.BeginRecord("換気選定: 削除");

            // This is a deferred query over SelectedShapes and is enumerated only by the loop
            // below.
            var selectedDucts = ActivePageInfo.SelectedShapes
                                .Where(shape => shape.Tag is DuctInfoTag)
                                .Select(shape => (DuctInfoTag)shape.Tag);

            //縦ダクト以外のダクトを削除
            foreach (var duct in selectedDucts.Where(tag => tag.IsVerticalDuct == false))
            {
                // Only non-vertical ducts are passed to DeleteDucts; vertical ducts in the
                // selection are left to the system deletion below, if at all.
                this.DeleteDucts(duct);
            }

            //選択された系統を削除
            foreach (var shape in ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is SystemInfoTag))
            {
                var system = ((SystemInfoTag)shape.Tag).VSystem;
                // Systems are deleted after the selected ducts, each through
                // DeleteVSystemAndNoneVSystemDuct.
                DeleteVSystemAndNoneVSystemDuct(system);
            }

            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(record);

            this.OnBindReset();
        }

        /// <summary>
        /// 室を上へ移動 実行可否
        /// </summary>
        public bool MoveFrontCanExecute(object obj)
        {
            // Stays false unless a project is current, a selection exists and the room container
            // holds at least one item.
            bool result = false;
            //選択されているページがあるか検出
            if (Project.IsCurrent && ActivePageInfo.SelectedShapes != null)
            {
                if (Project.Current.RoomContainer.Items.Count > 0)
                {
                    //選択されているシェイプの中から部屋シェイプのみを取得
                    var shapes = new HashSet<SdoShape>(ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom));
                    // The set may be empty when no room shapes are selected; IsMoveFrontForRoom
                    // decides the result in that case.
                    result = this.IsMoveFrontForRoom(shapes);
                }
            }
            return result;
        }

        /// <summary>
        /// 室を上へ移動
        /// </summary>
        public void MoveFrontExecuted(object obj)
        {
            this.SetWindowModeNone();

            var record = Project.Current.DoRecordServer.BeginRecord("換気選定: 室を上へ移動");

            //選択されているシェイプの中から部屋シェイプのみを取得
            var selectShapeUids = new HashSet<Guid>(
                ActivePageInfo.SelectedShapes
                .Where(shape => shape.Tag is VRoom)
                .Select(shape => ((VRoom)shape.Tag).RoomUid));

            // Receives deduplicated room Uids, whereas MoveFrontCanExecute passed shapes to
            // IsMoveFrontForRoom.
            this.MoveFrontForRoom(selectShapeUids);

            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(record);

            this.OnBindReset();
            // Runs after OnBindReset, as in the other move commands.
            this.ExecuteOnObjectSelected(false);
        }

        /// <summary>
        /// 室を下へ移動 実行可否
        /// </summary>
        public bool MoveBackCanExecute(object obj)
        {
            bool result = false;
            //選択されているページがあるか検出
            if (Project.IsCurrent && ActivePageInfo.SelectedShapes != null)
            {
                if (Project.Current.RoomContainer.Items.Count > 0)
                {
                    //選択されているシェイプの中から部屋シェイプのみを取得
                    var shapes = new HashSet<SdoShape>(ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom));
                    // Same gating as MoveFrontCanExecute; the decision belongs to
                    // IsMoveBackForRoom.
                    result = this.IsMoveBackForRoom(shapes);
                }
            }
            return result;
        }
        /// <summary>
        /// 室を下へ移動
        /// </summary>
        public void MoveBackExecuted(object obj)
        {
            this.SetWindowModeNone();

            var record = Project.Current.DoRecordServer.BeginRecord("換気選定: 室を下へ移動");

            //選択されているシェイプの中から部屋シェイプのみを取得
            var selectShapeUids = new HashSet<Guid>(
                ActivePageInfo.SelectedShapes
                .Where(shape => shape.Tag is VRoom)
                .Select(shape => ((VRoom)shape.Tag).RoomUid));

            // Uses the same Uid set built for MoveFront, handed to MoveBackForRoom.
            this.MoveBackForRoom(selectShapeUids);

            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(record);

            this.OnBindReset();
            this.ExecuteOnObjectSelected(false);
        }

        /// <summary>
        /// 機器を左へ移動 実行可否
        /// </summary>
        public bool MoveLeftCanExecute(object obj)
        {
            bool result = false;
            //選択されているページがあるか検出
            if (Project.IsCurrent && ActivePageInfo.SelectedShapes != null)
            {
                var selectedShapes = ActivePageInfo.SelectedShapes;
                //選択されているページのシェイプに系統のシェイプが含まれているか検出
                if (selectedShapes.Any(shape => shape.Tag is SystemInfoTag))
                {
                    var shapes = new HashSet<SdoShape>(selectedShapes.Where(shape => shape.Tag is SystemInfoTag));
                    result = this.IsMoveLeftForSystem(shapes);
                }
            }
            return result;
        }

        /// <summary>
        /// 機器を左へ移動
        /// </summary>
        public void MoveLeftExecuted(object obj)
        {
            this.SetWindowModeNone();

            var record = Project.Current.DoRecordServer.BeginRecord("換気選定: 機器を左へ移動");

            //選択されているシェイプの中から系統シェイプのみを取得
            var shapes = new HashSet<SdoShape>(
                ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is SystemInfoTag));

            // Equipment moves pass the system shapes themselves, unlike the room moves, which pass
            // RoomUids.
            this.MoveLeftForSystem(shapes);

            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(record);

            this.OnBindReset();
            this.ExecuteOnObjectSelected(false);
        }

        /// <summary>
        /// 機器を右へ移動 実行可否
        /// </summary>
        public bool MoveRightCanExecute(object obj)
        {
            bool result = false;
            //選択されているページがあるか検出
            if (Project.IsCurrent && ActivePageInfo.SelectedShapes != null)
            {
                var selectedShapes = ActivePageInfo.SelectedShapes;
                //選択されているページのシェイプに系統のシェイプが含まれているか検出
                if (selectedShapes.Any(shape => shape.Tag is SystemInfoTag))
                {
                    var shapes = new HashSet<SdoShape>(selectedShapes.Where(shape => shape.Tag is SystemInfoTag));
                    // Mirrors MoveLeftCanExecute with IsMoveRightForSystem.
                    result = this.IsMoveRightForSystem(shapes);
                }
            }
            return result;
        }

        /// <summary>
        /// 機器を右へ移動
        /// </summary>
        public void MoveRightExecuted(object obj)
        {
            this.SetWindowModeNone();

            var record = Project.Current.DoRecordServer.BeginRecord("換気選定: 機器を右へ移動");

            //選択されているシェイプの中から系統シェイプのみを取得
            var shapes = new HashSet<SdoShape>(
                ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is SystemInfoTag));

            // Same shape set as MoveLeft, handed to MoveRightForSystem.
            this.MoveRightForSystem(shapes);

            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(record);

            this.OnBindReset();
            this.ExecuteOnObjectSelected(false);
        }

        /// <summary>
        /// 天井高さ上げ 実行可否
        /// </summary>
        public bool UpSizeRoomHeightCanExecuted()
        {
            var result = false;
            if (Project.IsCurrent && ActivePageInfo.SelectedShapes != null)
            {
                var selectedRooms = ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom).Select(shape => (VRoom)shape.Tag);
                // The loop has no break, so it visits every selected room; the result becomes true
                // if any non-null room is below MaxRoomHeightSize. Example: heights 2 and
                // MaxRoomHeightSize give true because of the first room.
                foreach (var room in selectedRooms)
                {
                    if (room != null && room.HeightSize < MaxRoomHeightSize)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 天井高さ上げ
        /// </summary>
        public void UpSizeRoomHeightExecuted()
        {
            this.SetWindowModeNone();

            var record = Project.Current.DoRecordServer.BeginRecord("換気選定: ダクト接続口の追加");

            //選択シェイプを取得
            var shapes = new HashSet<SdoShape>(ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom));
            // With no room shapes selected, UpSizeRoomHeightToVRoom is skipped, but the record is
            // still opened and closed and Update still runs.
            if (shapes.Any())
            {
                this.UpSizeRoomHeightToVRoom(shapes);
            }
            shapes.Clear();

            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(record);

            this.OnBindReset();
        }

        /// <summary>
        /// 天井高さ下げ 実行可否
        /// </summary>
        public bool DownSizeRoomHeightCanExecuted()
        {
            // Project.Current is read only when IsCurrent is true, since the command can be
            // queried while no project is open.
            var container = Project.IsCurrent ? Project.Current.VContainer : null;
            var result = false;
            if (Project.IsCurrent && ActivePageInfo.SelectedShapes != null)
            {
                // The HashSet removes duplicate VRoom references before each room is checked.
                var vRooms = new HashSet<VRoom>(ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom).Select(shape => (VRoom)shape.Tag));
                foreach (var vRoom in vRooms)
                {
                    // A room can be lowered only when HeightSize is above 1 and no duct has a room
                    // connection to it at the top position, HeightSize - 1. Example: for
                    // HeightSize 3, a connection at Position 2 blocks lowering, while connections
                    // at 0 or 1 do not.
                    if (vRoom != null && vRoom.HeightSize > 1 &&
                        container.Ducts.Any(duct => duct.RoomConnections.Any(ductRoom => ductRoom.Uid == vRoom.Uid && ductRoom.Position == vRoom.HeightSize - 1)) == false)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 天井高さ下げ
        /// </summary>
        public void DownSizeRoomHeightExecuted()
        {
            this.SetWindowModeNone();

            var record = Project.Current.DoRecordServer.BeginRecord("換気選定: ダクト接続口の削除");

            //選択シェイプを取得
            var shapes = new HashSet<SdoShape>(ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom));
            // Same guard as the raise command: DownSizeRoomHeightVRooms runs only when room shapes
            // are selected.
            if (shapes.Any())
            {
                this.DownSizeRoomHeightVRooms(shapes);
            }
            shapes.Clear();

            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(record);

            this.OnBindReset();
        }

        /// <summary>
        /// 全体表示 実行可否
        /// </summary>
        public bool ZoomAllCanExecute()
        {
            var result = false;
            // Zoom All is enabled only when the active page belongs to a container and the current
            // project has at least one room.
            if (this.ActivePageInfo.Page.OwnerContainer != null &&
                Project.IsCurrent && Project.Current.RoomContainer.Items.Any())
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 全体表示
        /// </summary>
        public void ZoomAllExecuted()
        {
            // No undo record is opened because zooming changes only the view.
            this.ActivePageInfo.Page.ZoomAll();
            this.OnBindReset();
        }

        /// <summary>
        /// 自然給気設定 実行可否
        /// </summary>
        public bool NaturalSupplyConfigurationCanExecuted()
        {
            // Returns false at once with no current project or a null selection.
            if (!Project.IsCurrent || ActivePageInfo.SelectedShapes == null) { return false; }

            var vRooms = ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom)
                                                      .Select(shape => (VRoom)shape.Tag);

            foreach (var room in vRooms.Where(room => room != null))
            {
                // A room qualifies when it has fewer supply VDucts than its HeightSize and no
                // supply duct among its natural ducts. Example: HeightSize 2 with one supply duct
                // and no natural supply gives true. The method returns at the first such room.
                if (room.VDucts.Count(duct => duct.IsSupply) < room.HeightSize)
                {
                    if (VRoom.GetNaturalDuctCollection(Project.Current, room).Any(duct => duct.IsSupply) == false)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 自然給気設定
        /// </summary>
        public void NaturalSupplyConfigurationExecuted()
        {
            this.SetWindowModeNone();

            var vRooms = ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom)
                                                      .Select(shape => (VRoom)shape.Tag)
                                                      .ToList();

            // Builds supply-type natural ducts for the selected rooms; this method opens no undo
            // record and calls no Update, and the record label is only passed to
            // ShowDuctEditDialogView.
            var ducts = this.CreateNaturalDucts(vRooms, ModelConstants.VDuctAirSectionTypes.給気);

            this.ShowDuctEditDialogView(ducts, "換気選定: 自然給気の設定");
        }

        /// <summary>
        /// 自然排気設定 実行可否
        /// </summary>
        public bool NaturalExhaustConfigurationCanExecuted()
        {
            if (!Project.IsCurrent || ActivePageInfo.SelectedShapes == null) { return false; }

            var vRooms = ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom)
                                                      .Select(shape => (VRoom)shape.Tag);

            foreach (var room in vRooms.Where(room => room != null))
            {
                // Mirrors the supply check using exhaust ducts: fewer exhaust VDucts than
                // HeightSize and no natural exhaust duct.
                if (room.VDucts.Count(duct => duct.IsExhaust) < room.HeightSize)
                {
                    if (VRoom.GetNaturalDuctCollection(Project.Current, room).Any(duct => duct.IsExhaust) == false)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 自然排気設定
        /// </summary>
        public void NaturalExhaustConfigurationExecuted()
        {
            this.SetWindowModeNone();

            var vRooms = ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom)
                                                      .Select(shape => (VRoom)shape.Tag)
                                                      .ToList();

            // Builds exhaust-type natural ducts for the selected rooms and hands them, with the
            // record label, to the same dialog as the supply command.
            var ducts = this.CreateNaturalDucts(vRooms, ModelConstants.VDuctAirSectionTypes.排気);

            this.ShowDuctEditDialogView(ducts, "換気選定: 自然排気の設定");
        }
    }
}
