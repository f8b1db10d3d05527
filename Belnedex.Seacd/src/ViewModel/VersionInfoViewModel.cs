using Seacd.LicenseDialog;
using Belnedex.Seacd.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

namespace Belnedex.Seacd.ViewModel
{
	/// <summary>
	/// VersionInfoダイアログ用 ViewModel
	/// </summary>
	public class VersionInfoViewModel : ViewModelBase
	{
		#region ライセンス概要用プロパティ

		/// <summary>
		/// ライセンスの種類を返す
		/// </summary>
		private string LicenseType { get; } = string.Format("ライセンス認証種類: {0}", Root.LicenseManager.GetLicenseTypeText());

		/// <summary>
		///ライセンスの状態を返す
		/// </summary>
		private string LicenseStatus { get; } = string.Format("ライセンス状況: {0}", Root.LicenseManager.GetLicenseStatusText());

		/// <summary>
		///登録者の組織名を返す
		/// </summary>
		private string CompanyName { get; } = string.Format("組織名: {0}", Root.LicenseManager.CompanyName);

		/// <summary>
		/// 登録者の氏名を返す
		/// </summary>
		private string UserName { get; } = string.Format("名前: {0}", Root.LicenseManager.UserName);

		/// <summary>
		/// プロダクトキー を返す
		/// </summary>
		private string ProductKey { get; } = string.Format("プロダクトキー: {0}", Root.LicenseManager.ProductKey);

		/// <summary>
		/// Off by default, so the runtime text hides the registrant details until the dialog turns
		/// them on.
		/// </summary>
		private bool isLicenseVisible = false;

		#endregion

		#region Publicメンバ

		public VersionInfoViewModel()
		{
		}

		/// <summary>
		/// 製品名、Version、Copy Right 情報を返す
		/// </summary>
		public string VersioinInfo
		{
			get
			{
				string text = "";

				Assembly assembly = Root.Assembly;
				var assemblyName = Root.AssemblyName;

				// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so the title shows
				// 32 or 64.
				text += string.Format("{0} {1} {2} ビット", Root.Title, EditionManager.GetEditionText(Root.EditionMode), IntPtr.Size * 8);
				text += Environment.NewLine;

				text += string.Format("Version {0}", assemblyName.Version.ToString());
				text += Environment.NewLine;
				text += Environment.NewLine;

				text += ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute))).Copyright;
				return text;
			}
		}

		/// <summary>
		/// ライセンス情報を表示させるかどうかを設定する
		/// </summary>
		public bool IsLicenseVisible
		{
			get
			{
				return isLicenseVisible;
			}
			set
			{
				if (isLicenseVisible != value)
				{
					isLicenseVisible = value;
					// Raises the notification for RuntimeInfo rather than for this property,
					// because the bound text is what changes when the flag flips.
					OnPropertyChanged("RuntimeInfo");
				}
			}
		}

		/// <summary>
		/// ライセンス情報、マスターバージョン情報を返す
		/// </summary>
		public string RuntimeInfo
		{
			get
			{
				// In C#, adding a string to null treats null as empty, so the text starts with the
				// license type line.
				string text = null;
				text += LicenseType;
				text += Environment.NewLine;
				text += LicenseStatus;
				text += Environment.NewLine;
				text += GetLicensePeriod();
				text += Environment.NewLine;

				if (isLicenseVisible)
				{
					text += Environment.NewLine;
					text += CompanyName;
					text += Environment.NewLine;
					text += UserName;
					text += Environment.NewLine;
					text += ProductKey;
					text += Environment.NewLine;
				}

				// A blank line separates the license block from the master data line.
				text += Environment.NewLine;
				text += GetMasterInfoText();
				text += Environment.NewLine;

				return text;
			}
			set
			{
			}
		}

		#endregion

		/// <summary>
		/// ライセンスの残り期間情報を返す
		/// </summary>
		/// <returns></returns>
		private string GetLicensePeriod()
		{
			return LicenseMessage.GetVersionInfoMessage(Root.LicenseManager);
		}

		/// <summary>
		/// 注意点を返す
		/// </summary>
		private string Note { get; }

		/// <summary>
		/// マスターバージョン情報を返す
		/// </summary>
		private string GetMasterInfoText()
		{
			string text = "";

			// Without equipment data info the master section is an empty string, so only the
			// surrounding line breaks remain.
			var eqData = MasterData.Current.EqData.EqDataInfo;
			if (eqData != null)
			{
				// The date shows the year, month and day without zero padding, then the 24-hour
				// time in parentheses.
				text += string.Format("機器データ: {0} Ver.{1}", eqData.ToUpdateDateTime().ToString("yyyy年M月d日版 (HH:mm:ss)"), eqData.ToFormatVersion().ToString());
			}

			return text;
		}
	}
}
