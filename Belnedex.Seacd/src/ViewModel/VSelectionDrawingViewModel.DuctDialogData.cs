/*
 * Builds the temporary ducts and grid rows that the duct settings dialog shows for the current
 * page selection. Selected shapes are read from ActivePageInfo: room shapes carry a VRoom tag,
 * duct segments a DuctInfoTag and systems a SystemInfoTag. GetDuctViewDialogData and
 * GetDuctViewDialogDataForAddNodeDucts look ducts up in Project.Current.VContainer, work on
 * results of CloneDuctAddRooms, and trim their room connections with RemoveNoSelectRooms.
 * CreateDuctViewDialogData then turns such ducts into DuctGridData rows through SetDuctGridData,
 * room by room and per air type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// VSelectionDiagramのためのViewModel
    /// </summary>
    public partial class VSelectionDrawingViewModel : ViewModelBase
    {
        /// <summary>
        /// SD035-Cloneメソッドを利用して、ビューの展開に必要なダクト情報を作成
        /// 選択された室も追加
        /// </summary>
        /// <param name="sourceDuct"></param>
        /// <returns></returns>
        public VDuct CloneDuctAddRooms(VDuct sourceDuct, HashSet<VRoom> selectRooms)
        {
            // The clone, not sourceDuct, is what gets extra connections and is returned; with
            // selectRooms null the result is just the clone.
            var workDuct = sourceDuct.DeepClone<VDuct>();
            if (selectRooms != null)
            {
                var connectList = new List<Guid>();
                var selectRoomUidList = new HashSet<Guid>(selectRooms.Select(room => room.Uid));
                foreach (var room in selectRooms)
                {
                    // Each selected room is tested against the original sourceDuct together with
                    // the uids of all selected rooms; only rooms that pass are handed on.
                    if (CanConnectDucts(room, selectRoomUidList, sourceDuct))
                        connectList.Add(room.Uid);
                }

                //ダクトが再接続できる室を選択されている場合
                if (connectList.Any())
                {
                    // The pairs returned here are used as room uid (Key) and connection position
                    // (Value) for each new RoomConnection.
                    var canConnectionNodeDucts = GetCanConnectionNodeDuct(connectList, workDuct);
                    foreach (var node in canConnectionNodeDucts)
                    {
                        // A room already connected to the clone is left as it is, so this step
                        // never gives a room a second connection.
                        if (!workDuct.RoomConnections.Any(room => room.Uid == node.Key))
                            workDuct.RoomConnections.Add(new VDuct.RoomConnection(node.Key, node.Value));
                    }
                }
            }
            return workDuct;
        }

        /// <summary>
        /// SD035-GetDataのデータ作成処理
        /// </summary>
        /// <returns></returns>
        private IReadOnlyList<VDuct> GetDuctViewDialogData()
        {
            // workDuct lives outside the loop and keeps its last value when a lookup fails; adding
            // that same instance to the HashSet again has no effect.
            VDuct workDuct = null;
            var resultList = new HashSet<VDuct>();
            //選択オブジェクトをすでに接続されているダクトと室の構成文字列（DuctInfoTag.Name）で重複排除してリスト作成する。
            HashSet<Guid> selectDuctList = new HashSet<Guid>(ActivePageInfo.SelectedShapes
                .Where(shape => shape.Tag is VDiagramDrawing.DuctInfoTag)
                .Select(shape => ((VDiagramDrawing.DuctInfoTag)shape.Tag).DuctUid));
            //上記の重複排除リストをOverkind上の室リストに当てはめ再構築、リストが空ならば処理中断
            if (selectDuctList != null && selectDuctList.Any() && !resultList.Any())
            {
                // Each duct uid appears once, since the set already merged shapes that tag the
                // same duct.
                foreach (var sd in selectDuctList)
                {
                    var baseDuct = Project.Current.VContainer.Ducts.TryItem(sd);
                    if (baseDuct != null)
                    {
                        // Null means no rooms are added, so the clone starts with the duct's
                        // stored connections only.
                        workDuct = CloneDuctAddRooms(baseDuct, null);
                        workDuct.ExDestIndex = baseDuct.ExDestIndex; //清浄レベルは複製で情報が消えたので手動で追加
                    }
                    if (workDuct != null)
                    {
                        // With null, only connections whose room uid is tagged on a selected,
                        // non-vertical shape of this duct are kept.
                        RemoveNoSelectRooms(workDuct, null);
                        resultList.Add(workDuct);
                    }
                }
            }
            //作業室が未選択のデータ作成
            return resultList.ToList();
        }

        /// <summary>
        /// Builds the ducts for the dialog when rooms are added to or regrouped on a duct. With no
        /// duct shape selected it works from one selected system and either reuses its branch duct
        /// or builds a new one in memory; with one or two duct shapes selected it rebuilds from
        /// those. If nothing was produced, it falls back to cloning each selected duct.
        /// </summary>
        private IReadOnlyList<VDuct> GetDuctViewDialogDataForAddNodeDucts()
        {
            VDuct baseDuct = null;
            VDuct workDuct = null;
            var ductAndItemSet = new HashSet<VDuct>();
            var selectRoomList = new HashSet<VRoom>(ActivePageInfo.SelectedShapes
                .Where(shape => shape.Tag is VRoom)
                .Select(shape => (VRoom)shape.Tag));
            //選択オブジェクトをすでに接続されているダクトと室の構成文字列（DuctInfoTag.Name）で重複排除してリスト作成する。
            HashSet<Guid> selectDuctList = new HashSet<Guid>(ActivePageInfo.SelectedShapes
                .Where(shape => shape.Tag is VDiagramDrawing.DuctInfoTag)
                .Select(shape => ((VDiagramDrawing.DuctInfoTag)shape.Tag).DuctUid));

            //contains("☆")などの情報を削除する目的で、リビルド中は状況により外部情報書き込みをしない。
            bool isInRebuild = selectDuctList != null && selectDuctList.Any();
            if (!isInRebuild)
            {
                //新規ルート作成
                if (selectRoomList.Count > 0)
                {
                    //次男以降の分岐の場合は、外部情報を書きこまないでおく。
                    //残りのデータで予測はできるので何とかなる。
                    VDiagramDrawing.SystemInfoTag selectSystem = null;
                    // position and ductuid are filled from the supply or exhaust side of the
                    // single selected system.
                    int position = 0;
                    Guid? ductuid = default(Guid?);    //ダクト親ID
                    // This query is deferred, so Count and FirstOrDefault each run it over
                    // SelectedShapes.
                    var nselectSystems =
                            from shape in ActivePageInfo.SelectedShapes
                            where shape.Tag is VDiagramDrawing.SystemInfoTag
                            select (VDiagramDrawing.SystemInfoTag)shape.Tag;
                    //システムが複数選択されていた場合は、外部情報を書き込まず空室も作成しない
                    if (nselectSystems.Count() == 1)
                    {
                        selectSystem = nselectSystems.FirstOrDefault();
                        //清浄区域情報取得
                        if (selectSystem.AirType == ModelConstants.VDuctAirSectionTypes.給気)
                        {
                            ductuid = selectSystem.VSystem.SupplyDuctUid;
                            position = selectSystem.VSystem.SupplyPosition;
                        }
                        else
                        {
                            // Every air type other than 給気 takes the exhaust duct and position.
                            ductuid = selectSystem.VSystem.ExhaustDuctUid;
                            position = selectSystem.VSystem.ExhaustPosition;
                        }

                        //空室からの空ダクト
                        var ductparent = Project.Current.VContainer.Ducts.TryItem((Guid)ductuid);
                        // rootRoom is the parent duct's base connection; each later lookup wants a
                        // duct whose base connection has this room uid and position.
                        var rootRoom = ductparent.BaseRoomConnection;
                        //分岐が定義済みかどうか
                        if (position == 0)
                        {
                            // With position 0 the search uses the parent's own BranchIndex when
                            // positive, otherwise 0; a parent with BranchIndex 3 searches for
                            // branch 3.
                            var branchIndex = ductparent.BranchIndex > 0 ? ductparent.BranchIndex : position;
                            baseDuct = Project.Current.VContainer.Ducts.FirstOrDefault(item => item.BranchIndex == branchIndex
                                                                                            && item.AirSectionType == selectSystem.AirType
                                                                                            && item.RoomConnections.Any(room => room.IsBase && room.Uid == rootRoom.Uid
                                                                                            && room.Position == rootRoom.Position));
                        }
                        else
                        {
                            // Only when the parent is a trunk (BranchIndex 0) and the root room is
                            // among the selected rooms as an empty space is the trunk also shown.
                            if (ductparent.BranchIndex == 0
                                && selectRoomList.Any(room => room.IsEmptySpace && room.Uid == rootRoom.Uid))
                            {
                                baseDuct = Project.Current.VContainer.Ducts.FirstOrDefault(item => item.AirSectionType == selectSystem.AirType
                                                                                            && item.BranchIndex == 0
                                                                                            && item.RoomConnections.Any(room => room.IsBase && room.Uid == rootRoom.Uid
                                                                                            && room.Position == rootRoom.Position));
                                var rootDuct = CloneDuctAddRooms(baseDuct, null);
                                if (rootDuct != null)
                                {
                                    // Walking backwards keeps RemoveAt from shifting entries still
                                    // to be visited; only base connections survive.
                                    for (int i = rootDuct.RoomConnections.Count - 1; i >= 0; i--)
                                    {
                                        if (!rootDuct.RoomConnections[i].IsBase)
                                        {
                                            rootDuct.RoomConnections.RemoveAt(i);
                                        }
                                    }
                                    // The trunk is added next to whatever the branch search below
                                    // finds or builds.
                                    ductAndItemSet.Add(rootDuct);
                                }
                            }
                            // The branch lookup here matches on air type, branch index and the
                            // same base room and position as the parent.
                            var branchIndex = ductparent.BranchIndex > 0 ? ductparent.BranchIndex : position;
                            // A parent with BranchIndex 0 and position 2 searches for branch 2; a
                            // parent with BranchIndex 1 searches for branch 1 whatever the
                            // position.
                            baseDuct = Project.Current.VContainer.Ducts.FirstOrDefault(item => item.AirSectionType == selectSystem.AirType
                                                                                            && item.BranchIndex == branchIndex
                                                                                            && item.RoomConnections.Any(room => room.IsBase && room.Uid == rootRoom.Uid
                                                                                            && room.Position == rootRoom.Position));//分岐******2はない　１オンリー
                        }

                        //baseDuctがない場合のフォールバック
                        if (baseDuct == null)
                        {
                            //システムと空室側の所要室での作成の考え方が異なるので、ここで空室とシステムの所属室が等しく間違っているバグを迂回させる。
                            if (!(selectRoomList.Count == 1 && selectRoomList.Any(room => room.Uid == selectSystem.OwnerRoomUid)))
                            {
                                // This is skipped when the only selected room is the system's
                                // owner room, leaving the set to the fallback. Otherwise a new
                                // branch duct is built in memory with the system's air type,
                                // BranchIndex equal to position and rootRoom as its base.
                                VDuct emptyDuct = new VDuct();
                                emptyDuct.AirSectionType = selectSystem.AirType;
                                emptyDuct.BranchIndex = position;//分岐
                                                                 //RoomConnectionはSeacdオブジェクトIDで作る。システムの所属室に対してはシステムを連れてくる。（空室で作る場合はスキーマで矛盾する）
                                VDuct.RoomConnection baseConnection = new VDuct.RoomConnection(rootRoom.Uid, rootRoom.Position);
                                // IsBase marks the branch origin, which the base-connection
                                // lookups here and the row filter in SetDuctGridData test.
                                baseConnection.IsBase = true;
                                emptyDuct.RoomConnections.Add(baseConnection);
                                //空室はそのまま使う
                                foreach (var room in selectRoomList)
                                {
                                    //所有室と室指定がかぶったときは新ダクト作成でなく、既存ダクトへの所属しなおしとなるのでオミット
                                    if (baseConnection.Uid != room.Uid)
                                    {
                                        // A negative index means the room has no connectable
                                        // position for this air type, so it is left out of the new
                                        // duct.
                                        int ret = GetCanConnectableInRoomIndex(room, emptyDuct.AirSectionType);
                                        if (ret >= 0)
                                        {
                                            VDuct.RoomConnection roomAdd = new VDuct.RoomConnection(room.Uid, ret);
                                            emptyDuct.RoomConnections.Add(roomAdd);
                                        }
                                    }
                                }

                                // The new duct exists only in this set; it is not put into the
                                // container here.
                                ductAndItemSet.Add(emptyDuct);
                            }
                        }
                        else
                        {
                            //室のダクト建物所属を回避して複製する
                            workDuct = CloneDuctAddRooms(baseDuct, selectRoomList);
                            //削除されるので戻す（室チェックを戻さない）
                            RemoveNoSelectRooms(workDuct, selectRoomList);
                            // Passing selectRoomList keeps connections to selected rooms as well
                            // as those tagged on this duct's selected shapes.
                            ductAndItemSet.Add(workDuct);
                        }
                    }
                }
            }
            else
            {
                // Rebuild with one selected duct: its clone gains the selected rooms that
                // CanConnectDucts accepts, then is trimmed.
                if (selectDuctList.Count == 1)
                {
                    if (selectRoomList.Count > 0)
                    {
                        Guid guid = selectDuctList.First();
                        baseDuct = Project.Current.VContainer.Ducts.TryItem(guid);
                        if (baseDuct != null && selectRoomList.Any())
                        {
                            workDuct = CloneDuctAddRooms(baseDuct, selectRoomList);
                        }

                        // If the lookup failed, workDuct is still null; RemoveNoSelectRooms
                        // returns at once for null.
                        RemoveNoSelectRooms(workDuct, selectRoomList);
                        ductAndItemSet.Add(workDuct);
                    }
                }
                else if (selectDuctList.Count == 2)
                {
                    //最上流のダクトに強制する。
                    VDuct rootDuct = null;
                    // childDuctUid ends as the last selected non-pass duct whose BranchIndex is
                    // not 0.
                    Guid childDuctUid = Guid.Empty;
                    foreach (var ductUid in selectDuctList)
                    {
                        baseDuct = Project.Current.VContainer.Ducts.TryItem(ductUid);
                        // Pass ducts are skipped, so they can be neither root nor child.
                        if (!baseDuct.IsPass)
                        {
                            //枝番が０でも、枝ではないダクトかも。
                            if (baseDuct.BranchIndex == 0)
                            {
                                //子ダクトの子ダクトが登場しても困難にならないよう、接続室が1つである場合に限定する
                                if (rootDuct == null && baseDuct.RoomConnections.Count == 1)
                                {
                                    // A trunk with exactly one connection becomes the root;
                                    // continue keeps it from also being taken as the child.
                                    rootDuct = baseDuct;
                                    continue;
                                }
                                else
                                {
                                    //エラー状況：ルートダクトが枝分かれして２個あるよ。
                                    rootDuct = null;
                                    // A second trunk, or a trunk with more than one connection,
                                    // clears the root and stops the loop, so this pair adds
                                    // nothing.
                                    break;
                                }
                            }
                            childDuctUid = ductUid;
                        }
                    }

                    //ルートダクトからのダウンストリームダクトを選ぶ
                    if (rootDuct != null)
                    {
                        // The root's base connection is the anchor that its branch must share.
                        var rootRoom = rootDuct.RoomConnections.FirstOrDefault(room => room.IsBase);
                        var ds = from duct in Project.Current.VContainer.Ducts
                                 where duct.BranchIndex > 0
                             && duct.AirSectionType == rootDuct.AirSectionType
                             && duct.RoomConnections.Any(room => room.IsBase && (room.Uid == rootRoom.Uid
                             && room.Position == rootRoom.Position))
                                 select duct;
                        // The pair is used only if exactly one branch of this air type hangs off
                        // that base room and position and it is the selected child; two branches 1
                        // and 2 on the same base fail Count() == 1.
                        if (ds.Count() == 1 && ds.Any(duct => duct.Uid == childDuctUid))
                        {
                            // The root goes in as it is stored in the container, not cloned or
                            // trimmed.
                            ductAndItemSet.Add(rootDuct);//減衰予想のために、上流ダクトを付けて表示しておく
                            workDuct = ds.First();
                            //複製して仮オブジェクトを作る
                            VDuct dss = CloneDuctAddRooms(workDuct, selectRoomList);
                            RemoveNoSelectRooms(dss, selectRoomList);
                            ductAndItemSet.Add(dss);
                        }
                    }
                }//現行のルールでは常道でないケース。枝が3本ある、枝の枝を直接編集しようとする、ダクトが4本以上ある等。
            }

            //ノード移動リビルドを含めて、まだ選択オブジェクトしかデータが作られていなければ、選択オブジェクトで作る。***デバッグ用の複線も室接続情報が読み書きできるようにしています
            if (ductAndItemSet.Count == 0)
            {
                // When no duct shape is selected this loop has nothing to iterate and the result
                // stays empty.
                foreach (Guid ductUid in selectDuctList)
                {
                    baseDuct = Project.Current.VContainer.Ducts.TryItem(ductUid);
                    if (baseDuct != null)
                    {
                        workDuct = CloneDuctAddRooms(baseDuct, null);
                    }

                    // If this lookup failed, workDuct still holds the previous duct; the HashSet
                    // ignores the repeat.
                    if (workDuct != null)
                    {
                        if (isInRebuild)
                            RemoveNoSelectRooms(workDuct, null);
                        ductAndItemSet.Add(workDuct);
                    }
                }
            }

            // The set's contents are returned as a new list.
            return ductAndItemSet.ToList();
        }

        /// <summary>
        /// SD035-ダクト時折りたたみビュー
        /// </summary>
        /// <param name="workDucts"></param>
        /// <returns></returns>
        private IReadOnlyList<DuctSettingViewModel.DuctGridData> CreateDuctViewDialogData(IEnumerable<VDuct> workDucts)
        {
            // Rows go into a set so that a row reached again is not added twice, as far as
            // DuctGridData equality allows.
            var ductGridDataCollection = new HashSet<DuctSettingViewModel.DuctGridData>();
            var container = Project.Current.VContainer;

            //ダクトに所属する室をOverknd側から抽出するため、共通メソッドを作った。循環参照になるのでそちらに持ってくわけにいかない。
            HashSet<Guid> roomUids = new HashSet<Guid>(workDucts.SelectMany(duct => duct.RoomConnections).Select(room => room.Uid));
            // Rooms come out in container order, not in connection order; a connected uid with no
            // room in the container gives no rows.
            IEnumerable<VRoom> sortRooms = container.Rooms.Where(room => roomUids.Any(roomUid => roomUid == room.Uid));

            // Each room gets its supply rows first, then its exhaust rows, all in the same set.
            foreach (var sortRoom in sortRooms)
            {
                //給気設定
                SetDuctGridData(sortRoom, workDucts, ductGridDataCollection, ModelConstants.VDuctAirSectionTypes.給気);

                //排気設定
                SetDuctGridData(sortRoom, workDucts, ductGridDataCollection, ModelConstants.VDuctAirSectionTypes.排気);
            }
            return ductGridDataCollection.ToList();
        }

        /// <summary>
        /// Removes from workDuct each room connection that is neither tagged on a selected,
        /// non-vertical DuctInfoTag shape of the same duct nor in selectVRooms. With connections to
        /// A, B and C, only A's segment selected and B in selectVRooms, A and B remain; with
        /// selectVRooms null only A remains. A null workDuct is left alone.
        /// </summary>
        private void RemoveNoSelectRooms(VDuct workDuct, HashSet<VRoom> selectVRooms)
        {
            if (workDuct != null)
            {
                var selectRoomList = new HashSet<Guid>(ActivePageInfo.SelectedShapes.Where(shape => shape.Tag is VDiagramDrawing.DuctInfoTag
                                                                && ((VDiagramDrawing.DuctInfoTag)shape.Tag).DuctUid == workDuct.Uid
                                                                && !((VDiagramDrawing.DuctInfoTag)shape.Tag).IsVerticalDuct)
                                                                .Select(shape => ((VDiagramDrawing.DuctInfoTag)shape.Tag).RoomUid));
                var removeList = new HashSet<Guid>(workDuct.RoomConnections.Where(room => !selectRoomList.Contains(room.Uid)).Select(room => room.Uid));

                // Walking backwards keeps RemoveAt from shifting connections still to be checked.
                for (int i = workDuct.RoomConnections.Count() - 1; i >= 0; i--)
                {
                    var roomUid = workDuct.RoomConnections[i].Uid;
                    if (!selectRoomList.Contains(roomUid))
                    {
                        if (!(selectVRooms != null && selectVRooms.Any(room => room.Uid == roomUid)))
                        {
                            workDuct.RoomConnections.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a DuctGridData row for ducts of the given air type connected to sortRoom, ordered
        /// by where each duct's segment for this room lies on the page.
        /// </summary>
        private void SetDuctGridData(VRoom sortRoom, IEnumerable<VDuct> workDucts, HashSet<DuctSettingViewModel.DuctGridData> ductGridDataCollection, ModelConstants.VDuctAirSectionTypes airSectionType)
        {
            //室所属
            var sortDucts = workDucts.Where(duct => duct.AirSectionType == airSectionType && duct.RoomConnections.TryItem(sortRoom.Uid) != null);
            if (sortDucts.Any())
            {

                VDuct sortDuct = null;
                VDuct.RoomConnection roomConnection = null;

                Dictionary<Guid, double> sortPassList = new Dictionary<Guid, double>();

                if (ActivePageInfo.SelectedShapes != null)
                {
                    foreach (var duct in sortDucts)
                    {
                        // The search covers every shape on the page, not only the selection, and
                        // skips vertical segments.
                        var nsortShapes = ActivePageInfo.Page.Shapes.Where(shape => shape.Tag is VDiagramDrawing.DuctInfoTag
                                                                                            && duct.Uid == ((VDiagramDrawing.DuctInfoTag)shape.Tag).DuctUid
                                                                                            && sortRoom.Uid == ((VDiagramDrawing.DuctInfoTag)shape.Tag).RoomUid
                                                                                            && !((VDiagramDrawing.DuctInfoTag)shape.Tag).IsVerticalDuct);
                        foreach (var sortShape in nsortShapes)
                        {
                            // The larger of the two Y edges is the key, so the rectangle's corner
                            // order does not change it.
                            double yPos = Math.Max(sortShape.RectRegion.Y1, sortShape.RectRegion.Y2);
                            // If more than one non-vertical shape on the page tags the same duct
                            // and room, the first position found is kept.
                            if (!sortPassList.ContainsKey(duct.Uid))
                                sortPassList.Add(duct.Uid, yPos);
                        }
                    }
                }

                // Only ducts with a matching page shape get rows here; a connected duct without
                // one is left out whenever another duct has a shape.
                if (sortPassList.Count > 0)
                {
                    // Largest Y first.
                    var sortedPassList = sortPassList.OrderByDescending(pass => pass.Value);
                    foreach (var sortPass in sortedPassList)
                    {
                        sortDuct = workDucts.FirstOrDefault(duct => duct.Uid == sortPass.Key);
                        roomConnection = sortDuct.RoomConnections.TryItem(sortRoom.Uid);

                        //sortDuct == null || roomConnection == null も描画中は除外したいので、下記の複雑な判定とする（残余室には表示しない条件と同じものになる）
                        if (sortDuct != null && roomConnection != null && sortDuct.IsPass ||
                            ((sortDuct.BranchIndex == 0 && roomConnection.IsBase) || !roomConnection.IsBase))
                        {
                            // By operator precedence the test reads as (duct and connection
                            // present and duct is a pass) or (trunk base connection) or (non-base
                            // connection). So the only connection left out is the base of a
                            // non-pass branch: BranchIndex 2, IsBase true, IsPass false gets no
                            // row.
                            var ductGridData = new DuctSettingViewModel.DuctGridData(sortDuct, roomConnection);
                            ductGridDataCollection.Add(ductGridData);
                        }

                    }
                }
                else
                {
                    // With no page shape found, only the first matching duct is used, so this path
                    // adds at most one row.
                    sortDuct = workDucts.FirstOrDefault(duct => duct.AirSectionType == airSectionType && duct.RoomConnections.TryItem(sortRoom.Uid) != null);
                    roomConnection = sortDuct.RoomConnections.TryItem(sortRoom.Uid);

                    // Same filter as above: a non-pass branch duct's base connection gets no row.
                    if (sortDuct != null && roomConnection != null && sortDuct.IsPass ||
                         ((sortDuct.BranchIndex == 0 && roomConnection.IsBase) || !roomConnection.IsBase))
                    {
                        var ductGridData = new DuctSettingViewModel.DuctGridData(sortDuct, roomConnection);
                        ductGridDataCollection.Add(ductGridData);
                    }
                }

            }
        }
    }
}
