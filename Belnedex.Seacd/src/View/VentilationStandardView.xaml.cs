/*
 * Shows the ventilation standard window, registered in the project's dialog cache while open, with
 * a grid wrapped by GridControlBase whose settings and command bindings are loaded on Loaded and
 * released on Unloaded. On Closed it leaves the cache and resets the main view bindings, unless
 * the project is being disposed. The window placement is restored from the app configuration when
 * the window source is initialized, and saved back on closing, under a key built from the class
 * name.
 */
using Belnedex.CommonEntity;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// VentilationStandardView.xaml の相互作用ロジック
    /// </summary>
    public partial class VentilationStandardView : Window
    {
        /// <summary>
        /// TSPGrid操作クラス
        /// </summary>
        private GridControlBase gridControl;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VentilationStandardView()
        {
            this.InitializeComponent();
            // The wrapper is built in the constructor, so it already exists when Loaded runs.
            this.gridControl = new GridControlBase(this.dataGrid, true);
        }

        /// <summary>
        /// ウィンドウ ロードイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The window adds itself to the cache on each load; removal happens only in Closed.
            Project.Current.ViewCache.DialogCaches.Add(this);
            this.gridControl.LoadSetting();
            this.gridControl.AddCommandBindings();
        }

        /// <summary>
        /// ウィンドウ アンロードイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.gridControl != null)
            {
                this.gridControl.UnloadSetting();
            }
        }

        /// <summary>
        /// ウィンドウ クローズイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void this_Closed(object sender, EventArgs e)
        {
            // ワーク表示キャッシュから削除（表示を解除した時に削除したいためここで削除）
            if (!Project.Current.IsDisposing)
            {
                // ワーク表示キャッシュから削除（表示を解除した時に削除したいためここで削除）
                Project.Current.ViewCache.DialogCaches.Remove(this);
                // 表示しているボタンの表示の色戻しは表示を外した時に行う
                WorkViewLogic.ResetMainViewBind();
            }
        }

        /// <summary>
        /// ボタンクリックイベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// OnSourceInitialized
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The key is the runtime type name plus "_Placement", so each window class keeps its
            // own entry, and a missing entry leaves the placement from XAML.
            var placementJson = AppConfig.Current.GetValue(this.GetType().Name + "_Placement", null);
            if (placementJson != null)
            {
                // OnSourceInitialized runs once the window handle exists and before the window is
                // first shown, so the stored placement applies from the start.
                var placement = EntityBase.DeserializeJsonString<WindowInitializeTools.PlacementInfo>(placementJson);
                WindowInitializeTools.SetPlacement(this, placement);
            }
        }

        /// <summary>
        /// OnClosing
        /// </summary>
        /// <param name="e">CancelEventArgs</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // On every close, the placement is serialized to JSON, stored under the same key read
            // at startup, and the configuration file is written.
            var placement = WindowInitializeTools.GetPlacement(this);
            var placementJson = EntityBase.SerializeJson(placement, null);
            AppConfig.Current.SetValue(this.GetType().Name + "_Placement", placementJson);
            AppConfig.Current.SaveFile();
        }
    }
}
