/*
 * Maps points between an SdoPage's world coordinates and a WPF Visual's coordinates, and builds
 * the dashed guide shapes laid over a drawing canvas. Each mapping goes through device
 * coordinates: page.ScreenDevice converts between world and device, and WpfTools converts between
 * device and WPF. Rectangle and corner helpers read a shape's RectRegion through the single-point
 * conversions. Line, arrow and rectangle factories share the gray stroke and dash settings and a
 * thickness scaled to the page. Callers collect guide elements in their own list, which
 * ClearWpfGuideShape removes from the canvas and empties.
 */
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Logic;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;

namespace Belnedex.Seacd.View
{
    public static class WpfShapeTools
    {
        /// <summary>
        /// Stroke width in world units. GetWpfStroke converts it to device units for each page.
        /// </summary>
        private static readonly double wpfStrokeWidth = 0.5;//画線の太さ
        /// <summary>
        /// 画線のダッシュ設定
        /// </summary>
        public static readonly DoubleCollection wpfStrokeDash = new DoubleCollection() { 2, 1 };
        /// <summary>
        /// 画線の色
        /// </summary>
        public static readonly Brush wpfStrokeColor = Brushes.Gray;
        /// <summary>
        /// 閉座標に色付き表示の設定
        /// </summary>
        private static readonly byte wpfFillColorA = 128;

        /// <summary>
        /// A device width below 1 is raised to 1, so a 0.5 world width that maps to 0.3 device
        /// units is still drawn 1 unit thick.
        /// </summary>
        public static double GetWpfStroke(SdoPage page)
        {
            double stroke = page.ScreenDevice.GetDeviceWidth(wpfStrokeWidth);
            if (stroke < 1)
                stroke = 1;
            return stroke;
        }

        /// <summary>
        /// Converts a size in two steps: world to device through the page's screen device, then
        /// device to WPF units for the given visual.
        /// </summary>
        public static Size ConvertWpfSize(SdoPage page, Visual visual, SdoSize worldsize)
        {
            System.Drawing.Size deviceSize = page.ScreenDevice.GetDeviceSize(ref worldsize);
            Size wpfSize = WpfTools.ToWpfSize(visual, deviceSize);

            return wpfSize;
        }
        #region 座標変換(世界座標系⇒WPF座標系、WPF座標系⇒世界座標系)
        /// <summary>
        /// SdoPoint型をWPFのPoint型に変換する
        /// </summary>
        /// <param name="visual"></param>
        /// <param name="worldPoint"></param>
        /// <returns></returns>
        public static Point ConvertWpfPoint(SdoPage page, Visual visual, SdoPoint worldPoint)
        {
            //世界座標からデバイス座標に変換
            System.Drawing.Point device = page.ScreenDevice.GetDevicePoint(ref worldPoint);
            //デバイス座標からWpfの座標に変換
            Point wpfPoint = WpfTools.ToWpfPoint(visual, device);

            return wpfPoint;
        }
        /// <summary>
        /// WPFのPoint型をSdoPoint型に変換する
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static SdoPoint ConvertWorldPoint(SdoPage page, Visual visual, DragEventArgs e)
        {
            // The drag position is read relative to the same visual used for the conversion, so
            // the visual must also be an IInputElement for the cast to succeed.
            return ConvertWorldPoint(page, visual, e.GetPosition((IInputElement)visual));
        }
        /// <summary>
        /// WPFのPoint型をSdoPoint型に変換する
        /// </summary>
        /// <param name="wpfPoint"></param>
        /// <returns></returns>
        public static SdoPoint ConvertWorldPoint(SdoPage page, Visual visual, Point wpfPoint)
        {
            //Wpfの座標からデバイスの座標に変換
            System.Drawing.Point devicePoint = WpfTools.ToDevicePoint(visual, wpfPoint);
            //デバイス座標から世界座標に変換する
            SdoPoint worldPoint = page.ScreenDevice.GetWorldPoint(ref devicePoint);

            return worldPoint;
        }
        /// <summary>
        /// IEnumerable(型:Windows.Point)型をSdoPointCollection型に変換する
        /// </summary>
        /// <param name="wpfPoints"></param>
        /// <returns></returns>

        public static SdoPointCollection ConvertWorldPoints(SdoPage page, Visual visual, IEnumerable<Point> wpfPoints)
        {
            // Converts each point separately and keeps the input order, so an empty input gives an
            // empty collection.
            SdoPointCollection ret = new SdoPointCollection();
            foreach (Point pt in wpfPoints)
            {
                SdoPoint point = ConvertWorldPoint(page, visual, pt);
                ret.Add(ref point);
            }
            return ret;
        }

