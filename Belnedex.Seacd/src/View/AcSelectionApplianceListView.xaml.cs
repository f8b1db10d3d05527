/*
 * Shows the appliance tree and lets its nodes be dragged out as appliance selection data. On the
 * first Loaded with a DataContext, it binds to the view model once and fills the model-number
 * search history from the app config. On Unloaded, it writes that history back and saves the
 * config. A "this" or "ApplianceTreeNodes" notification from the view model rebinds the view. A
 * drag builds a half-transparent image ghost and swaps the dragged tree nodes for their selection
 * info.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;


namespace Belnedex.Seacd.View{
    public partial class AcSelectionApplianceListView : UserControl{
        /// <summary>
        /// Assigned only once, so later Loaded events do not subscribe to PropertyChanged again or
        /// add the stored history a second time.
        /// </summary>
        AcSelectionApplianceListViewModel vm;

        /// <summary>
        /// Built in the constructor around applianceTreeView, whose Dragging event is handled
        /// below.
        /// </summary>
        internal ItemsControlDrag<ApplianceInfoTreeNode>
            ApplianceListViewDrag { get; private set; }

        public AcSelectionApplianceListView(){
            InitializeComponent();
            ApplianceListViewDrag = new ItemsControlDrag<ApplianceInfoTreeNode>(this.applianceTreeView);
            ApplianceListViewDrag.Dragging += new DraggingEventHandler(applianceListViewDrag_Dragging);
        }

        /// <summary>
        /// Empty body: clearing the view resets nothing here.
        /// </summary>
        public void ClearView(){
        }

        private void this_Loaded(object sender, RoutedEventArgs e){
            if (vm == null && DataContext != null){
                vm = (AcSelectionApplianceListViewModel)DataContext;
                vm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
                // Any failure while reading the stored history is swallowed, so loading continues
                // with whatever entries were already added.
                try{
                    //追加ダイアログのモデルサーチコンボ初期値設定
                    var searchHistories = AppConfig.Current.GetValues<string>("AcIndoorModelNumberSearchHistory");
                    if (searchHistories != null){
                        foreach (var item in searchHistories){
                            vm.ModelNumberSearchHistories.Add(item);
                        }
                    }
                } catch{ }
            }
            //編集コンボボックスの文字数を指定する。
            var cmbText = cmbSearchModelNumber.Template.FindName("PART_EditableTextBox", cmbSearchModelNumber) as TextBox;
            if (cmbText != null)
                cmbText.MaxLength = 50;
        }

        //アンロードされたときに発生するイベント
        private void this_Unloaded(object sender, RoutedEventArgs e){
            //追加ダイアログの終了ごとにコンボ値を更新する
            try{
                // An empty history is never written, so a stored history is not overwritten with
                // an empty list; any exception, including vm never having been assigned, is
                // swallowed.
                if (vm.ModelNumberSearchHistories.Any()){
                    AppConfig.Current.SetValues<string>("AcIndoorModelNumberSearchHistory"
                        , vm.ModelNumberSearchHistories);
                    AppConfig.Current.SaveFile();
                }
            }catch{ }
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e){
            // Setting DataContext to null and back to the same object makes every binding evaluate
            // again; the "this" case also sets IsPropertyChanged before rebinding.
            if (e.PropertyName == "this"){
                var vm = (AcSelectionApplianceListViewModel)DataContext;
                vm.IsPropertyChanged = true;
                DataContext = null;
                DataContext = vm;
            }else if (e.PropertyName == "ApplianceTreeNodes"){
                var vm = (AcSelectionApplianceListViewModel)DataContext;
                DataContext = null;
                DataContext = vm;
            }
        }

        private void treeView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e){
            var li = sender as TreeView;
            if (!li.IsFocused){
                li.Focus();
            }
        }

        private void applianceListViewDrag_Dragging(object sender
            , DraggingEventArgs e){
            //ゴースト作成
            var ghost = new System.Windows.Controls.Image();
            // ドラッグ中の選定情報を取得
            var selectionInfoTreeNode = e.DragItems[0] as ApplianceInfoTreeNode;
            //アプライアンスの図をゴーストにする。
            ghost.Source = selectionInfoTreeNode.FigureImageSource;
            ghost.Width = 48;
            ghost.Height = 48;
            ghost.Opacity = 0.5;

            //カーソル設定
            e.Effect = DragDropEffects.Move;
            //ゴーストセット
            e.Ghost = ghost;
            //ゴースト位置調整
            e.GhostPosition = new Point(ghost.Width / 2, ghost.Height / 2);

            //ドロップ先でApplianceSelectionInfo情報を取得する。
            //ドラッグ対象をApplianceSelectionInfoに変換しておく
            for (int i = 0; i < e.DragItems.Count; i++){
                // Each tree node is replaced in place by DeepClone of its SelectionInfo, so drop
                // targets receive ApplianceSelectionInfo rather than tree nodes.
                var vNode = e.DragItems[i] as ApplianceInfoTreeNode;
                e.DragItems[i] = vNode.SelectionInfo.DeepClone<ApplianceSelectionInfo>();
            }

        }
    }
}
