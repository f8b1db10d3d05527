/*
 * Code-behind for a tree of appliances that can be dragged elsewhere. The constructor wraps the
 * tree view in an ItemsControlDrag and handles its Dragging event. That handler shows a
 * half-transparent 48 by 48 ghost of the first dragged item and replaces each dragged tree node
 * with its SelectionInfo, so a drop target receives those objects. When the view model signals a
 * "this" change, it is initialized and updated, and the DataContext is rebound.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VSelectionApplianceListView.xaml の相互作用ロジック
    /// </summary>
    public partial class VSelectionApplianceListView : UserControl, IClearViewable
    {

        private VSelectionApplianceListViewModel vm;

        /// <summary>
        /// Created in the constructor for applianceTreeView; internal, so other code in the
        /// assembly can reach the drag helper.
        /// </summary>
        internal ItemsControlDrag<ApplianceInfoTreeNode> ApplianceListViewDrag { get; private set; }
        public VSelectionApplianceListView()
        {
            InitializeComponent();
            this.ApplianceListViewDrag = new ItemsControlDrag<ApplianceInfoTreeNode>(this.applianceTreeView);
            this.ApplianceListViewDrag.Dragging += this.applianceListViewDrag_Dragging;
        }

        #region IClearViewable メンバ

        /// <summary>
        /// The clear request needs no work in this view.
        /// </summary>
        public void ClearView()
        {
        }

        #endregion IClearViewable メンバ


        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is attached only on the first load that finds a DataContext, so it is
            // never attached twice.
            if (this.vm == null && this.DataContext != null)
            {
                this.vm = (VSelectionApplianceListViewModel)this.DataContext;
                this.vm.PropertyChanged += this.vm_PropertyChanged;
            }
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this") //初期化時：初期化System.String.Emptyではない
            {
                // Initialize runs before Update; the DataContext is then reset to null and back so
                // the tree rebinds to the refreshed data.
                this.vm.Initialize();
                this.vm.Update();
                object selectionValue = this.DataContext;
                this.DataContext = null;
                this.DataContext = selectionValue;
            }
        }

        private void treeView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeView treeView = sender as TreeView;
            // Clicking the tree gives it focus so keyboard input goes to it.
            if (!treeView.IsFocused)
            {
                treeView.Focus();
            }
        }

        private void applianceListViewDrag_Dragging(object sender, DraggingEventArgs e)
        {
            var ghostImage = new Image();

            // The ghost comes from the first item only. If that item is not an
            // ApplianceInfoTreeNode, no effect or ghost is set and the items are left as they are.
            ApplianceInfoTreeNode applianceInfo = e.DragItems[0] as ApplianceInfoTreeNode;
            
            if (applianceInfo != null)
            {
                ghostImage.Source = applianceInfo.FigureImageSource;
                ghostImage.Width = 48;
                ghostImage.Height = 48;
                ghostImage.Opacity = 0.5;

                e.Effect = DragDropEffects.Move;
                e.Ghost = ghostImage;
                // Half the ghost's size, (24,24), centers the image on the cursor.
                e.GhostPosition = new Point(ghostImage.Width / 2, ghostImage.Height / 2);
                // Items are replaced in place, so drop handlers see SelectionInfo objects, not
                // tree nodes.
                for (int index = 0; index < e.DragItems.Count; index++)
                {
                    var node = e.DragItems[index] as ApplianceInfoTreeNode;
                    e.DragItems[index] = node.SelectionInfo;
                }
            }
        }
    }
}
