/*
 * Drives the dialog that chooses and edits table output sets. The constructor works out which set
 * is applied: the default set, a master set whose content matches the project's set, or the
 * project's own set, which then gets an extra first row. Rows are, in order, that project row if
 * present, the default set, then every master set. The grid reads them from the cached VmItems
 * list, so each add, delete or move edits MasterCustomContainer, clears the cache with
 * UpdateVmItems and calls ItemGrid.Update. Moving the grid's active row sets SelectetItem, which
 * hands the set's two column containers to the air-conditioning and ventilation column editors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Belnedex.Utilities;

namespace Belnedex.Seacd.ViewModel
{
	/// <summary>
	/// 出力列の設定用のViewModel
	/// </summary>
	public class AppTableOptionViewModel : ViewModelBase
	{
		#region メンバ

		/// <summary>
		/// 新規で作成する出力セットのベースとなる名称
		/// </summary>
		public const string NewBaseCustomName = "出力セット";

		private ApplianceTableCustom selectedItem;
		/// <summary>
		/// Cached row list built lazily by VmItems; null means the next read rebuilds it.
		/// </summary>
		private List<AppTableCustomVM> vmItems;

		#endregion // メンバ

		#region コンストラクタ

		/// <summary>
		/// 出力列の設定用のViewModel
		/// </summary>
		/// <param name="isReadOnly"></param>
		/// <param name="masterCustomContainer"></param>
		/// <param name="projectCustom"></param>
		public AppTableOptionViewModel(bool isReadOnly, ApplianceTableCustomContainer masterCustomContainer, ApplianceTableCustom projectCustom)
		{
			this.IsReadOnly = isReadOnly;
			this.MasterCustomContainer = masterCustomContainer;
			this.ProjectCustom = projectCustom;

			// A project set marked as default applies the shared default set and gets no row of
			// its own.
			if (this.ProjectCustom.IsDefault)
			{
				// プロジェクトが標準と同じ・・・現在の出力セット実態は出力方法：標準
				this.IsProjectCustom = false;
				this.ApplyItem = ApplianceTableCustomContainer.DefaultCustom;
			}
			else
			{
				// プロジェクトと同じ出力セット名がないか判定する
				this.IsProjectCustom = true;
				this.ApplyItem = this.ProjectCustom;
				// The first master set with the same content as the project set becomes the
				// applied one, and the project row is dropped. If none matches, the project set
				// itself stays applied and gets its own row.
				foreach (var custom in masterCustomContainer.Items)
				{
					if (this.ProjectCustom.CompareContent(custom))
					{
						this.IsProjectCustom = false;
						this.ApplyItem = custom;
						break;
					}
				}
			}
			this.ItemGrid = new AppTableCustomGrid(this);

			// ApplyItem is always one of the listed rows here (the default set, a matching master
			// set or the project row), so IndexOf finds it. Assigning ActiveRow also sets
			// SelectetItem and fills both column editors, which already exist because property
			// initializers run before the constructor body.
			this.ItemGrid.ActiveRow = this.ItemGrid.RowItems.IndexOf(this.ItemGrid.RowItems.FirstOrDefault(item => item.IsApply));

			this.NewCommand = new DelegateCommand(this.NewCanExecute, this.NewExecute);
			this.CopyCommand = new DelegateCommand(this.CopyCanExecute, this.CopyExecute);
			this.DeleteCommand = new DelegateCommand(this.DeleteCanExecute, this.DeleteExecute);
			this.UpCommand = new DelegateCommand(this.UpCanExecute, this.UpExecute);
			this.DownCommand = new DelegateCommand(this.DownCanExecute, this.DownExecute);
			this.OkCommand = new DelegateCommand(() => { return true; }, this.OkExecute);
			this.CancelCommand = new DelegateCommand(() => { return true; }, this.CloseView);
		}

		#endregion // コンストラクタ

		/// <summary>
		/// 参照専用かどうか
		/// </summary>
		public bool IsReadOnly { get; set; }

		/// <summary>
		/// プロジェクトに保存されているセットのモデル
		/// </summary>
		public ApplianceTableCustom ProjectCustom { get; }

		/// <summary>
		/// プロジェクトに保存されているセットが利用中かどうか
		/// </summary>
		public bool IsProjectCustom { get; set; }

		/// <summary>
		/// マスターに保存されているセットのモデル
		/// </summary>
		public ApplianceTableCustomContainer MasterCustomContainer { get; }

		/// <summary>
		/// Grid
		/// </summary>
		public AppTableCustomGrid ItemGrid { get; private set; }

		/// <summary>
		/// 適用するセットのモデル
		/// </summary>
		public ApplianceTableCustom ApplyItem { get; private set; }

		/// <summary>
		/// 選択中のセットのモデル
		/// </summary>
		public ApplianceTableCustom SelectetItem
		{
			get => this.selectedItem;
			set
			{
				// Only a different reference re-targets the column editors. The project's own set
				// is always passed as editable, even in a read-only dialog, and IsDefault makes
				// the editors lock the default set's columns.
				if (this.selectedItem != value)
				{
					this.selectedItem = value;
					bool isReadOnly = this.IsReadOnly;
					if (this.selectedItem == this.ProjectCustom)
					{
						isReadOnly = false;
					}
					this.SelectedAcColumnEditVM.SetModelItem(isReadOnly, this.selectedItem.AcColumnContainer, this.selectedItem.IsDefault);
					this.SelectedVColumnEditVM.SetModelItem(isReadOnly, this.selectedItem.VColumnContainer, this.selectedItem.IsDefault);
					this.OnBindReset();
				}
			}
		}

		/// <summary>
		/// プロジェクトの出力セットに関してはプロジェクトであることがわかる名称を返す
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public string GetItemName(ApplianceTableCustom item)
		{
			// The project's set is shown under a fixed label instead of its stored name. The
			// comparison is by reference, so a copy with equal content keeps its own name.
			if (item == this.ProjectCustom)
			{
				return "<現在の出力セット>";
			}
			return item.Name;
		}

		/// <summary>
		/// 選択中の出力セットの名前
		/// </summary>
		public string SelectetItemName
		{
			get => this.GetItemName(this.SelectetItem);
		}

		/// <summary>
		/// 出力セットリスト
		/// </summary>
		public IList<AppTableCustomVM> VmItems
		{
			get
			{
				if (this.vmItems == null)
				{
					this.vmItems = new List<AppTableCustomVM>();
					// This order fixes the row layout that the New, Up and Down checks count on:
					// one optional project row, one default row, then the master sets.
					if (this.IsProjectCustom)
					{
						this.vmItems.Add(new AppTableCustomVM(this, this.ProjectCustom));
					}
					this.vmItems.Add(new AppTableCustomVM(this, ApplianceTableCustomContainer.DefaultCustom));
					foreach (var custom in this.MasterCustomContainer.Items)
					{
						this.vmItems.Add(new AppTableCustomVM(this, custom));
					}
				}
				return this.vmItems;
			}
		}

		/// <summary>
		/// アイテムリストを更新する
		/// </summary>
		public void UpdateVmItems()
		{
			// Only clears the cache; the list is rebuilt on the next read of VmItems.
			this.vmItems = null;
		}

		/// <summary>
		/// 選択中のセットが編集可能かどうか
		/// </summary>
		public bool IsEditEnabled
		{
			// The project's set stays editable even in read-only mode. Any other set needs a
			// writable dialog and must not be the default.
			get => (!this.IsReadOnly && !this.SelectetItem.IsDefault) || (this.SelectetItem == this.ProjectCustom);
		}

		#region 編集状態

		/// <summary>
		/// 風量の出力方法：HEXを空調機器表に出力する
		/// </summary>
		public bool IsHEXOutputFormatTypeToAcAppTable
		{
			get { return this.SelectetItem.HEXOutputFormatType == ModelConstants.HEXOutputFormatTypes.空調機器表に表示; }
			set
			{
				// These flags act as a radio group. Only a true write changes the format, and
				// false is ignored because the sibling option's true write replaces the value.
				if (value && this.SelectetItem.HEXOutputFormatType != ModelConstants.HEXOutputFormatTypes.空調機器表に表示)
				{
					this.SelectetItem.HEXOutputFormatType = ModelConstants.HEXOutputFormatTypes.空調機器表に表示;
					this.OnBindReset();
				}
			}
		}

		/// <summary>
		/// 風量の出力方法：HEXを換気機器表に出力する
		/// </summary>
		public bool IsHEXOutputFormatTypeToVAcAppTable
		{
			get { return this.SelectetItem.HEXOutputFormatType == ModelConstants.HEXOutputFormatTypes.換気機器表に表示; }
			set
			{
				if (value && this.SelectetItem.HEXOutputFormatType != ModelConstants.HEXOutputFormatTypes.換気機器表に表示)
				{
					this.SelectetItem.HEXOutputFormatType = ModelConstants.HEXOutputFormatTypes.換気機器表に表示;
					this.OnBindReset();
				}
			}
		}
		
		/// <summary>
		/// 換気機器表出力順：室ごとに出力する
		/// </summary>
		public bool IsVFOutputOrderTypeByRoom
		{
			get { return this.SelectetItem.VFOutputOrderType == ModelConstants.VFOutputOrderTypes.室ごとに出力; }
			set
			{
				// Same radio-group pattern as the HEX options, applied to the ventilation table
				// output order.
				if (value && this.SelectetItem.VFOutputOrderType != ModelConstants.VFOutputOrderTypes.室ごとに出力)
				{
					this.SelectetItem.VFOutputOrderType = ModelConstants.VFOutputOrderTypes.室ごとに出力;
					this.OnBindReset();
				}
			}
		}

		/// <summary>
		/// 換気機器表出力順：給気顎排気順に出力する
		/// </summary>
		public bool IsVFOutputOrderTypeByAirSectionType
		{
			get { return this.SelectetItem.VFOutputOrderType == ModelConstants.VFOutputOrderTypes.給気_排気順に出力; }
			set
			{
				if (value && this.SelectetItem.VFOutputOrderType != ModelConstants.VFOutputOrderTypes.給気_排気順に出力)
				{
					this.SelectetItem.VFOutputOrderType = ModelConstants.VFOutputOrderTypes.給気_排気順に出力;
					this.OnBindReset();
				}
			}
		}

		#endregion // 編集状態

		/// <summary>
		/// 空調機器表の出力列設定用のグリッドViewModel
		/// </summary>
		public AppTableColumnEditViewModel SelectedAcColumnEditVM { get; } = new AppTableColumnEditViewModel();

		/// <summary>
		/// 換気機器表の出力列設定用のグリッドViewModel
		/// </summary>
		public AppTableColumnEditViewModel SelectedVColumnEditVM { get; } = new AppTableColumnEditViewModel();

		#region 追加、コピー、削除、固定CMD

		/// <summary>
		/// 新規コマンド
		/// </summary>
		public System.Windows.Input.ICommand NewCommand { get; private set; }

		/// <summary>
		/// コピーコマンド
		/// </summary>
		public System.Windows.Input.ICommand CopyCommand { get; private set; }

		/// <summary>
		/// 削除コマンド
		/// </summary>
		public System.Windows.Input.ICommand DeleteCommand { get; private set; }

		#endregion // 追加、コピー、削除CMD

		#region 出力順CMD

		/// <summary>
		/// 上コマンド
		/// </summary>
		public System.Windows.Input.ICommand UpCommand { get; }

		/// <summary>
		/// 下コマンド
		/// </summary>
		public System.Windows.Input.ICommand DownCommand { get; private set; }

		#endregion // 出力順CMD

		#region OK、キャンセル

		/// <summary>
		/// OKコマンド
		/// </summary>
		public System.Windows.Input.ICommand OkCommand { get; private set; }

		/// <summary>
		/// キャンセルコマンド
		/// </summary>
		public System.Windows.Input.ICommand CancelCommand { get; private set; }

		#endregion // OK、キャンセル

		private bool NewCanExecute()
		{
			// The limit is ten master sets plus the default row and, when shown, the project row.
			// For example, with a project row the limit is 12, so New and Copy are allowed while
			// fewer than 12 rows exist.
			decimal maxNewItemCount = DecimalConstants.Ten;
			if (this.IsProjectCustom)
			{
				maxNewItemCount++;
			}
			maxNewItemCount++; // 標準があるので

			return !this.IsReadOnly && this.ItemGrid.RowItems.Count < maxNewItemCount;
		}

		private void NewExecute()
		{
			// A new set starts as a deep copy of the default set with a fresh Uid.
			var newCustom = ApplianceTableCustomContainer.DefaultCustom.DeepClone<ApplianceTableCustom>();
			newCustom.Uid = Guid.NewGuid();
			newCustom.Name = NewBaseCustomName;
			// 重複しない名称を探す
			for (int i = 1; i <= DecimalConstants.Ten; i++)
			{
				// The first name with a suffix from 1 to 10 that no row shows is taken; with 出力セット
				// 1 and 出力セット 3 present, this picks 出力セット 2. Names are compared through
				// GetItemName, and if all ten are in use the bare base name remains.
				var newCustomName = $"{NewBaseCustomName} {i.ToString()}";
				if (this.VmItems.Any(item =>
				    {
					    var name = this.GetItemName(item.ModelItem);
					    return name == newCustomName;
				    }))
				{
					continue;
				}
				newCustom.Name = newCustomName;
				break;
			}
			this.MasterCustomContainer.Items.Add(newCustom);
			// 再生成
			this.UpdateVmItems();

			// The cache is cleared before the grid update because the grid takes its rows from
			// VmItems. The new set is last in the master list and so last in the rows, which is
			// why the last row is made active.
			this.ItemGrid.Update();
			this.ItemGrid.ActiveRow = this.ItemGrid.RowItems.Count - 1;
			this.OnBindReset();
		}

		private bool CopyCanExecute()
		{
			return this.NewCanExecute();
		}

		private void CopyExecute()
		{
			// 同名を作る
			var selectedItem = this.ItemGrid.RowItems[this.ItemGrid.ActiveRow];
			// The copy keeps the content but gets a fresh Uid and the displayed name. Copying the
			// project set therefore yields a master set named <現在の出力セット>, and names may repeat.
			var newCustom = selectedItem.ModelItem.DeepClone<ApplianceTableCustom>();
			newCustom.Uid = Guid.NewGuid();
			newCustom.Name = this.GetItemName(selectedItem.ModelItem);
			this.MasterCustomContainer.Items.Add(newCustom);
			// 再生成
			this.UpdateVmItems();
			this.ItemGrid.Update();
			this.ItemGrid.ActiveRow = this.ItemGrid.RowItems.Count - 1;
			this.OnBindReset();
		}

		private bool DeleteCanExecute()
		{
			var selectedItem = this.ItemGrid.RowItems[this.ItemGrid.ActiveRow];
			// Only master sets can be deleted; the default row and the project row never qualify.
			return !this.IsReadOnly && selectedItem.ModelItem != this.ProjectCustom && !selectedItem.ModelItem.IsDefault;
		}

		private void DeleteExecute()
		{
			var wkSelectedItem = this.ItemGrid.RowItems[this.ItemGrid.ActiveRow];
			// 削除後、適用中の出力セットは次のアイテム（最下行なら1つ上）を適用させる
			if (wkSelectedItem.ModelItem == this.ApplyItem)
			{
				// The applied set passes to the row below, or to the row above when the deleted
				// set was the last row. With rows default, A, B and B applied at row 2, index 3 is
				// out of range, so A at row 1 becomes applied. A row above always exists because
				// the default row cannot be deleted.
				int nextIndex = this.ItemGrid.ActiveRow + 1;
				if (nextIndex >= this.ItemGrid.RowItems.Count)
				{
					nextIndex = this.ItemGrid.ActiveRow - 1;
				}
				this.ApplyItem = this.VmItems[nextIndex].ModelItem;
			}

			// 削除行が一番下の場合は1つ上の行を選択する
			if (this.ItemGrid.ActiveRow >= this.ItemGrid.RowItems.Count - 1)
			{
				// Selecting the row above before removal keeps ActiveRow valid once the list is
				// one row shorter.
				this.ItemGrid.ActiveRow = this.ItemGrid.RowItems.Count - 2;
			}
			this.MasterCustomContainer.Items.Remove(wkSelectedItem.ModelItem);
			// 再生成
			this.UpdateVmItems();
			this.ItemGrid.Update();
			// Reassigning the same index re-runs the ActiveRow setter, so the set now at that row
			// is pushed into the column editors.
			this.ItemGrid.ActiveRow = this.ItemGrid.ActiveRow;

			this.OnBindReset();
		}

		private bool UpCanExecute()
		{
			// プロジェクトのセットがあったら固定されたものが出力されて入れ替えができないから
			int prohibitionMoveCount = 1;
			if (this.IsProjectCustom)
			{
				prohibitionMoveCount++;
			}
			// Rows before the first master set cannot move. Without a project row the first master
			// set is row 1, so only rows above 1 may move up; with a project row the first master
			// set is row 2.
			if (!this.IsReadOnly && this.ItemGrid.ActiveRow > prohibitionMoveCount)
			{
				return true;
			}
			return false;
		}

		private void UpExecute()
		{
			var temp = this.VmItems[this.ItemGrid.ActiveRow].ModelItem;
			// The move happens in the master list, found by IndexOf, then the cache and grid are
			// rebuilt. ActiveRow follows the moved set, which re-runs its setter.
			var index = this.MasterCustomContainer.Items.IndexOf(temp);
			this.MasterCustomContainer.Items.RemoveAt(index);
			this.MasterCustomContainer.Items.Insert(index - 1, temp);

			// 再生成
			this.UpdateVmItems();
			this.ItemGrid.Update();
			this.ItemGrid.ActiveRow--;
			this.OnBindReset();
		}

		private bool DownCanExecute()
		{
			// プロジェクトのセットがあったら固定されたものが出力されて入れ替えができないから
			int prohibitionMoveCount = 1;
			if (this.IsProjectCustom)
			{
				prohibitionMoveCount++;
			}
			// Down needs a master row that is not the last row; the last master set is always the
			// last row.
			if (!this.IsReadOnly && this.ItemGrid.ActiveRow >= prohibitionMoveCount)
			{
				if (this.ItemGrid.ActiveRow < (this.ItemGrid.RowCount - 1))
				{
					return true;
				}
			}
			return false;
		}

		private void DownExecute()
		{
			var temp = this.VmItems[this.ItemGrid.ActiveRow].ModelItem;
			var index = this.MasterCustomContainer.Items.IndexOf(temp);
			this.MasterCustomContainer.Items.RemoveAt(index);
			this.MasterCustomContainer.Items.Insert(index + 1, temp);
			// 再生成
			this.UpdateVmItems();
			this.ItemGrid.Update();
			this.ItemGrid.ActiveRow++;
			this.OnBindReset();
		}

		private void OkExecute()
		{
			this.EnterCloseView();
		}

		private void ShowMessage(string message, string caption)
		{
			Messenger.Send(new MessengerMessage(message, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation));
		}

		#region 基底クラスの実装

		/// <summary>
		/// 更新
		/// </summary>
		public override void Update()
		{ }

		#endregion // 基底クラスの実装

		#region グリッド

		/// <summary>
		/// 出力セットグリッド
		/// </summary>
		public class AppTableCustomGrid : AbstractGrid<AppTableCustomVM>
		{
			/// <summary>
			/// Owning view model; it is still null while the base constructor runs.
			/// </summary>
			private readonly AppTableOptionViewModel vm;

			/// <summary>
			/// 出力セットグリッドの生成
			/// </summary>
			/// <param name="vm"></param>
			public AppTableCustomGrid(AppTableOptionViewModel vm) : base()
			{
				this.vm = vm;
				this.CellView = new AppTableCustomGridCellView(this);
			}

			// 行アイテムを返す
			public override IList<AppTableCustomVM> RowItems
			{
				get
				{
					if (this.rowItemList == null)
					{
						// The grid uses the view model's cached list itself rather than a copy, so
						// clearing that cache through UpdateVmItems is what lets the grid see new
						// rows.
						this.rowItemList = this.vm.VmItems;
					}
					return this.rowItemList;
				}
			}

			public override int ActiveRow
			{
				get
				{
					return base.ActiveRow;
				}
				set
				{
					base.ActiveRow = value;
					// vm is still null if the base constructor assigns ActiveRow, because it is
					// set only afterwards. After construction, each change selects that row's set
					// and refreshes the bound selected-name text.
					if (this.vm != null)
					{
						this.vm.SelectetItem = this.GetRowItem(this.ActiveRow).ModelItem;
						this.vm.RaisePropertyChangedEvent(nameof(this.vm.SelectetItemName));
					}
				}
			}

			/// <summary>
			/// 再描画
			/// </summary>
			public override void Redraw()
			{
				base.Redraw();
				vm.OnBindReset();
			}

			/// <summary>
			/// 部分描画
			/// </summary>
			public override void RedrawRow()
			{
				base.RedrawRow();
				vm.OnBindReset();
			}

			// 列初期化
			protected override void InitDic()
			{
				var dic = this.GridColInfo.Dictionary;
				var type = typeof(AppTableCustomVM);
				dic.Add((int)Cols.適用, new GridValueColInfo("IsApply", type));
				dic.Add((int)Cols.名称, new GridValueColInfo("Name", type));
			}

			/// <summary>
			/// 列
			/// </summary>
			public enum Cols
			{
				適用,
				名称,
			}

			/// <summary>
			/// 出力セットグリッドのセルビュー
			/// </summary>
			public class AppTableCustomGridCellView : ICellView
			{
				private readonly AppTableCustomGrid viewModelGrid;

				/// <summary>
				/// 出力セットグリッドのセルビュー
				/// </summary>
				/// <param name="viewModelGrid"></param>
				public AppTableCustomGridCellView(AppTableCustomGrid viewModelGrid)
				{
					this.viewModelGrid = viewModelGrid;
				}

				// ロック状態を判定し、ロックが不要ならnullを返す
				public bool? IsLocked(int row, int col)
				{
					bool isLock = false;
					// Only the name cell can be locked: for the project row, for the default row,
					// or when the dialog is read-only. The apply checkbox stays editable in every
					// row, and null is never returned here.
					if ((Cols)col == Cols.名称)
					{
						var item = viewModelGrid.RowItems[row];
						if (this.viewModelGrid.vm.IsReadOnly || item.ModelItem == this.viewModelGrid.vm.ProjectCustom || item.ModelItem.IsDefault)
						{
							isLock = true;
						}
					}
					return isLock;
				}

				// 値を表示するかどうかを返す
				public bool IsValueVisible(int row, int col)
				{
					return true;
				}
			}
		}

		#endregion // グリッド

		#region 出力列ViewModel

		/// <summary>
		/// 出力セットのViewModel
		/// </summary>
		public class AppTableCustomVM
		{
			private AppTableOptionViewModel vm;

			public AppTableCustomVM(AppTableOptionViewModel vm, ApplianceTableCustom modelItem)
			{
				this.vm = vm;
				this.ModelItem = modelItem;
			}

			/// <summary>
			/// モデルを取得する
			/// </summary>
			public ApplianceTableCustom ModelItem { get; }

			/// <summary>
			/// 適用
			/// </summary>
			[GridUndeleteValue]
			public bool IsApply
			{
				// Exactly one row reads as applied because ApplyItem is a single reference.
				// Setting false is ignored, and setting true on another row moves the applied set
				// to that row.
				get => this.ModelItem == this.vm.ApplyItem;
				set
				{
					if (this.vm.ApplyItem != this.ModelItem)
					{
						if (value)
						{
							this.vm.ApplyItem = this.ModelItem;
						}
					}
				}
			}

			/// <summary>
			/// 項目名
			/// </summary>
			public string Name
			{
				// Reads go through GetItemName, so the project row shows its label, while writes
				// store the text in the model's Name.
				get => this.vm.GetItemName(this.ModelItem);
				set
				{
					if (this.ModelItem.Name != value)
					{
						this.ModelItem.Name = value;
					}
				}
			}

			#region System.Objcet

			public override string ToString()
			{
				return this.Name;
			}

			#endregion // System.Objcet
		}

		#endregion // 出力列ViewModel
	}
}
