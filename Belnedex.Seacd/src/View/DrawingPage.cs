/*
 * Hosts a drawing page in a WinForms panel inside WPF, with a horizontal scroll bar docked at the
 * bottom and a canvas for guide shapes in the same grid cell as the panel. Setting ActivePage
 * detaches the old page from the panel, attaches the new one and redraws, raising ViewUpdating
 * before the draw and ViewUpdated after it. Each mouse move over the panel hit-tests a small
 * square around the cursor for shapes whose Tag type is in TagExistShapeTypeFilters. Enter and
 * leave events fire when that set of shapes changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.DrawingObjects;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 図面（SdoPage）を表示する部品。図面は WinForms のパネルに描かれ、マウス操作は図面が受け取る。
    /// canvas は図面の上に重ねる WPF の案内図形の置き場所。
    /// The parts are made in code, not in XAML, so that the views that hold a DrawingPage can
    /// name the elements they set on it (its context menu and items).
    /// </summary>
    public class DrawingPage : UserControl
    {
        private SdoPage activePage;
        /// <summary>
        /// Starts as true with no MouseUp handler attached; the handler is attached only while this
        /// is false.
        /// </summary>
        private bool isRectSelection = true;

        /// <summary>横スクロールバー</summary>
        public readonly System.Windows.Controls.Primitives.ScrollBar hScrollBar = new System.Windows.Controls.Primitives.ScrollBar { Orientation = Orientation.Horizontal, Visibility = Visibility.Collapsed };

        /// <summary>図面の上に重ねる WPF の案内図形の置き場所</summary>
        public readonly Canvas canvas = new Canvas { IsHitTestVisible = false, ClipToBounds = true };

        internal readonly System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel();

        public DrawingPage()
        {
            // The scroll bar must be added to the DockPanel before the grid, because the last
            // child fills the space that is left.
            DockPanel.SetDock(hScrollBar, Dock.Bottom);
            var grid = new Grid();
            grid.Children.Add(new System.Windows.Forms.Integration.WindowsFormsHost { Child = panel });
            // The canvas is added after the host so it sits in the same cell above the panel. Its
            // IsHitTestVisible of false keeps it from taking mouse input.
            grid.Children.Add(canvas);
            var dock = new DockPanel();
            dock.Children.Add(hScrollBar);
            dock.Children.Add(grid);
            Content = dock;
            panel.MouseMove += panel_MouseMove;
            // Leaving the panel empties the hovered shapes, which raises TagExistShapeLeave if any
            // shapes were hovered.
            panel.MouseLeave += (sender, e) => SetTagExistShapes(new List<SdoShape>());
        }

        /// <summary>図面を描き直す前</summary>
        public event EventHandler ViewUpdating;

        /// <summary>図面を描き直した後</summary>
        public event EventHandler ViewUpdated;

        /// <summary>TagExistShapeTypeFilters の型の Tag を持つ図形にマウスが乗ったとき</summary>
        public event MouseEventHandler TagExistShapeEnter;

        /// <summary>その図形からマウスが離れたとき</summary>
        public event MouseEventHandler TagExistShapeLeave;

        /// <summary>表示する図面（切り替えると前の図面は表示から外す）</summary>
        public SdoPage ActivePage
        {
            get { return activePage; }
            set
            {
                // Setting the page that is already active returns early, with no redraw and no
                // events.
                if (activePage == value)
                {
                    return;
                }
                if (activePage != null)
                {
                    // The old page's window and owner are cleared before switching, so the old
                    // page no longer refers to this panel or this control.
                    activePage.WindowClient = null;
                    activePage.OwnerContainer = null;
                }
                activePage = value;
                if (activePage != null)
                {
                    activePage.OwnerContainer = this;
                    activePage.WindowClient = panel;
                }
                // Hover state is reset for the new page before the redraw, and this raises leave
                // if shapes were hovered.
                SetTagExistShapes(new List<SdoShape>());
                UpdateView();
            }
        }

        /// <summary>図面を描き直します。</summary>
        public void UpdateView()
        {
            ViewUpdating?.Invoke(this, EventArgs.Empty);
            activePage?.Draw();
            ViewUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>横スクロールバーを表示するか</summary>
        public bool IsScrollBarVisible
        {
            get { return hScrollBar.Visibility == Visibility.Visible; }
            set { hScrollBar.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>ドラッグで範囲の図形を選択するか（false ならマウスを離したときの選択を捨てる）</summary>
        public bool IsRectSelection
        {
            get { return isRectSelection; }
            set
            {
                isRectSelection = value;
                // Removing the handler first keeps at most one attached, however often the
                // property is set.
                panel.MouseUp -= panel_MouseUp;
                if (!value)
                {
                    panel.MouseUp += panel_MouseUp;
                }
            }
        }

        private void panel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            activePage?.Selection.Clear();
        }

        /// <summary>マウスの乗っている図形を探す Tag の型（null なら探さない）</summary>
        public Type[] TagExistShapeTypeFilters { get; set; }

        /// <summary>マウスの乗っている、TagExistShapeTypeFilters の型の Tag を持つ図形</summary>
        public IList<SdoShape> TagExistShapes { get; private set; } = new List<SdoShape>();

        private void panel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (activePage == null || TagExistShapeTypeFilters == null)
            {
                return;
            }
            System.Drawing.Point point = e.Location;
            // The pixel position is turned into drawing coordinates, and the pixel margin into a
            // drawing width. For example, if the margin comes to 2 units and the cursor is at (10,
            // 20), the search region is (8, 18) to (12, 22).
            SdoPoint world = activePage.ScreenDevice.GetWorldPoint(ref point);
            double margin = activePage.ScreenDevice.GetWorldWidth(SdoConstants.HitTestShapeMarginPixel);
            var region = new SdoRectRegion(world.X - margin, world.Y - margin, world.X + margin, world.Y + margin);
            // Only shapes with a non-null Tag whose exact runtime type is in the filter count; a
            // Tag of a derived type does not match.
            var shapes = activePage.Shapes.SearchShapeList(region)
                .Where(shape => shape.Tag != null && TagExistShapeTypeFilters.Contains(shape.Tag.GetType()))
                .ToList();
            SetTagExistShapes(shapes);
        }

        private void SetTagExistShapes(IList<SdoShape> shapes)
        {
            // A change means going from no shapes to some, from some to none, or getting a
            // different sequence. SequenceEqual compares in order, so the same shapes in another
            // order also count as a change.
            bool wasOver = TagExistShapes.Any();
            bool isOver = shapes.Any();
            bool isChanged = wasOver != isOver || !shapes.SequenceEqual(TagExistShapes);
            // The list is stored even when nothing changed, so TagExistShapes always holds the
            // latest search result.
            TagExistShapes = shapes;
            if (!isChanged)
            {
                return;
            }
            // The source is a WinForms event, so WPF event arguments are built from the primary
            // mouse device and the current tick count.
            var args = new MouseEventArgs(Mouse.PrimaryDevice, Environment.TickCount);
            // When moving straight from one set of shapes to another, leave fires for the old set
            // before enter fires for the new one.
            if (wasOver)
            {
                TagExistShapeLeave?.Invoke(this, args);
            }
            if (isOver)
            {
                TagExistShapeEnter?.Invoke(this, args);
            }
        }
    }
}
