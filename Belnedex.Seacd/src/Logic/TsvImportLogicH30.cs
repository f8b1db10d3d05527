using BelnedexFw.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Belnedex.DoRecord;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using System.IO;

namespace Belnedex.Seacd.Logic
{
  /// <summary>
  /// TSVファイルインポート
  /// </summary>
  public static class TsvImportLogicH30
  {
    #region Enum

    /// <summary>
    /// TSV項目
    /// </summary>
    private enum TsvColumns
    {
      /// <summary>
      /// 系統
      /// </summary>
      [Display(Name = "系統")]
      系統,
      /// <summary>
      /// 集計区分
      /// </summary>
      [Display(Name = "集計区分")]
      集計区分,
      /// <summary>
      /// 階
      /// </summary>
      [Display(Name = "階")]
      階,
      /// <summary>
      /// 区分／室番号
      /// </summary>
      [Display(Name = "区分／室番号")]
      区分_室番号,
      /// <summary>
      /// 名称
      /// </summary>
      [Display(Name = "名称")]
      名称,
      /// <summary>
      /// 室数
      /// </summary>
      [Display(Name = "室数")]
      室数,
      /// <summary>
      /// 面積
      /// </summary>
      [Display(Name = "面積[m2]")]
      面積,
      /// <summary>
      /// 容積
      /// </summary>
      [Display(Name = "容積[m3]")]
      容積,
      /// <summary>
      /// 人員
      /// </summary>
      [Display(Name = "人員[人]")]
      人員,
      /// <summary>
      /// 外気量
      /// </summary>
      [Display(Name = "外気量[m3/h]")]
      外気量,
      /// <summary>
      /// 冷房室内顕熱9時
      /// </summary>
      [Display(Name = "冷房室内顕熱9時")]
      冷房室内顕熱9時,
      /// <summary>
      /// 冷房室内顕熱12時
      /// </summary>
      [Display(Name = "冷房室内顕熱12時")]
      冷房室内顕熱12時,
      /// <summary>
      /// 冷房室内顕熱14時
      /// </summary>
      [Display(Name = "冷房室内顕熱14時")]
      冷房室内顕熱14時,
      /// <summary>
      /// 冷房室内顕熱16時
      /// </summary>
      [Display(Name = "冷房室内顕熱16時")]
      冷房室内顕熱16時,
      /// <summary>
      /// 冷房室内潜熱9時
      /// </summary>
      [Display(Name = "冷房室内潜熱9時")]
      冷房室内潜熱9時,
      /// <summary>
      /// 冷房室内潜熱12時
      /// </summary>
      [Display(Name = "冷房室内潜熱12時")]
      冷房室内潜熱12時,
      /// <summary>
      /// 冷房室内潜熱14時
      /// </summary>
      [Display(Name = "冷房室内潜熱14時")]
      冷房室内潜熱14時,
      /// <summary>
      /// 冷房室内潜熱16時
      /// </summary>
      [Display(Name = "冷房室内潜熱16時")]
      冷房室内潜熱16時,
      /// <summary>
      /// 冷房外気9時
      /// </summary>
      [Display(Name = "冷房外気9時")]
      冷房外気9時,
      /// <summary>
      /// 冷房外気12時
      /// </summary>
      [Display(Name = "冷房外気12時")]
      冷房外気12時,
      /// <summary>
      /// 冷房外気14時
      /// </summary>
      [Display(Name = "冷房外気14時")]
      冷房外気14時,
      /// <summary>
      /// 冷房外気16時
      /// </summary>
      [Display(Name = "冷房外気16時")]
      冷房外気16時,
      /// <summary>
      /// 冷房全熱9時
      /// </summary>
      [Display(Name = "冷房全熱9時")]
      冷房全熱9時,
      /// <summary>
      /// 冷房全熱12時
      /// </summary>
      [Display(Name = "冷房全熱12時")]
      冷房全熱12時,
      /// <summary>
      /// 冷房全熱14時
      /// </summary>
      [Display(Name = "冷房全熱14時")]
      冷房全熱14時,
      /// <summary>
      /// 冷房全熱16時
      /// </summary>
      [Display(Name = "冷房全熱16時")]
      冷房全熱16時,
      /// <summary>
      /// 冷房全熱単位負荷
      /// </summary>
      [Display(Name = "冷房全熱単位負荷(最大)[W/m2]")]
      冷房全熱単位負荷,
      /// <summary>
      /// 暖房室内全熱
      /// </summary>
      [Display(Name = "暖房室内全熱")]
      暖房室内全熱,
      /// <summary>
      /// 暖房外気全熱
      /// </summary>
      [Display(Name = "暖房外気全熱")]
      暖房外気全熱,
      /// <summary>
      /// 暖房全熱合計
      /// </summary>
      [Display(Name = "暖房全熱合計")]
      暖房全熱合計,
      /// <summary>
      /// 暖房単位負荷
      /// </summary>
      [Display(Name = "暖房単位負荷[W/m2]")]
      暖房単位負荷
    }