        /// <summary>
        /// Returns the four corners in order around the rectangle, starting at X1Y1. For X1Y1 =
        /// (10,20) and X2Y2 = (50,80) the result is (10,20), (50,20), (50,80), (10,80).
        /// </summary>
        public static IEnumerable<Point> ConvertWpfPoints(SdoPage page, Visual visual, SdoShape shape)
        {
            List<Point> pointList = new List<Point>();
            Point X1Y1 = ConvertWpfPointIntoX1Y1(page, visual, shape);
            Point X2Y2 = ConvertWpfPointIntoX2Y2(page, visual, shape);
            pointList.Add(X1Y1);
            pointList.Add(new Point(X2Y2.X, X1Y1.Y));
            pointList.Add(X2Y2);
            pointList.Add(new Point(X1Y1.X, X2Y2.Y));

            return pointList;
        }

        public static Rect ConvertWpfRect(SdoPage page, Visual visual, SdoShape shape)
        {
            Point wpfPointX1Y1 = ConvertWpfPointIntoX1Y1(page, visual, shape);
            Point wpfPointX2Y2 = ConvertWpfPointIntoX2Y2(page, visual, shape);

            // The two-point Rect constructor builds the smallest rectangle holding both points, so
            // the result has a non-negative size even when X2 < X1 or Y2 < Y1.
            Rect rect = new Rect(wpfPointX1Y1, wpfPointX2Y2);
            return rect;
        }

        /// <summary>
        /// ShapeからWpf点のX1、Y1を取得。
        /// </summary>
        /// <remarks>
        /// X2 &lt; X1、Y1 &lt; Y2となる場合があるため、
        /// 複数配置時以外は、こちらのメソッドでの位置情報が必要。
        /// </remarks>
        /// <param name="visual"></param>
        /// <returns></returns>
        public static Point ConvertWpfPointIntoX1Y1(SdoPage page, Visual visual, SdoShape shape)
        {
            // Uses the first corner as it is stored in RectRegion. It is not guaranteed to be the
            // top-left corner.
            SdoPoint currentPoint = new SdoPoint(shape.RectRegion.X1, shape.RectRegion.Y1);
            Point currentWpfPoint = ConvertWpfPoint(page, visual, currentPoint);

            return currentWpfPoint;
        }

        public static Point ConvertWpfPointIntoX2Y2(SdoPage page, Visual visual, SdoShape shape)
        {
            SdoPoint currentPoint = new SdoPoint(shape.RectRegion.X2, shape.RectRegion.Y2);
            Point currentWpfPoint = ConvertWpfPoint(page, visual, currentPoint);

            return currentWpfPoint;
        }
        #endregion

        /// <summary>図面の上に重ねたガイド図形を消します。</summary>
        public static void ClearWpfGuideShape(DrawingPage drawingPage, ref List<object> deleteWpfItems)
        {
            ClearWpfGuideShape(drawingPage.canvas, ref deleteWpfItems);
        }

        public static void ClearWpfGuideShape(Canvas drawingPageCanvas, ref List<object> deleteWpfItems)
        {
            // A null list is replaced with a new one through the ref parameter, so the caller
            // always gets a usable list back.
            if (null == deleteWpfItems)
                deleteWpfItems = new List<object>();
            foreach (object current in deleteWpfItems)
            {
                // Every item in the list must be a UIElement, because the cast requires it.
                drawingPageCanvas.Children.Remove((UIElement)current);
            }
            // The list is emptied after the elements are removed, so a second call does not remove
            // them again.
            deleteWpfItems.Clear();
        }

        #region WPFオブジェクトを図面に配置（共通処理）
        /// <summary>
        /// Builds a dashed gray guide line between two points that are already in WPF coordinates.
        /// </summary>
        public static System.Windows.Shapes.Line CreateWpfLine(SdoPage page,
            Point shapePoint1, Point shapePoint2)
        {
            System.Windows.Shapes.Line line = new System.Windows.Shapes.Line()
            {
                Stroke = wpfStrokeColor,
                StrokeThickness = GetWpfStroke(page),
                Visibility = Visibility.Visible,
                StrokeDashArray = wpfStrokeDash,
                X1 = shapePoint1.X,            // 始点のX座標
                Y1 = shapePoint1.Y,            // 始点のY座標
                X2 = shapePoint2.X,            // 終点のX座標
                Y2 = shapePoint2.Y,            // 終点のY座標
            };
            // Aliased edges turn off anti-aliasing for this thin guide line.
            RenderOptions.SetEdgeMode(line, EdgeMode.Aliased);

            return line;
        }

