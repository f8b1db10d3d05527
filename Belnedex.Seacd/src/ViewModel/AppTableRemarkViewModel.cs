using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.ViewModel
{
	/// <summary>
	/// 機器表備考入力用のViewModel
	/// </summary>
	internal class AppTableRemarkViewModel : ViewModelBase
	{
		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="remarkLeft">備考（左）</param>
		/// <param name="remarkCenter">備考（中央）</param>
		/// <param name="remarkRight">備考（右）</param>
		public AppTableRemarkViewModel(string remarkLeft, string remarkCenter, string remarkRight)
		{
			this.RemarkLeft = remarkLeft;
			this.RemarkCenter = remarkCenter;
			this.RemarkRight = remarkRight;

			// コマンド用の処理を生成する
			this.OkCommand = new DelegateCommand(() => { return true; }, this.OkExecute);
			this.CancelCommand = new DelegateCommand(() => { return true; }, () => { this.CloseView(); });
		}

		#endregion // コンストラクタ

		/// <summary>
		/// 備考（左）
		/// </summary>
		public string RemarkLeft { get; set; }

		/// <summary>
		/// 備考（中央）
		/// </summary>
		public string RemarkCenter { get; set; }

		/// <summary>
		/// 備考（右）
		/// </summary>
		public string RemarkRight { get; set; }

		/// <summary>
		/// 制約
		/// </summary>
		public string Restriction
		{
			// Only this many top lines are output, per the footer limit in AppTableBase.
			get => $"※上位{AppTableBase.FooterTextInfo.footerMaxRow}行まで出力されます。";
		}

		/// <summary>
		/// OkCommand
		/// </summary>
		public System.Windows.Input.ICommand OkCommand { get; private set; }

		/// <summary>
		/// CancelCommand
		/// </summary>
		public System.Windows.Input.ICommand CancelCommand { get; private set; }

		/// <summary>
		/// OkCommand実行処理
		/// </summary>
		private void OkExecute()
		{
			// Empty remarks are changed to null so callers need only check for null when they read
			// the results.
			if (string.IsNullOrEmpty(this.RemarkLeft))
			{
				this.RemarkLeft = null;
			}
			if (string.IsNullOrEmpty(this.RemarkCenter))
			{
				this.RemarkCenter = null;
			}
			if (string.IsNullOrEmpty(this.RemarkRight))
			{
				this.RemarkRight = null;
			}
			this.EnterCloseView();
		}
	}
}
