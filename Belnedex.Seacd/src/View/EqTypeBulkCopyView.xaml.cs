/*
 * Runs a dialog whose first Loaded with a DataContext takes that DataContext as the bulk-copy view
 * model. It gives the view model two delegates: one closes the window with DialogResult true, the
 * other just closes it. The window overrides only call their base methods.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.View
{
	/// <summary>
	/// EqTypeBulkCopyView.xaml の相互作用ロジック
	/// </summary>
	public partial class EqTypeBulkCopyView : Window
	{
		public EqTypeBulkCopyView()
		{
			InitializeComponent();
		}

		/// <summary>機種一括コピーVM</summary>
		EqTypeBulkCopyViewModel vm;

		#region イベント	//==============
		/// <summary>
		/// Loaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			// The delegates are assigned only once. A DataContext of another type throws at the
			// cast.
			if (vm == null && DataContext != null)
			{
				vm = (EqTypeBulkCopyViewModel)DataContext;
				// EnterキーがおされたときViewを閉じる
				vm.EnterCloseViewHandler = () =>
				{
					// Setting DialogResult closes a dialog opened with ShowDialog and hands true
					// back to its caller.
					this.DialogResult = true;
				};
				// ViewModelからViewを閉じるデリゲート
				vm.CloseViewHandler = () =>
				{
					Close();
				};
			}
		}
		#region ウィンドウ初期化と終了	//-----------
		/// <summary>
		/// Window.SourceInitialized のとき
		/// </summary>
		/// <param name="e"></param>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
		}

		/// <summary>
		/// Windowを閉じるとき
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
		}
		#endregion	//-----------


		#endregion	//==============
	}
}
