/*
 * Backs a V-selection window that searches appliances by model number for the unit held in
 * VAppInfo. The search command normalises the typed number and rebuilds the tree only when that
 * number differs from the last search. It then moves or inserts the number at the front of a
 * history capped at 30 entries and raises change notices for ApplianceTreeNodes and
 * IsNotFoundMachine. Tree building filters each catalog of
 * VSelectionResultListViewModel.AppMakerCatalogList by the system's V category test, a
 * model-number substring and the building's power frequency, then selects the first leaf.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel {

  /// <summary>
  /// V選定-型番から選択ウィンドウのViewModel
  /// </summary>
  public class VSelectionModelNumberViewModel : ViewModelBase {

    private readonly bool isVOldApplianceVisible;
    private ApplianceInfoTreeNode.ImageSize imageSize;
    private TreeNodeBase selectedTreeNode;
    private string modelNumber;
    /// <summary>
    /// Holds the last number a tree was built for; an identical repeat search skips the rebuild,
    /// the history update and both notices.
    /// </summary>
    private string beforeModelNumber;

    /// <summary>
    /// A rebuild replaces this list rather than editing it in place, which is why a change notice
    /// for ApplianceTreeNodes follows each rebuild.
    /// </summary>
    private IList<TreeNodeBase> applianceTreeNodes = new List<TreeNodeBase>();


    /// <summary>
    /// 型番の検索履歴を取得または設定します。
    /// </summary>
    public ObservableCollection<string> ModelNumberSearchHistories { get; set; } = [];


    /// <summary>
    /// V選定-型番から選択ウィンドウのコンストラクタ
    /// </summary>
    /// <param name="project">プロジェクト情報</param>
    /// <param name="vApplianceInfo">変更対象室内機</param>
    public VSelectionModelNumberViewModel(Project project, VSelectionViewModel.VApplianceInfo vApplianceInfo) {
      this.Project = project;
      this.VAppInfo = vApplianceInfo;

      this.isVOldApplianceVisible = AppConfig.Current.GetValue("VOldApplianceVisible", true);
      this.imageSize = new ApplianceInfoTreeNode.ImageSize(32.0, 32.0);

      // 検索コマンドを作成
      this.SearchModelNumberCommand = new DelegateCommand(() => {
        // The can-execute delegate always returns true; blank and repeated numbers are handled
        // inside SearchModelNumberExecute.
        return true;
      }, this.SearchModelNumberExecute);
    }

    /// <summary>
    /// プロジェクト情報を取得します。
    /// </summary>
    public Project Project {
      get;
      private set;
    }

    /// <summary>
    /// V選定室内機情報を取得します。
    /// </summary>
    public VSelectionViewModel.VApplianceInfo VAppInfo {
      get;
      private set;
    }

    /// <summary>
    /// 型番を取得または設定します。
    /// </summary>
    public string ModelNumber {
      get {
        return this.modelNumber;
      }

      set {
        if (this.modelNumber != value) {
          this.modelNumber = value;
          OnPropertyChanged("ModelNumber");
        }
      }
    }

    /// <summary>
    /// 機器のツリーを取得します。
    /// </summary>
    public IList<TreeNodeBase> ApplianceTreeNodes {
      get {
        return this.applianceTreeNodes;
      }
    }

    /// <summary>
    /// 選択したアイテムを取得または設定します。
    /// </summary>
    public TreeNodeBase SelectedTreeNode {
      get {
        return this.selectedTreeNode;
      }

      set {
        if (this.selectedTreeNode != value) {
          this.selectedTreeNode = value;
          OnPropertyChanged("SelectedTreeNode");
        }
      }
    }

    /// <summary>
    /// 該当機器がないかを取得します。
    /// </summary>
    public bool IsNotFoundMachine {
      get {
        // Bindings re-read this value only when SearchModelNumberExecute raises its notice after a
        // rebuild.
        return !string.IsNullOrWhiteSpace(this.ModelNumber) && !this.ApplianceTreeNodes.Any();
      }
    }

    /// <summary>
    /// 検索コマンドを取得します。
    /// </summary>
    public ICommand SearchModelNumberCommand {
      get;
    }

    /// <summary>
    /// 対象機器を再描画
    /// </summary>
    public void SearchModelNumberExecute() {
      //Loading画面へ
      Cursor? cursor = Mouse.OverrideCursor;
      Mouse.OverrideCursor = Cursors.Wait;

      try {
        //全角英数字を半角変換
        this.ModelNumber = ApplianceContainer.ToSearchModelNumber(this.ModelNumber);

        if(this.beforeModelNumber != this.ModelNumber) {
          this.beforeModelNumber = this.ModelNumber;
          // Building the tree also sets SelectedTreeNode, before the history is touched.
          this.applianceTreeNodes = CreateApplianceTreeNodeList();

          //型番で検索した履歴として記録
          if (!string.IsNullOrWhiteSpace(this.ModelNumber)) {
            //型番もどす
            var tempModelNumber = this.ModelNumber;

            //既に含む場合は、先頭に移動
            if (this.ModelNumberSearchHistories.Contains(this.ModelNumber)) {
              // Moving an existing entry to the front keeps the history free of duplicates; for
              // example, [B, A] searched with A becomes [A, B].
              this.ModelNumberSearchHistories.Remove(this.ModelNumber);
              this.ModelNumberSearchHistories.Insert(0, tempModelNumber);
              this.ModelNumber = tempModelNumber;

            } else {
              //保持上限に達している場合は、末尾を削除
              if (this.ModelNumberSearchHistories.Count >= 30) {
                // At 30 entries the last entry is dropped first, so the insert below leaves at
                // most 30.
                this.ModelNumberSearchHistories.Remove(this.ModelNumberSearchHistories.Last());
              }

              //新たなものを、先頭を挿入
              this.ModelNumberSearchHistories.Insert(0, this.ModelNumber);
            }
          }

          // Both notices are needed because the field was replaced and IsNotFoundMachine depends
          // on it.
          OnPropertyChanged("ApplianceTreeNodes");
          OnPropertyChanged("IsNotFoundMachine");
        }

      } finally {
        Mouse.OverrideCursor = cursor;
      }

    } //SearchModelNumberExecute


    /// <summary>
    /// 機器ツリーを作成します。
    /// </summary>
    /// <returns>機器のツリー情報</returns>
    public IList<TreeNodeBase> CreateApplianceTreeNodeList() {

      var list = new List<TreeNodeBase>();

      if (!string.IsNullOrWhiteSpace(this.ModelNumber)) {
        try {

          // Each catalog adds at most one top-level node, labelled with its equipment type name
          // and issue date.
          foreach (var appMakerCatalog in VSelectionResultListViewModel.AppMakerCatalogList) {
            var appMakerEntity = appMakerCatalog.Entity;

            // V機種別と、仕様グループ、型番の組み合わせが含まれている機器グループ
            var appliGroupSet = appMakerEntity.ApplianceGroups.Where(item =>
              this.VAppInfo.VSystem.IsTargetVCategory(item)
            ).Join(
              appMakerEntity.ApplianceSpecGroups.Join(
                appMakerEntity.ApplianceSpecs.Where(item2 =>
                  item2.GetStringValue(ApplianceSpecItemKeys.SPEC_ITEM_KEY_MODEL_NUMBER)?.IndexOf(this.ModelNumber, StringComparison.OrdinalIgnoreCase) >= 0 &&
                  ApplianceContainer.ContainsPowerSupply(item2, this.Project.BuildingInfo.PowerSupplyFrequency)
                ), //型番や電源でフィルタリングし
                specGroup => specGroup.SpecKey, //仕様グループの仕様キーと
                spec => spec.Key, //仕様の仕様キーをキーにして
                (specGroup, spec) => specGroup //ApplianceSpecGroupにして返す。
              ),
              group => group.Key, //機器選定グループのキーと
              specGroup => specGroup.GroupKey, //仕様グループの機器グループキーをキーにして
              (group, specGroup) => group //ApplianceGroupにして返す。
            ).ToHashSet(); //重複を削除し、HashSetにして返す

            // 機器が含まれているならば
            if (appliGroupSet.Any()) {

              // 対象空調メーカー機器リストからツリーノードを作る
              var appMakerTreeNode = new ApplianceGroupTreeNode(string.Format("{0} {1}", appMakerCatalog.EqTypeName, appMakerCatalog.IssuedDate));
              appMakerTreeNode.AddChildren(ApplianceInfoTreeNode.CreateApplianceGroupNodeList(appMakerCatalog, appliGroupSet, 0, this.imageSize));
              list.Add(appMakerTreeNode);
            }
          } //foreach

          //最初の機器のパス展開
          if (!ExpandFirstLeafPath(list)) {
            // When the new tree has no leaf, the selection is cleared so it cannot refer to a node
            // of the previous tree.
            this.SelectedTreeNode = null;
          }

        } catch {
        }

      }

      // A blank number returns an empty list and leaves SelectedTreeNode as it was.
      return list;
    } //CreateApplianceTreeNodeList


    //先頭の機器ツリーパス展開
    private bool ExpandFirstLeafPath(IList<TreeNodeBase> treeNodes) {

      if (treeNodes.Any()) {
        foreach (var treeNode in treeNodes) {
          if (treeNode is ApplianceInfoTreeNode appInfoTreeNode) {
            //展開と選択状態に得して値を戻する
            TreeNodeBase.SetIsExpanded(appInfoTreeNode);
            this.SelectedTreeNode = appInfoTreeNode;
            this.SelectedTreeNode.IsSelected = true;
            return true;

          } else if (ExpandFirstLeafPath(treeNode.Children)) {
            //子を辿って終了すら、結果を返す
            return true;
          }
        }//for
      }

      //部内が取れない場合
      return false;
    }//ExpandFirstLeafPath
  }
}
