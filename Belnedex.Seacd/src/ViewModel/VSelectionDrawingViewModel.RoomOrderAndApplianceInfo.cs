/*
 * Works out which ventilation systems and appliances the user's current selection covers, and
 * moves selected rooms one step in the shared room list. The selection is built in
 * GetSelectedVsystemList from selected diagram shapes and connected ducts, then filtered per room
 * and duct direction. The appliance getters map those systems to appliance records, and the drop
 * getter builds a new record for a drag target. The move methods edit
 * Project.Current.VContainer.Rooms in place and tag each moved room through
 * SetAddObjectToFillAfterTags.
 */
namespace Belnedex.Seacd.ViewModel {
	using System;
	using System.Linq;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Media.TextFormatting;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Collections.Generic;
	using Belnedex;
	using Belnedex.Seacd.Model;
	using Belnedex.Seacd.Logic;
	using Belnedex.Seacd.ViewModel;
	using Belnedex.DrawingObjects;
	using SdoPoint = System.Windows.Point;
	using SdoRect = System.Windows.Rect;
	using Belnedex.DoRecord;
	using System.Windows.Forms;
	using System.Drawing;

	public partial class VSelectionDrawingViewModel : ViewModelBase {

		#region 部屋選択時背面・前面配置

		/// <summary>
		/// Collects every room whose RoomUid is in the set, keyed with its current list index so
		/// each room is tagged and moved once even if several uids match it.
		/// </summary>
		private void MoveFrontForRoom(HashSet<Guid> roomUids) {
			var rooms = Project.Current.VContainer.Rooms;

			Dictionary<VRoom, int> tmpMoveVRooms = new Dictionary<VRoom, int>();
			foreach (var roomUid in roomUids) {
				var roomList = rooms.Where(room => room.RoomUid == roomUid);


				foreach (var info in roomList) {
					if (tmpMoveVRooms.Keys.Contains(info) == false) {
						var index = rooms.IndexOf(info);
						tmpMoveVRooms.Add(info, index);
						this.SetAddObjectToFillAfterTags(info);
					}
				}
			}

			// Processing in ascending index order keeps the selected rooms' relative order: with
			// selected rooms at 3 and 4, room 3 moves to 2 first, then room 4 moves to 3.
			var selectOrderdVRoomUids = tmpMoveVRooms.OrderBy(value => value.Value).Select(value => value.Key);
			foreach (var selectedVRoom in selectOrderdVRoomUids) {
				int selectVRoomIndex = rooms.IndexOf(selectedVRoom);
				var upIndex = 1;
				if (selectVRoomIndex - upIndex < 0) {
					continue;
				}

				//上ルームがある場合は隣接ルームの最後まで
				var nextVRoom = rooms[selectVRoomIndex - upIndex];
				// A negative ChildCount on the room above makes the move also skip the largest
				// ChildCount among rooms whose Uid equals that room's RoomUid; for example, from
				// index 5 with that count 2, upIndex becomes 3 and the room lands at 2.
				if (nextVRoom.ChildCount < 0) {
					var lastChildRoom = rooms.Where(room => room.Uid == nextVRoom.RoomUid).OrderByDescending(room => room.ChildCount).FirstOrDefault();
					upIndex += lastChildRoom.ChildCount;
				}

				// Removal happens above the target index, so the insert position is not shifted by
				// it.
				rooms.RemoveAt(selectVRoomIndex);
				rooms.Insert(selectVRoomIndex - upIndex, selectedVRoom);
			}
		}
		/// <summary>
		/// Mirror of MoveFrontForRoom that moves each matched room one step toward the end of the
		/// list.
		/// </summary>
		private void MoveBackForRoom(HashSet<Guid> roomUids) {
			var rooms = Project.Current.VContainer.Rooms;

			Dictionary<VRoom, int> tmpMoveVRooms = new Dictionary<VRoom, int>();
			foreach (var roomUid in roomUids) {
				var roomList = rooms.Where(room => room.RoomUid == roomUid);


				foreach (var info in roomList) {
					if (tmpMoveVRooms.Keys.Contains(info) == false) {
						var index = rooms.IndexOf(info);
						tmpMoveVRooms.Add(info, index);
						this.SetAddObjectToFillAfterTags(info);
					}
				}
			}
			// Descending order keeps the selected rooms' relative order, the reverse of the front
			// move.
			var selectOrderdVRoomUids = tmpMoveVRooms.OrderByDescending(value => value.Value).Select(value => value.Key);
			foreach (var selectedVRoom in selectOrderdVRoomUids) {
				int selectVRoomIndex = rooms.IndexOf(selectedVRoom);
				var downIndex = 1;
				if (selectVRoomIndex + downIndex >= rooms.Count) {
					continue;
				}

				//下ルームがある場合は隣接ルームの最後まで
				var nextVRoom = rooms[selectVRoomIndex + downIndex];
				// When the next room has children, the room also jumps past them: at index 2 with
				// the next room's ChildCount 2, downIndex is 3, and after RemoveAt(2) shifts the
				// rest up, Insert(5) places it after the next room and its two children.
				if (nextVRoom.ChildCount > 0) {
					downIndex += nextVRoom.ChildCount;
				}

				rooms.RemoveAt(selectVRoomIndex);
				rooms.Insert(selectVRoomIndex + downIndex, selectedVRoom);
			}
		}
		#endregion

