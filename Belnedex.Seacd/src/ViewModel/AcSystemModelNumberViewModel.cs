/*
 * Backs a window that searches appliances by model number for one system and decides whether the
 * chosen unit may replace the system's current outdoor unit. The search command normalises the
 * typed number and rebuilds the appliance tree only when that number differs from the last one
 * searched. It then moves or inserts the number at the front of a history capped at 30 entries and
 * calls OnBindReset. Tree building scans each catalog in
 * AcSystemViewModel.OutdoorAppMakerCatalogList, keeps groups whose specs match the number and the
 * building's power frequency, and selects the first leaf found. CanChangeOutdoorAppliance then
 * checks that selected leaf against the system and its indoor units.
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

  public class AcSystemModelNumberViewModel : ViewModelBase {

    private ApplianceInfoTreeNode.ImageSize imageSize;
    private TreeNodeBase selectedTreeNode;
    private string modelNumber;
    /// <summary>
    /// Holds the last number a tree was built for. Because it starts null, the first search with a
    /// non-null normalised number always runs, and an identical repeat search skips the rebuild,
    /// the history update and OnBindReset.
    /// </summary>
    private string beforeModelNumber;

    /// <summary>
    /// A rebuild replaces this list with a new one rather than editing it in place.
    /// IsNotFoundMachine reads this field directly.
    /// </summary>
    private IList<TreeNodeBase> applianceTreeNodes = new List<TreeNodeBase>();

    /// <summary>
    /// 型番の検索履歴を取得または設定します。
    /// </summary>
    public ObservableCollection<string> ModelNumberSearchHistories { get; set; } = new ObservableCollection<string>();

    /// <summary>
    /// When isCreate is true, CanChangeOutdoorAppliance accepts any selected leaf. The 32 by 32
    /// size is handed to CreateApplianceGroupNodeList for every catalog node that gets built.
    /// </summary>
    public AcSystemModelNumberViewModel(Project project, AcSystem system, bool isCreate) {
      this.Project = project;
      this.System = system;
      this.IsCreate = isCreate;
      this.imageSize = new ApplianceInfoTreeNode.ImageSize(32.0, 32.0);

      // 検索コマンドを作成
      this.SearchModelNumberCommand = new DelegateCommand(() => {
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
    /// 系統情報を取得します。
    /// </summary>
    public AcSystem System {
      get;
      private set;
    }

    /// <summary>
    /// 新規作成かを取得します。
    /// </summary>
    public bool IsCreate {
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
        // Is true only when something non-blank was typed and the last rebuild produced no catalog
        // node, so an empty box never shows the not-found state.
        return !string.IsNullOrWhiteSpace(this.ModelNumber) && !this.applianceTreeNodes.Any();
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
      // The previous override cursor is saved here and restored in the finally block, so the wait
      // cursor is cleared even when a step throws.
      Mouse.OverrideCursor = Cursors.Wait;

      try {
        //全角英数字を半角変換
        this.ModelNumber = ApplianceContainer.ToSearchModelNumber(this.ModelNumber);

        if(this.beforeModelNumber != this.ModelNumber) {
          this.beforeModelNumber = this.ModelNumber;
          // Building the tree also sets SelectedTreeNode as a side effect, so the selection
          // changes before the history is touched.
          this.applianceTreeNodes = CreateApplianceTreeNodeList();

          //型番で検索した履歴として記録
          if(!string.IsNullOrWhiteSpace(this.ModelNumber)) {
            //型番もどす
            var tempModelNumber = this.ModelNumber;

            //既に含む場合は、先頭に移動
            if(this.ModelNumberSearchHistories.Contains(this.ModelNumber)) {
              // Calling Remove and then Insert(0) moves an existing entry to the front without
              // duplicating it; for example, history [B, A, C] searched with A becomes [A, B, C].
              this.ModelNumberSearchHistories.Remove(this.ModelNumber);
              this.ModelNumberSearchHistories.Insert(0, tempModelNumber);
              this.ModelNumber = tempModelNumber;

            } else {
              //保持上限に達している場合は、末尾を削除
              if(this.ModelNumberSearchHistories.Count >= 30) {
                this.ModelNumberSearchHistories.Remove(this.ModelNumberSearchHistories.Last());
              }

              //新たなものを、先頭を挿入
              this.ModelNumberSearchHistories.Insert(0, this.ModelNumber);
            }
          }

          // This call is reached only after a real rebuild, so a repeated search leaves the tree
          // and the selection as they were.
          OnBindReset();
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

      // A blank number returns an empty list and clears the selection without scanning any
      // catalog.
      if (!string.IsNullOrWhiteSpace(this.ModelNumber)) {
        try {

          // Each catalog adds at most one top-level node, labelled with its equipment type name
          // and issue date.
          foreach (var appMakerCatalog in AcSystemViewModel.OutdoorAppMakerCatalogList) {
            var appMakerEntity = appMakerCatalog.Entity;

            // 空調機種別と、仕様グループ、型番の組み合わせが含まれている機器グループ
            var appliGroupSet = appMakerEntity.ApplianceGroups.Where(item =>
              ApplianceGroup.IsAcOutdoorAppliance(item.EqCategoryCode)
            ).Join(
              appMakerEntity.ApplianceSpecGroups.Join(
                appMakerEntity.ApplianceSpecs.Where(item2 =>
                  item2.AcConfigurationType == EqDataModel.EqDataConstants.AcConfigurationTypes.OutdoorAir &&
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
              // The matched groups and depth 0 go to CreateApplianceGroupNodeList, which builds
              // the children under this catalog node.
              appMakerTreeNode.AddChildren(ApplianceInfoTreeNode.CreateApplianceGroupNodeList(appMakerCatalog, appliGroupSet, 0, this.imageSize));
              list.Add(appMakerTreeNode);
            }
          } //foreach

          //最初の機器のパス展開
          if (!ExpandFirstLeafPath(list)) {
            this.SelectedTreeNode = null;
          }

        } catch {
        }

      } else {
        this.SelectedTreeNode = null;
      }

      return list;
    }//CreateApplianceTreeNodeList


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



    /// <summary>
    /// 室外機変更できるかを確認します。
    /// </summary>
    /// <returns>可/不可</returns>
    public bool CanChangeOutdoorAppliance() {
      // Only a leaf appliance node carries SelectionInfo, so a group node or a null selection
      // cannot be applied.
      if (this.SelectedTreeNode is not ApplianceInfoTreeNode appInfoTreeNode) {
        return false;
      }

      // 検索の「型番で検索」にて、室外機を選択した状態です
      var modelNumberApplianceSelectedInfo = appInfoTreeNode.SelectionInfo;

      var result = false;


      //新規作成の場合はエラー判定をスルーする為、可とする！！
      if (IsCreate) {
        result = true;

      } else {

        //変更前と同じメーカー、機種、発表年月日の型番で検索した時は、無条件に変更可能
        if (this.System.OutdoorSelectionInfo != null && this.System.OutdoorSelectionInfo.Equals(modelNumberApplianceSelectedInfo)) {
          return true;
        }


        //室内機情報フィルタ
        var indoorApplianceInfos = ApplianceContainer.GetApplianceInfos(Project, this.System, false).Where(info => info.IsAcAppliance);
        if (!indoorApplianceInfos.Any()) {
          //室内機が無い場合、無条件に変更可能
          result = true;

        }  else if(this.System.IsOutdoorApplianceMultiType is true && ApplianceGroup.IsMultiType(modelNumberApplianceSelectedInfo.Group.EqCategoryCode)) {
          //室外機のマルチタイプから、マルチタイプへの変更は無条件に変更可能
          var outdoorSelectionInfo = this.System.OutdoorSelectionInfo;
          if (outdoorSelectionInfo.MakerUid == modelNumberApplianceSelectedInfo.MakerUid && outdoorSelectionInfo.CatalogEqTypeKey == modelNumberApplianceSelectedInfo.CatalogEqTypeKey && outdoorSelectionInfo.CatalogIssuedDate == modelNumberApplianceSelectedInfo.CatalogIssuedDate) {

            var maker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.Uid == modelNumberApplianceSelectedInfo.MakerUid);
            if (maker != null) {

              //空調室内外異動の情報を取得
              var catalog = maker.Catalogs.FirstOrDefault(item => item.VAcType == EqDataConstants.VAcTypes.OneToMulti && item.EqTypeKey == modelNumberApplianceSelectedInfo.CatalogEqTypeKey && item.IssuedDate == modelNumberApplianceSelectedInfo.CatalogIssuedDate);
              if (catalog != null && catalog.Entity != null) {

                //室外機と、室内機が同時に判定でまとまっている可能性がある仕様を取得
                var ableIndoorSpecKeys = catalog.Entity.AcGroupCombinations.Where(item => item.OutdoorGroupKey == modelNumberApplianceSelectedInfo.Group.Key).Join(
                  catalog.Entity.ApplianceSpecGroups,
                  acGroupCombination => acGroupCombination.IndoorGroupKey,
                  applianceSpecGroup => applianceSpecGroup.GroupKey,
                  (acGroupCombination, applianceSpecGroup) => applianceSpecGroup.SpecKey);

                // When there are no allowed keys, the change stays disallowed.
                if (ableIndoorSpecKeys.Any()) {

                  var checkResult = true;
                  //全ての室内機が、同時に判定でまとまっている可能性がある仕様を満たしているかを確認
                  foreach (var indoorApplianceInfo in indoorApplianceInfos) {
                    // A single indoor unit whose spec key is outside the allowed set rejects the
                    // whole change, and the deferred join runs again for each Contains call.
                    if(ableIndoorSpecKeys.Contains(indoorApplianceInfo.Spec.Key) is false) {
                      checkResult = false;
                      break;
                    }
                  }

                  if(checkResult == true) {
                    result = true;
                  }
                }
              }
            }
          }

        }
      }

      return result;
    }
  }

} //namespace Belnedex.Seacd.ViewModel
