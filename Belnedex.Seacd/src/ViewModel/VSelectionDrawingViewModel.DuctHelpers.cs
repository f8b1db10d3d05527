/*
 * Helper methods of the selection-drawing view model decide where ducts can attach to rooms,
 * create and delete ducts, and edit duct air volumes. The connection checks compare the selected
 * rooms with a root room, find the first free vertical level in each room and turn it into a
 * drawing offset for the connection arrows. Deletion updates the shared container in
 * `Project.Current`, and deleting a base (trunk) connection also removes sibling trunk ducts,
 * their systems and the links between exhaust ducts. Natural-ventilation ducts are built first
 * with `CreateNaturalDucts`, then registered with `AddNaturalDucts`. Duct edits made in the dialog
 * are wrapped in one DoRecord record, which is committed or cancelled as a whole.
 */
using Belnedex.DoRecord;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using static Belnedex.Seacd.Logic.VDiagramDrawing;
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.Model.ModelConstants;
using Belnedex.Seacd.View;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Seacd.ViewModel {
	/// <summary>
	/// VSelectionDrawingのビューモデル
	/// </summary>
	public partial class VSelectionDrawingViewModel : ViewModelBase {
		#region プライベートメソッド

		/// <summary>
		/// ダクトの接続可能性判定.
		/// </summary>
		/// <param name="vRoom">接続対象室.</param>
		/// <param name="selectRoomUids">基準室.</param>
		/// <param name="selectDuct">基準側ダクト.</param>
		/// <returns>接続可能有無.</returns>
		private bool CanConnectDucts(VRoom vRoom, HashSet<Guid> selectRoomUids, VDuct selectDuct) {
			// The result starts false and stays false when the selected duct already belongs to
			// this room for the same air section, or when the pass-duct limit is already reached.
			bool profit = false;
			var sameAirSectionDucts = new List<VDuct>(vRoom.VDucts.Where(duct => (duct.AirSectionType == selectDuct.AirSectionType)));

			if (!sameAirSectionDucts.Any(duct => duct.Uid == selectDuct.Uid)) {
				//通常ダクト
				if (!selectDuct.IsPass) {
					// Counts how many same-section connections already point at this room; the
					// room accepts one more only while that count is below its HeightSize, so a
					// room two levels high takes at most two.
					var connectedRooms = sameAirSectionDucts.SelectMany(duct => duct.RoomConnections)
						.Where(room => room.Uid == vRoom.Uid);
					if (connectedRooms.Count() < vRoom.HeightSize) {
						profit = true;
					}
				} else {
					var passDucts = VRoom.GetPassDuctCollection(Project.Current, vRoom);
					//通し換気ダクトがなければ接続可能
					if (!passDucts.Any()) {
						profit = true;
					} else if (passDucts.Count() < maxPassDuctCount) {
						//通し換気ダクト数が規定数に達していないとき
						var selectsConnectedRooms = selectDuct.RoomConnections.Select(room => room.Uid).ToList();
						// The path being checked is the selected duct's rooms plus the rooms being
						// selected. Every existing pass duct must have a different room set to
						// allow the connection.
						selectsConnectedRooms = selectsConnectedRooms.Concat(selectRoomUids).ToList();
						// Assumes the route is new, then clears the flag if any existing pass duct
						// covers the same room set; the loop does not stop early, so a single
						// match is enough to give false.
						profit = true;
						foreach (var dPassDuct in passDucts) {
							var passRooms = dPassDuct.RoomConnections.Select(room => room.Uid).ToList();
							if (!IsUniquePassDuct(passRooms, selectsConnectedRooms)) {
								profit = false;
							}
						}
					}
				}
			}

			return profit;
		}

		/// <summary>
		/// 接続可能になる室のインデックス計算.
		/// </summary>
		/// <param name="vRoom">室.</param>
		/// <param name="airSectionType">系統.</param>
		/// <returns>接続可能の場合のインデックス.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "native")]
		private int GetCanConnectableInRoomIndex(VRoom vRoom, VDuctAirSectionTypes airSectionType) {
			// Returns the first level, counted from 0, that has no duct of this air section,
			// whether the level is empty or only holds other sections; -1 means every level
			// already has one.
			int result = -1;
			for (int index = 0; index < vRoom.HeightSize; index++) {
				var ductList = vRoom.GetVDuctsForRoom(index);
				// index位置にダクト無しの場合は処理対象
				if (ductList.Count() == 0) {
					result = index;
					break;
				} else if (0 < ductList.Count() && 0 == ductList.Where(vDuct => vDuct.AirSectionType == airSectionType).Count()) {
					result = index;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// 接続可能になる室のインデックス計算.<br />
		/// HEX用にダクトの系統を示さない、ダクト未指定の系統で設定されている場合のケースも考慮する.
		/// </summary>
		/// <param name="vRoom">室.</param>
		/// <returns>接続可能の場合のインデックス.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "native")]
		private int GetCanConnectableInRoomIndexForHEX(VRoom vRoom) {
			// Only a completely empty level qualifies here, because without a known air section
			// any existing duct occupies the level; -1 means no empty level exists.
			int result = -1;
			for (int index = 0; index < vRoom.HeightSize; index++) {
				var ductList = vRoom.GetVDuctsForRoom(index);
				// index位置にダクト無しの場合は処理対象
				if (ductList.Count() == 0) {
					result = index;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// ダクトと室の関連性判定.
		/// </summary>
		/// <param name="selectVRooms">選択中の室.</param>
		/// <param name="rootRoomUid">ルート室.</param>
		/// <param name="vDuct">単体ダクト.</param>
		/// <param name="pairDuct">スクエア用ダクト1.</param>
		/// <returns>室の先端が対象ハンドルの場合はTrue.</returns>
		private bool IsConnectionNodeDuctToRooms(IEnumerable<VRoom> selectVRooms, Guid? rootRoomUid, VDuct vDuct, VDuct pairDuct = null) {
			// A missing root uid also gives false, so a true result needs a root that lies outside
			// the selection and ducts that reach none of the selected rooms.
			var profit = true;
			if (!rootRoomUid.HasValue || selectVRooms.Any(vRoom => vRoom.Uid == rootRoomUid)) {
				//ルート室が選択中の室に含まれている場合はNG
				profit = false;
			} else {
				if (profit && vDuct != null) {
					profit = IsConnectionNodeDuctToNodeRooms(selectVRooms, vDuct);
				}

				if (profit && pairDuct != null) {
					profit = IsConnectionNodeDuctToNodeRooms(selectVRooms, pairDuct);
				}
			}

			return profit;
		}

		/// <summary>
		/// ダクトと室の関連性判定.
		/// </summary>
		/// <param name="selectVRooms">選択中の室.</param>
		/// <param name="rootRoomUid">ルート室.</param>
		/// <param name="vDuct">単体ダクト.</param>
		/// <param name="pairDuct">スクエア用ダクト1.</param>
		/// <returns>室の先端が対象ハンドルの場合はTrue.</returns>
		private bool IsConnectionNodeDuctToRootRoom(IEnumerable<VRoom> selectVRooms, Guid? rootRoomUid, VDuct vDuct, VDuct pairDuct = null) {
			// This is the opposite root rule: the root room must be among the selected rooms, and
			// neither duct may be a branch (BranchIndex above 0).
			var profit = true;
			if (!rootRoomUid.HasValue || !selectVRooms.Any(vRoom => vRoom.Uid == rootRoomUid.Value)) {
				//ルート室が選択中の室に含まれていない場合はNG
				profit = false;
			} else {
				if (vDuct != null && 0 < vDuct.BranchIndex) {
					profit = false;
				}

				if (profit && pairDuct != null && 0 < pairDuct.BranchIndex) {
					profit = false;
				}
			}

			return profit;
		}

		/// <summary>
		/// ダクトと室の関連性判定.
		/// </summary>
		/// <param name="selectVRooms">選択中の室.</param>
		/// <param name="vDuct">ダクト.</param>
		/// <returns>室の先端が対象ハンドルの場合はTrue.</returns>
		private bool IsConnectionNodeDuctToNodeRooms(IEnumerable<VRoom> selectVRooms, VDuct vDuct) {
			// False as soon as any selected room appears in the duct's room connections, which
			// keeps a duct from reconnecting to a room it already reaches.
			var profit = true;

			//選択中の室に対象のダクトの接続室が含まれている場合はNG
			if (selectVRooms.Any(vRoom => vDuct.RoomConnections.Any(roomConnection => roomConnection.Uid == vRoom.Uid))) {
				profit = false;
			}
			return profit;
		}

		/// <summary>
		/// スクエアのダクトアローの作成につかうインデックス取得.
		/// </summary>
		/// <param name="selectVRooms">選択中の室.</param>
		/// <param name="rootRoomUid">ルート室.</param>
		/// <param name="nodeRoomUid">ノード室.</param>
		/// <param name="airSectionType">系統.</param>
		/// <returns>室とインデックスのディクショナリ.</returns>
		private Dictionary<Guid, int> GetViewFrontNodeDuctIndex(HashSet<VRoom> selectVRooms, Guid? rootRoomUid, IEnumerable<Guid> nodeRoomUid, VDuctAirSectionTypes airSectionType) {
			// Maps each selected room, other than the root and any already-connected node room, to
			// the level where a new arrow can attach; rooms with no free level are left out, and
			// no root gives an empty map.
			var result = new Dictionary<Guid, int>();
			if (rootRoomUid.HasValue) {
				foreach (var roomArrowdata in selectVRooms) {
					if (roomArrowdata.Uid != rootRoomUid) {
						if (nodeRoomUid == null || !nodeRoomUid.Contains(roomArrowdata.Uid)) {
							int roomIndex = -1;
							// 風量タイプ未定の場合はHEXで決定
							if (airSectionType == VDuctAirSectionTypes.None) {
								// With no air section given, only fully empty levels are offered.
								roomIndex = this.GetCanConnectableInRoomIndexForHEX(roomArrowdata);
							} else {
								roomIndex = this.GetCanConnectableInRoomIndex(roomArrowdata, airSectionType);
							}

							if (0 <= roomIndex) {
								result.Add(roomArrowdata.Uid, roomIndex);
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// 接続Nodeのインデックス計算.
		/// </summary>
		/// <param name="arrowIndexDic">インデックスDic.</param>
		/// <returns>アローインデックスセット.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "native")]
		private HashSet<double> CalcConnectRoomIndex(Dictionary<Guid, int> arrowIndexDic) {
			// Converts each room/level pair into a vertical offset with 16 units per level: rooms
			// after this one in the container add their full height, then the level is counted
			// from the room's bottom, plus 8 to reach its midpoint.
			var result = new HashSet<double>();
			foreach (var roomArrowdata in arrowIndexDic.Keys) {
				double roomIndex = -1;
				//想定外ケーストラップ
				var arrowData = Project.Current.VContainer.Rooms.TryItem(roomArrowdata);
				if (arrowData != null) {
					var rooms = Project.Current.VContainer.Rooms;
					var index = rooms.IndexOf(arrowData);
					// Example: with rooms A (height 2), B (height 1) and C (height 3), and B at
					// level 0, C gives 3 * 16 = 48, then (1 - 0 - 1) * 16 + 8 = 8 is added, giving
					// 56.
					var beforeRoomHeightSum = rooms.Skip(index + 1).Sum(room => room.HeightSize) * 16;
					roomIndex = beforeRoomHeightSum + ((arrowData.HeightSize - arrowIndexDic[roomArrowdata] - 1) * 16) + 8;
				}

				// A room uid the container does not hold adds -1, and equal offsets merge into one
				// entry of the set.
				result.Add(roomIndex);
			}

			return result;
		}

		/// <summary>
		/// 接続可能なnodeダクトを取得.
		/// </summary>
		/// <param name="connectRoomUids">ハンドルのUid.</param>
		/// <param name="connectDucts">接続ダクト.</param>
		/// <returns>室とインデックスのディクショナリ.</returns>
		private Dictionary<Guid, int> GetCanConnectionNodeDuct(List<Guid> connectRoomUids, VDuct connectDucts) {
			// boundIndex is only reassigned for ordinary ducts, so every room accepted for a pass
			// duct is mapped to level 0.
			var boundIndex = 0;
			var result = new Dictionary<Guid, int>();
			if (connectDucts != null) {
				foreach (var roomUid in connectRoomUids) {
					// The indexer is used directly here, unlike the TryItem lookups elsewhere, and
					// Dictionary.Add throws if connectRoomUids lists the same room twice.
					var connectionRoom = Project.Current.VContainer.Rooms[roomUid];
					//適正判定の追加
					if (!connectDucts.IsPass) {
						boundIndex = this.GetCanConnectableInRoomIndex(connectionRoom, connectDucts.AirSectionType);
						if (0 <= boundIndex) {
							result.Add(connectionRoom.Uid, boundIndex);
						}
					} else {
						var passDucts = VRoom.GetPassDuctCollection(Project.Current, connectionRoom);
						//通し換気が既定数以内なら接続可能
						if (passDucts.Count() < maxPassDuctCount) {
							result.Add(connectionRoom.Uid, boundIndex);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// ダクトタグ選択によるダクトの削除
		/// </summary>
		/// <param name="ductTagInfo">DuctInfoTag</param>
		/// <remarks>注意： 削除対象となるダクトにひもづくVDuctSystemが削除されることになる。</remarks>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "native")]
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "native")]
		private void DeleteDucts(DuctInfoTag ductTagInfo) {
			// Without a matching duct, or a connection from that duct to the tagged room, nothing
			// is changed.
			VContainer container = Project.Current.VContainer;

			//削除対象のダクトを特定する
			VDuct deleteDuct = container.Ducts.TryItem(ductTagInfo.DuctUid);

			if (deleteDuct != null) {
				//削除ダクトの室との接続を取得する
				VDuct.RoomConnection roomConnection = deleteDuct.RoomConnections.TryItem(ductTagInfo.RoomUid);

				if (roomConnection != null) {
					//幹線ダクトであれば、関連する幹線ダクトも削除する。
					if (roomConnection.IsBase) {
						//削除対象のroomConnection.RoomUidと合致するroomConnectionを所有する幹線ダクトを検索
						var targetDucts = new HashSet<VDuct>(container.Ducts.Where(duct => duct.AirSectionType == deleteDuct.AirSectionType && duct.RoomConnections.Any(room => room.IsBase && room.Uid == ductTagInfo.RoomUid && room.Position == roomConnection.Position)));

						foreach (var relationDuct in targetDucts) {
							//幹線ダクトに接続する設備システムを削除する
							var vsystems = new HashSet<VSystem>(container.Systems.Where(system =>
								system.SupplyDuctUid == relationDuct.Uid || system.ExhaustDuctUid == relationDuct.Uid));
							foreach (var vsystem in vsystems) {
								DeleteVSystemAndNoneVSystemDuct(vsystem);
							}

							vsystems.Clear();

							if (relationDuct != null) {
								//接続先ダクトを削除
								if (relationDuct.IsExhaust) {
									// An exhaust trunk also removes, by uid, every duct listed as
									// connected to it.
									foreach (var item in relationDuct.ConnectDuctUidList) {
										container.Ducts.Remove(item);
									}
								}

								//FromExDuctUidに指定されているダクトのConnectDuctUidListから除く
								if (relationDuct.IsFromExhaust) {
									// A duct fed from an exhaust duct is unlinked from that
									// source's ConnectDuctUidList so no dangling uid remains.
									var removeDuct = container.Ducts.FirstOrDefault(duct => duct.Uid == relationDuct.FromExDuctUid);
									if (removeDuct != null) {
										removeDuct.ConnectDuctUidList.Remove(relationDuct.Uid);
									}
								}

								container.Ducts.Remove(relationDuct);
							}
						}

						targetDucts.Clear();
					}
					//分岐ダクトの処理
					else if (deleteDuct.BranchIndex > 0) {
						DeleteBranchDuct(deleteDuct, ductTagInfo.RoomUid);
					}
					//通常ダクトの処理
					//通し換気でない、または3室以上繋がれていたら、室との接続を削除する
					else if (!deleteDuct.IsPass || deleteDuct.RoomConnections.Count > 2) {
						VDuct.RoomConnection deleteroomConnction = deleteDuct.RoomConnections.TryItem(ductTagInfo.RoomUid);
						if (deleteroomConnction != null) {
							deleteDuct.RoomConnections.Remove(deleteroomConnction);
						}
					} else {
						container.Ducts.Remove(deleteDuct);
					}
				}
			}
		}

		/// <summary>
		/// ユニット位置が重なるSystem取得
		/// </summary>
		/// <param name="system">比較対象のシステム</param>
		/// <returns>システム</returns>
		private VSystem GetDuplicatePositionSystem(VSystem system) {
			// Looks through the other systems recorded for the same room and returns the first
			// that uses the same duct at the same position; null means no clash or no room entry.
			var vRoom = Project.Current.ApplianceContainer.RoomApps.TryItem(system.RoomUid);

			if (vRoom != null && vRoom.Infos.Any(info => info.VSystemUid.HasValue && info.VSystemUid != system.Uid)) {
				var otherSystems = vRoom.Infos.Where(info => info.VSystemUid.HasValue && info.VSystemUid != system.Uid).Select(info => info.VSystem);

				foreach (var item in otherSystems) {
					foreach (var pos in item.DuctPositionList) {
						if (system.DuctPositionList.Any(item2 => item2.Duct.Uid == pos.Duct.Uid && item2.Position == pos.Position)) {
							return item;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// デフォルトの風量系統を取得.
		/// </summary>
		/// <param name="ventilationType">居室種別.</param>
		/// <returns>風量系統間.</returns>
		private VDuctAirSectionTypes GetNaturalDuctAirSectionType(VentilationTypes ventilationType) {
			// 二種 gets an exhaust (排気) duct and 三種 a supply (給気) duct; 一種 and any other type get
			// None, which CreateNaturalDucts skips.
			switch (ventilationType) {
				case VentilationTypes.二種:
					return VDuctAirSectionTypes.排気;
				case VentilationTypes.三種:
					return VDuctAirSectionTypes.給気;
				case VentilationTypes.一種:
				default:
					return VDuctAirSectionTypes.None;
			}
		}

		/// <summary>
		/// 自然吸排気するためのダクト作成.
		/// </summary>
		/// <param name="roomUid">ダクトに紐づく室UID.</param>
		/// <param name="roomIndex">ダクトに紐づく室の階層.</param>
		/// <param name="airSectionType">系統.</param>
		/// <returns>ダクト.</returns>
		private VDuct CreateNaturalDuct(Guid roomUid, int roomIndex, VDuctAirSectionTypes airSectionType) {
			// The room uid and level go into the cursor info with a 0.0 third argument, so the
			// duct is built the same way as a duct placed with the cursor, and then marked 自然.
			RoomInfoOnCursor vRoomInfo = new RoomInfoOnCursor(roomUid, roomIndex, 0.0);
			VDuct vDuct = this.CreateWorkDuctForCursorLocation(airSectionType, vRoomInfo);
			vDuct.SpecificType = VDuctSpecificTypes.自然;
			return vDuct;
		}

		/// <summary>
		/// 自然吸排気するためのダクト一括作成.
		/// </summary>
		/// <param name="vRooms">自動作成対象室.</param>
		/// <param name="airSectionType">系統.</param>
		/// <returns>ダクト.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "native")]
		private IReadOnlyList<VDuct> CreateNaturalDucts(IList<VRoom> vRooms, VDuctAirSectionTypes airSectionType) {
			// An explicit air section applies to every room; None means each room's ventilation
			// type chooses it, and rooms that map to None are skipped.
			HashSet<VDuct> result = new HashSet<VDuct>();
			foreach (var vRoom in vRooms) {
				VDuctAirSectionTypes roomAirSectionType = airSectionType;
				if (roomAirSectionType == VDuctAirSectionTypes.None) {
					roomAirSectionType = this.GetNaturalDuctAirSectionType(vRoom.Room.Ventilation.VentilationType);
					if (roomAirSectionType == VDuctAirSectionTypes.None) {
						continue;
					}
				}

				// A room is skipped if every level already has a duct of that section or if it
				// already has a natural duct of that section.
				if (vRoom.VDucts.Count(duct => duct.AirSectionType == roomAirSectionType) != vRoom.HeightSize &&
					!VRoom.GetNaturalDuctCollection(Project.Current, vRoom).Any(duct => duct.AirSectionType == roomAirSectionType)) {
					int indexNo = GetCanConnectableInRoomIndex(vRoom, roomAirSectionType);
					if (0 <= indexNo) {
						VDuct vDuct = CreateNaturalDuct(vRoom.Uid, indexNo, roomAirSectionType);
						// The new duct is only returned when neither its uid nor the duct object
						// is already in the project container.
						if (!Project.Current.VContainer.Ducts.Contains(vDuct.Uid)) {
							if (!Project.Current.VContainer.Ducts.Contains(vDuct)) {
								result.Add(vDuct);
							} else {
								result.Remove(vDuct);
							}
						}
					}
				}
			}

			// The list follows the set's enumeration order.
			var sortedResult = result.ToList();
			return sortedResult;
		}

		/// <summary>
		/// 自然吸排気するためのダクトを追加します.
		/// </summary>
		/// <param name="ducts">ダクト配列.</param>
		private void AddNaturalDucts(IReadOnlyList<VDuct> ducts) {
			// The first pass fills each connection's air volume from the room's necessary volume,
			// unless a volume is already set; the second pass adds the ducts to the container.
			foreach (var vDuct in ducts) {
				// ダクトの接続室に対して必要風量を付与する
				foreach (var roomCon in vDuct.RoomConnections) {
					var roomInfo = Project.Current.VContainer.Rooms.TryItem(roomCon.Uid);
					roomCon.AirVolume = GetRoundingAirVolume(roomInfo, roomCon.AirVolume);
				}
			}
			foreach (var vDuct in ducts) {
				var exDuct = Project.Current.VContainer.Ducts;
				if (!exDuct.Contains(vDuct)) {
					exDuct.Add(vDuct);
				}

				// 塞ぎ板指定に合わせてアフタータグフラグを修正
				SetAddedDuctToFillAfterTag(vDuct.Uid, vDuct.RoomConnections.FirstOrDefault(room => room.IsBase).Uid);
			}
		}
		#endregion

		/// <summary>
		/// 換気量の算出
		/// </summary>
		/// <param name="vRoom">対象となる室</param>
		/// <param name="airVolume">掃出し風量</param>
		/// <returns>丸められたNullableな掃出し風量</returns>
		public static decimal? GetRoundingAirVolume(VRoom vRoom, decimal? airVolume) {
			// The result is null when the room has no necessary volume, even if an air volume was
			// passed in; a volume that is already set is returned unchanged.
			decimal? returnRoundingAirVolume = null;
			if (vRoom.NecessaryVentilationVolume != null) {
				if (airVolume == null) {
					decimal airAutoSetting = Project.Current.BuildingInfo.VentilationAutomaticSetting;
					// Rounds up to the next multiple of the setting: with a setting of 10 and a
					// necessary volume of 23, 23 / 10 = 2.3, ceiled to 3, gives 30. An exact
					// multiple such as 20 stays 20, and a fractional volume such as 20.5 gives 30.
					// A setting of zero makes the division throw.
					returnRoundingAirVolume = Math.Ceiling((decimal)vRoom.NecessaryVentilationVolume / airAutoSetting) * airAutoSetting;

					// Results above 999999 are capped at 999999.
					if (returnRoundingAirVolume > 999999) {
						returnRoundingAirVolume = 999999;
					}
				} else {
					returnRoundingAirVolume = airVolume;
				}
			}

			return returnRoundingAirVolume;
		}

		/// <summary>
		/// 通し換気のルートチェック
		/// </summary>
		/// <param name="roomConnections">接続中の室</param>
		/// <param name="checkRooms">選択中の室</param>
		/// <returns>ルートが同一の場合はFalse</returns>
		private bool IsUniquePassDuct(List<Guid> roomConnections, List<Guid> checkRooms) {
			// Routes count as the same when the lists are the same length and every checked room
			// is in the existing route: [A, B] against [B, A] gives false, [A, B] against [A, C]
			// or [A, B, C] gives true, and [A, B] against [A, A] gives false.
			bool result = false;
			if (roomConnections.Count == checkRooms.Count) {
				foreach (var item in checkRooms) {
					if (!roomConnections.Contains(item)) {
						result = true;
						break;
					}
				}
			} else {
				result = true;
			}

			return result;
		}

		/// <summary>
		/// 指定のダクト情報でダクト編集ダイアログを開きます。
		/// </summary>
		/// <param name="ducts">ダクト情報.</param>
		/// <param name="functionName">DoRecord記録名.</param>
		/// <returns>データ更新が伴って処理終了ならTrue.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "native")]
		private bool ShowDuctEditDialogView(IReadOnlyList<VDuct> ducts, string functionName) {
			// ダクトのデータ構造をグリッド表示用に変換
			var gridDatas = this.CreateDuctViewDialogData(ducts);

			// スペック変更のDoRecord記録開始
			var doRecord = Project.Current.DoRecordServer.BeginRecord(functionName);

			// The record is opened before the dialog so the data update, the tag fix and
			// Project.Update all fall inside one undoable step; a cancelled dialog discards the
			// record.
			if (ViewCommands.ShowDuctEditDialogView(gridDatas)) {
				DuctSettingViewModel.UpdateDuctData(Project.Current, gridDatas);

				// 塞ぎ板指定に合わせてアフタータグフラグを修正
				SetAddedDuctToFillAfterTags(gridDatas);

				Project.Current.Update();

				Project.Current.DoRecordServer.EndRecord(doRecord);

				// Bindings are reset only after the record ends, so the view shows the committed
				// data.
				this.OnBindReset();

				return true;
			} else {
				Project.Current.DoRecordServer.CancelRecord(doRecord, false);
				return false;
			}
		}

		/// <summary>
		/// Opens the duct editor and, only if the user saved changes and the re-selection command
		/// can run, asks whether to re-select the appliances; the command runs only on a Yes
		/// answer.
		/// </summary>
		private void ShowDuctEditDialogViewAndCheckAirVolume(IReadOnlyList<VDuct> ducts) {
			// ダクト編集
			if (!this.ShowDuctEditDialogView(ducts, "換気選定: 風量の設定")) {
				return;
			}

			// 換気機器再選定確認
			if (!ViewCommands.VApplianceReSelection.CanExecute(null)) {
				return;
			}
			var result = this.Messenger.Send(new MessengerMessage(
				"設計風量を下回る換気機器が選定されています。\n\n換気機器の再選定を行いますか?",
				"換気機器選定",
				MessageBoxButton.YesNo,
				MessageBoxImage.Information));
			if (result != MessageBoxResult.Yes) {
				return;
			}

			ViewCommands.VApplianceReSelection.Execute(null);
		}
	}
}
