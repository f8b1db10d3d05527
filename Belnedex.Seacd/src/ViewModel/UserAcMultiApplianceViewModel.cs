/*
 * Edits one tab (outdoor or indoor units) of the user multi-type air-conditioner tree and writes
 * it into the user maker's catalogs and entities. The constructor loads catalogs tagged
 * MultiTypeTag into a tree of root, catalog nodes and group levels. Its leaves are appliance types
 * that carry a GroupKey, category data and spec rows; specs passed in are filed under a matching
 * or new leaf. Tree commands edit nodes. Level-1 add, rename, delete and move on the outdoor tab
 * are forwarded through parent to the indoor tab's *IndoorEqType methods, which match catalogs by
 * name. The nested grid edits the selected leaf's specs. The OK-time methods check, prune and then
 * write the tree with RegistMaster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using UserApplianceSpec = Belnedex.Seacd.ViewModel.UserAcMultiViewModel.UserApplianceSpec;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// ユーザー機器マルチ型空調機器（室外機または室内機のタブ）ViewModel
    /// 第1階層（機器編成名称＝カタログ）は室外機と室内機で共通で、室外機タブでの追加・名前変更・削除・移動を室内機タブへ反映する。
    /// </summary>
    public class UserAcMultiApplianceViewModel : ViewModelBase
    {
        /// <summary>
        /// マルチ型空調機器のカタログとエンティティの Tag
        /// </summary>
        private const string MultiTypeTag = "空調機器マルチ型";

        /// <summary>
        /// Title used for every message box raised by this view model.
        /// </summary>
        private const string Caption = "マルチ型空調機器 - ユーザー機器";

        /// <summary>
        /// Level-1 changes on this tab are forwarded through parent, and SettingEqType uses it to
        /// reach the other tab.
        /// </summary>
        private readonly UserAcMultiViewModel parent;
        /// <summary>
        /// Size passed to every tree node created here.
        /// </summary>
        private readonly ApplianceInfoTreeNode.ImageSize imageSize = new ApplianceInfoTreeNode.ImageSize(32, 32);
        /// <summary>
        /// Template for new appliance types. It is null when master data has no figure of the tab's
        /// type; defaults then get an empty ApplianceSelectionInfo and no image file.
        /// </summary>
        private readonly ApplianceFigure applianceFigure;
        /// <summary>
        /// Backing field for SelectedItem. DeleteExecuted and DeleteIndoorEqType clear it directly
        /// so that the setter does not renumber the rows of a node being dropped.
        /// </summary>
        private UserTreeNode<UserApplianceSpec> selectedItem;

        /// <summary>
        /// 室外機の機器分類一覧
        /// </summary>
        public IEnumerable<NameValuePair<EqDataConstants.EqCategoryCodes>> OutdoorEqCategoryCodes { get; } = new[]
        {
            new NameValuePair<EqDataConstants.EqCategoryCodes>("EHP室外機", EqDataConstants.EqCategoryCodes.マルチエアコン_EHP室外機)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("GHP室外機", EqDataConstants.EqCategoryCodes.マルチエアコン_GHP室外機)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("その他室外機", EqDataConstants.EqCategoryCodes.マルチエアコン_その他室外機)
        };

        /// <summary>
        /// 室内機の機器分類一覧
        /// </summary>
        public IEnumerable<NameValuePair<EqDataConstants.EqCategoryCodes>> IndoorEqCategoryCodes { get; } = new[]
        {
            new NameValuePair<EqDataConstants.EqCategoryCodes>("天井1方向カセット形", EqDataConstants.EqCategoryCodes.天井1方向カセット形)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("天井2方向カセット形", EqDataConstants.EqCategoryCodes.天井2方向カセット形)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("天井4方向カセット形", EqDataConstants.EqCategoryCodes.天井4方向カセット形)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("天井ビルトイン形", EqDataConstants.EqCategoryCodes.天井ビルトイン形)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("壁ビルトイン形", EqDataConstants.EqCategoryCodes.壁ビルトイン形)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("壁掛形", EqDataConstants.EqCategoryCodes.壁掛形)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("天井埋込形", EqDataConstants.EqCategoryCodes.天井埋込形)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("天吊形", EqDataConstants.EqCategoryCodes.天吊形)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("天吊形(厨房用)", EqDataConstants.EqCategoryCodes.天吊形_厨房用)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("天吊ダクト形", EqDataConstants.EqCategoryCodes.天吊ダクト形)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("床置直吹形", EqDataConstants.EqCategoryCodes.床置直吹形)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("床置直吹形(横型露出)", EqDataConstants.EqCategoryCodes.床置直吹形_横型露出)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("床置直吹形(横型隠蔽)", EqDataConstants.EqCategoryCodes.床置直吹形_横型隠蔽)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("床置直吹形(アンダーフロア)", EqDataConstants.EqCategoryCodes.床置直吹形_アンダーフロア)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("床置直吹形(縦型露出)", EqDataConstants.EqCategoryCodes.床置直吹形_縦型露出)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("床置直吹形(縦型隠蔽)", EqDataConstants.EqCategoryCodes.床置直吹形_縦型隠蔽)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("床置ダクト形", EqDataConstants.EqCategoryCodes.床置ダクト形)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("ウォールスルー形", EqDataConstants.EqCategoryCodes.ウォールスルー形)
            , new NameValuePair<EqDataConstants.EqCategoryCodes>("その他室内機", EqDataConstants.EqCategoryCodes.その他室内機)
        };

        /// <summary>
        /// 能力タイプ一覧
        /// </summary>
        public IEnumerable<NameValuePair<EqDataConstants.AcCapacityTypes>> AcCapacityTypes { get; }
            = NameValuePair<EqDataConstants.AcCapacityTypes>.ConvertCollection(EqDataConstants.AcCapacityTypeNames);

        /// <summary>
        /// 室内機設置場所一覧
        /// </summary>
        public IEnumerable<NameValuePair<EqDataConstants.AcIndoorLocationTypes>> AcIndoorLocationTypes { get; }
            = NameValuePair<EqDataConstants.AcIndoorLocationTypes>.ConvertCollection(EqDataConstants.AcIndoorLocationTypeNames);

        /// <summary>
        /// 電源周波数一覧（先頭は未設定）
        /// </summary>
        public IEnumerable<NameValuePair<EqDataConstants.AppliancePowerSupplyFrequencys>> PowerSupplyFrequencys { get; }
            = Enum.GetValues(typeof(EqDataConstants.AppliancePowerSupplyFrequencys)).Cast<EqDataConstants.AppliancePowerSupplyFrequencys>().Distinct()
                .Select(item => new NameValuePair<EqDataConstants.AppliancePowerSupplyFrequencys>(
                    item == EqDataConstants.AppliancePowerSupplyFrequencys.None ? "" : ApplianceSpec.GetPowerSupplyFrequencyKey(item), item))
                .ToList();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">マルチ型空調機器ダイアログの ViewModel</param>
        /// <param name="isAcOutdoorAppliance">室外機のタブなら true</param>
        /// <param name="applianceInfo">登録する機器（applianceSpecs を渡すときは必須）</param>
        /// <param name="applianceSpecs">登録する機器仕様</param>
        public UserAcMultiApplianceViewModel(UserAcMultiViewModel parent, bool isAcOutdoorAppliance, ApplianceInfo applianceInfo, IList<ApplianceSpec> applianceSpecs)
        {
            this.parent = parent;
            this.IsAcOutdoorAppliance = isAcOutdoorAppliance;

            // 新しい機器型式の既定の外観図は、室外機または室内機の図形の先頭
            var figureType = isAcOutdoorAppliance ? ApplianceFigureEntity.ApplianceTypes.室外機 : ApplianceFigureEntity.ApplianceTypes.室内機;
            var figureEntity = MasterData.Current.EqData.FigureEntityContainer.Items.FirstOrDefault(item => item.ApplianceType == figureType);
            if (figureEntity != null)
            {
                // Created with an empty key and used only as a template, through
                // CreateDefaultSelectionInfo and its ImageFileName.
                this.applianceFigure = UserEqTools.CreateUserFigure(MasterData.Current.EqData, "", figureEntity, figureEntity.ImageFileName);
            }

            // Tree levels: 0 is this root and 1 is a catalog node (a 機器編成名称). Levels 2 and deeper
            // correspond to GroupName1 onward. A node at level 2 or deeper without children is an
            // appliance type holding GroupKey, category, figure and spec rows.
            var root = new UserTreeNode<UserApplianceSpec>("ユーザー機器", this.imageSize) { IsExpanded = true };
            this.UserTreeNodes = new List<UserTreeNode<UserApplianceSpec>> { root };

            // The user maker is the one whose ViewOrder is 10000. Without it, a new Guid is kept
            // in MakerGuid and no existing catalogs are loaded.
            var userMaker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.ViewOrder == 10000);
            if (userMaker == null)
            {
                this.MakerGuid = Guid.NewGuid();
            }
            else
            {
                this.MakerGuid = userMaker.Uid;
                // Only catalogs whose Tag converts to MultiTypeTag are loaded; the maker's other
                // catalogs stay out of this tree.
                foreach (var catalog in userMaker.Catalogs.Where(item => ConvertUtilities.ConvertToString(item.Tag) == MultiTypeTag))
                {
                    // The catalog node keeps the catalog and entity UIDs, so RegistMaster writes
                    // back into the same records.
                    var catalogNode = new UserTreeNode<UserApplianceSpec>(catalog.EqTypeName, this.imageSize) { CatalogUid = catalog.Uid, EntityUid = catalog.EntityUid, IsExpanded = true, Level = 1 };
                    if (catalog.Entity != null)
                    {
                        // Groups must belong to this catalog and to this tab's categories:
                        // multi-type codes on the outdoor tab, indoor appliance codes on the
                        // indoor tab. The same catalog therefore yields different subtrees on the
                        // two tabs.
                        var groups = catalog.Entity.ApplianceGroups.Where(item => item != null && item.CatalogUid == catalog.Uid && this.IsTargetCategory(item.EqCategoryCode));
                        foreach (var group in groups)
                        {
                            // Each group builds its branch and leaf starting from GroupName index
                            // 0.
                            this.CreateUserTreeNode(catalogNode, catalog, group, 0);
                        }
                    }
                    // The catalog node is added even when its entity is null or has no groups for
                    // this tab, so both tabs list the same catalogs.
                    root.AddChild(catalogNode);
                }
            }

            // Created after the tree and before the selection is set.
            this.ApplianceGrid = new UserApplianceGrid(this);
            if (applianceSpecs != null)
            {
                var userSpecs = new List<UserApplianceSpec>();
                int row = 0;
                foreach (var spec in applianceSpecs)
                {
                    // Each incoming spec is given its position as the row and a fresh SpecKey, so
                    // registering creates new spec records rather than reusing the source keys.
                    userSpecs.Add(new UserApplianceSpec(row, spec) { SpecKey = Guid.NewGuid().ToString() });
                    row++;
                }

                // applianceInfo is required on this path: its SelectionInfo names the catalog and
                // the group to file the specs under.
                var selectionInfo = applianceInfo.SelectionInfo;
                var catalogNode = this.FindEqTypeNode(selectionInfo.CatalogEqTypeName);
                if (catalogNode == null)
                {
                    // A catalog not yet in the tree is created with new catalog and entity UIDs.
                    catalogNode = this.AddEqTypeNode(selectionInfo.CatalogEqTypeName, Guid.NewGuid(), Guid.NewGuid());
                }

                // Adds the specs to a matching appliance type or to a new one, and returns that
                // leaf's GroupKey. The key is then used to find and select the node.
                var groupKey = this.AddUserTreeNode(catalogNode, selectionInfo.Group, 0, userSpecs, selectionInfo);
                this.SelectedItem = UserTreeNodeTools<UserApplianceSpec>.GetUserTreeNode(root, groupKey);
                UserTreeNodeTools<UserApplianceSpec>.SetIsExpanded(this.SelectedItem, true);
            }
            else
            {
                // Without incoming specs, the node found by GetFirstEndUserTreeNode from the root
                // is selected.
                this.SelectedItem = UserTreeNodeTools<UserApplianceSpec>.GetFirstEndUserTreeNode(root);
            }
            this.SelectedItem.IsSelected = true;
        }

        #region プロパティ

        /// <summary>
        /// 室外機のタブか
        /// </summary>
        public bool IsAcOutdoorAppliance { get; }

        /// <summary>
        /// ユーザー機器メーカーの UID（メーカーが未登録ならこの UID で作成する）
        /// </summary>
        public Guid MakerGuid { get; }

        /// <summary>
        /// Holds the root as its single element, and code here reads UserTreeNodes[0] as the root.
        /// Tree edits are announced by raising a change for this property.
        /// </summary>
        public IList<UserTreeNode<UserApplianceSpec>> UserTreeNodes { get; }

        /// <summary>
        /// Before switching, the rows of the node being left are renumbered 0..n-1, closing gaps
        /// left by grid input at arbitrary rows; for example, rows 0, 3, 7 become 0, 1, 2. Only the
        /// four combo properties are then re-announced for the new node.
        /// </summary>
        public UserTreeNode<UserApplianceSpec> SelectedItem
        {
            get { return this.selectedItem; }
            set
            {
                if (this.selectedItem != value)
                {
                    this.SetDataOrganization(this.selectedItem);
                    this.selectedItem = value;
                    this.OnPropertyChanged(nameof(SelectedOutdoorEqCategoryCode));
                    this.OnPropertyChanged(nameof(SelectedIndoorEqCategoryCode));
                    this.OnPropertyChanged(nameof(SelectedAcCapacityType));
                    this.OnPropertyChanged(nameof(SelectedAcIndoorLocationType));
                }
            }
        }

        /// <summary>
        /// 選択中の機器型式の分類（室外機タブ）
        /// </summary>
        public EqDataConstants.EqCategoryCodes SelectedOutdoorEqCategoryCode
        {
            // Each tab's category property reads None and ignores writes on the other tab, so only
            // one of the two category properties is live on a given tab.
            get { return this.IsAcOutdoorAppliance && this.SelectedItem != null ? this.SelectedItem.EqCategoryCode : EqDataConstants.EqCategoryCodes.None; }
            set
            {
                if (this.IsAcOutdoorAppliance && this.SelectedItem != null)
                {
                    this.SelectedItem.EqCategoryCode = value;
                }
            }
        }

        /// <summary>
        /// 選択中の機器型式の分類（室内機タブ）
        /// </summary>
        public EqDataConstants.EqCategoryCodes SelectedIndoorEqCategoryCode
        {
            get { return !this.IsAcOutdoorAppliance && this.SelectedItem != null ? this.SelectedItem.EqCategoryCode : EqDataConstants.EqCategoryCodes.None; }
            set
            {
                if (!this.IsAcOutdoorAppliance && this.SelectedItem != null)
                {
                    this.SelectedItem.EqCategoryCode = value;
                }
            }
        }

        /// <summary>
        /// 選択中の機器型式の能力タイプ
        /// </summary>
        public EqDataConstants.AcCapacityTypes SelectedAcCapacityType
        {
            get { return this.SelectedItem != null ? this.SelectedItem.AcCapacityType : EqDataConstants.AcCapacityTypes.None; }
            set { if (this.SelectedItem != null) { this.SelectedItem.AcCapacityType = value; } }
        }

        /// <summary>
        /// 選択中の機器型式の室内機設置場所
        /// </summary>
        public EqDataConstants.AcIndoorLocationTypes SelectedAcIndoorLocationType
        {
            get { return this.SelectedItem != null ? this.SelectedItem.AcIndoorLocationType : EqDataConstants.AcIndoorLocationTypes.None; }
            set { if (this.SelectedItem != null) { this.SelectedItem.AcIndoorLocationType = value; } }
        }

        /// <summary>
        /// 機器仕様グリッド
        /// </summary>
        public UserApplianceGrid ApplianceGrid { get; }

        #endregion

        #region ツリーのコマンド

        /// <summary>
        /// Excludes the root. DeleteCanExecute reuses this same check.
        /// </summary>
        public bool RenameCanExecute()
        {
            // 機器編成名称（第1階層）は室外機タブでだけ変更できる
            return this.SelectedItem != null && this.SelectedItem.Level != 0 && (this.IsAcOutdoorAppliance || this.SelectedItem.Level != 1);
        }

        public void RenameExecuted()
        {
            // Cancel, a blank entry or an unchanged name falls through the condition below, so
            // nothing changes.
            var newName = this.ShowTextInputDialog();
            if (!string.IsNullOrWhiteSpace(newName) && this.SelectedItem.Name != newName)
            {
                // The indoor tab is told first because it finds its node by the old name.
                if (this.SelectedItem.Level == 1)
                {
                    this.parent.RenameIndoorEqType(this.SelectedItem.Name, newName);
                }
                this.SelectedItem.Name = newName;
                this.OnPropertyChanged(nameof(UserTreeNodes));
            }
        }

        /// <summary>
        /// Level 5 or less caps new children at level 6, which maps to GroupName5 because
        /// GroupName1 sits at level 2.
        /// </summary>
        public bool AddCanExecute()
        {
            // 機器編成名称の追加は室外機タブだけ。GroupName1～5 の 5 階層まで
            return this.SelectedItem != null && this.SelectedItem.Level <= 5 && (this.IsAcOutdoorAppliance || this.SelectedItem.Level != 0);
        }

        public void AddExecuted()
        {
            // At the root (outdoor tab only) a new catalog is created; a name already used by a
            // sibling is replaced by one from GetNewGroupName.
            if (this.SelectedItem.Level == 0)
            {
                var name = "マルチ型空調機器";
                if (this.SelectedItem.Children.Any(item => item.Name == name))
                {
                    name = UserTreeNodeTools<UserApplianceSpec>.GetNewGroupName(this.SelectedItem, name);
                }
                var catalogNode = this.AddEqTypeNode(name, Guid.NewGuid(), Guid.NewGuid());
                // The fresh catalog and entity UIDs go to the indoor tab unchanged. Both tabs'
                // level-1 nodes then point at the same records, and RegistMaster writes both into
                // them.
                this.parent.AddIndoorEqType(catalogNode.Name, catalogNode.CatalogUid, catalogNode.EntityUid);
                this.SelectedItem = catalogNode;
                catalogNode.IsSelected = true;
                this.OnPropertyChanged(nameof(UserTreeNodes));
                return;
            }

            var newName = "新しいグループ";
            var treeNode = new UserTreeNode<UserApplianceSpec>(newName, this.imageSize) { Level = this.SelectedItem.Level + 1 };
            if (this.SelectedItem.Children.Any(item => item.Name == newName))
            {
                treeNode.Name = UserTreeNodeTools<UserApplianceSpec>.GetNewGroupName(this.SelectedItem, newName);
            }

            // A catalog node, or a node that already has children, receives a new empty appliance
            // type. Otherwise the selection is itself an appliance type and becomes a group.
            if (this.SelectedItem.Level == 1 || this.SelectedItem.HaveChildren)
            {
                // 新しい機器型式：既定の分類と外観図
                treeNode.GroupKey = Guid.NewGuid().ToString();
                treeNode.EqCategoryCode = this.IsAcOutdoorAppliance ? EqDataConstants.EqCategoryCodes.マルチエアコン_EHP室外機 : EqDataConstants.EqCategoryCodes.天井4方向カセット形;
                treeNode.AcIndoorLocationType = this.IsAcOutdoorAppliance ? EqDataConstants.AcIndoorLocationTypes.None : EqDataConstants.AcIndoorLocationTypes.天井内;
                treeNode.SelectionInfo = this.CreateDefaultSelectionInfo();
                treeNode.ImageFileName = this.applianceFigure?.ImageFileName;
                treeNode.IsAddedUserTreeNode = true;
            }
            else
            {
                // 機器型式をグループにする：型式と仕様を新しい子へ移す
                treeNode.GroupKey = this.SelectedItem.GroupKey;
                treeNode.EqCategoryCode = this.SelectedItem.EqCategoryCode;
                treeNode.AcCapacityType = this.SelectedItem.AcCapacityType;
                treeNode.AcIndoorLocationType = this.SelectedItem.AcIndoorLocationType;
                treeNode.SelectionInfo = this.SelectedItem.SelectionInfo;
                treeNode.ImageFileName = this.SelectedItem.ImageFileName;
                treeNode.IsAddedUserTreeNode = this.SelectedItem.IsAddedUserTreeNode;
                // The spec list object moves to the child and the former type gets a fresh empty
                // list. Example: type A with three specs becomes group A holding 新しいグループ, which
                // keeps A's GroupKey and all three specs.
                treeNode.ApplianceSpecs = this.SelectedItem.ApplianceSpecs;
                this.SelectedItem.ApplianceSpecs = new List<UserApplianceSpec>();
            }

            // Whichever branch ran, the selected node is now a parent, so its appliance-type data
            // is cleared. SetEntity writes data only for nodes without children.
            this.SelectedItem.SelectionInfo = null;
            this.SelectedItem.ImageFileName = null;
            this.SelectedItem.GroupKey = null;
            this.SelectedItem.EqCategoryCode = EqDataConstants.EqCategoryCodes.None;
            this.SelectedItem.AcCapacityType = EqDataConstants.AcCapacityTypes.None;
            this.SelectedItem.AcIndoorLocationType = EqDataConstants.AcIndoorLocationTypes.None;
            this.SelectedItem.IsExpanded = true;
            this.SelectedItem.AddChild(treeNode);
            // Selecting the child renumbers the old node's rows, which are now empty.
            this.SelectedItem = treeNode;
            treeNode.IsSelected = true;
            this.OnPropertyChanged(nameof(UserTreeNodes));
        }

        public bool DeleteCanExecute()
        {
            return this.RenameCanExecute();
        }

        public void DeleteExecuted()
        {
            var message = this.SelectedItem.Level == 1
                ? "選択した機器編成を削除します。\n（室内機の同じ機器編成、下階層および機器データも削除されます。）"
                : "選択した項目を削除します。\n（下階層および機器データも削除されます。）";
            if (this.ShowMessage(message, Caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            // A deleted catalog is removed from the indoor tab by name as well.
            if (this.SelectedItem.Level == 1)
            {
                this.parent.DeleteIndoorEqType(this.SelectedItem.Name);
            }

            var parentNode = (UserTreeNode<UserApplianceSpec>)this.SelectedItem.Parent;
            parentNode.Children.Remove(this.SelectedItem);

            // 最後の子を失ったグループは機器型式に戻る
            if (!parentNode.IsUpperLevel && !parentNode.HaveChildren)
            {
                // The revived type gets a new GroupKey and this tab's default category and figure,
                // just as a new type in AddExecuted does.
                parentNode.GroupKey = Guid.NewGuid().ToString();
                parentNode.EqCategoryCode = this.IsAcOutdoorAppliance ? EqDataConstants.EqCategoryCodes.マルチエアコン_EHP室外機 : EqDataConstants.EqCategoryCodes.天井4方向カセット形;
                parentNode.SelectionInfo = this.CreateDefaultSelectionInfo();
                parentNode.ImageFileName = this.applianceFigure?.ImageFileName;
                parentNode.IsAddedUserTreeNode = true;
            }

            // Cleared so the setter skips renumbering the deleted node.
            this.selectedItem = null;
            this.SelectedItem = parentNode;
            parentNode.IsSelected = true;
            this.OnPropertyChanged(nameof(UserTreeNodes));
        }

        public bool LevelDeleteCanExecute()
        {
            // Only a group node below the catalog level can have its level removed.
            return this.SelectedItem != null && !this.SelectedItem.IsUpperLevel && this.SelectedItem.HaveChildren;
        }

        public void LevelDeleteExecuted()
        {
            // Refused when lifting a child would duplicate a sibling's name. A child named like
            // the removed node is allowed, since that node disappears. Example: siblings A and B,
            // removing A whose children are B and C, is refused because of B.
            var dup = this.SelectedItem.Parent.Children.FirstOrDefault(sibling => this.SelectedItem.Children.Any(item => item.Name != this.SelectedItem.Name && item.Name == sibling.Name));
            if (dup != null)
            {
                this.ShowMessage($"削除後に‘{dup.Name}’が重複するため削除できません。", Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (this.ShowMessage("選択した階層のみ削除します。（下階層のレベルが1つ上がります。）", Caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            var removed = this.SelectedItem;
            var siblings = removed.Parent.Children;
            int index = siblings.IndexOf(removed);
            // Taken before the move so it can be selected afterwards.
            var firstChild = (UserTreeNode<UserApplianceSpec>)removed.Children[0];
            // Children are inserted one by one at the removed node's position, keeping their
            // order, and each subtree loses one level. For example, a leaf at level 4 moves to
            // level 3 and gets one group name fewer when written.
            foreach (var child in removed.Children)
            {
                child.Parent = removed.Parent;
                this.DecrementLevel(child);
                siblings.Insert(index, child);
                index++;
            }

            this.SelectedItem = firstChild;
            firstChild.IsSelected = true;
            // The removed node is taken out only after the selection has moved to the first child.
            siblings.Remove(removed);
            this.OnPropertyChanged(nameof(UserTreeNodes));
        }

        public bool MoveUpCanExecute()
        {
            return this.CanMove() && this.SelectedItem.Parent.Children.IndexOf(this.SelectedItem) != 0;
        }

        public void MoveUpExecuted()
        {
            this.Move(true);
        }

        public bool MoveDownCanExecute()
        {
            return this.CanMove() && this.SelectedItem.Parent.Children.IndexOf(this.SelectedItem) != this.SelectedItem.Parent.Children.Count - 1;
        }

        public void MoveDownExecuted()
        {
            this.Move(false);
        }

        public bool ChangeImageCanExecute()
        {
            // Only appliance types carry a figure: nodes without children that are not
            // upper-level.
            return this.SelectedItem != null && !this.SelectedItem.IsUpperLevel && !this.SelectedItem.HaveChildren;
        }

        public void ChangeImageExecuted()
        {
            // Opens the icon picker modally, owned by the main view, starting from the current
            // image file.
            var view = new UserEqIConView();
            var vm = new UserEqIConViewModel(this.SelectedItem.ImageFileName, false, this.IsAcOutdoorAppliance);
            view.DataContext = vm;
            view.Owner = MainView.Current;
            view.ShowDialog();
            if (view.DialogResult.GetValueOrDefault() && vm.SelectedItem != null)
            {
                // The chosen figure becomes a user figure with an empty key. A new SelectionInfo
                // holding only its DXF paths and bitmap replaces the old one.
                var figure = UserEqTools.CreateUserFigure(MasterData.Current.EqData, "", vm.SelectedItem, vm.SelectedItem.ImageFileName);
                this.SelectedItem.SelectionInfo = new ApplianceSelectionInfo
                {
                    DxfFilePathV = figure.GetDxfFilePathV(),
                    DxfFilePathAC = figure.GetDxfFilePathAC(),
                    FigureImage = figure.FigureBitmap
                };
                this.SelectedItem.ImageFileName = figure.ImageFileName;
                this.OnPropertyChanged(nameof(UserTreeNodes));
            }
        }

        #endregion

        #region 室外機と室内機の機器編成名称（第1階層）

        /// <summary>
        /// 選択された機器の機器編成名称をもう一方のタブにも作る
        /// </summary>
        public void SettingEqType(ApplianceSelectionInfo selectionInfo)
        {
            // Does nothing when this tab has no catalog with the selection's name. Otherwise the
            // catalog's name and UIDs go to the other tab.
            var node = this.FindEqTypeNode(selectionInfo.CatalogEqTypeName);
            if (node == null)
            {
                return;
            }
            if (this.IsAcOutdoorAppliance)
            {
                this.parent.SettingIndoorEqType(node.Name, node.CatalogUid, node.EntityUid);
            }
            else
            {
                this.parent.SettingOutdoorEqType(node.Name, node.CatalogUid, node.EntityUid);
            }
        }

        /// <summary>
        /// 機器編成名称がなければ追加する
        /// </summary>
        public void SettingAddEqType(string name, Guid catalogUid, Guid entityUid)
        {
            // Matched by name only, so an existing node keeps its own UIDs even when the passed
            // UIDs differ.
            if (this.FindEqTypeNode(name) == null)
            {
                this.AddEqTypeNode(name, catalogUid, entityUid);
                this.OnPropertyChanged(nameof(UserTreeNodes));
            }
        }

        /// <summary>
        /// Mirrors an add on the outdoor tab with the same name and UIDs, via SettingAddEqType.
        /// </summary>
        public void AddIndoorEqType(string name, Guid catalogUid, Guid entityUid)
        {
            this.SettingAddEqType(name, catalogUid, entityUid);
        }

        public void RenameIndoorEqType(string preName, string newName)
        {
            // Matched by the old name; a missing node is ignored.
            var node = this.FindEqTypeNode(preName);
            if (node != null)
            {
                node.Name = newName;
                this.OnPropertyChanged(nameof(UserTreeNodes));
            }
        }

        public void DeleteIndoorEqType(string name)
        {
            var node = this.FindEqTypeNode(name);
            if (node == null)
            {
                return;
            }
            var root = this.UserTreeNodes[0];
            root.Children.Remove(node);
            // If the selection is the removed node or lies inside it, selection falls back to the
            // root. The field is cleared first so the setter does not renumber rows in the dropped
            // subtree.
            if (this.SelectedItem != null && this.IsInSubtree(this.SelectedItem, node))
            {
                this.selectedItem = null;
                this.SelectedItem = root;
                root.IsSelected = true;
            }
            this.OnPropertyChanged(nameof(UserTreeNodes));
        }

        public void MoveIndoorEqType(string name, bool isUp)
        {
            var node = this.FindEqTypeNode(name);
            if (node == null)
            {
                return;
            }
            var children = this.UserTreeNodes[0].Children;
            int index = children.IndexOf(node);
            int newIndex = isUp ? index - 1 : index + 1;
            // Out-of-range targets are ignored, so a catalog at the edge stays where it is.
            if (newIndex >= 0 && newIndex < children.Count)
            {
                children.RemoveAt(index);
                children.Insert(newIndex, node);
                this.OnPropertyChanged(nameof(UserTreeNodes));
            }
        }

        #endregion

        #region OK（UserAcMultiViewModel から）

        /// <summary>
        /// 行位置を並び順の 0..n-1 に振り直す
        /// </summary>
        public void SetDataOrganization(UserTreeNode<UserApplianceSpec> userTreeNode)
        {
            // Null is ignored because the first SelectedItem assignment has no previous node.
            if (userTreeNode != null)
            {
                int row = 0;
                foreach (var item in userTreeNode.ApplianceSpecs)
                {
                    item.Row = row++;
                }
            }
        }

        /// <summary>
        /// 電源周波数と品名がすべての行にあるか
        /// </summary>
        public bool IsCheckRequired(UserTreeNode<UserApplianceSpec> userTreeNode)
        {
            // Recursive over the whole subtree. It is true only if this node and every descendant
            // have no row that IsLacking flags; a node with no rows passes.
            return !userTreeNode.ApplianceSpecs.Any(IsLacking)
                && userTreeNode.Children.Cast<UserTreeNode<UserApplianceSpec>>().All(this.IsCheckRequired);
        }

        /// <summary>
        /// 電源周波数か品名のない行を削除する
        /// </summary>
        public void SetRequiredOrganization(UserTreeNode<UserApplianceSpec> userTreeNode)
        {
            // Only a node with lacking rows gets a new filtered list. For example, rows 0 to 3
            // with row 1 lacking leave three rows renumbered 0, 1, 2.
            if (userTreeNode.ApplianceSpecs.Any(IsLacking))
            {
                userTreeNode.ApplianceSpecs = userTreeNode.ApplianceSpecs.Where(item => !IsLacking(item)).ToList();
                this.SetDataOrganization(userTreeNode);
            }
            foreach (var child in userTreeNode.Children.Cast<UserTreeNode<UserApplianceSpec>>())
            {
                this.SetRequiredOrganization(child);
            }
        }

        /// <summary>
        /// 電源周波数か品名のない行を持つ最初の機器型式を選択する
        /// </summary>
        public bool SelectRequiredTreeViewItem(UserTreeNode<UserApplianceSpec> userTreeNode)
        {
            // Pre-order search: a node is checked before its children, and Any stops at the first
            // node found, so only that node is selected.
            if (userTreeNode.ApplianceSpecs.Any(IsLacking))
            {
                if (this.SelectedItem != null)
                {
                    // The old node's IsSelected is cleared explicitly before the selection moves.
                    this.SelectedItem.IsSelected = false;
                }
                this.SelectedItem = userTreeNode;
                userTreeNode.IsSelected = true;
                UserTreeNodeTools<UserApplianceSpec>.SetIsExpanded((UserTreeNode<UserApplianceSpec>)userTreeNode.Parent, true);
                this.OnPropertyChanged(nameof(UserTreeNodes));
                return true;
            }
            return userTreeNode.Children.Cast<UserTreeNode<UserApplianceSpec>>().Any(this.SelectRequiredTreeViewItem);
        }

        /// <summary>
        /// ツリーの機器編成をユーザー機器メーカーのカタログとエンティティに書き込む。
        /// 同じ UID のカタログ・エンティティが既に一覧にあれば（室外機タブで作られていれば）そこへ追加する。
        /// </summary>
        public void RegistMaster(ApplianceMaker userMaker, List<ApplianceMakerCatalog> catalogs, List<ApplianceMakerEntity> entities)
        {
            foreach (var catalogNode in this.UserTreeNodes[0].Children.Cast<UserTreeNode<UserApplianceSpec>>())
            {
                // A missing entity is created with empty collections and the multi-type tag, then
                // added to the shared list.
                var entity = entities.FirstOrDefault(item => item.Uid == catalogNode.EntityUid);
                if (entity == null)
                {
                    entity = new ApplianceMakerEntity()
                    {
                        Uid = catalogNode.EntityUid,
                        ApplianceGroups = new DoRecordKeyList<string, ApplianceGroup>(),
                        ApplianceSpecs = new DoRecordList<ApplianceSpec>(),
                        ApplianceFigures = new DoRecordKeyList<string, ApplianceFigure>(),
                        ApplianceSpecGroups = new DoRecordList<ApplianceSpecGroup>(),
                        Tag = MultiTypeTag,
                    };
                    entities.Add(entity);
                }

                if (!catalogs.Any(item => item.Uid == catalogNode.CatalogUid))
                {
                    // A missing catalog is created for userMaker with the node's UIDs and name and
                    // tagged MultiTypeTag, which is what the constructor filters on at the next
                    // load.
                    var catalog = ApplianceMakerCatalog.CreateUserCatalog(userMaker, catalogNode.CatalogUid, catalogNode.EntityUid, catalogNode.Name, false);
                    catalog.EqTypeName = catalogNode.Name;
                    catalog.Tag = MultiTypeTag;
                    catalogs.Add(catalog);
                }

                foreach (var child in catalogNode.Children.Cast<UserTreeNode<UserApplianceSpec>>())
                {
                    // Only the catalog's descendants are written; the catalog node itself gets no
                    // group record.
                    this.SetEntity(child, entity, catalogNode.CatalogUid);
                }
            }
        }

        #endregion

        public override void Update()
        {
            // The tree needs no refresh here; only the grid is updated.
            this.ApplianceGrid.Update();
        }

        #region private

        private static bool IsLacking(UserApplianceSpec spec)
        {
            // A whitespace-only value counts as missing.
            return string.IsNullOrWhiteSpace(spec.PowerSupplyFrequencyKey) || string.IsNullOrWhiteSpace(spec.Model);
        }

        private bool IsTargetCategory(EqDataConstants.EqCategoryCodes code)
        {
            // The outdoor tab keeps multi-type categories and the indoor tab indoor appliance
            // categories.
            return this.IsAcOutdoorAppliance ? ApplianceGroup.IsMultiType(code) : ApplianceGroup.IsAcIndoorAppliance(code);
        }

        private UserTreeNode<UserApplianceSpec> FindEqTypeNode(string name)
        {
            // First catalog node with exactly this name. Catalog names are the key the two tabs
            // share.
            return this.UserTreeNodes[0].Children.Cast<UserTreeNode<UserApplianceSpec>>().FirstOrDefault(item => item.Name == name);
        }

        private UserTreeNode<UserApplianceSpec> AddEqTypeNode(string name, Guid catalogUid, Guid entityUid)
        {
            // Appended as the last catalog, expanded, at level 1.
            var node = new UserTreeNode<UserApplianceSpec>(name, this.imageSize) { CatalogUid = catalogUid, EntityUid = entityUid, IsExpanded = true, Level = 1 };
            this.UserTreeNodes[0].AddChild(node);
            return node;
        }

        private bool IsInSubtree(TreeNodeBase node, TreeNodeBase top)
        {
            // Walks up from node through Parent. Returns true when top is node itself or any
            // ancestor.
            for (var current = node; current != null; current = current.Parent)
            {
                if (current == top)
                {
                    return true;
                }
            }
            return false;
        }

        private void DecrementLevel(TreeNodeBase node)
        {
            // Lowers the whole subtree by one level, depth first.
            node.Level--;
            foreach (var child in node.Children)
            {
                this.DecrementLevel(child);
            }
        }

        private bool CanMove()
        {
            // 室内機タブの機器編成名称は室外機タブに合わせて動く
            return this.SelectedItem != null && this.SelectedItem.Level != 0 && (this.IsAcOutdoorAppliance || this.SelectedItem.Level != 1);
        }

        private void Move(bool isUp)
        {
            var node = this.SelectedItem;
            var siblings = node.Parent.Children;
            int index = siblings.IndexOf(node);
            siblings.RemoveAt(index);
            siblings.Insert(isUp ? index - 1 : index + 1, node);
            if (node.Level == 1)
            {
                // A catalog move is repeated on the indoor tab by name. Since the indoor tab
                // cannot move catalogs itself, the two tabs keep the same catalog order.
                this.parent.MoveIndoorEqType(node.Name, isUp);
            }
            this.OnPropertyChanged(nameof(UserTreeNodes));
        }

        private ApplianceSelectionInfo CreateDefaultSelectionInfo()
        {
            if (this.applianceFigure == null)
            {
                // Without a default figure, new types get an empty selection info.
                return new ApplianceSelectionInfo();
            }
            return new ApplianceSelectionInfo
            {
                DxfFilePathV = this.applianceFigure.GetDxfFilePathV(),
                DxfFilePathAC = this.applianceFigure.GetDxfFilePathAC(),
                FigureImage = this.applianceFigure.FigureBitmap
            };
        }

        /// <summary>
        /// 機器型式のグループ名（GroupName1～5）をたどってツリーを作る
        /// </summary>
        private void CreateUserTreeNode(UserTreeNode<UserApplianceSpec> userTreeNode, ApplianceMakerCatalog catalog, ApplianceGroup group, int groupIndex)
        {
            // Example: GroupNames [A, B, "", ...] at index 0 sees B next, so A becomes (or reuses)
            // a group at level 2. At index 1 the next name is empty, so B becomes a leaf at level
            // 3.
            var groupName = group.GroupNames[groupIndex];
            // Past the last name, the next name counts as absent.
            var nextName = groupIndex + 1 < group.GroupNames.Length ? group.GroupNames[groupIndex + 1] : null;
            if (string.IsNullOrWhiteSpace(nextName))
            {
                // The leaf takes the catalog and group key; its category, capacity and location
                // come from the group.
                var child = new UserTreeNode<UserApplianceSpec>(groupName, this.imageSize, catalog, group.Key)
                {
                    Level = groupIndex + 2,
                    EqCategoryCode = group.EqCategoryCode,
                    AcCapacityType = group.AcCapacityType,
                    AcIndoorLocationType = group.AcIndoorLocationType
                };
                userTreeNode.AddChild(child);

                var list = new List<UserApplianceSpec>();
                if (catalog.Entity != null)
                {
                    // Spec rows follow ApplianceSpecGroups order, and each gets the next row
                    // number.
                    var specKeys = catalog.Entity.ApplianceSpecGroups.Where(item => item.GroupKey == group.Key).Select(item => item.SpecKey);
                    foreach (var specKey in specKeys)
                    {
                        foreach (var spec in catalog.Entity.ApplianceSpecs.Where(item => item.Key == specKey))
                        {
                            list.Add(new UserApplianceSpec(list.Count, spec));
                        }
                    }
                }
                child.ApplianceSpecs = list;
            }
            else
            {
                // Group names are reused, so groups that share leading names share branches.
                var child = (UserTreeNode<UserApplianceSpec>)userTreeNode.Children.FirstOrDefault(item => item.Name == groupName);
                if (child == null)
                {
                    child = new UserTreeNode<UserApplianceSpec>(groupName, this.imageSize) { IsExpanded = true, Level = groupIndex + 2 };
                    userTreeNode.AddChild(child);
                }
                this.CreateUserTreeNode(child, catalog, group, groupIndex + 1);
            }
        }

        /// <summary>
        /// 選択機器の仕様を同名・同分類の機器型式に加える（なければ作る）。受け取った機器型式のキーを返す。
        /// </summary>
        private string AddUserTreeNode(UserTreeNode<UserApplianceSpec> userTreeNode, ApplianceGroup group, int groupIndex, List<UserApplianceSpec> userSpecs, ApplianceSelectionInfo selectionInfo)
        {
            var groupName = group.GroupNames[groupIndex];
            var nextName = groupIndex + 1 < group.GroupNames.Length ? group.GroupNames[groupIndex + 1] : null;
            if (!string.IsNullOrWhiteSpace(nextName))
            {
                var child = (UserTreeNode<UserApplianceSpec>)userTreeNode.Children.FirstOrDefault(item => item.Name == groupName);
                if (child == null)
                {
                    child = new UserTreeNode<UserApplianceSpec>(groupName, this.imageSize) { IsExpanded = true, Level = groupIndex + 2 };
                    userTreeNode.AddChild(child);
                }
                return this.AddUserTreeNode(child, group, groupIndex + 1, userSpecs, selectionInfo);
            }

            // Leaf matching trims names on both sides and also requires the same category.
            groupName = groupName.Trim();
            var leaf = userTreeNode.Children.Cast<UserTreeNode<UserApplianceSpec>>().FirstOrDefault(item => item.Name.Trim() == groupName && item.EqCategoryCode == group.EqCategoryCode);
            if (leaf != null)
            {
                // Records the source group key on the node that receives the specs.
                leaf.PreGroupKey = group.Key;
                // Specs are appended after the existing rows and renumbered; for example, 2
                // existing and 3 new give rows 0 to 4.
                leaf.ApplianceSpecs.AddRange(userSpecs);
                this.SetDataOrganization(leaf);
                return leaf.GroupKey;
            }

            // A leaf with the same trimmed name but another category forces a unique name from
            // GetNewGroupName.
            var sameName = userTreeNode.Children.Any(item => item.Name.Trim() == groupName);
            var newLeaf = new UserTreeNode<UserApplianceSpec>(sameName ? UserTreeNodeTools<UserApplianceSpec>.GetNewGroupName(userTreeNode, groupName) : groupName, this.imageSize, MasterData.Current.EqData, selectionInfo)
            {
                GroupKey = Guid.NewGuid().ToString(),
                PreGroupKey = group.Key,
                Level = groupIndex + 2,
                EqCategoryCode = group.EqCategoryCode,
                AcCapacityType = group.AcCapacityType,
                AcIndoorLocationType = group.AcIndoorLocationType,
                ApplianceSpecs = userSpecs
            };
            userTreeNode.AddChild(newLeaf);
            return newLeaf.GroupKey;
        }

        /// <summary>
        /// 機器型式（葉）ごとに、グループ・外観図・仕様をエンティティへ書き込む
        /// </summary>
        private void SetEntity(UserTreeNode<UserApplianceSpec> userTreeNode, ApplianceMakerEntity entity, Guid catalogUid)
        {
            // Nodes with children write nothing themselves and only pass through to their leaves.
            if (userTreeNode.HaveChildren)
            {
                foreach (var child in userTreeNode.Children.Cast<UserTreeNode<UserApplianceSpec>>())
                {
                    this.SetEntity(child, entity, catalogUid);
                }
                return;
            }

            // The names GetGroupNameList returns fill GroupName1 onward. Entries past the fifth
            // are not written.
            var groupNames = UserTreeNodeTools<UserApplianceSpec>.GetGroupNameList(userTreeNode);
            entity.ApplianceGroups.Add(new ApplianceGroup
            {
                Key = userTreeNode.GroupKey,
                CatalogUid = catalogUid,
                EqCategoryCode = userTreeNode.EqCategoryCode,
                AcCapacityType = userTreeNode.AcCapacityType,
                AcIndoorLocationType = userTreeNode.AcIndoorLocationType,
                GroupName1 = groupNames.Count > 0 ? groupNames[0] : null,
                GroupName2 = groupNames.Count > 1 ? groupNames[1] : null,
                GroupName3 = groupNames.Count > 2 ? groupNames[2] : null,
                GroupName4 = groupNames.Count > 3 ? groupNames[3] : null,
                GroupName5 = groupNames.Count > 4 ? groupNames[4] : null
            });

            // A figure, keyed by GroupKey, is written only when the leaf has SelectionInfo.
            if (userTreeNode.SelectionInfo != null)
            {
                entity.ApplianceFigures.Add(UserEqTools.CreateUserFigure(MasterData.Current.EqData, userTreeNode.GroupKey, userTreeNode.SelectionInfo, userTreeNode.ImageFileName));
            }

            foreach (var item in userTreeNode.ApplianceSpecs)
            {
                // Links each row's SpecKey to this leaf's GroupKey. A fresh ApplianceSpec is built
                // per row, so only the fields set below are written, with numeric values passed
                // through UserEqTools.ConvertToString.
                entity.ApplianceSpecGroups.Add(new ApplianceSpecGroup { SpecKey = item.SpecKey, GroupKey = userTreeNode.GroupKey });

                // UserApplianceSpec が読む項目と同じ項目へ書き戻す
                var spec = new ApplianceSpec { Key = item.SpecKey, PowerSupplyFrequencyKey = item.PowerSupplyFrequencyKey };
                spec.SetValue(ApplianceSpecItemKeys.Kind, item.Classification);
                spec.SetValue(ApplianceSpecItemKeys.Model, item.Model);
                spec.SetValue(ApplianceSpecItemKeys.ModelNumber, item.ModelNumber);
                spec.SetValue(ApplianceSpecItemKeys.Modelsignatures, item.SetModelNumber);
                spec.SetValue(ApplianceSpecItemKeys.PerformanceCoolingHeatCapacity, UserEqTools.ConvertToString(item.CoolingCapacity));
                spec.SetValue(ApplianceSpecItemKeys.PerformanceHeatingCapacity, UserEqTools.ConvertToString(item.HeatingCapacity));
                spec.SetValue(ApplianceSpecItemKeys.PerformancePowerConsumptionCooling, UserEqTools.ConvertToString(item.PowerConsumptionCooling));
                spec.SetValue(ApplianceSpecItemKeys.PerformancePowerConsumptionHeating, UserEqTools.ConvertToString(item.PowerConsumptionHeating));
                spec.SetValue(ApplianceSpecItemKeys.PerformanceGasConsumptionCooling, UserEqTools.ConvertToString(item.GasConsumptionCooling));
                spec.SetValue(ApplianceSpecItemKeys.PerformanceGasConsumptionHeating, UserEqTools.ConvertToString(item.GasConsumptionHeating));
                spec.SetValue(ApplianceSpecItemKeys.Phase, UserEqTools.ConvertToString(item.Phase));
                spec.SetValue(ApplianceSpecItemKeys.Voltage, UserEqTools.ConvertToString(item.Voltage));
                spec.SetValue(ApplianceSpecItemKeys.Weight, item.Mass);
                spec.SetValue(ApplianceSpecItemKeys.Remarks, item.Remark);
                entity.ApplianceSpecs.Add(spec);
            }
        }

        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Sends the message through the Messenger and returns the button the user chose.
            return this.Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }

        /// <summary>
        /// 名前の入力（兄弟と重複すれば入力し直し）。取り消しなら null
        /// </summary>
        private string ShowTextInputDialog()
        {
            // The dialog gets a limit of 255. Cancel, a blank entry or an unchanged name is
            // returned as is, and callers treat it as no change.
            var newName = ViewCommands.ShowTextInputDialogView("名前の変更", this.SelectedItem.Name, 255, true);
            if (string.IsNullOrWhiteSpace(newName) || newName == this.SelectedItem.Name)
            {
                return newName;
            }
            // A name already used by a sibling shows a warning and prompts again, recursively,
            // until the name is unique or the user cancels.
            if (this.SelectedItem.Parent.Children.Any(item => item.Name == newName))
            {
                this.ShowMessage("名前が重複しています。変更してください。", Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return this.ShowTextInputDialog();
            }
            return newName;
        }

        #endregion

        /// <summary>
        /// 機器仕様グリッド（選択中の機器型式の仕様。空の行へ入力すると仕様を作る）
        /// </summary>
        public class UserApplianceGrid : AbstractGrid<UserApplianceSpec>
        {
            /// <summary>
            /// Each value is the grid column index used as the key in InitDic, so reordering the
            /// values reorders the columns.
            /// </summary>
            public enum UserCols
            {
                電源周波数,
                品名,
                型番,
                形式名称,
                能力_冷房,
                能力_暖房,
                電動機容量_冷房,
                電動機容量_暖房,
                定格燃料消費量_冷房,
                定格燃料消費量_暖房,
                電源_相,
                電源_電圧,
                質量,
                備考
            }

            /// <summary>
            /// Row limit exposed through MaxRowCount.
            /// </summary>
            private const int DefaultMaxRowCount = 100;
            private readonly UserAcMultiApplianceViewModel vm;
            /// <summary>
            /// Cache from Row to spec. It is built lazily by RowItemExists and cleared when a spec
            /// is inserted or the grid is updated.
            /// </summary>
            private IDictionary<int, UserApplianceSpec> rowDic;

            public UserApplianceGrid(UserAcMultiApplianceViewModel vm)
            {
                this.vm = vm;
                this.CellView = new CommonGridCellView();
            }

            public override IList<UserApplianceSpec> RowItems
            {
                get
                {
                    if (this.rowItemList == null)
                    {
                        // Copied from the selected node's list on first use, so the grid's list
                        // and the node's list are separate lists. SetItemValue inserts new specs
                        // into both.
                        this.rowItemList = this.vm.SelectedItem != null ? this.vm.SelectedItem.ApplianceSpecs.ToList() : new List<UserApplianceSpec>();
                    }
                    return this.rowItemList;
                }
            }

            /// <summary>
            /// 最大行数
            /// </summary>
            public int MaxRowCount { get { return DefaultMaxRowCount; } }

            protected override void InitDic()
            {
                // Maps each column to a UserApplianceSpec property and display format; for
                // example, "#,##0.0" shows 1234.56 as 1,234.6.
                var colInfo = this.GridColInfo.Dictionary;
                var colType = typeof(UserApplianceSpec);
                colInfo.Add((int)UserCols.電源周波数, new GridValueColInfo(nameof(UserApplianceSpec.PowerSupplyFrequencyKey), colType));
                colInfo.Add((int)UserCols.品名, new GridValueColInfo(nameof(UserApplianceSpec.Model), colType));
                colInfo.Add((int)UserCols.型番, new GridValueColInfo(nameof(UserApplianceSpec.ModelNumber), colType));
                colInfo.Add((int)UserCols.形式名称, new GridValueColInfo(nameof(UserApplianceSpec.SetModelNumber), colType));
                colInfo.Add((int)UserCols.能力_冷房, new GridValueColInfo(nameof(UserApplianceSpec.CoolingCapacity), colType, "#,##0.0"));
                colInfo.Add((int)UserCols.能力_暖房, new GridValueColInfo(nameof(UserApplianceSpec.HeatingCapacity), colType, "#,##0.0"));
                colInfo.Add((int)UserCols.電動機容量_冷房, new GridValueColInfo(nameof(UserApplianceSpec.PowerConsumptionCooling), colType, "#,##0.00"));
                colInfo.Add((int)UserCols.電動機容量_暖房, new GridValueColInfo(nameof(UserApplianceSpec.PowerConsumptionHeating), colType, "#,##0.00"));
                colInfo.Add((int)UserCols.定格燃料消費量_冷房, new GridValueColInfo(nameof(UserApplianceSpec.GasConsumptionCooling), colType, "#,##0.00"));
                colInfo.Add((int)UserCols.定格燃料消費量_暖房, new GridValueColInfo(nameof(UserApplianceSpec.GasConsumptionHeating), colType, "#,##0.00"));
                colInfo.Add((int)UserCols.電源_相, new GridValueColInfo(nameof(UserApplianceSpec.Phase), colType, "0"));
                colInfo.Add((int)UserCols.電源_電圧, new GridValueColInfo(nameof(UserApplianceSpec.Voltage), colType, "#,##0"));
                colInfo.Add((int)UserCols.質量, new GridValueColInfo(nameof(UserApplianceSpec.Mass), colType));
                colInfo.Add((int)UserCols.備考, new GridValueColInfo(nameof(UserApplianceSpec.Remark), colType));
            }

            public override bool SetItemValue(int row, int col, object value)
            {
                // Writes are refused with no selection, on a group, or on the root and catalog
                // levels, so only appliance types take specs.
                if (this.vm.SelectedItem == null || this.vm.SelectedItem.HaveChildren || this.vm.SelectedItem.Level <= 1)
                {
                    return false;
                }
                if (this.GetRowItem(row) == null)
                {
                    // Typing into an empty grid row creates a spec numbered with that row and a
                    // new SpecKey. Its power frequency is null, so IsLacking flags it until
                    // filled.
                    var spec = new UserApplianceSpec(row, new ApplianceSpec()) { SpecKey = Guid.NewGuid().ToString(), PowerSupplyFrequencyKey = null };
                    // 行位置の順に並ぶよう、行位置が後の最初の項目の前に入れる
                    var next = this.RowItems.FirstOrDefault(item => item.Row > row);
                    var specs = this.vm.SelectedItem.ApplianceSpecs;
                    // Example: with rows 0, 1 and 5, typing in row 3 inserts before the row-5 item
                    // in both lists, giving 0, 1, 3, 5.
                    specs.Insert(next != null ? specs.IndexOf(next) : specs.Count, spec);
                    this.RowItems.Insert(next != null ? this.RowItems.IndexOf(next) : this.RowItems.Count, spec);
                    // Reset so the next lookup includes the new spec.
                    this.rowDic = null;
                }
                return base.SetItemValue(row, col, value);
            }

            public override bool RowItemExists(int row)
            {
                if (this.rowDic == null)
                {
                    // Keyed by Row; grid rows without a spec are simply absent.
                    this.rowDic = this.RowItems.ToDictionary(item => item.Row, item => item);
                }
                return this.rowDic.ContainsKey(row);
            }

            public override UserApplianceSpec GetRowItem(int row)
            {
                return this.RowItemExists(row) ? this.rowDic[row] : null;
            }

            public override void Update()
            {
                base.Update();
                // Cleared after the base update so lookups follow the refreshed rows.
                this.rowDic = null;
            }

            public override void Redraw()
            {
                base.Redraw();
                // After a full redraw, the view model is also told to reset its bindings.
                this.vm.OnBindReset();
            }

            public override void RedrawRow()
            {
                base.RedrawRow();
                // A row redraw raises the UpdateGridRow notification on the view model.
                this.vm.OnPropertyChanged(UpdateGridRow);
            }
        }
    }
}
