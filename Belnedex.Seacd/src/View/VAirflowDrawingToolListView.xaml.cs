/*
 * Lists the airflow drawing tools in two tree views, one of shapes and one of rooms, and lets the
 * user pick a tool to place in the drawing. With the ClickToAddShapeToVAirflow setting on, a click
 * picks the tool; otherwise a drag does. In both modes, picking goes through the view model's
 * SelectPasteShape and UnselectPasteShape, and the shared static flag VAirflowDrawing.IsPasteShape
 * drives the cross cursor. The view model is taken from DataContext on Loaded, and its "this"
 * notice makes the view reinitialize and rebind.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
	/// <summary>
	/// VAirflowDrawingToolListView.xaml の相互作用ロジック
	/// </summary>
	public partial class VAirflowDrawingToolListView : System.Windows.Controls.UserControl, IClearViewable
	{
		/// <summary>
		/// Stays null until the first Loaded with a DataContext, yet the mouse and drag handlers
		/// call into it without a check.
		/// </summary>
		private VAirflowDrawingToolListViewModel vm = null;

		public VAirflowDrawingToolListView()
		{
			this.InitializeComponent();
			this.MouseEnter += this_MouseEnter;
			this.MouseLeave += this_MouseLeave;
			this.shapeTreeView.PreviewKeyDown += this.treeView_PreviewKeyDown;
			this.roomTreeView.PreviewKeyDown += this.treeView_PreviewKeyDown;

			// Four drag helpers, two per tree and one per node type, all feed the same Dragging
			// and Dragged handlers, which tell the node apart by its runtime type.
			this.LineNodeDrag = new ItemsControlDrag<VAirflowLineTreeNode>(this.shapeTreeView);
			this.LineNodeDrag.Dragging += this.treeView_Dragging;
			this.LineNodeDrag.Dragged += this.treeView_Dragged;
			this.ToolNodeDrag = new ItemsControlDrag<VAirflowToolTreeNode>(this.shapeTreeView);
			this.ToolNodeDrag.Dragging += this.treeView_Dragging;
			this.ToolNodeDrag.Dragged += this.treeView_Dragged;
			this.UnitNodeDrag = new ItemsControlDrag<VAirflowUnitTreeNode>(this.roomTreeView);
			this.UnitNodeDrag.Dragging += this.treeView_Dragging;
			this.UnitNodeDrag.Dragged += this.treeView_Dragged;
			this.RoomNodeDrag = new ItemsControlDrag<VAirflowRoomTreeNode>(this.roomTreeView);
			this.RoomNodeDrag.Dragging += this.treeView_Dragging;
			this.RoomNodeDrag.Dragged += this.treeView_Dragged;
		}

		public void ClearView()
		{
			// DO NOTHING.
		}

		internal ItemsControlDrag<VAirflowLineTreeNode> LineNodeDrag { get; private set; }
		internal ItemsControlDrag<VAirflowToolTreeNode> ToolNodeDrag { get; private set; }
		internal ItemsControlDrag<VAirflowUnitTreeNode> UnitNodeDrag { get; private set; }
		internal ItemsControlDrag<VAirflowRoomTreeNode> RoomNodeDrag { get; private set; }

		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire more than once, and the null check keeps the PropertyChanged
			// subscription to one.
			if (this.vm == null && this.DataContext != null)
			{
				this.vm = (VAirflowDrawingToolListViewModel)this.DataContext;
				this.vm.PropertyChanged += this.vm_PropertyChanged;
			}
		}

		private void this_MouseEnter(object sender, MouseEventArgs e)
		{
			// Sets the cross only when no other override cursor is active, so entering the list
			// never replaces another cursor.
			if (Mouse.OverrideCursor == null && VAirflowDrawing.IsPasteShape)
			{
				Mouse.OverrideCursor = System.Windows.Input.Cursors.Cross;
			} 
		}

		private void this_MouseLeave(object sender, MouseEventArgs e)
		{
			// Clears only the cross, leaving any other override cursor in place.
			if (Mouse.OverrideCursor == System.Windows.Input.Cursors.Cross)
			{
				Mouse.OverrideCursor = null;
			}
		}

		//入替をしたら再読み込みする
		private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "this")
			{
				this.vm.Initialize();
				this.vm.Update();

				bool isShapeTreeViewFocused = false;
				// In drag mode, records whether keyboard focus sits in a tree item, because
				// resetting DataContext rebuilds the items and drops that focus. The shape tree is
				// refocused afterwards.
				if (!this.ClickToAddShape())
				{
					if (Keyboard.FocusedElement is DependencyObject focusedElement
						&& GetTreeViewItem(focusedElement) != null)
					{
						isShapeTreeViewFocused = true;
					}
				}

				// Setting null and then the same instance forces every binding to re-evaluate
				// against the refreshed view model.
				var tmpDataContext = this.DataContext;
				this.DataContext = null;
				this.DataContext = tmpDataContext;

				if (isShapeTreeViewFocused)
					this.shapeTreeView.Focus();
			}
		}

		private void treeView_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var treeView = sender as TreeView;
			var selectedTreeNode = treeView.SelectedItem as ToolTreeNodeBase;
			if (selectedTreeNode != null)
			{
				var treeViewItem = GetTreeViewItem(e.OriginalSource as DependencyObject);
				if (treeViewItem != null)
				{
					treeViewItem.Background = null;
				}
			}

			// Every press cancels a pending paste shape and its cursor. In click mode, mouse-up
			// picks the tool again.
			this.vm.UnselectPasteShape();
			Mouse.OverrideCursor = null;
		}


		private void treeView_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (!ClickToAddShape())
			{
				return;
			}
			var treeView = sender as TreeView;
			var selectedTreeNode = treeView.SelectedItem as ToolTreeNodeBase;
			// The flag is cleared first, so it is true afterwards only if SelectPasteShape sets
			// it. For example, a release over empty space, where no TreeViewItem is found, leaves
			// it false, and the view model is told to unselect.
			VAirflowDrawing.IsPasteShape = false;
			if (selectedTreeNode != null)
			{
				var treeViewItem = GetTreeViewItem(e.OriginalSource as DependencyObject);
				if (treeViewItem != null && treeViewItem.IsMouseOver)
				{
					this.vm.SelectPasteShape(selectedTreeNode);
				}
			}
			if (!VAirflowDrawing.IsPasteShape)
			{
				this.vm.UnselectPasteShape();
			}
			Mouse.OverrideCursor = VAirflowDrawing.IsPasteShape ? Cursors.Cross : null;
		}

		private void treeViewItem_MouseEnter(object sender, MouseEventArgs e)
		{
			var treeViewItem = GetTreeViewItem(e.OriginalSource as DependencyObject);
			if (treeViewItem != null)
			{
				// The hover brush is skipped on the selected item so its selection highlight stays
				// visible.
				treeViewItem.Background = treeViewItem.IsSelected ? null : SystemColors.GradientInactiveCaptionBrush;
			}
		}

		private void treeViewItem_MouseLeave(object sender, MouseEventArgs e)
		{
			if (this.ClickToAddShape())
			{
				var treeViewItem = GetTreeViewItem(e.OriginalSource as DependencyObject);
				if (treeViewItem != null)
				{
					treeViewItem.Background = null;
					// In click mode, leaving an item with the left button held drops the pending
					// pick.
					if (e.LeftButton == MouseButtonState.Pressed)
					{
						vm.UnselectPasteShape();
						if (Mouse.OverrideCursor == Cursors.Cross)
						{
							Mouse.OverrideCursor = null;
						}
					}
				}
			}
			else
			{
				var treeViewItem = GetTreeViewItem(e.OriginalSource as DependencyObject);
				if (treeViewItem != null && !treeViewItem.IsSelected)
				{
					treeViewItem.Background = null;
				}
			}
		}

		private void treeView_Dragging(object sender, DraggingEventArgs e)
		{
			// Drag picking runs only when click mode is off.
			if (this.ClickToAddShape())
			{
				return;
			}
			VAirflowDrawing.IsPasteShape = false;
			// Only the first dragged item is checked, and the type must match exactly. The drop
			// effect is Move only if paste mode ended up active.
			if (e.DragItems[0]?.GetType() == typeof(VAirflowLineTreeNode) || e.DragItems[0]?.GetType() == typeof(VAirflowToolTreeNode)
				|| e.DragItems[0]?.GetType() == typeof(VAirflowUnitTreeNode) || e.DragItems[0]?.GetType() == typeof(VAirflowRoomTreeNode))
			{
				this.vm.SelectPasteShape(e.DragItems[0]);
			}
			e.Effect = VAirflowDrawing.IsPasteShape ? DragDropEffects.Move : DragDropEffects.None;
		}

		private void treeView_Dragged(object sender, DraggingEventArgs e)
		{
			if (this.ClickToAddShape())
			{
				return;
			}

			// Bindings are reset only when UnselectPasteShape reports true.
			if (this.vm.UnselectPasteShape())
			{
				this.vm.OnBindReset();
			}
		}

		private void treeView_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Swallowing Up and Down stops arrow keys from changing the tree selection. Other keys
			// pass through.
			if (e.Key == Key.Up || e.Key == Key.Down)
			{
				e.Handled = true;
			}
		}

		private static TreeViewItem GetTreeViewItem(DependencyObject source)
		{
			// Climbs visual parents from the hit element, such as a text block inside an item
			// template, to its TreeViewItem. It returns null if there is none or the source is
			// null.
			while (source != null && !(source is TreeViewItem))
			{
				source = System.Windows.Media.VisualTreeHelper.GetParent(source);
			}
			return source as TreeViewItem;
		}

		private bool ClickToAddShape()
		{
			// The setting is read on each call, so a change applies without a reload. The default
			// false selects drag mode.
			return AppConfig.Current.GetValue("ClickToAddShapeToVAirflow", false);
		}
	}
}
