/*
 * Draws interactive feedback for a page: connection points borrowed from linked pages, pasted or
 * dragged shapes that snap to nearby points while they move, a selection rectangle, and guide
 * lines. The dragging path first gathers candidate snap points from every moving shape, shifted by
 * the raw mouse delta, and runs SearchPoint on each one. It then picks a single best hit and turns
 * it into a corrected delta. It searches again at the corrected position and keeps only the marks
 * that still line up. After that it moves the shapes, draws the marks, records line-end
 * connections and writes the snapped location back through the ref argument. The short overloads
 * read the page's mouse-action fields (_mouseActionDrawArgs, _activeActionShapes, _pasteShapesPin,
 * _actionMouseMoveLocation, _actionMouseMoveLineTipConnectionInfoDic), so a drag keeps its state
 * in those fields between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using SWF = System.Windows.Forms;
using Belnedex.DrawingObjects;

namespace Belnedex.DrawingObjects
{
	public partial class SdoPage
	{
		/// <summary>
		/// Draws the connection points of every other page in linkPages that owns function points.
		/// Each page is drawn twice: once, when both pages have a starting point and the two points
		/// differ, with the device view shifted by the offset between them, and once more in the
		/// original view with the candidate flag set to true.
		/// </summary>
		private void DrawOutPageLinkConnectPoint(
			ICollection<SdoPage> linkPages,
			SdoShapeDrawArgs d, bool shapeOnly)
		{
		// 描画する接続点などの算出
		SdoDevice device = d.Device;
		// This page's starting point is read once, outside the loop, and every linked page is
		// compared against it.
		bool isStartingPoint = _shapes.IsStartingPoint();
		SdoPoint thisStartingPoint = _shapes.StartingPoint;

		// The original view origin is saved so that each page's shift is applied from this base
		// and is not added to the previous page's shift.
		double orgViewWorldLeft = device.ViewWorldLeft;
		double orgViewWorldTop = device.ViewWorldTop;
		foreach (SdoPage linkPage in linkPages)
			{
			// The object casts force a reference comparison, so this page itself is skipped even
			// if SdoPage defines its own equality operator.
			if ((object)linkPage != (object)this &&
				linkPage.Shapes.FunctionPointShapeKeys.Count > 0)
				{
				SdoShapeCollection c = linkPage.Shapes;
				bool calcStartingPointFlag = false;
				double dx = 0;
				double dy = 0;

				// The view is shifted only when both pages have a starting point and the points
				// are not identical. For example, this page at (0,0) and the linked page at
				// (100,50) give dx=100 and dy=50.
				if (isStartingPoint &&
					c.IsStartingPoint())
					{
					SdoPoint cStartingPoint = c.StartingPoint;

					if (cStartingPoint.Identical(ref thisStartingPoint) == false)
						{
						dx = cStartingPoint.X - thisStartingPoint.X;
						dy = cStartingPoint.Y - thisStartingPoint.Y;

						calcStartingPointFlag = true;
						} // if (cStartingPoint.Identical(ref thisStartingPoint) == false)
					} // if

				if (calcStartingPointFlag)
					{
					// Moving the view origin by the starting-point offset draws the linked page's
					// points where they line up against this page.
					device.ViewWorldLeft = orgViewWorldLeft + dx;
					device.ViewWorldTop = orgViewWorldTop + dy;
					} // if (calcStartingPointFlag)

				// 接続点などの描画
				c.DrawPageLinkConnectPoints(d, shapeOnly, false);

				// The view must be restored before the second pass and before the next page;
				// otherwise later drawing would keep the shifted origin.
				if (calcStartingPointFlag)
					{
					device.ViewWorldLeft = orgViewWorldLeft;
					device.ViewWorldTop = orgViewWorldTop;
					} // if (calcStartingPointFlag)

				// 水平垂直候補点
				c.DrawPageLinkConnectPoints(d, shapeOnly, true);
				} // if (((object)linkPage != (object)this && ...
			} // foreach ()
		} // DrawOutPageLinkConnectPoint()

		/// <summary>
		/// Uses the page's stored draw args, action shapes, paste pin and connection dictionary.
		/// The snapped location is written back into _actionMouseMoveLocation.
		/// </summary>
		public bool DrawMovingPasteShapes()
		{
		return DrawMovingPasteShapes(_mouseActionDrawArgs, _activeActionShapes, _pasteShapesPin, ref _actionMouseMoveLocation, _actionMouseMoveLineTipConnectionInfoDic);
		} // DrawMovingPasteShapes()

		/// <summary>
		/// Same as the parameterless overload, but draws with the supplied args.
		/// </summary>
		public bool DrawMovingPasteShapes(SdoMouseActionDrawArgs d)
		{
		return DrawMovingPasteShapes(d, _activeActionShapes, _pasteShapesPin, ref _actionMouseMoveLocation, _actionMouseMoveLineTipConnectionInfoDic);
		} // DrawMovingPasteShapes()

		/// <summary>
		/// Moves the shapes by mouseMoveLocation minus mouseDownLocation, possibly corrected toward
		/// a snap point. Returns true when the shapes were redrawn. On return, mouseMoveLocation
		/// holds the corrected location and lineTipConnectionInfoDic holds the connection-point
		/// hits found for each line-type shape.
		/// </summary>
		public bool DrawMovingPasteShapes(
			SdoMouseActionDrawArgs d,
			SdoShapeCollection shapes,
			SdoPoint mouseDownLocation,
			ref SdoPoint mouseMoveLocation,
			Dictionary<SdoShape, SdoLineTipConnectionInfo[]> lineTipConnectionInfoDic)
		{
		bool redrawFlag = false;
		// Raw drag delta. It is replaced further down when a snap target is chosen.
		double dx = mouseMoveLocation.X - mouseDownLocation.X;
		double dy = mouseMoveLocation.Y - mouseDownLocation.Y;
		// The dictionary is emptied first so that a call which finds no connections leaves no
		// entries from an earlier mouse move.
		lineTipConnectionInfoDic.Clear();

		// With a null or empty collection nothing is drawn, dx and dy keep the raw delta, and the
		// method returns false.
		if (shapes != null && shapes.Count > 0)
			{
			bool foundPointOwnShapeFlag = false;
			Dictionary<SdoShape, int[]> lineTypeShapeSearchPointIndexsDic = new Dictionary<SdoShape, int[]>();
			List<SdoSearchPointDatas> searchPointDatasList = new List<SdoSearchPointDatas>();
			List<SdoSearchFoundPointDatas> searchFoundPointDatasList = new List<SdoSearchFoundPointDatas>();

			// When point search is disabled, foundPointOwnShapeFlag stays false and the shapes
			// move by the raw delta with no snap marks.
			if (ActionSearchPointEnabled)
				{
				// Template for area vertices, arc handles, circle, oval, box pins, text base
				// points and point shapes. Each candidate is built from this template after its
				// SearchPoint is set.
				SdoSearchPointDatas spd1 = new SdoSearchPointDatas();
				spd1.SearchPrevPoint = new SdoPoint();
				spd1.SearchPrevPointFlag = false;
				spd1.SearchPoint = new SdoPoint();
				spd1.RightAngleActionMode = false;
				spd1.NormalPointSearch = true;
				spd1.GridLineSearch = true;
				spd1.FunctionPointSearch = true;
				spd1.RightAngleNearConnectPointSearch = false;
				spd1.FunctionPointType = SdoFunctionPointTypes.ConnectPoint;
				spd1.AllowSnaps = _root != null ? _root.AllowSnaps : null;

				// Differs from spd1 only in RightAngleNearConnectPointSearch. It is used for line
				// and polyline vertices, spline ends and function points.
				SdoSearchPointDatas spd2 = new SdoSearchPointDatas();
				spd2.SearchPrevPoint = new SdoPoint();
				spd2.SearchPrevPointFlag = false;
				spd2.SearchPoint = new SdoPoint();
				spd2.RightAngleActionMode = false;
				spd2.NormalPointSearch = true;
				spd2.GridLineSearch = true;
				spd2.FunctionPointSearch = true;
				spd2.RightAngleNearConnectPointSearch = true;
				spd2.FunctionPointType = SdoFunctionPointTypes.ConnectPoint;
				spd2.AllowSnaps = _root != null ? _root.AllowSnaps : null;

				foreach (SdoShape ps in shapes)
					{
					// Remembers where this shape's candidates begin in the list, so that line-type
					// shapes can later find their own results by index range.
					int startSearchPointIndex = searchPointDatasList.Count;
					// Geometry points are added only for top-level shapes, or for ParentAsync
					// shapes whose parent is not moving with them. Function points below are added
					// for every shape.
					if (ps.ParentShapeKey == -1 ||
						(ps.ParentAsync && shapes.Contains(ps.ParentShapeKey) == false))
						{
						switch (ps.ShapeType)
							{
							#region "SdoShapeTypes.線分"
							case SdoShapeTypes.線分:
								// A segment gives up to three candidates: start point, midpoint
								// and end point. Only the two end points set FunctionPointSearch,
								// which is the flag the line-end connection step checks.
								if (ps.WorkDatas.Count >= 2)
									{
									if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.端点) == 0)
										{
										spd2.SearchPoint = ps.WorkDatas[0];
										spd2.SearchPoint.Offset(dx, dy);
										SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd2);
										spd3.FunctionPointSearch = true;
										searchPointDatasList.Add(spd3);
										} // if (ps.NonSnapFlags...
									if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.中点) == 0)
										{
										SdoPoint workData0 = ps.WorkDatas[0];
										SdoPoint workData1 = ps.WorkDatas[1];
										spd2.SearchPoint = SdoTools.GetMiddlePoint(ref workData0, ref workData1);
										spd2.SearchPoint.Offset(dx, dy);
										SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd2);
										spd3.FunctionPointSearch = false;
										searchPointDatasList.Add(spd3);
										} // if (ps.NonSnapFlags...
									if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.端点) == 0)
										{
										spd2.SearchPoint = ps.WorkDatas[ps.WorkDatas.Count - 1];
										spd2.SearchPoint.Offset(dx, dy);
										SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd2);
										spd3.FunctionPointSearch = true;
										searchPointDatasList.Add(spd3);
										} // if (ps.NonSnapFlags...
									} // if (ps.WorkDatas.Count >= 2)
								break;
							#endregion
							#region "SdoShapeTypes.ポリライン"
							case SdoShapeTypes.ポリライン:
							case SdoShapeTypes.直角ポリライン:
								// Both polyline kinds give the two end points, with
								// FunctionPointSearch set, plus the interior vertices at indexes 1
								// to Count-2. With exactly two points the interior loop does not
								// run.
								if (ps.WorkDatas.Count >= 2)
									{
									if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.端点) == 0)
										{
										spd2.SearchPoint = ps.WorkDatas[0];
										spd2.SearchPoint.Offset(dx, dy);
										SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd2);
										spd3.FunctionPointSearch = true;
										searchPointDatasList.Add(spd3);
										} // if (ps.NonSnapFlags...
									if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.交点) == 0)
										{
										for (int i = 1; i <= ps.WorkDatas.Count - 2; i++)
											{
											spd2.SearchPoint = ps.WorkDatas[i];
											spd2.SearchPoint.Offset(dx, dy);
											SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd2);
											spd3.FunctionPointSearch = false;
											searchPointDatasList.Add(spd3);
											} // for () 
										} // if (ps.NonSnapFlags...
									if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.端点) == 0)
										{
										spd2.SearchPoint = ps.WorkDatas[ps.WorkDatas.Count - 1];
										spd2.SearchPoint.Offset(dx, dy);
										SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd2);
										spd3.FunctionPointSearch = true;
										searchPointDatasList.Add(spd3);
										} // if (ps.NonSnapFlags...
									} // if (ps.WorkDatas.Count >= 2)
								break;
							#endregion
							#region "SdoShapeTypes.領域"
							case SdoShapeTypes.領域:
								// Every vertex of the area is a candidate, using the spd1
								// template.
								if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.交点) == 0)
									{
									for (int i = 0; i <= ps.WorkDatas.Count - 1; i++)
										{
										spd1.SearchPoint = ps.WorkDatas[i];
										spd1.SearchPoint.Offset(dx, dy);
										SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd1);
										spd3.FunctionPointSearch = false;
										searchPointDatasList.Add(spd3);
										} // for () 
									} // if (ps.NonSnapFlags...
								break;
							#endregion
							#region "SdoShapeTypes.スプライン"
							case SdoShapeTypes.スプライン:
								if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.端点) == 0)
									{
									// Steps by Count - 1 so only the first and last points are
									// visited. With one point the step is 1 and that point is
									// visited once; with zero points it does not run.
									for (int i = 0; i <= ps.WorkDatas.Count - 1; i += Math.Max(1, ps.WorkDatas.Count - 1))
										{
										spd2.SearchPoint = ps.WorkDatas[i];
										spd2.SearchPoint.Offset(dx, dy);
										SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd2);
										spd3.FunctionPointSearch = true;
										searchPointDatasList.Add(spd3);
										} // for () 
									} // if (ps.NonSnapFlags...
								break;
							#endregion
							#region "SdoShapeTypes.円弧"
							case SdoShapeTypes.円弧:
								// Center-point handles are controlled by the 中心点 flag and all
								// other arc handles by the 中点 flag. Both use spd1.
								if (ps.EditHandles != null)
									{
									for (int i = 0; i <= ps.EditHandles.Count - 1; i++)
										{
										if (ps.EditHandles[i].HandleType == SdoShapeEditHandleTypes.中心点)
											{
											if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.中心点) == 0)
												{
												spd1.SearchPoint = ps.EditHandles[i].Point;
												spd1.SearchPoint.Offset(dx, dy);
												SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd1);
												spd3.FunctionPointSearch = false;
												searchPointDatasList.Add(spd3);
												} // if (ps.NonSnapFlags...
											}
										else
											{
											if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.中点) == 0)
												{
												spd1.SearchPoint = ps.EditHandles[i].Point;
												spd1.SearchPoint.Offset(dx, dy);
												SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd1);
												spd3.FunctionPointSearch = false;
												searchPointDatasList.Add(spd3);
												} // if (ps.NonSnapFlags...
											} // if (.HandleType == ...
										} // for () 
									} // if (ps.EditHandles != null)
								break;
							#endregion
							#region "SdoShapeTypes.円"
							case SdoShapeTypes.円:
								// The circle adds its center, then WorkDatas sampled with a step
								// of Count/8. For example, 64 points give a step of 8 and indexes
								// 0, 8, …, 56.
								if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.中心点) == 0)
									{
									spd1.SearchPoint = ps.Center;
									spd1.SearchPoint.Offset(dx, dy);
									SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd1);
									spd3.FunctionPointSearch = false;
									searchPointDatasList.Add(spd3);
									} // if (ps.NonSnapFlags...
								if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.中点) == 0)
									{
									// ps.WorkDatasの計算は常に行われるので常に更新されている
									for (int i = 0; i <= ps.WorkDatas.Count - 1; i += ps.WorkDatas.Count / 8)
										{
										spd1.SearchPoint = ps.WorkDatas[i];
										spd1.SearchPoint.Offset(dx, dy);
										SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd1);
										spd3.FunctionPointSearch = false;
										searchPointDatasList.Add(spd3);
										} // for () 
									} // if (ps.NonSnapFlags...
								break;
							#endregion
							#region "SdoShapeTypes.楕円"
							case SdoShapeTypes.楕円:
								// The oval center is computed as Pin plus the CenterMiddle pin
								// offset, then moved by the drag delta.
								if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.中心点) == 0)
									{
									// SdoOvalShape::Centerは各プロパティ取得毎に常に計算されるので
									// GetCenterPin，setCenterPinPinOffsets()の呼び出し不要
									// ここではPinの接続点を早く得たいのでre-calcuration(再計算)していまう
									spd1.SearchPoint = ps.Pin;
									spd1.SearchPoint.Offset(ps.GetPinOffset(SdoShapePinTypes.CenterMiddle));
									spd1.SearchPoint.Offset(dx, dy);
									SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd1);
									spd3.FunctionPointSearch = false;
									searchPointDatasList.Add(spd3);
									} // if (ps.NonSnapFlags...
								// Perimeter samples are chosen with the same Count/8 step as for
								// the circle.
								if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.中点) == 0)
									{
									// ps.WorkDatasの計算は常に行われるので常に更新されている
									for (int i = 0; i <= ps.WorkDatas.Count - 1; i += ps.WorkDatas.Count / 8)
										{
										spd1.SearchPoint = ps.WorkDatas[i];
										spd1.SearchPoint.Offset(dx, dy);
										SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd1);
										spd3.FunctionPointSearch = false;
										searchPointDatasList.Add(spd3);
										} // for () 
									} // if (ps.NonSnapFlags...
								break;
							#endregion
							#region 外形シェイプ系（長方形，テキスト）の図形
							case SdoShapeTypes.長方形:
							case SdoShapeTypes.テキスト:
							case SdoShapeTypes.イメージ:
							case SdoShapeTypes.グループ:
								// Walks the nine pin positions. CenterMiddle is controlled by 中心点,
								// the four edge midpoints by 中点, and the four corners by 端点. Each
								// point is Pin plus that pin's offset plus the drag delta.
								for (int i = 0; i <= 8; i++)
									{
									SdoShapePinTypes pinType = SdoShapePinTypes.LeftBottom;
									switch (i)
										{
										case 0: pinType = SdoShapePinTypes.LeftBottom; break;
										case 1: pinType = SdoShapePinTypes.CenterBottom; break;
										case 2: pinType = SdoShapePinTypes.RightBottom; break;
										case 3: pinType = SdoShapePinTypes.RightMiddle; break;
										case 4: pinType = SdoShapePinTypes.RightTop; break;
										case 5: pinType = SdoShapePinTypes.CenterTop; break;
										case 6: pinType = SdoShapePinTypes.LeftTop; break;
										case 7: pinType = SdoShapePinTypes.LeftMiddle; break;
										case 8: pinType = SdoShapePinTypes.CenterMiddle; break;
										} // switch (i)

									switch (pinType)
										{
										case SdoShapePinTypes.CenterMiddle:
											if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.中心点) == 0)
												{
												// SdoOvalShape::Pinは各プロパティ取得毎に常に計算されるので
												// GetCenterPin，setCenterPinPinOffsets()の呼び出し不要
												// SdoRectShape::Pinはre-clacuration(再計算)を行う，ただし，
												// Update()，RetryFrom()の段階ですでに再計算終了している
												spd1.SearchPoint = ps.Pin;
												spd1.SearchPoint.Offset(ps.GetPinOffset(pinType));
												spd1.SearchPoint.Offset(dx, dy);
												SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd1);
												spd3.FunctionPointSearch = false;
												searchPointDatasList.Add(spd3);
												} // if (ps.NonSnapFlags...
											break;
										case SdoShapePinTypes.LeftMiddle:
										case SdoShapePinTypes.CenterTop:
										case SdoShapePinTypes.CenterBottom:
										case SdoShapePinTypes.RightMiddle:
											if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.中点) == 0)
												{
												spd1.SearchPoint = ps.Pin;
												spd1.SearchPoint.Offset(ps.GetPinOffset(pinType));
												spd1.SearchPoint.Offset(dx, dy);
												SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd1);
												spd3.FunctionPointSearch = false;
												searchPointDatasList.Add(spd3);
												} // if (ps.NonSnapFlags...
											break;
										default:
											if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.端点) == 0)
												{
												spd1.SearchPoint = ps.Pin;
												spd1.SearchPoint.Offset(ps.GetPinOffset(pinType));
												spd1.SearchPoint.Offset(dx, dy);
												SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd1);
												spd3.FunctionPointSearch = false;
												searchPointDatasList.Add(spd3);
												} // if (ps.NonSnapFlags...
											break;
										} // switch

									} // for (i = 0; i <= 8; i++)

								// テキスト図形の特殊吹き出し基点の追加
								if (ps.ShapeType == SdoShapeTypes.テキスト)
									{
									// Text shapes add the first point of their drawer line as a
									// candidate only when that base point is not locked, the line
									// is drawn, at least one point exists, and end points are not
									// excluded.
									SdoTextShape ts = (SdoTextShape)ps;

									if (ts.TextDrawerLineBasePointMoveLock == false &&
										ts.TextDrawerLineDraw && ts.TextDrawerLinePoints.Count > 0 &&
										(ps.NonSnapFlags & SdoShapeNonSnapFlags.端点) == 0)
										{
										spd1.SearchPoint = ts.TextDrawerLinePoints[0];
										spd1.SearchPoint.Offset(dx, dy);
										SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd1);
										spd3.FunctionPointSearch = false;
										searchPointDatasList.Add(spd3);
										} // if (ps.TextDrawerLinePoints.Count > 0)
									} // if (ps.ShapeType)

								break;
							#endregion
							#region "SdoShapeTypes.点"
							case SdoShapeTypes.点:
							case SdoShapeTypes.図面間表示位置同期点:
								// Both point kinds give their center only.
								if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.中心点) == 0)
									{
									spd1.SearchPoint = ps.Center;
									spd1.SearchPoint.Offset(dx, dy);
									SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd1);
									spd3.FunctionPointSearch = false;
									searchPointDatasList.Add(spd3);
									} // if (ps.NonSnapFlags...
								break;
							#endregion
							} // switch (shape.Type)
						} // if (ps.ParentShapeKey == -1 || ...

					// Connect-type function points are added for each moving shape, with
					// FunctionPointSearch set, unless the 接続点 flag excludes them.
					if ((ps.NonSnapFlags & SdoShapeNonSnapFlags.接続点) == 0)
						{
						// Functionポイントのアタッチ
						// 距離が離れたフードバックをページ(全図形)に対して表示するので
						// 他の図形で移動中のものも対象とする
						for (int i = 0; i <= ps.FunctionPoints.Count - 1; i++)
							{
							SdoFunctionPoint fp = ps.FunctionPoints[i];

							if (fp.Type == SdoFunctionPointTypes.ConnectPoint)
								{
								spd2.SearchPoint = fp.Location;
								spd2.SearchPoint.Offset(dx, dy);
								SdoSearchPointDatas spd3 = new SdoSearchPointDatas(spd2);
								spd3.FunctionPointSearch = true;
								searchPointDatasList.Add(spd3);
								} // if (fp.Type ...
							} // for (i = 0 ...
						} // if ((ps.NonSnapFlags)...

					// Stores the inclusive index range [start, Count-1]. If the shape added no
					// candidates the range is empty (end = start - 1), and the connection loop
					// below does not run for it.
					if (SdoLineTipConnectionInfo.IsLineTypeShape(ps))
						lineTypeShapeSearchPointIndexsDic.Add(ps, new Int32[] { startSearchPointIndex, searchPointDatasList.Count - 1 });
					} // foreach

				// Each candidate gets one entry in searchFoundPointDatasList, null when nothing
				// was found, so both lists stay index-aligned for every later step.
				foreach (SdoSearchPointDatas spd in searchPointDatasList)
					{
					SdoSearchFoundPointDatas sfpd = new SdoSearchFoundPointDatas();

					// ここで物体に離れた位置の着マススナップを表示するのでallowFarPointは有効にする
					if (SearchPoint(spd,
						sfpd,
						true) == true /* allowFarPoint */)
						{
						searchFoundPointDatasList.Add(sfpd);
						foundPointOwnShapeFlag = true;
						}
					else
						{
						searchFoundPointDatasList.Add(null);
						} // if (SearchPoint()
					} // foreach ()

				// Chooses the best hit. The first valid hit is taken. A lower SnapType value
				// replaces it. When SnapTypes are equal, a hit with more right-angle near connect
				// points wins; otherwise a strictly shorter distance wins, but only while the
				// current best has no such points.
				if (foundPointOwnShapeFlag)
					{
					double minDis = Double.MaxValue;
					Int32 minDisSearchFoundPointDatasIndex = -1;
					SdoSnapTypes minDisSnapType = SdoSnapTypes.MaxValue;
					Int32 minDisRightAngleNearConnectPointCount = 0;
					for (int i = 0; i <= searchPointDatasList.Count - 1; i++)
						{
						// 測位後の図形でのみ算定に参加する
						// searchPointDataList，searchFoundPointDatasListは同一Indexに対応する
						if (searchFoundPointDatasList[i] != null && searchFoundPointDatasList[i].SnapType != SdoSnapTypes.なし)
							{
							bool changeFlag = false;
							// Distance between the shifted candidate and its found point. For
							// example, candidate (10,10) with found point (12,10) gives 2, which a
							// later hit of the same type at distance 1 would replace.
							double dis = SdoTools.GetPointDistance(ref searchPointDatasList[i].SearchPoint,
								ref searchFoundPointDatasList[i].FoundPoint);

							if (minDisSearchFoundPointDatasIndex < 0)
								{
								changeFlag = true;
								}
							else
								{
								if (searchFoundPointDatasList[i].SnapType < minDisSnapType)
									{
									changeFlag = true;
									}
								else if (searchFoundPointDatasList[i].SnapType == minDisSnapType)
									{
									// minDisSnapType == SdoSnapTypes.接続点のとき直角近傍グリッド接続点以外の
									// 接続点が見つかったケースであるのでminDisの判定は行われない
									if (searchFoundPointDatasList[i].RightAngleNearConnectPoints != null &&
										searchFoundPointDatasList[i].RightAngleNearConnectPoints.Count > minDisRightAngleNearConnectPointCount)
										{
										changeFlag = true;
										}
									else if (minDisRightAngleNearConnectPointCount == 0 &&
										SdoPoint.IdenticalPointValue(dis, minDis) == false && dis < minDis)
										{
										changeFlag = true;
										}
									}
								}

							if (changeFlag)
								{
								minDisSearchFoundPointDatasIndex = i;
								minDis = dis;
								minDisSnapType = searchFoundPointDatasList[i].SnapType;

								if (searchFoundPointDatasList[i].RightAngleNearConnectPoints != null)
									minDisRightAngleNearConnectPointCount = searchFoundPointDatasList[i].RightAngleNearConnectPoints.Count;
								else
									minDisRightAngleNearConnectPointCount = 0;
								} // if (changeFlag
							} // if (searchFoundPointDatasList[i] ...
						} // for ()

					// Stays (0,0) when no hit qualifies, so the later offsets leave the points
					// where they are.
					SdoPoint offsetPoint = new SdoPoint();

					if (minDisSearchFoundPointDatasIndex >= 0)
						{
						// Correction that carries the best candidate onto its found point. For
						// example, search (30,5) with found (32,4) gives (2,-1).
						offsetPoint = new SdoPoint(
							searchFoundPointDatasList[minDisSearchFoundPointDatasIndex].FoundPoint.X -
								searchPointDatasList[minDisSearchFoundPointDatasIndex].SearchPoint.X,
							searchFoundPointDatasList[minDisSearchFoundPointDatasIndex].FoundPoint.Y -
								searchPointDatasList[minDisSearchFoundPointDatasIndex].SearchPoint.Y);

						// In right-angle mode the correction is kept on one axis only: X when the
						// mouse moved horizontally, otherwise Y.
						if (_root.RightAngleActionMode)
							{
							if (mouseMoveLocation.X != mouseDownLocation.X)
								offsetPoint.Y = 0;
							else
								offsetPoint.X = 0;
							} // if (_root.RightAngleActionMode)

						// Corrected delta. For example, a raw (30,5) plus (2,-1) gives (32,4); in
						// right-angle mode after a horizontal move it gives (32,5).
						dx = mouseMoveLocation.X - mouseDownLocation.X + offsetPoint.X;
						dy = mouseMoveLocation.Y - mouseDownLocation.Y + offsetPoint.Y;
						} // if (minDisSearchFoundPointDatasIndex >= 0)

					// When the corrected delta is zero in both axes, the re-check is skipped and
					// the first search results are kept.
					if (SdoPoint.IdenticalPointValue(dx, 0) == false || SdoPoint.IdenticalPointValue(dy, 0) == false)
						{
						for (int i = 0; i <= searchPointDatasList.Count - 1; i++)
							{
							// Every candidate is shifted by the same correction and searched
							// again, so the marks reflect where the shapes will actually be drawn.
							searchPointDatasList[i].SearchPoint.Offset(offsetPoint);

							SdoSearchFoundPointDatas spd = new SdoSearchFoundPointDatas();

							// ここで物体に離れた位置の着マススナップを表示するのでallowFarPointは有効にする
							if (SearchPoint(searchPointDatasList[i],
								spd,
								true) == true /* allowFarPoint */)
								{
								// A hit that does not coincide with the shifted point is kept only
								// for 水平垂直先の接続点 when it shares the point's X or Y. It then keeps
								// only the near points on that same line and is pulled onto the
								// point along the other axis.
								SdoPoint snapPoint = searchPointDatasList[i].SearchPoint;
								if (spd.FoundPoint.Identical(ref snapPoint) == false)
									{
									if (spd.SnapType == SdoSnapTypes.水平垂直先の接続点)
										{
										if (spd.FoundPoint.IdenticalX(snapPoint.X))
											{
											for (int j = spd.RightAngleNearConnectPoints.Count - 1; j >= 0; j--)
												{
												if (spd.RightAngleNearConnectPoints[j].IdenticalX(snapPoint.X) == false)
													spd.RightAngleNearConnectPoints.RemoveAt(j);
												} // for ()

											spd.FoundPoint.Y = snapPoint.Y;
											spd.RightAngleNearConnectPoint = spd.FoundPoint;
											}
										else if (spd.FoundPoint.IdenticalY(snapPoint.Y))
											{
											for (int j = spd.RightAngleNearConnectPoints.Count - 1; j >= 0; j--)
												{
												if (spd.RightAngleNearConnectPoints[j].IdenticalY(snapPoint.Y) == false)
													spd.RightAngleNearConnectPoints.RemoveAt(j);
												} // for ()

											spd.FoundPoint.X = snapPoint.X;
											spd.RightAngleNearConnectPoint = spd.FoundPoint;
											}
										else
											{
											// It shares neither axis, so the mark is dropped.
											spd = null;
											} // if (spd.IdenticalX()
										}
									else
										{
										spd = null; // 位置が一致しないときの着マス表示拒否
										} // if spd.SnapType == SdoSnapTypes.水平垂直先の接続点)
									} // if (FoundPoint.Identical(SearchPoint) == false)
								} // if (SearchPoint()

							// Overwrites the first search result at the same index, possibly with
							// null, which keeps the lists aligned.
							searchFoundPointDatasList[i] = spd;
							} // for ()
						} // if (SdoPoint.IdenticalPointValue(dx, 0) == false...
					} // if (foundPointOwnShapeFlag)
				} // if (ActionSearchPointEnabled)

			// Shapes are redrawn when the corrected delta is nonzero, or when they belong to
			// another page; the second case covers a zero delta, such as the first move of a paste
			// from elsewhere.
			if (SdoPoint.IdenticalPointValue(dx, 0) == false ||
				SdoPoint.IdenticalPointValue(dy, 0) == false ||
				(object)shapes.Page != (object)this)
				{
				shapes.DrawMoving(d, dx, dy); // 移動量による再描画

				if (foundPointOwnShapeFlag)
					{
					// 着マス(近点/交点/開店)のサーチ結果を線引き始点に適用するルーチンの追加
					if (IsAutoLineTipConnection)
						{
						// For each line-type shape, collects the hits within its own index range
						// that came from FunctionPointSearch candidates and snapped to a shape's
						// 接続点. Each hit is stored as the target shape key plus function point
						// index.
						foreach (KeyValuePair<SdoShape, Int32[]> dictionaryValue in lineTypeShapeSearchPointIndexsDic)
							{
							int startSearchPointIndex = dictionaryValue.Value[0];
							int endSearchPointIndex = dictionaryValue.Value[1];
							List<SdoLineTipConnectionInfo> lineTipConnectionInfoList = null;
							for (int i = startSearchPointIndex; i <= endSearchPointIndex; i++)
								{
								if (searchPointDatasList[i].FunctionPointSearch &&
									searchFoundPointDatasList[i] != null &&
									searchFoundPointDatasList[i].Shape != null &&
									searchFoundPointDatasList[i].SnapType == SdoSnapTypes.接続点)
									{
									if (lineTipConnectionInfoList == null)
										lineTipConnectionInfoList = new List<SdoLineTipConnectionInfo>();

									lineTipConnectionInfoList.Add(
										new SdoLineTipConnectionInfo(
											searchFoundPointDatasList[i].Shape.Key,
											searchFoundPointDatasList[i].FunctionPointIndex));
									} // if (searchFoundPointDatasList...
								} // for ()

							// Entries are added only for shapes with at least one connection, so a
							// missing key means no connection.
							if (lineTipConnectionInfoList != null)
								lineTipConnectionInfoDic.Add(dictionaryValue.Key, lineTipConnectionInfoList.ToArray());
							} // foreach ()
						} // if

					// 「元水平垂直状態維持」の水平垂直候補点は各引張線接続点は描かないようにするため「接続点」の前段に置く，
					// そうでないと打点数量が過大になる
					for (int i = 0; i <= searchFoundPointDatasList.Count - 1; i++)
						{
						// First pass draws every hit other than 接続点.
						if (searchFoundPointDatasList[i] != null && searchFoundPointDatasList[i].SnapType != SdoSnapTypes.なし &&
							searchFoundPointDatasList[i].SnapType != SdoSnapTypes.接続点)
							{
							DrawSearchPointSnapMark(searchPointDatasList[i], searchFoundPointDatasList[i]);
							}
						}
					// Second pass draws the 接続点 hits, after the others as the comment above
					// requires.
					for (int i = 0; i <= searchFoundPointDatasList.Count - 1; i++)
						{
						// 操作図面エレメントにスナップしたときの線引き算定，マーキング
						if (searchFoundPointDatasList[i] != null && searchFoundPointDatasList[i].SnapType == SdoSnapTypes.接続点)
							{
							DrawSearchPointSnapMark(searchPointDatasList[i], searchFoundPointDatasList[i]);
							}
						} // for ()
					} // if (foundPointOwnShapeFlag)

				// True whenever the shapes were redrawn, even when no snap was found.
				redrawFlag = true;
				} // if (SdoPoint.IdenticalPointValue(dx,
			} // if (shapes != null && ...

		// Writes the snapped location back to the caller. With no correction this is the same
		// location that was passed in.
		mouseMoveLocation.X = mouseDownLocation.X + dx;
		mouseMoveLocation.Y = mouseDownLocation.Y + dy;

		return redrawFlag;
		} // DrawMovingPasteShapes()

		/// <summary>
		/// Draws a rectangle outline between two world points as four device-space lines, so it
		/// works whichever corner p1 and p2 are.
		/// </summary>
		public void DrawSelectionRect(ref SdoPoint p1, ref SdoPoint p2)
		{
		SdoMouseActionDrawArgs d = _mouseActionDrawArgs;
		SdoDevice device = d.Device;
		Point dp1 = device.GetDevicePoint(ref p1);
		Point dp2 = device.GetDevicePoint(ref p2);

		System.Drawing.Graphics g = d.Device.Graph;
		// The edges run along rows dp2.Y and dp1.Y and columns dp1.X and dp2.X.
		g.DrawLine(d.SelectionRectPen, dp1.X, dp2.Y, dp2.X, dp2.Y);
		g.DrawLine(d.SelectionRectPen, dp1.X, dp1.Y, dp1.X, dp2.Y);
		g.DrawLine(d.SelectionRectPen, dp2.X, dp1.Y, dp2.X, dp2.Y);
		g.DrawLine(d.SelectionRectPen, dp1.X, dp1.Y, dp2.X, dp1.Y);
		} // DrawSelectionRect()

		/// <summary>
		/// Draws a guide from startp toward endp that continues to the edge of the view. Only the
		/// direction counts, not where endp lies.
		/// </summary>
		private void DrawPoleLine(SdoMouseActionDrawArgs d,
			ref SdoPoint startp, ref SdoPoint endp)
		{
		SdoDevice thisDevice = d.Device;
		Point sp = thisDevice.GetDevicePoint(ref startp);
		Point ep = thisDevice.GetDevicePoint(ref endp);
		Point extendedEp = new Point();

		// On the same device row, the line runs to the right edge when the end point is to the
		// right, otherwise to x=0. Identical points therefore go to x=0.
		if (sp.Y == ep.Y)
			{
			if (sp.X < ep.X)
				extendedEp = new Point(thisDevice.ViewDeviceWidth, sp.Y);
			else
				extendedEp = new Point(0, sp.Y);
			}
		else if (sp.Y < ep.Y)
			{
			extendedEp = new Point(sp.X, thisDevice.ViewDeviceHeight);
			}
		else
			{
			extendedEp = new Point(sp.X, 0);
			} // if (sp.Y == ep.Y)

		thisDevice.Graph.DrawLine(d.PoleLinePen,
			sp,
			extendedEp);
		} // DrawPoleLine()

		/// <summary>
		/// Draws one straight pole-pen line from startp to each point in endps. A null list draws
		/// nothing.
		/// </summary>
		private void DrawConnectPointGuideLine(SdoMouseActionDrawArgs d,
			ref SdoPoint startp, List<SdoPoint> endps)
		{
		if (endps != null)
			{
			SdoDevice thisDevice = d.Device;
			Point sp = thisDevice.GetDevicePoint(ref startp);

			foreach (SdoPoint endp in endps)
				{
				// Copied to a local because a foreach iteration variable cannot be passed by ref.
				SdoPoint ep = endp;
				Point p = thisDevice.GetDevicePoint(ref ep);

				thisDevice.Graph.DrawLine(d.PoleLinePen, sp, p);
				} // foreach()
			} // if (endps != null)
		} // DrawConnectPointGuideLine()
	}

} // Belnedex.DrawingObjects
