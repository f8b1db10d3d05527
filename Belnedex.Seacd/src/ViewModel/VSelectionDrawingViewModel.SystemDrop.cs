/*
 * Handles dropping an appliance selection onto the ventilation system diagram, and deleting
 * ventilation systems together with the ducts they leave unused. AddDropedSystemData opens an undo
 * record and registers the selection. It then builds one working duct, or two for a heat
 * exchanger, from the drag state fields dragRoomInfo, dragAirSectionType, dragPosition and
 * dragPairPosition, and asks for confirmation in a dialog. On confirmation it builds and stores a
 * VSystem and saves; otherwise it rolls everything back. Deletion runs the other way:
 * DeleteVSystemAndNoneVSystemDuct, DeleteNoneVSystemDuct and DeleteBranchDuct call one another
 * recursively to strip systems and branch ducts that hang off a root duct no system uses any more.
 */
using Belnedex.DoRecord;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.Model.ModelConstants;
using System;
using System.Collections.Generic;
using System.Linq;
using static Belnedex.Seacd.Logic.VDiagramDrawing;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 換気系統図編集画面の　ViewModelです。
    /// SelectionDrawingViewModelをもとに各機能を分割・追加・変更実装してます。
    /// </summary>
    public partial class VSelectionDrawingViewModel : ViewModelBase
    {
        #region 図形のドロップ処理

        /// <summary>
        /// ドロップした時、データを追加します。
        /// </summary>
        /// <param name="dragItem"></param>
        /// <returns></returns>
        public bool AddDropedSystemData(ApplianceSelectionInfo dragItem)
        {
            // Every change below sits inside this record. It is closed with EndRecord only on the
            // confirmed path and cancelled otherwise, so a dismissed dialog leaves no undo step.
            var record = Project.Current.DoRecordServer.BeginRecord("換気選定: ドロップ");
            bool result = true;
            var selectionInfoCount = Project.Current.ApplianceContainer.SelectionInfos.Count();

            ApplianceSelectionInfo addSelectionInfo = Project.Current.ApplianceContainer.AddSelectionInfo(dragItem);
            // Comparing the count before and after AddSelectionInfo shows whether a new entry was
            // actually added. If the count did not change, nothing new was added, and the cancel
            // path must leave the collection as it was.
            bool needRemoveSelectionInfo = !selectionInfoCount.Equals(Project.Current.ApplianceContainer.SelectionInfos.Count());

            // ドロップした現在の情報からダクトを生成
            IList<VDuct> workDucts = CreateWorkDuctsFromDropItem(addSelectionInfo);

            // 新規のシステムかどうかの判断
            bool newSystem = false;
            // With no ducts stored at all, every working duct is new, so the drop starts a new
            // system.
            if (Project.Current.VContainer.Ducts.Count() == 0)
            {
                newSystem = true;
            }
            else
            {
                // 既存のダクト群と生成したダクト群を連結
                var joinDucts = Project.Current.VContainer.Ducts.Join(
                                                        workDucts,
                                                        ducts => ducts.Uid,
                                                        works => works.Uid,
                                                        (ducts, works) => ducts);
                // 生成時と数が異なれば新規のシステムと判断
                if (workDucts.Count() != joinDucts.Count())
                {
                    // The join keeps only stored ducts whose Uid matches a working duct. For
                    // example, two working ducts with one match give 2 != 1, so at least one duct
                    // is not yet stored and the drop is treated as a new system.
                    newSystem = true;
                }
            }

            // Built once, before either dialog, so both branches edit the same object; the
            // confirmed path then reads its SelectionInfo and ApplianceInfoUid.
            VAppChangeViewModel.VApplianceInfo vApplianceInfo = GetDropedVApplianceInfo(addSelectionInfo);

            if (newSystem)
            {
                // 新規のシステムならダクトの編集ダイアログ表示
                IReadOnlyList<DuctSettingViewModel.DuctGridData> dgDataList = CreateDuctViewDialogData(workDucts);
                // For a new system the duct settings are edited together with the appliance. A
                // false result sends the method down the cancel path.
                result = ViewCommands.ShowDuctEditDialogAndVAppChangeDialogView(dgDataList, vApplianceInfo);
            }
            else
            {
                // 既存のシステムならドロップ情報の入力ダイアログ表示
                var rootDuct = workDucts.FirstOrDefault();
                // workDucts always holds the cursor duct first, so rootDuct is set here. Its air
                // volume is read at dragPosition for the drop room and preset on the appliance
                // before the dialog opens.
                decimal? value = rootDuct.GetAirVolume(dragPosition, dragRoomInfo.RoomUid.GetValueOrDefault());
                vApplianceInfo.AirVolume = value;
                result = ViewCommands.ShowVAppChangeDialogView(new VAppChangeViewModel.VApplianceInfo[] { vApplianceInfo });
            }

            if (result)
            {
                // 配管で各機器（機内）を使用しているため、各機器（機内）の情報を登録
                VRoom dropRoom = Project.Current.VContainer.Rooms.TryItem(dragRoomInfo.RoomUid.Value);
                RoomAppliance roomApp = GetRoomAppliance(dropRoom.Uid);
                // GenerateVSystem also adds the system to the container and resets
                // dragPairPosition, so it must run exactly once per confirmed drop.
                VSystem system = GenerateVSystem(workDucts);
                SetRoomApplianceInfo(roomApp, system, vApplianceInfo.SelectionInfo, vApplianceInfo.ApplianceInfoUid);

                // ↓ポップアップメニューを表示する状態が残ったままだと、
                //   次に開いたページで、メニュー操作を続けるとこのポップアップが作動するので無くしておく。
                if (ActivePageInfo.SelectedShapes != null)
                {
                    ActivePageInfo.SelectedShapes.Clear();
                }

                foreach (VDuct duct in workDucts)
                {
                    // システムを配置した時を境に同じ部屋に配置しても問題ない線を、追加したタグ情報
                    SetAddedDuctToFillAfterTag(duct.Uid, duct.RoomConnections.FirstOrDefault(room => room.IsBase).Uid);
                }

                // Saving and EndRecord come only after all container changes, so the record closes
                // over the whole drop.
                Project.Current.Update();   // Save
                Project.Current.DoRecordServer.EndRecord(record);

                OnBindReset();
                // Runs after the selected shapes were cleared above, so it sees an empty
                // selection.
                ExecuteOnObjectSelected(false);
            }
            else
            {
                if (needRemoveSelectionInfo)
                {
                    // Only an entry this call added is removed, so a selection info that existed
                    // before the drop survives the cancel.
                    Project.Current.ApplianceContainer.SelectionInfos.Remove(addSelectionInfo);
                }
                Project.Current.DoRecordServer.CancelRecord(record, false);
            }
            return result;
        }

        /// <summary>
        /// ドラッグアンドドロップで移動した、アイテムのデータから、
        /// ダクトデータを生成します。
        /// </summary>
        /// <param name="dragItem">
        /// ダクトを生成するための情報を含む、選定情報データ
        /// </param>
        /// <remarks>
        /// 熱交換器の場合は、換気方式により２つのダクトになるので戻り値は配列としてます。
        /// 給気、第一種、熱交換器の場合- 先頭：制気口号線側　最後尾：排風機ダクト
        /// 排気         の場合- 先頭：排風機ダクト　最後尾：排気口号線側　
        /// </remarks>
        private IList<VDuct> CreateWorkDuctsFromDropItem(ApplianceSelectionInfo dragItem)
        {
            // 生成するダクトリスト
            List<VDuct> workDucts = new List<VDuct>();

            // 熱交換機の場合のみ排気
            VDuct exhaustDuct = null;

            // カーソル位置からダクト情報を生成
            VDuct drawDuct = CreateWorkDuctForCursorLocation(dragAirSectionType, dragRoomInfo);
            // The cursor duct is always first; GenerateVSystem pairs list index 0 with
            // dragPosition.
            workDucts.Add(drawDuct);

            if (dragItem.Group.IsHEX)
            {
                // The paired heat exchanger duct takes the opposite air section. A supply drag
                // gives exhaust, and any other drag type, exhaust included, gives supply.
                VDuctAirSectionTypes connectAirType = VDuctAirSectionTypes.None;
                if (dragAirSectionType == VDuctAirSectionTypes.給気)
                {
                    connectAirType = VDuctAirSectionTypes.排気;
                }
                else
                {
                    connectAirType = VDuctAirSectionTypes.給気;
                }

                exhaustDuct = CreateWorkDuctForCursorLocation(connectAirType, dragRoomInfo);
                // The paired duct joins the list only when the container does not already contain
                // it. It is still passed as pairDuct below, so it takes part in the room
                // connection step either way.
                if (!Project.Current.VContainer.Ducts.Contains(exhaustDuct))
                {
                    workDucts.Add(exhaustDuct);
                }
            }

            // The base connection of the cursor duct defines the root room that node rooms are
            // gathered around.
            Guid rootRoomUid = drawDuct.RoomConnections.FirstOrDefault(room => room.IsBase).Uid;
            // ダクトの接続している部屋を追加
            WorkDuctAddConnectionRooms(rootRoomUid, drawDuct, this.dragRoomInfo.RoomUid, exhaustDuct);

            // Holds one duct, or two for a heat exchanger whose paired duct was not yet stored.
            return workDucts;
        }

        /// <summary>
        /// 再生成中の空調機器からドロップされたデータから、
        /// 再生成先のダクト情報を生成します。
        /// 用途別に定義された特定種別ダクトがあった場合は、下記にどこから接続されていたかの、
        /// ルールが存在していますので確認してください。
        /// 
        /// 【用途別の指定ルール】
        /// ・特定種別の開始点が指定されていた場合
        ///   部屋に配置するのにダクトから配置するのが基本なので、配置する部屋から存在するダクトを探しダクト情報を生成
        /// </summary>
        /// <param name="airSectionType"></param>
        /// <param name="dragRoom"></param>
        /// <returns></returns>
        private VDuct CreateWorkDuctForCursorLocation(VDuctAirSectionTypes airSectionType, RoomInfoOnCursor dragRoom)
        {
            Project project = Project.Current;
            VDuct workDuct = null;
            // Three cases follow: a duct starting from the air conditioning unit, a branch duct,
            // or neither, in which case a fresh duct is built.
            DuctType ductType = GetDuctTypeForRoomInfo(project, dragRoom, airSectionType);
            if (ductType == DuctType.RootDuct)
            {
                //空調機器から発生している通常ダクト情報の場合
                //本来なら、各部屋から始点が見つからなくエラーになるので　空調機器から発生のダクト情報を返す
                VDuct rootDuct = GetVDuctForRootRoom(Project.Current, dragRoom.RoomUid, dragRoom.RoomIndex, airSectionType);
                // Work continues on the DeepClone result, not on the duct object returned by
                // GetVDuctForRootRoom.
                workDuct = rootDuct.DeepClone<VDuct>();
            }
            else if (ductType == DuctType.BranchDuct)
            {
                VDuct pairRootDuct = GetVDuctForRoom(project, dragRoom.RoomUid, dragRoom.RoomIndex, airSectionType);

                // ドラッグルームが属している分岐ダクトを探して、ルートの部屋を使用して完成させる。
                VDuct rootDuct = GetVDuctForRoom(project, dragRoom.RoomUid, dragRoom.RoomIndex, airSectionType);
                workDuct = rootDuct.DeepClone<VDuct>();

                VDuct.RoomConnection workDuctRootRoom = workDuct.RoomConnections.FirstOrDefault(room => room.IsBase);
                if (workDuctRootRoom != null)
                {
                    // Copies the base AirVolume from pairRootDuct onto the clone's base
                    // connection. It is skipped when the clone has no base connection.
                    workDuctRootRoom.AirVolume = pairRootDuct.RoomConnections.FirstOrDefault(room => room.IsBase).AirVolume;
                }
            }
            else
            {
                // Fallback path: a new duct with no specific type. Its single connection is the
                // drag room marked as base, so callers looking up the IsBase connection find one.
                workDuct = new VDuct();
                workDuct.AirSectionType = airSectionType;
                workDuct.SpecificType = VDuctSpecificTypes.None;
                VDuct.RoomConnection room = new VDuct.RoomConnection(dragRoom.RoomUid.Value, dragRoom.RoomIndex);
                room.IsBase = true;
                workDuct.RoomConnections.Add(room);
            }
            return workDuct;
        }

        /// <summary>
        /// 生成したダクトを連結する場合は、先端の部屋からダクトの接続する部屋を再設定
        /// ダクトが連結したときに発生する結び点（ノード線）のダクトが接続する部屋を追加
        /// </summary>
        /// <param name="workDuct"></param>
        private void WorkDuctAddConnectionRooms(Guid rootRoomUid, VDuct workDuct, Guid? dragRoomUid, VDuct pairDuct)
        {
            // Without a selection on the active page, nothing is gathered and the duct keeps only
            // the connections it already had.
            if (ActivePageInfo.SelectedShapes != null)
            {
                // Only shapes whose Tag is a VRoom count, and the HashSet holds each room once.
                var rooms = new HashSet<VRoom>(
                                ActivePageInfo.SelectedShapes
                                .Where(shape => shape.Tag is VRoom)
                                .Select(room => (VRoom)room.Tag)
                                .ToList());

                // 編集図面上の部屋を取得して、作成中のダクト情報の部屋分ループしてダクト線が　
                // つながっていない部屋は追加
                if (rooms.Any(vRoom => vRoom.Uid == rootRoomUid))
                {
                    // Stays empty unless the node duct check below succeeds, in which case
                    // AddNodeDuctForWorkDuct has nothing to add.
                    Dictionary<Guid, int> sourceConnectRoomDic = new Dictionary<Guid, int>();
                    Project project = Project.Current;
                    RoomAppliance roomApp = project.ApplianceContainer.RoomApps.TryItem(rootRoomUid);
                    // 自身が生成したダクト情報を、図面上の部屋からできるだけ削除しておく
                    for (int i = workDuct.RoomConnections.Count - 1; i >= 0; i--)
                    {
                        // Walking the connections removes from the candidate set every selected
                        // room the duct already reaches, except the root room, which stays as the
                        // starting point. Example: selected rooms A (root), B and C, with a duct
                        // connecting A and B, leaves A and C.
                        var roomConnection = workDuct.RoomConnections[i];
                        VRoom room = rooms.FirstOrDefault(vRoom => vRoom.Uid == roomConnection.Uid);
                        // 自身の始点は自身が作成したルートなので削除しない
                        if (room != null && room.Uid != rootRoomUid)
                        {
                            rooms.Remove(room);
                        }
                    }

                    // ノードダクトなら、接続する部屋からできるだけダクトを区別する。
                    if (IsConnectionNodeDuctToRootRoom(rooms, dragRoomUid, workDuct, pairDuct))
                    {
                        if (pairDuct != null)
                        {
                            var pairRoomUids = workDuct.RoomConnections.Select(room => room.Uid).Union(
                                               pairDuct.RoomConnections.Select(room => room.Uid));
                            // For a heat exchanger pair, the room Uids of both ducts are merged
                            // without duplicates. The lookup is then passed
                            // VDuctAirSectionTypes.None instead of a single duct's air section.
                            sourceConnectRoomDic = GetViewFrontNodeDuctIndex(rooms, rootRoomUid, pairRoomUids, VDuctAirSectionTypes.None);
                        }
                        else
                        {
                            var drawingBeffreRoomUids = workDuct.RoomConnections.Select(room => room.Uid);
                            // A single duct passes its own connected rooms and its own air section
                            // type.
                            sourceConnectRoomDic = GetViewFrontNodeDuctIndex(rooms, rootRoomUid, drawingBeffreRoomUids, workDuct.AirSectionType);
                        }
                    }

                    // 接続する部屋が出来上がったので、ダクトに含まれていない部屋があったら追加
                    AddNodeDuctForWorkDuct(sourceConnectRoomDic, workDuct);
                    // The paired duct receives the same node rooms, found from the same root room.
                    if (pairDuct != null)
                    {
                        AddNodeDuctForWorkDuct(sourceConnectRoomDic, pairDuct);
                    }
                }
            }
        }

        /// <summary>
        /// 換気システムを生成
        /// </summary>
        /// <param name="workDucts"></param>
        private VSystem GenerateVSystem(IList<VDuct> workDucts)
        {
            // 換気システムを生成
            VSystem system = new VSystem();

            // Slot 0 goes to the cursor duct and slot 1 to the heat exchanger pair, in the order
            // CreateWorkDuctsFromDropItem builds them. A list longer than two would index past
            // this array.
            int[] positions = new int[] { this.dragPosition, this.dragPairPosition };

            for (int i = 0; i < workDucts.Count; i++)
            {
                VDuct ductData = workDucts[i];
                int position = positions[i];
                SetVSystem(system, position, ductData);
            }
            // The pair position is used up by this drop and set back to -1, so the next drop does
            // not inherit it.
            this.dragPairPosition = -1;

            Project.Current.VContainer.Systems.Add(system);

            // The system is stored before tagging. One SystemInfoTag is queued per entry of
            // DuctPositionList, carrying that entry's duct air section.
            foreach (VSystem.VDuctPosition systemDuct in system.DuctPositionList)
            {
                SystemInfoTag tag = new SystemInfoTag(system, systemDuct.Duct.AirSectionType);
                SetAddObjectToFillAfterTags(tag);
            }

            return system;
        }

        /// <summary>
        /// システム情報に値をセット
        /// </summary>
        /// <param name="setVSystem"></param>
        /// <param name="position"></param>
        private void SetVSystem(VSystem setVSystem, int position, VDuct workDuct)
        {
            // Only supply and exhaust ducts are recorded; a duct of any other air section leaves
            // the system unchanged. Two ducts of opposite types fill both slots.
            if (workDuct.AirSectionType == VDuctAirSectionTypes.給気)
            {
                setVSystem.SupplyDuctUid = workDuct.Uid;
                setVSystem.SupplyPosition = position;
            }
            else if (workDuct.AirSectionType == VDuctAirSectionTypes.排気)
            {
                setVSystem.ExhaustDuctUid = workDuct.Uid;
                setVSystem.ExhaustPosition = position;
            }
        }

        /// <summary>
        /// Returns true when the container holds a duct that has the given branchIndex and the same
        /// air section, and whose base connection matches this duct's base room in both Uid and
        /// Position. The duct is expected to have a base connection.
        /// </summary>
        private bool ExistsSystemConnectionBranchDuct(VDuct duct, int branchIndex)
        {
            VDuct.RoomConnection rootRoomConnection = duct.RoomConnections.FirstOrDefault(room => room.IsBase);
            bool exists = Project.Current.VContainer.Ducts.Any(
                branch => branch.BranchIndex == branchIndex &&
                branch.AirSectionType == duct.AirSectionType &&
                branch.RoomConnections.Any(room => room.IsBase &&
                    room.Uid == rootRoomConnection.Uid &&
                    room.Position == rootRoomConnection.Position));

            return exists;
        }

        /// <summary>
        /// 換気システムを削除（ダクト情報は落とし方が難しいため目視確認必要）
        /// </summary>
        /// <param name="vSystem"></param>
        public static void DeleteVSystemAndNoneVSystemDuct(VSystem vSystem)
        {
            VContainer container = Project.Current.VContainer;
            // Systems not in the container are ignored. This also keeps the recursion through
            // DeleteBranchDuct from handling a system twice.
            if (container.Systems.Contains(vSystem.Uid))
            {
                RemoveRoomApplianceInfo(vSystem);

                // The system is removed before its ducts are examined, because
                // DeleteNoneVSystemDuct keeps any duct a stored system still references. Left in
                // place, this system would protect its own ducts.
                container.Systems.Remove(vSystem);
                if (vSystem.SupplyDuctUid != null)
                {
                    DeleteNoneVSystemDuct(vSystem.SupplyDuctUid.Value);
                }

                if (vSystem.ExhaustDuctUid != null)
                {
                    DeleteNoneVSystemDuct(vSystem.ExhaustDuctUid.Value);
                }
            }
        }

        /// <summary>
        /// 換気システムに未使用（ダクト情報は落とし方が難しいため目視確認必要）
        /// </summary>
        /// <param name="ductUid"></param>
        private static void DeleteNoneVSystemDuct(Guid ductUid)
        {
            var container = Project.Current.VContainer;
            VDuct duct = container.Ducts.TryItem(ductUid);
            // Only a stored root duct (BranchIndex 0) that no remaining system references is
            // deleted; in every other case nothing changes.
            if (duct != null && duct.BranchIndex == 0 && !container.Systems.Any(system =>
                system.SupplyDuctUid == ductUid || system.ExhaustDuctUid == ductUid))
            {
                VDuct.RoomConnection rootRoom = duct.RoomConnections.FirstOrDefault(room => room.IsBase);

                // 現在登録中の分岐ダクトで 配置されてるダクトの　ルート部屋と、　気送方向、ルートダクトの部屋と、
                // ルートの材質まで　同一で位置のみ異なるダクトは基本迷うルート存在しないはずなので、
                // 見つける基準とする
                List<VDuct> branchDucts = container.Ducts.Where(vDuct =>
                    vDuct.BranchIndex > 0 &&
                    vDuct.AirSectionType == duct.AirSectionType &&
                    vDuct.RoomConnections.Any(room => room.IsBase &&
                        room.Position == rootRoom.Position &&
                        room.Uid == rootRoom.Uid)).ToList();

                // 登録中の分岐ダクトは、一つのルートに対して位置だけ異なるダクトが
                // あったら削除
                for (int i = branchDucts.Count() - 1; i >= 0; i--)
                {
                    // Both lists are built with ToList and walked backwards, because
                    // DeleteBranchDuct removes connections and ducts from the collections being
                    // read. Example: a branch with a base plus rooms X and Y. Deleting Y leaves
                    // two connections, and deleting X then removes the branch duct itself.
                    VDuct branchDuct = branchDucts[i];
                    List<VDuct.RoomConnection> connections = branchDuct.RoomConnections.Where(room => !room.IsBase).ToList();
                    for (int j = connections.Count() - 1; j >= 0; j--)
                    {
                        DeleteBranchDuct(branchDuct, connections[j].Uid);
                    }
                }

                // 給気から排出する場合があるため、連結ダクトを削除処理
                if (duct.IsExhaust)
                {
                    // Each connected duct goes through the same checks, so one that a system still
                    // uses is kept. The recursion stops at ducts that are missing or still
                    // referenced.
                    foreach (Guid connectDuctUid in duct.ConnectDuctUidList)
                    {
                        DeleteNoneVSystemDuct(connectDuctUid);
                    }
                }

                // The root duct itself is removed last, after its branches and connected ducts.
                container.Ducts.Remove(duct);
            }
        }

        /// <summary>
        /// 指定したダクトから、指定した部屋までの分岐ダクトを削除
        /// 換気システムで使用されてる物は削除
        /// </summary>
        /// <param name="deleteDuct"></param>
        /// <param name="roomUid"></param>
        private static void DeleteBranchDuct(VDuct deleteDuct, Guid roomUid)
        {
            var container = Project.Current.VContainer;

            // 換気システムで使用中のルートで削除対象がルート部屋の場合を削除
            // ノード部屋から枝分かれしてる、換気システムで使用されてるデータは残す
            HashSet<VSystem> deleteSystems = new HashSet<VSystem>(
                        container.Systems.Where(system => (system.SupplyDuctUid == deleteDuct.Uid || system.ExhaustDuctUid == deleteDuct.Uid) &&
                            system.RoomUid == roomUid));

            foreach (VSystem system in deleteSystems)
            {
                // Recurses into DeleteVSystemAndNoneVSystemDuct, which can reach
                // DeleteNoneVSystemDuct and come back here for other ducts.
                DeleteVSystemAndNoneVSystemDuct(system);
            }
            deleteSystems.Clear();

            // 削除する部屋が最終ルートの場合
            if (deleteDuct.RoomConnections.Count() > 2)
            {
                // More than two connections means the duct still serves other rooms once this one
                // is gone, so only this connection is removed. With two or fewer, the whole duct
                // is dropped from the container.
                VDuct.RoomConnection connection = deleteDuct.RoomConnections.TryItem(roomUid);
                if (connection != null)
                {
                    deleteDuct.RoomConnections.Remove(connection);
                }
            }
            else
            {
                container.Ducts.Remove(deleteDuct);
            }
        }

        /// <summary>
        /// 作成したダクトを連結して出来た結び点となるノード部屋線を、ダクトに接続する部屋として追加
        /// </summary>
        /// <param name="connectRoomDic">
        /// 移動開始部屋の表面から繋がる部屋
        /// GetViewFrontNodeDuctIndex メソッドで生成したデータを指定してください
        /// </param>
        /// <param name="workDuct">
        /// 作成した、ダクト情報
        /// </param>
        private void AddNodeDuctForWorkDuct(Dictionary<Guid, int> connectRoomDic, VDuct workDuct)
        {
            foreach (var node in connectRoomDic)
            {
                // Only a base connection with the same Uid blocks the add. Every other room in the
                // dictionary becomes a new connection, carrying the int value from the dictionary
                // as its index.
                if (!workDuct.RoomConnections.Any(room => room.IsBase && room.Uid == node.Key))
                {
                    workDuct.RoomConnections.Add(new VDuct.RoomConnection(node.Key, node.Value));

                    // ノードダクトはベースではないため
                    // ノードを追加したときにしか System.Unit.None は追加させてはいけない　ので、追加
                    SetAddedDuctToFillAfterTag(workDuct.Uid, node.Key);
                }
            }
        }

        #endregion
    }
}
