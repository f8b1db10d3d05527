/*
 * Runs a dialog that shows the bulk-change view model's rows in a GcSpreadGrid. On the first
 * Loaded that has a DataContext, the window takes that DataContext as the view model, hooks the
 * view model's property changes, messages and close delegates, and builds an EditGridControl that
 * handles most grid events. It then fills every row. Each row refresh builds combo box cells from
 * lists for that row, sized to the longest entry, and then lets the view model propagate changes
 * to linked rows, which are refreshed in turn. The isPasting and isCopyToOtherSystem flags are set
 * around paste, drop and copy-to-other-system so the row refresh can pass them on or skip the
 * indoor linkage step. The first column's width and the window placement are saved to AppConfig
 * when the window unloads or closes, and restored when it opens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using GrapeCity.Windows.SpreadGrid;

namespace Belnedex.Seacd.View
{
	/// <summary>
	/// EqTypeBulkChangeView.xaml の相互作用ロジック
	/// </summary>
	public partial class EqTypeBulkChangeView : Window
	{
		public EqTypeBulkChangeView()
		{
			InitializeComponent();
		}

		/// <summary>セルの入力ドロップダウンで、文字列幅の調整に利用（おそらくフォントに依存して文字の長さの計算誤差が発生するので、その分の調整）</summary>
		const double ajustTextWidth = 1.1;
		/// <summary>セルの入力ドロップダウンに表示する最大アイテム数</summary>
		const int maxDropDownItems = 16;

		/// <summary>機種一括変更VM</summary>
		EqTypeBulkChangeViewModel vm;

		/// <summary>グリッド</summary>
		EditGridControl<EqTypeBulkChangeViewModel.EqTypeBulkChangeItem> gridControl = null;

		/// <summary>親のWindow</summary>
		Window window = null;

		#region イベント	//==============
		/// <summary>
		/// Loaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			GcSpreadGrid grid = this.itemGrid;
			// Hookup runs only on the first Loaded that has a DataContext. Later Loaded events
			// find vm already set and only refresh the grid, so handlers are not subscribed twice.
			if (vm == null && DataContext != null)
			{
				// This is a direct cast, so a DataContext of any other type throws
				// InvalidCastException here.
				vm = (EqTypeBulkChangeViewModel)DataContext;
				// ビューモデルのプロパティが変わったとき(ビューモデルの入れ替え時)
				vm.PropertyChanged += vm_PropertyChanged;
				// メッセージボックスを表示させたいとき
				vm.Messenger.ShowMessage += messenger_ShowMessage;
				// EnterキーがおされたときViewを閉じる
				vm.EnterCloseViewHandler = () =>
				{
					// On a window shown with ShowDialog, setting DialogResult closes it and
					// returns true to the caller.
					this.DialogResult = true;
				};
				// ViewModelからViewを閉じるデリゲート
				vm.CloseViewHandler = () =>
				{
					Close();
				};

				// グリッドイベントハンドラーの追加
				gridControl = new EditGridControl<EqTypeBulkChangeViewModel.EqTypeBulkChangeItem>(grid, vm.EqTypeBulkChangeViewModelGrid, true);

				grid.DefaultRowHeight = 40;

				// This call must come after gridControl is created, because it subscribes
				// gridControl's instance methods and would throw while gridControl is null.
				AddEventHandler();

				// 見出しの幅を保存していた場合はそれを使って見出しの幅を調整、保存していない場合は90に設定
				try
				{
					// The default is 90 when nothing has been stored. Any failure while reading or
					// applying the width is swallowed, so the XAML width stays.
					double headerWidth = AppConfig.Current.GetValue("EqTypeBulkChangeViewColumnWidth", 90.0);
					firstColumn.Width = new GridLength(headerWidth);
				}
				catch
				{
				}
			}
			// グリッドを更新
			if (vm != null)
			{
				// GetDropDownWidth measures text with this window's font, so window must be set
				// before UpdateGrid builds combo cells.
				var parent = WpfTools.GetVisualParentControl<Window>(itemGrid);
				if (parent != null)
				{
					window = parent;
				}

				// The grid is fully rebuilt on every Loaded that has a view model, not only the
				// first one.
				UpdateGrid();
			}

			if (gridControl != null)
			{
				// LoadSetting runs on every load and pairs with UnloadSetting in Unloaded.
				gridControl.LoadSetting();
				// AddCommandBindings clears the bindings before adding them, so repeated loads do
				// not stack them up.
				AddCommandBindings();
			}
		}

		/// <summary>
		/// Unloaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void this_Unloaded(object sender, RoutedEventArgs e)
		{
			// The null-conditional call covers an Unloaded that happens when no view model was
			// ever assigned, which leaves gridControl null.
			gridControl?.UnloadSetting();

			// グリッド設定を保存
			try
			{
				// The value is written under the same key that Loaded reads. Errors are swallowed
				// so unloading carries on.
				double width = firstColumn.Width.Value;
				AppConfig.Current.SetValue("EqTypeBulkChangeViewColumnWidth", width);
				AppConfig.Current.SaveFile();
			}
			catch
			{ }
		}


		//========= グリッドイベント

		/// <summary>
		/// グリッドイベントハンドラ追加
		/// </summary>
		public void AddEventHandler()
		{
			GcSpreadGrid grid = this.itemGrid;
			// Most grid events go straight to gridControl. DragEnded is the exception: it goes
			// through this view's grid_DragEnded so that isPasting can be set around it.
			grid.EditElementShowing += gridControl.grid_EditElementShowing;
			grid.CellEditEnding += gridControl.grid_CellEditEnding;
			grid.CellEditEnded += gridControl.grid_CellEditEnded;
			grid.ClipboardPasting += gridControl.grid_Pasting;
			grid.ClipboardPasted += gridControl.grid_Pasted;
			grid.DragEnding += gridControl.grid_DragEnding;
			grid.DragEnded += grid_DragEnded;
			grid.CellEnter += gridControl.grid_CellEnter;
			grid.SelectionChanged += gridControl.grid_SelectionChanged;
		}

		/// <summary>
		/// グリッドでコマンド実行する際作成したイベントハンドラを追加
		/// ## CommandBindingsをコードビハインドで指定しないと動かないっぽい
		/// 　CanExecuteRoutedEventHandler/ExecutedRoutedEventHandler は xaml で定義できなかった（イベントハンドラのデリゲート作成で呼び出しが操作対象と同じスレッドかがチェックされるので 参考：http://codezine.jp/article/detail/8447）
		/// </summary>
		void AddCommandBindings()
		{
			GcSpreadGrid grid = itemGrid;

			grid.CommandBindings.Clear();	// 必須（xamlでも指定しているとEvent: copy、Event: paste、Event: copyToOtherSystemでそれぞれアクションが2回ずつ起動して動作がおかしくなる）
			grid.CommandBindings.Add(new CommandBinding(Command.EditCommands.Copy, gridControl.copy_Executed, gridControl.copy_CanExecute));
			// Paste execution goes through the local wrapper so that isPasting is set, while its
			// CanExecute check stays with gridControl.
			grid.CommandBindings.Add(new CommandBinding(Command.EditCommands.Paste, paste_Executed, gridControl.paste_CanExecute));
			// Both sides of copy-to-other-system are handled in this view rather than in
			// gridControl.
			grid.CommandBindings.Add(new CommandBinding(Command.EditCommands.CopyToOtherSystem, copyToOtherSystem_Executed, copyToOtherSystem_CanExecute));
		}

		#region グリッドドロップ処理
		/// <summary>
		/// ドロップ終了時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void grid_DragEnded(object sender, GrapeCity.Windows.SpreadGrid.DragEventArgs e)
		{
			// UpdateGridRow reads isPasting and passes it to SetIndoorRowItem for rows that are
			// refreshed while the drop is applied.
			isPasting = true;

			gridControl.grid_DragEnded(sender, e);

			isPasting = false;
		}
		#endregion

		/// <summary>右クリックメニューで貼り付けの時 ※データベースから値を貼り付ける場合と、ビュー側で値を貼り付ける場合がある</summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void paste_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			isPasting = true;
			gridControl.paste_Executed(sender, e);
			isPasting = false;
		}

		/// <summary>
		/// UpdateGridRow skips the indoor-unit linkage step (SetIndoorRowItem) while this flag is
		/// true.
		/// </summary>
		bool isCopyToOtherSystem = false;

		/// <summary>貼り付け中かどうか</summary>
		bool isPasting = false;

		/// <summary>他系統にコピーを実行できるかどうか</summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void copyToOtherSystem_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			bool result = false;

			// A negative ActiveRowIndex means there is no active row. The command is then disabled
			// without asking the view model.
			if (itemGrid.ActiveRowIndex >= 0)
			{
				result = vm.EqTypeBulkChangeViewModelGrid.CopyToOtherSystemCanExecute(itemGrid.ActiveRowIndex);
			}

			e.CanExecute = result;
		}

		/// <summary>他系統にコピー、コピー元の値を右クリックメニューの「他系統にコピー」で実行した時</summary>
		void copyToOtherSystem_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// The flag is raised only for the duration of CopyToOtherSystemExecuted.
			isCopyToOtherSystem = true;
			// 他系統へコピー
			vm.EqTypeBulkChangeViewModelGrid.CopyToOtherSystemExecuted(itemGrid.ActiveRowIndex);
			isCopyToOtherSystem = false;
		}

		/// <summary>メッセージボックススタイルを共通化する</summary>
		private void messenger_ShowMessage(object sender, MessengerEventArgs e)
		{
			// The button the user pressed is written back into the event args so the sender can
			// read it.
			e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
		}
		#region ウィンドウ位置の復元と保存	//-----------
		/// <summary>
		/// Window.SourceInitialized のタイミングで保存していた位置を復元
		/// </summary>
		/// <param name="e"></param>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);

			// The key is the type name plus "_Placement", which is the same key OnClosing writes.
			// It is null when nothing has been saved, and the window then keeps its default
			// position.
			var json = AppConfig.Current.GetValue(this.GetType().Name + "_Placement", (string)null);
			if (json != null)
			{
				var placement = EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(json);
				WindowInitializeTools.SetPlacement(this, placement);
			}

			WindowInitializeTools.SetMinMaxButton(this, false, true);

			// ウィンドウが開いたらフォーカスをグリッドに移動しておく
			itemGrid.Focus();
		}

		/// <summary>
		/// Windowを閉じるとき
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// Placement is captured after base.OnClosing has raised the Closing event, and the
			// file is saved immediately afterwards.
			var placement = WindowInitializeTools.GetPlacement(this);
			var json = EntityBase.SerializeJson(placement, null);
			AppConfig.Current.SetValue(this.GetType().Name + "_Placement", json);

			AppConfig.Current.SaveFile();
		}
		#endregion	//-----------


		#endregion	//==============

		#region 表示処理	//==============
		#region VM変更時	//--------
		/// <summary>
		/// Handles two notifications. "this" means the view model was replaced, which triggers a
		/// rebind and a full grid rebuild. AbstractGridBase.UpdateGridRow refreshes only the active
		/// row.
		/// </summary>
		private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// グリッドに追加
			GcSpreadGrid grid = this.itemGrid;

			// 新しいグリッドを作成
			if (e.PropertyName == "this")
			{
				var listBox = floorListBox;

				#region 表示選択行記録(更新前)
				// 表示選択行がフォーカスされていたか
				bool isInFoucus = false;
				#endregion

				// Records whether the selected floor list item had keyboard focus, because
				// rebinding regenerates the item containers and the focus would otherwise be lost.
				var selectedItem = listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) as ListBoxItem;
				if (selectedItem != null)
				{
					isInFoucus = selectedItem.IsFocused;
				}
				var temp = DataContext;
				// Setting null and then the same object again makes every binding re-evaluate.
				// Assigning the same reference alone raises no change.
				this.DataContext = null;
				this.DataContext = temp;

				// グリッド更新
				UpdateGrid();
				#region フォーカスをフォームフォーカス中のアイテムに設定因果関係
				if (isInFoucus)
				{
					// Forces the containers to be generated so that ContainerFromItem returns the
					// new container instead of null.
					listBox.UpdateLayout();	// やらないといけない(https://social.msdn.microsoft.com/Forums/ja-JP/c444b7ea-e81f-4540-aee9-49979dcf9e89/listbox-2?forum=wpf)
					var item = listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) as ListBoxItem;
					if (item != null)
					{
						item.Focus();
					}
				}
				#endregion

			}
			else if (e.PropertyName == AbstractGridBase.UpdateGridRow)
			{
				// グリッドの指定の行だけ更新
				UpdateGridRow(grid.ActiveRowIndex);
			}
		}
		#endregion	//--------

		/// <summary>
		/// グリッドを更新
		/// </summary>
		private void UpdateGrid()
		{
			GcSpreadGrid grid = this.itemGrid;
			// The row count follows the view model, so rows beyond it are removed.
			grid.RowCount = vm.EqTypeBulkChangeViewModelGrid.RowCount;

			// 1行ずつ更新
			for (int row = 0; row < grid.RowCount; row++)
			{
				// A row refresh can also refresh linked rows, so some rows may be updated more
				// than once in this loop.
				UpdateGridRow(row);
			}

			// 次パッケージ室外機のセルに枠線を追加
			if (grid.RowCount > 0)
			{
				// The range starts at row 0 and covers RowCount rows and one column. For example,
				// with 5 rows it covers rows 0 to 4 of the 次パッケージ室外機 column, which all get a
				// double left border.
				CellRange range = new CellRange(0, (int)EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.Columns.次パッケージ室外機, grid.RowCount, 1);
				grid.SetBorder(range, new BorderLine(Colors.Black, BorderLineStyle.Double), SetBorderOptions.Left);
			}
		}

		/// <summary>
		/// グリッドのセルを更新
		/// </summary>
		private void UpdateGridRow(int row)
		{
			GcSpreadGrid grid = this.itemGrid;

			// When GetRowItem returns null, the row is left as it is.
			EqTypeBulkChangeViewModel.EqTypeBulkChangeItem item = vm.EqTypeBulkChangeViewModelGrid.GetRowItem(row);

			if (item != null)
			{
				#region 室内機以外
				// Rows that are not indoor units get a 記号 combo, and once a maker is selected they
				// also get 品名_型式 and カタログ記号 combos.
				if (item.SystemType != EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.SystemTypes.空調系統_室内機)
				{
					#region 機器記号
					// 記号修正（アイテムリストだけ再作成（こうしないとドロップダウンに前回選択した値がセットされてしまっている、表示されるのドロップダウンリストは一投選択＝リストの先頭だと思う））
					var applianceMakerEx = vm.EqTypeBulkChangeViewModelGrid.GetApplianceMakerList(row);
					// The cell type is rebuilt from a fresh list on each refresh. An empty list
					// leaves the previous cell type in place.
					if (applianceMakerEx.Any())
					{
						// 記号/種別OR記号/型式の文字数が多いアイテムを取得
						string maxName = applianceMakerEx.OrderByDescending(item1 => item1.Name.Length).Select(item1 => item1.Name).FirstOrDefault();
						// The measured name is the longest by character count. For example, with
						// names of length 4, 12 and 7, the 12-character name sets the width.
						double dropDownWidth = GetDropDownWidth(row, (int)EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.Columns.記号, applianceMakerEx.Count, maxName);
						
						SetCellTypeComboBox(row, (int)EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.Columns.記号, applianceMakerEx, dropDownWidth);
					}
					#endregion

					// A null ApplianceMaker means no maker has been chosen, so the dependent
					// combos are not touched.
					if (item.ApplianceMakerComboBox.SelectedItem.ApplianceMaker != null)
					{
						#region 機種名を修正
						var listName = vm.EqTypeBulkChangeViewModelGrid.GetEqTypeNameList(row);
						if (listName.Any())
						{
							// 記号/種別OR記号/型式の文字数が多いアイテムを取得
							string maxName = listName.OrderByDescending(item1 => item1.Name.Length).Select(item1 => item1.Name).FirstOrDefault();
							double dropDownWidth = GetDropDownWidth(row, (int)EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.Columns.品名_型式, listName.Count, maxName);

							SetCellTypeComboBox(row, (int)EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.Columns.品名_型式, listName, dropDownWidth);
						}
						#endregion

						#region カタログ記号を修正
						var temp = vm.EqTypeBulkChangeViewModelGrid.GetCatalogIssuedDataList(row);
						if (temp.Any())
						{
							// 記号/種別OR記号/型式の文字数が多いアイテムを取得
							string maxName = temp.OrderByDescending(item1 => item1.Name.Length).Select(item1 => item1.Name).FirstOrDefault();
							double dropDownWidth = GetDropDownWidth(row, (int)EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.Columns.カタログ記号, temp.Count, maxName);

							SetCellTypeComboBox(row, (int)EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.Columns.カタログ記号, temp, dropDownWidth);
						}
						#endregion
					}
				}
				#endregion

				#region 代表性能
				// Indoor-unit rows get a 代表性能 combo only when they are linked to an outdoor row.
				if (item.SystemType != EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.SystemTypes.空調系統_室内機 || item.OutdoorRowItem != null)
				{
					var testList = vm.EqTypeBulkChangeViewModelGrid.GetSeriesList(row);
					if (testList.Any())
					{
						// 記号/種別OR記号/型式の文字数が多いアイテムを取得
						string maxName = testList.OrderByDescending(item1 => item1.Name.Length).Select(item1 => item1.Name).FirstOrDefault();
						double dropDownWidth = GetDropDownWidth(row, (int)EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.Columns.代表性能, testList.Count, maxName);

						SetCellTypeComboBox(row, (int)EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.Columns.代表性能, testList, dropDownWidth);
					}
				}
				#endregion

				// The view model returns the indices of the rows it changed, and each one is
				// refreshed through this same method. The recursion therefore ends only when those
				// calls return empty lists.
				if (isCopyToOtherSystem == false)
				{
					//--------------------------
					// 室内機連動
					List<int> change = vm.EqTypeBulkChangeViewModelGrid.SetIndoorRowItem(row, isPasting);
					foreach (int i in change)
					{
						UpdateGridRow(i);
					}
					//--------------------------
				}
				// 代表性能連動
				//--------------------------
				int changeIndoor = vm.EqTypeBulkChangeViewModelGrid.SetPackageOutdoorApplianceSpec(row);
				// A value of -1 means no row changed. Otherwise only column 12 of the returned row
				// is refreshed.
				if (changeIndoor != -1)
				{
					UpdateGridCell(changeIndoor, 12);
				}
				//--------------------------
				// 代表性能ロック
				//--------------------------
				List<int> changeRows = vm.EqTypeBulkChangeViewModelGrid.SetIsApplianceSelection(row);
				// These are the rows whose lock state changed. As above, only column 12 of each is
				// refreshed.
				foreach (int i in changeRows)
				{
					UpdateGridCell(i, 12);
				}
				//--------------------------

				for (int col = 0; col < grid.ColumnCount; col++)
				{
					// Every cell of this row is refreshed last, after the linked rows have been
					// handled.
					UpdateGridCell(row, col);
				}
			}
		}

		/// <summary>値、背景色、入力可不可を更新</summary>
		/// <param name="row"></param>
		/// <param name="col"></param>
		private void UpdateGridCell(int row, int col)
		{
			// Passing null lets gridControl take the value from the row item. The lock state and
			// background are then applied from the same item.
			gridControl.UpdateCellValue(row, col, null);
			gridControl.SetCellLockedAndBackground(row, col);
		}

		/// <summary>入力ドロップダウンの幅を返す</summary>
		/// <param name="count">ドロップダウンの行数（指定行数を超えたらスクロールバーの幅を加算する）</param>
		/// <param name="maxName">ドロップダウンの行の中で最大文字列</param>
		/// <returns></returns>
		private double GetDropDownWidth(int row, int col, int count, string maxName)
		{
			double dropDownWidth;
			#region ドロップダウンリストの幅を取得
			// The text is measured in the parent window's font and then widened by ajustTextWidth.
			// For example, a measured 150 becomes 165.
			var size = WpfTools.GetTextSize(maxName, window.FontSize, window.FontFamily.Source);
			dropDownWidth = size.Width;
			dropDownWidth *= ajustTextWidth;
			// ドロップダウンに表示するアイテムの数が16個を超える時の処理
			if (count > maxDropDownItems)
			{
				// With more than 16 items the dropdown shows a vertical scrollbar, so its width is
				// added. For example, 20 items adds it, while 16 items does not.
				System.Drawing.Size sysSize = new System.Drawing.Size((int)System.Windows.SystemParameters.ScrollWidth, (int)System.Windows.SystemParameters.ScrollHeight);
				Size uiSize = WpfTools.ToWpfSize(itemGrid, sysSize);
				dropDownWidth += uiSize.Width;
			}
			#endregion
			return dropDownWidth;
		}

		/// <summary>指定のセルに入力ドロップダウンをセットする（すでにセットされている場合は再セットする）</summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="row"></param>
		/// <param name="col"></param>
		/// <param name="itemsSource"></param>
		/// <param name="dropDownWidth"></param>
		private void SetCellTypeComboBox<T>(int row, int col, IEnumerable<T> itemsSource, double dropDownWidth)
		{
			// A new cell type is created on every call and replaces any existing one. The list is
			// choose-only, and the item value itself is what gets stored.
			var cell = new ComboBoxCellType
			{
				ItemsSource = itemsSource,
				ValueType = ComboBoxValueType.Value,
				ContentPath = null,
				IsEditable = false,
				IsReadOnly = false,
				DropDownWidth = dropDownWidth,
				MaxDropDownItems = maxDropDownItems,
			};

			var grid = itemGrid;
			// The dropdown is never narrower than its column. For example, a 120-wide column with
			// 90 measured gives 120.
			if (grid.Columns[col].Width > dropDownWidth)
			{
				cell.DropDownWidth = grid.Columns[col].Width;
			}

			grid[row, col].CellType = cell;
		}
		#endregion	//==============
	}
}
