/*
 * Starts drag-and-drop from the items of a ListBox or TreeView. On a left press, ItemsControlDrag
 * finds the item container whose DataContext is a TItem, records the start point and builds the
 * drag items. Once the pointer moves past the system's minimum drag distance, it raises Dragging
 * so listeners can change the items, ghost or effect. It then runs DoDragDrop with a
 * ControlDragData payload, and afterwards removes the ghost and raises Dragged. Derived classes
 * customise this through Update, CreateDragItems and the before/after hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 一覧から図面などへドラッグするときの共通部分（ドラッグの開始と終了の通知）
    /// </summary>
    public abstract class ControlDrag
    {
        /// <summary>ドラッグを始めるとき（ドラッグする項目・ゴースト・効果を決める）</summary>
        public event DraggingEventHandler Dragging;

        /// <summary>ドラッグが終わったとき（ドロップ・取り消しとも）</summary>
        public event DraggedEventHandler Dragged;

        /// <summary>
        /// ItemsControlDrag passes the same DraggingEventArgs instance to both Dragging and
        /// Dragged.
        /// </summary>
        protected void OnDragging(DraggingEventArgs e)
        {
            Dragging?.Invoke(this, e);
        }

        protected void OnDragged(DraggingEventArgs e)
        {
            Dragged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// ドラッグで運ぶデータ（ドロップ先は DataObject から typeof(ControlDragData) で取り出す）
    /// </summary>
    public class ControlDragData
    {
        public ControlDragData(ControlDrag sender, List<object> dragItems)
        {
            Sender = sender;
            // The list is stored as given. ItemsControlDrag always passes its own copy.
            DragItems = dragItems;
        }

        /// <summary>ドラッグ元</summary>
        public ControlDrag Sender { get; }

        /// <summary>ドラッグする項目</summary>
        public List<object> DragItems { get; }
    }

    /// <summary>
    /// ItemsControl の TItem の項目をドラッグします。
    /// </summary>
    public class ItemsControlDrag<TItem> : ControlDrag where TItem : class
    {
        private readonly ItemsControl itemsControl;
        /// <summary>
        /// The start point is measured in itemsControl coordinates and is valid only while
        /// IsDragMouseDown is true.
        /// </summary>
        private Point startPoint;
        private FrameworkElement hitViewElement;
        /// <summary>
        /// The ghost fields are non-null only between ShowGhost and HideGhost.
        /// </summary>
        private DragAdorner ghostAdorner;
        private AdornerLayer ghostLayer;

        public ItemsControlDrag(ItemsControl itemsControl)
        {
            this.itemsControl = itemsControl;
            // Preview events reach this class before the items handle the press or move
            // themselves.
            itemsControl.PreviewMouseLeftButtonDown += itemsControl_PreviewMouseLeftButtonDown;
            itemsControl.PreviewMouseMove += itemsControl_PreviewMouseMove;
        }

        /// <summary>マウスボタンを押してまだドラッグになっていないとき true</summary>
        protected bool IsDragMouseDown { get; set; }

        /// <summary>ドラッグする項目</summary>
        protected List<object> DragItems { get; private set; }

        /// <summary>
        /// マウスボタンを押したときに呼ばれます（派生クラスが選択状態を覚える）。
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// ドラッグする項目を作ります（既定は押した項目だけ）。
        /// </summary>
        protected virtual List<object> CreateDragItems(object hitObjectItem, FrameworkElement hitViewElement)
        {
            return new List<object> { hitObjectItem };
        }

        protected virtual void OnDoDragDropBefore()
        {
        }

        protected virtual void OnDoDragDropAfter()
        {
        }

        private void itemsControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is reset first, so a press outside any item cancels a drag left pending by
            // an earlier press.
            IsDragMouseDown = false;
            // 押した位置から上へたどり、TItem を表示している項目の入れ物を探す（TreeView の入れ子にも対応）
            FrameworkElement container = null;
            // The walk goes upward from the hit element and stops at itemsControl. Visuals use the
            // visual tree, and other elements, such as text runs, use the logical tree.
            for (var element = e.OriginalSource as DependencyObject; element != null && element != itemsControl;
                 element = element is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element))
            {
                // Because the walk goes upward, the innermost matching TreeViewItem wins.
                if ((element is ListBoxItem || element is TreeViewItem) && GetItem(element) != null)
                {
                    container = (FrameworkElement)element;
                    break;
                }
            }
            TItem item = container == null ? null : GetItem(container);
            if (item == null)
            {
                return;
            }

            startPoint = e.GetPosition(itemsControl);
            hitViewElement = container;
            // Update runs before CreateDragItems, so a derived class can record the selection
            // before the items are built from it.
            Update();
            DragItems = CreateDragItems(item, container);
            IsDragMouseDown = true;
        }

        private static TItem GetItem(DependencyObject container)
        {
            return (container as FrameworkElement)?.DataContext as TItem;
        }

        private void itemsControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // If the button has been released, the pending drag is dropped.
            if (!IsDragMouseDown || e.LeftButton != MouseButtonState.Pressed)
            {
                IsDragMouseDown = false;
                return;
            }
            Vector moved = e.GetPosition(itemsControl) - startPoint;
            // Staying under the threshold on both axes still counts as a click. Exceeding it on
            // either axis starts the drag.
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            // The flag is cleared before the drag starts, so one press produces at most one drag.
            IsDragMouseDown = false;

            // The args get a copy of DragItems, so handlers can replace or edit the list without
            // touching the stored one. The effect defaults to Move.
            var args = new DraggingEventArgs(DragItems.ToList<object>(), hitViewElement) { Effect = DragDropEffects.Move };
            OnDragging(args);
            // Setting the effect to None cancels the drag. In that case neither the hooks nor
            // Dragged run.
            if (args.Effect == DragDropEffects.None)
            {
                return;
            }

            OnDoDragDropBefore();
            ShowGhost(args);
            // DoDragDrop blocks until the drop or cancel. The finally block removes the ghost and
            // raises Dragged even if it throws.
            try
            {
                // The payload is stored under its type, and it gets another copy of the items that
                // may have been changed by the Dragging handlers.
                var data = new DataObject(typeof(ControlDragData), new ControlDragData(this, args.DragItems.ToList()));
                DragDrop.DoDragDrop(itemsControl, data, args.Effect);
            }
            finally
            {
                HideGhost();
                OnDoDragDropAfter();
                OnDragged(args);
            }
        }

        /// <summary>
        /// ゴーストをウィンドウの上に表示し、ドラッグ中はマウスに付いて動かします。
        /// </summary>
        private void ShowGhost(DraggingEventArgs args)
        {
            var window = Window.GetWindow(itemsControl);
            var root = window?.Content as UIElement;
            // No ghost is shown when none was supplied, or when the window content is not a
            // UIElement.
            if (args.Ghost == null || root == null)
            {
                return;
            }
            ghostLayer = AdornerLayer.GetAdornerLayer(root);
            if (ghostLayer == null)
            {
                return;
            }
            ghostAdorner = new DragAdorner(root, args.Ghost, args.GhostPosition);
            ghostLayer.Add(ghostAdorner);
            // This handler is removed again in HideGhost.
            window.PreviewDragOver += window_PreviewDragOver;
        }

        private void HideGhost()
        {
            // ghostAdorner is set only when ShowGhost got as far as subscribing, so the
            // unsubscribe always matches a subscribe.
            if (ghostAdorner != null)
            {
                Window.GetWindow(itemsControl).PreviewDragOver -= window_PreviewDragOver;
                ghostLayer.Remove(ghostAdorner);
                ghostAdorner = null;
                ghostLayer = null;
            }
        }

        private void window_PreviewDragOver(object sender, DragEventArgs e)
        {
            // The ghost follows the pointer position relative to the adorned root.
            Point position = e.GetPosition(ghostAdorner.AdornedElement);
            ghostAdorner.LeftOffset = position.X;
            ghostAdorner.TopOffset = position.Y;
        }
    }
}