		/// <summary>切り取りして貼り付けた機器情報を作成</summary>
		public VAppChangeViewModel.VApplianceInfo GetDropedVApplianceInfo(ApplianceSelectionInfo selectionInfo) {
			//ドラッグしてる時の仮選択から選ばれたルーム
			var vRoom = Project.Current.VContainer.Rooms.TryItem((Guid)this.dragRoomInfo.RoomUid);
			// A heat-exchanger group always gets the combined supply-and-exhaust section;
			// otherwise the dragged duct's supply or exhaust type is mapped across, and any other
			// drag type leaves None.
			var airSectionType = ModelConstants.VSystemAirSectionTypes.None;
			if (selectionInfo.Group.IsHEX) {
				airSectionType = ModelConstants.VSystemAirSectionTypes.給排気;
			} else if (this.dragAirSectionType == ModelConstants.VDuctAirSectionTypes.給気) {
				airSectionType = ModelConstants.VSystemAirSectionTypes.給気;
			} else if (this.dragAirSectionType == ModelConstants.VDuctAirSectionTypes.排気) {
				airSectionType = ModelConstants.VSystemAirSectionTypes.排気;
			}

			// dragRoomInfo.RoomUid must hold a value, since the cast above throws on null; the
			// floor of that room feeds both the generated number and its prefix.
			var roomAppInfo = ApplianceSelectionLogic.FanApplianceInfoSelection(selectionInfo, null, Project.Current.BuildingInfo.PowerSupplyFrequency);
			var floor = vRoom.Room.Floor;
			roomAppInfo.Number = RoomApplianceInfo.GetVAppInfoNumber(selectionInfo.Group.CategoryCode, airSectionType, floor);
			roomAppInfo.PreNumber = floor.Name;

			var vApplianceInfo = new VAppChangeViewModel.VApplianceInfo(vRoom, roomAppInfo, selectionInfo) { AirSectionType = airSectionType };
			// The new appliance is placed by room only, with no floor location.
			vApplianceInfo.ApplianceLocationFloorUid = null;
			vApplianceInfo.ApplianceLocationRoomUid = vRoom.RoomUid;
			return vApplianceInfo;
		}

		/// <summary>機器再探しで選択された情報を抜粋作成</summary>
		/// <returns></returns>
		public IReadOnlyList<VAppChangeViewModel.VApplianceInfo> GetSelectedVApplianceInfoList() {
			// Each system is matched to its appliance through the room appliance entry whose
			// VSystemUid equals the system Uid.
			var vSystems = this.GetSelectedVsystemList();

			var vApplianceInfoList = new List<VAppChangeViewModel.VApplianceInfo>();
			foreach (var system in vSystems) {
				var vRoom = Project.Current.VContainer.Rooms.TryItem(system.RoomUid);
				var roomAppliance = Project.Current.ApplianceContainer.RoomApps.TryItem(system.RoomUid);
				var appInfo = roomAppliance?.Infos.FirstOrDefault(info => info.VSystemUid == system.Uid)?.ApplianceInfo;
				// An appliance shared by several systems is added once, carrying the air section
				// of the first system that reached it.
				if (appInfo != null && !vApplianceInfoList.Any(item => item.ApplianceInfoUid == appInfo.Uid)) {
					var vApplianceInfo = new VAppChangeViewModel.VApplianceInfo(vRoom, appInfo, appInfo.SelectionInfo) { AirSectionType = system.AirSectionType };
					vApplianceInfoList.Add(vApplianceInfo);
				}
			}

			return vApplianceInfoList;
		}

		/// <summary>機器再探しで選択された情報を抜粋作成</summary>
		/// <returns></returns>
		public IReadOnlyList<VAppChangeViewModel.VApplianceInfo> GetReSelectionVApplianceInfoList() {
			// Lists every V appliance in every room whose rated air volume is below the design
			// volume for its system's section.
			var vApplianceInfoList = new List<VAppChangeViewModel.VApplianceInfo>();
			foreach (var vRoom in Project.Current.VContainer.Rooms) {
				var roomAppliance = Project.Current.ApplianceContainer.RoomApps.TryItem(vRoom.Uid);
				if (roomAppliance == null) {
					continue;
				}

				var roomAppInfos = RoomAppliance.GetOrderedVRoomApplianceInfoList(Project.Current, roomAppliance);
				foreach (var roomAppInfo in roomAppInfos.Where(info => info.IsVAppliance)) {
					var appVolume = roomAppInfo.ApplianceInfo.Spec.GetAirVolume(roomAppInfo.VSystem.AirSectionType);
					var roomVolume = roomAppInfo.ApplianceInfo.Spec.GetDesigningAirVolume(roomAppInfo.VSystem.AirSectionType);
					// Missing volumes count as zero: a null rated volume against a design volume
					// of 120 is included, while two nulls compare 0 < 0 and are skipped.
					if (appVolume.GetValueOrDefault() < roomVolume.GetValueOrDefault()) {
						var vApplianceInfo = new VAppChangeViewModel.VApplianceInfo(vRoom, roomAppInfo.ApplianceInfo, roomAppInfo.ApplianceInfo.SelectionInfo) { AirSectionType = roomAppInfo.VSystem.AirSectionType };
						vApplianceInfoList.Add(vApplianceInfo);
					}
				}
			}

			return vApplianceInfoList;
		}