    #endregion Enum

    /// <summary>
    /// AlmデータTSVファイルインポート処理
    /// </summary>
    public static void AlmImportExecute()
    {
      // Pending edits in the work view are validated before the project is read.
      WorkViewLogic.Validation();

      var ofDialog = new Microsoft.Win32.OpenFileDialog();
      // The dialog opens in the folder of the current project file.
      ofDialog.InitialDirectory = System.IO.Path.GetDirectoryName(Project.Current.FilePath);
      ofDialog.DefaultExt = Project.ExtensionName;
      ofDialog.Filter = ImportCommands.almTsvFileFilter + " (*.tsv)|*.tsv|すべてのファイル (*.*)|*.*";
      ofDialog.FilterIndex = 0;
      Nullable<bool> result = ofDialog.ShowDialog();

      if (result == true)
      {
        DoRecorder record = null;
        bool isImport = false;
        try
        {
          var tsvList = GetTsvData(ofDialog.FileName);

          //　列タイトルの取出し
          var headers = tsvList[0];
          //　列タイトルを削除
          tsvList.RemoveAt(0);
          string errorCol = null;
          if (CanImportTsvFile(headers, ref errorCol))
          {
            // 外気処理負荷: 本条件以外は外気処理負荷なしでインポートする(外気ありになっていたらなしになる)
            // 　上限値は、在室人数を60人として計算してある。
            // 　　・全熱負荷＝6at＋16.2ct＋9.4r
            // 　　・潜熱負荷＝3.55r
            // 　　　 　　a ：在室人員 [人]
            // 　　　 　　c ：外気量 [m3/h]
            bool isOutside = ImportCommands.ShowLoadImportMessage("STABRO負荷計算TSVファイルのインポート");

            // The undo record is opened before any project property changes, so the outdoor-air
            // flag and the load values are all undone together.
            record = Project.Current.DoRecordServer.BeginRecord("STABRO負荷計算データ: インポート");

            // This is set regardless of the answer, so declining turns manual outdoor-air input
            // off for the whole project.
            Project.Current.Properties.IsOutdoorAirLoadManualInput = isOutside;
            if (isOutside)
            {
              // 室リストを照会して、外気負荷を記録対象にする
              foreach(var r in Project.Current.RoomContainer.Items)
              {
                // Outdoor-air values become undo-tracked only when they will be imported.
                r.LoadValue.OutdoorAirCoolingTime.IsDoRecord = true;
              }
            }

            // 書式: 系統	集計区分	階	区分／室番号	名称       顕熱 S・H	潜熱・L・H	外気負荷	全熱 T・L・H		
            // 　　　　        冷-9	冷-12	冷-14	冷-16	冷-9	冷-12	冷-14	冷-16	冷-9	冷-12	冷-14	冷-16	冷-9	冷-12	冷-14	冷-16	暖房全熱合計	風量[m3/h]
            // 該当室行: 集計に関わる行なので該当室にデータを入れる
            var roomList = GetRoomList(tsvList);

            // 書式チェック
            if (!roomList.Any())
            {
              var r = MessageBox.Show("計算データが見つかりません。", "STABRO負荷計算TSVファイルのインポート",
                MessageBoxButton.OK, MessageBoxImage.Error);
              // Returning here skips the cancel branch below, so the opened record is cancelled
              // on this path before returning.
              Project.Current.DoRecordServer.CancelRecord( record, true );
              return;
            }

            // 室情報チェック
            string message=CheckTsvRoom(roomList);
            if (!string.IsNullOrWhiteSpace(message))
            {
              var r = MessageBox.Show(message, "STABRO負荷計算TSVファイルのインポート",
                MessageBoxButton.OKCancel, MessageBoxImage.Warning);
              if (r == MessageBoxResult.Cancel)
              {
                // Cancelling here also skips the cancel branch below, so the record is cancelled here.
                Project.Current.DoRecordServer.CancelRecord( record, true );
                return;
              }
            }

            // TSVの負荷計算値を設定する
            ImportTsvLoadValue(roomList, isOutside);
            isImport = true;
          }
          else
          {
            ImportCommands.ShowErrorMessage("STABRO負荷計算TSVファイルのインポート");
          }
        }
        catch (Exception ex)
        {
          ExceptionLogic.Show(ex);
        }

        // Any exception thrown after BeginRecord leaves isImport false, so the partial changes are
        // discarded through CancelRecord.
        if (isImport)
        {
          // Update runs before EndRecord so recalculated values are captured in the same undo
          // step.
          Project.Current.Update();
          Project.Current.DoRecordServer.EndRecord( record );
          WorkViewLogic.ResetMainViewBind( true );
          MessageBox.Show("インポートが完了しました。", "STABRO負荷計算TSVファイルのインポート",
            MessageBoxButton.OK, MessageBoxImage.Information);
        }
        else
        {
          // record is still null when the headers were rejected or the file could not be read.
          Project.Current.DoRecordServer.CancelRecord( record, false );
        }
      }
    }

