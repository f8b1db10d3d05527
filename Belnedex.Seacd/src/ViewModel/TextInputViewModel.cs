/*
 * Backs a text-entry dialog by holding a title and the entered name, and exposing OK and Cancel
 * commands that close the view, with OK available only while IsEnabled is true.
 */
using Belnedex.Seacd.Command;
using System.Windows.Input;

namespace Belnedex.Seacd.ViewModel
{
	public class TextInputViewModel : ViewModelBase
	{
		private const string DefaultTitle = "テキスト入力";
		public string Title { get; private set; } = DefaultTitle;

		public TextInputViewModel(string title, string name)
		{
			// A null, empty or whitespace title keeps the default title.
			if(!string.IsNullOrWhiteSpace(title)) { Title = title; }
			Name = name;

			OkCommand = new DelegateCommand(OkCanExecute, OkExecute);
			CancelCommand = new DelegateCommand(() => true,
				() => { CloseView(); }
			);
		}

		public string Name { get; set; }

		public bool IsEnabled { get; set; }

		public ICommand OkCommand { get; private set; }

		public ICommand CancelCommand { get; private set; }

		private void OkExecute() { EnterCloseView(); }

		private bool OkCanExecute()
		{
			return IsEnabled;
		}
	}
}