        private static readonly int minPassDuctRoomsCount = 2;
        private static readonly int maxPassDuctCount = 2;

		public IEnumerable<VSystem> GetSelectedVsystemList() {
			var tmpSystems = new HashSet<VSystem>();

			//Resolve to DATサポートページ：「Ｖ－Ｃａｄで選択した範囲を抜き出す」
			var shapeSelectedVSystems = this.ActivePageInfo.SelectedShapes.Where(sp => sp.Tag is VDiagramDrawing.SystemInfoTag).Select(sp => ((VDiagramDrawing.SystemInfoTag)sp.Tag).VSystem);
			foreach (var vSystem in shapeSelectedVSystems) {
				tmpSystems.Add(vSystem);
			}

			//リンクしてるV系統取得
			var ducts = this.GetDuctViewDialogData();

			//ダクト単位で繋がっているのを探す
			foreach (var vDuct in ducts) {
				// The project's own duct with the dialog duct's Uid is passed along with each
				// connected room's Uid to find the systems joined through it.
				var tmpVDuct = Project.Current.VContainer.Ducts.TryItem(vDuct.Uid);
				foreach (var room in vDuct.RoomConnections) {
					var vSystems = VContainer.GetVSystems(Project.Current, room.Uid, tmpVDuct);
					foreach (var vSystem in vSystems) {
						tmpSystems.Add(vSystem);
					}
				}
			}

			//透過ルームの対象となるV系統を追加
			var candidateSystems = new HashSet<VSystem>(tmpSystems);

			tmpSystems.Clear();
			//単独ルームを取得する
			var vseRooms = Project.Current.VContainer.Rooms.Where(room => room.DaipPatternType != ModelConstants.VDaipPatternTypes.直下透過相対換気ルーム && room.DaipPatternType != ModelConstants.VDaipPatternTypes.上方透過相対換気ルーム);
			foreach (var vRoom in vseRooms) {
				var currentSystems = candidateSystems.Where(system => system.RoomUid == vRoom.RoomUid);

				//各ルームの頭から系統取得（１ブロックだけとは限らない）
				for (int i = 0; i < vRoom.HeightSize; i++) {
					var vDuctsForRoom = vRoom.GetVDuctsForRoom(i);

					foreach (var duct in vDuctsForRoom) {
						if (duct.IsSupply == true) {
							//先頭の系統取得して、反対のやつも取得したいので降順にしておく 　 給気開口数の大きい順
							foreach (var vSystem in currentSystems.Where(system => this.IsValid(system, true)).OrderByDescending(sortKey => sortKey.OpeningCount)) {
								tmpSystems.Add(vSystem);
							}
						} else if (duct.IsExhaust) {
							//反対のやつも取りたいので、回収ファン用系統の昇順にしておく
							foreach (var vSystem in currentSystems.Where(system => this.IsValid(system, false)).OrderBy(sortKey => sortKey.CollectionFanSectionSortKey)) {
								tmpSystems.Add(vSystem);
							}
						}
					}
				}
			}
			return tmpSystems;
		}

		/// <summary>
		/// 系統が給気側（isSupply = true）または排気側の系統かどうか
		/// </summary>
		private bool IsValid(VSystem vSystem, bool isSupply) {
			return isSupply ? vSystem.IsSupply : vSystem.IsExhaust;
		}

		/// <summary>
		/// Same lookup as GetSelectedVApplianceInfoList but without de-duplication, so an appliance
		/// linked to several selected systems appears once per system.
		/// </summary>
		public List<ApplianceInfo> GetApplianceInfos() {
			var vSystems = this.GetSelectedVsystemList();

			var vApplianceInfoList = new List<ApplianceInfo>();
			foreach (var system in vSystems) {
				var vRoom = Project.Current.VContainer.Rooms.TryItem(system.RoomUid);
				var roomAppliance = Project.Current.ApplianceContainer.RoomApps.TryItem(system.RoomUid);
				var appInfo = roomAppliance?.Infos.FirstOrDefault(info => info.VSystemUid == system.Uid)?.ApplianceInfo;
				if (appInfo != null) {
					vApplianceInfoList.Add(appInfo);
				}
			}

			return vApplianceInfoList;
		}
	}
}
