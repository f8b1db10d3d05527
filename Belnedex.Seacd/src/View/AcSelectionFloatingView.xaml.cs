/*
 * Floating window that shows the system grid tab only under one selection criterion, restores and
 * saves its screen placement as JSON in the app config under its type name, and sets its title to
 * the header of whichever tab is selected.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ModelConstants = Belnedex.Seacd.Model.ModelConstants;
using Belnedex.Seacd.Model;
using Belnedex.CommonEntity;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// AcSelectionFloatingView.xaml の相互作用ロジック
    /// </summary>
    public partial class AcSelectionFloatingView : Window
    {
        public AcSelectionFloatingView()
        {
            InitializeComponent();
            // Evaluated once in the constructor: the tab is visible only for 建築設備設計基準, and any
            // other criterion collapses it.
            SystemGridTabItem.Visibility = Project.Current.BuildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.建築設備設計基準 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);

            // ウィンドウのサイズを保存している場合は復元する
            string json = AppConfig.Current.GetValue(GetType().Name + "_Placement", null);
            // A null result means no placement has been stored yet, so the window keeps its
            // default position.
            if (json != null)
            {
                var info = EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(json);
                WindowInitializeTools.SetPlacement(this, info);
            }
            WindowInitializeTools.SetMinMaxButton(this, false, true);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // 閉じる際にウィンドウの座標を保存する
            var info = WindowInitializeTools.GetPlacement(this);
            string json = EntityBase.SerializeJson(info);
            AppConfig.Current.SetValue(GetType().Name + "_Placement", json);
            AppConfig.Current.SaveFile(); // 異常終了時保存されていないと困るので即save
        }

        private void floatingTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabControl = sender as TabControl;
            // Other senders or non-TabItem selections leave the title unchanged; a null header
            // gives a null title.
            if (tabControl == null) return;
            var tabItem = tabControl.SelectedItem as TabItem;
            if (tabItem == null) return;
            this.Title = tabItem.Header?.ToString();
        }
    }
}