        /// <summary>
        /// WPFに矢印を生成する
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public static Path CreateWpfArrowPath(SdoPage page)
        {
            // Gives a solid gray path with the fill the same colour as the stroke. The outline
            // comes from CreateWpfArrow, whose geometry the caller assigns to Data.
            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path()
            {
                Stroke = wpfStrokeColor,
                StrokeThickness = GetWpfStroke(page),
                Fill = wpfStrokeColor,
                Visibility = Visibility.Visible,
                AllowDrop = false,
            };
            RenderOptions.SetEdgeMode(path, EdgeMode.Aliased);
            return path;
        }

        /// <summary>
        /// Adds a closed triangle to the geometry that is passed in and returns that same object,
        /// so several arrows can share one geometry.
        /// </summary>
        public static PathGeometry CreateWpfArrow(Point shapePoint1, Point shapePoint2,
            double center, bool isFillDraw, PathGeometry geomerty)
        {
            PolyLineSegment polyLineSegment = new PolyLineSegment();
            // The triangle runs from shapePoint1 to (shapePoint2.X, center) to (shapePoint1.X,
            // shapePoint2.Y). For (0,0), (10,8) and center 4 it is an arrowhead at (0,0), (10,4),
            // (0,8) pointing right.
            polyLineSegment.Points.Add(new Point(shapePoint1.X, shapePoint1.Y));
            polyLineSegment.Points.Add(new Point(shapePoint2.X, center));
            polyLineSegment.Points.Add(new Point(shapePoint1.X, shapePoint2.Y));
            PathFigure figure = new PathFigure();
            figure.IsClosed = true;
            //始点座標
            figure.StartPoint = shapePoint1;
            figure.Segments.Add(polyLineSegment);

            geomerty.Figures.Add(figure);

            return geomerty;
        }


        
            /// <summary>
            /// WPFの図形オブジェクトを生成
            /// </summary>
            /// <param name="rect"></param>
            /// <param name="isFillDraw"></param>
            /// <returns></returns>
        public static System.Windows.Shapes.Path CreateWpfRectangle(SdoPage page, Rect rect, bool isFillDraw = false)
        {

            // A dashed outline of rect, in the same style as CreateWpfLine.
            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path()
            {
                Stroke = wpfStrokeColor,
                StrokeThickness = GetWpfStroke(page),
                Visibility = Visibility.Visible,
                StrokeDashArray = wpfStrokeDash,
                AllowDrop = true,
            };
            RenderOptions.SetEdgeMode(path, EdgeMode.Aliased);
            if (isFillDraw)
            {
                // The fill uses the system highlight colour with alpha set to 128 out of 255, so
                // the drawing under it stays partly visible.
                Color color = System.Windows.SystemColors.HighlightColor;
                color.A = wpfFillColorA;
                path.Fill = new SolidColorBrush(color);
            }
            RectangleGeometry innerRectangleGeometry = new RectangleGeometry();
            innerRectangleGeometry.Rect = rect;
            path.Data = innerRectangleGeometry;
            return path;
        }

        /// <summary>
        /// 線個別削除方式の図形オブジェクトを生成
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="isFillDraw"></param>
        /// <returns></returns>
        public static System.Windows.Shapes.Path CreateWpfNoLineRectangle(SdoPage page, Rect rect, 
            bool isFillDraw = false)
        {

            // This path has no stroke, so it draws only the optional fill. With isFillDraw false
            // it has neither stroke nor fill.
            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path()
            {
                Visibility = Visibility.Visible,
                AllowDrop = true,
            };
            RenderOptions.SetEdgeMode(path, EdgeMode.Aliased);
            if (isFillDraw)
            {
                Color color = System.Windows.SystemColors.HighlightColor;
                color.A = wpfFillColorA;
                path.Fill = new SolidColorBrush(color);
            }
            RectangleGeometry innerRectangleGeometry = new RectangleGeometry();
            innerRectangleGeometry.Rect = rect;
            path.Data = innerRectangleGeometry;
            return path;
        }

        #endregion
    }
}
