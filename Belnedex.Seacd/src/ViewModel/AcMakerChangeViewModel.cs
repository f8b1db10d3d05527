/*
 * Backs a dialog that switches the maker of air-conditioning equipment already selected in a
 * project. The dialog shows a grid of outdoor-unit rows, each followed by its indoor-unit rows.
 * The grid builds its rows lazily from the project's systems. Each row keeps read-only current
 * combo boxes beside new maker, equipment-type-name and selection-info combo boxes, whose lists
 * are rebuilt from maker catalog data as earlier choices change, and setting a value on an outdoor
 * row cascades to its indoor rows. The OK command is enabled only when some row has a maker chosen
 * and every such row has a selection info. It then asks for confirmation and, inside one record of
 * the project's DoRecordServer, replaces the outdoor and indoor appliance infos of systems and
 * rooms not yet flagged as appliance-selected, keeps the old infos as previous infos, updates the
 * project and closes the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.Seacd.Model;
using SysBinding = System.Windows.Data.Binding;
using System.Windows.Input;
using Belnedex.Seacd.Logic;
using Belnedex.EqDataModel;
using System.Collections;
using Belnedex.Seacd.Command;
using System.Collections.ObjectModel;
using Belnedex.DoRecord;
using System.Windows;

namespace Belnedex.Seacd.ViewModel
{
	/// <summary>
	/// Dialog view model: the grid reads Project through its back-reference, and OkExecute applies
	/// the grid's chosen rows to that project.
	/// </summary>
	internal class AcMakerChangeViewModel : ViewModelBase
	{
		#region コンストラクタ

		public AcMakerChangeViewModel( Project project )
		{
			Project = project;
			// The grid keeps this view model to read Project while building rows and to reset
			// bindings on redraw.
			MakerChangeGrid = new AcMakerChangeGrid( this );

			// OK is enabled through OkCanExecute; Cancel is always enabled and closes the view
			// without touching the project.
			OkCommand = new DelegateCommand( OkCanExecute, OkExecute );
			CancelCommand = new DelegateCommand( () => true, () => CloseView() );
		}

		#endregion

		#region プロパティ

		public Project Project { get; }
		public AcMakerChangeGrid MakerChangeGrid { get; }

		public ICommand OkCommand { get; private set; }
		public ICommand CancelCommand { get; private set; }

		#endregion
		
		#region ヘルパ

		/// <summary>
		/// Grid over AcMakerChangeItem rows: AbstractGrid supplies GetRowItem and GridColInfo,
		/// while this class builds the rows, binds columns to item properties and checks typed
		/// values.
		/// </summary>
		public class AcMakerChangeGrid : AbstractGrid<AcMakerChangeItem>
		{
			private readonly AcMakerChangeViewModel vm;

			public AcMakerChangeGrid( AcMakerChangeViewModel vm )
			{
				this.vm = vm;
				CellView = new AcMakerChangeGridCellView( this );
			}
			public override IList<AcMakerChangeItem> RowItems
			{
				get
				{
					// Rows are built on the first read and cached in rowItemList, so later reads
					// return the same row objects with their combo states.
					if (rowItemList == null)
					{
						List<AcMakerChangeItem> itemList = new List<AcMakerChangeItem>();

						// Systems whose outdoor info has a maker come first, ordered by the
						// maker's ViewOrder. Grouping by OutdoorSelectionInfoUid gives one row for
						// several systems that share one outdoor selection info, using the first
						// system of each group. Groups keep the order of their first member.
						var acSystemGroup = vm.Project.AcContainer.Systems
							.Where( system => system.OutdoorSelectionInfo?.Maker != null )
							.OrderBy( system => system.OutdoorSelectionInfo.Maker.ViewOrder )
							.GroupBy( system => system.OutdoorSelectionInfoUid );

						// The maker title is shown only on the first of consecutive groups with
						// the same MakerTitle: titles A, A, B give visible true, false, true.
						bool isMakerVisible = true;
						string prevMakerTitle = "";

						// メーカー指定の設定例
						foreach (var group in acSystemGroup)
						{
							var acSystem = group.First();
							var outdoorInfo = acSystem.OutdoorSelectionInfo;

							if (prevMakerTitle == outdoorInfo.MakerTitle)
							{
								isMakerVisible = false;
							}
							else
							{
								isMakerVisible = true;
								prevMakerTitle = outdoorInfo.MakerTitle;
							}

							// Each outdoor row is followed directly by its indoor rows, so row
							// indexes run outdoor, its indoors, then the next outdoor.
							var vmAcItem = new OutdoorAcMakerChangeItem(vm.Project, outdoorInfo, isMakerVisible);
							itemList.Add( vmAcItem );
							foreach (var indoor in vmAcItem.IndoorAcMakerChangeItemList)
							{
								itemList.Add( indoor );
							}
						}
						// 設定例や手動入力の設計図マスタ
						{
							// Systems whose outdoor info has no maker are appended after all maker
							// rows, unsorted, with the maker title always visible.
							var acSystemGroup2 = vm.Project.AcContainer.Systems
							.Where( system => system.OutdoorSelectionInfo != null && system.OutdoorSelectionInfo.Maker == null )
							.GroupBy( system => system.OutdoorSelectionInfoUid );

							foreach( var group in acSystemGroup2 )
							{
								var acSystem = group.First();
								var outdoorInfo = acSystem.OutdoorSelectionInfo;
								var vmAcItem = new OutdoorAcMakerChangeItem(vm.Project, outdoorInfo, true);
								itemList.Add( vmAcItem );
								foreach( var indoor in vmAcItem.IndoorAcMakerChangeItemList )
								{
									itemList.Add( indoor );
								}
							}
							rowItemList = itemList;
						}

					}
					return rowItemList;
				}
			}

			/// <summary>
			/// These return the list of the row's new-side combo box; until a maker is chosen, the
			/// equipment type and selection info lists are the row's current ones.
			/// </summary>
			public IList<ApplianceMakerEx> GetApplianceMakerList( int row )
			{
				var vmItem = GetRowItem( row );
				return vmItem.MakerComboBox.List;
			}
			public IList<string> GetEqTypeNameList( int row )
			{
				var vmItem = GetRowItem( row );
				return vmItem.EqTypeNameComboBox.List;
			}
			public IList<NameValuePair<ApplianceSelectionInfo>> GetSelectionInfoList( int row )
			{
				var vmItem = GetRowItem( row );
				return vmItem.SelectionInfoComboBox.List;
			}

			/// <summary>
			/// Only the three editable new-value columns are checked. The value's text must match
			/// an entry name in that row's list, so a maker name missing from MakerComboBox.List is
			/// refused. Every other column accepts any value.
			/// </summary>
			public override bool CanSetItemValue( int row, int col, object value )
			{
				var vmItem = GetRowItem( row );

				if( col == (int) AcMakerCols.変更後のメーカー )
				{
					if( !vmItem.MakerComboBox.List.Any( item => item.Name == value.ToString() ) )
					{
						return false;
					}
				}
				if( col == (int) AcMakerCols.変更後の機器システム名 )
				{
					if( !vmItem.EqTypeNameComboBox.List.Any( item => item == value.ToString() ) )
					{
						return false;
					}
				}
				if( col == (int) AcMakerCols.変更後の機器種類 )
				{
					if( !vmItem.SelectionInfoComboBox.List.Any( item => item.Name == value.ToString() ) )
					{
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Binds each column index to an AcMakerChangeItem property by name; column 変換 binds
			/// Conversion, which always returns null.
			/// </summary>
			protected override void InitDic()
			{
				IDictionary<int, GridValueColInfo> dic = GridColInfo.Dictionary;

				Type propItemType = typeof( AcMakerChangeItem );
				
				dic.Add( (int)AcMakerCols.現在のメーカー, new GridValueColInfo( nameof( AcMakerChangeItem.CurrentMakerTitle ), propItemType, null, null, null ) );
				dic.Add( (int)AcMakerCols.現在の機器システム名, new GridValueColInfo( nameof( AcMakerChangeItem.CurrentEqTypeName ), propItemType, null, null, null ) );
				dic.Add( (int)AcMakerCols.現在のカタログ年月, new GridValueColInfo( nameof( AcMakerChangeItem.CurrentCatalogIssuedDate ), propItemType, null, null, null ) );
				dic.Add( (int)AcMakerCols.現在の区分, new GridValueColInfo( nameof( AcMakerChangeItem.CurrentClassification ), propItemType, null, null, null ) );
				dic.Add( (int)AcMakerCols.現在の機器種類, new GridValueColInfo( nameof( AcMakerChangeItem.CurrentSelectioninfo ), propItemType, null, null, null ) );
				dic.Add( (int)AcMakerCols.変換, new GridValueColInfo( nameof( AcMakerChangeItem.Conversion ), propItemType, null, null, null ) );
				dic.Add( (int)AcMakerCols.変更後のメーカー, new GridValueColInfo( nameof( AcMakerChangeItem.NewMakerTitle ), propItemType, null, null, null ) );
				dic.Add( (int)AcMakerCols.変更後の機器システム名, new GridValueColInfo( nameof( AcMakerChangeItem.NewEqTypeName ), propItemType, null, null, null ) );
				dic.Add( (int)AcMakerCols.変更後の区分, new GridValueColInfo( nameof( AcMakerChangeItem.NewClassification ), propItemType, null, null, null ) );
				dic.Add( (int)AcMakerCols.変更後の機器種類, new GridValueColInfo( nameof( AcMakerChangeItem.NewSelectionInfo ), propItemType, null, null, null ) );
			}

			/// <summary>
			/// Both full and single-row redraws reset the whole binding through the view model,
			/// since an edit on an outdoor row also rewrites its indoor rows.
			/// </summary>
			public override void Redraw()
			{
				vm.OnBindReset();
			}

			public override void RedrawRow()
			{
				vm.OnBindReset();
			}

			/// <summary>
			/// Values are the grid column indexes 0 to 9, compared against by CanSetItemValue,
			/// InitDic and the cell view.
			/// </summary>
			public enum AcMakerCols
			{
				現在のメーカー = 0,
				現在の機器システム名 = 1,
				現在のカタログ年月 = 2,
				現在の区分 = 3,
				現在の機器種類 = 4,
				変換 = 5,
				変更後のメーカー = 6,
				変更後の機器システム名 = 7,
				変更後の区分 = 8,
				変更後の機器種類 = 9,
			}
		}

		/// <summary>
		/// One grid row. The current side is fixed when the row is built. The new side starts as a
		/// copy of it and is rebuilt from catalog data when the user picks a maker, equipment type
		/// or selection info.
		/// </summary>
		public abstract class AcMakerChangeItem
		{
			#region コレクション・フィールド

			/// <summary>
			/// Latest AC catalogs of a maker and their distinct entities. They are filled from the
			/// original maker in the constructor and replaced on each new maker. They stay null
			/// when the row's info has no maker and none has been picked.
			/// </summary>
			protected UidCollection<ApplianceMakerCatalog> makerCatalogs;
			protected UidCollection<ApplianceMakerEntity> makerEntities;
			#endregion

			#region コンストラクタ

			/// <summary>
			/// When this constructor ends, CurrentSelectionInfoComboBox is not built yet, so
			/// ResetNewComboBox leaves SelectionInfoComboBox null; the derived constructors build
			/// both afterwards.
			/// </summary>
			public AcMakerChangeItem( Project project, ApplianceSelectionInfo selectionInfo, bool isMakerVisible )
			{
				IsMakerVisible = isMakerVisible;

				if (selectionInfo.Maker != null)
				{
					SetMakerCatalogsAndEntities(selectionInfo.Maker);
				}

				var currentEqTypeNameComboBox = new GenericComboBox<string>();
				string currentEqTypeName = "";
				// The current equipment type name is CatalogEqTypeName when there is no maker or
				// when a maker-data info has no catalog. Otherwise it is the catalog's EqTypeName
				// for maker data, or the group's GroupName1 for other makers.
				if (selectionInfo.Maker == null)
				{
					currentEqTypeName = selectionInfo.CatalogEqTypeName;
				}
				else if (selectionInfo.IsMakerData)
				{
					if (selectionInfo.MakerCatalog == null)
					{
						currentEqTypeName = selectionInfo.CatalogEqTypeName;
					}
					else
					{
						currentEqTypeName = selectionInfo.MakerCatalog.EqTypeName;
					}
				}
				else
				{
					currentEqTypeName = selectionInfo.Group.GroupName1;
				}

				// A one-entry list makes the current name a fixed value that CurrentEqTypeName
				// reads back.
				currentEqTypeNameComboBox.List.Add(currentEqTypeName);
				currentEqTypeNameComboBox.SelectedItem = currentEqTypeNameComboBox.List.FirstOrDefault();
				CurrentEqTypeNameComboBox = currentEqTypeNameComboBox;

				// ResetNewComboBox selects the maker list's first entry, the 変更なし item with a null
				// Maker, so every row starts with no change.
				MakerComboBox = new ApplianceMakerComboBox(project);
				ResetNewComboBox();
			}
			#endregion

			#region プロパティ
			public string CurrentMakerTitle { get { return SelectionInfo.MakerTitle; } }
			public string CurrentEqTypeName { get { return CurrentEqTypeNameComboBox.SelectedItem; } }
			public string CurrentCatalogIssuedDate { get { return SelectionInfo.CatalogIssuedDate; } }
			public virtual string CurrentClassification { get; }
			/// <summary>
			/// Reads CurrentSelectionInfoComboBox, which the derived constructor sets;
			/// SelectionInfo below reads the same combo's value.
			/// </summary>
			public string CurrentSelectioninfo { get { return CurrentSelectionInfoComboBox.SelectedItem.Name; } }
			public object Conversion { get { return null; } }
			[GridUndeleteValue]
			[GridComboBoxCloseConfirm]
			public virtual string NewMakerTitle
			{
				get { return MakerComboBox.SelectedItem.Name; }
				// A real maker reloads the catalogs, rebuilds the type list and reapplies the
				// selected type through the virtual NewEqTypeName, so an outdoor row also rebuilds
				// its selection lists. The 変更なし entry restores the current combos. The value must
				// match an entry, which CanSetItemValue checks for the grid.
				set
				{
					var selectedItem = MakerComboBox.List.FirstOrDefault(item => item.Name == value);
					MakerComboBox.SelectedItem = selectedItem;
					if (selectedItem.Maker != null)
					{
						SetMakerCatalogsAndEntities(selectedItem.Maker);
						SetEqTypeNameComboBox(selectedItem.Maker);
						NewEqTypeName = EqTypeNameComboBox.SelectedItem;
					}
					else
					{
						ResetNewComboBox();
					}

				}
			}

			[GridUndeleteValue]
			[GridComboBoxCloseConfirm]
			public virtual string NewEqTypeName
			{
				get { return EqTypeNameComboBox.SelectedItem; }
				set
				{
					// A value not in the list selects null.
					var selectedItem = EqTypeNameComboBox.List.FirstOrDefault(item => item == value);
					EqTypeNameComboBox.SelectedItem = selectedItem;
				}
			}
			/// <summary>
			/// The classification cannot change, so the new value mirrors the current one.
			/// </summary>
			public string NewClassification { get { return CurrentClassification; } }
			[GridUndeleteValue]
			[GridComboBoxCloseConfirm]
			public virtual string NewSelectionInfo
			{
				// Null-conditional, so an empty selection reads as null, which OkCanExecute uses
				// to keep OK disabled.
				get { return SelectionInfoComboBox.SelectedItem?.Name; }
				set
				{
					var selectedItem = SelectionInfoComboBox.List.FirstOrDefault(item => item.Name == value);
					SelectionInfoComboBox.SelectedItem = selectedItem;
				}
			}
			public bool IsMakerVisible { get; }
			public ApplianceSelectionInfo SelectionInfo { get { return CurrentSelectionInfoComboBox.SelectedItem.Value; } }
			public IComboBox<string> CurrentEqTypeNameComboBox { get; }
			public IComboBox<NameValuePair<ApplianceSelectionInfo>> CurrentSelectionInfoComboBox { get; protected set; }

			public ApplianceMakerComboBox MakerComboBox { get; }
			public IComboBox<string> EqTypeNameComboBox { get; private set; }
			public IComboBox<NameValuePair<ApplianceSelectionInfo>> SelectionInfoComboBox { get; protected set; }
			#endregion

			#region パブリックメソッド

			/// <summary>
			/// Selects 変更なし and points the new type and selection combos back at the current ones,
			/// so the new columns show the current values.
			/// </summary>
			public void ResetNewComboBox()
			{
				MakerComboBox.SelectedItem = MakerComboBox.List.FirstOrDefault();
				EqTypeNameComboBox = CurrentEqTypeNameComboBox;
				SelectionInfoComboBox = CurrentSelectionInfoComboBox;
			}
			#endregion

			#region プライベートメソッド

			// 依存する機器システム名やSelectionInfo情報を検索するためのコレクションを保持
			private void SetMakerCatalogsAndEntities( ApplianceMaker maker )
			{
				// Keeps only the latest catalogs that have AC appliances. Their entities go
				// through a HashSet, so an entity shared by several catalogs appears once.
				makerCatalogs = new UidCollection<ApplianceMakerCatalog>();
				makerEntities = new UidCollection<ApplianceMakerEntity>();

				makerCatalogs.AddRange(
					maker.GetLatestCatalogCollection().Where(item => item.AcApplianceExists)
					);
				makerEntities.AddRange(
					new HashSet<ApplianceMakerEntity>(
					makerCatalogs.Where(item => item.Entity != null)
						.Select(item => item.Entity)
					)
				);
			}


			// コンストラクタで呼び出し
			protected virtual void SetCurrentSelectionInfoComboBox( ApplianceSelectionInfo selectionInfo )
			{
				// Builds the one-entry current selection combo. Without a maker, the label joins
				// the non-empty GroupNames and drops the first non-empty one only when it equals
				// CurrentEqTypeName: names Multi, empty, A, B with type Multi give AB.
				var comboBox = new GenericComboBox<NameValuePair<ApplianceSelectionInfo>>();
				string itemName;
				if (selectionInfo.Maker == null)
				{
					// 設計図や手動入力の場合、GroupNamesをもとに設定
					itemName = string.Empty;
					bool isFirstName = true;
					foreach (var name in selectionInfo.Group.GroupNames)
					{
						if (string.IsNullOrEmpty(name)) continue;

						if (isFirstName && string.IsNullOrEmpty(itemName))
						{
							if (name == CurrentEqTypeName)
							{
								// 先頭の名称が機器システム名と同じ場合は名称に含めない
								isFirstName = false;
								continue;
							}
						}
						itemName = itemName + name;
					}
				}
				else
				{
					// 設計図・設定使用や一般データの場合、一つのみが設定されているため、Groupの状態で設定
					itemName = selectionInfo.Group.ToString();

					// ループの時点で、前方の部分をそろえる
					if (SelectionInfoComboBox != null)
					{
						// The derived constructor has put the normalized candidate list in
						// SelectionInfoComboBox. The current label therefore reuses the trimmed
						// name of the entry with the same group key, falling back to
						// Group.ToString() when none matches.
						var firstItem = SelectionInfoComboBox.List.FirstOrDefault(listItem => listItem.Value.Group.Key == selectionInfo.Group.Key);
						itemName = firstItem?.Name ?? itemName;
					}
				}

				var tmpItem = new NameValuePair<ApplianceSelectionInfo>(itemName, selectionInfo);
				comboBox.List.Add( tmpItem );
				comboBox.SelectedItem = comboBox.List.FirstOrDefault();
				CurrentSelectionInfoComboBox = comboBox;
			}

			private void SetEqTypeNameComboBox(ApplianceMaker maker)
			{
				IComboBox<string> comboBox = null;
				if (maker.IsMakerData)
				{
					// Maker data lists catalog type names and other makers list group names; both
					// keep only groups of the current group's multi or package kind.
					comboBox = new MakerCatalogComboBox(maker, SelectionInfo.Group);
				}
				else
				{
					comboBox = new ApplianceGroupComboBox(maker, SelectionInfo.Group);
				}
				// The current equipment type name is reselected when the new list holds it;
				// otherwise the combo's own first entry stays selected.
				if (CurrentMakerTitle == CurrentMakerTitle)
				{
					var selectedItem = comboBox.List.FirstOrDefault(item => item == CurrentEqTypeName);
					comboBox.SelectedItem = selectedItem ?? comboBox.SelectedItem;
				}
				EqTypeNameComboBox = comboBox;
			}
			public virtual void Update()
			{
			}
			#endregion
		}

		/// <summary>
		/// Outdoor row: its edits cascade to the indoor rows that belong to the same outdoor
		/// selection info.
		/// </summary>
		public class OutdoorAcMakerChangeItem : AcMakerChangeItem
		{
			#region コンストラクタ
			public OutdoorAcMakerChangeItem( Project project, ApplianceSelectionInfo selectionInfo, bool isMakerVisible )
				: base( project, selectionInfo, isMakerVisible )
			{
				this.project = project;

				// The candidate list built from the original catalog and group is normalized and
				// placed in SelectionInfoComboBox only so SetCurrentSelectionInfoComboBox can
				// borrow its trimmed label. NewEqTypeName still returns the current type name at
				// this point. The new combo is then reset to the current one.
				var selectionInfoComboBox = new OutdoorSelectionInfoComboBox(selectionInfo.MakerCatalog, selectionInfo.Group);

				if (selectionInfoComboBox.List.Count > 0)
				{
					OutdoorSelectionInfoComboBox.NormalizeComboBoxList(selectionInfoComboBox.List, NewEqTypeName);
				}

				SelectionInfoComboBox = selectionInfoComboBox;

				SetCurrentSelectionInfoComboBox(selectionInfo);
				SelectionInfoComboBox = CurrentSelectionInfoComboBox;

			}
			#endregion

			#region プロパティ
			public override string CurrentClassification { get { return "室外機"; } }
			[GridUndeleteValue]
			[GridComboBoxCloseConfirm]
			public override string NewMakerTitle
			{
				get { return base.NewMakerTitle; }
				set
				{
					// The same maker title is pushed to every indoor row, and the indoor base
					// setter rebuilds their type lists from it.
					try
					{
						base.NewMakerTitle = value;
						foreach (var indoor in IndoorAcMakerChangeItemList)
						{
							indoor.NewMakerTitle = value;
						}
					}
					catch
					{ }

				}
			}

			[GridUndeleteValue]
			[GridComboBoxCloseConfirm]
			public override string NewEqTypeName
			{
				get { return base.NewEqTypeName; }
				set
				{
					// Finds the appliance group for the chosen type, then its catalog by
					// CatalogUid (Guid.Empty when no group matched). It then rebuilds this row's
					// selection list and gives each indoor row the same type plus a list filtered
					// by the outdoor group now selected.
					base.NewEqTypeName = value;
					var appGroup = GetSelectedApplianceGroup(MakerComboBox.SelectedItem.Maker, EqTypeNameComboBox.SelectedItem);
					var catalogUid = Guid.Empty;
					if (appGroup != null)
					{
						catalogUid = appGroup.CatalogUid;
					}
					var catalog = makerCatalogs.TryItem(catalogUid);
					SetSelectionInfoComboBox(catalog, appGroup);
					var outdoorAppGroup = SelectionInfoComboBox.SelectedItem?.Value?.Group;
					foreach (var indoor in IndoorAcMakerChangeItemList)
					{
						indoor.NewEqTypeName = value;
						indoor.SetSelectionInfoComboBox(catalog, outdoorAppGroup);
					}
				}
			}

			[GridUndeleteValue]
			[GridComboBoxCloseConfirm]
			public override string NewSelectionInfo
			{
				get { return base.NewSelectionInfo; }
				set
				{
					// Re-filters every indoor row to the indoor groups that combine with the newly
					// picked outdoor group.
					base.NewSelectionInfo = value;
					var outdoorAppInfo = SelectionInfoComboBox.SelectedItem.Value;
					foreach (var indoor in IndoorAcMakerChangeItemList)
					{
						indoor.SetSelectionInfoComboBox(outdoorAppInfo.MakerCatalog, outdoorAppInfo.Group);
					}
				}
			}

			/// <summary>
			/// Built once on first read. Gathers the AC selection infos of zone appliances whose
			/// system uses this outdoor info. Without a master catalog, each info gives a row in
			/// gathered order. Otherwise, infos matching the entity's combinations for this outdoor
			/// group come first in combination order, then the rest: infos keyed I1, I2, I3 with
			/// combinations I2, I1 give rows I2, I1, I3.
			/// </summary>
			public IList<IndoorAcMakerChangeItem> IndoorAcMakerChangeItemList
			{
				get
				{
					if (indoorAcMakerChangeItemList == null)
					{
						indoorAcMakerChangeItemList = new List<IndoorAcMakerChangeItem>();

						// プロジェクト内の室内機を取得
						var zoneApps = project.ApplianceContainer.ZoneApps
							.Where(item => item.System != null && item.System.OutdoorSelectionInfoUid == SelectionInfo.Uid);
						List<ApplianceSelectionInfo> indoorApsInfos = new List<ApplianceSelectionInfo>();
						foreach (var zoneApp in zoneApps)
						{
							indoorApsInfos.AddRange(zoneApp.Infos.Where(item => item.IsAcAppliance).Select(item => item.SelectionInfo));
						}
						// Distinct drops infos that compare equal, so rooms sharing one selection
						// info give a single row.
						indoorApsInfos = indoorApsInfos.Distinct().ToList();
						// マスタに該当する室内機がない場合
						if (SelectionInfo.MakerCatalog == null)
						{
							// 手動か設計図でプロジェクトから持ってくる
							foreach (var indoor in indoorApsInfos)
							{
								var acItem = new IndoorAcMakerChangeItem(project, indoor, SelectionInfo);
								indoorAcMakerChangeItemList.Add(acItem);
							}
						}
						else
						{
							// マスタから持ってくる
							var makerEntity = SelectionInfo.MakerCatalog.Entity;

							if (makerEntity != null)
							{
								var acGroupCombinations = makerEntity.AcGroupCombinations.Where(item => item.OutdoorGroupKey == SelectionInfo.Group.Key);

								foreach (var acGroupCombination in acGroupCombinations)
								{
									// Only the first info per indoor group key is taken here; any
									// others with that key are added by the loop below, which
									// matches by Uid.
									var indoorApsGroup = indoorApsInfos.Where(item => item.Group.Key == acGroupCombination.IndoorGroupKey).FirstOrDefault();
									if (indoorApsGroup != null)
									{
										var acItem = new IndoorAcMakerChangeItem(project, indoorApsGroup, SelectionInfo);
										indoorAcMakerChangeItemList.Add(acItem);
									}
								}
							}
							foreach (var indoor in indoorApsInfos)
							{
								if (!indoorAcMakerChangeItemList.Any(item => item.SelectionInfo.Uid == indoor.Uid))
								{
									var acItem = new IndoorAcMakerChangeItem(project, indoor, SelectionInfo);
									indoorAcMakerChangeItemList.Add(acItem);
								}
							}
						}
					}
					return indoorAcMakerChangeItemList;
				}
			}

			/// <summary>
			/// For maker data, takes the groups of the catalog whose EqTypeName matches, then, when
			/// the current group is multi or package, the first group of that same kind. That
			/// result is null if the catalog has none. For other makers, returns the first group
			/// across entities whose GroupName1 equals the name.
			/// </summary>
			private ApplianceGroup GetSelectedApplianceGroup(ApplianceMaker maker, string eqTypeName)
			{
				var appGroups = makerEntities.SelectMany(item => item.ApplianceGroups);

				ApplianceGroup appGroup;
				if (maker.IsMakerData)
				{
					var catalog = makerCatalogs.FirstOrDefault(item => item.EqTypeName == eqTypeName);
					appGroups = appGroups.Where(item => item.CatalogUid == catalog?.Uid);
					appGroup = appGroups.FirstOrDefault();
					if (ApplianceGroup.IsMultiType(SelectionInfo.Group.EqCategoryCode))
					{
						appGroup = appGroups.FirstOrDefault(item => ApplianceGroup.IsMultiType(item.EqCategoryCode));
					}
					else if (ApplianceGroup.IsPackageType(SelectionInfo.Group.EqCategoryCode))
					{
						appGroup = appGroups.FirstOrDefault(item => ApplianceGroup.IsPackageType(item.EqCategoryCode));
					}
					return appGroup;
				}
				appGroup = appGroups.FirstOrDefault(item => item.GroupName1 == eqTypeName);
				return appGroup;
			}

			/// <summary>
			/// Rebuilds and normalizes the outdoor list, then picks the entry with appGroup's key.
			/// If the type name is unchanged, it picks the entry labelled like the current
			/// selection instead. It falls back to the first entry.
			/// </summary>
			public void SetSelectionInfoComboBox(ApplianceMakerCatalog catalog, ApplianceGroup appGroup)
			{
				var comboBox = new OutdoorSelectionInfoComboBox(catalog, appGroup);

				OutdoorSelectionInfoComboBox.NormalizeComboBoxList(comboBox.List, NewEqTypeName);
				var selectedItem = comboBox.List.FirstOrDefault(item => item.Value.Group.Key == appGroup.Key);

				if (CurrentEqTypeName == NewEqTypeName)
				{
					selectedItem = comboBox.List.FirstOrDefault(item => item.Name == CurrentSelectioninfo);
				}
				comboBox.SelectedItem = selectedItem ?? comboBox.List.FirstOrDefault();
				SelectionInfoComboBox = comboBox;
			}

			#endregion

			readonly Project project;
			IList<IndoorAcMakerChangeItem> indoorAcMakerChangeItemList;
		}

		/// <summary>
		/// Indoor row: the maker title is never shown, and its lists follow the outdoor row's
		/// choices.
		/// </summary>
		public class IndoorAcMakerChangeItem : AcMakerChangeItem
		{
			#region コンストラクタ
			public IndoorAcMakerChangeItem( Project project, ApplianceSelectionInfo indoorSelectionInfo, ApplianceSelectionInfo outdoorSelectionInfo )
				: base( project, indoorSelectionInfo, false )
			{
				if (indoorSelectionInfo.Maker != null)
				{
					// With a maker, the candidates are the indoor groups combined with the outdoor
					// group in the indoor info's catalog. They are normalized so the current label
					// below can reuse their trimmed name.
					var selectionInfoComboBox = new IndoorSelectionInfoComboBox(indoorSelectionInfo.MakerCatalog, outdoorSelectionInfo.Group);
					if (selectionInfoComboBox.List.Count > 0)
					{
						OutdoorSelectionInfoComboBox.NormalizeComboBoxList(selectionInfoComboBox.List, NewEqTypeName);
					}
					SelectionInfoComboBox = selectionInfoComboBox;
				}
				SetCurrentSelectionInfoComboBox(indoorSelectionInfo);
				SelectionInfoComboBox = CurrentSelectionInfoComboBox;
			}
			#endregion
			#region プロパティ

			public override string CurrentClassification { get { return "室内機"; } }
			#endregion

			#region パブリックメソッド
			/// <summary>
			/// The default pick is the entry with the same AcIndoorLocationType. An unchanged type
			/// name keeps the current label instead. For a multi outdoor group, the previously
			/// selected label wins over both. Falls back to the first entry.
			/// </summary>
			public void SetSelectionInfoComboBox( ApplianceMakerCatalog catalog, ApplianceGroup outdoorAppGroup )
			{
				var comboBox = new IndoorSelectionInfoComboBox( catalog, outdoorAppGroup);

				OutdoorSelectionInfoComboBox.NormalizeComboBoxList(comboBox.List, NewEqTypeName);
				var selectedItem = comboBox.List.FirstOrDefault(item => item.Value.Group.AcIndoorLocationType == SelectionInfo.Group.AcIndoorLocationType);
				if (CurrentEqTypeName == NewEqTypeName)
				{
					// 室外機の機器名称が変わらなかった場合、室内機の選択機器も切り替わらないように変更
					selectedItem = comboBox.List.FirstOrDefault(item => item.Name == CurrentSelectioninfo);
				}
				if (outdoorAppGroup != null && ApplianceGroup.IsMultiType(outdoorAppGroup.EqCategoryCode))
				{
					// マルチエアコンの場合、リストのみ設定する
					var oldSelectedItem = SelectionInfoComboBox.SelectedItem;
					selectedItem = comboBox.List.FirstOrDefault(item => item.Name == oldSelectedItem?.Name);
				}

				comboBox.SelectedItem = selectedItem ?? comboBox.List.FirstOrDefault();
				SelectionInfoComboBox = comboBox;
			}
			#endregion

		}
		#endregion

		#region リストアイテム

		/// <summary>
		/// Combo contract: List, SelectedItem, and Update, which clears the cached list where one
		/// is built lazily and does nothing elsewhere.
		/// </summary>
		public interface IComboBox<T>
		{
			IList<T> List { get; }

			T SelectedItem { get; set; }

			void Update();
		}

		public class GenericComboBox<T> : IComboBox<T>
		{
			public IList<T> List { get; } = new List<T>();

			public T SelectedItem { get; set; }

			public void Update()
			{
			}
		}

		/// <summary>
		/// Maker choices, built once: the 変更なし entry with a null Maker comes first. It is followed
		/// by master makers that are maker data with a latest catalog holding AC appliances, or
		/// whose StabroNumber equals the building's.
		/// </summary>
		public class ApplianceMakerComboBox : IComboBox<ApplianceMakerEx>
		{
			#region フィールド
			public ApplianceMakerComboBox(Project project)
			{
				this.project = project;
			}
			IList<ApplianceMakerEx> comboBoxList;
			readonly Project project;
			#endregion

			#region プロパティ
			public IList<ApplianceMakerEx> List
			{
				get
				{
					if (comboBoxList == null)
					{
						comboBoxList = new List<ApplianceMakerEx>();
						var tmpItem = new ApplianceMakerEx(null, "変更なし");
						comboBoxList.Add(tmpItem);
						foreach (var maker in MasterData.Current.EqData.MakerContainer.Items)
						{
							if (maker.IsMakerData && maker.Catalogs.Any(item => item.IsLatest && item.AcApplianceExists))
							{
								tmpItem = new ApplianceMakerEx(maker);
								comboBoxList.Add(tmpItem);
							}
							else if (maker.StabroNumber == (int)project.BuildingInfo.StabroNumber)
							{
								// 一般データのSTABROと同じメーカーが存在する場合、そのメーカーに変更できる
								tmpItem = new ApplianceMakerEx(maker);
								comboBoxList.Add(tmpItem);
							}
						}
					}
					
					return comboBoxList;
				}
			}
			public ApplianceMakerEx SelectedItem { get; set; }
			#endregion

			public void Update()
			{
			}
		}

		/// <summary>
		/// Name is the maker's Title, or the given name when the maker is null.
		/// </summary>
		public class ApplianceMakerEx
		{
			public ApplianceMakerEx(ApplianceMaker maker, string name = null)
			{
				Maker = maker;
				Name = (maker != null) ? maker.Title : name;
			}
			public ApplianceMaker Maker { get; }
			public string Name { get; }

			public override string ToString()
			{
				return Name;
			}
		}

		/// <summary>
		/// Lists distinct GroupName1 values of outdoor AC groups in the maker's latest catalogs,
		/// restricted to the current group's multi or package kind.
		/// </summary>
		public class ApplianceGroupComboBox : IComboBox<string>
		{
			#region フィールド

			public ApplianceGroupComboBox( ApplianceMaker maker, ApplianceGroup group )
			{
				currentGroup = group;
				var catalogs = maker.GetLatestCatalogCollection().Where(item=>item.AcApplianceExists);
				makerEntities = new UidCollection<ApplianceMakerEntity>();
				makerEntities.AddRange(
					new HashSet<ApplianceMakerEntity>(
						catalogs.Where( item => item.Entity != null )
						.Select( item => item.Entity ) )
					);
				// Reading List here builds the cache and selects its first name.
				SelectedItem = List.FirstOrDefault();
			}

			IList<string> comboBoxList;
			readonly ApplianceGroup currentGroup;
			readonly UidCollection<ApplianceMakerEntity> makerEntities;
			#endregion

			#region プロパティ
			public IList<string> List
			{
				get
				{
					if (comboBoxList == null)
					{
						var appGroups = makerEntities.SelectMany(entity => entity.ApplianceGroups)
							.Where( group => ApplianceGroup.IsAcOutdoorAppliance( group.EqCategoryCode ) );

						if (ApplianceGroup.IsMultiType(currentGroup.EqCategoryCode))
							appGroups = appGroups.Where(item => ApplianceGroup.IsMultiType(item.EqCategoryCode));
						else if (ApplianceGroup.IsPackageType(currentGroup.EqCategoryCode))
							appGroups = appGroups.Where(item => ApplianceGroup.IsPackageType(item.EqCategoryCode));

						// Keeps the first group per GroupName1 in source order: names A, B, A give
						// A, B.
						var allGroups = appGroups.GroupBy(item => item.GroupName1).Select(item => item.FirstOrDefault()).Where(item => item != null);

						Collection<ApplianceGroup> groupCollection = new Collection<ApplianceGroup>();
						foreach (var group in allGroups)
						{
							groupCollection.Add( group );
						}

						comboBoxList = groupCollection.Select( group => group.GroupName1 ).ToList();
					}
					return comboBoxList;
				}
			}
			public string SelectedItem { get; set; }
			#endregion

			/// <summary>
			/// Clearing the cache makes the next List read rebuild from the stored entities.
			/// </summary>
			public void Update()
			{
				comboBoxList = null;
			}
		}

		/// <summary>
		/// Lists the EqTypeName of each latest AC catalog that owns at least one outdoor group of
		/// the current group's kind, excluding the dummy outdoor group key, in catalog order.
		/// </summary>
		public class MakerCatalogComboBox : IComboBox<string>
		{
			#region フィールド

			public MakerCatalogComboBox( ApplianceMaker maker, ApplianceGroup group )
			{
				selectedMaker = maker;
				currentGroup = group;

				SelectedItem = List.FirstOrDefault();
			}
			IList<string> comboBoxList;
			readonly ApplianceMaker selectedMaker;
			readonly ApplianceGroup currentGroup;
			#endregion

			#region プロパティ
			public IList<string> List
			{
				get
				{
					if (comboBoxList == null)
					{
						comboBoxList = new List<string>();
						var catalogs = selectedMaker.GetLatestCatalogCollection().Where(item=>item.AcApplianceExists);
						var makerEntities = new UidCollection<ApplianceMakerEntity>();
						makerEntities.AddRange(
							new HashSet<ApplianceMakerEntity>(
								catalogs.Where( item => item.Entity != null )
								.Select( item => item.Entity ) )
							);
						var appGroups = makerEntities.SelectMany( entity => entity.ApplianceGroups )
							.Where( group => ApplianceGroup.IsAcOutdoorAppliance( group.EqCategoryCode ) && group.Key != ModelConstants.DummyOutdoorGroupKey );

						if (ApplianceGroup.IsMultiType(currentGroup.EqCategoryCode))
							appGroups = appGroups.Where(item => ApplianceGroup.IsMultiType(item.EqCategoryCode));
						else if (ApplianceGroup.IsPackageType(currentGroup.EqCategoryCode))
							appGroups = appGroups.Where(item => ApplianceGroup.IsPackageType(item.EqCategoryCode));

						foreach (var catalog in catalogs)
						{
							if (appGroups.Any(group => group.CatalogUid == catalog.Uid))
							{
								comboBoxList.Add(catalog.EqTypeName);
							}
						}

					}

					return comboBoxList;
				}
			}
			public string SelectedItem { get; set; }
			#endregion

			public void Update()
			{
				comboBoxList = null;
			}
		}

		/// <summary>
		/// Outdoor selection candidates are groups of the catalog's entity that belong to this
		/// catalog, are outdoor, and match the given group in multi-ness, sorted by
		/// SortOutdoorGroup. For non-maker-data makers, only those sharing the given GroupName1 are
		/// kept. Without a catalog or entity, the list is empty and SelectedItem is null.
		/// </summary>
		public class OutdoorSelectionInfoComboBox : IComboBox<NameValuePair<ApplianceSelectionInfo>>
		{
			#region フィールド
			public OutdoorSelectionInfoComboBox( ApplianceMakerCatalog catalog, ApplianceGroup group )
			{
				selectedCatalog = catalog;
				if (selectedCatalog != null && catalog.Entity != null)
				{
					var appGroups = catalog.Entity
					.ApplianceGroups.Where(item => item.CatalogUid == catalog.Uid
					&& ApplianceGroup.IsAcOutdoorAppliance(item.EqCategoryCode)
					&& ApplianceGroup.IsMultiType(item.EqCategoryCode) == ApplianceGroup.IsMultiType(group.EqCategoryCode)
					);

					// グループの階層が正常に作れているので、Listが出てくる
					var sortOutDoor = new SortOutdoorGroup();
					var sortedKey = sortOutDoor.GetOutdoorSortGroupKey(appGroups);
					var appGroupsList = sortedKey.Select(key => catalog.Entity?.ApplianceGroups.TryItem(key));

					if (!catalog.Maker.IsMakerData)
						appGroupsList = appGroupsList.Where(item => item.GroupName1 == group.GroupName1);

					// The stored query is enumerated when List is first read.
					this.appGroups = appGroupsList;
				}

				SelectedItem = List.FirstOrDefault();
			}

			IList<NameValuePair<ApplianceSelectionInfo>> comboBoxList;
			readonly ApplianceMakerCatalog selectedCatalog;
			readonly IEnumerable<ApplianceGroup> appGroups;

			#endregion

			#region プロパティ
			public IList<NameValuePair<ApplianceSelectionInfo>> List
			{
				get
				{
					if (comboBoxList == null )
					{
						List<NameValuePair<ApplianceSelectionInfo>> tmpItemList = new List<NameValuePair<ApplianceSelectionInfo>>();
						if (appGroups != null)
						{

							// Each candidate is a new selection info created for the catalog and
							// group key, labelled by its ToString until NormalizeComboBoxList
							// renames it.
							var tmpSelectionInfoList = appGroups.Select( group => ApplianceSelectionInfo.CreateItem( selectedCatalog, group.Key ) ).ToList();
							foreach (var tmpSelectionInfo in tmpSelectionInfoList)
							{
								tmpItemList.Add( new NameValuePair<ApplianceSelectionInfo>( tmpSelectionInfo.ToString(), tmpSelectionInfo ) );
							}
						}
						comboBoxList = tmpItemList;
					}
					return comboBoxList;

				}
			}
			public NameValuePair<ApplianceSelectionInfo> SelectedItem { get; set; }
			#endregion

			public void Update()
			{
				comboBoxList = null;
			}

			// グループにある１番目より左にある半角スペースを除去できる関数
			public static int GetGroupNameIndex( IEnumerable<string[]> groupNames, string eqTypeName )
			{
				int index = 0;
				var firstItem = groupNames.FirstOrDefault();
				if ( firstItem.Length == 0)
				{
					return index;
				}
				var maxLength = firstItem.Length - 1;

				// 最大以降はスキップ
				for (int i = 0; i < firstItem.Length; i++)
				{
					if( i > 0 && !groupNames.Any( item => !string.IsNullOrWhiteSpace( item[i] ) ) )
					{
						maxLength = i;
						break;
					}
				}
				index = maxLength;
				// 半角よるスペースの除去
				for (int i = 0; i < maxLength+1; i++)
				{
					if (i > 0 && groupNames.Any( item => string.IsNullOrWhiteSpace( item[i] ) ) )
					{
						index = i - 1;
						break;
					}

					var tmpGroup = groupNames.GroupBy( item => item[i] );
					if( tmpGroup.Count() > 1 &&
						tmpGroup.FirstOrDefault().Key != eqTypeName)
					{
						index = i;
						break;
					}
				}
				return index;
			}
			/// <summary>
			/// Renames every entry in place by joining its non-blank GroupNames from the computed
			/// index onward; an empty list is left as is. Continuing the example, the labels become
			/// a and b.
			/// </summary>
			public static void NormalizeComboBoxList( IList<NameValuePair<ApplianceSelectionInfo>> list, string eqTypeName )
			{
				var selectionInfo = list.FirstOrDefault();
				if( selectionInfo == null)
				{
					return;
				}
				var group = selectionInfo.Value.Group;
				var groupNames = list.Select( item => item.Value.Group.GroupNames );
				var groupNamesIndex = GetGroupNameIndex( groupNames, eqTypeName );

				foreach( var item in list )
				{
					string name = "";
					for (int i = groupNamesIndex; i < group.GroupNames.Length; i++)
					{
						var tmpName = item.Value.Group.GroupNames[i];
						if ( !string.IsNullOrWhiteSpace(tmpName) )
						{
							name = name + tmpName;
						}
					}
					item.Name = name;

				}
			}


		}

		/// <summary>
		/// Indoor candidates are groups whose keys pair with the outdoor group's key in the
		/// entity's AcGroupCombinations, in combination order, skipping keys with no group. The
		/// list is empty without a catalog or entity.
		/// </summary>
		public class IndoorSelectionInfoComboBox : IComboBox<NameValuePair<ApplianceSelectionInfo>>
		{
			#region フィールド
			public IndoorSelectionInfoComboBox( ApplianceMakerCatalog catalog, ApplianceGroup outdoorAppGroup)
			{
				selectedCatalog = catalog;

				if(selectedCatalog != null )
				{ 
					var entity = catalog.Entity;
					if( entity != null )
					{
						// 室外機から室内機の画面コードを集めてグループに変更
						var acGroupCombinations = entity.AcGroupCombinations.Where(item => item.OutdoorGroupKey == outdoorAppGroup.Key);
						var keys = acGroupCombinations.Select(item => item.IndoorGroupKey);
						var appGroups = keys.Select( key => entity.ApplianceGroups.TryItem( key ) ).Where( item => item != null );
						
						this.appGroups = appGroups;
					}
				}
				SelectedItem = List.FirstOrDefault();
			}
			IList<NameValuePair<ApplianceSelectionInfo>> comboBoxList;
			readonly ApplianceMakerCatalog selectedCatalog;
			readonly IEnumerable<ApplianceGroup> appGroups;
			#endregion

			#region プロパティ
			public IList<NameValuePair<ApplianceSelectionInfo>> List
			{
				get
				{
					if (comboBoxList == null)
					{
						// 現状では室内機の場合、正常に選択できるものが、Listする
						List<NameValuePair<ApplianceSelectionInfo>> tmpItemList = new List<NameValuePair<ApplianceSelectionInfo>>();
						if (appGroups != null)
						{
							var tmpSelectionInfoList = appGroups.Select( group => ApplianceSelectionInfo.CreateItem( selectedCatalog, group.Key ) ).ToList();
							foreach (var tmpSelectionInfo in tmpSelectionInfoList)
							{
								tmpItemList.Add( new NameValuePair<ApplianceSelectionInfo>( tmpSelectionInfo.ToString(), tmpSelectionInfo ) );
							}
						}
						comboBoxList = tmpItemList;
					}
					return comboBoxList;
				}
			}
			public NameValuePair<ApplianceSelectionInfo> SelectedItem { get; set; }
			#endregion

			#region パブリックメソッド

			public void Update()
			{
				comboBoxList = null;
			}
			#endregion

		}
		#endregion

		/// <summary>
		/// Lock and visibility rules per cell; IsLocked returns true to lock and null otherwise,
		/// never false.
		/// </summary>
		public class AcMakerChangeGridCellView : ICellView
		{
			public System.Nullable<bool> IsLocked( int row, int col )
			{
				var vmItem = viewModelGrid.GetRowItem( row );
				if( vmItem == null ) return null;

				// 選択なしの行について、システム名や機器種類を固定する
				if( vmItem.MakerComboBox.SelectedItem.Maker == null )
				{
					if( col == (int) AcMakerChangeGrid.AcMakerCols.変更後の機器システム名 ||
						col == (int) AcMakerChangeGrid.AcMakerCols.変更後の機器種類 )
					{
						return true;
					}
				}

				// メーカー、システム名称、機器種類のList変更状態を室内機・室外機で切り替え
				if( col == (int) AcMakerChangeGrid.AcMakerCols.変更後のメーカー ||
					col == (int) AcMakerChangeGrid.AcMakerCols.変更後の機器システム名 )
				{
					// 室外機は変更可能
					if( ApplianceGroup.IsAcOutdoorAppliance( vmItem.SelectionInfo.Group.EqCategoryCode ) )
					{
						return null;
					}
					// 上記以外は室内機
					else if( ApplianceGroup.IsAcIndoorAppliance( vmItem.SelectionInfo.Group.EqCategoryCode ) )
					{
						// Indoor rows get these values from their outdoor row's setters.
						return true;
					}
				}
				return null;
			}

			// 指定行・列のセルの値を表示するか
			public bool IsValueVisible( int row, int col )
			{
				// Rows missing from the grid show nothing. The current maker follows
				// IsMakerVisible. Current system name, new maker, new system name and catalog date
				// are shown only for outdoor rows, and any other column is shown.
				var vmItem = viewModelGrid.GetRowItem( row );
				if( vmItem == null ) return false;

				if( col == (int) AcMakerChangeGrid.AcMakerCols.現在のメーカー )
				{
					return vmItem.IsMakerVisible;
				}

				switch( (AcMakerChangeGrid.AcMakerCols) col )
				{
				case AcMakerChangeGrid.AcMakerCols.現在の機器システム名:
				case AcMakerChangeGrid.AcMakerCols.変更後のメーカー:
				case AcMakerChangeGrid.AcMakerCols.変更後の機器システム名:
					return ApplianceGroup.IsAcOutdoorAppliance( vmItem.SelectionInfo.Group.EqCategoryCode );
				default:
					break;
				}
				return ( col == (int) AcMakerChangeGrid.AcMakerCols.現在のカタログ年月 ) ? ApplianceGroup.IsAcOutdoorAppliance( vmItem.SelectionInfo.Group.EqCategoryCode ) : true;
			}

			public AcMakerChangeGridCellView(AcMakerChangeGrid viewModelGrid)
			{
				this.viewModelGrid = viewModelGrid;
			}
			#region フィールド
			readonly AcMakerChangeGrid viewModelGrid;
			#endregion


		}

		#region メソッド
		private void OkExecute()
		{
			var changeItems = GetAcMakerChangeItem();
			// Confirmation is asked only when some row has a maker chosen. The message switches to
			// the manual-input warning when any such row's SelectionInfo equals that of a
			// direct-input appliance info.
			if (changeItems.Any())
			{
				string message = "メーカーを変更しますか?";
				// 手動入力された機器
				var manualAppInfos = Project.ApplianceContainer.AppInfos.Where( appInfo => appInfo.SelectionInfo != null && appInfo.IsDirectInput );

				foreach( var selectionInfo in changeItems.Select( item => item.SelectionInfo ) )
				{
					if( manualAppInfos.Any( info => info.SelectionInfo.Equals( selectionInfo ) ) )
					{
						message = "選定対象が「手動」で入力した機器があります。\nメーカーを変更しますか?";
						break;
					}
				}

				var result = ShowMessage( message, "機器メーカー変更" );
				if( result != MessageBoxResult.Yes )
				{
					return;
				}
			}


			var record = Project.DoRecordServer.BeginRecord("空調機器選定: 入力機器のメーカー変更");

			// Only outdoor rows drive the update; indoor rows are reached through their outdoor
			// row's IndoorAcMakerChangeItemList.
			var outdoorAcMakerChangeItems = changeItems.Where(item => item is OutdoorAcMakerChangeItem)
				.Select(item => item as OutdoorAcMakerChangeItem);

			foreach (var outdoorItem in outdoorAcMakerChangeItems)
			{
				var oldOutdoorSelectionInfo = outdoorItem.SelectionInfo;
				// Both lists are snapshotted with ToList before the loops change
				// OutdoorSelectionInfo and IsApplianceSelection, which these filters test. Only
				// systems and rooms not yet flagged as appliance-selected are changed.
				var systems = Project.AcContainer.Systems.Where(system => system.OutdoorSelectionInfoUid == oldOutdoorSelectionInfo.Uid && system.IsApplianceSelection == false).ToList();
				var roomApps = Project.ApplianceContainer.ZoneApps.Where(item => item.System != null && item.System.OutdoorSelectionInfoUid == oldOutdoorSelectionInfo.Uid && item.System.IsApplianceSelection == false).ToList();

				// 室外機の処理

				foreach (var system in systems)
				{
					// 履歴に保存するための処理
					Guid uid = system.Uid;

					// Added appliances are left in place. The others are saved as previous infos
					// under the system's uid, with recording paused around the save, and then
					// removed.
					var appInfos = system.OutdoorApplianceInfoList.Where(info => info.IsAddedAppliance == false).ToList();

					Project.Current.DoRecordServer.PauseRecord();
					Project.Current.ApplianceContainer.SaveOldApplianceInfoToPrevAppInfos(appInfos, uid);
					Project.Current.DoRecordServer.ResumeRecord();

					system.RemoveOutdoorApplianceInfoList(appInfos);
					Project.ApplianceContainer.RemoveApplianceInfos(appInfos);
					// The new outdoor selection info is registered in the container and the
					// returned instance is assigned. Flagging IsApplianceSelection excludes the
					// system from the filters above.
					var selectionInfo = Project.ApplianceContainer.AddSelectionInfo(outdoorItem.SelectionInfoComboBox.SelectedItem.Value);
					system.OutdoorSelectionInfo = selectionInfo;
					system.IsApplianceSelection = true;
				}

				// Uids of appliance infos present before any indoor removal. Old indoor infos are
				// kept for saving only if their uid is in this list, and in this list's order.
				var latestUids = Project.ApplianceContainer.AppInfos.Select(item => item.Uid).ToList();
				foreach (var roomApp in roomApps)
				{
					// 室内機の処理
					List<ApplianceInfo> tmpAppInfos = new List<ApplianceInfo>();
					bool isRoomUpdate = false;

					foreach (var correspondingIndoorItem in outdoorItem.IndoorAcMakerChangeItemList)
					{
						var oldIndoorSelectionInfo = correspondingIndoorItem.SelectionInfo;
						if (oldIndoorSelectionInfo != null)
						{
							// Matches non-added AC room infos of the old indoor selection. Each
							// match has its appliance info removed and gets a new selection info,
							// added from the indoor row's combo.
							var roomInfos = roomApp.Infos.Where(info => info.IsAcAddedAppliance == false && info.SelectionInfoUid == oldIndoorSelectionInfo.Uid);
							tmpAppInfos.AddRange(roomInfos.ToList().Select(roomAppsInfo => roomAppsInfo.ApplianceInfo).ToList());

							foreach (var roomInfo in roomInfos)
							{
								isRoomUpdate = true;
								Project.ApplianceContainer.RemoveAppInfo(roomInfo.ApplianceInfoUid);
								var indoorSelectionInfo = Project.ApplianceContainer.AddSelectionInfo(correspondingIndoorItem.SelectionInfoComboBox.SelectedItem.Value);
								roomInfo.SelectionInfo = indoorSelectionInfo;
							}
						}
					}
					// A room is flagged only when at least one of its infos changed.
					if (isRoomUpdate) roomApp.IsAcApplianceSelection = true;

					List<ApplianceInfo> oldAppInfos = new List<ApplianceInfo>();
					foreach (var latestUid in latestUids)
					{
						for (int i = 0; i < tmpAppInfos.Count; i++)
						{
							if (tmpAppInfos[i].Uid == latestUid)
							{
								oldAppInfos.Add(tmpAppInfos[i]);
							}
						}
					}
					// 変更前の室内機の機器情報を過去情報として登録
					Project.Current.DoRecordServer.PauseRecord();
					Project.Current.ApplianceContainer.SaveOldApplianceInfoToPrevAppInfos(oldAppInfos, roomApp.Uid);
					Project.Current.DoRecordServer.ResumeRecord();

				}
			}
			// Project.Update runs before EndRecord closes the record begun above; the main view's
			// binding is then reset and the dialog closed.
			Project.Update();

			Project.DoRecordServer.EndRecord(record);

			WorkViewLogic.ResetMainViewBind();
			this.EnterCloseView();
		}
		private IEnumerable<AcMakerChangeItem> GetAcMakerChangeItem()
		{
			// Rows whose maker combo is not 変更なし, as a deferred query over the cached rows that is
			// re-evaluated on each call.
			return MakerChangeGrid.RowItems.Where(item => item.MakerComboBox.SelectedItem.Maker != null);
		}

		// メッセージボックス
		private MessageBoxResult ShowMessage( string message, string caption )
		{
			// The Yes/No choice comes back as the Messenger's result.
			var result = Messenger.Send( new MessengerMessage( message, caption, MessageBoxButton.YesNo,
				MessageBoxImage.Exclamation ) );
			return result;
		}

		private bool OkCanExecute()
		{
			// OK needs at least one row with a maker chosen.
			var changeItems = GetAcMakerChangeItem();
			if (!changeItems.Any())
				return false;

			// 外換のコンボボックスがすべて埋まっているかを確認
			if (changeItems.Any( item => item.NewSelectionInfo == null ))
				return false;

			return true;

		}
		#endregion

		#region ソートのヘルパ

		/// <summary>
		/// Orders outdoor group keys so that groups sharing leading names stay together. Each
		/// instance serves both as the sorter and as one group's sort record.
		/// </summary>
		public class SortOutdoorGroup
		{
			public SortOutdoorGroup()
			{
				Group1 = new Group();
				Group2 = new Group();
				Group3 = new Group();
				Group4 = new Group();
				Group5 = new Group();
			}
			/// <summary>
			/// Index is the name's position among the distinct names at that level; GroupName is
			/// the name compared.
			/// </summary>
			public class Group
			{
				public int Index { get; set; }
				public string GroupName { get; set; }

			}
			public string GroupKey { get; set; }
			public Group Group1 { get; set; }
			public Group Group2 { get; set; }
			public Group Group3 { get; set; }
			public Group Group4 { get; set; }
			public Group Group5 { get; set; }

			/// <summary>
			/// At each level, a group reuses the index of an earlier group with the same names up
			/// to that level, or else takes the next counter value. Levels after the first null
			/// name stay 0. Groups (A,x), (B,y), (A,z) get indexes (0,0), (1,1), (0,2) and sort as
			/// (A,x), (A,z), (B,y).
			/// </summary>
			public IEnumerable<string> GetOutdoorSortGroupKey( IEnumerable<ApplianceGroup> applianceGroups )
			{
				List<SortOutdoorGroup> sortItemList = new List<SortOutdoorGroup>();
				// One running counter per name level.
				int[] numArray = new int[5];
				foreach (var applianceGroup in applianceGroups)
				{
					var sortItem = new SortOutdoorGroup();
					sortItem.GroupKey = applianceGroup.Key;

					if (applianceGroup.GroupName1 != null)
					{
						var firstitem = sortItemList.Where( item => item.Group1 != null && item.Group1.GroupName == applianceGroup.GroupName1 ).FirstOrDefault();
						if (firstitem == null)
						{
							sortItem.Group1.Index = numArray[0]++;
						}
						else
						{
							sortItem.Group1.Index = firstitem.Group1.Index;
						}
						sortItem.Group1.GroupName = applianceGroup.GroupName1;
					}
					else
					{
						// Groups without GroupName1 are dropped and never returned.
						continue;
					}
					if (applianceGroup.GroupName2 == null)
					{
						sortItemList.Add( sortItem );
						continue;
					}
					var secondItem = sortItemList.Where( item => item.Group2 != null && item.Group1.GroupName == applianceGroup.GroupName1 && item.Group2.GroupName == applianceGroup.GroupName2 ).FirstOrDefault();
					if (secondItem == null)
					{
						sortItem.Group2.Index = numArray[1]++;
					}
					else
					{
						sortItem.Group2.Index = secondItem.Group2.Index;
					}
					sortItem.Group2.GroupName = applianceGroup.GroupName2;

					if (applianceGroup.GroupName3 == null)
					{
						sortItemList.Add( sortItem );
						continue;
					}
					var thirdItem = sortItemList.Where( item => item.Group3 != null && item.Group1.GroupName == applianceGroup.GroupName1 && item.Group2.GroupName == applianceGroup.GroupName2 && item.Group3.GroupName == applianceGroup.GroupName3 ).FirstOrDefault();
					if (thirdItem == null)
					{
						sortItem.Group3.Index = numArray[2]++;
					}
					else
					{
						sortItem.Group3.Index = thirdItem.Group3.Index;
					}
					sortItem.Group3.GroupName = applianceGroup.GroupName3;

					if (applianceGroup.GroupName4 == null)
					{
						sortItemList.Add( sortItem );
						continue;
					}
					var fourthItem = sortItemList.Where( item => item.Group4 != null && item.Group1.GroupName == applianceGroup.GroupName1 && item.Group2.GroupName == applianceGroup.GroupName2 && item.Group3.GroupName == applianceGroup.GroupName3 && item.Group4.GroupName == applianceGroup.GroupName4 ).FirstOrDefault();
					if (fourthItem == null)
					{
						sortItem.Group4.Index = numArray[3]++;
					}
					else
					{
						sortItem.Group4.Index = fourthItem.Group4.Index;
					}
					sortItem.Group4.GroupName = applianceGroup.GroupName4;

					if (applianceGroup.GroupName5 == null)
					{
						sortItemList.Add( sortItem );
						continue;
					}
					var fifthItem = sortItemList.Where( item => item.Group5 != null && item.Group1.GroupName == applianceGroup.GroupName1 && item.Group2.GroupName == applianceGroup.GroupName2 && item.Group3.GroupName == applianceGroup.GroupName3 && item.Group4.GroupName == applianceGroup.GroupName4 && item.Group5.GroupName == applianceGroup.GroupName5 ).FirstOrDefault();
					if (fifthItem == null)
					{
						sortItem.Group5.Index = numArray[4]++;
					}
					else
					{
						sortItem.Group5.Index = fifthItem.Group5.Index;
					}
					sortItem.Group5.GroupName = applianceGroup.GroupName5;

					sortItemList.Add( sortItem );

				}
				// 1つのコンボボックスで`機器種類`をソートしているため、コンボボックスの流数に合わせて`index`を作る
				// 並び替えてキーのみにして、返す
				return sortItemList.OrderBy( item => item.Group1.Index )
					.ThenBy( item => item.Group2.Index )
					.ThenBy( item => item.Group3.Index )
					.ThenBy( item => item.Group4.Index )
					.ThenBy( item => item.Group5.Index ).Select( item => item.GroupKey );
			}
		}
		#endregion
	}
}
