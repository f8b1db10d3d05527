using System;
using System.Windows;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.View
{
    /// <summary>
    /// 必要換気量集計表（モードレス）。建築設備設計基準の版に合った集計パネルを表示する。
    /// </summary>
    public partial class VentilationCountView : Window
    {
        public VentilationCountView(Project project)
        {
            InitializeComponent();
            if (project.BuildingInfo.StabroNumber == ModelConstants.StabroNumbers.令和03年版)
            {
                panel.Content = new VentilationCountPanelViewR03();
            }
            else
            {
                panel.Content = new VentilationCountPanelViewR06();
            }
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // 表示中のダイアログとしてワーク表示キャッシュに登録（閉じたときに削除）
            if (!Project.Current.ViewCache.DialogCaches.Contains(this))
            {
                Project.Current.ViewCache.DialogCaches.Add(this);
            }
        }

        private void this_Closed(object sender, EventArgs e)
        {
            if (!Project.Current.IsDisposing)
            {
                Project.Current.ViewCache.DialogCaches.Remove(this);
                WorkViewLogic.ResetMainViewBind();
            }
        }
    }
}
