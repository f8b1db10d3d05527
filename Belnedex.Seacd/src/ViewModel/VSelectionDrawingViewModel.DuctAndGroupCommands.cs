/*
 * Command handlers for the ventilation selection drawing view model: registering a selected
 * appliance as a user appliance after a duplicate check against master data, adding ducts to
 * selected rooms, creating pass ducts, and creating, releasing, editing and adding room groups.
 * Most commands pair a CanExecute check with an Execute handler, and both read the current
 * selection from ActivePageInfo.SelectedShapes, whose shape Tags carry VRoom, DuctInfoTag or
 * SystemInfoTag objects. Project data is reached through Project.Current.VContainer. Group
 * creation and release wrap their changes in a DoRecordServer record, then call
 * Project.Current.Update and OnBindReset. Group membership is held in VRoom.GroupUid; floor groups
 * are never removed, while non-floor groups left empty by a change are deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Belnedex.DoRecord;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.EqDataModel;
using static Belnedex.Seacd.Model.ModelConstants;
using Belnedex.Seacd.View;
using static Belnedex.Seacd.Logic.VDiagramDrawing;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// [V:選定図] ビューモデルクラス。
    /// </summary>
    public partial class VSelectionDrawingViewModel : ViewModelBase
    {
        /// <summary>
        /// ユーザー機器登録コマンドの実行ハンドラー。
        /// </summary>
        public void AddUserVApplianceViewExecute()
        {
            // Only the first appliance info is registered; with none (a system without an
            // appliance, or one of a transparent room) nothing is registered.
            var appliancInfo = GetApplianceInfos().FirstOrDefault();
            if (appliancInfo == null)
            {
                return;
            }
            var selectionInfo = appliancInfo.SelectionInfo;
            // A blank or whitespace type key and type name are replaced with a full-width dash
            // before the duplicate search, so the catalog name comparison below is made against
            // the dash rather than a blank value.
            if (string.IsNullOrWhiteSpace(selectionInfo.CatalogEqTypeKey))
            {
                selectionInfo.CatalogEqTypeKey = "－";
            }

            if (string.IsNullOrWhiteSpace(selectionInfo.CatalogEqTypeName))
            {
                selectionInfo.CatalogEqTypeName = "－";
            }

            // The duplicate check only looks at the maker whose ViewOrder is 10000; if no maker
            // has that value, the check is skipped and the user goes straight to the confirmation
            // prompt.
            var appMaker = MasterData.Current.ApplianceMakerContainer.Items.FirstOrDefault(item => item.ViewOrder == 10000);

            if (appMaker != null)
            {
                // Picks the first entity of that maker that is referenced, through EntityUid, by
                // one of the same maker's catalogs carrying the selection's equipment type name;
                // if there is no such entity, the check is also skipped.
                var appMakerent = appMaker.Entities.FirstOrDefault(ent =>
                      appMaker.Catalogs.Any(cat => (cat.EqTypeName == selectionInfo.CatalogEqTypeName && ent.Uid == cat.EntityUid)));

                if (appMakerent != null)
                {
                    // Group names are compared as prefixes after combining with a space separator
                    // and trimming, and the category code must match exactly; for example, a
                    // selection group combining to "A B" matches maker groups "A B" and "A B C"
                    // but not "A".
                    var applianceGroups = appMakerent.ApplianceGroups.Where(item => item.GetCombineGroupName(" ").Trim().StartsWith(selectionInfo.Group.GetCombineGroupName(" ").Trim())
                                                                               && item.CategoryCode == selectionInfo.Group.CategoryCode);
                    // Walks from each matching group to the spec groups whose GroupKey is the
                    // group's Key, then to the specs whose Key equals the spec group's SpecKey, so
                    // every spec reachable from a matching group is tested.
                    foreach (var applianceItem in applianceGroups)
                    {
                        var appliaceSpecGroups = appMakerent.ApplianceSpecGroups.Where(item => item.GroupKey == applianceItem.Key);
                        foreach (var appliaceSpecGroup in appliaceSpecGroups)
                        {
                            var appliaceSpecs = appMakerent.ApplianceSpecs.Where(item => item.Key == appliaceSpecGroup.SpecKey);
                            foreach (var appliaceSpec in appliaceSpecs)
                            {
                                // A spec counts as a duplicate only when both the power supply
                                // frequency and the model number string equal the appliance's own
                                // spec; the first duplicate found shows a warning and ends the
                                // command without registering.
                                if (appliaceSpec.PowerSupplyFrequency == appliancInfo.Spec.PowerSupplyFrequency && appliaceSpec.GetStringValue(ApplianceSpecItemKeys.共通_型番) == appliancInfo.Spec.GetStringValue(ApplianceSpecItemKeys.共通_型番))
                                {
                                    ShowMessage("既に同じ名称の機器が登録されているため追加できません。", "換気系統図", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            // The registration dialog opens only when the user answers Yes; with any other answer
            // nothing further happens.
            if (ShowMessage("選択した機器をユーザー機器として登録します。", "換気系統図", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                MasterDataCommands.ShowUserVApplianceDialogView(appliancInfo);
            }
        }

        /// <summary>
        /// [ダクト追加] コマンドの実行可能確認ハンドラ。
        /// </summary>
        /// <returns>コマンドを実行できる場合は true。それ以外は false。</returns>
        public bool AddNodeDuctCanExecuted()
        {
            // Without a current project or a selection, the command is disabled before any duct
            // lookup.
            if (!Project.IsCurrent || this.ActivePageInfo.SelectedShapes == null)
            {
                return false;
            }

            bool enabled = this.CanAddDuct(this.ActivePageInfo.SelectedShapes);
            return enabled;
        }

        /// <summary>
        /// ダクト追加の実行可能確認。
        /// </summary>
        /// <param name="selectedShapes">選択されている図形。</param>
        /// <returns>実行可能なら true。</returns>
        private bool CanAddDuct(HashSet<SdoShape> selectedShapes)
        {
            // Selected rooms are gathered into a set, so a VRoom tagged on two shapes is checked
            // once; each later rule has to hold for every room in the set.
            var selectRooms = new HashSet<VRoom>(selectedShapes.Where(shape => shape.Tag is VRoom).Select(room => (VRoom)room.Tag));
            if (!selectRooms.Any())
            {
                // 室が一個も無ければ無効
                return false;
            }

            Guid? selectDuctUid = null;
            var branchIndex = -1;
            // A selected duct shape takes priority over system shapes; its uid comes from
            // GetSelectDuctForAddNodes, and branchIndex stays -1, which later selects the duct
            // itself.
            if (selectedShapes.Any(shape => shape.Tag is DuctInfoTag))
            {
                selectDuctUid = this.GetSelectDuctForAddNodes();
            }
            else
            {
                var systemInfoTags = selectedShapes.Where(shape => shape.Tag is SystemInfoTag).Select(shape => (SystemInfoTag)shape.Tag);
                // System tags are used only when exactly one is selected; any air type other than
                // supply takes the exhaust duct and exhaust position of that system.
                if (systemInfoTags.Count() == 1)
                {
                    var selectSystem = systemInfoTags.FirstOrDefault();
                    if (selectSystem.AirType == VDuctAirSectionTypes.給気)
                    {
                        selectDuctUid = selectSystem.VSystem.SupplyDuctUid;
                        branchIndex = selectSystem.VSystem.SupplyPosition;
                    }
                    else
                    {
                        selectDuctUid = selectSystem.VSystem.ExhaustDuctUid;
                        branchIndex = selectSystem.VSystem.ExhaustPosition;
                    }
                }
            }

            if (!selectDuctUid.HasValue)
            {
                return false;
            }

            // 選択ダクト情報
            var selectDuctInfo = Project.Current.VContainer.Ducts.TryItem(selectDuctUid.Value);
            if (selectDuctInfo == null)
            {
                return false;
            }

            // Ducts flagged IsFromExhaust never accept added rooms.
            if (selectDuctInfo.IsFromExhaust)
            {
                return false;
            }

            var isRoomAdd = false;
            // For a duct that is neither a pass nor a natural duct, each room must not already be
            // connected to it and must have at least one height level, from 0 to HeightSize - 1,
            // with no duct of the same air section type; a room with HeightSize 0 has no such
            // level and disables the command.
            if (!selectDuctInfo.IsPass && !selectDuctInfo.IsNatural)
            {
                // 基幹ダクト又は分岐ダクト
                foreach (var selectVRoom in selectRooms)
                {
                    isRoomAdd = false;
                    // An existing connection breaks out with isRoomAdd just reset to false, so one
                    // already-connected room disables the command for the whole selection.
                    if (selectDuctInfo.RoomConnections.Any(roomConnection => roomConnection.Uid == selectVRoom.Uid))
                    {
                        break;
                    }

                    // 吹出し口の高さ (脚高) が既に使われていないかチェックする。
                    for (var level = 0; level < selectVRoom.HeightSize; level++)
                    {
                        var vDuct = GetVDuctForRoom(Project.Current, selectVRoom.Uid, level, selectDuctInfo.AirSectionType);
                        if (vDuct == null)
                        {
                            isRoomAdd = true;
                            break;
                        }
                    }

                    // A room with every level taken stops the loop with isRoomAdd still false.
                    if (!isRoomAdd)
                    {
                        break;
                    }
                }
            }
            else if (selectDuctInfo.IsPass)
            {
                // Pass ducts start out enabled and are refused when any selected room already has
                // maxPassDuctCount or more pass ducts; a natural duct that is not a pass duct
                // matches neither branch and leaves isRoomAdd false.
                isRoomAdd = true;
                foreach (var selectRoom in selectRooms)
                {
                    var passDuctCount = VRoom.GetPassDuctCollection(Project.Current, selectRoom).Count();
                    var isNotSame = passDuctCount >= maxPassDuctCount;
                    if (isNotSame)
                    {
                        isRoomAdd = false;
                        break;
                    }
                }
            }

            if (!isRoomAdd)
            {
                return isRoomAdd;
            }

            VDuct orgBranchDuct = null;
            // Only a positive system position selects a branch, found by BranchIndex; for example,
            // position 2 picks the branch duct whose BranchIndex is 2, while position 0 and the -1
            // of a directly selected duct use the duct itself. If no branch has that index, the
            // node check is skipped and the result stays true.
            if (branchIndex > 0)
            {
                orgBranchDuct = selectDuctInfo.BranchDucts.FirstOrDefault(duct => duct.BranchIndex == branchIndex);
            }
            else
            {
                orgBranchDuct = selectDuctInfo;
            }

            var enabledNodeRoom = true;
            if (orgBranchDuct != null)
            {
                // ノードの接続が可能か
                enabledNodeRoom = this.IsConnectionNodeDuctToNodeRooms(selectRooms, orgBranchDuct);
            }

            return enabledNodeRoom;
        }

        /// <summary>
        /// [ダクト追加] コマンドの実行ハンドラ。
        /// </summary>
        public void AddNodeDuctExecuted()
        {
            // The window mode is reset first; when the prepared dialog data is empty, no dialog is
            // shown.
            this.SetWindowModeNone();
            var vDucts = this.GetDuctViewDialogDataForAddNodeDucts();
            if (!vDucts.Any())
            {
                return;
            }

            // Hands the prepared ducts to the edit dialog variant that also checks air volume.
            this.ShowDuctEditDialogViewAndCheckAirVolume(vDucts);
        }

        /// <summary>
        /// [パスダクト新規作成] コマンドの実行可能確認。
        /// </summary>
        /// <returns>コマンドを実行できる場合は true。それ以外は false。</returns>
        public bool PassDuctCanExecute()
        {
            if (!Project.IsCurrent || this.ActivePageInfo.SelectedShapes == null)
            {
                return false;
            }

            if (this.ActivePageInfo.SelectedShapes.Any(shape => shape.Tag is VRoom))
            {
                // The pass duct is always worked out with the exhaust air section type here, and
                // the command is enabled only when at least one room can be connected for that
                // type.
                var vDuctAirType = VDuctAirSectionTypes.排気;
                var connectionRooms = this.CreateConnectRoomsForWorkPassDuct(vDuctAirType);
                if (connectionRooms.Any())
                {
                    // 対象の系統
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// [パスダクト新規作成] コマンドの実行ハンドラ。
        /// </summary>
        public void PassDuctExecuted()
        {
            if (!Project.IsCurrent || this.ActivePageInfo.SelectedShapes == null)
            {
                return;
            }

            VDuct newPassDuct = null;
            var selectRooms = new HashSet<VRoom>(this.ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom).Select(shape => (VRoom)shape.Tag));
            if (selectRooms.Any())
            {
                var vDuctAirType = VDuctAirSectionTypes.排気;
                // A new work pass duct is built only when the selected rooms have no existing pass
                // duct for exhaust air; when one exists, or creation yields null, no dialog opens.
                var bypassDuct = this.GetPassDuctForSelectedRooms(vDuctAirType, selectRooms);
                if (bypassDuct == null)
                {
                    newPassDuct = this.CreateWorkPassDuct(vDuctAirType);
                }
            }

            if (newPassDuct != null)
            {
                var vDucts = new[] { newPassDuct };
                this.ShowDuctEditDialogView(vDucts, "換気選定: パスダクトの新規作成");
            }
        }

        /// <summary>
        /// [グループ作成] コマンドの実行可能確認。
        /// </summary>
        /// <returns>コマンドを実行できる場合は true。それ以外は false。</returns>
        public bool GroupCreateCanExecute()
        {
            // Unlike the other checks, this one does not test Project.IsCurrent; it only needs a
            // selected room shape.
            var enabled = false;
            if (this.ActivePageInfo.SelectedShapes != null)
            {
                enabled = this.ActivePageInfo.SelectedShapes.Any(shape => shape.Tag is VRoom);
            }

            return enabled;
        }

        /// <summary>
        /// [グループ作成] コマンドの実行ハンドラ。
        /// </summary>
        public void GroupCreateExecuted()
        {
            var container = Project.Current.VContainer;
            // Room uids, not VRoom uids, are collected, so every VRoom in the container that
            // refers to the same room moves together with the selection.
            var selectedRoomUids = new HashSet<Guid>(this.ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom).Select(shape => ((VRoom)shape.Tag).RoomUid));

            // The record opens before the name dialog; adding the group and moving the rooms are
            // closed with EndRecord, while a dismissed dialog cancels the record.
            var dr = Project.Current.DoRecordServer.BeginRecord("換気選定: グループの新規作成");
            var group = new VGroup();
            var dialog = new GroupNameView();
            var viewModel = new VGroupNameViewModel(group);
            dialog.DataContext = viewModel;
            dialog.Owner = MainView.Current;
            dialog.ShowDialog();
            // GetValueOrDefault treats a null DialogResult as cancelled.
            if (dialog.DialogResult.GetValueOrDefault())
            {
                group.Name = viewModel.GroupName;
                container.Groups.Add(group);

                // フロアグループはなくならないので見ない
                var updateFloorGroupIds = new HashSet<Guid>();
                foreach (var roomUid in selectedRoomUids)
                {
                    var changeRooms = container.Rooms.Where(room => room.RoomUid == roomUid);
                    foreach (var changeRoom in changeRooms)
                    {
                        // The previous group is remembered only when it exists and is not a floor
                        // group.
                        var group2 = container.Groups.TryItem(changeRoom.GroupUid);
                        if (group2 != null && !group2.IsFloorGroup)
                        {
                            updateFloorGroupIds.Add(changeRoom.GroupUid);
                        }

                        changeRoom.GroupUid = group.Uid;
                        this.SetAddObjectToFillAfterTags(changeRoom);
                    }
                }

                // After all moves, each remembered group that no VRoom references any more is
                // removed; a group still holding unselected rooms stays.
                foreach (var targetGroupId in updateFloorGroupIds)
                {
                    var remainRoom = container.Rooms.Any(vRoom => vRoom.GroupUid == targetGroupId);
                    if (!remainRoom)
                    {
                        container.Groups.Remove(targetGroupId);
                    }
                }

                // The project update, the end of the record and the rebinding run in that order,
                // and only on the accepted path.
                Project.Current.Update();
                Project.Current.DoRecordServer.EndRecord(dr);
                this.OnBindReset();
            }
            else
            {
                Project.Current.DoRecordServer.CancelRecord(dr, false);
            }
        }

        /// <summary>
        /// [グループ解除] コマンドの実行可能確認。
        /// </summary>
        /// <returns>コマンドを実行できる場合は true。それ以外は false。</returns>
        public bool GroupReleaseCanExecute()
        {
            var enabled = false;
            if (Project.IsCurrent)
            {
                var container = Project.Current.VContainer;
                if (this.ActivePageInfo.SelectedShapes != null)
                {
                    var selectRooms = new HashSet<VRoom>(this.ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom).Select(shape => (VRoom)shape.Tag));
                    foreach (var vRoom in selectRooms)
                    {
                        // Enabled as soon as one selected room sits in an existing non-floor
                        // group; rooms whose group uid resolves to nothing or to a floor group do
                        // not count.
                        var vGroup = container.Groups.TryItem(vRoom.GroupUid);
                        if (vGroup != null && !vGroup.IsFloorGroup)
                        {
                            enabled = true;
                            break;
                        }
                    }
                }
            }

            return enabled;
        }

        /// <summary>
        /// [グループ解除] コマンドの実行ハンドラ。
        /// </summary>
        public void GroupReleaseExecuted()
        {
            var container = Project.Current.VContainer;
            var dr = Project.Current.DoRecordServer.BeginRecord("換気選定: グループ解除");
            var selectedRoomUids = new HashSet<Guid>(this.ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VRoom).Select(shape => ((VRoom)shape.Tag).RoomUid));

            var hasChangeGroupIds = new HashSet<Guid>();
            foreach (var roomUid in selectedRoomUids)
            {
                var changeRooms = container.Rooms.Where(room => room.RoomUid == roomUid);
                foreach (var changeRoom in changeRooms)
                {
                    var orgGroup = container.Groups.TryItem(changeRoom.GroupUid);
                    // Only rooms in an existing non-floor group are changed; rooms already in a
                    // floor group are left as they are.
                    if (orgGroup != null && !orgGroup.IsFloorGroup)
                    {
                        hasChangeGroupIds.Add(changeRoom.GroupUid);
                        // Releasing sends the room back by setting its GroupUid to its own
                        // FloorUid.
                        changeRoom.GroupUid = changeRoom.Room.FloorUid;
                        this.SetAddObjectToFillAfterTags(changeRoom);
                    }
                }
            }

            // Same cleanup as in group creation: groups that no VRoom references any more are
            // removed.
            foreach (var targetGroupId in hasChangeGroupIds)
            {
                var remainRoom = container.Rooms.Any(vRoom => vRoom.GroupUid == targetGroupId);
                if (!remainRoom)
                {
                    container.Groups.Remove(targetGroupId);
                }
            }

            Project.Current.Update();
            // This handler has no cancel path, so the record is ended even when no room changed
            // group.
            Project.Current.DoRecordServer.EndRecord(dr);
            this.OnBindReset();
        }

        /// <summary>
        /// [グループ編集] コマンドの実行可能確認。
        /// </summary>
        /// <returns>コマンドを実行できる場合は true。それ以外は false。</returns>
        public bool GroupEditCanExecute()
        {
            var enabled = false;
            if (Project.IsCurrent)
            {
                // Only a non-floor group makes editing available; a project with nothing but floor
                // groups disables the command.
                enabled = Project.Current.VContainer.Groups.Any(group => !group.IsFloorGroup);
            }

            return enabled;
        }

        /// <summary>
        /// [グループ編集] コマンドの実行ハンドラ。
        /// </summary>
        public void GroupEditExecuted()
        {
            var dialog = new VGroupEditView();
            var viewModel = new VGroupEditViewModel(Project.Current);
            dialog.DataContext = viewModel;
            dialog.Owner = MainView.Current;
            dialog.ShowDialog();
            // Bindings are reset only after the edit dialog is accepted; this handler opens no
            // record of its own.
            if (dialog.DialogResult.GetValueOrDefault())
            {
                this.OnBindReset();
            }
        }

        /// <summary>
        /// [グループ追加] コマンドの実行可能確認。
        /// </summary>
        /// <returns>コマンドを実行できる場合は true。それ以外は false。</returns>
        public bool GroupAddCanExecute()
        {
            var enabled = false;
            if (Project.IsCurrent)
            {
                enabled = Project.Current.VContainer.Groups.Any(group => !group.IsFloorGroup);

                // When SelectedShapes is null, the result stays as the group check left it, so the
                // command can be enabled with no selection; when there is a selection, at least
                // one room shape is required.
                if (enabled && this.ActivePageInfo.SelectedShapes != null)
                {
                    enabled = this.ActivePageInfo.SelectedShapes.Any(shape => shape.Tag is VRoom);
                }
            }

            return enabled;
        }
    }
}
