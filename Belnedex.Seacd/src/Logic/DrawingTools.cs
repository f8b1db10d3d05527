/*
 * Holds the selection helpers for a CAD drawing page, along with colour constants, a frame-drawing
 * routine, a bitmap resizer and a unit conversion. CreateSelectedShapes turns a click or a drag
 * rectangle into hits, filters them through the CanSelectShape delegate, and passes each hit to
 * UpdateShapeList. UpdateShapeList reads the current Ctrl/Shift state to decide whether the hit is
 * added to or removed from DrawingPageInfo.SelectedShapes. That set is changed in place and is
 * shared with UpdatedSelectedShapes, which rebuilds it by Tag after the page's shapes change.
 */
using Belnedex.DrawingObjects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Belnedex.Seacd.Logic
{
	/// <summary>
	/// 描画用のツールコレクション。
	/// </summary>
	internal static class DrawingTools
	{
		//---------------------------------------------
		// Fields
		//---------------------------------------------
		#region 塗りつぶしの色指定
		public static readonly Color acZoneSelectedFillColor = Color.FromArgb(128, SystemColors.Highlight);
		/// <summary>
		/// Unselected fills use alpha 1, so the white is almost invisible; selected fills use alpha
		/// 128, so shapes underneath stay visible.
		/// </summary>
		public static readonly Color acZoneNotSelectedFillColor = Color.FromArgb(1, Color.White);

		[Obsolete]
		public static readonly Color applianceSelectedFillColor = Color.FromArgb(128, SystemColors.Highlight);
		[Obsolete]
		public static readonly Color applianceNotSelectedFillColor = Color.FromArgb(1, Color.White);

		[Obsolete]
		public static readonly Color ductSelectedFillOpaqueColor = Color.FromArgb(255, 0x7F, 0xBB, 0xEB);
		[Obsolete]
		public static readonly Color ductNotSelectedFillOpaqueColor = Color.FromArgb(1, Color.White);

		public static readonly Color acZoneSelectedInactiveFillColor = Color.FromArgb(128, Color.LightSteelBlue);
		[Obsolete]
		public static readonly Color applianceSelectedInactiveFillColor = Color.FromArgb(128, Color.LightSteelBlue);
		[Obsolete]
		public static readonly Color ductSelectedInactiveFillColor = Color.FromArgb(255, 0xD7, 0xE1, 0xEE);

		public static readonly Color systemSelectedFillColor = Color.FromArgb(128, SystemColors.Highlight);
		public static readonly Color systemNotSelectedFillColor = Color.FromArgb(1, Color.White);

		public static readonly Color roomSelectedFillColor = Color.FromArgb(128, SystemColors.Highlight);
		public static readonly Color roomNotSelectedFillColor = Color.FromArgb(1, Color.White);
		public static readonly Color roomSelectedInactiveFillColor = Color.FromArgb(128, Color.LightSteelBlue);
		#endregion

		#region 枠線の色指定
		public static readonly Color systemSelectedLineColor = Color.FromArgb(255, SystemColors.Highlight);
		#endregion

		//---------------------------------------------
		// Methods
		//---------------------------------------------
		#region 領域選択

		/// <summary>
		/// 指定の矩形領域内に含まれるShape一覧を取得する。
		/// </summary>
		/// <param name="pageInfo">対象ページ情報。</param>
		/// <param name="sdoRectRegion">対象矩形領域。</param>
		/// <param name="removeShapeList">除外するShapeのリスト。Ctrl属性で使用。定義だけでnullでOK</param>
		/// <param name="canSelectShape">canSelectShapeクラス</param>
		/// <returns>取得したShapeのリスト。エラー時は null を返す。</returns>
		public static HashSet<SdoShape> CreateSelectedShapes(DrawingPageInfo pageInfo, SdoRectRegion sdoRectRegion, HashSet<SdoShape> removeShapeList, CanSelectShape canSelectShape)
		{
			// The region counts as a click only when its two corners are identical; otherwise it
			// is treated as a drag rectangle.
			SdoPoint p2 = sdoRectRegion.ToPoint2();
			bool sameP1P2 = sdoRectRegion.ToPoint1().Identical(ref p2);

			// A null selection set is created here, so the result and the page state are always
			// the same non-null set instance.
			if (pageInfo.SelectedShapes == null)
				pageInfo.SelectedShapes = new HashSet<SdoShape>();

			if (sameP1P2)
			{
				// Converts the fixed pixel hit margin into world units at the current zoom, so the
				// clickable tolerance stays the same on screen.
				double hitTestShapeMarginPixel = pageInfo.Page.ScreenDevice.GetWorldWidth(SdoConstants.HitTestShapeMarginPixel);

				// クリック時はピンポイントで1つのみを対象とする。
				SdoRectRegion extendedRectRegion = new SdoRectRegion(sdoRectRegion.X1 - hitTestShapeMarginPixel, sdoRectRegion.Y1 - hitTestShapeMarginPixel, sdoRectRegion.X2 + hitTestShapeMarginPixel, sdoRectRegion.Y2 + hitTestShapeMarginPixel);
				// Candidates that the delegate rejects are dropped before the hit test, so an
				// unselectable shape on top never blocks one below it.
				IEnumerable<SdoShape> candidates = pageInfo.Page.Shapes.SearchShapeList(extendedRectRegion).Where(item => canSelectShape.Invoke(item));
				// Only the first candidate whose bounds contain the click point is taken, so at
				// most one shape changes per click, in the order SearchShapeList returns them.
				SdoShape selectedShape = candidates.FirstOrDefault(item => item.RectRegion.InPoint(extendedRectRegion.Center));

				if (selectedShape != null)
					pageInfo.SelectedShapes = UpdateShapeList(pageInfo.SelectedShapes, removeShapeList, selectedShape);
			}
			else
			{
				// 領域が指定された場合は、その領域に入っている Shape をすべて対象とする。
				foreach (var shape in pageInfo.Page.Shapes.Where(item => canSelectShape.Invoke(item)))
				{
					// A shape is hit only when both corners of its bounds lie inside the drag
					// rectangle; a shape that is merely crossed by the rectangle is not selected.
					if (sdoRectRegion.InPoint(shape.RectRegion.ToPoint1()) && sdoRectRegion.InPoint(shape.RectRegion.ToPoint2()))
						pageInfo.SelectedShapes = UpdateShapeList(pageInfo.SelectedShapes, removeShapeList, shape);
				}
			}
			// This returns the same set object that pageInfo holds, already updated in place.
			return pageInfo.SelectedShapes;
		}

		/// <summary>
		/// Uses the same margin-extended click test, but applies no selectability filter and no
		/// one-shape limit, so every shape whose bounds contain the point is returned. The Where is
		/// deferred, so the test runs when the result is enumerated.
		/// </summary>
		public static IEnumerable<SdoShape> GetSdoShape(SdoPage page, SdoRectRegion sdoRectRegion)
		{
			double hitTestShapeMarginPixel = page.ScreenDevice.GetWorldWidth(SdoConstants.HitTestShapeMarginPixel);

			SdoRectRegion extendedRectRegion = new SdoRectRegion(sdoRectRegion.X1 - hitTestShapeMarginPixel, sdoRectRegion.Y1 - hitTestShapeMarginPixel, sdoRectRegion.X2 + hitTestShapeMarginPixel, sdoRectRegion.Y2 + hitTestShapeMarginPixel);
			var shapes = page.Shapes.SearchShapeList(extendedRectRegion);

			var candidates = shapes.Where(item => item.RectRegion.InPoint(extendedRectRegion.Center));
			
			return candidates;
		}

		/// <summary>
		/// 選択情報リストを最新の状態にする。
		/// </summary>
		/// <param name="pageInfo">対象ページ情報。</param>
		public static void UpdatedSelectedShapes(DrawingPageInfo pageInfo)
		{
			// SelectedShapes must be non-null here. Tags are captured before clearing, so shape
			// objects that were recreated with the same Tag become selected again, and every page
			// shape sharing a selected Tag is included.
			HashSet<object> selectedShapeTags = new HashSet<object>(pageInfo.SelectedShapes.Select(shape => (object)shape.Tag));

			pageInfo.SelectedShapes.Clear();

			foreach (SdoShape shape in pageInfo.Page.Shapes)
			{
				if (selectedShapeTags.Contains(shape.Tag))
					pageInfo.SelectedShapes.Add(shape);
			}
		}

		/// <summary>
		/// 指定したShapeの外形線と、指定された直線との交点を取得する。
		/// </summary>
		/// <param name="shape">対象Shape。</param>
		/// <param name="lineP1">対象直線の始点。</param>
		/// <param name="lineP2">対象直線の終点。</param>
		/// <returns>取得した交点のリスト。</returns>
		public static List<SdoPoint> GetIntersectPoints(SdoShape shape, SdoPoint lineP1, SdoPoint lineP2)
		{
			// Returns an empty list when no edge touches the line.
			List<SdoPoint> pointList = new List<SdoPoint>();

			SdoLine line = new SdoLine(lineP1, lineP2);

			SdoShapeList childShapeList = shape.GetAllChildShapeList();

			// The shape itself is placed first, so its own outline is tested along with all of its
			// descendants.
			childShapeList.Insert(0, shape);

			foreach (SdoShape childShape in childShapeList)
			{
				// Circle segments are skipped, so arcs never contribute intersection points.
				if (childShape.ShapeType == SdoShapeTypes.CircleSegment)
				{
					continue;
				}

				// The Closed flag decides whether a closing edge from the last point back to the
				// first is included.
				List<SdoLine> workLineList = childShape.WorkDatas.ToLineList(childShape.Closed);

				foreach (SdoLine workLine in workLineList)
				{
					// An edge endpoint that coincides with either line endpoint is taken as-is,
					// and no intersection is computed for that edge. A vertex shared by two edges
					// can therefore appear twice in the list.
					if (workLine.P1.Identical(ref lineP1) || workLine.P1.Identical(ref lineP2))
					{
						pointList.Add(workLine.P1);

						continue;
					}

					if (workLine.P2.Identical(ref lineP1) || workLine.P2.Identical(ref lineP2))
					{
						pointList.Add(workLine.P2);

						continue;
					}

					SdoPoint intersectPoint = new SdoPoint(0.0, 0.0);

					if (workLine.IntersectLine(line, ref intersectPoint))
						pointList.Add(intersectPoint);
				}
			}

			return pointList;
		}

		#endregion

		#region 四季図
		public static void DrawCadRect(SdoPage page, SdoPaperKeys paperKey, SdoLayer lineLayer, SdoLayer textLayer)
		{
			SdoRectangleShape CadRect = null;

			switch (paperKey)
			{
				// スリーブ
				case SdoPaperKeys.SmallSize:
					// Chooses the frame size from the paper key: SmallSize gets its own rectangle,
					// and every other key falls back to the default one. Only lineLayer receives
					// the rectangle.
					CadRect = page.Shapes.AddRectangle(20, 50, 821, 20, lineLayer.Key);
					break;
				// 四季図
				default:
					CadRect = page.Shapes.AddRectangle(15, 36, 579, 15, lineLayer.Key);
					break;
			}
			// 線の色
			CadRect.LineDraw = true;
			CadRect.LineStyle = DashStyle.Solid;
			CadRect.LineColor = Color.Yellow;
			// Refresh is called after the line properties are set, so the shape picks up the solid
			// yellow outline.
			CadRect.Refresh();
		}
		#endregion

		#region 画像
		/// <summary>
		/// ビットマップ イメージのサイズを変更する。
		/// </summary>
		/// <param name="bitmap">元ビットマップ イメージ。</param>
		/// <param name="width">作成サイズ幅。</param>
		/// <param name="height">作成サイズ高。</param>
		/// <param name="isFixedAspect">true:アスペクト比を保持、false：作成サイズで出力。</param>
		/// <param name="interpolationMode">描画モード。</param>
		/// <param name="backColor">背景色。</param>
		/// <returns>元ビットマップ イメージのクローン。</returns>
		public static Bitmap ResizeBitmap(Bitmap bitmap, int width, int height, bool isFixedAspect, InterpolationMode interpolationMode, Color backColor)
		{
			// When the bitmap is null or already the requested size, the input instance itself is
			// returned and no new bitmap is created.
			Bitmap _bitmap = bitmap;

			if (bitmap != null)
			{
				if (width != bitmap.Width || height != bitmap.Height)
				{
					// Outside the letterbox case the new bitmap is never cleared, so the area the
					// image leaves uncovered keeps the Bitmap constructor's default pixels.
					_bitmap = new Bitmap(width, height);

					using (Graphics g = Graphics.FromImage(_bitmap))
					{
						g.InterpolationMode = interpolationMode;

						Rectangle rect = new Rectangle(0, 0, _bitmap.Width, _bitmap.Height);

						if (isFixedAspect)
						{
							if (bitmap.Width != rect.Width || bitmap.Height != rect.Height)
							{
								double baseRatio = (double)bitmap.Width / bitmap.Height;
								double fixedRatio = (double)width / height;

								if (baseRatio != fixedRatio)
								{
									// Letterboxes the image. Example: a 400x200 source (ratio 2)
									// into a 100x100 target (ratio 1) gives a 100x50 rect at Y=25.
									// A taller source instead fills the full height and is centred
									// horizontally.
									if (baseRatio >= fixedRatio)
									{
										rect.Width = _bitmap.Width;
										rect.X = 0;
										rect.Height = (int)(_bitmap.Width / baseRatio);
										rect.Y = (_bitmap.Height - rect.Height) / 2;
									}
									else
									{
										rect.Height = _bitmap.Height;
										rect.Y = 0;
										rect.Width = (int)(_bitmap.Height * baseRatio);
										rect.X = (_bitmap.Width - rect.Width) / 2;
									}

									// backColor is applied only when the aspect ratios differ,
									// which is the case where bands are left around the image.
									g.Clear(backColor);
								}
							}
						}

						// Without a fixed aspect, rect still spans the whole target, so the image
						// is stretched to width x height.
						g.DrawImage(bitmap, rect, new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
					}
				}
			}

			return _bitmap;
		}
		#endregion

		#region 数値

		/// <summary>
		/// ポイント(Points)をミリメートル(Millimeter)単位の値に変換します。
		/// </summary>
		/// <param name="point">ポイント。</param>
		/// <returns>ミリメートル単位の値。</returns>
		public static double PointToMillimeter(double point)
		{
			// One inch is 25.4 mm and 72 points, so 72 pt gives 25.4 mm and 10 pt gives about 3.53
			// mm.
			double millimeter = point * 25.4 / 72;

			return millimeter;
		}

		#endregion

		#region デリゲート
		/// <summary>
		/// 対象シェイムを選択するか否かの処理を実行する。
		/// </summary>
		/// <param name="shape">対象シェイム。</param>
		/// <returns>true:選択する、false:選択しない。</returns>
		public delegate bool CanSelectShape(SdoShape shape);
		#endregion

		#region 空間
		
		/// <summary>
		/// 修飾キーの状態に応じて、選択Shapeのリストを更新する。
		/// </summary>
		/// <param name="preShapeList">現在の選択Shapeのリスト。</param>
		/// <param name="removeShapeList">選択を解除したShapeのリスト。</param>
		/// <param name="shape">対象Shape。</param>
		/// <returns>更新後の選択Shapeのリスト。</returns>
		private static HashSet<SdoShape> UpdateShapeList(HashSet<SdoShape> preShapeList, HashSet<SdoShape> removeShapeList, SdoShape shape)
		{
			
			// The Ctrl test is bitwise, so Ctrl together with any other modifier toggles the
			// shape. A deselected shape is also recorded in removeShapeList when that list is not
			// null.
			if ((Control.ModifierKeys & Keys.Control) != 0)
			{
				if (preShapeList.Contains(shape))
				{
					preShapeList.Remove(shape);
					removeShapeList?.Add(shape);
				}
				else
					preShapeList.Add(shape);
			}
			else if (Control.ModifierKeys == Keys.Shift)
			{
				// Shift alone only adds the shape and never removes one. Any other key state also
				// just adds the shape, so without Ctrl a selection only grows.
				if (!preShapeList.Contains(shape))
					preShapeList.Add(shape);
			}
			else
				preShapeList.Add(shape);
            
			return preShapeList;
		}
		#endregion

	}
}
