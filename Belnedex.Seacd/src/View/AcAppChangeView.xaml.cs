/*
 * Shows a dialog listing applications from which the user picks one, backed by the
 * AcAppChangeViewModel found in DataContext on first load. The view model closes the window
 * through two handlers set here: one sets DialogResult to true and one only closes. The view
 * model's Messenger questions are answered here with a MessageBox. Clicking a column header sorts
 * by the property named in that header's Tag, and double-clicking the selected row runs the OK
 * button's command. The window's placement is read from AppConfig when its handle is created and
 * written back on closing.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using Belnedex.CommonEntity;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// ＣＡ追加（または変更）の選択ビューです。
    /// </summary>
    public partial class AcAppChangeView : Window
    {
        /// <summary>
        /// Assigned once, on the first Loaded that finds a DataContext; later Loaded events skip
        /// the wiring, so the handlers are not subscribed twice.
        /// </summary>
        private AcAppChangeViewModel vm;
        private string lastHeaderColumn;
        private ListSortDirection lastDirection;

        /// <summary> コンストラクタです。 </summary>
        public AcAppChangeView()
        {
            InitializeComponent();
            // Registered for ButtonBase.ClickEvent on the list, so clicks on a
            // GridViewColumnHeader, which is a button, bubble up to it; the handler ignores clicks
            // from any other button.
            appListView.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.appListView_ColumnHeaderClick));
        }

        /// <summary> ロードで呼び出されるハンドラです。 </summary>
        /// <param name="sender"> 起動元です。 </param>
        /// <param name="e"> ロードのイベント情報です。 </param>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm == null && this.DataContext != null)
            {
                vm = (AcAppChangeViewModel)this.DataContext;
                vm.PropertyChanged += vm_PropertyChanged;
                vm.Messenger.ShowMessage += messenger_ShowMessage;

                vm.EnterCloseViewHandler = () =>
                {
                    // Setting DialogResult on a window opened with ShowDialog closes it and makes
                    // ShowDialog return true; CloseViewHandler closes without a result.
                    DialogResult = true;
                };

                vm.CloseViewHandler = () =>
                {
                    Close();
                };
            }

            // リスト内に選択済みのアイテムを上部に移動
            ListView listView = appListView;
            listView.ScrollIntoView(listView.SelectedItem);

            // リストにフォーカスを当てると選択済みのアイテムにフォーカスが当たる
            ListViewItem item = GetListViewItem(listView);
            // Null when nothing is selected or the row's container has not been generated; focus
            // is then left alone.
            if (item != null)
            {
                item.Focus();
            }
        }

        /// <summary> アンロードで呼び出されるハンドラです。 </summary>
        /// <param name="sender"> 起動元です。 </param>
        /// <param name="e"> アンロードのイベント情報です。 </param>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary> ビューモデルのプロパティが変更されたイベントのハンドラです。 </summary>
        /// <param name="sender"> 起動元です。 </param>
        /// <param name="e"> イベント情報です。 </param>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "this" signals that the whole view model changed; setting DataContext to null and
            // back makes every binding read its source again, which reassigning the same object
            // alone would not do.
            if (e.PropertyName == "this")
            {
                var vm1 = this.DataContext;
                this.DataContext = null;
                this.DataContext = vm1;
            }
        }

        /// <summary> ビューのソース初期化をするハンドラです。 </summary>
        /// <param name="e"> 情報です。 </param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The key is the class name plus "_Placement", e.g. "AcAppChangeView_Placement"; null
            // means nothing was saved yet, and the default placement stays. This runs once the
            // handle exists, before the window is first shown.
            string info = AppConfig.Current.GetValue(this.GetType().Name + "_Placement", null);
            if (info!=null)
            {
                var placementInfo = EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(info);
                WindowInitializeTools.SetPlacement(this, placementInfo);
            }

            WindowInitializeTools.SetMinMaxButton(this, false, true);
        }

        /// <summary> ビューを閉じるハンドラです。 </summary>
        /// <param name="e"> 情報です。 </param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // Placement is saved and the config file written on each closing, under the same key
            // that OnSourceInitialized reads.
            WindowInitializeTools.PlacementInfo placementInfo = WindowInitializeTools.GetPlacement(this);
            string str = EntityBase.SerializeJson(placementInfo);
            AppConfig.Current.SetValue(this.GetType().Name + "_Placement", str);
            AppConfig.Current.SaveFile();
        }

        /// <summary> アプリケーション一覧ビューでダブルクリックした時のハンドラです。 </summary>
        /// <param name="sender"> 起動元です。 </param>
        /// <param name="e"> マウスボタン情報です。 </param>
        private void appListView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                ListView listView = sender as ListView;
                // Hit-testing the point under the mouse separates a double-click on the selected
                // row from one on the header or on empty space.
                FrameworkElement element = listView.InputHitTest(e.GetPosition(listView)) as FrameworkElement;
                if (element != null)
                {
                    ListViewItem listViewItem = GetListViewItem(listView);
                    if (listViewItem!=null && listViewItem.ContaintsVisualControl(element))
                    {
                        if (okButton.Command.CanExecute(null))
                        {
                            okButton.Command.Execute(null);
                        }
                    }
                }
            }
        }

        /// <summary> メッセンジャー表示のイベントのハンドラです。 </summary>
        /// <param name="sender"> 起動元です。 </param>
        /// <param name="e"> メッセンジャーのイベント情報です。 </param>
        private void messenger_ShowMessage(object sender, MessengerEventArgs e)
        {
            // MessageBox.Show blocks until the user answers, so e.Result holds the choice by the
            // time this handler returns.
            e.Result = MessageBox.Show(e.Message.MessageText, e.Message.Caption, e.Message.Button, e.Message.Icon);
        }

        /// <summary> アプリケーションビューのリストビュー内のヘッダーにて、左クリックされたイベントのハンドラです。 </summary>
        /// <param name="sender"> 起動元です。 </param>
        /// <param name="e"> ルーテッドイベント情報です。 </param>
        private void appListView_ColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked == null)
            {
                return;
            }

            // A header whose Tag is missing or blank has no sort property, and the click is
            // ignored.
            string columnName = headerClicked.Tag?.ToString();
            if (string.IsNullOrWhiteSpace(columnName))
            {
                return;
            }

            SortListView(columnName);
        }

        /// <summary> リストビュー内の指定したアイテムを取得します。 </summary>
        /// <param name="listView"> リストビューです。 </param>
        /// <returns> リストビューのアイテムを返します。 </returns>
        private ListViewItem GetListViewItem(ListView listView)
        {
            return listView.ItemContainerGenerator.ContainerFromItem(listView.SelectedItem) as ListViewItem;
        }

        /// <summary> リストビューのソートをする機能です。 </summary>
        /// <param name="columnName"> 列の名称です。 </param>
        private void SortListView(string columnName)
        {
            ListSortDirection direction;
            // Clicking the same column again flips the direction, while a different column always
            // starts ascending; clicking Name, Name, Size gives ascending, descending, ascending.
            if (this.lastHeaderColumn == columnName)
            {
                direction = this.lastDirection == ListSortDirection.Ascending ?
                    ListSortDirection.Descending : ListSortDirection.Ascending;
            }
            else
            {
                direction = ListSortDirection.Ascending;
            }

            var dataView = CollectionViewSource.GetDefaultView(appListView.ItemsSource);
            // Clearing first keeps a single sort key, so the list is ordered only by the column
            // last clicked.
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription(columnName, direction));
            dataView.Refresh();

            this.lastHeaderColumn = columnName;
            this.lastDirection = direction;
        }
    }
}
