/*
 * Works out where VRF heat exchangers and total heat exchangers can attach to 給気 and 排気 ducts,
 * handles paint and mouse events on the plan drawing page, and supplies the can-execute and
 * execute pairs for the duct and VAPP appliance commands. Mouse down stores a world point that
 * mouse up uses as the opposite corner of the rubber band, so the two handlers must run in that
 * order. Selection state lives in ActivePageInfo.SelectedShapes, which the command checks read and
 * the mouse-up handler recolours. Both VAPP change entry points finish in one overload that wraps
 * the change dialog, the recalculation and the view refresh in a single undo record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Seacd.ViewModel
{
	/// <summary>
	/// 換気選定 平面図_選択画面のビューモデルクラス
	/// </summary>
	public partial class VSelectionDrawingViewModel: ViewModelBase
	{
		/// <summary>
		/// VRF熱交換器が接続できるかを判定
		/// </summary>
		/// <param name="project">プロジェクト</param>
		/// <param name="roomAppliance">VRF熱交換器室内機搬器</param>
		/// <param name="vDuct">ダクト</param>
		/// <returns>接続できるかどうか</returns>
		private bool CanConnectHEXForVDuct(Model.Project project, Model.RoomAppliance roomAppliance, Model.VDuct vDuct) {
			bool res = false;

			// The limit is three slots, or the duct's BranchIndex when that is 1 or 2. For
			// example, BranchIndex 2 with one info already on the duct gives 1 < 2, so a
			// connection is allowed.
			int maxBranchIndex = 3;
			if (vDuct != null) {
				maxBranchIndex = vDuct.BranchIndex > 0 && vDuct.BranchIndex < maxBranchIndex ? vDuct.BranchIndex : maxBranchIndex;
				// This query is deferred, so each Count, Any and Select below runs it again over
				// roomAppliance.Infos. It matches infos whose system uses this duct on either the
				// supply or the exhaust side.
				IEnumerable<Model.RoomApplianceInfo> useVSystemInfoList = roomAppliance.Infos
					.Where(info => info.VSystem != null && (info.VSystem.SupplyDuctUid == vDuct.Uid || info.VSystem.ExhaustDuctUid == vDuct.Uid));

				// 既に接続済みのVRF熱交換器の冷媒配管本数分が接続できるスペースがあること
				res = useVSystemInfoList.Count() < maxBranchIndex;

				if (res && useVSystemInfoList.Any()) {
					// 接続済みの機器がVRF熱交換器なら、給排気選定図では接続できない
					res = !useVSystemInfoList.Any((info) => info.SelectionInfo != null && info.SelectionInfo.Group.IsHEX);

					// 主管の場合は、既に接続位置があり、その位置に熱交換器を配置する場合も接続できない
					if (res && vDuct.BranchIndex == 0) {
						// Only the positions on the side that matches the duct's air section type
						// are gathered. On a main duct, position 0 is the slot that the following
						// check tests.
						List<int> usePositions = null;
						if (vDuct.AirSectionType == Model.ModelConstants.VDuctAirSectionTypes.給気) {
							usePositions = useVSystemInfoList
								.Select((info) => info.VSystem.SupplyPosition)
								.ToList();
						} else if (vDuct.AirSectionType == Model.ModelConstants.VDuctAirSectionTypes.排気) {
							usePositions = useVSystemInfoList
								.Select((info) => info.VSystem.ExhaustPosition)
								.ToList();
						}
						if (usePositions.Any((value) => value == 0)) {
							// 既に VRF熱交換器が配置されている
							var connectPositions = Logic.VDiagramDrawing.AddConnectPositionsForHEX(project, vDuct, maxBranchIndex, usePositions);
							// Positions already used plus the extra positions that
							// AddConnectPositionsForHEX returns must still leave at least one free
							// slot below the limit.
							res = (usePositions.Count + connectPositions.Count) < maxBranchIndex;
						} else {
							res = true;
						}
					}
				}

				// This runs after the checks above, so a child duct has to pass both the slot
				// count and the root-duct test.
				if (res && vDuct.BranchIndex > 0) {
					// 子ダクトの場合は、主管にVRF熱交換器が接続している場合はVRF熱交換器に接続できない
					res = !Logic.VDiagramDrawing.IsConnectionHEXInRootDuct(project, vDuct);
				}
			} else {
				// With no duct there is nothing to conflict with, so a connection is always
				// allowed.
				res = true;
			}

			return res;
		}

		/// <summary>
		/// 総合換気の場合に、処理モードに応じて、対になるダクトにおいて、position と同じときに接続できる位置を取得
		/// </summary>
		/// <param name="position">処理する位置(総合換気の場合は給気・排気両方に接続しているので、2個所に設定している)</param>
		/// <param name="vDuct">現在処理中のダクト</param>
		/// <param name="pairvDuct">対のダクト</param>
		/// <param name="roomAppliance">室内機搬器</param>
		/// <param name="airSectionType">給排区分（給気・排気）</param>
		/// <returns>接続できる位置</returns>
		private int GetPairPositionForTotalHeatExchanger(int position, Model.VDuct vDuct, Model.VDuct pairvDuct, Model.RoomAppliance roomAppliance, Model.ModelConstants.VDuctAirSectionTypes airSectionType) {
			// It stays -1 only when the candidate list below ends up empty. The other outcomes are
			// a real position or 3.
			int pairPosition = -1;
			int pairMaxBranch = (vDuct != null && vDuct.BranchIndex > 0 && vDuct.BranchIndex < 3) ? vDuct.BranchIndex : 3;
			// Positions at or past the cap (BranchIndex 1 or 2, otherwise 3) map straight to 3.
			if (position >= pairMaxBranch) {
				pairPosition = 3;
			} else if (roomAppliance == null) {
				if (position >= 0) {
					// Without an appliance, the position is clamped into the pair duct's range.
					// For example, position 2 with pair BranchIndex 2 gives 1.
					if (pairvDuct != null && pairvDuct.BranchIndex > 0 && position >= pairvDuct.BranchIndex) {
						pairPosition = pairvDuct.BranchIndex - 1;
					} else {
						pairPosition = position;
					}
				} else {
					pairPosition = 3;
				}
				
			} else {
				List<int> usePositions = new List<int>();
				// Used positions are gathered only for a real duct with a non-empty Uid and a
				// non-negative position. Otherwise the list stays empty, so the Contains check
				// below always passes.
				if (position >= 0 && vDuct != null && vDuct.Uid != Guid.Empty) {
					if (airSectionType == Model.ModelConstants.VDuctAirSectionTypes.給気) {
						usePositions = roomAppliance.Infos
							.Where((info) => info.VSystem != null && info.VSystem.SupplyDuctUid == vDuct.Uid)
							.Select((value) => value.VSystem.SupplyPosition)
							.ToList();
					} else if (airSectionType == Model.ModelConstants.VDuctAirSectionTypes.排気) {
						usePositions = roomAppliance.Infos
							.Where((info) => info.VSystem != null && info.VSystem.ExhaustDuctUid == vDuct.Uid)
							.Select((value) => value.VSystem.ExhaustPosition)
							.ToList();
					}
				}
				if (!usePositions.Contains(position)) {
					// Candidates run from maxBranch-1 down to 0, for example 2, 1, 0 when the pair
					// duct has no branch index.
					int maxBranch = (pairvDuct != null && pairvDuct.BranchIndex > 0) ? pairvDuct.BranchIndex : 3;
					List<int> connectPositions = new List<int>();
					for (int i = maxBranch - 1; i >= 0; i--) {
						connectPositions.Add(i);
					}
					if (pairvDuct != null) {
						// The reserved positions are computed from this duct's used positions and
						// the cap, then merged with the positions this appliance already holds on
						// the pair duct.
						var useConnectPositions = Logic.VDiagramDrawing.AddConnectPositionsForHEX(Model.Project.Current, pairvDuct, pairMaxBranch, usePositions);
						if (pairvDuct.AirSectionType == Model.ModelConstants.VDuctAirSectionTypes.給気) {
							var hexUsePositions = roomAppliance.Infos
								.Where((info) => info.VSystem != null && info.VSystem.SupplyDuctUid == pairvDuct.Uid)
								.Select((value) => value.VSystem.SupplyPosition);
							useConnectPositions = useConnectPositions.Union(hexUsePositions).ToList();
						} else if (pairvDuct.AirSectionType == Model.ModelConstants.VDuctAirSectionTypes.排気) {
							var hexUsePositions = roomAppliance.Infos
								.Where((info) => info.VSystem != null && info.VSystem.ExhaustDuctUid == pairvDuct.Uid)
								.Select((value) => value.VSystem.ExhaustPosition);
							useConnectPositions = useConnectPositions.Union(hexUsePositions).ToList();
						}
						connectPositions = connectPositions.Except(useConnectPositions).ToList();
					}

					// The same position is kept if it is free. Otherwise the closest free position
					// below it is taken, and failing that the smallest free one. For example, free
					// {2,0} with position 1 gives 0, and free {2} with position 0 gives 2.
					if (connectPositions.Contains(position)) {
						pairPosition = position;
					} else if (connectPositions.Count > 0) {
						if (connectPositions.Any((value) => value < position)) {
							pairPosition = connectPositions.Where((value) => value < position).Max();
						} else {
							pairPosition = connectPositions.Min();
						}
					}
				} else {
					// The position is already taken on this duct by the appliance, so no pair
					// position is picked.
					pairPosition = 3;
				}
			}
			return pairPosition;
		}
		/// <summary>
		/// DrawingView「Paint」イベント処理
		/// </summary>
		/// <param name="sender">送信オブジェクト</param>
		/// <param name="e">イベント情報</param>
		public void SdoPagePaint(object sender, System.Windows.Forms.PaintEventArgs e) {
			var window = (System.Windows.Forms.Control)sender;

			if (window != null) {
				var page = ActivePageInfo.Page;

				// The handler detaches itself from the active page's client Paint event, so its
				// work runs once per subscription.
				page.WindowClient.Paint -= SdoPagePaint;
			}
		}

		/// <summary>
		/// SdoPage「MouseDown」イベント処理
		/// </summary>
		/// <param name="sender">送信オブジェクト</param>
		/// <param name="e">イベント情報</param>
		private void SdoPageMouseDown(System.Object sender, Belnedex.DrawingObjects.SdoMouseEventArgs e) {
			// 押下時の位置取得
			mouseDownPoint.X = e.WorldLocation.X;
			// The stored point becomes the first corner of the rectangle that SdoPageMouseUp
			// builds.
			mouseDownPoint.Y = e.WorldLocation.Y;
		}

		/// <summary>
		/// SdoPage「MouseUp」イベント処理
		/// </summary>
		/// <param name="sender">送信オブジェクト</param>
		/// <param name="e">イベント情報</param>
		private void SdoPageMouseUp(System.Object sender, Belnedex.DrawingObjects.SdoMouseEventArgs e) {
			if (e.Button == System.Windows.Forms.MouseButtons.Left || e.Button == System.Windows.Forms.MouseButtons.Right) {
				
				//--------------------------
				// ラバーバンド
				//--------------------------
				bool isSelected = false;
				// A right click inside the bounding rectangle of the current selection keeps that
				// selection, so a context action can act on it.
				if (e.Button == System.Windows.Forms.MouseButtons.Right && ActivePageInfo.SelectedShapes != null) {
					DrawingObjects.SdoShapeList currentSelectedShapes = new DrawingObjects.SdoShapeList(ActivePageInfo.SelectedShapes);
					DrawingObjects.SdoRectRegion selectRect = currentSelectedShapes.GetRangeRect();

					DrawingObjects.SdoPoint mousePoint = new DrawingObjects.SdoPoint(e.WorldLocation.X, e.WorldLocation.Y);
					if (selectRect.InPoint(mousePoint)) {
						// 図形の範囲内でマウス押下ならば、図形集合の再取得不要
						isSelected = true;
					}
				}
				// Without Shift or Control, the old selection is uncoloured before the new one is
				// built. With either key held, the earlier shapes keep their colour.
				if (!isSelected && (System.Windows.Forms.Control.ModifierKeys & (System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control)) == 0) {
					// 以前に選択された図形を CreateSelectedShapeまでの処理は常に実行が必要なため初期化をここでは行った
					ChangeNotSelectedColor(ActivePageInfo.SelectedShapes);
				}

				// A snapshot of the selection before this click, handed to
				// GetMouseSelectDuctShapses so it can compare old and new.
				var orgSelectedShapses = new HashSet<DrawingObjects.SdoShape>();
				if (ActivePageInfo.SelectedShapes != null) {
					orgSelectedShapses = new HashSet<DrawingObjects.SdoShape>(ActivePageInfo.SelectedShapes);
				}
				var removeShapses = new HashSet<DrawingObjects.SdoShape>();
				var rect = new DrawingObjects.SdoRectRegion(mouseDownPoint.X, mouseDownPoint.Y, e.WorldLocation.X, e.WorldLocation.Y);
				// Shapes are filtered by CanVSelectShape. The call also fills removeShapses, which
				// are uncoloured after the new selection is coloured.
				var selectedShapes = Logic.DrawingTools.CreateSelectedShapes(ActivePageInfo, rect, removeShapses, Logic.VDiagramDrawing.CanVSelectShape);

				// A zero-size rectangle means a plain click rather than a drag. The flag changes
				// how ducts are picked and reported.
				var isMouseDown = rect.Height == 0 && rect.Width == 0;
				GetMouseSelectDuctShapses(selectedShapes, orgSelectedShapses, isMouseDown);
				ChangeSelectedColor(ActivePageInfo.SelectedShapes, true);

				GetMouseRemoveDuctShapses(removeShapses, isMouseDown);
				ChangeNotSelectedColor(removeShapses);

				ExecuteOnObjectSelected(isMouseDown);
			}
		}

		/// <summary>
		/// 選択したダクト情報を取得
		/// </summary>
		/// <returns>選択したダクト情報を取得</returns>
		private Guid? GetSelectDuct() {
			// Duct uids are collected into a set, so several shapes of one duct count once.
			var ductUidList = new HashSet<Guid>(ActivePageInfo.SelectedShapes
				.Where((shape) => shape.Tag is Logic.VDiagramDrawing.DuctInfoTag)
				.Select((shape) => (shape.Tag as Logic.VDiagramDrawing.DuctInfoTag).DuctUid));
			Guid? res = null;
			if (ductUidList != null || ductUidList.Count > 0) {
				// Because the set holds distinct values, a second uid always differs from the
				// first. The result is set only when exactly one duct is selected, and null for
				// none or several.
				foreach (var uid in ductUidList) {
					if (!res.HasValue) {
						res = uid;
					} else if (res != uid) {
						res = null;
						break;
					}
				}
			}
			return res;
		}

		/// <summary>
		/// 選択したノード追加用ダクト情報を取得
		/// </summary>
		/// <returns>選択したノード追加用ダクト情報を取得</returns>
		private Guid? GetSelectDuctForAddNodes() {
			var ductUidList = new HashSet<Guid>(ActivePageInfo.SelectedShapes
				.Where((shape) => shape.Tag is Logic.VDiagramDrawing.DuctInfoTag)
				.Select((shape) => (shape.Tag as Logic.VDiagramDrawing.DuctInfoTag).DuctUid));
			Guid? res = null;
			if (ductUidList != null) {
				// One duct gives its uid directly. Three or more give null.
				if (ductUidList.Count == 1) {
					res = ductUidList.First();
				} else if (ductUidList.Count == 2) {
					// ハブユニットの中間ノードが2つ選択されている場合、主管と子ダクトの組ならば、子ダクトを処理対象とするための特別処理
					Model.VDuct root = null;
					Model.VDuct sub = null;

					foreach (var ductUid in ductUidList) {
						var vDuct = Model.Project.Current.VContainer.Ducts.TryItem(ductUid);
						// パスは除く
						if (vDuct != null && !vDuct.IsPass) {
							if (vDuct.IsRoot) {
								root = vDuct;
							} else {
								sub = vDuct;
							}
						}
					}
					if (root != null && sub != null) {
						// The sub duct is chosen only when both share a base room connection, the
						// root has exactly one room connection and the sub is a branch
						// (BranchIndex > 0). Any other pair gives null.
						if (root.BaseRoomConnection.Uid == sub.BaseRoomConnection.Uid && root.RoomConnections.Count == 1 && sub.BranchIndex > 0) {
							res = sub.Uid;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// ダクト形状変更のCommand実行可能判断
		/// </summary>
		/// <returns>形状変更のCommand実行可能かどうか</returns>
		public bool DuctConfigurationCanExecuted() {
			if (!Model.Project.IsCurrent || ActivePageInfo.SelectedShapes == null) {
				return false;
			}

			bool result = false;
			// Shape editing is offered only when the selection does not allow adding a duct and it
			// holds at least one duct shape.
			if (!CanAddDuct(ActivePageInfo.SelectedShapes)) {
				var shapes = ActivePageInfo.SelectedShapes
					.Where((shape) => shape.Tag is Logic.VDiagramDrawing.DuctInfoTag);
				result = shapes.Any();
			}
			return result;
		}

		/// <summary>
		/// ダクト形状変更のCommand実行
		/// </summary>
		public void DuctConfigurationExecuted() {
			// The window mode is reset before the selected ducts are read, and the dialog is
			// skipped when none are found.
			SetWindowModeNone();

			var vDuctList = GetDuctViewDialogData();

			// 選択したダクトを取得
			if (!vDuctList.Any()) {
				return;
			}

			ShowDuctEditDialogViewAndCheckAirVolume(vDuctList);
		}

		/// <summary>
		/// VAPP機器再選定Commandが実行可能か
		/// </summary>
		/// <returns>実行可能か</returns>
		public bool VAppReSelectionCanExecute() {
			if (!Model.Project.IsCurrent) {
				return false;
			}

			bool result = false;
			var reSelectedInfos = Model.Project.Current.ApplianceContainer.RoomApps
				.SelectMany((roomApp) => roomApp.Infos)
				.Where((info) => info.IsVAppliance);
			foreach (var info in reSelectedInfos) {
				// Volumes are read for the air section type of each info's own system.
				var currentAirVolume = info.ApplianceInfo.Spec.GetAirVolume(info.VSystem.AirSectionType);
				var designAirVolume = info.ApplianceInfo.Spec.GetDesigningAirVolume(info.VSystem.AirSectionType);

				// A missing volume counts as its type's default. A missing current volume against
				// a positive design volume therefore counts as short, and the first shortfall
				// enables the command.
				if (currentAirVolume.GetValueOrDefault() < designAirVolume.GetValueOrDefault()) {
					result = true;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// VAPP機器再選定を実行
		/// </summary>
		public void VAppReSelectionExecute() {

			var reSelectedInfos = GetReSelectionVApplianceInfoList();
			VAppChangeViewExecute(reSelectedInfos);
		}

		/// <summary>
		/// VAPP機器変更View表示が可能かどうか
		/// </summary>
		/// <returns>実行可能か</returns>
		public bool VAppChangeCanExecuted() {
			if (!Model.Project.IsCurrent || ActivePageInfo.SelectedShapes == null) {
				return false;
			}

			bool result = false;
			// A selected system shape is enough. Duct shapes need a further check that some room
			// connection on the duct has systems.
			if (ActivePageInfo.SelectedShapes.Any((shape) => shape.Tag is Logic.VDiagramDrawing.SystemInfoTag)) {
				result = true;
			} else if (ActivePageInfo.SelectedShapes.Any((shape) => shape.Tag is Logic.VDiagramDrawing.DuctInfoTag)) {
				var selectedDucts = GetDuctViewDialogData();

				foreach(var selectedDuct in selectedDucts) {
					var duct = Model.Project.Current.VContainer.Ducts.TryItem(selectedDuct.Uid);
					foreach(var roomConnect in selectedDuct.RoomConnections) {
						// 最下流のみに VAPP機器が搬器配置されているダクトの選択判定
						var vSystems = Model.VContainer.GetVSystems(Model.Project.Current, roomConnect.Uid, duct);
						if(vSystems.Any()) {
							result = true;
							// Both loops stop at the first duct and room connection that have
							// systems.
							break;
						}
					}
					if(result) {
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// VAPP機器変更View表示
		/// </summary>
		public void VAppChangeViewExecute() {

			// Gathers the appliance infos for the current selection and hands them to the shared
			// overload, which handles undo and refresh.
			var vAppInfoList = GetSelectedVApplianceInfoList();
			VAppChangeViewExecute(vAppInfoList);
		}

		/// <summary>
		/// VAPP機器変更View表示
		/// </summary>
		public void VAppChangeViewExecute(IReadOnlyList<VAppChangeViewModel.VApplianceInfo> vAppInfoList) {
			// 取消・やり直しのための記録開始 
			var record = Model.Project.Current.DoRecordServer.BeginRecord("換気選定: 機器変更");

			// ユーザー定義室の 搬器情報を一覧後、換気機器変更ダイアログを表示
			if (Command.ViewCommands.ShowVAppChangeDialogView(vAppInfoList)) {
				// 全計算実施
				Model.Project.Current.Update();
				// 取消・やり直しのための記録終了 
				Model.Project.Current.DoRecordServer.EndRecord(record);

				// 表示を更新
				Logic.WorkViewLogic.ResetMainViewBind();
			} else {
				// 取消・やり直しのための記録キャンセル
				Model.Project.Current.DoRecordServer.CancelRecord(record, false);
			}
		}

		/// <summary>
		/// VAPP機器追加Commandが実行可能か
		/// </summary>
		/// <returns>実行可能か</returns>
		public bool AddUserVApplianceCanExecuted() {
			// The command needs exactly one selected shape, and that shape must be tagged as a
			// system.
			if (Model.Project.IsCurrent
				&& (ActivePageInfo != null && ActivePageInfo.SelectedShapes != null) 
				&& ActivePageInfo.SelectedShapes.Count == 1) {
				// 1つのシステムを選択していれば実行可能
				return ActivePageInfo.SelectedShapes.Any((shape) => shape.Tag is Logic.VDiagramDrawing.SystemInfoTag);
			}
			return false;

		}
	}
}
