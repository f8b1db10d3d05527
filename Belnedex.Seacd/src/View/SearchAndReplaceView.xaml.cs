/*
 * Hosts a search tab and a replace tab that share one panel, which moves into the grid of
 * whichever tab is selected, so both tabs use the same controls. On first load it takes the
 * SearchAndReplaceViewModel from DataContext, gives it handlers that close the window with or
 * without a true DialogResult, and rebinds when it reports a "this" change.
 */
using Belnedex.Seacd.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 検索置換ビューです。
    /// </summary>
    public partial class SearchAndReplaceView : Window
    {
        private SearchAndReplaceViewModel vm;

        /// <summary> コンストラクタです。 </summary>
        public SearchAndReplaceView()
        {
            InitializeComponent();
        }

        /// <summary> ロードで呼び出されるハンドラです。 </summary>
        /// <param name="sender"> 起動元です。 </param>
        /// <param name="e"> ロードのイベント情報です。 </param>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm == null && this.DataContext != null)
            {
                vm = (SearchAndReplaceViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;

                vm.EnterCloseViewHandler = () =>
                {
                    DialogResult = true;
                };

                vm.CloseViewHandler = () =>
                {
                    Close();
                };
            }

            // Focus goes to the search box on every load, so typing can start at once.
            searchComboBox.Focus();
        }

        /// <summary> ビューモデルのプロパティが変更されたイベントのハンドラです。 </summary>
        /// <param name="sender"> 起動元です。 </param>
        /// <param name="e"> イベント情報です。 </param>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "this")
            {
                var vm1 = this.DataContext;
                this.DataContext = null;
                this.DataContext = vm1;
            }
        }

        public void SelectSearchTab()
        {
            // Selecting a tab raises SelectionChanged, which moves the shared panel into that tab.
            searchTab.IsSelected = true;
        }

        public void SelectReplaceTab()
        {
            replaceTab.IsSelected = true;
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Detached while the panel moves, so a SelectionChanged raised during the move does
            // not re-enter this handler; SelectedIndex is read rather than e, because
            // SelectionChanged from selectors inside the panel also bubbles up to here.
            tabControl.SelectionChanged -= tabControl_SelectionChanged;

            switch (tabControl.SelectedIndex)
            {
                case 0:
                    // An element can have only one parent, so the panel is removed from the other
                    // grid before it is added; an empty grid means the panel is elsewhere. Index 0
                    // is the search tab and 1 the replace tab.
                    if (searchGrid.Children.Count == 0)
                    {
                        replacementGrid.Children.Remove(panel);
                        searchGrid.Children.Add(panel);
                    }
                    break;
                case 1:
                    if (replacementGrid.Children.Count == 0)
                    {
                        searchGrid.Children.Remove(panel);
                        replacementGrid.Children.Add(panel);
                    }
                    break;

            }

            tabControl.SelectionChanged += tabControl_SelectionChanged;
        }
    }
}