    /// <summary>
    /// TSVファイルを取得
    /// </summary>
    /// <param name="filePath">TSVファイルパス</param>
    /// <returns>TSVファイルの一覧</returns>
    private static List<string[]> GetTsvData(string filePath)
    {
      StreamReader stream = null;
      var data = new List<string[]>();
      try
      {
        // If reading fails, the error is passed on to the caller and no rows are returned.
        using (stream = new StreamReader(filePath, Encoding.GetEncoding(ImportCommands.charCord)))
        {
          // 全て読み込む
          while (!stream.EndOfStream)
          {
            var line = stream.ReadLine();
            var row = line.Split('\t');
            // Every row is padded to the full column count so later index access never goes out of
            // range on short lines; missing cells stay null. Fields beyond the last column are
            // dropped.
            var s = new string[Enum.GetNames(typeof(TsvColumns)).Length];
            Array.Copy(row, 0, s, 0, Math.Min(row.Length, s.Length));
            data.Add(s);
          }
        }
      }
      catch (Exception)
      {
        throw;
      }

      return data;
    }

    /// <summary>
    /// 該当室行を取得
    /// </summary>
    /// <param name="tsvList">TSVファイルの一覧</param>
    /// <returns>該当室行一覧</returns>
    private static List<string[]> GetRoomList(List<string[]> tsvList)
    {
      // 該当行：集計に関わる行
      var result = tsvList.FindAll(x =>
          !string.IsNullOrEmpty(x[2])
          && !string.IsNullOrEmpty(x[3])
          && x[4] != "（合計）"
          // 最初に現れる「ゾーン」行より下が合計行
          && !string.IsNullOrEmpty(x[2])
          && x[3] != "ゾーン"
          // 系統（系統ごとの集計の場合）
          && !string.IsNullOrEmpty(x[2])
          && x[3] != "系統");
      return result;
    }

