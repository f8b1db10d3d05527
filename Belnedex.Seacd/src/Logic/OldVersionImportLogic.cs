/*
 * Imports a project saved by the older application and rebuilds it in the current model. The user
 * first confirms saving the open project and picks a file. The file is then loaded under the
 * invariant culture, checked for data ID, format version and design standard, and upgraded with
 * ConvertV1. Special-ventilation rooms are split out and appliance links reworked. The airflow
 * sheets are redrawn from ducts and systems, the project is recalculated and upgraded with
 * ConvertV2, and it becomes the current project. While the airflow is rebuilt, lines are queued as
 * node pairs in shared static fields and resolved only after every node exists, and
 * Project.Current temporarily points at the imported project.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.Logic
{
  /// <summary>
  /// 旧バージョンファイルインポートロジック
  /// </summary>
  public static class OldVersionImportLogic
  {
    #region 定数

    /// <summary>旧バージョンのアプリケーション名</summary>
    static readonly string OldApplicationName = "SeACD";

    /// <summary>旧バージョンのファイル拡張子</summary>
    static readonly string OldExtensionName = ".isscd";

    /// <summary>最古ファイルの対応基準</summary>
    static readonly ModelConstants.StabroNumbers oldestValidStabrNumber = ModelConstants.StabroNumbers.平成30年版;

    #endregion 定数

    #region 公開メソッド

    /// <summary>
    /// インポート処理
    /// </summary>
    public static bool ImportExecute()
    {
      // 編集プロジェクトの破棄確認
      bool result = ProjectFileLogic.QuerySave();

      // 編集プロジェクトの適切なクリア処理を行ってからプロジェクトを変更する
      if (result)
      {
        // ファイル指定ダイアログ
        string filePath = ShowOpenDialog();

        // True only when the dialog returned a path; a cancelled or failed dialog gives null, so
        // every later step is skipped, but the cursor is still switched and restored below.
        result = !string.IsNullOrEmpty(filePath);

        // The cursor in force before the import is kept so it can be put back at the end; the
        // error branches inside GetNewProject and GetOldProject set the override to null before
        // showing their messages.
        Cursor tmpCursor = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;

        Project project = null;

        // 指定ファイルの読み込み
        if (result)
        {
          // GetNewProject has already shown its own warning whenever it returns null, so a failed
          // read needs no further message here.
          project = GetNewProject(filePath);

          // 読み取りに失敗していたら処理中断
          result = (project != null);
        }

        // 開く前のプロジェクトをクローズする。
        if (result)
        {
          // 初期化処理の前にクローズ処理(旧プロジェクトのイベントを更新)
          result = ProjectFileLogic.CloseExecute(false);
        }

        // Reached only when the file was read and converted and the previous project was closed
        // without being cancelled.
        if (result)
        {
          project.IsNew = false;
          project.IsSaved = false;
          // The stored path keeps the folder and file name but drops the extension, e.g.
          // "C:\data\plan.isscd" becomes "C:\data\plan".
          project.FilePath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath));

          // 初期化処理前にイベント設定
          project.DoRecordChanged += Project_DoRecordChanged;

          // 完了
          Project.Current = project;

          // 室データから再集計処理
          project.Update();

          // 完了
          MessageBox.Show("インポートが完了しました。\n\n画面の入力内容が変更となったため、旧バージョンデータを完全に再現できないことがあります。\n次の項目についてご確認ください。\n・特殊換気室\n・エアフローの繋がり",
                          "旧バージョンファイルのインポート",
                          MessageBoxButton.OK,
                          MessageBoxImage.Asterisk);
        }

        // Restores the saved cursor on both the success path and the failure path.
        Mouse.OverrideCursor = tmpCursor;
      }

      // True only when the user allowed discarding or saving the open project, chose a file, the
      // file converted, and the old project closed.
      return result;
    }


    /// <summary>
    /// プロジェクトのデータ変更発生時に実行する共通処理
    /// ※ プロジェクトが変更された際も登録を行うため、
    /// 　 メインビューではなく公開処理でイベント登録する。
    /// </summary>
    static void Project_DoRecordChanged(object sender, EventArgs e)
    {
      // 表示モデルを再生成
      WorkViewLogic.RefreshViewModel(MainView.Current);

      // 画面へのモデルデータのバインドを再設定
      WorkViewLogic.ResetViewBind(MainView.Current);
    }

    #endregion 公開メソッド

    #region プライベートメソッド

    /// <summary>
    /// 選択ダイアログの表示
    /// </summary>
    static string ShowOpenDialog()
    {
      // Stays null when the user cancels or the dialog cannot be shown.
      string result = null;

      // ファイルダイアログの設定
      OpenFileDialog openFileDialog = new OpenFileDialog();
      openFileDialog.Title = "旧バージョンファイルのインポート";
      // Starts in the folder remembered from the last file access.
      openFileDialog.InitialDirectory = Root.GetFileAccessDirPath();
      openFileDialog.DefaultExt = OldExtensionName;
      // Two filter entries: files with the old extension, and all files.
      openFileDialog.Filter = $"{OldApplicationName} ファイル (*{OldExtensionName})|*{OldExtensionName}|すべてのファイル (*.*)|*.*";
      openFileDialog.FilterIndex = 0;

      // ファイルダイアログの表示
      if (FileTools.ShowDialog(openFileDialog, out Exception exception) == true)
      {
        // ファイルパス取得
        result = openFileDialog.FileName;
        // Remembers the chosen folder so the next file dialog opens there.
        Root.FileAccessDirPath = Path.GetDirectoryName(openFileDialog.FileName);
      }
      else if (exception != null)
      {
        // エラー表示
        ExceptionLogic.Show("ファイルダイアログが開けませんでした。", exception);
      }

      // The selected path, or null.
      return result;
    }


    /// <summary>
    /// 引数のパスからプロジェクトを生成する
    /// </summary>
    /// <param name="filePath">パス</param>
    static Project GetNewProject(string filePath)
    {
      // Null on any failure; each failure branch shows its own warning before returning.
      Project result = null;

      // Project.Current is replaced while the airflow is converted, so the previous current
      // project (or null) is kept here and restored in the finally block.
      Project originalProject = Project.IsCurrent ? Project.Current : null;

      // GetOldProject forces both old-appliance visibility settings to true; the user's values
      // read here are written back in the finally block whatever happens during the import.
      bool oldVVisible = AppConfig.Current.GetValue("VOldApplianceVisible", true);
      bool oldACVisible = AppConfig.Current.GetValue("ACOldApplianceVisible", true);
      // The finally block runs even when reading or converting throws, so the settings and the
      // current project are always restored.
      try
      {
        // 新規登録したプロジェクトを獲得する
        result = GetOldProject(filePath);

        // 正常に読み取れている場合にのみ
        if (result != null)
        {
          // 変換実行
          ConvertData(result);

          // 入力の上限チェック
          if (!EditionManager.ValidModelLimit(result, Root.EditionMode))
          {
            // The wait cursor is cleared so the modal warning is shown with a normal pointer.
            Mouse.OverrideCursor = null;

            // The message reports the room limit of the running edition.
            string errMessage = string.Format("室数および室行位置が制限値 {0} 行を超えています。",
                                              EditionManager.GetMaxRoomCount(Root.EditionMode));
            string messageText = ProjectFileLogic.GetOpenErrorMessageText(filePath, errMessage);
            Exception exception = new Exception(messageText);
            ExceptionLogic.Show(exception, MessageBoxImage.Warning);
            // Setting null here skips the airflow conversion below and makes the import fail.
            result = null;
          }

          // エアフロー作成は負荷計算の結果が必要
          if (result != null)
          {
            // The imported project is made current while the airflow is built, recalculated and
            // upgraded to V2; the finally block then puts the original current project back.
            Project.Current = result;
            // Runs before the recalculation and before ConvertV2 in this order.
            ConvertVAirflow(result);

            // 負荷計算結果の取得
            ProjectRecalculation recalc = new ProjectRecalculation();
            // Runs the load recalculation on the imported project.
            recalc.Execute(result);

            // 最新のバージョンに変換
            ProjectFileVersionUp.ConvertV2(result);
          }
        }
      }
      finally
      {
        // コンフィグは手動で復元
        AppConfig.Current.SetValue("VOldApplianceVisible", oldVVisible);
        // Both settings are restored before Project.Current, so no step after this sees the forced
        // values.
        AppConfig.Current.SetValue("ACOldApplianceVisible", oldACVisible);

        // プロジェクトの手動復元
        Project.Current = originalProject;
      }
      // The converted project, which the caller installs as current, or null after a warning.
      return result;
    }


    /// <summary>
    /// プロジェクトバージョン1.x読み込み読み込み共通処理
    /// </summary>
    /// <param name="filePath">ファイルパス</param>
    static Project GetOldProject(string filePath)
    {
      // 数値変換用にインバリアントカルチャを一時設定
      CultureInfo originalCI = CultureTools.SetCurrentCulture(CultureInfo.InvariantCulture);

      // Assigned on every path; null signals a failure that has already been reported.
      Project result;

      // Every exit from this try, normal or through either catch, sets the culture back to the
      // saved one.
      try
      {
        // ファイルパスからプロジェクトを生成
        Root.Current.IsProjectFileDeserializing = true;
        // The deserializing flag is reset whether or not LoadFile throws.
        try
        {
          // Deserialization runs with the root's deserializing flag raised.
          result = EntityBase.LoadFile<Project>(filePath);
        }
        finally
        {
          // Lowered in a finally so a failed LoadFile does not leave the flag set.
          Root.Current.IsProjectFileDeserializing = false;
        }

        // データIDとフォーマットバージョンの検証
        InformationEntity information = result.Information;
        if (information.DataID != Project.DataID || information.FormatVersion >= Project.Version2_0_0_0)
        {
          // Caught by the InvalidDataException handler below, which shows the generic
          // invalid-format message.
          throw new InvalidDataException();
        }

        // 設備設計基準が「平成30年版」以前のデータはインポート不可とする。
        if (result.BuildingInfo.StabroNumber <= oldestValidStabrNumber)
        {
          // The comparison uses <=, so data on the oldest listed standard is rejected as well as
          // anything older.
          Mouse.OverrideCursor = null;

          // The message names the file's design standard through DisplayName and asks for data
          // converted in the old software first.
          string errMessage = $"{Root.ProgramVersion}では、SeACD 1で作成した、建築設備設計基準が「{result.BuildingInfo.StabroNumber.DisplayName()}」のデータはインポートできません。" + Environment.NewLine +
                              "旧ソフト側で「令和3年版」に変換したデータをインポートしてください。";
          Exception exception = new Exception(errMessage);
          ExceptionLogic.Show(exception, MessageBoxImage.Warning);
          // Null here skips the V1 conversion and validation block below.
          result = null;
        }

        // 元の国際情報に戻す
        CultureTools.SetCurrentCulture(originalCI);
      }
      catch (InvalidDataException)
      {
        // 元の国際情報に戻す
        CultureTools.SetCurrentCulture(originalCI);

        // Clears the wait cursor before the modal warning.
        Mouse.OverrideCursor = null;
        // A wrong data ID or too-new format version always gets the standard invalid-format text.
        string messageText = ProjectFileLogic.GetOpenErrorMessageText(filePath, ProjectFileLogic.InvalidFormatMessage);
        Exception exception = new Exception(messageText);
        ExceptionLogic.Show(exception, MessageBoxImage.Warning);
        // Null tells GetNewProject to stop without further messages.
        result = null;
      }
      catch (Exception exception)
      {
        // 元の国際情報に戻す
        CultureTools.SetCurrentCulture(originalCI);

        // Clears the wait cursor before the modal warning.
        Mouse.OverrideCursor = null;
        // The extension is lower-cased and compared with the project extension; a mismatch reports
        // a generic invalid format, and a matching extension shows the exception's own message.
        string prefixMessage = (Path.GetExtension(filePath).ToLower() != Project.ExtensionName) ? ProjectFileLogic.InvalidFormatMessage : exception.Message;
        string messageText = ProjectFileLogic.GetOpenErrorMessageText(filePath, prefixMessage);
        Exception newException = new Exception(messageText);
        ExceptionLogic.Show(newException, MessageBoxImage.Warning);
        // Any other load failure also ends in null.
        result = null;
      }

      // Only a project that passed the ID, version and standard checks is converted.
      if (result != null)
      {
        // 旧バージョンの機器のバージョンアップするので、機器を表示状態にして、バージョンアップ後のデータに書き換える。
        AppConfig.Current.SetValue("VOldApplianceVisible", true);
        // Both old-appliance settings are forced on before ConvertV1 so old appliances are
        // included in the upgrade; GetNewProject restores the user's values afterwards.
        AppConfig.Current.SetValue("ACOldApplianceVisible", true);

        // 最新のバージョンに変換
        try
        {
          // Upgrades the old structure; any exception from it is turned into a warning instead of
          // propagating.
          ProjectFileVersionUp.ConvertV1(result);
        }
        catch (Exception exception)
        {
          Mouse.OverrideCursor = null;
          // The failure text embeds the exception message in parentheses.
          string message = "ファイル形式の最新バージョン変換に失敗しました。\n(" + exception.Message +")";
          string messageText = ProjectFileLogic.GetOpenErrorMessageText(filePath, message);
          Exception newException = new Exception(messageText);
          ExceptionLogic.Show(newException, MessageBoxImage.Warning);
          // Null skips the version default and validation below.
          result = null;
        }

        // プログラムバージョンは Version クラスの Major と Minor に相当する数値が必ず0以上で存在しなければならない。
        // 構築時にプログラムバージョン自体は0.0.0.0で作成されるので、変換処理できていない場合はデフォルト値で修正する
        if (result != null && result.Information.ProgramVersion == null)
        {
          result.Information.ProgramVersion = new Version(0, 0, 0, 0);
        }

        if (result != null)
        {
          // バリデーションチェック
          // コンバート前のプログラムバージョンが「0.0.0.0」の場合
          // ※ 古い規定の場合、プログラムバージョンが「0」となっていて
          // 　 SeACD_1_0_0.zip生成前のVSystem.csが存在しないため、正しい変換ができない場合がある。
          if (result.Information.ProgramVersion.ToString(4) == "0.0.0.0"||
              Root.Current.StartParam.IsValidationCheck)
          {
            // Execute returns false when problems were found, and fills ErrorText.
            ProjectValidationCheck validationCheck = new ProjectValidationCheck();
            // On failure the file is rejected and a report window lists the errors.
            if (!validationCheck.Execute(result))
            {
              // Clears the wait cursor before the report window opens.
              Mouse.OverrideCursor = null;

              // The report is assembled as plain text: heading, time, file path, error count, then
              // the full error text.
              string text = "";
              text += "バリデーションチェックでデータに問題が見つかりました。読み込みを中止します。";
              text += "\nレポート日時: " + DateTime.Now.ToString();
              text += $"\nファイルパス: {filePath}";
              // The error count is the number of newline characters in ErrorText, e.g. "A\nB\n"
              // has length 4, and 2 without newlines, giving 2.
              text += $"\nエラー数: {validationCheck.ErrorText.Length - validationCheck.ErrorText.Replace("\n", "").Length}";
              text += "\n\n";
              text += validationCheck.ErrorText;

              // The report window is owned by the main view.
              ValidationCheckReportView win = new ValidationCheckReportView()
              {
                DataContext = new ValidationCheckReportViewModel()
                {
                  ReportText = text
                },
                Owner = MainView.Current
              };

              // Modal, so the import waits until the report is closed.
              win.ShowDialog();
              // A failed validation rejects the whole file.
              result = null;
            }
          }
        }
      }
      // The loaded and upgraded project, or null after a message was shown.
      return result;
    }


    /// <summary>
    /// 読み込んだプロジェクトデータから新データへの変換準備
    /// </summary>
    static void ConvertData(Project project)
    {
      // 機器表カスタムの再作成
      ApplianceTableCustom.RecreateCustom(ApplianceTableCustomContainer.DefaultCustom, project.ApplianceTableCustom);

      #region 特殊換気設定

      //特殊換気は室の性質変更扱い
      SplitSpecialVentilation(project);

      #endregion

      #region 設計風量集計

      // Runs after SplitSpecialVentilation, so the split rooms whose Uid matches a ventilation
      // room are recalculated too.
      SetDesigningVentilationVolume(project);

      #endregion

      #region 空調可否の機器からVSystemを設定する。

      //室関連機器から機器に紐づいた系統を取得し、機器に設定する。
      foreach (ApplianceInfo appInfo in project.ApplianceContainer.AppInfos)
      {
        // For each appliance, room entries are scanned in container order and the first entry
        // referring to it supplies its system.
        foreach (RoomAppliance roomApp in project.ApplianceContainer.RoomApps)
        {
          // Matches the appliance by Uid; a room with no entry for it is passed over.
          RoomApplianceInfo roomAppInfo = roomApp.Infos.FirstOrDefault(ai => ai.ApplianceInfoUid == appInfo.Uid);

          if (roomAppInfo != null)
          {
            // Appliances found in no room keep their VSystemUid unchanged.
            appInfo.VSystemUid = roomAppInfo.VSystemUid;
            // The break stops at the first match, so later rooms referring to the same appliance
            // cannot overwrite the value.
            break;
          }
        }
      }

      #endregion
    }


    /// <summary>
    /// 特殊換気設定を特殊換気用の部屋として分離する
    /// </summary>
    static void SplitSpecialVentilation(Project project)
    {
      // Count is read on every pass because clone rooms are inserted into this list during the
      // loop.
      for (int i = 0; i < project.RoomContainer.Items.Count; i++)
      {
        // Rooms are renumbered in list order as they are visited.
        Room room = project.RoomContainer.Items[i];
        // Row equals the list index, so rows stay continuous after each insertion.
        room.Row = i;

        // 特殊換気設定室の場合、分割のために部屋をコピーする
        if (room.Ventilation.IsSpecialVentilation)
        {
          // 特殊換気部屋

          // 空調室情報取得(引数に部屋を渡してはいけない。)
          VRoom spRVRoom = project.VContainer.Rooms.FirstOrDefault(r => r.RoomUid == room.Uid && r.IsChild == true);
          // When a child ventilation room points at this room, it is re-pointed at its own Uid,
          // which the clone below takes over as its room Uid.
          if (spRVRoom != null)
          {
            // 特殊換気室のリセット
            spRVRoom.RoomUid = spRVRoom.Uid;
            // The detached child has no children of its own.
            spRVRoom.ChildCount = 0;
          }

          // Uid以外の内容にする。
          Room spRoom = room.DeepClone<Room>();
          // The clone reuses the child ventilation room's Uid when one exists, so that ventilation
          // room refers to the clone; otherwise it gets a fresh Guid.
          spRoom.Uid = (spRVRoom == null) ? Guid.NewGuid() : spRVRoom.RoomUid;
          // Pre-increment places the clone right after its source and makes the loop skip it, e.g.
          // a source at index 3 puts the clone at 4 with Row 4 and the loop continues at 5.
          spRoom.Row = ++i;
          // The clone's number and name get suffixes so it can be told apart from its source.
          spRoom.Number += "-2";
          spRoom.Name += " (特殊換気)";

          // 人員、風量は空調で設定
          spRoom.Ventilation.PeopleDensity  = null;
          // People and ventilation counts are cleared on the clone, leaving those values to air
          // conditioning, as the comment above notes.
          spRoom.Ventilation.PeopleCount    = null;
          spRoom.Ventilation.PeopleAirVolume = null;
          // Only the ventilation count is cleared; the other ventilation values are kept from the
          // source.
          spRoom.Ventilation.VentilationCount = null;

          // 室追加
          project.RoomContainer.Items.Insert(i, spRoom);

          // 室関連機器設定
          RoomAppliance roomApp = project.ApplianceContainer.RoomApps.TryItem(room.Uid);
          // Air-conditioning data is split only when the source room has a room-appliance entry
          // with an air-conditioning system.
          if (roomApp != null && roomApp.AcSystem != null)
          {
            // 空調室の近似化
            AcRoom srcAcRoom = project.AcContainer.Rooms.TryItem(room.Uid);
            if (srcAcRoom != null)
            {
              // The air-conditioning room copy takes the clone's Uid so it belongs to the clone
              // room.
              AcRoom dstAcRoom = srcAcRoom.DeepClone<AcRoom>();
              dstAcRoom.Uid = spRoom.Uid;

              // 室追加
              int idx = project.AcContainer.Rooms.IndexOf(srcAcRoom);
              // Inserted right after the source entry, keeping source and clone adjacent.
              project.AcContainer.Rooms.Insert(idx + 1, dstAcRoom);

              // 特殊換気室の系統作成
              RoomAppliance spRoomApp = project.ApplianceContainer.RoomApps.TryItem(spRoom.Uid);
              // A room-appliance entry keyed by the clone's Uid is reused if it exists, otherwise
              // created and added.
              if (spRoomApp == null)
              {
                // The new entry takes the clone's Uid, the key used to look it up.
                spRoomApp = new RoomAppliance() { Uid = spRoom.Uid };
                project.ApplianceContainer.RoomApps.Add(spRoomApp);
              }

              // 特殊換気室の空調系統使用の機器設定
              spRoomApp.AcSystemUid = roomApp.AcSystemUid;
              // Runs backwards so RemoveAt does not shift entries not yet visited; inserting each
              // copy at index 0 keeps the original order, e.g. [A(ac), B, C(ac)] leaves the source
              // with [B] and the clone with [A, C].
              for (int j = roomApp.Infos.Count - 1; j >= 0; j--)
              {
                // Only air-conditioning appliance entries move to the clone; the rest stay with
                // the source room.
                if (roomApp.Infos[j].IsAcAppliance)
                {
                  // 関連機器から特殊換気室に必要なものだけ移動
                  RoomApplianceInfo info = roomApp.Infos[j].DeepClone<RoomApplianceInfo>();
                  spRoomApp.Infos.Insert(0, info);
                  // The source room gives up the moved entry.
                  roomApp.Infos.RemoveAt(j);
                }
              }
            }

            // 特殊換気室以外の分割室の系統に繋がっているダクトがない場合
            if (IsRemoveAcRoom(project, roomApp))
            {
              // 空調室削除
              project.AcContainer.Rooms.Remove(srcAcRoom);
              // When IsRemoveAcRoom returns true, the source air-conditioning room is removed and
              // the source room no longer refers to an air-conditioning system.
              roomApp.AcSystemUid = null;
            }
          }
        }

        // Runs for every room the loop visits, split or not, so the special-ventilation settings
        // are cleared on each of them.
        room.Ventilation.IsSpecialVentilation = false;
        room.Ventilation.SpecialVentilationLocation = null;
        room.Ventilation.SpecialVentilationValue = null;

        // 子の室数をリセット
        VRoom rVRoom = project.VContainer.Rooms.FirstOrDefault(r => r.RoomUid == room.Uid && r.IsChild == false);
        // A top-level ventilation room for this room gets its child count reset, since its child
        // has been detached above.
        if (rVRoom != null)
        {
          // Only the ventilation room whose IsChild is false is touched here.
          rVRoom.ChildCount = 0;
        }
      }
    }


    /// <summary>
    /// 空調機に接続したダクトに、空調室しか接続していなかった場合に空調機に紐づいた部屋を削除する。
    /// </summary>
    /// <param name="project">プロジェクト</param>
    /// <param name="roomApp">関連機器</param>
    static bool IsRemoveAcRoom(Project project, RoomAppliance roomApp)
    {
      // Starts true; it becomes false only when an outdoor-air or heat-exchange appliance is found
      // as described below.
      bool result = true;

      //関連機器に外調機または全熱交換器が
      //1つでも含まれていれば削除処理を行わない
      if (roomApp.Infos.Any(i => ProjectFileVersionUp.IsOAAOrHEX(i.SelectionInfo.Group.CategoryCode)))
      {
        // Any outdoor-air unit or heat exchanger among the room's own appliance entries keeps the
        // air-conditioning room.
        return false;
      }
      else
      {
        //指定室を含み且つ、給気源ではないダクトに関連するシステムを検索
        IEnumerable<VDuct> availableVDucts = project.VContainer.Ducts
                                                    .Where(d => d.IsNatural == false &&
                                                                d.IsPass == false &&
                                                                d.RoomConnections.Any(r => r.Uid == roomApp.Room.Uid && r.IsBase == false));
        // Only ducts that are neither natural nor pass ducts and that connect to the room as a
        // non-base room are checked.
        foreach (VDuct duct in availableVDucts)
        {

          // Systems using the duct as their supply or exhaust duct.
          IEnumerable<VSystem> systems = project.VContainer.Systems
                                                .Where(s => (s.SupplyDuctUid == duct.Uid || s.ExhaustDuctUid == duct.Uid));

          // One system linked to an outdoor-air or heat-exchange appliance is enough to keep the
          // room.
          foreach (VSystem system in systems)
          {
            // That appliance must belong to a room entry on the same air-conditioning system and
            // be bound to this ventilation system.
            if (project.ApplianceContainer.RoomApps.Any(a => a.AcSystemUid == roomApp.AcSystemUid &&
                                                             a.Infos.Any(i => ProjectFileVersionUp.IsOAAOrHEX(i.SelectionInfo.Group.CategoryCode) && i.VSystemUid == system.Uid)))
            {
              //システムは空調機に繋がっているので、
              //部屋は削除しない。
              return false;
            }
          }
        }
      }

      // True when no duct of the room reaches such an appliance, including when the room has no
      // qualifying ducts.
      return result;
    }


    /// <summary>
    /// 設計風量集計
    /// </summary>
    static void SetDesigningVentilationVolume(Project project)
    {
      // Visits each ventilation room and looks up a room with the same Uid; rooms with no match
      // are skipped.
      foreach (VRoom vRoom in project.VContainer.Rooms)
      {
        Room room = project.RoomContainer.Items.TryItem(vRoom.Uid);
        if (room != null)
        {
          // Direct input is switched off first so CalculationSpec recomputes the designed volume
          // instead of keeping a stored one.
          room.Ventilation.IsDesigningVolumeDirectInput = false;
          Room.CalculationSpec(project, room);
        }
      }
    }

    #region エアフロー

    /// <summary>エアフローの図の始点</summary>
    static readonly int NodeStartLeft = 6;
    static readonly int NodeStartTop = 6;
    static readonly int NodeIntervalX = 8;
    static readonly int NodeIntervalY = 4;
    static readonly int NodeHeight = 8;
    /// <summary>
    /// Vertical step between stacked nodes: 8 + 4 = 12.
    /// </summary>
    static readonly int NextNodeTop = NodeHeight + NodeIntervalY;
    static readonly int SupplyOpeningNodeLeft = NodeStartLeft;
    /// <summary>
    /// Column lefts derived from the start and 8-unit gaps: supply opening 6, supply appliance 32,
    /// air-conditioned room 58, non-air-conditioned room 102, exhaust appliance 146, exhaust
    /// opening 172.
    /// </summary>
    static readonly int SupplyVAppNodeLeft = SupplyOpeningNodeLeft + 18 + NodeIntervalX;
    static readonly int AirConditionRoomLeft = SupplyVAppNodeLeft + 18 + NodeIntervalX;
    static readonly int NonAirConditionRoomLeft = AirConditionRoomLeft + 36 + NodeIntervalX;
    static readonly int ExhaustVAppNodeLeft = NonAirConditionRoomLeft + 36 + NodeIntervalX;
    static readonly int ExhaustOpeningNodeLeft = ExhaustVAppNodeLeft + 18 + NodeIntervalX;

    /// <summary>ページ高さ</summary>
    static int SheetPageHeight = 0;

    /// <summary>接続線用抽出部屋区間風量集計</summary>
    static Dictionary<Guid, decimal?> AirVolumes = null;

    /// <summary>後続線情報</summary>
    static List<Tuple<VAirflowNode, VAirflowNode>> LinesInfo= null;

    /// <summary>部屋もしくは系統から配管部分を調べるときに探したノードリスト</summary>
    static Dictionary<Guid, VAirflowNode> SearchNodesCash = null;
    /// <summary>
    /// 室ごと給排気の計算中に存在、給排気通過ダクトの判定結果を
    /// 個別判定すると例外が発行するため計算した結果を保持するリスト
    /// </summary>
    static Dictionary<Guid, PassTypes> RoomPassTypes = null;

    /// <summary>
    /// 室関連から作成した未配線ノード
    /// 配線接続で空調室のノードを探すために空調室ノードの情報を保持する。
    /// </summary>
    class UnNownNode : VAirflowNode
    {
      /// <summary>
      /// Marks that BaseItemUid names a ventilation room; resolved through GetRoomNode.
      /// </summary>
      public bool BaseIsRoom { get; set; }
      /// <summary>
      /// Marks that BaseItemUid names a ventilation system; resolved through the system's airflow
      /// node.
      /// </summary>
      public bool BaseIsApp { get; set; }
      /// <summary>
      /// Key used for lookup and caching in GetNode.
      /// </summary>
      public Guid BaseItemUid { get; set; }
      /// <summary>
      /// A null room leaves BaseItemUid at its default, which GetNode still looks up as a room.
      /// </summary>
      public UnNownNode(VRoom vRoom)
      {
        this.BaseIsRoom = true;
        if (vRoom != null)
        {
          // Only the Uid is kept; the node itself is looked up after all nodes exist.
          this.BaseItemUid = vRoom.Uid;
        }
      }
      /// <summary>
      /// Built from a system, e.g. a root duct's system; a null system also leaves BaseItemUid at
      /// its default.
      /// </summary>
      public UnNownNode(VSystem vSystem)
      {
        this.BaseIsApp = true;
        if (vSystem != null)
        {
          // The system Uid is later mapped to the node stored in its VAirflowNodeUid.
          this.BaseItemUid = vSystem.Uid;
        }
      }
    }

    /// <summary>
    /// Classification used by AddPassLine: 不明 when undecided, otherwise one of the two sides of a
    /// pass duct.
    /// </summary>
    enum PassTypes
    {
      不明,
      給気,
      排気,
    }
    #endregion エアフロー

    /// <summary>
    /// エアフロー変換
    /// </summary>
    static void ConvertVAirflow(Project project)
    {
      // The airflow diagram and Gararis are rebuilt from scratch, so any existing sheets, nodes,
      // junctions, lines and Gararis are discarded.
      project.VAirflowContainer.Sheets.Clear();
      project.VAirflowContainer.Nodes.Clear();
      project.VAirflowContainer.Junctions.Clear();
      project.VAirflowContainer.Lines.Clear();
      project.VContainer.Gararis.Clear();

      // The shared static state is recreated on every conversion; each helper below reads or fills
      // these collections.
      AirVolumes = new Dictionary<Guid, decimal?>();
      LinesInfo = new List<Tuple<VAirflowNode, VAirflowNode>>();
      SearchNodesCash = new Dictionary<Guid, VAirflowNode>();
      RoomPassTypes = new Dictionary<Guid, PassTypes>();

      // The finally block resolves the queued lines and cleans up even if building the nodes
      // throws partway.
      try
      {
      #region 用途ごとに接続

        // One sheet per ventilation group; the sheet takes the group's Uid.
        foreach (VGroup vGroup in project.VContainer.Groups)
        {
          // 図面情報
          VAirflowSheet sheet = AddVAirflowSheet(project, vGroup);

          // ノード作成のための計算表示
          int nodeTop = NodeStartTop;

          // Rooms of the group are laid out downward in their container order.
          foreach (VRoom vRoom in project.VContainer.Rooms.Where(r => r.GroupUid == vGroup.Uid))
          {
            // ダクトグループ
            Dictionary<VDuctAirSectionTypes, Dictionary<VDuct, IList<VSystem>>> vDucts = GetVDucts(project, vRoom);
            // GetVDucts returns an empty dictionary for a room with no relevant ducts, and such a
            // room gets no node.
            if (vDucts.Any())
            {
              // 室の図面作成
              VAirflowNode node = AddRoomNode(project, sheet, vRoom, ref nodeTop);

              #region 給気側図面作成

              // The supply chain restarts at the room's row; lastSupplyNode carries the end of the
              // chain into the room line.
              VAirflowNode lastSupplyNode = null;
              int supplyNodeTop = nodeTop;
              // Supply ducts are processed in dictionary order, each drawn on its own row below
              // the previous one.
              foreach (KeyValuePair<VDuct,IList<VSystem>> pair in vDucts[VDuctAirSectionTypes.給気])
              {
                // 検査対象
                if (!pair.Key.IsPass && !pair.Key.IsFromExhaust)
                {
                  // 基準接続が存在する場合にのみ
                  VDuct.RoomConnection baseConnect = pair.Key.RoomConnections.FirstOrDefault(r => r.Uid == vRoom.Uid);
                  // The duct must list this room among its connections.
                  if (baseConnect != null)
                  {
                    // 室が空調対象もしくは非対効でも基準ダクトの場合
                    if (pair.Key.IsRoot == true || baseConnect.IsBase == false)
                    {
                      VAirflowNode firstNode = null;
                      // Reset per duct so one duct's chain never links into another's.
                      lastSupplyNode = null;

                      // 給気口から作成（子ダクトの場合は無し）
                      if (pair.Key.IsRoot == true)
                      {
                        // Only a root supply duct starts with an opening node in the leftmost
                        // column.
                        VAirflowNode oNode = AddOpeningNode(project, sheet, SupplyOpeningNodeLeft, ref supplyNodeTop);
                        if (firstNode == null)
                        {
                          firstNode = oNode;
                        }
                        lastSupplyNode = oNode;
                      }

                      // Systems arrive in descending supply position, the order GetVDucts
                      // produces.
                      foreach (VSystem system in pair.Value)
                      {
                        // 機器を作成
                        VAirflowNode vAppNode = AddVAppNode(project, sheet, system, VDuctAirSectionTypes.給気, ref supplyNodeTop);

                        // AddVAppNode returns null when no appliance is bound to the system or its
                        // category maps to no node type; such systems are left out of the chain.
                        if (vAppNode != null)
                        {
                          // 線を引く
                          AddAfterLine(lastSupplyNode, vAppNode);

                          // 下にノードの作成場所をずらす
                          supplyNodeTop += NextNodeTop;

                          if (firstNode == null)
                          {
                            firstNode = vAppNode;
                          }
                          lastSupplyNode = vAppNode;
                        }
                      }

                      // The loop advanced the row once past the last appliance; stepping back
                      // keeps the next duct from leaving an empty row.
                      if (firstNode != null)
                      {
                        // 機器の最後の作成場所へ戻す
                        supplyNodeTop -= NextNodeTop;
                      }

                      // 室を追加した線
                      AddAfterLine(lastSupplyNode, node);

                      // With no opening and no appliance, the room itself is the start of the
                      // chain for branch lines.
                      if (firstNode == null)
                      {
                        firstNode = node;
                      }

                      // 室から側路用の線を作成
                      AddSupplyBranchLine(project, vRoom, pair.Key, firstNode, lastSupplyNode);

                      // 次の線にために位置を下へ移す。
                      supplyNodeTop += NextNodeTop;
                    }
                  }
                }
              }
              #endregion 給気側図面作成

              #region 排気側図面作成
              // Exhaust rows also start at the room's row and grow independently; the room's next
              // row is the largest of the supply row, the exhaust row and one step below the room.
              int exhaustNodeTop = nodeTop;
              foreach (KeyValuePair<VDuct, IList<VSystem>> pair in vDucts[VDuctAirSectionTypes.排気])
              {
                // 開始はサブを作成した機器から作成場所を変更しない
                VAirflowNode lastExhaustNode = node;

                // 検査対象
                if (!pair.Key.IsPass)
                {
                  // 基準接続が存在する場合にのみ
                  VDuct.RoomConnection baseConnect = pair.Key.RoomConnections.FirstOrDefault(r => r.Uid == vRoom.Uid);
                  // The duct must list this room among its connections.
                  if (baseConnect != null)
                  {
                    // 室が空調対象もしくは非対効でも基準ダクトの場合
                    if (pair.Key.IsRoot == true || baseConnect.IsBase == false)
                    {
                      // Each exhaust chain starts from the room node itself.
                      VAirflowNode firstNode = null;

                      // Systems arrive in ascending exhaust position, as ordered in GetVDucts.
                      foreach (VSystem system in pair.Value)
                      {
                        // 機器を作成
                        VAirflowNode vAppNode = AddVAppNode(project, sheet, system, VDuctAirSectionTypes.排気, ref exhaustNodeTop);

                        // Systems with no mapped appliance are skipped, as on the supply side.
                        if (vAppNode != null)
                        {
                          // 線を引く
                          AddAfterLine(lastExhaustNode, vAppNode);

                          // 下にノードの作成場所をずらす
                          exhaustNodeTop += NextNodeTop;

                          if (firstNode == null)
                          {
                            firstNode = vAppNode;
                          }
                          lastExhaustNode = vAppNode;
                        }
                      }

                      // Undoes the extra row added after the last appliance.
                      if (firstNode != null)
                      {
                        // 機器の最後の作成場所へ戻す
                        exhaustNodeTop -= NextNodeTop;
                      }

                      // 排気口を作成
                      decimal? openingVolume = null;
                      // Decides the opening and its volume; a child duct, or a room exhaust
                      // setting with no remaining volume, gets no exhaust opening.
                      if (IsAddExhaustOpeningNode(project, pair.Key, ref openingVolume))
                      {
                        // 排気口を追加した線
                        VAirflowNode oNode = AddOpeningNode(project, sheet, ExhaustOpeningNodeLeft, ref exhaustNodeTop, openingVolume);
                        // The exhaust opening is appended after the last appliance, or directly
                        // after the room when there was none.
                        AddAfterLine(lastExhaustNode, oNode);

                        if (firstNode == null)
                        {
                          firstNode = oNode;
                        }
                      }

                      // 側路線を追加
                      AddExhaustBranchLine(project, vRoom, pair.Key, firstNode, lastExhaustNode);

                      // 下にノードの作成場所をずらす
                      exhaustNodeTop += NextNodeTop;
                    }
                  }
                }
              }
              #endregion 排気側図面作成

              // 最大値
              nodeTop = (new int[] { supplyNodeTop, exhaustNodeTop, nodeTop + NextNodeTop }).Max();
            }
          }
        }
        #endregion 用途ごとに接続

      }
      finally
      {
        // The container cache is cleared before lines are resolved against the newly added nodes
        // and junctions.
        project.VAirflowContainer.ClearCache();

        // 後続線追加
        AddAfterLine(project);

        // 通過線追加
        AddPassLine(project);

        // 室に空調機、ダクトに関連したら除去する
        foreach (RoomAppliance roomApp in project.ApplianceContainer.RoomApps.ToList())
        {
          // Runs backwards so removals do not skip entries; every entry bound to a ventilation
          // system is dropped, since the airflow now represents it.
          for (int i = roomApp.Infos.Count - 1; i >= 0; i--)
          {
            if (roomApp.Infos[i].VSystemUid != null)
            {
              roomApp.Infos.RemoveAt(i);
            }
          }

          // The loop runs over a copied list, so removing entries with no air-conditioning system
          // during the loop is allowed.
          if (roomApp.AcSystemUid == null)
          {
            project.ApplianceContainer.RoomApps.Remove(roomApp);
          }
        }

        // 変数のクリア
        LinesInfo.Clear();
        // The line queue and node cache are released once the lines exist.
        LinesInfo = null;
        SearchNodesCash.Clear();
        // GetNode and GetRoomNode are never called after this point in the conversion.
        SearchNodesCash = null;
      }
    }


    /// <summary>
    /// 指定室に接続した空調可否ダクトを取得
    /// Mapで余計なダクトを除外する。
    /// </summary>
    /// <param name="project">プロジェクト</param>
    /// <param name="vRoom">空調室</param>
    static Dictionary<VDuctAirSectionTypes, Dictionary<VDuct, IList<VSystem>>> GetVDucts(Project project, VRoom vRoom)
    {
      // Each map is keyed by duct, then by position on that duct, so systems can be ordered by
      // position later.
      Dictionary<VDuct, Dictionary<int, VSystem>> supply = new Dictionary<VDuct, Dictionary<int, VSystem>>();
      Dictionary<VDuct, Dictionary<int, VSystem>> exhaust = new Dictionary<VDuct, Dictionary<int, VSystem>>();

      // 部屋に紐づいた空調可否を列挙
      RoomAppliance roomApp = project.ApplianceContainer.RoomApps.TryItem(vRoom.Uid);
      // Systems come from the room's appliance entries that are ventilation appliances with a
      // bound system.
      if (roomApp != null)
      {
        foreach (RoomApplianceInfo info in roomApp.Infos)
        {
          // 系統が紐づいていることを保証してマップ作成
          if (info.IsVAppliance && info.VSystem!= null)
          {
            // A system with a supply duct goes into the supply map under its supply position.
            if (info.VSystem.SupplyDuct != null)
            {
              // 給気ダクトの情報
              if (!supply.ContainsKey(info.VSystem.SupplyDuct))
              {
                supply.Add(info.VSystem.SupplyDuct, new Dictionary<int, VSystem>());
              }
              // Dictionary.Add throws if two systems sharing this duct have the same supply
              // position.
              supply[info.VSystem.SupplyDuct].Add(info.VSystem.SupplyPosition, info.VSystem);
            }
            if( info.VSystem.ExhaustDuct != null)
            {
              // 排気ダクトの情報
              if (!exhaust.ContainsKey(info.VSystem.ExhaustDuct))
              {
                exhaust.Add(info.VSystem.ExhaustDuct, new Dictionary<int, VSystem>());
              }
              // Same rule for exhaust: one system per exhaust position on a duct.
              exhaust[info.VSystem.ExhaustDuct].Add(info.VSystem.ExhaustPosition, info.VSystem);
            }
          }
        }
      }

      // Records that the room touches an air-conditioning duct, even if that duct is later
      // skipped.
      bool hasRootDuct = false;
      foreach (VDuct vDuct in project.VContainer.Ducts)
      {
        // 接続していないダクトを除外
        if (vDuct.RoomConnections.Any(r => r.Uid == vRoom.Uid))
        {
          // 空調ダクトで系統または機器に接続済みのダクトは除外
          if(vDuct.SpecificType == ModelConstants.VDuctSpecificTypes.空調)
          {
            // Air-conditioning ducts already tied to a system are skipped; the others fall through
            // to the supply or exhaust check below.
            hasRootDuct = true;
            if(supply.ContainsKey(vDuct) ||
               exhaust.ContainsKey(vDuct) ||
               project.VContainer.Systems.Any(s => s.SupplyDuctUid == vDuct.Uid || s.ExhaustDuctUid == vDuct.Uid)
              )
            {
              continue;
            }
          }
          // Every other duct of the room is added with an empty system map, so it still gets drawn
          // with openings or branches only.
          if (vDuct.IsSupply == true)
          {
            if (!supply.ContainsKey(vDuct))
            {
              supply.Add(vDuct, new Dictionary<int, VSystem>());
            }
          }
          else if( vDuct.IsExhaust == true)
          {
            if(!exhaust.ContainsKey(vDuct))
            {
              exhaust.Add(vDuct, new Dictionary<int, VSystem>());
            }
          }

        }
      }

      // Result is empty when nothing qualifies; otherwise it always has both a supply and an
      // exhaust section, possibly empty.
      Dictionary<VDuctAirSectionTypes, Dictionary<VDuct, IList<VSystem>>> result = new Dictionary<VDuctAirSectionTypes, Dictionary<VDuct, IList<VSystem>>>();
      if (supply.Any() || exhaust.Any())
      {
        result.Add(VDuctAirSectionTypes.給気, new Dictionary<VDuct, IList<VSystem>>());
        if (supply.Any())
        {
          // 給気位置順に並び替えをした給気部分
          foreach (KeyValuePair<VDuct, Dictionary<int, VSystem>> pair in supply)
          {
            result[VDuctAirSectionTypes.給気].Add(pair.Key, new List<VSystem>());
            // Supply systems are listed in descending position, e.g. positions 1, 3, 2 give 3, 2,
            // 1.
            foreach (KeyValuePair<int, VSystem> sPair in pair.Value.OrderByDescending(x => x.Key))
            {
              result[VDuctAirSectionTypes.給気][pair.Key].Add(sPair.Value);
            }
          }
        }

        result.Add(VDuctAirSectionTypes.排気, new Dictionary<VDuct, IList<VSystem>>());
        if (exhaust.Any())
        {
          // 排気位置順に並び替えをした排気部分
          foreach (KeyValuePair<VDuct, Dictionary<int, VSystem>> pair in exhaust)
          {
            result[VDuctAirSectionTypes.排気].Add(pair.Key, new List<VSystem>());
            // Exhaust systems are listed in ascending position, e.g. 1, 3, 2 give 1, 2, 3.
            foreach (KeyValuePair<int, VSystem> sPair in pair.Value.OrderBy(x => x.Key))
            {
              result[VDuctAirSectionTypes.排気][pair.Key].Add(sPair.Value);
            }
          }
        }
      }
      else if(hasRootDuct)
      {
        // A room touching only linked air-conditioning ducts still gets two empty sections, so a
        // room node is drawn without any chains.
        result.Add(VDuctAirSectionTypes.給気, new Dictionary<VDuct, IList<VSystem>>());
        result.Add(VDuctAirSectionTypes.排気, new Dictionary<VDuct, IList<VSystem>>());
      }

      // Keys, when present, are exactly the supply and exhaust section types.
      return result;
    }

    /// <summary>
    /// 指定ダクトから排気口の必要可否チェック
    /// </summary>
    static bool IsAddExhaustOpeningNode(Project project, VDuct vDuct, ref decimal? openingVolume)
    {
      bool result;

      // Child ducts never get their own exhaust opening.
      if (!vDuct.IsRoot)
      {
        // e.g. バストイレの室にて室に影響のない子ダクト => 排気口は準備しない
        result = false;
      }
      else
      {
        // For a room exhaust setting, the opening carries the volume left after the child ducts.
        if (vDuct.IsRoomExhaustSetting)
        {
          // Sum of the child ducts' volumes; a missing volume counts as 0.
          decimal roomAirValume = 0;

          foreach (Guid childUid in vDuct.ConnectDuctUidList)
          {
            VDuct childDuct = project.VContainer.Ducts.TryItem(childUid);
            // Unknown child Uids are ignored; each child contributes the volume of its first room
            // connection.
            if (childDuct != null)
            {
              // 基準室接続
              roomAirValume += childDuct.RoomConnections.First().AirVolume ?? 0;
            }
          }

          // 子ダクトの合計値を電卓値から減らす
          openingVolume = (vDuct.BaseRoomConnection.AirVolume ?? 0) - roomAirValume;

          // 0以下の場合は、nullにする
          openingVolume = (openingVolume.Value > 0) ? openingVolume : null;

          // 準備できた
          result = openingVolume != null;
        }
        else
        {
          // Any other root duct gets an opening with no preset volume.
          openingVolume = null;
          result = true;
        }

      }

      // With a room exhaust setting, e.g. base volume 300 and children 100 + 50, the opening gets
      // 150 and true; a remainder of 0 or less gives null and false.
      return result;
    }

    /// <summary>
    /// エアフローシートの追加
    /// </summary>
    static VAirflowSheet AddVAirflowSheet(Project project, VGroup vGroup)
    {
      // 初期情報
      bool init = !project.VAirflowContainer.Sheets.Any();

      // The sheet shares its Uid and name with the group and starts at one page.
      VAirflowSheet sheet = new VAirflowSheet()
      {
        Uid = vGroup.Uid,
        Name = vGroup.Name,
        PageCount = 1
      };

      project.VAirflowContainer.Sheets.Add(sheet);
      // Only the first sheet becomes active and sets the page height for every sheet, e.g. a full
      // height of 300 gives 200 after dividing by 1.5 and truncating.
      if (init == true)
      {
        project.VAirflowContainer.ActiveSheetUid = vGroup.Uid;

        // ページサイズ半分が1ページのノード最大数
        // ページサイズはシミュレーション系統用図表を基準にする。
        SheetPageHeight = (int)(project.VAirflowContainer.GetAllPageSize(sheet).Height / 1.5f);
      }

      return sheet;
    }


    /// <summary>
    /// 現在のノード数からページ数を適正化する
    /// </summary>
    /// <param name="sheet">シート情報</param>
    /// <param name="nodeTop">現状ノード配置情報</param>
    static void CheckNewPage(VAirflowSheet sheet, ref int nodeTop)
    {
      // Finds the first page whose bottom lies below the node's bottom edge.
      for (int i = 1; i <= sheet.PageCount; i++)
      {
        // Page i ends at i times the page height, e.g. 200, 400 for a height of 200.
        int lastNodeYMax = (i * SheetPageHeight);
        // The node fits when its top plus the 8-unit height is below that limit.
        if (nodeTop + NodeHeight < lastNodeYMax)
        {
          // 今回の表示高さ以下
          break;
        }
        else if (i == sheet.PageCount && sheet.PageCount < 30)
        {
          // 最終ページを超えた場合はページを追加
          sheet.PageCount += 1;
          // At most one page is added per call and the count stops at 30; e.g. height 200, one
          // page, top 195 gives 203 ≥ 200, so the sheet grows to 2 pages.
          break;
        }
      }
    }


    /// <summary>
    /// 室を作成
    /// </summary>
    /// <param name="sheet">シート情報</param>
    /// <param name="vRoom">空調室</param>
    /// <param name="nodeTop">ノード配置場所</param>
    static VAirflowNode AddRoomNode(Project project, VAirflowSheet sheet, VRoom vRoom, ref int nodeTop)
    {
      // 部屋ノード作成
      int nodeLeft = vRoom.Room.IsAirCondition ? AirConditionRoomLeft : NonAirConditionRoomLeft;

      // 現状のノード数から、配置ページ数を適正化する
      CheckNewPage(sheet, ref nodeTop);

      // The room node takes the ventilation room's Uid and records the room it stands for in
      // RoomUid.
      VAirflowNode roomVAirflowNode = new VAirflowNode()
      {
        Uid = vRoom.Uid,
        SheetUid = sheet.Uid,
        Location = new VAirflowPoint(nodeLeft, nodeTop),
        NodeType = VAirflowNode.NodeTypes.室,
        RoomUid = vRoom.RoomUid,
      };
      // Air-conditioned rooms sit in the left room column, others in the right one.
      project.VAirflowContainer.Nodes.Add(roomVAirflowNode);

      // 作成した室の入出口作成
      AddJunction(project, roomVAirflowNode, VAirflowJunction.GateTypes.入口, null);
      // Each room node gets one entrance and one exit junction, with no preset volume.
      AddJunction(project, roomVAirflowNode, VAirflowJunction.GateTypes.出口, null);

      return roomVAirflowNode;
    }

    /// <summary>
    /// 換気口ノードの追加
    /// </summary>
    static VAirflowNode AddOpeningNode(Project project, VAirflowSheet sheet, int nodeLeft, ref int nodeTop, decimal? airVolume = null)
    {
      // 現状のノード数から、配置ページ数を適正化する
      CheckNewPage(sheet, ref nodeTop);

      // Openings are always named with the Japanese text above and are placed at the given column.
      VAirflowNode node = new VAirflowNode()
      {
        SheetUid = sheet.Uid,
        Location = new VAirflowPoint(nodeLeft, nodeTop),
        NodeType = VAirflowNode.NodeTypes.換気口,
        Name = "ガラリ",
      };
      project.VAirflowContainer.Nodes.Add(node);

      // 作成した換気口の入出口作成
      AddJunction(project, node, VAirflowJunction.GateTypes.入口, airVolume);
      // A given volume is stored on both junctions and marked as input; with null both stay unset.
      AddJunction(project, node, VAirflowJunction.GateTypes.出口, airVolume);

      return node;
    }


    /// <summary>
    /// 換気機器ノードの追加
    /// </summary>
    /// <param name="project">プロジェクト</param>
    /// <param name="sheet">シート</param>
    /// <param name="vSystem">系統情報</param>
    /// <param name="airSectionType">給排区分</param>
    /// <param name="nodeTop">次のノード配置位置</param>
    static VAirflowNode AddVAppNode(Project project, VAirflowSheet sheet, VSystem vSystem, VDuctAirSectionTypes airSectionType, ref int nodeTop)
    {
      VAirflowNode result = null;

      // The first appliance bound to the system decides the node type and volume; with none, no
      // node is made.
      ApplianceInfo applianceInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(i => i.VSystemUid == vSystem.Uid);
      if (applianceInfo != null)
      {
        VAirflowNode.NodeTypes nodeType = VAirflowNode.NodeTypes.None;

        // The category code picks the node type; several categories produce a node only on the
        // supply side.
        switch (applianceInfo.SelectionInfo.Group.CategoryCode)
        {
          case EqDataConstants.ApplianceCategoryCodes.FreshAirFan:
            nodeType = VAirflowNode.NodeTypes.給気ファン;
            break;
          case EqDataConstants.ApplianceCategoryCodes.SmokeControlFan:
            nodeType = VAirflowNode.NodeTypes.排気ファン;
            break;
          case EqDataConstants.ApplianceCategoryCodes.LightingExhFan:
            // e.g. 「形式」に給排入っている場合のみ給排
            string applianceName = applianceInfo.Spec.GetStringValue(ApplianceSpecItemKeys.ApplianceName);
            // For this category the appliance name decides: names containing the marker text
            // become a combined supply and exhaust fan, the rest follow the duct side.
            if (applianceName.Contains("給排"))
            {
              nodeType = VAirflowNode.NodeTypes.給排同時ファン;
            }
            else
            {
              nodeType = (airSectionType == VDuctAirSectionTypes.給気) ? VAirflowNode.NodeTypes.機械給気 : VAirflowNode.NodeTypes.機械排気;
            }
            break;
          case EqDataConstants.ApplianceCategoryCodes.CookingUnit:
            // On the exhaust side these categories map to None, so no node is created.
            nodeType = (airSectionType == VDuctAirSectionTypes.給気) ? VAirflowNode.NodeTypes.厨房給気 : VAirflowNode.NodeTypes.None;
            break;
          case EqDataConstants.ApplianceCategoryCodes.AirWasherUnit:
            nodeType = (airSectionType == VDuctAirSectionTypes.給気) ? VAirflowNode.NodeTypes.排煙給気 : VAirflowNode.NodeTypes.None;
            break;
          case EqDataConstants.ApplianceCategoryCodes.SmokeAirUnit:
            nodeType = (airSectionType == VDuctAirSectionTypes.給気) ? VAirflowNode.NodeTypes.電気室給気 : VAirflowNode.NodeTypes.None;
            break;
          case EqDataConstants.ApplianceCategoryCodes.Blowout_UnpackingRoom1:
            nodeType = (airSectionType == VDuctAirSectionTypes.給気) ? VAirflowNode.NodeTypes.特機室給気 : VAirflowNode.NodeTypes.None;
            break;
          default:
            nodeType = VAirflowNode.NodeTypes.None;
            break;
        }

        // None means the system is left out of the diagram.
        if (nodeType != VAirflowNode.NodeTypes.None)
        {
          // Supply appliances go in the left appliance column, exhaust appliances in the right
          // one.
          int nodeLeft = (airSectionType == VDuctAirSectionTypes.給気) ? SupplyVAppNodeLeft : ExhaustVAppNodeLeft;

          // 現状のノード数から、配置ページ数を適正化する
          CheckNewPage(sheet, ref nodeTop);

          result = new VAirflowNode()
          {
            SheetUid = sheet.Uid,
            Location = new VAirflowPoint(nodeLeft, nodeTop),
            NodeType = nodeType,
            Name = applianceInfo.Number,
          };
          // Only nodes that were actually created reach the junction and volume step below.
          project.VAirflowContainer.Nodes.Add(result);
        }
      }


      if (result != null)
      {
         VAirflowJunction entrJunction = AddJunction(project, result, VAirflowJunction.GateTypes.入口, null);
         // One entrance and one exit, both left without a preset volume.
         VAirflowJunction exitsJunction = AddJunction(project, result, VAirflowJunction.GateTypes.出口, null);

        // 風量
        decimal? airVolume = null;
        // A supply duct takes precedence; the spec volume is used, or else the sum of the duct's
        // room connection volumes with missing values as 0.
        if (vSystem.SupplyDuctUid.HasValue)
        {
          airVolume = applianceInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.AirVolumeSupply);

          if (!airVolume.HasValue)
          {
            airVolume = vSystem.SupplyDuct.RoomConnections.Sum(r => r.AirVolume ?? 0);
          }
        }
        else if (vSystem.ExhaustDuctUid.HasValue)
        {
          // Exhaust-only systems use the exhaust spec volume, with the same fallback to the duct's
          // connection volumes.
          airVolume = applianceInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.AirVolumeExhaust);

          if (!airVolume.HasValue)
          {
            airVolume = vSystem.ExhaustDuct.RoomConnections.Sum(r => r.AirVolume ?? 0);
          }
        }

        // 台数掛けをする
        if (airVolume != 0 && airVolume != null)
        {
          // A non-zero volume is multiplied by the unit count, with a missing count as 0, e.g. 150
          // with 2 units gives 300.
          airVolume = airVolume.Value * applianceInfo.Count.GetValueOrDefault();
        }

        // エアフロー入力可能範囲にする
        airVolume = VContainer.GetEffectiveRangeAirVolume(airVolume);

        // 接続線計算用
        AirVolumes.Add(entrJunction.Uid, airVolume);
        // Both junction Uids map to the same volume; Dictionary.Add throws if a junction Uid is
        // already present.
        AirVolumes.Add(exitsJunction.Uid, airVolume);

        // 系統側への機器を参照させる
        vSystem.VAirflowNodeUid = result.Uid;

        // 空調可否で使用されていない静圧はダクト摩擦抵抗に移す
        vSystem.AirVolume = airVolume;
        // The duct resistance spec value becomes the system's duct friction.
        vSystem.DuctFriction = applianceInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.DuctResistance);
        // The friction counts as input whenever a designed static pressure exists.
        vSystem.IsDuctFrictionInput = vSystem.DesigningStaticPressure != null;

        // 套管を追加する際に再集計処理が設置場所を上書きするため、ここで更新する。
        vSystem.InstallationFloorUid = ApplianceContainer.GetApplianceLocationFloorUid(applianceInfo.Spec);
        // Installation floor and room are taken from the appliance spec here, before later
        // processing.
        vSystem.InstallationRoomUid = ApplianceContainer.GetApplianceLocationRoomUid(applianceInfo.Spec);
      }

      return result;
    }


    /// <summary>
    /// ノードの入出口作成
    /// </summary>
    static VAirflowJunction AddJunction(Project project, VAirflowNode node, VAirflowJunction.GateTypes gateType, decimal? airVolume = null)
    {
      // 入口
      VAirflowJunction junction = new VAirflowJunction()
      {
        SheetUid = node.SheetUid,
        NodeUid = node.Uid,
        GateType = gateType,
        AirVolume = airVolume,
        IsAirVolumeInput = (airVolume != null)
      };

      // The junction is added to the container in order, after any earlier junctions of the same
      // node.
      project.VAirflowContainer.Junctions.Add(junction);

      return junction;
    }


    /// <summary>
    /// 後続線の作成
    /// </summary>
    static void AddLine(Project project, VAirflowNode startNode, VAirflowNode endNode)
    {
      // Lines run from the first exit junction of the start node.
      VAirflowContainer container = project.VAirflowContainer;

      // 前の分岐線から出る線にする
      VAirflowJunction startJunction = container.GetNodeJunctions(startNode, VAirflowJunction.GateTypes.出口).FirstOrDefault();
      VAirflowPoint startPoint = GetJunctionPoint(container, startJunction);

      // 頂点の作成処理
      Guid? endJunctionUid = null;
      IList<VAirflowPoint> vertexs;
      // With an end node, the line ends at its first entrance junction and the vertices are routed
      // between the two points.
      if (endNode != null)
      {
        // 次の分岐点に着く線にする
        VAirflowJunction endJunction = container.GetNodeJunctions(endNode, VAirflowJunction.GateTypes.入口).FirstOrDefault();
        VAirflowPoint endPoint = GetJunctionPoint(container, endJunction);

        // The end junction is recorded so the line is stored as connected.
        endJunctionUid = endJunction.Uid;

        vertexs = VAirflowLine.CreateLineVertexes(startPoint, endPoint, startJunction, endJunction);
      }
      else
      {
        // 形をある程度残したまま
        vertexs = new List<VAirflowPoint>()
            {
                startPoint,
                startPoint.ToOffset(NodeIntervalX / 2, 0),
                startPoint.ToOffset(NodeIntervalX / 2, NodeIntervalY),
                startPoint.ToOffset(NodeIntervalX, NodeIntervalY),
            };
      }

      // 線の作成
      VAirflowLine line = new VAirflowLine()
      {
        SheetUid = startJunction.SheetUid,
        StartJunctionUid = startJunction.Uid,
        EndJunctionUid = endJunctionUid,
        Vertexes = vertexs
      };

      // Without an end node the line is a short stub with no end junction: offsets (0,0), (4,0),
      // (4,4), (8,4) from the start.
      container.Lines.Add(line);
    }


    /// <summary>
    /// 分岐先の位置を取得する。
    /// </summary>
    /// <param name="container">エアフローリスト情報</param>
    /// <param name="junction">分岐点情報</param>
    static VAirflowPoint GetJunctionPoint(VAirflowContainer container, VAirflowJunction junction)
    {
      // Resolves the owning node, then uses all its junctions to find this junction's slot.
      VAirflowNode node = container.Nodes.TryItem(junction.NodeUid);
      IEnumerable<VAirflowJunction> nodeJunctions = container.GetNodeJunctions(node, VAirflowJunction.GateTypes.None);

      return GetJunctionPoint(container, junction, nodeJunctions);
    }

    /// <summary>
    /// 分岐先の位置を取得する。
    /// </summary>
    /// <param name="container">エアフローリスト情報</param>
    /// <param name="junction">分岐点情報</param>
    /// <param name="nodeJunctions">該当機器の分岐点情報</param>
    static VAirflowPoint GetJunctionPoint(VAirflowContainer container, VAirflowJunction junction, IEnumerable<VAirflowJunction> nodeJunctions)
    {
      VAirflowPoint result;

      VAirflowNode node = container.Nodes.TryItem(junction.NodeUid);

      // 同じ入口/出口でフィルタリング
      List<VAirflowJunction> gateJunctions = nodeJunctions.Where(item => item.GateType == junction.GateType).ToList();

      // 指定分岐点のインデックス検索
      int gateIndex = gateJunctions.IndexOf(junction);

      // Entrances start at the node's left edge; exits shift right by the node width.
      result = node.Location;
      if (junction.GateType == VAirflowJunction.GateTypes.出口)
      {
        // 更に右へ移動して接続
        result.X += node.Width;
      }

      // 分岐線ステップでそれぞれの線の発着点をずらす。
      const int topMargin = 4;
      const int jSetp = 4;
      const float jTextHeight = 2;
      // Junctions of the same gate stack downward by their index: Y grows by 4 + 2 + index × 4,
      // e.g. the second exit sits 10 units below the node top.
      result.Y += topMargin + Convert.ToInt32(jTextHeight) + gateIndex * jSetp;

      return result;
    }


    /// <summary>
    /// エアフロー-後続線
    /// </summary>
    static void AddAfterLine(VAirflowNode fromNode, VAirflowNode toNode)
    {
      // A missing start node means there is nothing to draw from, so nothing is queued.
      if(fromNode == null)
      {
        return;
      }
      // Only queued here; AddAfterLine(project) turns the pair into a line once all nodes exist.
      LinesInfo.Add(new Tuple<VAirflowNode, VAirflowNode>(fromNode, toNode));
    }

    /// <summary>
    /// エアフロー-側路線
    /// e.g）バストイレ 在室区画の外壁面　ごとの基準室以外の室へ流れる線
    /// </summary>
    static void AddSupplyBranchLine(Project project, VRoom vRoom, VDuct vDuct, VAirflowNode firstNode, VAirflowNode lastNode)
    {
      VContainer vContainer = project.VContainer;

      // Root supply duct: the chain's last node feeds every other room on the same duct.
      if (vDuct.IsRoot)
      {
        // 室と部屋の集合部分
        if (lastNode != null)
        {
          // 接続繋がっているダクトのルートを調べる
          foreach (VDuct.RoomConnection conn in vDuct.RoomConnections)
          {
            if(conn.Uid != vRoom.Uid)
            {
              // A connected room in another group is cleared to null.
              VRoom connVRoom = vContainer.Rooms.TryItem(conn.Uid);
              if ((connVRoom != null) && (connVRoom.GroupUid != vRoom.GroupUid))
              {
                // 室が存在してるが違う用途グループの場合は検索しない
                connVRoom = null;
              }

              // The room is resolved later by Uid; a cleared room yields an unresolved entry keyed
              // by the default Uid.
              AddAfterLine(lastNode, new UnNownNode(connVRoom));
            }
          }
        }
      }
      else
      {
        // 基準室とダクト出口
        if (firstNode != null)
        {
          // 基準室から接続した室があるか調べる
          VDuct.RoomConnection baseRoom = vDuct.RoomConnections.FirstOrDefault(r => r.IsBase);
          // Child supply duct: the line comes from the system feeding the base room's root duct
          // into this chain's first node.
          if (baseRoom != null)
          {
            VRoom baseVRoom = vContainer.Rooms.TryItem(baseRoom.Uid);
            if (baseVRoom != null)
            {
              // 繋がっているダクトのルートを調べる
              // ※位置が一致するルートまで調べる
              VDuct rootDuct = vContainer.Ducts.FirstOrDefault(d => d.IsRoot == true &&
                                                                    d.IsSupply == true &&
                                                                    d.RoomConnections.Any(r => r.Uid == baseRoom.Uid && r.Position == baseRoom.Position));
              // The root duct must be a supply duct connecting the same base room at the same
              // position.
              if (rootDuct != null)
              {
                // システムは給気位置順に位置設定されている
                VSystem connSystem = vContainer.Systems
                                               .Where(s => s.SupplyDuctUid == rootDuct.Uid && s.SupplyPosition >= vDuct.BranchIndex)
                                               .OrderBy(s => s.SupplyPosition)
                                               .FirstOrDefault();
                // Takes the first system at or after the duct's branch index in supply position
                // order, e.g. positions 1, 3, 5 with branch index 2 pick 3.
                if (connSystem != null)
                {
                  VAirflowNode endNode = firstNode;

                  VRoom resultVRoom = vContainer.Rooms.TryItem(baseRoom.Uid);
                  // When the base room is in another group, the line becomes a stub with no end.
                  if( resultVRoom.GroupUid != vRoom.GroupUid)
                  {
                    // 室が存在してるが違う用途グループの場合は接続しない
                    endNode = null;
                  }

                  AddAfterLine(new UnNownNode(connSystem), endNode);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// エアフロー-側路排気線
    /// e.g）バストイレ 在室区画の内壁面
    /// </summary>
    static void AddExhaustBranchLine(Project project, VRoom vRoom, VDuct vDuct, VAirflowNode firstNode, VAirflowNode lastNode)
    {
      VContainer vContainer = project.VContainer;

      // Room exhaust setting: the chain's last node leads to the room of each child duct.
      if (vDuct.IsRoomExhaustSetting)
      {
        // 室内排気部分
        // e.g.１）バストイレ 在室区画の内壁面
        if (lastNode != null)
        {
          // 繋がっている子ダクトを調べる
          foreach (Guid uid in vDuct.ConnectDuctUidList)
          {
            VDuct childDuct = vContainer.Ducts.TryItem(uid);
            if((childDuct != null) && childDuct.RoomConnections.Any())
            {
              // The child's first connection names its room; a room in another group is cleared to
              // null.
              VRoom childVRoom = vContainer.Rooms.TryItem(childDuct.RoomConnections.First().Uid);
              if ((childVRoom != null) && (childVRoom.GroupUid != vRoom.GroupUid))
              {
                childVRoom = null;
              }
              AddAfterLine(lastNode, new UnNownNode(childVRoom));
            }
          }
        }
      }

      // Root exhaust duct: each non-base room other than this one flows into this chain's first
      // node.
      if (vDuct.IsRoot)
      {
        // 基準室とダクト入口にて
        if (firstNode != null)
        {
          // 室の在室から作成する側路ダクト
          // e.g.１）バストイレ 在室区画の外壁部分
          foreach(VDuct.RoomConnection conn in vDuct.RoomConnections)
          {
            if(!conn.IsBase && conn.Uid != vRoom.Uid)
            {
              VRoom connVRoom = vContainer.Rooms.TryItem(conn.Uid);
              if(connVRoom != null)
              {
                VAirflowNode endNode = firstNode;

                // A room in another group gives a stub line instead of crossing sheets.
                if(connVRoom.GroupUid != vRoom.GroupUid)
                {
                  endNode = null;
                }

                AddAfterLine(new UnNownNode(connVRoom), endNode);
              }
            }
          }
        }
      }
      else
      {
        // 基準室とダクト出口
        if (lastNode != null)
        {
          // 基準室から接続した室があるか調べる
          VDuct.RoomConnection baseRoom = vDuct.RoomConnections.FirstOrDefault(r => r.IsBase);
          // Child exhaust duct: the chain's last node leads to the system on the base room's root
          // exhaust duct.
          if (baseRoom != null)
          {
            VDuct rootDuct = vContainer.Ducts.FirstOrDefault(d => d.IsRoot == true &&
                                                                  d.IsExhaust == true &&
                                                                  d.RoomConnections.Any(r => r.Uid == baseRoom.Uid && r.Position == baseRoom.Position));
            if(rootDuct != null)
            {
              // システムは排気位置順に位置設定されている
              VSystem connSystem = vContainer.Systems
                                             .Where(s => s.ExhaustDuctUid == rootDuct.Uid  && s.ExhaustPosition >= vDuct.BranchIndex)
                                             .OrderBy(s => s.ExhaustPosition)
                                             .FirstOrDefault();
              // The first system at or after the branch index in exhaust position order is chosen;
              // it is cleared when the base room is in another group.
              if(connSystem != null)
              {
                VRoom resultVRoom = vContainer.Rooms.TryItem(baseRoom.Uid);
                if(resultVRoom.GroupUid != vRoom.GroupUid)
                {
                  connSystem = null;
                }
              }

              AddAfterLine(lastNode, new UnNownNode(connSystem));
            }
          }
        }
      }
    }

    /// <summary>
    /// ダミーノードでない場合は、そのまま。
    /// ダミーノードであれば、探してから戻す。
    /// </summary>
    /// <returns>ノード</returns>
    static VAirflowNode GetNode(Project project, VAirflowNode nodeInfo)
    {
      // Plain nodes, and null, are returned as they are; only unresolved entries need a lookup.
      if (nodeInfo == null || nodeInfo.GetType() == typeof(VAirflowNode))
      {
        // 本当は作りたかった分岐点
        return nodeInfo;
      }
      else if (nodeInfo.GetType() == typeof(UnNownNode))
      {
        // 運用中ファイルの代わりに配線のために作ったダミーの分岐点
        UnNownNode node = (UnNownNode)nodeInfo;

        // 探索キャッシュがあるか調べる
        if (SearchNodesCash.ContainsKey(node.BaseItemUid))
        {
          // Earlier lookups, including those that found nothing, are answered from the cache.
          return SearchNodesCash[node.BaseItemUid];
        }

        if (node.BaseIsRoom)
        {
          // Room entries resolve to the room's node through GetRoomNode, which caches on its own.
          return GetRoomNode(project, node.BaseItemUid);
        }
        else
        {
          // 接続点が見つからない場合
          VAirflowNode resultNode = null;

          if (node.BaseIsApp)
          {
            VSystem vSystem = project.VContainer.Systems.TryItem(node.BaseItemUid);
            if (vSystem != null)
            {
              // System entries resolve to the node whose Uid the system stored in AddVAppNode.
              resultNode = project.VAirflowContainer.Nodes.TryItem(vSystem.VAirflowNodeUid);
            }
          }

          // キャッシュ追加
          SearchNodesCash.Add(node.BaseItemUid, resultNode);

          // Null when the system has no airflow node; the caller then skips or stubs the line.
          return resultNode;
        }
      }

      // Any other node subtype resolves to null.
      return null;
    }

    /// <summary>
    /// 指定された室UidからエアフローノードのUidを探し出す。
    /// </summary>
    /// <param name="project">プロジェクト</param>
    /// <param name="vRoomUid">空調室Uid</param>
    /// <returns>指定された空調室に関連したノード</returns>
    static VAirflowNode GetRoomNode(Project project, Guid vRoomUid)
    {
      // 探索キャッシュがあるか調べる
      if (SearchNodesCash.ContainsKey(vRoomUid))
      {
        // Rooms and systems share one cache keyed by Uid.
        return SearchNodesCash[vRoomUid];
      }

      // 検索にはかなり時間が掛かるため、キャッシュの機能を追加する
      VAirflowNode result = project.VAirflowContainer.Nodes.FirstOrDefault(n => n.NodeType == VAirflowNode.NodeTypes.室 &&
                                                                                n.RoomUid == vRoomUid);

      // キャッシュ追加
      SearchNodesCash.Add(vRoomUid, result);

      // The first room node whose RoomUid equals the given Uid; a miss is cached as null too.
      return result;
    }

    /// <summary>
    /// ここで追加した線から後続線を作成する
    /// </summary>
    static void AddAfterLine(Project project)
    {
      // Lines are built in the order they were queued; an unresolved start skips the line, an
      // unresolved end gives a stub.
      foreach (Tuple<VAirflowNode,VAirflowNode> info in LinesInfo)
      {
        VAirflowNode startFirstNode = GetNode(project, info.Item1);
        if (startFirstNode != null)
        {
          VAirflowNode endlastNode = GetNode(project, info.Item2);
          AddLine(project, startFirstNode, endlastNode);
        }
      }
    }

    /// <summary>
    /// ここで追加した線から通過線を作成する
    /// </summary>
    static void AddPassLine(Project project)
    {
      // Only exhaust pass ducts joining at least two rooms produce pass lines.
      foreach (VDuct vDuct in project.VContainer.Ducts)
      {
        if (vDuct.IsExhaust == true &&
            vDuct.IsPass == true &&
            vDuct.RoomConnections.Count >= 2)
        {
          //集約
          Dictionary<PassTypes, List<VDuct.RoomConnection>> passTypeConnections = new Dictionary<PassTypes, List<VDuct.RoomConnection>>();

          foreach (VDuct.RoomConnection connect in vDuct.RoomConnections)
          {
            // Arrowed connections are classed 給気, the rest 排気.
            PassTypes passType = connect.IsArrow ? PassTypes.給気 : PassTypes.排気;

            if (!passTypeConnections.ContainsKey(passType))
            {
              passTypeConnections.Add(passType, new List<VDuct.RoomConnection>());
            }
            passTypeConnections[passType].Add(connect);
          }

          // If only one class appeared, each room is reclassified from the other ducts it uses.
          if (!passTypeConnections.ContainsKey(PassTypes.給気) ||
              !passTypeConnections.ContainsKey(PassTypes.排気))
          {
            passTypeConnections.Clear();

            // 各室の給気用、排気用を探す
            foreach (VDuct.RoomConnection connect in vDuct.RoomConnections)
            {
              // Uses the cached per-room result from GetRoomPassType.
              PassTypes passType = GetRoomPassType(project, connect.Uid);

              if (!passTypeConnections.ContainsKey(passType))
              {
                passTypeConnections.Add(passType, new List<VDuct.RoomConnection>());
              }
              passTypeConnections[passType].Add(connect);
            }

            // 部屋が複数で見つからないというのはないという判断
            if (passTypeConnections.ContainsKey(PassTypes.不明))
            {
              // Rooms left 不明 are moved to whichever of the two sides is still missing.
              if (passTypeConnections.ContainsKey(PassTypes.給気) && !passTypeConnections.ContainsKey(PassTypes.排気))
              {
                passTypeConnections.Add(PassTypes.排気, passTypeConnections[PassTypes.不明]);
                passTypeConnections.Remove(PassTypes.不明);
              }
              else if (passTypeConnections.ContainsKey(PassTypes.排気) && !passTypeConnections.ContainsKey(PassTypes.給気))
              {
                passTypeConnections.Add(PassTypes.給気, passTypeConnections[PassTypes.不明]);
                passTypeConnections.Remove(PassTypes.不明);
              }
            }
          }

          // 給気、排気が存在した場合、作成する。
          if (passTypeConnections.ContainsKey(PassTypes.給気) && passTypeConnections.ContainsKey(PassTypes.排気))
          {
            // Every exhaust-side room is linked to every supply-side room, e.g. 2 and 3 rooms give
            // 6 lines.
            foreach (VDuct.RoomConnection exConnect in passTypeConnections[PassTypes.排気])
            {
              VAirflowNode exNode = GetRoomNode(project, exConnect.Uid);

              foreach (VDuct.RoomConnection supConnect in passTypeConnections[PassTypes.給気])
              {
                VAirflowNode supNode = GetRoomNode(project, supConnect.Uid);

                // Rooms on different sheets get a stub line from the exhaust room instead of a
                // connection.
                if (exNode.SheetUid != supNode.SheetUid)
                {
                  // 給気室から通過ダクトを通って別の用途グループに繋がっていた場合でも
                  // 排気から給気への通過線は作成しない
                  supNode = null;
                }

                // Drawn immediately, not queued, since the room nodes already exist.
                AddLine(project, exNode, supNode);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// 指定室uidが給気源か排気源を調べて返す。
    /// いずれにも該当しない場合は不明を返す
    /// </summary>
    /// <param name="project">プロジェクト</param>
    /// <param name="roomUid">室Uid</param>
    static PassTypes GetRoomPassType(Project project, Guid roomUid)
    {
      // Each room is evaluated once; later calls return the cached class.
      if (!RoomPassTypes.ContainsKey(roomUid))
      {
        DoRecordUidList<VDuct> ducts = project.VContainer.Ducts;
        // Only non-pass ducts count when deciding a room's side.
        bool isSupplyFlag = ducts.Any(d => d.IsSupply == true &&
                                           d.IsPass == false &&
                                           d.RoomConnections.Any(r => r.Uid == roomUid));
        bool isExhaustFlag = ducts.Any(d => d.IsExhaust == true &&
                                            d.IsPass == false &&
                                            d.RoomConnections.Any(r => r.Uid == roomUid));

        PassTypes passType = PassTypes.不明;
        if (isSupplyFlag == true && isExhaustFlag == false)
        {
          // A room on non-pass supply ducts only is classed 排気, and one on exhaust ducts only is
          // classed 給気; both or neither give 不明.
          passType = PassTypes.排気;
        }
        else if (isSupplyFlag == false && isExhaustFlag == true)
        {
          passType = PassTypes.給気;
        }

        // 計算結果をキャッシュに追加
        RoomPassTypes.Add(roomUid, passType);
      }

      // Returned from the cache, which now always has the room.
      return RoomPassTypes[roomUid];
    }


    #endregion プライベートメソッド

  }
}
