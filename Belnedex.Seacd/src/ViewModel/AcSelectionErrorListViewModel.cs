/*
 * Supplies the error list for the active air-conditioning system, loading it lazily. Reading
 * ErrorInfos starts the project's error task once, with a callback. The callback filters the
 * result, numbers it, stores it and raises a change notification so bindings read the property
 * again. Update marks the data stale for the next read. ClearData empties it and blocks loading
 * until Update is called.
 */
using Belnedex.Seacd.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Belnedex.Seacd.ViewModel
{
	internal class AcSelectionErrorListViewModel : ViewModelBase
	{
		#region Privateメンバ

		/// <summary>
		/// 空調系統の選択洩れリストビューのエラー情報コレクション
		/// </summary>
		private IEnumerable<ErrorInfo> errorInfos = null;

		/// <summary>
		/// 空調系統の選択洩れリストビューのエラー情報を更新したらtrue
		/// </summary>
		private bool errorInfosUpdated = false;

		#endregion

		#region 公開メンバ

		public AcSelectionErrorListViewModel()
		{
		}

		/// <summary>
		/// 空調系統の選択洩れリストビューのエラー情報コレクション
		/// </summary>
		public IEnumerable<ErrorInfo> ErrorInfos
		{
			get
			{
				if (!errorInfosUpdated)
				{
					// The flag is set before the task starts so the re-read caused by the
					// callback's notification returns the stored list instead of starting another
					// run.
					errorInfosUpdated = true;

					if (Project.IsCurrent)
					{
						Project.Current.ErrorInfoContainer.AcSelectionErrorInfosTask.Run(ErrorInfosCallBack);
					}
				}

				// Until the callback runs, this returns the previous result, or null on first read
				// or after ClearData.
				return errorInfos;
			}
		}

		#endregion

		#region 公開メソッド

		/// <summary>
		/// 空調系統の選択洩れリストビューのエラー情報を更新する
		/// </summary>
		/// <param name="errorInfos"></param>
		private void ErrorInfosCallBack(IEnumerable<ErrorInfo> errorInfos)
		{
			if (!Project.IsCurrent)
				return;

			var system = Project.Current.AcContainer.ActiveSystem;
			// Keeps only errors whose system equals the active one at the moment the callback
			// runs.
			var list = errorInfos.Where(x => x.AcSystem == system);

			ErrorInfoContainer.SetNumber(list);
			this.errorInfos = list;

			OnPropertyChanged(nameof(ErrorInfos));
		}

		public override void Update()
		{
			errorInfosUpdated = false;
		}

		public override void ClearData()
		{
			errorInfos = null;
			errorInfosUpdated = true;
		}

		#endregion
	}
}
