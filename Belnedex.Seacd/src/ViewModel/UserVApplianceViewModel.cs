/*
 * Edits the user-defined ventilation appliances of the maker entry whose ViewOrder is 10000, and
 * writes them back to that maker's JSON. The constructor builds a tree under one root node: one
 * level-1 node per catalog tagged 換気機器, nested group nodes taken from each ApplianceGroup's
 * GroupNames, and leaf nodes holding UserApplianceSpec rows. Specs passed in from a selection are
 * merged into that tree. The tree commands reshape nodes in place, while the nested
 * UserApplianceGrid shows and edits the rows of SelectedItem, with CellView locking columns by
 * category and InsertRows/DeleteRows renumbering Row values. OkExecute prunes incomplete rows,
 * rebuilds the maker's ventilation catalogs and entities from the tree, and keeps its
 * air-conditioner catalogs and entities.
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

namespace Belnedex.Seacd.ViewModel
{
	/// <summary>
	/// ユーザー機器（換気機器）ViewModelクラス
	/// </summary>
	public class UserVApplianceViewModel : ViewModelBase
	{
		/// <summary>
		/// Shared by every tree node this view model creates; set once in the constructor to 32 by
		/// 32.
		/// </summary>
		private ApplianceInfoTreeNode.ImageSize imageSize;
		/// <summary>
		/// Default figure built from 換気扇.png; AddExecuted and DeleteExecuted copy its DXF paths and
		/// bitmap into the SelectionInfo of each leaf they create.
		/// </summary>
		private readonly ApplianceFigure applianceFigure;
		/// <summary>
		/// Either the Uid of the existing user maker or a new Guid; OkExecute uses it only when it
		/// has to create the maker.
		/// </summary>
		private Guid makerGuid;
		/// <summary>
		/// Backing field of SelectedItem; AddExecuted also reads it directly, which gives the same
		/// node as the property.
		/// </summary>
		private UserTreeNode<UserApplianceSpec> selectedItem;

		/// <summary>
		/// 換気機器型式一覧
		/// </summary>
		public IEnumerable<NameValuePair<EqDataConstants.EqCategoryCodes>> EqCategoryCodes { get; } = new[]
		{
			new NameValuePair<EqDataConstants.EqCategoryCodes>("ファン(給気)", EqDataConstants.EqCategoryCodes.VAPP_00101_0010)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("天井扇(給気)", EqDataConstants.EqCategoryCodes.VAPP_00101_0020)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("有圧換気扇(給気)", EqDataConstants.EqCategoryCodes.VAPP_00101_0030)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("その他送風機(給気)", EqDataConstants.EqCategoryCodes.VAPP_00101_0900)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("ファン(排気)", EqDataConstants.EqCategoryCodes.VAPP_00201_0010)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("天井扇(排気)", EqDataConstants.EqCategoryCodes.VAPP_00201_0020)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("有圧換気扇(排気)", EqDataConstants.EqCategoryCodes.VAPP_00201_0030)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("その他送風機(排気)", EqDataConstants.EqCategoryCodes.VAPP_00201_0900)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("ファン(給排同時)", EqDataConstants.EqCategoryCodes.VAPP_00301_0010)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("天井扇(給排同時)", EqDataConstants.EqCategoryCodes.VAPP_00301_0020)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("有圧換気扇(給排同時)", EqDataConstants.EqCategoryCodes.VAPP_00301_0030)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("その他送風機(給排同時)", EqDataConstants.EqCategoryCodes.VAPP_00301_0900)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("全熱交換器", EqDataConstants.EqCategoryCodes.VAPP_00401_0010)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("顕熱交換器", EqDataConstants.EqCategoryCodes.VAPP_00501_0010)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("外気処理機(RAあり、全熱交換あり、加湿なし)", EqDataConstants.EqCategoryCodes.VAPP_00601_0010)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("外気処理機(RAあり、全熱交換あり、加湿あり)", EqDataConstants.EqCategoryCodes.VAPP_00601_0011)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("外気処理機(RAあり、全熱交換なし、加湿なし)", EqDataConstants.EqCategoryCodes.VAPP_00601_0012)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("外気処理機(RAあり、全熱交換なし、加湿あり)", EqDataConstants.EqCategoryCodes.VAPP_00601_0013)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("外気処理機(RAなし、加湿なし)", EqDataConstants.EqCategoryCodes.VAPP_00601_0020)
			, new NameValuePair<EqDataConstants.EqCategoryCodes>("外気処理機(RAなし、加湿あり)", EqDataConstants.EqCategoryCodes.VAPP_00601_0021)
		};

		/// <summary>
		/// 空調機器屋内機設置場所一覧
		/// </summary>
		public IEnumerable<NameValuePair<EqDataConstants.AcIndoorLocationTypes>> AcIndoorLocationTypes { get; }
			= NameValuePair<EqDataConstants.AcIndoorLocationTypes>.ConvertCollection(EqDataConstants.AcIndoorLocationTypeNames);
		
		/// <summary>
		/// 電源周波数一覧
		/// </summary>
		public IEnumerable<NameValuePair<EqDataConstants.AppliancePowerSupplyFrequencys>> PowerSupplyFrequencys { get; }
			= new[]
			{
				new NameValuePair<EqDataConstants.AppliancePowerSupplyFrequencys>("", EqDataConstants.AppliancePowerSupplyFrequencys.None)
				, new NameValuePair<EqDataConstants.AppliancePowerSupplyFrequencys>(ApplianceSpec.GetPowerSupplyFrequencyKey(EqDataConstants.AppliancePowerSupplyFrequencys.Hz50)
					, EqDataConstants.AppliancePowerSupplyFrequencys.Hz50)
				, new NameValuePair<EqDataConstants.AppliancePowerSupplyFrequencys>(ApplianceSpec.GetPowerSupplyFrequencyKey(EqDataConstants.AppliancePowerSupplyFrequencys.Hz60)
					, EqDataConstants.AppliancePowerSupplyFrequencys.Hz60)
				, new NameValuePair<EqDataConstants.AppliancePowerSupplyFrequencys>(ApplianceSpec.GetPowerSupplyFrequencyKey(EqDataConstants.AppliancePowerSupplyFrequencys.Dual)
					, EqDataConstants.AppliancePowerSupplyFrequencys.Dual)
			};
		
		/// <summary>
		/// applianceInfo is read only when applianceSpecs is non-null, so it must then be non-null
		/// and carry a SelectionInfo; with both left null, the tree holds only what the stored
		/// maker already has.
		/// </summary>
		public UserVApplianceViewModel(ApplianceInfo applianceInfo = null, IList<ApplianceSpec> applianceSpecs = null)
		{
			imageSize = new ApplianceInfoTreeNode.ImageSize(32, 32);

			// FirstOrDefault gives null when no figure entity has that file name, and the null is
			// passed on to CreateUserFigure unchanged.
			var idx = MasterData.Current.EqData.FigureEntityContainer.Items.FirstOrDefault(item => item.ImageFileName == "換気扇.png");
			applianceFigure = UserEqTools.CreateUserFigure(MasterData.Current.EqData, "", idx, "換気扇.png");

			var treeNodes = new List<UserTreeNode<UserApplianceSpec>>();
			// The root sits at UserTreeNodes[0]; the OK, validation and selection code all start
			// their walks from that index.
			var userTreeNodeUA = new UserTreeNode<UserApplianceSpec>("ユーザー機器", imageSize) { IsExpanded = true };
			treeNodes.Add(userTreeNodeUA);

			UserTreeNodes = treeNodes;

			// The same ViewOrder 10000 is passed to CreateUserMaster in OkExecute, so a maker
			// created there is found here the next time the dialog opens.
			var userApplianceMaker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.ViewOrder == 10000);
			if (userApplianceMaker == null)
			{
				// No user maker yet, so no stored catalogs to load; the new Guid is kept so
				// OkExecute can create the maker with it.
				makerGuid = Guid.NewGuid();
			}
			else
			{
				makerGuid = userApplianceMaker.Uid;

				// Only catalogs tagged 換気機器 are shown; catalogs tagged as air-conditioner types
				// belong to the same maker and are carried over unchanged by OkExecute.
				var catalogs = userApplianceMaker.Catalogs.Where(item => ConvertUtilities.ConvertToString(item.Tag) == "換気機器").ToList();
				foreach (var catalog in catalogs)
				{
					// CatalogUid and EntityUid are stored on the node so that OkExecute rebuilds
					// the catalog and entity under the same Uids.
					var userTreeNodeUM = new UserTreeNode<UserApplianceSpec>(catalog.EqTypeName, imageSize) { CatalogUid = catalog.Uid, EntityUid = catalog.EntityUid, IsExpanded = true, Level = 1 };

					// A catalog whose Entity is not loaded still gets its level-1 node, just with
					// no groups under it.
					if (catalog.Entity != null)
					{
						// A group is kept only if it is non-null, has a ventilation category code,
						// and belongs to this catalog by CatalogUid.
						var specGroups = catalog.Entity.ApplianceGroups.Where(item => item != null
							&& ApplianceGroup.IsVAppliance(item.EqCategoryCode)
							&& (item.CatalogUid == catalog.Uid));
						foreach (var group in specGroups)
						{
							// The recursion starts at GroupNames index 0, which becomes tree level
							// 2 under the catalog node.
							CreateUserTreeNode(userTreeNodeUM, catalog, group, 0);
						}
					}

					userTreeNodeUA.AddChild(userTreeNodeUM);
				}
			}

			if (applianceSpecs != null)
			{
				var userApplianceSpecs = new List<UserApplianceSpec>();
				int r = 0;
				foreach (var item in applianceSpecs)
				{
					// Rows are numbered 0, 1, 2 and so on in input order, and each spec gets a new
					// Guid as SpecKey so the saved copy is stored under its own key.
					var userSpec = new UserApplianceSpec(r, item) { SpecKey = Guid.NewGuid().ToString() };
					userApplianceSpecs.Add(userSpec);
					r++;
				}

				var selectionInfo = applianceInfo.SelectionInfo;
				
				// The level-1 node is matched by display name against the selection's
				// CatalogEqTypeName; if none matches, a new catalog node with fresh CatalogUid and
				// EntityUid is added under the root.
				var userTreeNodeSA = (UserTreeNode<UserApplianceSpec>)userTreeNodeUA.Children.FirstOrDefault(item => item.Name == selectionInfo.CatalogEqTypeName);
				if (userTreeNodeSA == null)
				{
					userTreeNodeSA = new UserTreeNode<UserApplianceSpec>(selectionInfo.CatalogEqTypeName, imageSize)
						{ CatalogUid = Guid.NewGuid(), EntityUid = Guid.NewGuid(), IsExpanded = true, Level = 1 };
					userTreeNodeUA.AddChild(userTreeNodeSA);
				}

				// Returns the GroupKey of the leaf that received the specs, either an existing
				// leaf's key or a new Guid string.
				var groupKey = AddUserTreeNode(userTreeNodeSA, selectionInfo.Group, 0, userApplianceSpecs, selectionInfo);
				// The grid is created before SelectedItem is first assigned, so the grid and its
				// cell view exist when the selection is set.
				ApplianceGrid = new UserApplianceGrid(this);
				// Finds the leaf by the returned key, marks it selected and expands its ancestors
				// so it is visible in the tree.
				SelectedItem = UserTreeNodeTools<UserApplianceSpec>.GetUserTreeNode(UserTreeNodes[0], groupKey);
				SelectedItem.IsSelected = true;
				UserTreeNodeTools<UserApplianceSpec>.SetIsExpanded(SelectedItem, true);
			}
			else
			{
				ApplianceGrid = new UserApplianceGrid(this);
				// With no incoming specs the first leaf found under the root is selected.
				SelectedItem = UserTreeNodeTools<UserApplianceSpec>.GetFirstEndUserTreeNode(UserTreeNodes[0]);
				SelectedItem.IsSelected = true;
			}

			// OK is always enabled; Cancel just closes the view without saving.
			OkCommand = new DelegateCommand(OkCanExecute, OkExecute);
			CancelCommand = new DelegateCommand(() => true, CloseView);
		}

		/// <summary>
		/// Holds the single root node; commands change the tree in place and then raise
		/// PropertyChanged for this property to refresh the view.
		/// </summary>
		public IList<UserTreeNode<UserApplianceSpec>> UserTreeNodes { get; private set; }

		public UserTreeNode<UserApplianceSpec> SelectedItem
		{
			get { return this.selectedItem; }
			// Before switching, SetDataOrganization renumbers the outgoing node's rows to 0..n-1,
			// so gaps left by grid editing do not survive a change of selection. Only the category
			// and location properties are notified here, because their getters read from the newly
			// selected node.
			set
			{
				if (this.selectedItem != value)
				{
					SetDataOrganization(this.selectedItem);
					this.selectedItem = value;

					OnPropertyChanged(nameof(SelectedEqCategoryCode));
					OnPropertyChanged(nameof(SelectedAcIndoorLocationType));
				}
			}
		}

		/// <summary>
		/// Reads None when nothing is selected; setting it needs a selected node.
		/// </summary>
		public EqDataConstants.EqCategoryCodes SelectedEqCategoryCode
		{
			get { return SelectedItem != null ? SelectedItem.EqCategoryCode : EqDataConstants.EqCategoryCodes.None; }
			// The setter stores the code and then clears, on every row of the node, the values the
			// new category does not use. For a supply fan, for example, it clears the three
			// exhaust fields and the six capacity and efficiency fields, the same columns IsLocked
			// locks for a supply fan. The predicates are tested in order, and only the first that
			// matches applies.
			set
			{
				SelectedItem.EqCategoryCode = value;
				if (ApplianceGroup.IsSupplyFan(value))
				{
					foreach (var spec in SelectedItem.ApplianceSpecs)
					{
						spec.ExhaustAirVolume = null;
						spec.ExhaustStaticPressureResult = null;
						spec.ExhaustMotorOutput = null;
						spec.CoolingCapacity = null;
						spec.HeatingCapacity = null;
						spec.CoolingEnthalpyExchangeEfficiency = null;
						spec.HeatingEnthalpyExchangeEfficiency = null;
						spec.CoolingTemperatureExchangeEfficiency = null;
						spec.HeatingTemperatureExchangeEfficiency = null;
					}
				}
				else if (ApplianceGroup.IsExhaustFan(value))
				{
					foreach (var spec in SelectedItem.ApplianceSpecs)
					{
						spec.SupplyAirVolume = null;
						spec.SupplyStaticPressureResult = null;
						spec.SupplyMotorOutput = null;
						spec.CoolingCapacity = null;
						spec.HeatingCapacity = null;
						spec.CoolingEnthalpyExchangeEfficiency = null;
						spec.HeatingEnthalpyExchangeEfficiency = null;
						spec.CoolingTemperatureExchangeEfficiency = null;
						spec.HeatingTemperatureExchangeEfficiency = null;
					}
				}
				else if (ApplianceGroup.IsSupplyAndExhaustFan(value))
				{
					foreach (var spec in SelectedItem.ApplianceSpecs)
					{
						spec.CoolingCapacity = null;
						spec.HeatingCapacity = null;
						spec.CoolingEnthalpyExchangeEfficiency = null;
						spec.HeatingEnthalpyExchangeEfficiency = null;
						spec.CoolingTemperatureExchangeEfficiency = null;
						spec.HeatingTemperatureExchangeEfficiency = null;
					}
				}
				else if (ApplianceGroup.IsTotalHeatExchanger(value))
				{
					foreach (var spec in SelectedItem.ApplianceSpecs)
					{
						spec.CoolingCapacity = null;
						spec.HeatingCapacity = null;
					}
				}
				else if (ApplianceGroup.IsSensibleHeatExchanger(value))
				{
					foreach (var spec in SelectedItem.ApplianceSpecs)
					{
						spec.CoolingCapacity = null;
						spec.HeatingCapacity = null;
						spec.CoolingEnthalpyExchangeEfficiency = null;
						spec.HeatingEnthalpyExchangeEfficiency = null;
					}
				}
				else if (SelectedItem.EqCategoryCode == EqDataConstants.EqCategoryCodes.VAPP_00601_0013
					|| SelectedItem.EqCategoryCode == EqDataConstants.EqCategoryCodes.VAPP_00601_0012)
				{
					foreach (var spec in SelectedItem.ApplianceSpecs)
					{
						spec.CoolingEnthalpyExchangeEfficiency = null;
						spec.HeatingEnthalpyExchangeEfficiency = null;
					}
				}
				else if (ApplianceGroup.IsOutdoorAirTreatmentWithOtherAir(value))
				{
					foreach (var spec in SelectedItem.ApplianceSpecs)
					{
						spec.ExhaustAirVolume = null;
						spec.ExhaustStaticPressureResult = null;
						spec.ExhaustMotorOutput = null;
						spec.CoolingEnthalpyExchangeEfficiency = null;
						spec.HeatingEnthalpyExchangeEfficiency = null;
						spec.CoolingTemperatureExchangeEfficiency = null;
						spec.HeatingTemperatureExchangeEfficiency = null;
					}
				}

				// Update drops the grid's row cache and OnBindReset rebinds the view, so the lock
				// state of the grid columns follows the new category.
				Update();
				OnBindReset();
			}
		}

		/// <summary>
		/// Proxy to the selected node's location type; None when nothing is selected.
		/// </summary>
		public EqDataConstants.AcIndoorLocationTypes SelectedAcIndoorLocationType
		{
			get { return SelectedItem != null ? SelectedItem.AcIndoorLocationType : EqDataConstants.AcIndoorLocationTypes.None; }
			set { SelectedItem.AcIndoorLocationType = value; }
		}

		public List<UserApplianceSpec> SelectedUserApplianceSpecs
		{
			// An empty new list is returned when nothing is selected, so the grid can read rows
			// before any selection exists.
			get { return SelectedItem != null ? SelectedItem.ApplianceSpecs : new List<UserApplianceSpec>(); }
			set { SelectedItem.ApplianceSpecs = value; }
		}

		#region
		/// <summary>
		/// 換気機器仕様DataGrid
		/// </summary>
		public UserApplianceGrid ApplianceGrid { get; private set; }
		#endregion

		#region
		/// <summary>
		/// OKCommand
		/// </summary>
		public System.Windows.Input.ICommand OkCommand { get; }
		/// <summary>
		/// CancelCommand
		/// </summary>
		public System.Windows.Input.ICommand CancelCommand { get; }
		#endregion

		#region コマンド
		/// <summary>
		/// 名前の変更ボタンクリック
		/// </summary>
		/// <returns>実行可否</returns>
		public bool RenameCanExecute()
		{
			// Only the root (level 0) is excluded; DeleteCanExecute reuses this, so the root can
			// be neither renamed nor deleted.
			return SelectedItem.Level != 0;
		}

		/// <summary>
		/// 名前の変更ボタンクリック
		/// </summary>
		public void RenameExecuted()
		{
			// The dialog helper returns null for a blank or cancelled entry and has already
			// rejected names taken by siblings.
			var groupName = ShowTextInputDialog();
			// Setting the same name again is ignored, so no tree refresh is raised.
			if (!string.IsNullOrWhiteSpace(groupName) && SelectedItem.Name != groupName)
			{
				SelectedItem.Name = groupName;
				OnPropertyChanged(nameof(UserTreeNodes));
			}
		}

		/// <summary>
		/// １つ下に階層を作るボタンクリック
		/// </summary>
		/// <returns>実行可否</returns>
		public bool AddCanExecute()
		{
			// Allows a new child up to level 6. Leaves sit at level GroupNames index + 2, so level
			// 6 maps to GroupName5, the last name SetEntity stores.
			return SelectedItem.Level <= 5;
		}

		/// <summary>
		/// １つ下に階層を作るボタンクリック
		/// </summary>
		public void AddExecuted()
		{
			// A child of the root becomes a catalog and is named 換気機器; deeper children are named
			// 新しいグループ.
			var newName = SelectedItem.Level == 0 ? "換気機器" : "新しいグループ";

			var treeNode = new UserTreeNode<UserApplianceSpec>(newName, imageSize);
			if (SelectedItem.Children.Any(item => item.Name == newName))
			{
				// On a clash, GetNewGroupName derives a name that differs from the existing
				// children of the selected node.
				treeNode.Name = UserTreeNodeTools<UserApplianceSpec>.GetNewGroupName(SelectedItem, newName);
			}

			// A new catalog node needs its own CatalogUid and EntityUid, because OkExecute builds
			// one catalog and one entity from each level-1 node.
			if (SelectedItem.Level == 0)
			{
				treeNode.Level = 1;
				treeNode.CatalogUid = Guid.NewGuid();
				treeNode.EntityUid = Guid.NewGuid();
			}
			else
			{
				treeNode.Level = SelectedItem.Level + 1;

				// When the parent is a catalog node or already a group, the new node is a fresh
				// leaf with defaults: ファン(給気), wall type, and the default figure. It is flagged
				// IsAddedUserTreeNode so SetEntity derives its classification from the category.
				if (SelectedItem.Level == 1 || SelectedItem.HaveChildren)
				{
					treeNode.GroupKey = Guid.NewGuid().ToString();
					treeNode.EqCategoryCode = EqDataConstants.EqCategoryCodes.VAPP_00101_0010;
					treeNode.AcIndoorLocationType = EqDataConstants.AcIndoorLocationTypes.WallType;
					
					treeNode.SelectionInfo = new ApplianceSelectionInfo
					{
						DxfFilePathV = applianceFigure.GetDxfFilePathV(),
						DxfFilePathAC = applianceFigure.GetDxfFilePathAC(),
						FigureImage = applianceFigure.FigureBitmap
					};
					treeNode.ImageFileName = applianceFigure.ImageFileName;
					treeNode.IsAddedUserTreeNode = true;
				}
				else
				{
					// Otherwise the selected node is a leaf being turned into a group: its key,
					// category, location, a copy of its figure data and its rows move down to the
					// new child. This keeps the leaf data at the bottom of the tree.
					treeNode.GroupKey = SelectedItem.GroupKey;
					treeNode.EqCategoryCode = SelectedItem.EqCategoryCode;
					treeNode.AcIndoorLocationType = selectedItem.AcIndoorLocationType;
					treeNode.SelectionInfo = new ApplianceSelectionInfo
					{
						DxfFilePathV = SelectedItem.SelectionInfo.DxfFilePathV,
						DxfFilePathAC = SelectedItem.SelectionInfo.DxfFilePathAC,
						FigureImage = SelectedItem.SelectionInfo.FigureImage
					};
					treeNode.ImageFileName = SelectedItem.ImageFileName;

					if (SelectedItem.ApplianceSpecs.Any())
					{
						treeNode.ApplianceSpecs = SelectedItem.ApplianceSpecs;
						// The parent keeps an empty list, so its rows now exist only in the new
						// child.
						selectedItem.ApplianceSpecs = new List<UserApplianceSpec>();
					}
				}

				// A group node carries no figure; only leaves get one when saved by SetEntity.
				SelectedItem.SelectionInfo = null;
				SelectedItem.ImageFileName = null;
			}

			// The selected node is now a pure group, so its leaf fields are reset; GroupKey null
			// and category None mark it as such.
			SelectedItem.GroupKey = null;
			SelectedItem.EqCategoryCode = EqDataConstants.EqCategoryCodes.None;
			SelectedItem.AcIndoorLocationType = EqDataConstants.AcIndoorLocationTypes.None;
			SelectedItem.IsExpanded = true;
			SelectedItem.AddChild(treeNode);
			// Selecting the new node makes the setter renumber the old node's rows, which are now
			// empty or already moved.
			SelectedItem = treeNode;
			treeNode.IsSelected = true;
			
			OnPropertyChanged(nameof(UserTreeNodes));
		}

		/// <summary>
		/// 削除ボタンクリック
		/// </summary>
		/// <returns>実行可否</returns>
		public bool DeleteCanExecute()
		{
			return RenameCanExecute();
		}

		/// <summary>
		/// 削除ボタンクリック
		/// </summary>
		public void DeleteExecuted()
		{
			// Removing a node also removes all of its descendants and their rows, so the user is
			// asked to confirm first.
			var msg = "選択した項目を削除します。\n（下階層および機器データも削除されます。）";
			if (ShowMessage(msg, "換気機器 - ユーザー機器", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
			{
				var parent = (UserTreeNode<UserApplianceSpec>)SelectedItem.Parent;
				parent.Children.Remove(SelectedItem);

				// If the parent is not an upper-level node and has just lost its last child, it
				// becomes a leaf again with a new GroupKey, category ファン(給排同時) and the default
				// figure, so SetEntity has a leaf to save in its place.
				if (!parent.IsUpperLevel && !parent.HaveChildren)
				{
					parent.GroupKey = Guid.NewGuid().ToString();
					parent.EqCategoryCode = EqDataConstants.EqCategoryCodes.VAPP_00301_0010;
					parent.SelectionInfo = new ApplianceSelectionInfo
					{
						DxfFilePathV = applianceFigure.GetDxfFilePathV(),
						DxfFilePathAC = applianceFigure.GetDxfFilePathAC(),
						FigureImage = applianceFigure.FigureBitmap
					};
					parent.ImageFileName = applianceFigure.ImageFileName;
					parent.IsAddedUserTreeNode = true;
				}

				// The parent takes the selection because the removed node is gone from the tree.
				SelectedItem = parent;
				SelectedItem.IsSelected = true;
				OnPropertyChanged(nameof(UserTreeNodes));
			}
		}

		/// <summary>
		/// 選択した階層のみ削除ボタンクリック
		/// </summary>
		/// <returns>実行可否</returns>
		public bool LevelDeleteCanExecute()
		{
			// Only a group node that has children can be dissolved while keeping its children.
			return !SelectedItem.IsUpperLevel && SelectedItem.HaveChildren;
		}

		/// <summary>
		/// 選択した階層のみ削除ボタンクリック
		/// </summary>
		public void LevelDeleteExecuted()
		{
			// Looks for a sibling of the selected node whose name equals one of the selected
			// node's children. A child named like the selected node itself is skipped, because
			// that name becomes free when the node is removed. Example: selected A with children A
			// and B, and a sibling B, clashes on B.
			var dupList = SelectedItem.Parent.Children.FirstOrDefault(list => SelectedItem.Children.Any(item => item.Name != SelectedItem.Name && item.Name == list.Name));
			if (dupList != null)
			{
				ShowMessage($"削除後に‘{dupList.Name}’が重複するため削除できません。", "換気機器 - ユーザー機器"
					, MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			var msg = "選択した階層のみ削除します。（下階層のレベルが1つ上がります。）";
			if (ShowMessage(msg, "換気機器 - ユーザー機器", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
			{
				var childList = SelectedItem.Parent.Children;
				var selectedItem = (UserTreeNode<UserApplianceSpec>)SelectedItem;
				// The children are inserted from this index on, so they take the removed node's
				// place in the same order.
				int idx = childList.IndexOf(selectedItem);

				var firstNode = (UserTreeNode<UserApplianceSpec>)selectedItem.Children[0];
				foreach (var c in selectedItem.Children)
				{
					c.Parent = SelectedItem.Parent;
					// Each direct child moves to the grandparent and goes one level up.
					c.Level--;

					childList.Insert(idx, c);
					idx++;
				}

				// The selection moves to the first promoted child before the old node is removed,
				// so the setter never keeps a reference to a detached node.
				SelectedItem = firstNode;
				SelectedItem.IsSelected = true;
				// Remove by reference, because the insertions above have shifted the old node's
				// index.
				childList.Remove(selectedItem);

				OnPropertyChanged(nameof(UserTreeNodes));
			}
		}

		/// <summary>
		/// 上へ移動ボタンクリック
		/// </summary>
		/// <returns>実行可否</returns>
		public bool MoveUpCanExecute()
		{
			// The root has no parent, so it cannot move.
			if (SelectedItem.Level == 0)
			{
				return false;
			}

			var parent = SelectedItem.Parent;
			var idx = parent.Children.IndexOf(SelectedItem);
			// The first child cannot move up.
			return idx != 0;
		}

		/// <summary>
		/// 上へ移動ボタンクリック
		/// </summary>
		public void MoveUpExecuted()
		{
			var parent = (UserTreeNode<UserApplianceSpec>)SelectedItem.Parent;
			var childList = parent.Children;
			var idx = childList.IndexOf(SelectedItem);

			var backupNode = SelectedItem;
			childList.RemoveAt(idx);
			// Example: the node at index 2 is removed and put back at index 1, swapping it with
			// its previous sibling.
			childList.Insert(idx - 1, backupNode);

			OnPropertyChanged(nameof(UserTreeNodes));
		}

		/// <summary>
		/// 下へ移動ボタンクリック
		/// </summary>
		/// <returns>実行可否</returns>
		public bool MoveDownCanExecute()
		{
			if (SelectedItem.Level == 0)
			{
				return false;
			}

			var parent = SelectedItem.Parent;
			var idx = parent.Children.IndexOf(SelectedItem);
			// The last child cannot move down.
			return idx != parent.Children.Count - 1;
		}

		/// <summary>
		/// 下へ移動ボタンクリック
		/// </summary>
		public void MoveDownExecuted()
		{
			var parent = (UserTreeNode<UserApplianceSpec>)SelectedItem.Parent;
			var childList = parent.Children;
			var idx = childList.IndexOf(SelectedItem);

			var backupNode = SelectedItem;
			// Inserting before removing keeps the index math simple. For [A, B, C] with A selected
			// (index 0): insert at 2 gives [A, B, A, C], then RemoveAt(0) gives [B, A, C].
			childList.Insert(idx + 2, backupNode);
			childList.RemoveAt(idx);

			OnPropertyChanged(nameof(UserTreeNodes));
		}

		/// <summary>
		/// 外観図変更ボタンクリック
		/// </summary>
		/// <returns>実行可否</returns>
		public bool ChangeImageCanExecute()
		{
			// Only leaves carry a figure, so only leaves may change it.
			return !SelectedItem.IsUpperLevel && !SelectedItem.HaveChildren;
		}

		/// <summary>
		/// 外観図変更ボタンクリック
		/// </summary>
		public void ChangeImageExecuted()
		{
			var userEqIConView = new UserEqIConView();
			// The icon dialog opens with the leaf's current image file name.
			var vm = new UserEqIConViewModel(SelectedItem.ImageFileName, true, true);
			userEqIConView.DataContext = vm;

			userEqIConView.Owner = MainView.Current;
			userEqIConView.ShowDialog();

			// A null or false DialogResult, such as a cancelled dialog, leaves the figure as it
			// was.
			if (userEqIConView.DialogResult.GetValueOrDefault())
			{
				var applianceFigureEntity = vm.SelectedItem;
				var userApplianceFigure = UserEqTools.CreateUserFigure(MasterData.Current.EqData, "", applianceFigureEntity, applianceFigureEntity.ImageFileName);

				// The leaf's existing SelectionInfo is updated in place, so a leaf must already
				// have one; AddExecuted, DeleteExecuted and AddUserTreeNode give each new leaf
				// one.
				var userSelectionInfo = SelectedItem.SelectionInfo;
				userSelectionInfo.DxfFilePathV = userApplianceFigure.GetDxfFilePathV();
				userSelectionInfo.DxfFilePathAC = userApplianceFigure.GetDxfFilePathAC();
				userSelectionInfo.FigureImage = userApplianceFigure.FigureBitmap;

				SelectedItem.ImageFileName = userApplianceFigure.ImageFileName;

				OnPropertyChanged(nameof(UserTreeNodes));
			}
		}
		#endregion コマンド

		#region Method
		/// <summary>
		/// 更新
		/// </summary>
		public override void Update()
		{
			// The view model's Update only refreshes the grid, which drops its Row-to-spec cache.
			ApplianceGrid.Update();
		}
		#endregion

		#region
		/// <summary>
		/// ユーザー機器の換気機器を作成する取得する
		/// </summary>
		/// <param name="userTreeNode">展開中のTreeNode</param>
		/// <param name="groupIndex">GroupName階層順</param>
		private void CreateUserTreeNode(UserTreeNode<UserApplianceSpec> userTreeNode, ApplianceMakerCatalog catalog, ApplianceGroup group, int groupIndex)
		{
			// Walks group.GroupNames one level per call. The last name counts as reached when the
			// next index is past the end or holds a blank name. Example: [A, B, null] makes A a
			// group at level 2 and B a leaf at level 3.
			var groupName = group.GroupNames[groupIndex];
			var nextName = groupIndex + 1 < group.GroupNames.Length ? group.GroupNames[groupIndex + 1] : null;
			if (string.IsNullOrWhiteSpace(nextName))
			{
				// Leaves are added without a name check, so two stored groups with the same path
				// give two sibling leaves. The leaf carries the group's Key as its GroupKey.
				var child = new UserTreeNode<UserApplianceSpec>(groupName, imageSize, catalog, group.Key) { Level = groupIndex + 2, EqCategoryCode = group.EqCategoryCode, AcIndoorLocationType = group.AcIndoorLocationType };
				userTreeNode.AddChild(child);

				var list = new List<UserApplianceSpec>();
				if (catalog.Entity != null)
				{
					var index = 0;
					// A group's rows are found through ApplianceSpecGroups links on GroupKey, then
					// each link's SpecKey is matched against ApplianceSpecs; rows are numbered in
					// that order starting at 0.
					var specGroups = catalog.Entity.ApplianceSpecGroups.Where(item => item.GroupKey == group.Key);
					foreach (var specGroup in specGroups)
					{
						var specs = catalog.Entity.ApplianceSpecs.Where(item => item.Key == specGroup.SpecKey);
						foreach (var spec in specs)
						{
							var userSpec = new UserApplianceSpec(index, spec);
							list.Add(userSpec);
							index++;
						}
					}
				}

				child.ApplianceSpecs = list;
			}
			else
			{
				// Intermediate group nodes are shared by exact name, so groups with a common
				// prefix end up under one branch.
				var child = (UserTreeNode<UserApplianceSpec>)userTreeNode.Children.FirstOrDefault(item => item.Name == groupName);
				if (child == null)
				{
					child = new UserTreeNode<UserApplianceSpec>(groupName, imageSize) { IsExpanded = true, Level = groupIndex + 2 };
					userTreeNode.AddChild(child);
				}

				// The pre-increment passes the next name index to the recursive call.
				CreateUserTreeNode(child, catalog, group, ++groupIndex);
			}
		}

		/// <summary>
		/// ユーザー機器TreeNodeを作成
		/// </summary>
		/// <param name="userTreeNode">展開中のTreeNode</param>
		/// <param name="group">仕様分類</param>
		/// <param name="groupIndex">GroupName階層順</param>
		/// <param name="userApplianceSpecs">ユーザー機器</param>
		/// <param name="selectionInfo">WizardData</param>
		/// <returns>追加したユーザー機器階層の追加情報</returns>
		private string AddUserTreeNode(UserTreeNode<UserApplianceSpec> userTreeNode
			, ApplianceGroup group, int groupIndex, List<UserApplianceSpec> userApplianceSpecs, ApplianceSelectionInfo selectionInfo)
		{
			var retVal = (string)null;

			// Follows the same path as CreateUserTreeNode but merges into the existing tree
			// instead of loading from storage.
			var groupName = group.GroupNames[groupIndex];
			var nextName = groupIndex + 1 < group.GroupNames.Length ? group.GroupNames[groupIndex + 1] : null;
			if (string.IsNullOrWhiteSpace(nextName))
			{
				// At the leaf, names are compared after trimming, and an existing leaf counts as a
				// match only if its category code also matches.
				groupName = groupName.Trim();
				var child = (UserTreeNode<UserApplianceSpec>)userTreeNode.Children.FirstOrDefault(item => item.Name.Trim() == groupName
					&& ((UserTreeNode<UserApplianceSpec>)item).EqCategoryCode == group.EqCategoryCode);
				if (child != null)
				{
					// A matching leaf keeps its own GroupKey, records the source group key in
					// PreGroupKey, and gets the incoming rows appended. Example: 3 existing rows
					// plus 2 incoming are renumbered 0 to 4.
					retVal = child.GroupKey;
					child.PreGroupKey = group.Key;

					var specs = child.ApplianceSpecs;
					specs.AddRange(userApplianceSpecs);
					for (int i = 0; i < specs.Count; i++)
					{
						specs[i].Row = i;
					}
				}
				else
				{
					// Same name but a different category is treated as a clash, and the new leaf
					// gets a derived unique name.
					child = (UserTreeNode<UserApplianceSpec>)userTreeNode.Children.FirstOrDefault(item => item.Name.Trim() == groupName);
					string newGroupName = child != null ? UserTreeNodeTools<UserApplianceSpec>.GetNewGroupName(userTreeNode, groupName) : groupName;

					// The new leaf gets a new Guid as GroupKey, and the caller uses that key to
					// find and select it.
					retVal = Guid.NewGuid().ToString();
					var newConfig = new UserTreeNode<UserApplianceSpec>(newGroupName, imageSize, MasterData.Current.EqData, selectionInfo)
					{
						GroupKey = retVal,
						PreGroupKey = group.Key,
						Level = groupIndex + 2,
						EqCategoryCode = group.EqCategoryCode,
						AcIndoorLocationType = group.AcIndoorLocationType
					};
					userTreeNode.AddChild(newConfig);

					newConfig.ApplianceSpecs = userApplianceSpecs;
				}
			}
			else
			{
				// Intermediate nodes are matched by exact, untrimmed name, and missing ones are
				// created expanded.
				var child = (UserTreeNode<UserApplianceSpec>)userTreeNode.Children.FirstOrDefault(item => item.Name == groupName);
				if (child == null)
				{
					child = new UserTreeNode<UserApplianceSpec>(groupName, imageSize) { IsExpanded = true, Level = groupIndex + 2 };
					userTreeNode.AddChild(child);
				}

				retVal = AddUserTreeNode(child, group, ++groupIndex, userApplianceSpecs, selectionInfo);
			}

			return retVal;
		}

		/// <summary>
		/// DataGridからデータ整理しViewModelへコピーする
		/// </summary>
		/// <param name="userTreeNode">選択項目</param>
		private void SetDataOrganization(UserTreeNode<UserApplianceSpec> userTreeNode)
		{
			// Null or an empty list is skipped. Otherwise Row is set to each spec's position and
			// the node gets a new list of the same objects. Example: Rows 0, 3 and 7 become 0, 1
			// and 2.
			if (userTreeNode != null && userTreeNode.ApplianceSpecs.Any())
			{
				var specs = new List<UserApplianceSpec>();
				int r = 0;
				foreach (var item in userTreeNode.ApplianceSpecs)
				{
					item.Row = r;
					specs.Add(item);
					r++;
				}
				userTreeNode.ApplianceSpecs = specs;
			}
		}

		/// <summary>
		/// 確認メッセージ表示
		/// </summary>
		/// <param name="message">メッセージ内容</param>
		/// <param name="caption">ウィンドウタイトル</param>
		/// <param name="button">表示するボタン</param>
		/// <param name="icon">表示するアイコン</param>
		/// <returns>メッセージボックスの結果</returns>
		private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			// The nested grid helper classes also call this through their vm reference to show
			// their warnings and confirmations.
			return Messenger.Send(new MessengerMessage(message, caption, button, icon));
		}

		/// <summary>
		/// TextBox入力ダイアログポップアップ
		/// </summary>
		/// <returns>名称</returns>
		private string ShowTextInputDialog()
		{
			string retVal = null;
			// The text input is limited to 255 characters and starts with the current name.
			string newName = ViewCommands.ShowTextInputDialogView("名前の変更", SelectedItem.Name, 255, true);
			if (!string.IsNullOrWhiteSpace(newName))
			{
				// An unchanged name is returned as-is; RenameExecuted then ignores it because it
				// equals the current name.
				if (SelectedItem.Name == newName)
				{
					retVal = SelectedItem.Name;
				}
				else if (SelectedItem.Parent.Children.Any(item => item.Name == newName))
				{
					ShowMessage("名前が重複しています。変更してください。", "換気機器 - ユーザー機器", MessageBoxButton.OK, MessageBoxImage.Warning);
					retVal = ShowTextInputDialog();
				}
				else
				{
					retVal = newName;
				}
			}

			return retVal;
		}

		/// <summary>
		/// ＯＫボタンクリック可否
		/// </summary>
		/// <returns>実行可否</returns>
		private bool OkCanExecute()
		{
			return true;
		}

		/// <summary>
		/// ＯＫボタンクリック
		/// </summary>
		private void OkExecute()
		{
			// The current node is not renumbered by the SelectedItem setter until the selection
			// changes, so its rows are compacted here before checking and saving.
			SetDataOrganization(SelectedItem);

			// False means some row somewhere in the tree has a blank frequency key or a blank
			// model name.
			if (IsCheckRequired(UserTreeNodes[0]) == false)
			{
				// 不足データ確認メッセージ表示
				var messageResult = ShowMessage("電源周波数または品名が空欄の行は削除されます。よろしいでしょうか?", "換気機器 - ユーザー機器", MessageBoxButton.YesNo, MessageBoxImage.Warning);
				if (messageResult != MessageBoxResult.Yes)
				{
					// On anything but Yes, the first offending node (by this walk) is selected and
					// the dialog stays open without saving.
					SelectRequiredTreeViewItem(UserTreeNodes[0]);
					return;
				}

				// After Yes, incomplete rows are dropped from the whole tree before it is written.
				SetRequiredOrganization(UserTreeNodes[0]);
			}

			var userApplianceMaker = MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.ViewOrder == 10000);
			if (userApplianceMaker == null)
			{
				// The maker is created with the Guid chosen in the constructor and the same
				// ViewOrder used to find it.
				userApplianceMaker = UserEqTools.CreateUserMaster(makerGuid, "ユーザー機器", 10000
					, MasterData.Current.EqData.MakerContainer);
				MasterData.Current.EqData.MakerContainer.Items.Add(userApplianceMaker);
			}
			else
			{
				userApplianceMaker.UpdateDate = DateTime.Now;
			}

			var userCatalogs = new List<ApplianceMakerCatalog>();
			// tag文字列が"空調機器マルチ型"のカタログを保持
			var airConditionerMultiTypeCatalogs = userApplianceMaker.Catalogs.Where(item => ConvertUtilities.ConvertToString(item.Tag) == "空調機器マルチ型").ToList();
			// tag文字列が"空調機器パッケージ型"のカタログを保持
			var airConditionerPackageTypeCatalogs = userApplianceMaker.Catalogs.Where(item => ConvertUtilities.ConvertToString(item.Tag) == "空調機器パッケージ型").ToList();
			var userEntities = new List<ApplianceMakerEntity>();
			var airConditionerMultiTypeEntities = userApplianceMaker.Entities.Where(item => ConvertUtilities.ConvertToString(item.Tag) == "空調機器マルチ型").ToList();
			var airConditionerPackageTypeEntities = userApplianceMaker.Entities.Where(item => ConvertUtilities.ConvertToString(item.Tag) == "空調機器パッケージ型").ToList();

			// Each level-1 node becomes one entity and one catalog, reusing the node's EntityUid
			// and CatalogUid; its subtree fills the entity through SetEntity.
			foreach (var treeNode in UserTreeNodes[0].Children.Cast<UserTreeNode<UserApplianceSpec>>())
			{
				var userEntity = new ApplianceMakerEntity()
				{
					Uid = treeNode.EntityUid,
					ApplianceGroups = new DoRecordKeyList<string, ApplianceGroup>(),
					ApplianceSpecs = new DoRecordList<ApplianceSpec>(),
					ApplianceFigures = new DoRecordKeyList<string, ApplianceFigure>(),
					ApplianceSpecGroups = new DoRecordList<ApplianceSpecGroup>(),
					Tag = "換気機器",
				};
				userEntities.Add(userEntity);

				var userCatalog = ApplianceMakerCatalog.CreateUserCatalog(userApplianceMaker, treeNode.CatalogUid, treeNode.EntityUid, treeNode.Name, true);
				userCatalog.Tag = "換気機器";
				userCatalogs.Add(userCatalog);

				foreach (var child in treeNode.Children.Cast<UserTreeNode<UserApplianceSpec>>())
				{
					SetEntity(child, userEntity, treeNode.CatalogUid);
				}
			}

			// The maker's lists are rebuilt: the new ventilation entries come first, then the kept
			// air-conditioner entries.
			userApplianceMaker.Catalogs = new DoRecordUidList<ApplianceMakerCatalog>();
			userApplianceMaker.Entities = new DoRecordUidList<ApplianceMakerEntity>();
			userApplianceMaker.Entities.AddRange(userEntities);
			userApplianceMaker.Entities.AddRange(airConditionerMultiTypeEntities);
			userApplianceMaker.Entities.AddRange(airConditionerPackageTypeEntities);
			userApplianceMaker.Catalogs.AddRange(userCatalogs);
			userApplianceMaker.Catalogs.AddRange(airConditionerMultiTypeCatalogs);
			userApplianceMaker.Catalogs.AddRange(airConditionerPackageTypeCatalogs);
			// The maker is stamped with the user-master write version before OutputJson writes it
			// out.
			userApplianceMaker.FormatVersion = ApplianceMaker.UserMasterWriteVersion;
			UserEqTools.OutputJson(userApplianceMaker);

			EnterCloseView();
		}

		/// <summary>
		/// 仕様から不足があるか確認する
		/// </summary>
		/// <param name="userTreeNode">展開中のTreeNode</param>
		/// <returns>不足の有無</returns>
		private bool IsCheckRequired(UserTreeNode<UserApplianceSpec> userTreeNode)
		{
			// Depth-first: any blank frequency key or blank Model in this node's rows, or in any
			// descendant, makes the result false.
			if (userTreeNode.ApplianceSpecs.Any(item => string.IsNullOrWhiteSpace(item.PowerSupplyFrequencyKey) || string.IsNullOrWhiteSpace(item.Model)))
			{
				return false;
			}

			foreach (var child in userTreeNode.Children.Cast<UserTreeNode<UserApplianceSpec>>())
			{
				if (!IsCheckRequired(child))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// 必須不足データを削除する
		/// </summary>
		/// <param name="userTreeNode">展開中のTreeNode</param>
		private void SetRequiredOrganization(UserTreeNode<UserApplianceSpec> userTreeNode)
		{
			// Only nodes with at least one incomplete row are rebuilt. Survivors keep their order
			// and are renumbered. Example: [complete, no model, complete] becomes two rows with
			// Row 0 and 1.
			if (userTreeNode.ApplianceSpecs.Any(item => string.IsNullOrWhiteSpace(item.PowerSupplyFrequencyKey) || string.IsNullOrWhiteSpace(item.Model)))
			{
				var specList = new List<UserApplianceSpec>();
				int r = 0;
				foreach (var item in userTreeNode.ApplianceSpecs)
				{
					if (!string.IsNullOrWhiteSpace(item.PowerSupplyFrequencyKey) && !string.IsNullOrWhiteSpace(item.Model))
					{
						item.Row = r;
						specList.Add(item);
						r++;
					}
				}
				userTreeNode.ApplianceSpecs = specList;
			}

			// Recurses into every child, so the whole subtree is cleaned.
			foreach (var child in userTreeNode.Children.Cast<UserTreeNode<UserApplianceSpec>>())
			{
				SetRequiredOrganization(child);
			}
		}

		/// <summary>
		/// 必須不足データを含む項目を選択する
		/// </summary>
		/// <param name="userTreeNode">展開中のTreeNode</param>
		private void SelectRequiredTreeViewItem(UserTreeNode<UserApplianceSpec> userTreeNode)
		{
			// A match is selected and its parent chain expanded. The loop in the caller keeps
			// going after a child returns, so when several nodes qualify, the last one visited
			// depth-first stays selected.
			if (userTreeNode.ApplianceSpecs.Any(item => string.IsNullOrWhiteSpace(item.PowerSupplyFrequencyKey) || string.IsNullOrWhiteSpace(item.Model)))
			{
				SelectedItem.IsSelected = false;
				SelectedItem = userTreeNode;
				SelectedItem.IsSelected = true;
				UserTreeNodeTools<UserApplianceSpec>.SetIsExpanded((UserTreeNode<UserApplianceSpec>)SelectedItem.Parent, true);
				OnPropertyChanged(nameof(UserTreeNodes));
				return;
			}

			foreach (var child in userTreeNode.Children.Cast<UserTreeNode<UserApplianceSpec>>())
			{
				SelectRequiredTreeViewItem(child);
			}
		}

		/// <summary>
		/// データベース登録用に置き換える
		/// </summary>
		/// <param name="userTreeNode">展開中のTreeNode</param>
		/// <param name="entity">EntityData</param>
		/// <param name="catalogUid">CatalogUID</param>
		private void SetEntity(UserTreeNode<UserApplianceSpec> userTreeNode, ApplianceMakerEntity entity, Guid catalogUid)
		{
			// Only leaves produce records; group nodes contribute just their names through
			// GetGroupNameList.
			if (userTreeNode.HaveChildren)
			{
				foreach (var child in userTreeNode.Children.Cast<UserTreeNode<UserApplianceSpec>>())
				{
					SetEntity(child, entity, catalogUid);
				}
			}
			else
			{
				// The leaf's path of group names fills GroupName1 to GroupName5; missing positions
				// are null, and names past the fifth are not stored.
				var groupData = UserTreeNodeTools<UserApplianceSpec>.GetGroupNameList(userTreeNode);
				var group = new ApplianceGroup
				{
					Key = userTreeNode.GroupKey,
					CatalogUid = catalogUid,
					EqCategoryCode = userTreeNode.EqCategoryCode,
					AcIndoorLocationType = userTreeNode.AcIndoorLocationType,
					GroupName1 = groupData.Count() > 0 ? groupData[0] : null,
					GroupName2 = groupData.Count() > 1 ? groupData[1] : null,
					GroupName3 = groupData.Count() > 2 ? groupData[2] : null,
					GroupName4 = groupData.Count() > 3 ? groupData[3] : null,
					GroupName5 = groupData.Count() > 4 ? groupData[4] : null
				};
				entity.ApplianceGroups.Add(group);

				// The figure is stored under the leaf's GroupKey, built from the leaf's
				// SelectionInfo and image file name.
				var figure = UserEqTools.CreateUserFigure(MasterData.Current.EqData, userTreeNode.GroupKey, userTreeNode.SelectionInfo, userTreeNode.ImageFileName);
				entity.ApplianceFigures.Add(figure);

				string classification = null;
				// Leaves created or reset in this dialog take a classification derived from their
				// category. Leaves loaded from storage keep each row's own Classification.
				if (userTreeNode.IsAddedUserTreeNode)
				{
					classification = ApplianceGroup.GetClassification(userTreeNode.EqCategoryCode);
				}

				foreach (var item in userTreeNode.ApplianceSpecs)
				{
					// Each row is linked to its group by SpecKey and GroupKey; this is the same
					// link CreateUserTreeNode follows when loading.
					var specGroup = new ApplianceSpecGroup
					{
						SpecKey = item.SpecKey,
						GroupKey = userTreeNode.GroupKey
					};
					entity.ApplianceSpecGroups.Add(specGroup);

					var spec = new ApplianceSpec
					{
						Key = item.SpecKey,
						PowerSupplyFrequencyKey = item.PowerSupplyFrequencyKey
					};

					if (userTreeNode.IsAddedUserTreeNode)
					{
						spec.SetValue(ApplianceSpecItemKeys.Classification, classification);
					}
					else
					{
						spec.SetValue(ApplianceSpecItemKeys.Classification, item.Classification);
					}

					// Nullable decimals go through UserEqTools.ConvertToString, while string
					// fields are stored as they are; Row is not stored, so only list order carries
					// over.
					spec.SetValue(ApplianceSpecItemKeys.Model, item.Model);
					spec.SetValue(ApplianceSpecItemKeys.ModelNumber, item.ModelNumber);
					spec.SetValue(ApplianceSpecItemKeys.FanNumber, item.FanNumber);
					spec.SetValue(ApplianceSpecItemKeys.Notch, item.Notch);
					spec.SetValue(ApplianceSpecItemKeys.SupplyAirVolume, UserEqTools.ConvertToString(item.SupplyAirVolume));
					spec.SetValue(ApplianceSpecItemKeys.ExhaustAirVolume, UserEqTools.ConvertToString(item.ExhaustAirVolume));
					spec.SetValue(ApplianceSpecItemKeys.SupplyStaticPressureResult, UserEqTools.ConvertToString(item.SupplyStaticPressureResult));
					spec.SetValue(ApplianceSpecItemKeys.ExhaustStaticPressureResult, UserEqTools.ConvertToString(item.ExhaustStaticPressureResult));
					spec.SetValue(ApplianceSpecItemKeys.SupplyMotorOutput, UserEqTools.ConvertToString(item.SupplyMotorOutput));
					spec.SetValue(ApplianceSpecItemKeys.ExhaustMotorOutput, UserEqTools.ConvertToString(item.ExhaustMotorOutput));
					spec.SetValue(ApplianceSpecItemKeys.FanMotorPowerConsumption, UserEqTools.ConvertToString(item.PowerConsumptionFan));
					spec.SetValue(ApplianceSpecItemKeys.Phase, UserEqTools.ConvertToString(item.Phase));
					spec.SetValue(ApplianceSpecItemKeys.Voltage, UserEqTools.ConvertToString(item.Voltage));
					spec.SetValue(ApplianceSpecItemKeys.CoolingCapacity, UserEqTools.ConvertToString(item.CoolingCapacity));
					spec.SetValue(ApplianceSpecItemKeys.HeatingCapacity, UserEqTools.ConvertToString(item.HeatingCapacity));
					spec.SetValue(ApplianceSpecItemKeys.CoolingEnthalpyExchangeEfficiency, UserEqTools.ConvertToString(item.CoolingEnthalpyExchangeEfficiency));
					spec.SetValue(ApplianceSpecItemKeys.HeatingEnthalpyExchangeEfficiency, UserEqTools.ConvertToString(item.HeatingEnthalpyExchangeEfficiency));
					spec.SetValue(ApplianceSpecItemKeys.CoolingTemperatureExchangeEfficiency, UserEqTools.ConvertToString(item.CoolingTemperatureExchangeEfficiency));
					spec.SetValue(ApplianceSpecItemKeys.HeatingTemperatureExchangeEfficiency, UserEqTools.ConvertToString(item.HeatingTemperatureExchangeEfficiency));
					spec.SetValue(ApplianceSpecItemKeys.ApparatusMass, item.Mass);
					spec.SetValue(ApplianceSpecItemKeys.Memo, item.Remark);

					entity.ApplianceSpecs.Add(spec);
				}
			}
		}
		#endregion

		/// <summary>
		/// 機器仕様DataGrid
		/// </summary>
		public class UserApplianceGrid : AbstractGrid<UserApplianceSpec>
		{
			/// <summary>
			/// 列定義
			/// </summary>
			public enum UserCols
			{
				/// <summary>
				/// 電源周波数
				/// </summary>
				電源周波数,
				/// <summary>
				/// 品名
				/// </summary>
				品名,
				/// <summary>
				/// 型番
				/// </summary>
				型番,
				/// <summary>
				/// 番手
				/// </summary>
				番手,
				/// <summary>
				/// ノッチ
				/// </summary>
				ノッチ,
				/// <summary>
				/// 風量_給気
				/// </summary>
				風量_給気,
				/// <summary>
				/// 風量_排気
				/// </summary>
				風量_排気,
				/// <summary>
				/// 機外静圧_給気
				/// </summary>
				機外静圧_給気,
				/// <summary>
				/// 機外静圧_排気
				/// </summary>
				機外静圧_排気,
				/// <summary>
				/// 電動機出力_給気
				/// </summary>
				電動機出力_給気,
				/// <summary>
				/// 電動機出力_排気
				/// </summary>
				電動機出力_排気,
				/// <summary>
				/// 消費電力
				/// </summary>
				消費電力,
				/// <summary>
				/// 電源_相
				/// </summary>
				電源_相,
				/// <summary>
				/// 電源_電圧
				/// </summary>
				電源_電圧,
				/// <summary>
				/// 外気負荷処理能力_冷房
				/// </summary>
				外気負荷処理能力_冷房,
				/// <summary>
				/// 外気負荷処理能力_暖房
				/// </summary>
				外気負荷処理能力_暖房,
				/// <summary>
				/// エンタルピー交換効率_冷房
				/// </summary>
				エンタルピー交換効率_冷房,
				/// <summary>
				/// エンタルピー交換効率_暖房
				/// </summary>
				エンタルピー交換効率_暖房,
				/// <summary>
				/// 温度交換効率_冷房
				/// </summary>
				温度交換効率_冷房,
				/// <summary>
				/// 温度交換効率_暖房
				/// </summary>
				温度交換効率_暖房,
				/// <summary>
				/// 質量
				/// </summary>
				質量,
				/// <summary>
				/// 備考
				/// </summary>
				備考
			}

			/// <summary>
			/// Caps the grid size; InsertRows refuses an insert that would push the last Row past
			/// MaxRowCount - 1 (99).
			/// </summary>
			private const int DefaultMaxRowCount = 100;
			/// <summary>
			/// The owning view model, read for the selected node's rows.
			/// </summary>
			private readonly UserVApplianceViewModel vm;
			/// <summary>
			/// Lazy cache from Row number to spec, built on the first lookup and dropped by Update;
			/// it keeps the Row values as they were when it was built.
			/// </summary>
			private IDictionary<int, UserApplianceSpec> userApplianceSpecDic;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="vm">ViewModel</param>
			public UserApplianceGrid(UserVApplianceViewModel vm)
			{
				this.vm = vm;
				// The cell view, insert and delete helpers all share the view model, and the
				// latter two also share this grid.
				CellView = new UserApplianceGridCellView(vm);
				Insert = new InsertRows(vm, this);
				Delete = new DeleteRows(vm, this);
			}

			/// <summary>
			/// 換気機器仕様一覧
			/// </summary>
			public override IList<UserApplianceSpec> RowItems
			{
				get
				{
					// The rows are copied once into a separate list, so new rows must be added
					// both here and to the node's own list, as CreateUserApplianceSpec does.
					if (rowItemList == null)
					{
						var specs = new List<UserApplianceSpec>();
						foreach (var item in vm.SelectedUserApplianceSpecs)
						{
							specs.Add(item);
						}

						rowItemList = specs;
					}

					return rowItemList;
				}
			}

			/// <summary>
			/// 最大行数
			/// </summary>
			public int MaxRowCount { get { return DefaultMaxRowCount; } }

			/// <summary>
			/// ディクショナリを初期化
			/// </summary>
			protected override void InitDic()
			{
				// 列情報作成
				IDictionary<int, GridValueColInfo> colInfo = this.GridColInfo.Dictionary;
				Type colType = typeof(UserApplianceSpec);
				// Keys are the UserCols values, so the enum order is the column order; IsLocked
				// relies on that order for its range checks.
				colInfo.Add((int)UserCols.電源周波数	, new GridValueColInfo(nameof(UserApplianceSpec.PowerSupplyFrequencyKey)	, colType, null				));
				colInfo.Add((int)UserCols.品名			, new GridValueColInfo(nameof(UserApplianceSpec.Model)						, colType, null				));
				colInfo.Add((int)UserCols.型番			, new GridValueColInfo(nameof(UserApplianceSpec.ModelNumber)				, colType, null				));
				colInfo.Add((int)UserCols.番手			, new GridValueColInfo(nameof(UserApplianceSpec.FanNumber)					, colType, null				));
				colInfo.Add((int)UserCols.ノッチ		, new GridValueColInfo(nameof(UserApplianceSpec.Notch)						, colType, null				));
				// These are .NET custom numeric formats; with "###,###,##0.##", 1234.5 is shown as
				// 1,234.5, and with "###,##0.000", 0.4 is shown as 0.400.
				colInfo.Add((int)UserCols.風量_給気		, new GridValueColInfo(nameof(UserApplianceSpec.SupplyAirVolume)			, colType, "###,###,##0.##"	));
				colInfo.Add((int)UserCols.風量_排気		, new GridValueColInfo(nameof(UserApplianceSpec.ExhaustAirVolume)			, colType, "###,###,##0.##"	));
				colInfo.Add((int)UserCols.機外静圧_給気	, new GridValueColInfo(nameof(UserApplianceSpec.SupplyStaticPressureResult)	, colType, "#,##0.###"		));
				colInfo.Add((int)UserCols.機外静圧_排気	, new GridValueColInfo(nameof(UserApplianceSpec.ExhaustStaticPressureResult), colType, "#,##0.###"		));
				colInfo.Add((int)UserCols.電動機出力_給気, new GridValueColInfo(nameof(UserApplianceSpec.SupplyMotorOutput)			, colType, "###,##0.000"	));
				colInfo.Add((int)UserCols.電動機出力_排気, new GridValueColInfo(nameof(UserApplianceSpec.ExhaustMotorOutput)				, colType, "###,##0.000"	));
				colInfo.Add((int)UserCols.消費電力		, new GridValueColInfo(nameof(UserApplianceSpec.PowerConsumptionFan)		, colType, "###,##0"		));
				colInfo.Add((int)UserCols.電源_相		, new GridValueColInfo(nameof(UserApplianceSpec.Phase)						, colType, "0"				));
				colInfo.Add((int)UserCols.電源_電圧		, new GridValueColInfo(nameof(UserApplianceSpec.Voltage)					, colType, "#,##0"			));
				colInfo.Add((int)UserCols.外気負荷処理能力_冷房				, new GridValueColInfo(nameof(UserApplianceSpec.CoolingCapacity)							, colType, "#,##0.00" ));
				colInfo.Add((int)UserCols.外気負荷処理能力_暖房				, new GridValueColInfo(nameof(UserApplianceSpec.HeatingCapacity)							, colType, "#,##0.00" ));
				colInfo.Add((int)UserCols.エンタルピー交換効率_冷房			, new GridValueColInfo(nameof(UserApplianceSpec.CoolingEnthalpyExchangeEfficiency)			, colType, "##0.0"    ));
				colInfo.Add((int)UserCols.エンタルピー交換効率_暖房			, new GridValueColInfo(nameof(UserApplianceSpec.HeatingEnthalpyExchangeEfficiency)			, colType, "##0.0"    ));
				colInfo.Add((int)UserCols.温度交換効率_冷房					, new GridValueColInfo(nameof(UserApplianceSpec.CoolingTemperatureExchangeEfficiency)		, colType, "##0.0"    ));
				colInfo.Add((int)UserCols.温度交換効率_暖房					, new GridValueColInfo(nameof(UserApplianceSpec.HeatingTemperatureExchangeEfficiency)		, colType, "##0.0"    ));
				colInfo.Add((int)UserCols.質量			, new GridValueColInfo(nameof(UserApplianceSpec.Mass)						, colType, null				));
				colInfo.Add((int)UserCols.備考			, new GridValueColInfo(nameof(UserApplianceSpec.Remark)						, colType, null				));
			}

			/// <summary>
			/// 値設定処理
			/// </summary>
			/// <param name="row">行</param>
			/// <param name="col">列</param>
			/// <param name="value">設定する値</param>
			/// <returns>true:成功　false:失敗</returns>
			public override bool SetItemValue(int row, int col, object value)
			{
				// Writing into an empty row first creates a spec at that Row; Update then drops
				// the row cache so the base setter finds the new item.
				var item = GetRowItem(row);
				if (item == null)
				{
					CreateUserApplianceSpec(row);
					Update();
				}

				return base.SetItemValue(row, col, value);
			}

			private UserApplianceSpec CreateUserApplianceSpec(int row)
			{
				var newApplianceSpec = new ApplianceSpec();
				// PowerSupplyFrequencyKey null goes through the property setter, which stores the
				// None key in its place.
				var newUserApplianceSpec = new UserApplianceSpec(row, newApplianceSpec) { SpecKey = Guid.NewGuid().ToString(), PowerSupplyFrequencyKey = null };

				int newRowItemIdx = RowItems.Count;
				int newSelectedUserApplianceSpecsIdx = vm.SelectedItem.ApplianceSpecs.Count;
				// Rows are kept ordered by Row. The new spec goes before the first item with a
				// higher Row in both lists, or at the end. Example: with Rows 0, 1 and 5, writing
				// Row 3 inserts at index 2.
				var insRowItem = RowItems.FirstOrDefault(item => item.Row > row);
				if (insRowItem != null)
				{
					newRowItemIdx = RowItems.IndexOf(insRowItem);
					newSelectedUserApplianceSpecsIdx = vm.SelectedItem.ApplianceSpecs.IndexOf(insRowItem);
				}

				vm.SelectedItem.ApplianceSpecs.Insert(newSelectedUserApplianceSpecsIdx, newUserApplianceSpec);
				RowItems.Insert(newRowItemIdx, newUserApplianceSpec);

				return newUserApplianceSpec;
			}

			/// <summary>
			/// 指定した列の項目が存在するかどうか
			/// </summary>
			/// <param name="row">行</param>
			/// <returns>true:存在する</returns>
			public override bool RowItemExists(int row)
			{
				if (userApplianceSpecDic == null)
				{
					// ToDictionary throws on a repeated key, so every row in RowItems must have a
					// distinct Row value.
					userApplianceSpecDic = RowItems.ToDictionary((item) => item.Row, (item) => item);
				}

				return userApplianceSpecDic.ContainsKey(row);
			}

			/// <summary>
			/// 指定した行の項目を取得する
			/// </summary>
			/// <param name="row">行</param>
			/// <returns>指定行の項目</returns>
			public override UserApplianceSpec GetRowItem(int row)
			{
				if (!RowItemExists(row))
				{
					// An empty Row, with no spec, gives null instead of throwing.
					return null;
				}

				return userApplianceSpecDic[row];
			}

			#region Method
			/// <summary>
			/// 更新
			/// </summary>
			public override void Update()
			{
				base.Update();
				// Row values or membership may have changed, so the cache is rebuilt on the next
				// lookup.
				userApplianceSpecDic = null;
			}

			/// <summary>
			/// 再描画を行う
			/// </summary>
			public override void Redraw()
			{
				base.Redraw();
				// A full redraw also rebinds the view model.
				vm.OnBindReset();
			}

			/// <summary>
			/// RowItemの一部を再描画をする
			/// </summary>
			public override void RedrawRow()
			{
				base.RedrawRow();
				// A row redraw raises PropertyChanged under the name held in UpdateGridRow.
				vm.OnPropertyChanged(UpdateGridRow);
			}
			#endregion
		}

		#region
		/// <summary>
		/// UserApplianceSpecGrid全体に影響する列単位の制御クラス
		/// </summary>
		public class UserApplianceGridCellView : ICellView
		{
			private readonly UserVApplianceViewModel vm;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="vm">ViewModel</param>
			public UserApplianceGridCellView(UserVApplianceViewModel vm)
			{
				this.vm = vm;
			}

			/// <summary>
			/// Lockプロパティ実装
			/// </summary>
			/// <param name="row">対象行</param>
			/// <param name="col">対象列</param>
			/// <returns>Lockプロパティの値</returns>
			public bool? IsLocked(int row, int col)
			{
				// True locks the cell; null leaves the decision to the grid. The category tests
				// follow the same order as the SelectedEqCategoryCode setter, so locked columns
				// line up with the values that setter clears.
				if (ApplianceGroup.IsSupplyFan(vm.SelectedEqCategoryCode))
				{
					if (col == (int)UserApplianceGrid.UserCols.風量_排気 || col == (int)UserApplianceGrid.UserCols.機外静圧_排気
						|| col == (int)UserApplianceGrid.UserCols.電動機出力_排気 || (col >= (int)UserApplianceGrid.UserCols.外気負荷処理能力_冷房 && col <= (int)UserApplianceGrid.UserCols.温度交換効率_暖房))
					{
						return true;
					}
				}
				else if (ApplianceGroup.IsExhaustFan(vm.SelectedEqCategoryCode))
				{
					if (col == (int)UserApplianceGrid.UserCols.風量_給気 || col == (int)UserApplianceGrid.UserCols.機外静圧_給気
						|| col == (int)UserApplianceGrid.UserCols.電動機出力_給気 || (col >= (int)UserApplianceGrid.UserCols.外気負荷処理能力_冷房 && col <= (int)UserApplianceGrid.UserCols.温度交換効率_暖房))
					{
						return true;
					}
				}
				else if (ApplianceGroup.IsSupplyAndExhaustFan(vm.SelectedEqCategoryCode))
				{
					if (col >= (int)UserApplianceGrid.UserCols.外気負荷処理能力_冷房 && col <= (int)UserApplianceGrid.UserCols.温度交換効率_暖房)
					{
						return true;
					}
				}
				else if (ApplianceGroup.IsTotalHeatExchanger(vm.SelectedEqCategoryCode))
				{
					if (col == (int)UserApplianceGrid.UserCols.外気負荷処理能力_冷房 || col == (int)UserApplianceGrid.UserCols.外気負荷処理能力_暖房)
					{
						return true;
					}
				}
				else if (ApplianceGroup.IsSensibleHeatExchanger(vm.SelectedEqCategoryCode))
				{
					// For sensible heat exchangers the range stops at エンタルピー交換効率_暖房, locking the
					// capacities and enthalpy efficiencies but not the temperature efficiencies.
					if (col >= (int)UserApplianceGrid.UserCols.外気負荷処理能力_冷房 && col <= (int)UserApplianceGrid.UserCols.エンタルピー交換効率_暖房)
					{
						return true;
					}
				}
				else if (ApplianceGroup.IsOutdoorAirTreatmentWithReturnAir(vm.SelectedEqCategoryCode)
					&& !ApplianceGroup.HasHeatExchangeFunction(vm.SelectedEqCategoryCode))
				{
					if (col == (int)UserApplianceGrid.UserCols.エンタルピー交換効率_冷房 || col == (int)UserApplianceGrid.UserCols.エンタルピー交換効率_暖房)
					{
						return true;
					}
				}
				else if (ApplianceGroup.IsOutdoorAirTreatmentWithOtherAir(vm.SelectedEqCategoryCode))
				{
					if (col == (int)UserApplianceGrid.UserCols.風量_排気 || col == (int)UserApplianceGrid.UserCols.機外静圧_排気
						|| col == (int)UserApplianceGrid.UserCols.電動機出力_排気 || (col >= (int)UserApplianceGrid.UserCols.エンタルピー交換効率_冷房 && col <= (int)UserApplianceGrid.UserCols.温度交換効率_暖房))
					{
						return true;
					}
				}

				// Any other column, or any category matched by none of the branches, gets null.
				return null;
			}

			/// <summary>
			/// 引数で指定したセルに表示されている値を返す
			/// </summary>
			/// <param name="row">行</param>
			/// <param name="col">列</param>
			/// <returns>値表示制御：true=常に表示　false=常に表示しない</returns>
			public bool IsValueVisible(int row, int col)
			{
				// Every cell shows its value; locking is handled only by IsLocked.
				return true;
			}
		}
		#endregion

		#region
		/// <summary>
		/// 行挿入可否制御クラス
		/// </summary>
		public class InsertRows : IEditRows
		{
			private readonly UserVApplianceViewModel vm;
			private readonly UserApplianceGrid viewModelGrid;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="vm">VAPViewModel</param>
			/// <param name="viewModelGrid">VAPGrid</param>
			public InsertRows(UserVApplianceViewModel vm, UserApplianceGrid viewModelGrid)
			{
				this.vm = vm;
				this.viewModelGrid = viewModelGrid;
			}

			/// <summary>
			/// 行挿入可否をチェック
			/// </summary>
			/// <returns>true:編集可能　false:編集不可</returns>
			public bool CanEditRows()
			{
				bool retVal = true;

				// An empty grid always allows inserting.
				if (viewModelGrid.RowItems.Any())
				{
					var lastRow = viewModelGrid.RowItems.LastOrDefault();
					// Example: last Row 97 with 3 rows selected gives 100, which exceeds 99, so
					// the insert is refused with a warning.
					if (lastRow.Row + viewModelGrid.SelectedRows.Count() > viewModelGrid.MaxRowCount - 1)
					{
						vm.ShowMessage("入力した行がシート外にはみ出してしまうため、行挿入できません。", "換気機器 - ユーザー機器", MessageBoxButton.OK, MessageBoxImage.Warning);
						retVal = false;
					}
				}

				return retVal;
			}

			/// <summary>
			/// 行挿入する可否判断を行うか
			/// </summary>
			/// <param name="row">行</param>
			/// <returns>確認結果</returns>
			public MessageBoxResult WhetherEditRow(int row)
			{
				// 判断しない
				return MessageBoxResult.None;
			}

			/// <summary>
			/// 行挿入を行う
			/// </summary>
			/// <param name="startRow">開始行位置</param>
			/// <param name="rowCount">挿入行数</param>
			/// <returns>行挿入の成否</returns>
			public bool EditRows(int startRow, int rowCount)
			{
				// Inserting only moves the existing rows down; the new rows stay empty until a
				// value is written into them.
				return ShiftRows(startRow, rowCount);
			}

			/// <summary>
			/// 行数を移動させる
			/// </summary>
			/// <param name="startRow">シフト元開始行位置</param>
			/// <param name="shiftRowCount">シフト行数 (正数: シフト先は増加方向)(負数: シフト先は減少方向)</param>
			/// <returns>行挿入の成否</returns>
			public bool ShiftRows(int startRow, int shiftRowCount)
			{
				bool isSuccess = false;

				var lastRowItem = viewModelGrid.RowItems.LastOrDefault();
				if (lastRowItem != null)
				{
					var srcLastRow = lastRowItem.Row;
					// Each Row is looked up in the cache built before any shift, so an item
					// already moved from Row 2 to Row 4 is not found again at 4 and shifted twice.
					for (int row = startRow; row <= srcLastRow; row++)
					{
						var setItem = viewModelGrid.GetRowItem(row);
						if (setItem != null)
						{
							setItem.Row += shiftRowCount;
						}
					}

					// Success only depends on the grid having at least one row.
					isSuccess = true;
				}

				return isSuccess;
			}
		}
		#endregion 行挿入制御

		#region
		/// <summary>
		/// 行削除可否制御クラス
		/// </summary>
		public class DeleteRows : IEditRows
		{
			private readonly UserVApplianceViewModel vm;
			private readonly UserApplianceGrid viewModelGrid;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="vm">VAPViewModel</param>
			/// <param name="viewModelGrid">VAPGrid</param>
			public DeleteRows(UserVApplianceViewModel vm, UserApplianceGrid viewModelGrid)
			{
				this.vm = vm;
				this.viewModelGrid = viewModelGrid;
			}

			/// <summary>
			/// 行削除可否をチェック
			/// </summary>
			/// <returns>true:編集可能　false:編集不可</returns>
			public bool CanEditRows()
			{
				return true;
			}

			/// <summary>
			/// 行削除する可否判断を行うか
			/// </summary>
			/// <param name="row">行</param>
			/// <returns>確認結果</returns>
			public MessageBoxResult WhetherEditRow(int row)
			{
				// Asks once per row before deleting; the answer decides whether the delete goes
				// ahead.
				return vm.ShowMessage("削除しますか?", "換気機器 - ユーザー機器", MessageBoxButton.YesNo, MessageBoxImage.Information);
			}

			/// <summary>
			/// 行削除を行う
			/// </summary>
			/// <param name="startRow">開始行位置</param>
			/// <param name="rowCount">削除行数</param>
			/// <returns>行削除の成否</returns>
			public bool EditRows(int startRow, int rowCount)
			{
				// Rows with no spec give null from GetRowItem, and List.Remove with null just
				// returns false.
				for (int row = startRow; row < (startRow + rowCount); row++)
				{
					var delApplianceSpec = viewModelGrid.GetRowItem(row);
					vm.SelectedItem.ApplianceSpecs.Remove(delApplianceSpec);
				}

				// Rows after the deleted block move up by its size. Example: start 2, count 2
				// shifts Row 4 to Row 2.
				return ShiftRows(startRow + rowCount, -1 * rowCount);
			}

			/// <summary>
			/// 行数を移動させる
			/// </summary>
			/// <param name="startRow">シフト元開始行位置</param>
			/// <param name="shiftRowCount">シフト行数 (正数: シフト先は増加方向)(負数: シフト先は減少方向)</param>
			/// <returns>行挿入の成否</returns>
			public bool ShiftRows(int startRow, int shiftRowCount)
			{
				bool isSuccess = false;

				var lastRowItem = viewModelGrid.RowItems.LastOrDefault();
				if (lastRowItem != null)
				{
					var srcLastRow = lastRowItem.Row;
					// As with inserting, each lookup uses the cache built before the shift, so
					// moved items are not shifted twice.
					for (int row = startRow; row <= srcLastRow; row++)
					{
						UserApplianceSpec setItem = viewModelGrid.GetRowItem(row);
						if (setItem != null)
						{
							setItem.Row += shiftRowCount;
						}
					}

					isSuccess = true;
				}

				return isSuccess;
			}
		}
		#endregion

		/// <summary>
		/// ユーザー機器用換気機器仕様
		/// </summary>
		public class UserApplianceSpec
		{
			private string powerSupplyFrequencyKey;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="row">行</param>
			/// <param name="spec">UserVentilatorApplianceSpec</param>
			public UserApplianceSpec(int row, ApplianceSpec spec)
			{
				// Copies a stored ApplianceSpec into flat grid fields: numbers as nullable
				// decimals, while mass and remark stay strings.
				SpecKey = spec.Key;
				Row = row;
				Classification = spec.GetStringValue(ApplianceSpecItemKeys.Classification);
				// The key is derived from the spec's enum value and then goes through the
				// normalising setter below.
				PowerSupplyFrequencyKey = ApplianceSpec.GetPowerSupplyFrequencyKey(spec.PowerSupplyFrequency);
				Model = spec.GetStringValue(ApplianceSpecItemKeys.Model);
				ModelNumber = spec.GetStringValue(ApplianceSpecItemKeys.ModelNumber);
				FanNumber = spec.GetStringValue(ApplianceSpecItemKeys.FanNumber);
				Notch = spec.GetStringValue(ApplianceSpecItemKeys.Notch);
				SupplyAirVolume = spec.GetDecimalNValue(ApplianceSpecItemKeys.SupplyAirVolume);
				ExhaustAirVolume = spec.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustAirVolume);
				SupplyStaticPressureResult = spec.GetDecimalNValue(ApplianceSpecItemKeys.SupplyStaticPressureResult);
				ExhaustStaticPressureResult = spec.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustStaticPressureResult);
				SupplyMotorOutput = spec.GetDecimalNValue(ApplianceSpecItemKeys.SupplyMotorOutput);
				ExhaustMotorOutput = spec.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustMotorOutput);
				PowerConsumptionFan = spec.GetDecimalNValue(ApplianceSpecItemKeys.FanMotorPowerConsumption);
				Phase = spec.GetDecimalNValue(ApplianceSpecItemKeys.Phase);
				Voltage = spec.GetDecimalNValue(ApplianceSpecItemKeys.Voltage);
				CoolingCapacity = spec.GetDecimalNValue(ApplianceSpecItemKeys.CoolingCapacity);
				HeatingCapacity = spec.GetDecimalNValue(ApplianceSpecItemKeys.HeatingCapacity);
				CoolingEnthalpyExchangeEfficiency = spec.GetDecimalNValue(ApplianceSpecItemKeys.CoolingEnthalpyExchangeEfficiency);
				HeatingEnthalpyExchangeEfficiency = spec.GetDecimalNValue(ApplianceSpecItemKeys.HeatingEnthalpyExchangeEfficiency);
				CoolingTemperatureExchangeEfficiency = spec.GetDecimalNValue(ApplianceSpecItemKeys.CoolingTemperatureExchangeEfficiency);
				HeatingTemperatureExchangeEfficiency = spec.GetDecimalNValue(ApplianceSpecItemKeys.HeatingTemperatureExchangeEfficiency);
				Mass = spec.GetStringValue(ApplianceSpecItemKeys.ApparatusMass);
				Remark = spec.GetStringValue(ApplianceSpecItemKeys.Memo);
			}

			/// <summary>
			/// 機器仕様キー
			/// </summary>
			public string SpecKey { get; set; }
			/// <summary>
			/// 行
			/// </summary>
			public int Row { get; set; }
			/// <summary>
			/// 電源周波数
			/// </summary>
			public string PowerSupplyFrequencyKey
			{
				get
				{
					return powerSupplyFrequencyKey;
				}

				set
				{
					// Only the 50 Hz, 60 Hz and dual keys are stored; any other value, null
					// included, is replaced by the key for None.
					if (value == ApplianceSpec.GetPowerSupplyFrequencyKey(EqDataConstants.AppliancePowerSupplyFrequencys.Hz50)
						|| value == ApplianceSpec.GetPowerSupplyFrequencyKey(EqDataConstants.AppliancePowerSupplyFrequencys.Hz60)
						|| value == ApplianceSpec.GetPowerSupplyFrequencyKey(EqDataConstants.AppliancePowerSupplyFrequencys.Dual))
					{
						powerSupplyFrequencyKey = value;
					}
					else
					{
						powerSupplyFrequencyKey = ApplianceSpec.GetPowerSupplyFrequencyKey(EqDataConstants.AppliancePowerSupplyFrequencys.None);
					}
				}
			}
			/// <summary>
			/// 分類
			/// </summary>
			public string Classification { get; set; }
			/// <summary>
			/// 品名
			/// </summary>
			public string Model { get; set; }
			/// <summary>
			/// 型番
			/// </summary>
			public string ModelNumber { get; set; }
			/// <summary>
			/// 番手
			/// </summary>
			public string FanNumber { get; set; }
			/// <summary>
			/// ノッチ
			/// </summary>
			public string Notch { get; set; }
			/// <summary>
			/// 風量_給気
			/// </summary>
			public decimal? SupplyAirVolume { get; set; }
			/// <summary>
			/// 風量_排気
			/// </summary>
			public decimal? ExhaustAirVolume { get; set; }
			/// <summary>
			/// 機外静圧_給気
			/// </summary>
			public decimal? SupplyStaticPressureResult { get; set; }
			/// <summary>
			/// 機外静圧_排気
			/// </summary>
			public decimal? ExhaustStaticPressureResult { get; set; }
			/// <summary>
			/// 電動機出力_給気
			/// </summary>
			public decimal? SupplyMotorOutput { get; set; }
			/// <summary>
			/// 電動機出力_排気
			/// </summary>
			public decimal? ExhaustMotorOutput { get; set; }
			/// <summary>
			/// 消費電力
			/// </summary>
			public decimal? PowerConsumptionFan { get; set; }
			/// <summary>
			/// 電源_相
			/// </summary>
			public decimal? Phase { get; set; }
			/// <summary>
			/// 電源_電圧
			/// </summary>
			public decimal? Voltage { get; set; }
			/// <summary>
			/// 外気負荷処理能力_冷房
			/// </summary>
			public decimal? CoolingCapacity { get; set; }
			/// <summary>
			/// 外気負荷処理能力_暖房
			/// </summary>
			public decimal? HeatingCapacity { get; set; }
			/// <summary>
			/// エンタルピー交換効率_冷房
			/// </summary>
			public decimal? CoolingEnthalpyExchangeEfficiency { get; set; }
			/// <summary>
			/// エンタルピー交換効率_暖房
			/// </summary>
			public decimal? HeatingEnthalpyExchangeEfficiency { get; set; }
			/// <summary>
			/// 温度交換効率_冷房
			/// </summary>
			public decimal? CoolingTemperatureExchangeEfficiency { get; set; }
			/// <summary>
			/// 温度交換効率_暖房
			/// </summary>
			public decimal? HeatingTemperatureExchangeEfficiency { get; set; }
			/// <summary>
			/// 質量
			/// </summary>
			public string Mass { get; set; }
			/// <summary>
			/// 備考
			/// </summary>
			public string Remark { get; set; }
		}
	}
}
