/*
 * Backs a duct settings grid. Each DuctGridData row pairs a duct with one of its room connections,
 * DuctInfo wraps a row for display and editing, DuctGrid builds the rows and binds the columns,
 * and DuctGridCellView decides which cells are locked. Edits made through DuctInfo write straight
 * into the shared DuctGridData objects. An exhaust duct's ExhaustDestinations list the rooms it
 * exhausts into, each tied to a supply duct. On OK, the room capacity check must pass before
 * EnterCloseView is called, and the static UpdateDuctData writes rows into the project container,
 * creating or removing the supply ducts that realize each destination.
 */
namespace Belnedex.Seacd.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using BelnedexFw.Common;
    using Belnedex.Seacd.Command;
    using Belnedex.Seacd.Logic;
    using Belnedex.Seacd.Model;

    /// <summary>
    /// ダクト設定のView（View層）に対するViewModel(ViewModel層)。
    /// </summary>
    public class DuctSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Rows handed in by the caller. The grid, the cell view and the OK check all read this
        /// same list, so edits made through DuctInfo change these objects in place.
        /// </summary>
        private IReadOnlyList<DuctGridData> ductGridDataList;

        /// <summary>
        /// Project and the row list are stored before DuctGrid is created; the grid reads them only
        /// when RowItems is first requested. Both commands are always executable.
        /// </summary>
        public DuctSettingViewModel(Project project, IReadOnlyList<DuctGridData> ducts)
        {
            this.Project = project;
            this.ductGridDataList = ducts;
            DuctEditGrid = new DuctGrid(this);
            OkCommand = new DelegateCommand(() => true, this.OkExecute);
            CancelCommand = new DelegateCommand(() => true, this.CloseView);
        }

        /// <summary>
        /// Project。
        /// </summary>
        public Project Project { get; private set; }

        /// <summary>
        /// 編集グリッド。
        /// </summary>
        public DuctGrid DuctEditGrid { get; }

        /// <summary>
        /// OKコマンド。
        /// </summary>
        public ICommand OkCommand { get; }

        /// <summary>
        /// キャンセルコマンド。
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// OkCommandの実行時の処理。
        /// </summary>
        private void OkExecute()
        {
            // Only a passing capacity check lets the method reach EnterCloseView; on failure the
            // message has already been sent and the method returns without closing.
            bool isCheckOk = CheckExhaustDestinations();
            if (!isCheckOk)
            {
                return;
            }

            this.EnterCloseView();
        }

        private void ShowMessage(string message, string caption = "")
        {
            // Sent through Messenger with an OK button and an exclamation icon; the caption
            // defaults to empty.
            var msg = new MessengerMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            Messenger.Send(msg);
        }

        /// <summary>
        /// Returns false and shows one message naming every room whose connected supply count would
        /// exceed VDiagramDrawing.MaxRoomHeightSize; returns true when no room exceeds it.
        /// </summary>
        private bool CheckExhaustDestinations()
        {
            // Distinct room UIDs targeted by rows whose duct has room exhaust turned on; a room
            // named by several destinations is checked once.
            var roomUidList = new List<Guid>();
            foreach (var ductGridData in ductGridDataList)
            {
                if (!ductGridData.Duct.IsRoomExhaustSetting)
                {
                    continue;
                }

                foreach (var exDest in ductGridData.ExhaustDestinations)
                {
                    if (roomUidList.Contains(exDest.RoomUid))
                    {
                        continue;
                    }

                    roomUidList.Add(exDest.RoomUid);
                }
            }

            var roomNameList = new List<string>();
            foreach (var roomUid in roomUidList)
            {
                var vRoom = Project.VContainer.Rooms.TryItem(roomUid);
                // Counts against the grid's current rows, so destinations still being edited are
                // included and their existing supply ducts are not counted twice.
                var count = GetConnectedSupplyCount(vRoom, DuctEditGrid.RowItems);
                // Reaching the limit is allowed and only exceeding it is reported: if the limit
                // were 4, a count of 4 passes and a count of 5 adds the room name.
                if (count <= VDiagramDrawing.MaxRoomHeightSize)
                {
                    continue;
                }
                
                roomNameList.Add(vRoom.Name);
            }

            if (!roomNameList.Any())
            {
                return true;
            }

            // All offending room names are joined with the Japanese comma into a single message.
            ShowMessage($"{string.Join("、", roomNameList)}は、ダクトが最大まで接続されているため追加できません。", "対象室内への排気設定");
            return false;
        }

        /// <summary>
        /// ダクト、室情報を更新する。
        /// </summary>
        /// <param name="project"></param>
        /// <param name="ductGridDataList"></param>
        public static void UpdateDuctData(Project project, IReadOnlyList<DuctGridData> ductGridDataList)
        {
            // Processes rows in list order. Each row either adds its duct to the container or
            // merges its room connection into the stored duct, then reconciles exhaust
            // destinations and finally calls duct.Update().
            foreach (var ductData in ductGridDataList)
            {
                // A zero air volume is stored as null, so 0 and an empty cell end up the same;
                // this changes the row's own connection object.
                if (ductData.RoomConnection.AirVolume == 0)
                {
                    ductData.RoomConnection.AirVolume = null;
                }

                var isNewDuct = false;
                // Whether the duct exists is decided by its Uid in the project container, not by
                // any flag on the row.
                var duct = project.VContainer.Ducts.TryItem(ductData.Duct.Uid);
                if (duct == null)
                {
                    // Supply ducts fed from an exhaust duct are not added from their own row;
                    // UpdateExhaustDuctExDest creates them from the exhaust duct's destinations
                    // instead.
                    if (ductData.Duct.IsFromExhaust)
                    {
                        continue;
                    }

                    // The row's own VDuct object becomes the container entry, so a later row with
                    // the same duct Uid finds it and takes the merge path.
                    duct = ductData.Duct;

                    // 新規作成時
                    project.VContainer.Ducts.Add(duct);

                    // NOTE: 既存以外の場合は追加後に編集するため、排気先情報の更新も実施させる。
                    isNewDuct = true;
                }
                else
                {
                    // Several rows can carry one duct, one per room connection; the comment is
                    // taken only from the base connection's row so the other rows cannot overwrite
                    // it.
                    if (ductData.RoomConnection.IsBase)
                    {
                        // 基点でのみ更新
                        duct.Comment = ductData.Duct.Comment;
                    }

                    // 室接続情報（風量／到達延長矢印）
                    var roomConnection = duct.RoomConnections.TryItem(ductData.RoomConnection.Uid);
                    // A connection missing from the stored duct is added as the row's object; an
                    // existing one keeps its identity and only has its values copied.
                    if (roomConnection == null)
                    {
                        // 追加
                        duct.RoomConnections.Add(ductData.RoomConnection);
                    }
                    else
                    {
                        roomConnection.AirVolume = ductData.RoomConnection.AirVolume;
                        // The inflow arrow is kept only for pass ducts; every other duct has it
                        // reset to false whatever the row holds.
                        if (duct.IsPass)
                        {
                            roomConnection.IsArrow = ductData.RoomConnection.IsArrow;
                        }
                        else
                        {
                            roomConnection.IsArrow = false;
                        }
                    }
                }

                // 排気ダクトの排気先情報更新
                UpdateExhaustDuctExDest(project, duct, ductData, isNewDuct);

                // 給気ダクトの排気先情報更新
                UpdateSupplyDuctExDest(project, duct, ductData);

                // Called last, after both destination updates have changed the duct.
                duct.Update();
            }
        }

        /// <summary>
        /// 排気ダクト側の不要な情報を削除する。
        /// 排気ダクト側の関連する給気ダクトがあり、どちらが削除された場合に残りダクトを削除する必要がある。
        /// ダクト側は以下3つの方法があり、どれも排気ダクト側でハンドルする必要がある。
        /// (1)給気ダクト削除
        /// (2)排気ダクト削除
        /// (3)給気ダクトの排気先室情報削除→排気先室削除
        /// </summary>
        /// <param name="project"></param>
        /// <param name="duct"></param>
        /// <param name="ductData"></param>
        /// <param name="isNew"></param>
        private static void UpdateExhaustDuctExDest(Project project, VDuct duct, DuctGridData ductData, bool isNew)
        {
            // 排気ダクト、かつ、基点の場合のみ
            if (!duct.IsExhaust || !ductData.RoomConnection.IsBase)
            {
                // Non-exhaust ducts and non-base rows return here, so an exhaust duct with several
                // rows is reconciled once, from its base row.
                return;
            }

            // The removal pass and the clearing of ConnectDuctUidList run only for a duct already
            // in the container; a duct added in this call goes straight to rebuilding its links.
            if (!isNew)
            {
                // 排気ダクトの排気先情報の変更があるか確認
                // ダクトの削除対象
                if (duct.IsRoomExhaustSetting)
                {
                    // Each supply duct previously linked to this exhaust duct is kept only if the
                    // row still has room exhaust on and a destination naming that supply duct's
                    // Uid; otherwise it is removed from the container.
                    foreach (var connectDuctUid in duct.ConnectDuctUidList)
                    {
                        // NOTE: 既存事項登録後の新規追加は室が存在しないのでパスする。
                        var equalSupplyDuctData = ductData.Duct.IsRoomExhaustSetting && ductData.ExhaustDestinations.Any(exDest => exDest.SupplyDuctUid == connectDuctUid);
                        if (equalSupplyDuctData)
                        {
                            continue;
                        }

                        // 排気先が制御による変更で取り消しする場合か、排気先情報により給気ダクト情報が取り消しされた場合
                        var supplyDuct = project.VContainer.Ducts.TryItem(connectDuctUid);
                        // A linked Uid with no duct in the container is skipped.
                        if (supplyDuct == null)
                        {
                            continue;
                        }

                        // The room is looked up before the supply duct is removed so it can be
                        // updated afterwards.
                        var vRoom = project.VContainer.Rooms.TryItem(supplyDuct.BaseRoomConnection.Uid);

                        // 一致しないダクトを削除
                        project.VContainer.Ducts.Remove(supplyDuct);

                        if (vRoom != null)
                        {
                            vRoom.Update();
                        }
                    }
                }

                // 初期化
                duct.ConnectDuctUidList.Clear();
            }

            // 排気ダクトの排気先情報をコピー
            duct.IsRoomExhaustSetting = ductData.Duct.IsRoomExhaustSetting;

            // 室内に排気する場合は、給気ダクト情報を追加する
            if (duct.IsRoomExhaustSetting)
            {
                // Rebuilds ConnectDuctUidList from the row's destinations in order. A destination
                // whose room has no free position and cannot grow is skipped, so it gets no supply
                // duct and no link.
                foreach (var exDest in ductData.ExhaustDestinations)
                {
                    // 給気ダクト情報を新規に追加する
                    var supplyDuct = project.VContainer.Ducts.TryItem(exDest.SupplyDuctUid);
                    // A destination whose SupplyDuctUid is not in the container gets a new supply
                    // duct of type 室内排気. It is connected as base at the found position and linked
                    // back to this exhaust duct.
                    if (supplyDuct == null)
                    {
                        var vRoom = project.VContainer.Rooms.TryItem(exDest.RoomUid);
                        // Returns -1 when the room has no usable position and is already at the
                        // height limit.
                        var connectIndex = GetOrAddCanConnectableSupplyInRoomIndex(vRoom);
                        if (connectIndex < 0)
                        {
                            continue;
                        }
    
                        supplyDuct = new VDuct();
                        supplyDuct.AirSectionType = ModelConstants.VDuctAirSectionTypes.給気;
                        supplyDuct.SpecificType = ModelConstants.VDuctSpecificTypes.室内排気;
                        var roomConnection = new VDuct.RoomConnection(vRoom.Uid, connectIndex);
                        roomConnection.IsBase = true;

                        supplyDuct.RoomConnections.Add(roomConnection);
                        // The back link holds exactly one Uid: this exhaust duct's.
                        supplyDuct.ConnectDuctUidList.Clear();
                        supplyDuct.ConnectDuctUidList.Add(duct.Uid);
                        project.VContainer.Ducts.Add(supplyDuct);

                        vRoom.Update();
                    }

                    // 給気ダクトの風量情報を更新
                    supplyDuct.RoomConnections.FirstOrDefault().AirVolume = exDest.AirVolume;

                    // 給気ダクトUIDを排気ダクトの接続先ダクトUIDに保持
                    duct.ConnectDuctUidList.Add(supplyDuct.Uid);
                }
            }
        }

        /// <summary>
        /// 排気ダクトからの給気ダクトの風量を更新する。
        /// </summary>
        /// <param name="project"></param>
        /// <param name="duct"></param>
        /// <param name="supplyDuctData"></param>
        private static void UpdateSupplyDuctExDest(Project project, VDuct duct, DuctGridData supplyDuctData)
        {
            // 給気ダクト、且つ、排気ダクトからの給気の場合のみ
            if (!duct.IsSupply || !duct.IsFromExhaust)
            {
                // Only supply ducts fed from an exhaust duct continue. Their volume comes from the
                // row, which DuctInfo.AirVolumeSupply keeps equal to the exhaust destination.
                return;
            }

            // 風量を更新
            duct.RoomConnections.FirstOrDefault().AirVolume = supplyDuctData.RoomConnection.AirVolume;
        }

        /// <summary>
        /// Finds a position for a new supply duct, growing the room by one position when none is
        /// free. With HeightSize 3, no free position and a higher limit, HeightSize becomes 4 and
        /// index 3, the new last position, is returned; at the limit it returns -1.
        /// </summary>
        private static int GetOrAddCanConnectableSupplyInRoomIndex(VRoom vRoom)
        {
            int index = GetCanConnectableSupplyInRoomIndex(vRoom);
            if (index < 0 && vRoom.HeightSize < VDiagramDrawing.MaxRoomHeightSize)
            {
                vRoom.HeightSize += 1;
                index = vRoom.HeightSize - 1;
            }
            return index;
        }

        /// <summary>
        /// Scans positions 0 to HeightSize - 1 and returns the first one that holds no duct, or
        /// holds ducts none of which is a supply duct. Returns -1 if every position has a supply
        /// duct.
        /// </summary>
        private static int GetCanConnectableSupplyInRoomIndex(VRoom vRoom)
        {
            int index = -1;
            for (int i = 0; i < vRoom.HeightSize; i++)
            {
                var vDucts = vRoom.GetVDuctsForRoom(i);
                if (vDucts.Count() == 0)
                {
                    index = i;
                    break;
                }
                if (vDucts.Count() > 0 && vDucts.Count(vDuct => vDuct.IsSupply) == 0)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// 室に流入している通常接続給気ダクト数を取得する。
        /// </summary>
        /// <param name="vRoom"></param>
        /// <param name="ductInfos"></param>
        /// <param name="curDuctInfo"></param>
        /// <returns></returns>
        public static int GetConnectedSupplyCount(VRoom vRoom, IList<DuctInfo> ductInfos, DuctInfo curDuctInfo = null)
        {
            // Counts supply inflows into the room: stored supply ducts plus exhaust rows in the
            // grid that exhaust into it. Natural and pass ducts are never counted.
            int count = 0;
            foreach (var duct in vRoom.VDucts)
            {
                if (duct.IsSupply && !duct.IsNatural && !duct.IsPass)
                {
                    // A supply duct fed from an exhaust duct is counted here only when that
                    // exhaust duct has no row in ductInfos; otherwise the row's destinations below
                    // stand for it. Example: two ordinary supply ducts, plus one fed from a
                    // gridded exhaust duct that still names this room, gives 2 here plus 1 below,
                    // which is 3.
                    if (!duct.IsFromExhaust)
                    {
                        count++;
                    }
                    else if (!ductInfos.Any(ductInfo => ductInfo.DuctData.Duct.Uid == duct.FromExDuctUid))
                    {
                        count++;
                    }
                }
            }

            IEnumerable<DuctInfo> exhaustDuctInfos;
            // When curDuctInfo is given, that row's exhaust duct is left out, so a caller can
            // count the room without the duct it is editing.
            if (curDuctInfo == null)
            {
                exhaustDuctInfos = ductInfos.Where(ductInfo => ductInfo.DuctData.Duct.IsExhaust && !ductInfo.DuctData.Duct.IsNatural && !ductInfo.DuctData.Duct.IsPass);
            }
            else
            {
                exhaustDuctInfos = ductInfos.Where(ductInfo => ductInfo.DuctData.Duct.IsExhaust && !ductInfo.DuctData.Duct.IsNatural && !ductInfo.DuctData.Duct.IsPass && ductInfo.DuctData.Duct.Uid != curDuctInfo.DuctData.Duct.Uid);
            }
            // Each qualifying exhaust row adds one, however many of its destinations name this
            // room; rows must pass IsExhaustToRoom, so only base rows count.
            count += exhaustDuctInfos.Count(ductInfo => ductInfo.IsExhaustToRoom && ductInfo.DuctData.ExhaustDestinations.Any(exDest => exDest.RoomUid == vRoom.Uid));
            return count;
        }

        /// <summary>
        /// グリッドを更新する。
        /// </summary>
        public override void Update()
        {
            DuctEditGrid.Update();
        }

        #region InnerClass

        /// <summary>
        /// Viewに対する編集グリッド。
        /// </summary>
        public class DuctGrid : AbstractGrid<DuctInfo>
        {
            /// <summary>
            /// Values 0 to 11 are the grid column indices. InitDic maps them to DuctInfo properties
            /// and IsLocked treats 0 to 3 as the first four columns, so reordering affects both.
            /// </summary>
            public enum DuctInfoCols
            {
                階,
                室名,
                パスダクト,
                必要換気量,
                風量_給気,
                風量_排気,
                室に流入,
                給気元,
                排気先,
                室内へ排気,
                排気先設定,
                排気先情報,
            }

            private readonly DuctSettingViewModel vm;
            /// <summary>
            /// Exhaust rows ordered for numbering, built once by ResetExDestIndex and reused on
            /// later calls.
            /// </summary>
            private IList<DuctGridData> exDuctDatas;

            public DuctGrid(DuctSettingViewModel vm)
            {
                this.vm = vm;
                this.CellView = new DuctGridCellView(vm, this);
            }

            /// <summary>
            /// Built on first access and cached in rowItemList; while that field stays set, the
            /// cached list is returned unchanged.
            /// </summary>
            public override IList<DuctInfo> RowItems
            {
                get
                {
                    if (rowItemList == null)
                    {
                        rowItemList = new List<DuctInfo>();

                        // The previous row's group and room. GroupName and RoomName are filled
                        // only on the first of consecutive rows with the same value, and stay null
                        // on the repeats.
                        VGroup vGroup = null;
                        VRoom vRoom = null;
                        foreach (var ductData in vm.ductGridDataList)
                        {
                            // Rows are matched to rooms through the room connection's Uid.
                            var addRoom = vm.Project.VContainer.Rooms.TryItem(ductData.RoomConnection.Uid);
                            var addGroup = vm.Project.VContainer.Groups.TryItem(addRoom.GroupUid);

                            var ductinfo = new DuctInfo(ductData);
                            ductinfo.VRoom = addRoom;

                            if (vGroup == null || vGroup != addGroup)
                            {
                                vGroup = addGroup;
                                ductinfo.GroupName = vGroup.Name;
                            }

                            if (vRoom == null || vRoom != addRoom)
                            {
                                vRoom = addRoom;
                                // A child room shows its own name; any other room shows the name
                                // of its Room.
                                if (!vRoom.IsChild)
                                {
                                    ductinfo.RoomName = vRoom.Room.Name;
                                }
                                else
                                {
                                    ductinfo.RoomName = vRoom.Name;
                                }
                            }

                            // 風量は給排気で別になる
                            // 値がない場合は、換気量で初期化する
                            if (ductData.Duct.IsSupply)
                            {
                                // A missing supply volume is filled from
                                // VSelectionDrawingViewModel.GetRoundingAirVolume, and the setter
                                // stores it into the row's room connection; exhaust volumes are
                                // filled the same way below.
                                if (!ductinfo.AirVolumeSupply.HasValue)
                                {
                                    ductinfo.AirVolumeSupply = VSelectionDrawingViewModel.GetRoundingAirVolume(addRoom, ductinfo.AirVolumeSupply);
                                }
                            }

                            if (ductData.Duct.IsExhaust)
                            {
                                if (!ductinfo.AirVolumeExhaust.HasValue)
                                {
                                    ductinfo.AirVolumeExhaust = VSelectionDrawingViewModel.GetRoundingAirVolume(addRoom, ductinfo.AirVolumeExhaust);
                                }
                            }

                            // Links a supply row fed from an exhaust duct to the first row of that
                            // exhaust duct, so its volume can follow the exhaust destination.
                            if (ductData.Duct.IsFromExhaust)
                            {
                                ductinfo.ExDuctData = vm.ductGridDataList.FirstOrDefault(d => d.Duct.Uid == ductData.Duct.FromExDuctUid);
                            }

                            rowItemList.Add(ductinfo);
                        }
                    }

                    return rowItemList;
                }
            }

            /// <summary>
            /// 再描画を行います。
            /// </summary>
            public override void Redraw()
            {
                // Both redraw requests rebind the whole view through OnBindReset.
                vm.OnBindReset();
            }

            /// <summary>
            /// 行を再描画。
            /// </summary>
            public override void RedrawRow()
            {
                vm.OnBindReset();
            }

            /// <summary>
            /// 列情報を初期化する。各列クラスのプロパティ名をDictionaryに登録(もしくはAbstractGrid系のコンストラクタで指定）してください。
            /// </summary>
            protected override void InitDic()
            {
                // Each column index is bound to a DuctInfo property by name. The three volume
                // columns use the format ###,##0, so 1234 displays as 1,234.
                var dic = GridColInfo.Dictionary;

                var idType = typeof(DuctInfo);
                dic.Add((int)DuctInfoCols.階, new GridValueColInfo(nameof(DuctInfo.GroupName), idType));
                dic.Add((int)DuctInfoCols.室名, new GridValueColInfo(nameof(DuctInfo.RoomName), idType));
                dic.Add((int)DuctInfoCols.パスダクト, new GridValueColInfo(nameof(DuctInfo.DuctType), idType));
                dic.Add((int)DuctInfoCols.必要換気量, new GridValueColInfo(nameof(DuctInfo.VentilationVolume), idType, "###,##0"));
                dic.Add((int)DuctInfoCols.風量_給気, new GridValueColInfo(nameof(DuctInfo.AirVolumeSupply), idType, "###,##0"));
                dic.Add((int)DuctInfoCols.風量_排気, new GridValueColInfo(nameof(DuctInfo.AirVolumeExhaust), idType, "###,##0"));
                dic.Add((int)DuctInfoCols.室に流入, new GridValueColInfo(nameof(DuctInfo.IsArrow), idType));
                dic.Add((int)DuctInfoCols.給気元, new GridValueColInfo(nameof(DuctInfo.SupplyComment), idType));
                dic.Add((int)DuctInfoCols.排気先, new GridValueColInfo(nameof(DuctInfo.ExhaustComment), idType));
                dic.Add((int)DuctInfoCols.室内へ排気, new GridValueColInfo(nameof(DuctInfo.IsExhaustToRoom), idType));
                dic.Add((int)DuctInfoCols.排気先設定, new GridValueColInfo(nameof(DuctInfo.ExDestButton), idType));
                dic.Add((int)DuctInfoCols.排気先情報, new GridValueColInfo(nameof(DuctInfo.ExDestComment), idType));
            }

            /// <summary>
            /// 「排気先設定」のボタンが押せるかどうか判定する
            /// </summary>
            /// <param name="row"></param>
            /// <returns></returns>
            public bool SetExDestCanExecute(int row)
            {
                // A row with no item leaves the button disabled; otherwise it follows
                // IsExhaustToRoom.
                var exDuctInfo = GetRowItem(row);
                if (exDuctInfo == null)
                {
                    return false;
                }

                return exDuctInfo.IsExhaustToRoom;
            }

            /// <summary>
            /// 「排気先設定」ボタンを押した際の処理
            /// </summary>
            public void SetExDestExecute()
            {
                // Acts on ActiveRow rather than on a row argument.
                var exDuctInfo = GetRowItem(ActiveRow);
                if (exDuctInfo == null)
                {
                    return;
                }

                ShowVExhaustDestinationView(exDuctInfo);
            }
            
            private bool ShowVExhaustDestinationView(DuctInfo exDuctInfo)
            {
                // The dialog receives every grid row, not only the selected one; only a true
                // result triggers a rebind.
                bool result = ViewCommands.ShowVExhaustDestinationView(RowItems, exDuctInfo);
                if (result)
                {
                    vm.OnBindReset();
                    return true;
                }

                return false;
            }

            /// <summary>
            /// 排気先情報の行番号を初期化する
            /// </summary>
            public void ResetExDestIndex()
            {
                // The ordered list is built on the first call only; later calls just renumber it.
                if (exDuctDatas == null)
                {
                    exDuctDatas = new List<DuctGridData>();

                    var exDuctDic = new Dictionary<int, DuctGridData>();
                    // For each room, collects the exhaust ducts whose base connection is in that
                    // room, keyed by position so each position holds at most one entry.
                    foreach (var vRoom in vm.Project.VContainer.Rooms)
                    {
                        // 室に流入している、全ての排気ダクトを確認する
                        exDuctDic.Clear();
                        // Stored ducts with room exhaust on get a null placeholder, so they count
                        // toward numbering even when the grid has no row for them.
                        foreach (var duct in vRoom.VDucts)
                        {
                            // 室内へ排気に関わらず、流入した室UIDが基点以外なら除外
                            if (!duct.IsExhaust || duct.IsNatural || duct.IsPass || !duct.IsRoomExhaustSetting || duct.BaseRoomConnection.Uid != vRoom.Uid)
                            {
                                continue;
                            }

                            // 位置:KEYのDictionaryで登録する
                            exDuctDic[duct.BaseRoomConnection.Position] = null;
                        }

                        // Grid rows for the same room overwrite a placeholder at the same
                        // position, and add exhaust ducts whether or not room exhaust is on.
                        foreach (var item in vm.ductGridDataList.Where(item => item.RoomConnection.Uid == vRoom.Uid))
                        {
                            var duct = item.Duct;
                            if (!duct.IsExhaust || duct.IsNatural || duct.IsPass || (duct.BaseRoomConnection?.Uid != vRoom.Uid))
                            {
                                continue;
                            }

                            // 位置:KEYのDictionaryで重複情報ありなら上書きしておく
                            exDuctDic[item.RoomConnection.Position] = item;
                        }

                        // POSITION順に、排気ダクトをリストに登録する
                        foreach (var duct in exDuctDic.OrderBy(duct => duct.Key))
                        {
                            // Entries are appended room by room in the container's order, and
                            // within a room in ascending position.
                            exDuctDatas.Add(duct.Value);
                        }
                    }
                }

                // NOTE：グリッドにない排気ダクトも行番号に含める
                int exDestIndex = 0;
                // Placeholders take a number without assigning it; grid rows get one only when
                // room exhaust is on and they have destinations. For [placeholder, row A with
                // destinations, row B with none, row C with destinations], A gets 2, B gets
                // nothing and C gets 3.
                foreach (var vRoomDuctData in exDuctDatas)
                {
                    if (vRoomDuctData == null)
                    {
                        exDestIndex++;
                        continue;
                    }

                    var duct = vRoomDuctData.Duct;
                    if (!duct.IsRoomExhaustSetting || !vRoomDuctData.ExhaustDestinations.Any())
                    {
                        continue;
                    }

                    // 行番号に加算
                    duct.ExDestIndex = ++exDestIndex;
                }
            }

            /// <summary>
            /// 推奨風量
            /// </summary>
            /// <param name="vRoom"></param>
            /// <returns></returns>
            private decimal? GetRoundingAirVolume(VRoom vRoom)
            {
                // 室の必要換気量をBuildingInfoの換気量自動設定単位で切り上げて推奨風量を取得
                // 必要換気量がない場合は換気量自動設定値とする

                decimal? recommendationAirVolume = vRoom.NecessaryVentilationVolume;
                // Without a required volume, the auto-setting unit itself is the recommendation.
                if (recommendationAirVolume == null)
                {
                    return vm.Project.BuildingInfo.VentilationAutomaticSetting;
                }
                decimal roommingVent = vm.Project.BuildingInfo.VentilationAutomaticSetting;
                // Rounds the required volume up to the next multiple of the auto-setting unit:
                // with volume 95 and unit 20, 95 / 20 = 4.75, ceiled to 5, giving 100. A volume
                // already on a multiple stays as it is (100 gives 5, giving 100), and a fractional
                // one such as 100.5 gives 120. A unit of zero would throw a DivideByZeroException
                // here.
                recommendationAirVolume = Math.Ceiling(recommendationAirVolume.Value / roommingVent) * roommingVent;

                // 桁数超過は999999とする
                if (recommendationAirVolume > new decimal(999999))
                {
                    // The result is capped at 999999, so 1000020 becomes 999999.
                    recommendationAirVolume = new decimal(999999);
                }

                return recommendationAirVolume;
            }
        }

        /// <summary>
        /// Viewに対するグリッドの行情報。
        /// </summary>
        public class DuctInfo
        {
            /// <summary>
            /// Wraps one DuctGridData; every editable property reads and writes that object or its
            /// Duct and RoomConnection.
            /// </summary>
            public DuctInfo(DuctGridData ductData)
            {
                this.DuctData = ductData;
            }

            public DuctGridData DuctData { get; }

            /// <summary>
            /// Set by RowItems; VentilationVolume and ExDestComment read it.
            /// </summary>
            public VRoom VRoom { get; set; }

            /// <summary>
            /// The row of the exhaust duct feeding this supply duct, or null.
            /// </summary>
            public DuctGridData ExDuctData { get; set; }

            /// <summary>
            /// 階
            /// </summary>
            public string GroupName { get; set; }

            /// <summary>
            /// 室名
            /// </summary>
            public string RoomName { get; set; }

            /// <summary>
            /// ダクトタイプ
            /// </summary>
            public string DuctType
            {
                get
                {
                    if (this.DuctData.Duct.IsPass)
                    {
                        // パス線があれば表示
                        return "〇";
                    }

                    return "-";
                }
            }
            
            /// <summary>
            /// 必要換気量
            /// </summary>
            public decimal? VentilationVolume
            {
                get
                {
                    // Null when VRoom is not set.
                    return VRoom?.NecessaryVentilationVolume;
                }
            }

            /// <summary>
            /// グリッドの風量入力項目（給気）
            /// </summary>
            public decimal? AirVolumeSupply
            {
                get
                {
                    // Exhaust rows show no supply volume.
                    if (!this.DuctData.Duct.IsSupply)
                    {
                        return null;
                    }

                    // 排気先情報の風量を反映する
                    if (ExDuctData != null)
                    {
                        // Reading has a side effect: when the feeding exhaust row names this
                        // supply duct, that destination's volume is first copied into the room
                        // connection, so the exhaust side wins.
                        var exDest = ExDuctData.ExhaustDestinations.FirstOrDefault(ex => ex.SupplyDuctUid == DuctData.Duct.Uid);
                        if (exDest != null)
                        {
                            DuctData.RoomConnection.AirVolume = exDest.AirVolume;
                        }
                    }
                    return this.DuctData.RoomConnection.AirVolume;
                }
                set
                {
                    // Writing updates the room connection and the matching exhaust destination,
                    // keeping both copies equal.
                    this.DuctData.RoomConnection.AirVolume = value;
                    if (ExDuctData != null)
                    {
                        var exDest = ExDuctData.ExhaustDestinations.FirstOrDefault(ex => ex.SupplyDuctUid == DuctData.Duct.Uid);
                        if (exDest != null)
                        {
                            exDest.AirVolume = value;
                        }
                    }
                }
            }

            /// <summary>
            /// グリッドの風量入力項目（排気）
            /// </summary>
            public decimal? AirVolumeExhaust
            {
                get
                {
                    // Supply rows show no exhaust volume. The setter writes regardless, and
                    // IsLocked keeps this cell locked for non-exhaust rows.
                    if (!this.DuctData.Duct.IsExhaust)
                    {
                        return null;
                    }
                    return this.DuctData.RoomConnection.AirVolume;
                }
                set
                {
                    // 風量情報のみ更新
                    this.DuctData.RoomConnection.AirVolume = value;
                }
            }

            /// <summary>
            /// 室に流入
            /// </summary>
            public bool IsArrow
            {
                get
                {
                    // パスのみ設定可能
                    var isArrow = false;
                    // Pass ducts show their stored arrow, other supply ducts always show true, and
                    // non-pass exhaust ducts show false. The setter writes without checks, and
                    // IsLocked locks the column for non-pass rows.
                    if (this.DuctData.Duct.IsPass)
                    {
                        isArrow = this.DuctData.RoomConnection.IsArrow;
                    }

                    // 給気は常にtrue
                    else if (this.DuctData.Duct.IsSupply)
                    {
                        isArrow = true;
                    }
                    return isArrow;
                }
                set
                {
                    this.DuctData.RoomConnection.IsArrow = value;
                }
            }

            /// <summary>
            /// 給気元
            /// </summary>
            public string SupplyComment
            {
                get
                {
                    string retComment = null;
                    // Only the base row of a supply duct shows a comment; a supply duct fed from
                    // exhaust shows the duct's ExDestComment instead of its own comment.
                    if (this.DuctData.Duct.IsSupply && this.DuctData.RoomConnection.IsBase)
                    {
                        retComment = this.DuctData.Duct.Comment;

                        // 排気設定がある場合、以下より給気元を転写する
                        if (this.DuctData.Duct.IsFromExhaust)
                        {
                            // 排気ダクトからの給気は排気先情報を表示
                            retComment = this.DuctData.Duct.ExDestComment;
                        }
                    }
                    return retComment;
                }
                set
                {
                    // Empty input is stored as null; other input goes through
                    // StringUtilities.Substring(value, 0, 20). SupplyComment and ExhaustComment
                    // both write the same Duct.Comment.
                    string newComment = string.IsNullOrEmpty(value) == false ? StringUtilities.Substring(value, 0, 20) : null;
                    this.DuctData.Duct.Comment = newComment;
                }
            }

            /// <summary>
            /// 排気先
            /// </summary>
            public string ExhaustComment
            {
                get
                {
                    string retComment = null;
                    // Only the base row of an exhaust duct shows the comment.
                    if (this.DuctData.Duct.IsExhaust && this.DuctData.RoomConnection.IsBase)
                    {
                        retComment = this.DuctData.Duct.Comment;
                    }
                    return retComment;
                }
                set
                {
                    string newComment = string.IsNullOrEmpty(value) == false ? StringUtilities.Substring(value, 0, 20) : null;
                    this.DuctData.Duct.Comment = newComment;
                }
            }

            /// <summary>
            /// 室内へ排気
            /// </summary>
            public bool IsExhaustToRoom
            {
                get
                {
                    // True only for the base row of an exhaust duct with room exhaust on.
                    return this.DuctData.Duct.IsExhaust && this.DuctData.RoomConnection.IsBase && this.DuctData.Duct.IsRoomExhaustSetting;
                }
                set
                {
                    // 排気のみ、基点のみ設定可能
                    if (this.DuctData.Duct.IsExhaust && this.DuctData.RoomConnection.IsBase)
                    {
                        // Writes from other rows are dropped, so only an exhaust duct's base row
                        // can switch room exhaust.
                        this.DuctData.Duct.IsRoomExhaustSetting = value;
                    }
                }
            }

            /// <summary>
            /// 排気先設定
            /// </summary>
            public object ExDestButton
            {
                get
                {
                    // Always null; InitDic binds the 排気先設定 column to this property.
                    return null;
                }
            }

            /// <summary>
            /// 排気先情報
            /// </summary>
            public string ExDestComment
            {
                get
                {
                    string retComment = null;
                    // Only for exhaust ducts with room exhaust on, and only on the row of the
                    // duct's base room.
                    if (this.DuctData.Duct.IsExhaust && DuctData.Duct.IsRoomExhaustSetting && VRoom.Uid == DuctData.Duct.BaseRoomConnection?.Uid)
                    {
                        var totalRoomAirVolume = GetTotalAirVolumeToRoom();
                        if (totalRoomAirVolume != null)
                        {
                            // Builds "*index: total", then appends "外:" with the part of the
                            // duct's total volume not sent to rooms. With index 2, destinations of
                            // 50 and 30 and connections summing to 100, the text is "*2: 80 外:
                            // 20". With no destinations and 100 it is "外: 100", with the leading
                            // space trimmed. When the totals match, only "*2: 80" remains.
                            retComment = $"*{this.DuctData.Duct.ExDestIndex}: {totalRoomAirVolume.Value}";
                        }

                        // Null connection volumes count as 0.
                        var totalAirVol = this.DuctData.Duct.RoomConnections.Sum(room => room.AirVolume ?? 0);
                        var diffAirVol = totalAirVol - (totalRoomAirVolume ?? 0);
                        if (diffAirVol != 0)
                        {
                            retComment = string.Concat(retComment, $" 外: {diffAirVol}").TrimStart();
                        }
                    }
                    return retComment;
                }
            }

            /// <summary>
            /// 排気先の合計風量
            /// </summary>
            private decimal? GetTotalAirVolumeToRoom()
            {
                // Null or empty destinations give null rather than 0, which drops the *index part
                // in ExDestComment.
                if (ExhaustDestinations == null || !ExhaustDestinations.Any())
                {
                    return null;
                }
                decimal airVolume = default(decimal);
                foreach (var exDest in ExhaustDestinations)
                {
                    // A destination without a volume adds 0.
                    airVolume += exDest.AirVolume ?? decimal.Zero;
                }
                return airVolume;
            }

            /// <summary>
            /// 排気先情報
            /// </summary>
            public IList<ExhaustDestination> ExhaustDestinations
            {
                get
                {
                    // Passes straight through to the row, so edits here are edits to DuctData.
                    return DuctData.ExhaustDestinations;
                }
                set
                {
                    DuctData.ExhaustDestinations = value;
                }
            }
        }

        /// <summary>
        /// セルに色を付けるViewに対する編集グリッド。
        /// </summary>
        public class DuctGridCellView : ICellView
        {
            private readonly DuctSettingViewModel vm;
            private readonly DuctGrid viewModelGrid;

            /// <summary>
            /// コンストラクタ。
            /// </summary>
            public DuctGridCellView(DuctSettingViewModel vm, DuctGrid viewModelGrid)
            {
                this.vm = vm;
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// セルの編集禁止かどうか。
            /// </summary>
            /// <param name="row">行。</param>
            /// <param name="col">列。</param>
            /// <returns>trueで編集禁止。</returns>
            public bool? IsLocked(int row, int col)
            {
                // Returns true to lock and false to unlock. It returns null for columns without a
                // rule here, which includes 室に流入 on pass rows.
                var rowItem = viewModelGrid.GetRowItem(row);

                // パスダクトがない場合は、「室に流入」列は常に編集不可
                if (!rowItem.DuctData.Duct.IsPass && col == (int)DuctGrid.DuctInfoCols.室に流入)
                {
                    // パスダクトがなければ編集不可
                    return true;
                }

                // Looked up from the view model's list for the base, pass and natural checks
                // below.
                var ductGridData = vm.ductGridDataList.FirstOrDefault(value =>
                    value.Duct.Uid == rowItem.DuctData.Duct.Uid && value.RoomConnection.Uid == rowItem.VRoom.Uid);
                switch (col)
                {
                    // 階～必要換気量の列
                    case int i when (i >= 0 && i <= 3):
                        // 全てのオブジェクトについて非活性
                        return true;

                    // 各列ごとの制御で行を限定する必要はなく、rowの引数で判定で問題ない
                    case (int)DuctGrid.DuctInfoCols.風量_給気:
                        return !rowItem.DuctData.Duct.IsSupply; // 給気ダクトの場合はロック解除
                    case (int)DuctGrid.DuctInfoCols.風量_排気:
                        return !rowItem.DuctData.Duct.IsExhaust; // 排気ダクトの場合はロック解除
                    case (int)DuctGrid.DuctInfoCols.給気元:
                        // The supply comment is editable only on the base row of a non-pass supply
                        // duct that is not fed from exhaust. 排気先 is editable likewise for exhaust
                        // ducts without room exhaust.
                        return !(rowItem.DuctData.Duct.IsSupply && ductGridData.RoomConnection.IsBase && !ductGridData.Duct.IsPass && !rowItem.DuctData.Duct.IsFromExhaust);
                    case (int)DuctGrid.DuctInfoCols.排気先:
                        return !(rowItem.DuctData.Duct.IsExhaust && ductGridData.RoomConnection.IsBase && !ductGridData.Duct.IsPass && !rowItem.DuctData.Duct.IsRoomExhaustSetting);
                    case (int)DuctGrid.DuctInfoCols.室内へ排気:
                        // Room exhaust can be toggled only on the base row of a non-pass,
                        // non-natural exhaust duct in a room that is not a child; the settings
                        // button additionally needs room exhaust on.
                        return !(rowItem.DuctData.Duct.IsExhaust && ductGridData.RoomConnection.IsBase && !ductGridData.Duct.IsPass && !ductGridData.Duct.IsNatural && !rowItem.VRoom.IsChild);
                    case (int)DuctGrid.DuctInfoCols.排気先設定:
                        return !(rowItem.DuctData.Duct.IsExhaust && ductGridData.RoomConnection.IsBase && !ductGridData.Duct.IsPass && !ductGridData.Duct.IsNatural && !rowItem.VRoom.IsChild && rowItem.DuctData.Duct.IsRoomExhaustSetting);
                    case (int)DuctGrid.DuctInfoCols.排気先情報:
                        // The destination summary has only a getter, so its column is always
                        // locked.
                        return true;
                    default:
                        return null;
                }
            }

            /// <summary>
            /// 値が表示されているかどうか。
            /// </summary>
            /// <param name="row">行。</param>
            /// <param name="col">列。</param>
            public bool IsValueVisible(int row, int col)
            {
                return true;
            }
        }
        
        /// <summary>
        /// ダクト情報を保持するビュー情報クラス
        /// </summary>
        public class DuctGridData
        {
            /// <summary>
            /// コンストラクタ。
            /// </summary>
            /// <param name="vDuct">初期化するVDuct</param>
            /// <param name="roomConnection">初期化するVRoom接続情報</param>
            public DuctGridData(VDuct vDuct, VDuct.RoomConnection roomConnection)
            {
                // Fills ExhaustDestinations from Project.Current, not from a passed project: one
                // entry per container duct whose Uid is in ConnectDuctUidList, using that duct's
                // first room connection as room and volume.
                this.Duct = vDuct;
                this.RoomConnection = roomConnection;
                this.ExhaustDestinations = new List<ExhaustDestination>();

                if (vDuct.ConnectDuctUidList != null)
                {
                    // Entries follow the container's duct order, not the order of
                    // ConnectDuctUidList; Uids with no matching duct are dropped.
                    var supplyDucts = Project.Current.VContainer.Ducts.Where(duct => vDuct.ConnectDuctUidList.Any(ductUid => ductUid == duct.Uid));
                    foreach (var supply in supplyDucts)
                    {
                        var supplyConnectRoom = supply.RoomConnections.FirstOrDefault();
                        // A linked duct with no room connection yields no destination.
                        if (supplyConnectRoom == null)
                        {
                            continue;
                        }

                        // 接続先の給気ダクトの室を排気先として追加する
                        var exhaustDestination = new ExhaustDestination(supplyConnectRoom.Uid);
                        exhaustDestination.SupplyDuctUid = supply.Uid;
                        exhaustDestination.AirVolume = supplyConnectRoom.AirVolume;
                        this.ExhaustDestinations.Add(exhaustDestination);
                    }
                }
            }

            public VDuct Duct { get; set; }

            /// <summary>
            /// The connection to the room this row belongs to; RowItems finds the room by its Uid.
            /// </summary>
            public VDuct.RoomConnection RoomConnection { get; set; }

            /// <summary>
            /// Room exhaust targets, each tied to a supply duct through SupplyDuctUid.
            /// </summary>
            public IList<ExhaustDestination> ExhaustDestinations { get; set; }

        }

        /// <summary>
        /// 排気先情報を保持するビュー情報クラス
        /// </summary>
        public class ExhaustDestination
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="vRoomUid"></param>
            public ExhaustDestination(Guid vRoomUid)
            {
                // RoomUid is fixed at construction; only the supply duct link and the volume
                // change afterwards.
                this.RoomUid = vRoomUid;
            }

            /// <summary>
            /// 室UID（変更なし可）
            /// </summary>
            public Guid RoomUid { get; private set; }

            /// <summary>
            /// 給気ダクトUID
            /// </summary>
            public Guid SupplyDuctUid { get; set; }

            /// <summary>
            /// 風量
            /// </summary>
            public decimal? AirVolume { get; set; }
        }

        #endregion
    }
}
