/*
 * Defines the application-level commands for file handling, reports, dialogs, exit and folder
 * opening as static ICommand properties, each a DelegateCommand pairing a can-execute check with
 * an execute method. The New, Open, OpenFile and Close checks require Root.Current and refuse
 * while StartParam.IsDataLinkMode is set, while Save only needs a current project. File work is
 * handed to ProjectFileLogic, and only when it reports success does the code switch the work area
 * through WorkViewLogic and notify PluginManager by method name. Both save paths then run
 * tryActivateAfterSave, which can close the main window when licence activation fails.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using BelnedexFw.Common;

namespace Belnedex.Seacd.Command
{
  /// <summary>
  /// コマンドAppCommands
  /// </summary>
  public static class AppCommands
  {
    #region Newプロパティ
    /// <summary>
    /// Newプロパティ
    /// </summary>
    public static ICommand New { get; set; } = new DelegateCommand(CanNewExecute, NewExecute);

    /// <summary>
    /// Enabled only once Root.Current exists and the application is outside data-link mode;
    /// CanOpenExecute applies the same rule.
    /// </summary>
    public static bool CanNewExecute()
    {
      var ret = false;
      if (Root.Current != null && !Root.Current.StartParam.IsDataLinkMode)
      {
        ret = true;
      }
      return ret;
    }

    public static void NewExecute()
    {
      WpfTools.SetFocusedElementWait();
      // The start view is shown only when ProjectFileLogic reports success and a project is
      // current afterwards; a false result leaves the work area as it was.
      if (ProjectFileLogic.NewExecute() && Project.IsCurrent)
      {
        ShowProjectStartVew();
      }
    }
    #endregion

    #region Openプロパティ
    /// <summary>
    /// Openプロパティ
    /// </summary>
    public static ICommand Open { get; set; } = new DelegateCommand(CanOpenExecute, OpenExecute);

    public static bool CanOpenExecute()
    {
      var ret = false;
      if (Root.Current != null && !Root.Current.StartParam.IsDataLinkMode)
      {
        ret = true;
      }
      return ret;
    }

    public static void OpenExecute()
    {
      // Passes null straight to OpenFileExecute, bypassing the string check in CanOpenFileExecute,
      // so ProjectFileLogic.OpenExecute receives a null path here.
      OpenFileExecute(null);
    }
    #endregion

    #region OpenFileプロパティ
    /// <summary>
    /// OpenFileプロパティ
    /// </summary>
    public static ICommand OpenFile { get; set; } = new DelegateCommand(CanOpenFileExecute, OpenFileExecute);

    public static bool CanOpenFileExecute(object param)
    {
      var ret = true;
      // A null parameter or any non-string fails the is test, so the command is disabled, as it is
      // without Root.Current or in data-link mode.
      if (param is string == false || Root.Current == null || Root.Current.StartParam.IsDataLinkMode)
      {
        ret = false;
      }
      return ret;
    }

    public static void OpenFileExecute(object param)
    {
      WpfTools.SetFocusedElementWait();

      if (ProjectFileLogic.OpenExecute(param as string))
      {
        ShowProjectStartVew();

        // Plugins are notified only after a successful open and after the work view has been
        // switched.
        PluginManager.Current.CallMethod("OpenFileExecuted");
      }
    }

    /// <summary>
    /// Reopens the work view recorded in the project's ViewCache, falling back to 建物概要 when the key
    /// is None; for example a new project with None opens on 建物概要, while one saved on 負荷確認 reopens
    /// there. Returns at once when no project is current.
    /// </summary>
    public static void ShowProjectStartVew()
    {
      if (Project.Current == null)
        return;

      var x = Project.Current.ViewCache.ActiveWorkViewKey;
      if (x == ModelConstants.WorkViewKeys.None)
      {
        x = ModelConstants.WorkViewKeys.建物概要;
      }
      // The stored key is set to None before the exchange, so while ExchangeWorkViewExecute runs
      // the project no longer reports the target view as already active.
      Project.Current.ViewCache.ActiveWorkViewKey = ModelConstants.WorkViewKeys.None;

      // Cached work-view loads are cleared first so the view is loaded afresh for this project.
      WorkViewLogic.WorkViewLoadCaches.Clear();
      WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, x, false);
    }
    #endregion

    #region Saveプロパティ
    /// <summary>
    /// Saveプロパティ
    /// </summary>
    public static ICommand Save { get; set; } = new DelegateCommand(() => { return Project.IsCurrent; }, SaveExecute);

    private static void SaveExecute()
    {
      // Exit code, activation, rebinding and plugin notification all happen only when the save
      // succeeded.
      if (ProjectFileLogic.SaveExecute())
      {
        if (Root.Current.StartParam.IsBloopMode)
        {
          System.Environment.ExitCode = 10000;  //送信せずに単に終了する
        }

        // Activation is tried before the main view bindings are reset and plugins are notified.
        tryActivateAfterSave();
        WorkViewLogic.ResetMainViewBind();

        PluginManager.Current.CallMethod("SaveAsExecuted");
      }
    }
    #endregion

    #region SaveAsプロパティ
    /// <summary>
    /// SaveAsプロパティ
    /// </summary>
    public static ICommand SaveAs { get; set; } = new DelegateCommand(CanSaveAsExecute, SaveAsExecute);

    /// <summary>
    /// 名前を付けて保存コマンドを実行できるかどうかを返します。
    /// </summary>
    public static bool CanSaveAsExecute()
    {
      bool ret = false;
      // Needs a current project and Root.Current; outside data-link mode it is then always
      // enabled, and in data-link mode only when IsBloopModeSaveAs is set.
      if (Project.IsCurrent && Root.Current != null)
      {
        if (!Root.Current.StartParam.IsDataLinkMode || Root.Current.IsBloopModeSaveAs)
        {
          ret = true;
        }
      }
      return ret;
    }

    private static void SaveAsExecute()
    {
      // The Bloop-mode warning is shown before the save dialog, so it appears even if the save is
      // then cancelled or fails.
      if (Root.Current.StartParam.IsBloopMode)
      {
        string message = "ローカル環境に保存します。" + "\n" + "保存したデータはB-LOOPサービスから切り離されます。";
        System.Windows.MessageBox.Show(message, Root.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
      }

      if (ProjectFileLogic.SaveAsExecute())
      {
        tryActivateAfterSave();
        WorkViewLogic.ResetMainViewBind();

        PluginManager.Current.CallMethod("SaveAsExecuted");
      }
    }
    #endregion

    #region Closeプロパティ
    /// <summary>
    /// Closeプロパティ
    /// </summary>
    public static ICommand Close { get; set; } = new DelegateCommand(CanCloseExecute, CloseExecute);

    public static bool CanCloseExecute()
    {
      var ret = false;
      if (Root.Current != null && !Root.Current.StartParam.IsDataLinkMode && Project.IsCurrent)
      {
        ret = true;
      }
      return ret;
    }

    private static void CloseExecute()
    {
      // Only a successful close clears the caches, switches to the スタート view and notifies plugins.
      if (ProjectFileLogic.CloseExecute(true))
      {
        WorkViewLogic.WorkViewLoadCaches.Clear();
        WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, ModelConstants.WorkViewKeys.スタート, true);

        PluginManager.Current.CallMethod("ClosedSeACD");
      }
    }
    #endregion

    #region Reportプロパティ
    /// <summary>
    /// Reportプロパティ
    /// </summary>
    public static ICommand Report { get; set; } = new DelegateCommand(CanReport, ReportExecute);

    /// <summary>
    /// Reports need at least one room, the same test that enables most work views.
    /// </summary>
    private static bool CanReport()
    {
      return WorkViewCommands.IsRoomItemExist();
    }

    private static void ReportExecute()
    {
      // Validation runs before the modal report window opens; ShowDialog blocks until it is
      // closed, with MainView.Current as owner.
      WorkViewLogic.Validation();
      var win = new ReportView();
      var vm = new ReportViewModel(Project.Current);
      win.DataContext = vm;
      win.Owner = MainView.Current;
      win.ShowDialog();
    }
    #endregion

    private static void ExportExecute()
    {
    }
    
    #region Optionプロパティ
    /// <summary>
    /// Optionプロパティ
    /// </summary>
    public static ICommand Option { get; set; } = new DelegateCommand(() => { return true; }, OptionExecute);

    private static void OptionExecute()
    {
      WorkViewLogic.Validation();
      var win = new OptionView();
      var vm = new OptionViewModel();
      win.DataContext = vm;
      win.Owner = MainView.Current;
      win.ShowDialog();
      // DialogResult is null when the window closes without a result and GetValueOrDefault turns
      // that into false, so the project is updated and rebound only after an explicit true.
      if (win.DialogResult.GetValueOrDefault())
      {
        Project.Current.Update();
        WorkViewLogic.ResetMainViewBind();
      }
    }
    #endregion

    #region VersionInfoプロパティ
    /// <summary>
    /// VersionInfoプロパティ
    /// </summary>
    public static ICommand VersionInfo { get; set; } = new DelegateCommand(() => { return true; }, VersionInfoExecute);

    private static void VersionInfoExecute()
    {
      WorkViewLogic.Validation();
      var win = new VersionInfoView();
      var vm = new VersionInfoViewModel();
      win.DataContext = vm;
      win.Owner = MainView.Current;
      win.ShowDialog();
    }
    #endregion

    #region Exitプロパティ
    /// <summary>
    /// Exitプロパティ
    /// </summary>
    public static ICommand Exit { get; set; } = new DelegateCommand(() => { return true; }, ExitExecute);

    private static void ExitExecute()
    {
      MainView.Current.Close();
    }
    #endregion

    #region OpenFolderプロパティ
    /// <summary>
    /// OpenFolderプロパティ
    /// </summary>
    public static ICommand OpenFolder { get; set; } =
      new DelegateCommand(CanOpenFolderExecute, OpenFolderExecute);

    /// <summary>
    /// Enabled when the string has a directory part: "C:\Work\a.seacd" gives "C:\Work" and enables
    /// it, a root such as "C:\" gives null and disables it, and a path that makes GetDirectoryName
    /// throw is caught and also disables it.
    /// </summary>
    public static bool CanOpenFolderExecute(object param)
    {
      var ret = param as string;
      if (ret != null)
      {
        try
        {
          ret = Path.GetDirectoryName(ret);
        }
        catch
        {
          ret = null;
        }
      }
      return ret != null;
    }

    public static void OpenFolderExecute(object param)
    {
      WpfTools.SetFocusedElementWait();
      var s = param as string;
      if (s != null)
      {
        var isSuccess = false;
        try
        {
          // An existing file opens in Explorer with that file selected; if the file is missing or
          // the launch throws, isSuccess stays false and the containing folder is tried instead.
          if (File.Exists(s))
          {
            //ファイル選択で開く
            System.Diagnostics.Process.Start("EXPLORER.EXE", "/select, \"" + s + "\"");
            isSuccess = true;
          }
        }
        catch
        {
        }
        if (!isSuccess)
        {
          try
          {
            //フォルダで開く
            string path = Path.GetDirectoryName(s);
            // Process.Start on a folder path hands it to the shell to open; any failure lands in
            // the catch, which warns with the original path s rather than the folder.
            System.Diagnostics.Process.Start(path);
          }
          catch
          {
            string message = string.Format(
              "フォルダ '{0}' は開けませんでした。\nフォルダが存在しない可能性があります。"
              , s);
            System.Windows.MessageBox.Show(message, Root.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
          }
        }
      }
    }
    #endregion

    /// <summary>
    /// Retries licence activation after a save, but only for a non-Online licence or while the
    /// server connection is in disorder mode; an Online licence with a working connection does
    /// nothing.
    /// </summary>
    private static void tryActivateAfterSave()
    {
      LicenseManager lm = Root.LicenseManager;
      var isConnectionDisorderMode = lm.IsServerConnectionDisorderMode;   //切り離し中のときアクティベートしたらつながるようになる

      if (!(lm.LicenseType == LicenseManager.LicenseTypes.Online) || isConnectionDisorderMode)

      {
        // The previous override cursor is kept and put back after TryActivate, so the wait cursor
        // covers only the activation call.
        Cursor cur = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;
        lm.TryActivate(LicenseManager.ActivatePointTypes.保存後);
        Mouse.OverrideCursor = cur;

        if (lm.IsLicense)
        {
          // The recovery message appears only when the licence was in connection-disorder mode
          // before the attempt and no longer is after it.
          if (isConnectionDisorderMode && !lm.IsServerConnectionDisorderMode)
          {
            lm.ShowMessageConnectionRecoveryActivate();
          }
        }
        else
        {
          // Without a licence after the attempt, the user is told, the exit code is set to -1 and
          // the main window is closed.
          lm.ShowMessageNonActivateAfterSave();
          Environment.ExitCode = -1;
          MainView.Current.Close();
        }
      }
    }
  }
}
