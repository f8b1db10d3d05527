/*
 * Overview pane that shows the whole drawing and marks, with a dashed translucent polygon, the
 * region currently visible in the main selection drawing view. The polygon is created once in the
 * constructor and placed on the overview page's canvas. SetSelectionDrawingView hooks the main
 * view's ViewUpdated event. When the visible world rectangle there differs from the one stored in
 * ProjectViewState, the new bounds are stored and the polygon is redrawn from them. Corners are
 * converted from world to device coordinates through the overview page's ScreenDevice, then to WPF
 * coordinates. A "this" change from the view model redraws the overview and shows or hides the
 * page and the polygon depending on IsPageUpdated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// SelectionAllZoomView.xaml の相互作用ロジック
    /// </summary>
    public partial class VSelectionAllZoomView : UserControl
    {
        
        private VSelectionAllZoomViewModel vm;
        /// <summary>
        /// Single polygon reused for every update; only its points and visibility change.
        /// </summary>
        private Polygon rectViewArea;

        public VSelectionAllZoomView()
        {
            InitializeComponent();
            this.drawingViewAllZommPage.IsScrollBarVisible = false;
            this.drawingViewAllZommPage.IsRectSelection = false;
            // Built in the constructor so that SetEditArea and the visibility changes always have
            // a polygon to work on.
            CreateRectangle();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.vm == null && this.DataContext != null)
            {
                vm = (VSelectionAllZoomViewModel)this.DataContext;
                this.vm.PropertyChanged += vm_PropertyChanged;
                // ViewUpdating is subscribed together with the view model, so text resizing only
                // starts once a view model exists.
                drawingViewAllZommPage.ViewUpdating += drawingViewAllZommPage_ViewUpdating;
            }

            if (vm != null)
            {                
                // DrawingView runs on every load before IsPageUpdated is read, and the page is
                // shown only when that flag is true.
                vm.DrawingView();
                if (vm.ActivePageInfo.IsPageUpdated == true){
                    this.drawingViewAllZommPage.ActivePage = vm.ActivePageInfo.Page;
                    SetEditArea(this);
                }
                else {
                    this.drawingViewAllZommPage.ActivePage = null;
                }
            }
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Same whole-object "this" signal as in the other views; other property names are
            // ignored.
            if (e.PropertyName == "this") //初期化System.String.Emptyではない
            {
                vm.DrawingView();
                if (vm.ActivePageInfo.IsPageUpdated == true){
                    this.drawingViewAllZommPage.ActivePage = vm.ActivePageInfo.Page;
                    // DataContext is rebound after the new page is assigned, so the bindings read
                    // the updated view model.
                    object selectionValue = this.DataContext;
                    this.DataContext = null;
                    this.DataContext = selectionValue;
                    SetEditArea(this);
                    this.rectViewArea.Visibility = System.Windows.Visibility.Visible;
                }
                else {
                    this.drawingViewAllZommPage.ActivePage = null;
                    // With no page there is nothing to mark, so the rectangle is hidden.
                    this.rectViewArea.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }       
        
        // 編集領域表示
        private void SetEditArea(Visual sender)
        {
            // The VView bounds are written by IsChangeViewStateView from the main view. While
            // VViewX1 is null nothing is drawn and the polygon keeps its previous points.
            ProjectViewState viewdata = Project.Current.ViewState;
            if (viewdata.VViewX1 != null)
            {
                // ShapeWpfSquare treats the two points from ToPoint1 and ToPoint2 as opposite
                // corners.
                SdoRectRegion editViewRect = new SdoRectRegion(viewdata.VViewX1.Value, viewdata.VViewY1.Value, viewdata.VViewX2.Value, viewdata.VViewY2.Value);
                SdoPoint editPoint1 = editViewRect.ToPoint1();
                SdoPoint editPoint2 = editViewRect.ToPoint2();
                // Conversion goes through the overview page's ScreenDevice, so the rectangle is
                // placed in the overview's scale, not the main view's.
                Point pt1Wpf = this.GetWpfPoint(sender, editPoint1);
                Point pt2Wpf = this.GetWpfPoint(sender, editPoint2);                
                this.ShapeWpfSquare(sender, pt1Wpf, pt2Wpf);
            }
        }

        private void CreateRectangle()
        {

            if (rectViewArea == null)
            {
                var foreColor = System.Windows.Media.Color.FromScRgb(System.Drawing.Color.DeepSkyBlue.A, System.Drawing.Color.DeepSkyBlue.R, System.Drawing.Color.DeepSkyBlue.G, System.Drawing.Color.DeepSkyBlue.B);
                var fillColor = System.Windows.Media.Color.FromScRgb(1.0f, System.Drawing.Color.Blue.R, System.Drawing.Color.Blue.G, System.Drawing.Color.Blue.B);
                // Fill alpha is overwritten to 16 of 255, so the drawing stays visible through the
                // marked area.
                fillColor.A = 16;

                rectViewArea = new Polygon();
                rectViewArea.Stroke = new SolidColorBrush(foreColor);

                rectViewArea.StrokeThickness = 1.0f;
                // Dash pattern is 2 on, 2 off, measured in multiples of the stroke thickness.
                rectViewArea.StrokeDashArray = new DoubleCollection() {2, 2};
                rectViewArea.Visibility = System.Windows.Visibility.Visible;
                // Aliased edges keep the one-unit dashed outline sharp instead of blurred by
                // anti-aliasing.
                RenderOptions.SetEdgeMode(rectViewArea, EdgeMode.Aliased);
                rectViewArea.Fill = new SolidColorBrush(fillColor);
                this.drawingViewAllZommPage.canvas.Children.Add(rectViewArea);
            }
        }

        private void ShapeWpfSquare(Visual sender, Point shapePoint1, Point shapePoint2)
        {
            // Example: p1 (10,20) and p2 (110,80) give (10,20), (10,80), (110,80), (110,20) and
            // (10,20) again, an axis-aligned rectangle.
            rectViewArea.Points.Clear();
            rectViewArea.Points.Add(shapePoint1);
            rectViewArea.Points.Add(new Point(shapePoint1.X, shapePoint2.Y));
            rectViewArea.Points.Add(shapePoint2);
            rectViewArea.Points.Add(new Point(shapePoint2.X, shapePoint1.Y));
            rectViewArea.Points.Add(shapePoint1);
        }
        // ワールド座標からWPF座標に変換
        private Point GetWpfPoint(Visual sender, SdoPoint worldPoint)
        {            
            System.Drawing.Point screenPoint = this.vm.ActivePageInfo.Page.ScreenDevice.GetDevicePoint(ref worldPoint);
            Point wpfPoint = WpfTools.ToWpfPoint(sender, screenPoint);
            return wpfPoint;
        }

        public void SetSelectionDrawingView(VSelectionDrawingView view)
        {
            // Each call adds another handler, so this is meant to be called once per main view.
            view.drawingPageView.ViewUpdated += drawingPageView_ViewUpdated;
        }
        /// <summary>
        /// ビュー更新前のテキスト調整用
        /// </summary>
        public void drawingViewAllZommPage_ViewUpdating(object sender, EventArgs e)
        {
            if (vm != null)
            {
                // The vertical DPI of the sending visual is truncated to int and passed to
                // ResizeText before the overview redraws.
                System.Windows.Point dpi = WpfTools.GetDpi((Visual)sender);
                vm.ResizeText((int)dpi.Y);
            }
        }
        public void drawingPageView_ViewUpdated(object sender, EventArgs e)
        {
            // IsChangeViewStateView also stores the new bounds that SetEditArea then reads, so it
            // must run first. If vm is null, the short-circuit skips it and the state is not
            // updated.
            if (vm != null && this.IsChangeViewStateView(sender))
            {
                SetEditArea(this);             
                this.rectViewArea.Visibility = System.Windows.Visibility.Visible;
            }
        }
        public bool IsChangeViewStateView(object sender)
        {
            bool isChangeView = false;
            // The sender is cast directly, so it must be a DrawingPage.
            DrawingPage drawingPage = (DrawingPage)sender;
            ProjectViewState viewState = Project.Current.ViewState;
            var activePage = drawingPage.ActivePage;
            if (activePage != null && activePage.ScreenDevice != null)
            {
                SdoRectRegion viewWorldRectRegion = activePage.ScreenDevice.ViewWorldRectRegion;
                // The stored values are nullable, so while they are still null the comparison is
                // unequal and the first update always counts as a change.
                if (viewState.VViewX1 != viewWorldRectRegion.X1 || viewState.VViewX2 != viewWorldRectRegion.X2 ||
                    viewState.VViewY1 != viewWorldRectRegion.Y1 || viewState.VViewY2 != viewWorldRectRegion.Y2)
                {                    
                    // The new region is written into the shared project view state, where
                    // SetEditArea reads it afterwards.
                    viewState.VViewX1 = viewWorldRectRegion.X1;
                    viewState.VViewY1 = viewWorldRectRegion.Y1;
                    viewState.VViewX2 = viewWorldRectRegion.X2;
                    viewState.VViewY2 = viewWorldRectRegion.Y2;

                    isChangeView = true;
                }

            }

            return isChangeView;
        }
    }
}
