/*
 * Links rooms to ventilation systems through VDesignRoom entries and spreads each room's designing
 * ventilation volume as supply and exhaust air volumes. The volumes go onto the systems whose
 * volume is calculated rather than input. Calculation keeps at least one entry per room and prunes
 * entries, and CreateDesignRoom attaches a system to a room. CalcAirVolume fills two static lists
 * of calculated systems before its per-room helpers read them. A room's remaining volume is the
 * part its input-mode systems leave uncovered, split evenly across its calculated systems, and
 * IsSameApp systems also add the shares of the other rooms they serve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model {


	/// <summary>
	/// Each instance ties one room (RoomUid) to at most one system (VSystemUid); a room may own
	/// several entries, told apart by Index, which CreateDesignRoom grows upward from 0.
	/// </summary>
	[DataContract]
	public class VDesignRoom : Belnedex.CommonEntity.EntityUidBase {

		/// <summary>
		/// 有効な最大室数
		/// </summary>
		public const int MaxRoomCount = 10;

		Guid roomUid;
		int index;

		/// <summary>
		/// Null means the entry has no system yet; CreateDesignRoom fills the lowest-Index null
		/// entry before adding a new one, and Calculation may delete such entries.
		/// </summary>
		Guid? vSystemUid;

		/// <summary>
		/// 既定のinstance生成子
		/// 『DataContractSerializer』で使用されます。
		/// </summary>
		public VDesignRoom() {
			// Only this constructor runs Initialize; the parameterised one goes through the
			// recorded property setters instead.
			Initialize(default(StreamingContext));
		}

		/// <summary>
		/// 任意のパラメータを持つインスタンスを初期化します。
		/// </summary>
		public VDesignRoom(Guid roomUid, int index) {
			// Assigned through the setters, so both values pass through DoRecordServer rather than
			// straight into the fields.
			this.RoomUid = roomUid;
			this.Index = index;
		}

		/// <summary>
		///n.b. The initialization code.
		///You need to change when do not to use a default constructor.
		/// </summary>
		private void Initialize(StreamingContext context) {

		}

		/// <summary>
		/// デシリアライズの前に自動的に呼び出されます。
		/// </summary>
		[OnDeserializing()]
		private void OnDeserializing(StreamingContext context) {
		}

		/// <summary>
		/// デシリアライズの後に自動的に呼び出されます。
		/// </summary>
		[OnDeserialized()]
		private void OnDeserialized(StreamingContext context) {
		}

		/// <summary>
		/// RoomUid
		/// </summary>
		[DataMember]
		public Guid RoomUid {
			get {
				return roomUid;
			}
			set {
				// The same lambda is handed to DoRecordValue as both actions, together with the
				// new and current value, so roomUid is written only when DoRecordServer invokes
				// it.
				Action<Guid> doAction = (Guid obj) => { this.roomUid = obj; };
				DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, this.roomUid, doAction, doAction));
			}
		} // RoomUid

		/// <summary>
		/// Index
		/// </summary>
		[DataMember]
		public int Index {
			get {
				return index;
			}
			set {
				// Same pattern as RoomUid: index changes only through the action passed to
				// DoRecordServer.
				Action<int> doAction = (int obj) => { this.index = obj; };
				DoRecordServer.SetNewValue(new DoRecordValue<int>(value, this.index, doAction, doAction));
			}
		} // Index

		/// <summary>
		/// VSystemUid
		/// </summary>
		[DataMember]
		public Guid? VSystemUid {
			get {
				return vSystemUid;
			}
			set {
				// Same pattern; a null value is recorded like any other.
				Action<Guid?> doAction = (Guid? obj) => { this.vSystemUid = obj; };
				DoRecordServer.SetNewValue(new DoRecordValue<Guid?>(value, this.vSystemUid, doAction, doAction));
			}
		} // VSystemUid

		public void Update() {
		}

		public static void Calculation(Belnedex.Seacd.Model.Project project) {
			// First pass: every room lacking any entry gets one with Index 0 and no system, so the
			// prune below keeps it.
			foreach (var room in project.RoomContainer.Items) {
				if (!project.VContainer.DesignRooms.Any(item => item.RoomUid == room.Uid)) {
					//室設定配線追加
					VDesignRoom.CreateDesignRoom(project, room.Uid, 0);
				}
			}

			// ToList takes a snapshot so entries can be removed from DesignRooms while looping.
			foreach (var designRoom in project.VContainer.DesignRooms.ToList()) {
				Belnedex.Seacd.Model.Room room = project.RoomContainer.Items.FirstOrDefault(item => item.Uid == designRoom.RoomUid);
				if (room != null) {
					// Rooms of any other ventilation type keep all their entries.
					if (room.Ventilation.VentilationType != ModelConstants.VentilationTypes.自然換気) {
						continue;
					}
					//室排気種別が自然換気の場合、系統が未設定かつ０番目以外の配線は削除
					if (designRoom.VSystemUid.HasValue || (designRoom.Index == 0)) {
						continue;
					}
				}
				// Reached for entries whose room no longer exists, and for 自然換気 rooms' entries
				// that have no system and an Index above 0.
				project.VContainer.DesignRooms.Remove(designRoom);
			}
		}

		public static void CreateDesignRoom(Belnedex.Seacd.Model.Project project, Guid roomUid, int index) {
			var designRoom = new VDesignRoom(roomUid, index);
			project.VContainer.DesignRooms.Add(designRoom);
		}

		public static void CreateDesignRoom(Belnedex.Seacd.Model.Project project, Guid roomUid, Guid vSystemUid) {

			// Deferred query, evaluated again by Any, the loop and Max; ordering by Index makes
			// the loop pick the lowest free slot.
			var dRoomList = project.VContainer.DesignRooms.Where(droom => droom.RoomUid == roomUid).OrderBy(dRoom => dRoom.Index);
			bool isFind = false;
			if (dRoomList.Any()) {
				// Takes only the first entry without a system. Example: entries 0 (system A) and 1
				// (none) give entry 1 the new system; entries 0 (A) and 1 (B) fall through to a
				// new entry with Index 2.
				foreach (var item in dRoomList.Where(x => !x.VSystemUid.HasValue)) {
					item.VSystemUid = vSystemUid;
					isFind = true;
					break;
				}
				if (!isFind) {
					var maxIndex = dRoomList.Max(x => x.Index) + 1;
					project.VContainer.DesignRooms.Add(new VDesignRoom(roomUid, maxIndex) { VSystemUid = vSystemUid });
				}
			} else {
				// A room with no entries starts at Index 0.
				project.VContainer.DesignRooms.Add(new VDesignRoom(roomUid, 0) { VSystemUid = vSystemUid });
			}
		}

		/// <summary>
		/// ソートして室設計配線のリストを取得する
		/// </summary>
		public static IEnumerable<VDesignRoom> GetRoomSortDesignRooms(Project project) {
			// Inner join: entries whose RoomUid matches no room are left out. The result is
			// ordered by the room's Row, then by the entry's Index, and is evaluated lazily.
			var roomSort =
				from designRoom in project.VContainer.DesignRooms
				join room in project.RoomContainer.Items
				on designRoom.RoomUid equals room.Uid
				select new { DesignRoom = designRoom, Row = room.Row };
			return roomSort.OrderBy(item => item.Row).ThenBy(item => item.DesignRoom.Index).Select(item => item.DesignRoom);
		}

		/// <summary>
		/// 風量配分計算を行う
		/// </summary>
		public static void CalcAirVolume(Project project) {
			var vContainer = project.VContainer;
			// Static lists read by the helpers below; they hold only systems whose volume is
			// calculated, so they must be set here before any helper runs and are replaced on each
			// call.
			supplyVSystem = vContainer.Systems.Where(item => !item.IsSupplyAirVolumeInput && item.IsSupply).ToList();
			exhaustVSystem = vContainer.Systems.Where(item => !item.IsExhaustAirVolumeInput && item.IsExhaust).ToList();

			//室ごとに計算する
			var roomGrouping = vContainer.DesignRooms.GroupBy(item => item.RoomUid);
			foreach (var roomDesign in roomGrouping) {
				var roomUid = roomDesign.Key;
				var designingVentilationVolume = Room.GetDesigningVentilationVolume(project, roomUid);
				// System uids of this room's entries; the helpers use it only for Contains, so the
				// descending Index order does not change their results.
				var vSystemUidList = project.VContainer.DesignRooms.Where(item => (item.RoomUid == roomUid) && (item.VSystemUid.HasValue)).OrderByDescending(item => item.Index).Select(item => item.VSystemUid).ToList();

				//給気計算
				CalcSupplyAirVolume(project, roomUid, designingVentilationVolume, vSystemUidList);

				//排気計算
				CalcExhaustAirVolume(project, roomUid, designingVentilationVolume, vSystemUidList);

			}

			//給気系統のみ給気風量を排風機風量が入っていたら削除する
			var supply = vContainer.Systems.Where(item => (item.AirSectionType == ModelConstants.VSystemAirSectionTypes.給気) && (item.ExhaustAirVolume.HasValue));
			// Runs after all rooms, so a 給気 system keeps no ExhaustAirVolume whatever the room
			// loop wrote.
			foreach (var item in supply) {
				item.ExhaustAirVolume = null;
			}

			//排気系統に給気風量が入っていたら削除する
			var exhaust = vContainer.Systems.Where(item => (item.AirSectionType == ModelConstants.VSystemAirSectionTypes.排気) && (item.SupplyAirVolume.HasValue));
			// Likewise a 排気 system keeps no SupplyAirVolume.
			foreach (var item in exhaust) {
				item.SupplyAirVolume = null;
			}
		}
		static List<Model.VSystem> supplyVSystem, exhaustVSystem;

		private static void CalcSupplyAirVolume(Project project, Guid roomUid, decimal designingVentilationVolume, List<Guid?> vSystemUidList) {
			//項目表の仕様に送風機の考慮と同一系統への風量補充を追加します
			var vContainer = project.VContainer;
			// Volume left after this room's input-mode supply systems take their share; see
			// GetRestSupplyAirVolumeInput.
			decimal supplyAirVolume = GetRestSupplyAirVolumeInput(project, roomUid, designingVentilationVolume);
			var systemList = supplyVSystem.Where(item => vSystemUidList.Contains((Guid?)item.Uid));
			if (systemList.Any()) {
				// Even split per calculated system, e.g. 250 left over two systems gives 125 each;
				// the Any check keeps Count from being 0.
				decimal remainListValue = Belnedex.Seacd.Logic.MathUtilities.RoundUp((supplyAirVolume / systemList.Count()), 0);
				foreach (var vSystem in systemList) {
					decimal? volume = null;
					if (vSystem.IsSameApp) {
						decimal volumeSum = remainListValue;
						//同一風量扱いの室を探す
						var sameAppDesignRoomList = vContainer.DesignRooms.Where(item => (item.VSystemUid == vSystem.Uid) && (item.RoomUid != roomUid));
						foreach (var sameAppDesignRoom in sameAppDesignRoomList) {
							var sameAppRoomDesigningVentilationVolume = Room.GetDesigningVentilationVolume(project, sameAppDesignRoom.RoomUid);
							List<Guid?> sameAppVSystemUidList = project.VContainer.DesignRooms.Where(item => (item.RoomUid == sameAppDesignRoom.RoomUid) && (item.VSystemUid.HasValue)).OrderByDescending(item => item.Index).Select(item => item.VSystemUid).ToList();
							//室ごとの合計値
							var sumVolume = CalcOtherRoomSupplyAirVolume(project, sameAppDesignRoom.RoomUid, sameAppRoomDesigningVentilationVolume, sameAppVSystemUidList);
							volumeSum += sumVolume;
						}
						// Example: own share 125 plus other rooms' 80 and 45 gives 250, then
						// divided by the system's Count; a Count of 0 would throw
						// DivideByZeroException.
						volume = VContainer.GetEffectiveRangeAirVolume((Belnedex.Seacd.Logic.MathUtilities.RoundUp(volumeSum / vSystem.Count, 0)));
					} else {
						volume = VContainer.GetEffectiveRangeAirVolume((Belnedex.Seacd.Logic.MathUtilities.RoundUp(remainListValue / vSystem.Count, 0)));
					}
					//判定の結果
					//配分OKの場合、系統の給気送風機の風量に補充する
					if (vSystem.SupplyAirVolume != volume) {
						vSystem.SupplyAirVolume = volume; 
					}
				}
			}
		}
		/// <summary>
		/// Returns the room's per-system share, not a room total, and 0 when the room has no
		/// calculated supply system. As a side effect it sets SupplyAirVolume on that room's
		/// calculated non-IsSameApp systems that are still null and leaves set ones alone.
		/// </summary>
		private static decimal CalcOtherRoomSupplyAirVolume(Project project, Guid roomUid, decimal designingVentilationVolume, List<Guid?> vSystemUidList) {
			var vContainer = project.VContainer;
			decimal result = 0;
			decimal supplyAirVolume = GetRestSupplyAirVolumeInput(project, roomUid, designingVentilationVolume);
			var systemList = supplyVSystem.Where(item => vSystemUidList.Contains((Guid?)item.Uid));
			if (systemList.Any()) {
				result = Belnedex.Seacd.Logic.MathUtilities.RoundUp((supplyAirVolume / systemList.Count()), 0);

				var systemNullList = systemList.Where(item => item.SupplyAirVolume == null && !item.IsSameApp);
				foreach (var vSystem in systemNullList) {
					vSystem.SupplyAirVolume = VContainer.GetEffectiveRangeAirVolume((Belnedex.Seacd.Logic.MathUtilities.RoundUp(result / vSystem.Count, 0)));
				}

			}
			return result;
		}
		/// <summary>
		/// Subtracts from a room's designing volume what its input-mode supply systems already
		/// cover and never returns below 0: designing 150 with 100 covered gives 50, and with 200
		/// covered gives 0.
		/// </summary>
		private static decimal GetRestSupplyAirVolumeInput(Project project, Guid roomUid, decimal designingVentilationVolume) {
			var vContainer = project.VContainer;
			decimal result = 0;
			var designRooms = vContainer.DesignRooms.Where(item => (item.RoomUid == roomUid) && (item.VSystemUid.HasValue));
			foreach (var designRoom in designRooms) {
				var system = vContainer.Systems.FirstOrDefault(item => (item.Uid == designRoom.VSystemUid) && (item.IsSupplyAirVolumeInput));
				if (system != null) {
					// A null total counts as 0, so such a system covers nothing.
					decimal supplyValue = system.TotalSupplyAirVolume ?? 0;
					//同一風量扱いの場合
					if (system.IsSameApp) {
						//同じ風量扱いの配線をソート
						var sortRooms = GetRoomSortDesignRooms(project).Where(item => item.VSystemUid != null && item.VSystemUid == system.Uid);
						foreach (var reamRoom in sortRooms) {
							decimal remainRoomValue = Room.GetDesigningVentilationVolume(project, reamRoom.RoomUid);
							if (reamRoom.RoomUid == roomUid) {
								result += Math.Min(supplyValue, remainRoomValue);
								// Stops at this room's first entry, so rooms later in the order do
								// not reduce its share.
								break;
							} else {
								supplyValue = Math.Max(supplyValue - Math.Min(supplyValue, remainRoomValue), 0);
							}
						}
					} else {
						// A non-shared input system covers at most the room's designing volume.
						result += Math.Min(supplyValue, designingVentilationVolume);
					}
				}
			}
			return Math.Max(designingVentilationVolume - result, 0);
		}

		private static void CalcExhaustAirVolume(Project project, Guid roomUid, decimal designingVentilationVolume, List<Guid?> vSystemUidList) {
			var vContainer = project.VContainer;
			// Mirrors the supply path using IsExhaustAirVolumeInput, ExhaustAirVolume and the
			// static exhaustVSystem list.
			decimal exhaustAirVolume = GetRestExhaustAirVolumeInput(project, roomUid, designingVentilationVolume);
				var systemList = exhaustVSystem.Where(item => vSystemUidList.Contains((Guid?)item.Uid));
				if (systemList.Any()) {
					decimal remainListValue = Belnedex.Seacd.Logic.MathUtilities.RoundUp((exhaustAirVolume / systemList.Count()),0);
					foreach (var vSystem in systemList) {
						decimal? volume = null;
						if (vSystem.IsSameApp) {
							decimal volumeSum = remainListValue;
							//同一風量扱いの室を探す
							var sameAppDesignRoomList = vContainer.DesignRooms.Where(item => (item.VSystemUid == vSystem.Uid) && (item.RoomUid != roomUid));
							foreach (var sameAppDesignRoom in sameAppDesignRoomList) {
								var sameAppRoomDesigningVentilationVolume = Room.GetDesigningVentilationVolume(project, sameAppDesignRoom.RoomUid);
								List<Guid?> sameAppVSystemUidList = project.VContainer.DesignRooms.Where(item => (item.RoomUid == sameAppDesignRoom.RoomUid) && (item.VSystemUid.HasValue)).OrderByDescending(item => item.Index).Select(item => item.VSystemUid).ToList();
								//室ごとの合計値
								var sumVolume = CalcOtherRoomExhaustAirVolume(project, sameAppDesignRoom.RoomUid, sameAppRoomDesigningVentilationVolume, sameAppVSystemUidList);
								volumeSum += sumVolume;
							}
							// Same sum as the supply side: own share plus each other room's share
							// on this system, divided by the system's Count.
							volume = VContainer.GetEffectiveRangeAirVolume((Belnedex.Seacd.Logic.MathUtilities.RoundUp(volumeSum / vSystem.Count, 0)));
						} else {
							volume = VContainer.GetEffectiveRangeAirVolume((Belnedex.Seacd.Logic.MathUtilities.RoundUp(remainListValue / vSystem.Count, 0)));
						}
						//判定の結果
						if (vSystem.ExhaustAirVolume != volume) {
							vSystem.ExhaustAirVolume = volume; 
						}
					}
				}
		}
		/// <summary>
		/// Exhaust counterpart of CalcOtherRoomSupplyAirVolume: returns the per-system share and
		/// fills null ExhaustAirVolume on that room's calculated non-IsSameApp systems.
		/// </summary>
		private static decimal CalcOtherRoomExhaustAirVolume(Project project, Guid roomUid, decimal designingVentilationVolume, List<Guid?> vSystemUidList) {
			var vContainer = project.VContainer;
			decimal result = 0;
			decimal exhaustAirVolume = GetRestExhaustAirVolumeInput(project, roomUid, designingVentilationVolume);
			var systemList = exhaustVSystem.Where(item => vSystemUidList.Contains((Guid?)item.Uid));
			if (systemList.Any()) {
				result = Belnedex.Seacd.Logic.MathUtilities.RoundUp((exhaustAirVolume / systemList.Count()), 0);
				var systemNullList = systemList.Where(item => item.ExhaustAirVolume == null && !item.IsSameApp);
				foreach (var vSystem in systemNullList) {
					vSystem.ExhaustAirVolume = VContainer.GetEffectiveRangeAirVolume((Belnedex.Seacd.Logic.MathUtilities.RoundUp(result / vSystem.Count, 0)));
				}
			}
			return result;
		}
		private static decimal GetRestExhaustAirVolumeInput(Project project, Guid roomUid, decimal designingVentilationVolume) {
			var vContainer = project.VContainer;
			decimal result = 0;
			var designRooms = vContainer.DesignRooms.Where(item => (item.RoomUid == roomUid) && (item.VSystemUid.HasValue));
			foreach (var designRoom in designRooms) {
				var system = vContainer.Systems.FirstOrDefault(item => (item.Uid == designRoom.VSystemUid) && (item.IsExhaustAirVolumeInput));
				if (system != null) {
					decimal exhaustValue = system.TotalExhaustAirVolume ?? 0;
					//同一風量扱いの場合
					if (system.IsSameApp) {
						//同じ風量扱いの配線をソート
						var sortRooms = GetRoomSortDesignRooms(project).Where(item => item.VSystemUid != null && item.VSystemUid == system.Uid);
						foreach (var reamRoom in sortRooms) {
							decimal remainRoomValue = Room.GetDesigningVentilationVolume(project, reamRoom.RoomUid);
							if (reamRoom.RoomUid == roomUid) {
								result += Math.Min(exhaustValue, remainRoomValue);
								break;
							} else {
								exhaustValue = Math.Max(exhaustValue - Math.Min(exhaustValue, remainRoomValue), 0);
							}
						}
					} else {
						result += Math.Min(exhaustValue, designingVentilationVolume);
					}
				}
			}
			// Clamped at 0 when the input systems cover more than the room needs.
			return Math.Max(designingVentilationVolume - result, 0);
		}


	}
}
