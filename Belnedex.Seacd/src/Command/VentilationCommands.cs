/*
 * Defines the WPF commands for the airflow work view: automatic creation of airflow sheets,
 * switching the sheet paper size between A4, A3 and A2, and opening the dialog for automatic
 * appliance selection. Each command pairs a can-execute predicate, which requires a current
 * project, with an execute method that first calls WorkViewLogic.Validation and then works on
 * Project.Current. A paper size change is also written to the application config file.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Belnedex.DoRecord;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.Command {
  /// <summary>
  /// 機械換気コマンド群。
  /// </summary>
  /// <remarks>
  /// エアフロー図、用紙サイズ、機器の自動選定のコマンド。
  /// </remarks>
  public static class VentilationCommands {
    /// <summary>エアフロー自動作成。</summary>
    public static ICommand VAirflowAutoCreate { get; } = new DelegateCommand(VAirflowAutoCreateCanExecute, VAirflowAutoCreateExecute);

    /// <summary>エアフロー自動作成の実行可能確認。</summary>
    private static bool VAirflowAutoCreateCanExecute() {
      // Enabled only while the airflow view is active and the project has at least one room.
      return Project.IsCurrent && Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.エアフロー
          && Project.Current.RoomContainer.Items.Count != 0;
    }

    /// <summary>エアフロー自動作成の実行。</summary>
    private static void VAirflowAutoCreateExecute() {
      WorkViewLogic.Validation();
      Project prj = Project.Current;

      // With no existing sheets the prompt is informational; otherwise it is a question warning
      // that every sheet will be cleared before recreation.
      string meg = (prj.VAirflowContainer.Sheets.Count == 0) ? "エアフロー図を自動作成します。" : "エアフロー図をすべてクリアし、自動作成します。";
      MessageBoxImage msgIcon = (prj.VAirflowContainer.Sheets.Count == 0) ? MessageBoxImage.Information : MessageBoxImage.Question;

      MessageBoxResult result = MessageBox.Show(meg, "エアフロー", MessageBoxButton.YesNo, msgIcon);
      if(result == MessageBoxResult.Yes) {
        // The previous override cursor is kept so the finally block restores it even if creation
        // throws.
        var preCur = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;
        try {
          // Creation and the project update run between BeginRecord and EndRecord, so they are
          // grouped under one record labelled for airflow auto-creation.
          DoRecorder doRecord = prj.DoRecordServer.BeginRecord("エアフロー: 自動作成");

          VAirflowContainer.CreateDefaultData(prj);

          prj.Update();

          prj.DoRecordServer.EndRecord(doRecord);

          // Rebinding runs after EndRecord, so the main view shows the newly created sheets.
          WorkViewLogic.ResetMainViewBind();
        }
        finally {
          Mouse.OverrideCursor = preCur;
        }
      }
    }

    /// <summary>エアフロー図の用紙サイズをA4にする。</summary>
    public static ICommand ToVAirflowPageSizeA4 { get; } = new DelegateCommand(ToVAirflowPageSizeCanExecute, ToVAirflowPageSizeA4Execute);

    /// <summary>エアフロー図の用紙サイズをA3にする。</summary>
    public static ICommand ToVAirflowPageSizeA3 { get; } = new DelegateCommand(ToVAirflowPageSizeCanExecute, ToVAirflowPageSizeA3Execute);

    /// <summary>エアフロー図の用紙サイズをA2にする。</summary>
    public static ICommand ToVAirflowPageSizeA2 { get; } = new DelegateCommand(ToVAirflowPageSizeCanExecute, ToVAirflowPageSizeA2Execute);

    /// <summary>エアフロー図用紙サイズ変更の実行可能確認。</summary>
    private static bool ToVAirflowPageSizeCanExecute() {
      // Unlike auto-creation, resizing needs no rooms, only the active airflow view.
      bool canExe = false;
      if(Project.IsCurrent && Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.エアフロー) {
        canExe = true;
      }
      return canExe;
    }

    /// <summary>エアフロー図の用紙サイズをA4へ変更の実行。</summary>
    private static void ToVAirflowPageSizeA4Execute() {
      ChangeVAirflowPageSize(ModelConstants.PaperSizeTypes.A4);
    }

    /// <summary>エアフロー図の用紙サイズをA3へ変更の実行。</summary>
    private static void ToVAirflowPageSizeA3Execute() {
      ChangeVAirflowPageSize(ModelConstants.PaperSizeTypes.A3);
    }

    /// <summary>エアフロー図の用紙サイズをA2へ変更の実行。</summary>
    private static void ToVAirflowPageSizeA2Execute() {
      ChangeVAirflowPageSize(ModelConstants.PaperSizeTypes.A2);
    }

    /// <summary>エアフロー図の用紙サイズ変更。</summary>
    /// <param name="paperSize">変更後の用紙サイズ。</param>
    private static void ChangeVAirflowPageSize(ModelConstants.PaperSizeTypes paperSize) {
      WorkViewLogic.Validation();

      var prj = Project.Current;
      // Choosing the size already set does nothing: no config write, no update and no rebind.
      if(prj.VAirflowContainer.PaperSizeType != paperSize) {
        prj.VAirflowContainer.PaperSizeType = paperSize;
        // The size is stored as the enum's integer value, for example PaperSizeTypes.A3 cast to
        // int.
        SaveConfig("VAirflowPaperSizeType", (int)paperSize);
        prj.Update();

        WorkViewLogic.ResetMainViewBind(true);
      }
    }

    /// <summary>機器の自動選定。</summary>
    public static ICommand VApplianceAutoSelection { get; } = new DelegateCommand(VApplianceAutoSelectionCanExecute, VApplianceAutoSelectionExecute);

    /// <summary>機器の自動選定の実行可能確認。</summary>
    private static bool VApplianceAutoSelectionCanExecute() {
      // Any stops at the first selection found, so the check does not enumerate every candidate.
      return Project.IsCurrent && ApplianceContainer.GetVAutoSelections(Project.Current).Any();
    }

    /// <summary>機器の自動選定の実行。</summary>
    private static void VApplianceAutoSelectionExecute() {
      WorkViewLogic.Validation();

      var view = new VAppAutoSelectionView();
      var vm = new VAppAutoSelectionViewModel(Project.Current);
      view.DataContext = vm;
      view.Owner = Belnedex.Seacd.View.MainView.Current;
      // ShowDialog is modal with the main view as owner, so this method returns only after the
      // dialog closes.
      view.ShowDialog();
    }

    /// <summary>アプリケーション・コンフィグの保存。</summary>
    /// <param name="appConfigName">アプリケーション・コンフィグ名。</param>
    /// <param name="value">値。</param>
    private static void SaveConfig(string appConfigName, int value) {
      AppConfig config = AppConfig.Current;
      // The existing entry is removed before the new value is set, and the file is saved on every
      // call.
      config.Remove(appConfigName);
      config.SetValue(appConfigName, value.ToString(), true);
      config.SaveFile();
    }
  }
}
