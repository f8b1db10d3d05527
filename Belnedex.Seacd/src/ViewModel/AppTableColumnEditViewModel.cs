/*
 * Edits the column list of one table output set. Each ApplianceTableColumn in the current
 * container is wrapped in a row view model and shown in a two-column grid, and the grid's checkbox
 * writes straight through to the model's IsOutput flag. SetModelItem switches the editor to
 * another container and sets the read-only and default flags. Those two flags decide both the cell
 * locks and whether the Up and Down commands may reorder Container.Items. Each move edits the
 * container list first, then moves the active row and rebuilds the grid.
 */
using System.Collections.Generic;
using System.Linq;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
	/// <summary>
	/// 出力列の編集用ViewModel
	/// </summary>
	public class AppTableColumnEditViewModel : ViewModelBase
	{
		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AppTableColumnEditViewModel()
		{
			this.ItemGrid = new AppTableColumnGrid(this);
			this.UpCommand = new DelegateCommand(this.UpCanExecute, this.UpExecute);
			this.DownCommand = new DelegateCommand(this.DownCanExecute, this.DownExecute);
		}

		#endregion // コンストラクタ

		/// <summary>
		/// 編集用のモデルを設定する
		/// </summary>
		/// <param name="isReadOnly"></param>
		/// <param name="container"></param>
		/// <param name="isDefaultCustom"></param>
		public void SetModelItem(bool isReadOnly, ApplianceTableColumnContainer container, bool isDefaultCustom)
		{
			// Nothing happens when all three values match the current ones, so selecting the same
			// set again neither rebuilds the grid nor resets the bindings.
			if (isReadOnly != this.IsReadOnly || container != this.Container || isDefaultCustom != this.IsDefaultCustom)
			{
				this.IsReadOnly = isReadOnly;
				this.Container = container;
				this.IsDefaultCustom = isDefaultCustom;
				// The grid is rebuilt only after all three values are stored, because it reads its
				// rows from Container and its locks from the two flags.
				this.ItemGrid.Update();
				this.OnBindReset();
			}
		}

		/// <summary>
		/// 設定反映後、編集不可かどうか
		/// </summary>
		public bool IsReadOnly { get; set; }

		/// <summary>
		/// モデルを取得する
		/// </summary>
		public ApplianceTableColumnContainer Container { get; set; }

		/// <summary>
		/// 出力方法が"標準"かどうか？
		/// </summary>
		public bool IsDefaultCustom { get; set; }

		#region Grid

		/// <summary>
		/// Grid
		/// </summary>
		public AppTableColumnGrid ItemGrid { get; private set; }

		private ApplianceTableColumnVM SelectedItem
		{
			get
			{
				ApplianceTableColumnVM result = this.ItemGrid.GetRowItem(this.ItemGrid.ActiveRow);
				return result;
			}
		}

		#endregion // グリッド

		#region 出力順CMD

		/// <summary>
		/// 上コマンド
		/// </summary>
		public System.Windows.Input.ICommand UpCommand { get; private set; }

		/// <summary>
		/// 下コマンド
		/// </summary>
		public System.Windows.Input.ICommand DownCommand { get; private set; }

		#endregion // 出力順CMD

		/// <summary>
		/// Up is offered only in an editable, non-default set and only when the active row is not
		/// the first, so index - 1 in UpExecute is at least 0.
		/// </summary>
		private bool UpCanExecute()
		{
			if (!this.IsReadOnly && !this.IsDefaultCustom)
			{
				if (this.ItemGrid.ActiveRow > 0)
				{
					return true;
				}
			}
			return false;
		}

		private void UpExecute()
		{
			// A move is a remove followed by an insert one place earlier. With items A, B, C and
			// row 2 active, C is removed and reinserted at 1, giving A, C, B, and row 1 becomes
			// active so the selection follows the moved column.
			int index = this.ItemGrid.ActiveRow;
			var temp = this.Container.Items[index];
			this.Container.Items.RemoveAt(index);
			this.Container.Items.Insert(index - 1, temp);
			this.ItemGrid.ActiveRow = index - 1;
			// Update rebuilds the grid from the reordered container, and OnBindReset then
			// refreshes the bound controls.
			this.Update();
			this.OnBindReset();
		}

		private bool DownCanExecute()
		{
			if (!this.IsReadOnly && !this.IsDefaultCustom)
			{
				// Down needs a row below the active one, so index + 1 in DownExecute never goes
				// past the last position.
				if (this.ItemGrid.ActiveRow < (this.ItemGrid.RowCount - 1))
				{
					return true;
				}
			}
			return false;
		}

		private void DownExecute()
		{
			int index = this.ItemGrid.ActiveRow;
			var temp = this.Container.Items[index];
			this.Container.Items.RemoveAt(index);
			this.Container.Items.Insert(index + 1, temp);
			this.ItemGrid.ActiveRow = index + 1;
			this.Update();
			this.OnBindReset();
		}

		#region 基底クラスの実装

		/// <summary>
		/// 更新
		/// </summary>
		public override void Update()
		{
			this.ItemGrid.Update();
		}

		#endregion // 基底クラスの実装

		#region グリッド

		/// <summary>
		/// 出力列グリッド
		/// </summary>
		public class AppTableColumnGrid : AbstractGrid<ApplianceTableColumnVM>
		{
			/// <summary>
			/// Owning editor: the rows come from its Container and the cell locks from its
			/// IsReadOnly and IsDefaultCustom flags.
			/// </summary>
			private readonly AppTableColumnEditViewModel vm;

			/// <summary>
			/// 出力列グリッドの生成
			/// </summary>
			/// <param name="vm"></param>
			public AppTableColumnGrid(AppTableColumnEditViewModel vm) : base()
			{
				this.vm = vm;
				this.CellView = new AppTableColumnGridCellView(this);
			}

			// 行アイテムを返す
			public override IList<ApplianceTableColumnVM> RowItems
			{
				get
				{
					// Rows are built once from Container.Items, one wrapper per column in the same
					// order, and the cached list is returned until rowItemList is cleared.
					if (this.rowItemList == null)
					{
						this.rowItemList = this.vm.Container.Items.Select(item => new ApplianceTableColumnVM(item)).ToList();
					}
					return this.rowItemList;
				}
			}

			/// <summary>
			/// 再描画
			/// </summary>
			public override void Redraw()
			{
				base.Redraw();
				// A grid redraw also resets the owner's bindings, so controls outside the grid see
				// the change.
				vm.OnBindReset();
			}

			/// <summary>
			/// 部分描画
			/// </summary>
			public override void RedrawRow()
			{
				base.RedrawRow();
				vm.OnBindReset();
				// Row redraws also raise a change notification for the name held in UpdateGridRow.
				vm.OnPropertyChanged(UpdateGridRow);
			}

			// 列初期化
			protected override void InitDic()
			{
				var dic = this.GridColInfo.Dictionary;
				var type = typeof(ApplianceTableColumnVM);
				// Column keys are the Cols values, and each column binds by property name to
				// ApplianceTableColumnVM: 出力 to IsOutput, 列名 to Name.
				dic.Add((int)Cols.出力, new GridValueColInfo("IsOutput", type));
				dic.Add((int)Cols.列名, new GridValueColInfo("Name", type));
			}

			/// <summary>
			/// 列
			/// </summary>
			public enum Cols
			{
				出力,
				列名,
			}

			/// <summary>
			/// 出力列セルビューの生成
			/// </summary>
			public class AppTableColumnGridCellView : ICellView
			{
				private readonly AppTableColumnGrid viewModelGrid;

				/// <summary>
				/// 出力列セルビューの生成
				/// </summary>
				/// <param name="viewModelGrid"></param>
				public AppTableColumnGridCellView(AppTableColumnGrid viewModelGrid)
				{
					this.viewModelGrid = viewModelGrid;
				}

				// ロック状態を判定し、ロックが不要ならnullを返す
				public bool? IsLocked(int row, int col)
				{
					// In a read-only or default set every cell is locked. Otherwise only the name
					// column is locked, which leaves the output checkbox as the one editable cell.
					// Null is never returned here.
					if (this.viewModelGrid.vm.IsReadOnly || this.viewModelGrid.vm.IsDefaultCustom)
					{
						return true;
					}

					if ((Cols)col == Cols.列名)
					{
						return true;
					}

					return false;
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
		/// 出力列の行ViewModel
		/// </summary>
		public class ApplianceTableColumnVM
		{
			public ApplianceTableColumnVM(ApplianceTableColumn modelItem)
			{
				this.ModelItem = modelItem;
			}

			/// <summary>
			/// モデルを取得する
			/// </summary>
			public ApplianceTableColumn ModelItem { get; }

			/// <summary>
			/// 出力
			/// </summary>
			public bool IsOutput
			{
				// The checkbox reads and writes the model column directly, and the row keeps no
				// copy of the value.
				get => this.ModelItem.IsOutput;
				set => this.ModelItem.IsOutput = value;
			}

			/// <summary>
			/// 列名
			/// </summary>
			public string Name => this.ModelItem.ToString();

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