    /// <summary>
    /// ファイルがインポート可能か
    /// </summary>
    /// <param name="headers">ファイルの列見出し</param>
    /// <param name="errorCol">見出しエラーの場合のText[out]</param>
    /// <returns>判定結果</returns>
    private static bool CanImportTsvFile(string[] headers, ref string errorCol)
    {
      var result = true;
      foreach (TsvColumns col in Enum.GetValues(typeof(TsvColumns)))
      {
        // Headings are compared by position, so the columns must appear in exactly the enum's
        // order with the exact display names.
        if (headers[(int)col] != StringUtilities.DisplayName(col))
        {
          errorCol = headers[(int)col];
          result = false;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// 室情報をチェックする。
    /// </summary>
    /// <param name="roomList">計算データと室情報のリスト</param>
    /// <returns>エラーメッセージ</returns>
    private static string CheckTsvRoom(IList<string[]> roomList)
    {
      string result = null;

      // 対象の室情報
      List<string> notFoundRoom = new List<string>();

      // 計算対象外の室情報
      List<string> notCalcRoom = new List<string>();

      string roomInfo = "";

      RoomContainer roomContainer = Project.Current.RoomContainer;

      // 対象の室がプロジェクト内に存在するのかをチェックする。
      foreach (string[] row in roomList)
      {
        var floorName = row[2];
        var roomNumber = row[3];
        var roomName = row[4];
        // Rooms are matched on the exact floor name, room number and room name; any difference in
        // spelling or whitespace counts as no match.
        if (!roomContainer.Items.Any(x => x.Floor.Name == floorName
          && x.Number == roomNumber
          && x.Name == roomName))
        {
          roomInfo = Environment.NewLine + "階=" + floorName + " 室番号=" + roomNumber + " 室名=" + roomName;

          // 重複を省く
          if (!notFoundRoom.Any(x => x == roomInfo))
          {
            notFoundRoom.Add(roomInfo);
          }
        }
      }

      // プロジェクトに存在する室が計算対象データに存在するのかをチェックする。
      foreach (Room room in roomContainer.Items.Where(x => x.IsAirCondition))
      {
        if (!roomList.Any(x => x[2] == room.Floor.Name
          && x[3] == room.Number
          && x[4] == room.Name))
        {
          roomInfo = Environment.NewLine + "階=" + room.Floor.Name + " 室番号=" + room.Number + " 室名=" + room.Name;

          // 重複を省く
          if (!notCalcRoom.Any(x => x == roomInfo))
          {
            notCalcRoom.Add(roomInfo);
          }
        }
      }

      result = ImportCommands.GetCheckMessage(notFoundRoom, notCalcRoom);
      return result;
    }

    /// <summary>
    /// TSVファイル情報を取り込む
    /// </summary>
    /// <param name="roomList">該当室行一覧</param>
    /// <param name="isImportOutdoorAir">外気負荷を取り込むならtrue - 外気負荷の取込みは、機器構成にて「外気負荷は手入力」の場合のみ</param>
    private static void ImportTsvLoadValue(List<string[]> roomList, bool isImportOutdoorAir)
    {
      // Rows are grouped by the concatenation of floor, room number and name, so one room can
      // appear on several rows; their loads are summed. Because the key is a plain concatenation,
      // different triples that join to the same text fall into one group.
      var group = roomList.GroupBy(item => item[2] + item[3] + item[4]);

      bool first = false;
      foreach (var items in group)
      {
        first = true;
        foreach (var item in items)
        {
          var floorName = item[2];
          var roomNumber = item[3];
          var roomName = item[4];

          Room room = Project.Current.RoomContainer.Items.FirstOrDefault(x => x.Floor.Name == floorName
          && x.Number == roomNumber
          && x.Name == roomName);

          if (room != null)
          {
            if (room.IsAirCondition)
            {
              var load = room.LoadValue;

              // 複数計算対象
              if (first)
              {
                // ここでは、STABRO → Seacd で上書きするが、表示が下がってくるタイミングでは、上書きと加算に見えてしまう。
                load.IndoorCoolingSHTime.Value9 = 0;
                load.IndoorCoolingSHTime.Value12 = 0;
                load.IndoorCoolingSHTime.Value14 = 0;
                load.IndoorCoolingSHTime.Value16 = 0;
                load.IndoorCoolingLHTime.Value9 = 0;
                load.IndoorCoolingLHTime.Value12 = 0;
                load.IndoorCoolingLHTime.Value14 = 0;
                load.IndoorCoolingLHTime.Value16 = 0;
                load.IndoorHeating = 0;
                if (isImportOutdoorAir)
                {
                  load.OutdoorAirCoolingTime.Value9 = 0;
                  load.OutdoorAirCoolingTime.Value12 = 0;
                  load.OutdoorAirCoolingTime.Value14 = 0;
                  load.OutdoorAirCoolingTime.Value16 = 0;
                  load.OutdoorAirHeating = 0;
                }
              }

              // Columns 10 to 13 are sensible heat at 9, 12, 14 and 16 o'clock; 14 to 17 latent
              // heat; 18 to 21 outdoor air; 27 heating indoor total; 28 heating outdoor total.
              // Convert.ToDecimal returns 0 for a null cell but throws on empty or non-numeric
              // text, which aborts the whole import through the caller's catch.
              load.IndoorCoolingSHTime.Value9 += Convert.ToDecimal(item[10]);
              load.IndoorCoolingSHTime.Value12 += Convert.ToDecimal(item[11]);
              load.IndoorCoolingSHTime.Value14 += Convert.ToDecimal(item[12]);
              load.IndoorCoolingSHTime.Value16 += Convert.ToDecimal(item[13]);

              load.IndoorCoolingLHTime.Value9 += Convert.ToDecimal(item[14]);
              load.IndoorCoolingLHTime.Value12 += Convert.ToDecimal(item[15]);
              load.IndoorCoolingLHTime.Value14 += Convert.ToDecimal(item[16]);
              load.IndoorCoolingLHTime.Value16 += Convert.ToDecimal(item[17]);

              // For example two rows for the same room with heating 1200 and 800 leave
              // IndoorHeating at 2000.
              load.IndoorHeating += Convert.ToDecimal(item[27]);

              if (isImportOutdoorAir)
              {
                load.OutdoorAirCoolingTime.Value9 += Convert.ToDecimal(item[18]);
                load.OutdoorAirCoolingTime.Value12 += Convert.ToDecimal(item[19]);
                load.OutdoorAirCoolingTime.Value14 += Convert.ToDecimal(item[20]);
                load.OutdoorAirCoolingTime.Value16 += Convert.ToDecimal(item[21]);

                load.OutdoorAirHeating += Convert.ToDecimal(item[28]);
              }

              first = false;
            }
          }
        }
      }
    }
  }
}
