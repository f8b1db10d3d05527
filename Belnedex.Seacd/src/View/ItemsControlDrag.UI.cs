/*
 * Supplies the drag-and-drop visuals and a list-view drag helper: an adorner that draws a ghost of
 * the dragged content so that the grab point follows the cursor, event arguments that carry the
 * dragged items plus ghost settings, and a ListView subclass of ItemsControlDrag. The ListView
 * helper keeps a copy of the selection. In multi-select mode it forces the dragged items to stay
 * selected while a drag mouse-down is pending, then puts the saved selection back if the button is
 * released without a drag. In single-select mode it saves SelectedIndex before the drag-drop call
 * and restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Belnedex.Seacd.Logic;
using System.Windows.Media;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.View
{
    public class DragAdorner : Adorner
    {
        private UIElement child = null;
        /// <summary>
        /// The point inside the ghost that was grabbed; offsets are stored relative to it so that
        /// this point, not the ghost's top-left corner, lands on the given position.
        /// </summary>
        private Point center;
        private Point offset;

        public DragAdorner(UIElement owner, FrameworkElement ghostElement, Point dragPos)
            : base(owner)
        {
            this.center = dragPos;
            this.child = ghostElement;
        }

        /// <summary>
        /// Paints the element's appearance through a VisualBrush onto a Rectangle sized to the
        /// element's descendant bounds, so the ghost is a translucent image rather than the element
        /// itself.
        /// </summary>
        public DragAdorner(UIElement owner, UIElement adornElement, Point dragPos, double opacity)
            : base(owner)
        {
            var vBrush = new VisualBrush(adornElement) { Opacity = opacity };
            var drawingRect = VisualTreeHelper.GetDescendantBounds(adornElement);
            var rect = new System.Windows.Shapes.Rectangle() { Width = drawingRect.Width, Height = drawingRect.Height, Fill = vBrush };
            this.center = dragPos;
            this.child = rect;
        }

        public Double LeftOffset
        {
            get
            {
                return this.offset.X;
            }
            // The getter returns the adjusted offset, not the value that was set. For example,
            // with center (10,5), setting 100 stores 90, and the translation then puts the grab
            // point at 100.
            set
            {
                this.offset.X = value - this.center.X;
                this.UpdatePosition();
            }
        }

        public Double TopOffset
        {
            get
            {
                return this.offset.Y;
            }
            set
            {
                this.offset.Y = value - this.center.Y;
                this.UpdatePosition();
            }
        }

        /// <summary>
        /// Parent is an AdornerLayer only after the adorner has been added to one; before that,
        /// offset changes are stored but nothing is redrawn.
        /// </summary>
        private void UpdatePosition()
        {
            AdornerLayer adorner = this.Parent as AdornerLayer;
            if (adorner != null)
            {
                adorner.Update(this.AdornedElement);
            }
        }

        /// <summary>
        /// The index is ignored because VisualChildrenCount reports exactly one child.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return this.child;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }
        protected override Size MeasureOverride(Size finalSize)
        {
            this.child.Measure(finalSize);
            return this.child.DesiredSize;
        }
        /// <summary>
        /// Places the child at the adorner's origin at its measured size; the movement comes only
        /// from the transform below.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            this.child.Arrange(new Rect(this.child.DesiredSize));
            return finalSize;
        }

        /// <summary>
        /// The translation is added after the layer's own transform, so the offsets are applied in
        /// the space that results from it.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(this.LeftOffset, this.TopOffset));
            return result;
        }
    }

    /// <summary>
    /// DragItems and DragViewItem are fixed at construction, while Effect, Ghost and GhostPosition
    /// have public setters so the receiver of the event can fill them in.
    /// </summary>
    public class DraggingEventArgs : EventArgs
    {
        public DraggingEventArgs(IList<Object> dragItems, FrameworkElement viewItem)
        {
            this.DragItems = dragItems;
            this.DragViewItem = viewItem;
        }

        public IList<Object> DragItems
        {
            get;
            private set;
        }
        public FrameworkElement DragViewItem
        {
            get;
            private set;
        }
        public DragDropEffects Effect
        {
            get;
            set;
        }
        public FrameworkElement Ghost
        {
            get;
            set;
        }
        public Point GhostPosition
        {
            get;
            set;
        }
    }

    class ListViewDrag<TItem> : ItemsControlDrag<TItem> where TItem : class
    {
        private ListView listView;
        private List<Object> saveSelectedItems;
        /// <summary>
        /// -1 until a single-select drag saves the real index.
        /// </summary>
        private int saveSelectedIndex = -1;

        /// <summary>
        /// The SelectionChanged handler is attached only if the list is multi-select at
        /// construction time; a later change to SelectionMode does not add or remove it.
        /// </summary>
        public ListViewDrag(ListView listView) : base(listView)
        {
            this.listView = listView;
            this.listView.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(listView_MouseLeftButtonUp);
            if (this.IsMultiSelect)
            {
                this.listView.SelectionChanged += new SelectionChangedEventHandler(listView_SelectionChanged);
            }
        }

        private Boolean IsMultiSelect
        {
            get
            {
                return this.listView.SelectionMode != SelectionMode.Single;
            }
        }

        /// <summary>
        /// Refreshes the saved selection in multi-select mode so that a release without a drag has
        /// something to restore.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (this.IsMultiSelect)
            {
                this.saveSelectedItems = this.GetSelectedItems();
            }
        }

        /// <summary>
        /// Copies the items into a new list so that later clearing of SelectedItems does not empty
        /// the saved copy.
        /// </summary>
        private List<Object> GetSelectedItems()
        {
            List<Object> result = new List<Object>();
            foreach (var item in this.listView.SelectedItems)
            {
                result.Add(item);
            }
            return result;
        }

        private void listView_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ListView icSelectedItem = (ListView)sender;

            if (this.IsDragMouseDown)
            {
                // ドラッグムーブしない場合のマウスボタンダウン
                this.IsDragMouseDown = false;
                // Restores the saved selection only if its first item is still in the list; the
                // other saved items are not checked.
                if (this.saveSelectedItems != null)
                {
                    var selectedItem = this.saveSelectedItems.FirstOrDefault();
                    if (this.listView.Items.Contains(selectedItem))
                    {
                        icSelectedItem.SelectedItems.Clear();
                        foreach (var item in this.saveSelectedItems)
                        {
                            icSelectedItem.SelectedItems.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the drag flag is set, the selection the click produced is saved and replaced with
        /// DragItems. For example, with A and B selected, pressing on B may leave only B selected;
        /// this puts A and B back, and a release without a drag then restores just B.
        /// </summary>
        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView icSelectedItem = (ListView)sender;

            if (this.IsDragMouseDown)
            {
                // Unhooked while SelectedItems is rewritten, because each Clear and Add raises
                // SelectionChanged and would re-enter this handler.
                this.listView.SelectionChanged -= new SelectionChangedEventHandler(listView_SelectionChanged);
                this.saveSelectedItems = this.GetSelectedItems();
                icSelectedItem.SelectedItems.Clear();
                foreach (var item in this.DragItems)
                {
                    icSelectedItem.SelectedItems.Add(item);
                }
                this.listView.SelectionChanged += new SelectionChangedEventHandler(listView_SelectionChanged);
            }
        }

        /// <summary>
        /// Pressing an unselected item drags only that item; pressing a selected one drags the
        /// whole selection, in SelectedItems order.
        /// </summary>
        protected override List<object> CreateDragItems(object hitObjectItem, FrameworkElement hitViewElement)
        {
            List<Object> dragItems = new List<Object>();
            if (!this.listView.SelectedItems.Contains(hitObjectItem))
            {
                dragItems.Add(hitObjectItem);
            }
            else
            {
                foreach (var item in this.listView.SelectedItems)
                {
                    dragItems.Add(item);
                }
            }
            return dragItems;
        }

        protected override void OnDoDragDropBefore()
        {
            base.OnDoDragDropBefore();
            if (!this.IsMultiSelect)
            {
                this.saveSelectedIndex = this.listView.SelectedIndex;
            }
        }

        protected override void OnDoDragDropAfter()
        {
            base.OnDoDragDropAfter();
            if (!this.IsMultiSelect)
            {
                // Puts back the index saved before the drag, whatever selection the drag left
                // behind.
                this.listView.SelectedIndex = this.saveSelectedIndex;
            }
        }
    }
}
