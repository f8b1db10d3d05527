/*
 * Imports per-room cooling and heating loads from a tab-separated result file into the current
 * project's rooms. Import drives the whole run: it opens a file dialog, reads every line through
 * GetTsvData, and checks the header row against TsvColumns with CanImportTsvFile. It then asks
 * whether outdoor-air loads are also taken over, keeps room rows with GetRoomList, warns about
 * mismatched rooms via CheckTsvRoom and writes values with ImportTsvLoadValue. All writes happen
 * inside one DoRecordServer record, which is ended only after a completed import and cancelled on
 * every other path that began it. Column positions come solely from the enum's integer values.
 */
using Belnedex.DoRecord;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// STABRO負荷計算TSVのインポート(R3)
    /// </summary>
    public static class StaborAlTsvImportR03
    {
        /// <summary>
        /// インポートファイル列
        /// </summary>
        private enum TsvColumns
        {
            /// <summary>
            /// Members are declared in file column order, so each value is also the zero-based
            /// field index (階 is 2, 冷房室内顕熱9時 is 10, 暖房単位負荷 is 30). The member count, 31, fixes the
            /// row width used by GetTsvData. Each Display name must equal the header text exactly
            /// for CanImportTsvFile to accept the file.
            /// </summary>
            [Display(Name = "系統")]
            系統 = 0,
            [Display(Name = "集計区分")]
            集計区分,
            [Display(Name = "階")]
            階,
            [Display(Name = "区分／室番号")]
            区分_室番号,
            [Display(Name = "名称")]
            名称,
            [Display(Name = "室数")]
            室数,
            [Display(Name = "面積[m2]")]
            面積,
            [Display(Name = "容積[m3]")]
            容積,
            [Display(Name = "人員[人]")]
            人員,
            [Display(Name = "外気量[m3/h]")]
            外気量,
            [Display(Name = "冷房室内顕熱9時")]
            冷房室内顕熱9時,
            [Display(Name = "冷房室内顕熱12時")]
            冷房室内顕熱12時,
            [Display(Name = "冷房室内顕熱14時")]
            冷房室内顕熱14時,
            [Display(Name = "冷房室内顕熱16時")]
            冷房室内顕熱16時,
            [Display(Name = "冷房室内潜熱9時")]
            冷房室内潜熱9時,
            [Display(Name = "冷房室内潜熱12時")]
            冷房室内潜熱12時,
            [Display(Name = "冷房室内潜熱14時")]
            冷房室内潜熱14時,
            [Display(Name = "冷房室内潜熱16時")]
            冷房室内潜熱16時,
            [Display(Name = "冷房外気9時")]
            冷房外気9時,
            [Display(Name = "冷房外気12時")]
            冷房外気12時,
            [Display(Name = "冷房外気14時")]
            冷房外気14時,
            [Display(Name = "冷房外気16時")]
            冷房外気16時,
            [Display(Name = "冷房全熱9時")]
            冷房全熱9時,
            [Display(Name = "冷房全熱12時")]
            冷房全熱12時,
            [Display(Name = "冷房全熱14時")]
            冷房全熱14時 ,
            [Display(Name = "冷房全熱16時")]
            冷房全熱16時 ,
            [Display(Name = "冷房全熱単位負荷(最大)[W/m2]")]
            冷房全熱単位負荷,
            [Display(Name = "暖房室内全熱")]
            暖房室内全熱,
            [Display(Name = "暖房外気全熱")]
            暖房外気全熱,
            [Display(Name = "暖房全熱合計")]
            暖房全熱合計,
            [Display(Name = "暖房単位負荷[W/m2]")]
            暖房単位負荷,
        }


        /// <summary>
        /// インポート実行
        /// </summary>
        public static void Import()
        {
            WorkViewLogic.Validation();

            string FilePath = Project.Current.CombineFilePath("", true);

            // ファイル選択ダイアログの生成
            var ofd = new Microsoft.Win32.OpenFileDialog();

            ofd.Title = "STABRO負荷計算R3計算結果TSVのインポート";
            // Opens in the folder of the last import when one is cached, otherwise in the folder
            // of the path returned by Project.Current.CombineFilePath.
            ofd.InitialDirectory = Project.Current.ViewCache.ImportDirectory ?? Path.GetDirectoryName(FilePath);
            // テキストファイルのみを表示する
            ofd.Filter = Belnedex.Seacd.Command.ImportCommands.almTsvFileFilter + " (*.tsv)|*.tsv|すべてのファイル (*.*)|*.*";
            ofd.FilterIndex = 0;

            // A dialog the user cancels ends the method with no change; only a failure to open the
            // dialog, reported through exception, shows an error in the else-if branch.
            if (FileTools.ShowDialog(ofd, out var exception) == true)
            {
                // The chosen folder is cached before reading starts, so it is kept even if the
                // import later fails.
                Project.Current.ViewCache.ImportDirectory = Path.GetDirectoryName(ofd.FileName);

                DoRecorder doRecorder = null;
                // Set only after ImportTsvLoadValue returns; it decides below whether the record
                // is ended or cancelled.
                bool isImportFlag = false;
                try
                {
                    // 読み込んだファイル情報読み込み
                    List<string[]> tsvData = GetTsvData(ofd.FileName);

                    // ファイルのヘッダーを取得
                    string[] fileHeaders = tsvData[0];
                    // The first line is always treated as the header and removed before filtering.
                    // An empty file makes tsvData[0] throw, and the catch below reports it.
                    tsvData.RemoveAt(0);

                    // 取り込みファイルチェック
                    string errorCol = null;
                    // A header mismatch goes to the else branch with a generic error, and no
                    // record is begun.
                    if (CanImportTsvFile(fileHeaders, ref errorCol))
                    {
                        // ダイアログの表示
                        var result = Belnedex.Seacd.Command.ImportCommands.ShowLoadImportMessage("STABRO負荷計算TSVファイルのインポート");

                        // Begun only after the header passed and the outdoor-air question was
                        // answered; from here every exit must end or cancel this record.
                        doRecorder = Project.Current.DoRecordServer.BeginRecord("STABRO負荷計算データ: インポート");

                        // 外気負荷を手入力とするかを保持する
                        Project.Current.Properties.IsOutdoorAirLoadManualInput = result;

                        // 外気負荷も上書きする場合は、外気負荷も変更履歴に残す
                        if (result)
                        {
                            foreach (Room room in Project.Current.RoomContainer.Items)
                            {
                                // Flagged on every room in the project, not only rooms named in
                                // the file, and before any value is written.
                                room.LoadValue.OutdoorAirCoolingTime.IsDoRecord = true;
                            }
                        }

                        // The header row is already gone here, so only data rows are filtered.
                        List<string[]> roomList = GetRoomList(tsvData);
                        if (!roomList.Any())
                        {
                            MessageBox.Show("計算データが見つかりません。", "STABRO負荷計算TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Error);
                            // Returning inside the try skips the cancel branch below, so the record
                            // is cancelled here.
                            Project.Current.DoRecordServer.CancelRecord(doRecorder, true);
                            return;
                        }

                        // 室のチェック
                        string message = CheckTsvRoom(roomList);
                        if (!string.IsNullOrWhiteSpace(message))
                        {
                            // The mismatch list is only a warning: OK continues and imports the
                            // rooms that do match, while Cancel drops the record.
                            var messageResult = MessageBox.Show(message, "STABRO負荷計算TSVファイルのインポート", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                            if (messageResult == MessageBoxResult.Cancel)
                            {
                                Project.Current.DoRecordServer.CancelRecord(doRecorder, true);
                                return;
                            }
                        }

                        // インポート処理
                        ImportTsvLoadValue(roomList, result);
                        isImportFlag = true;
                    }
                    else
                    {
                        Belnedex.Seacd.Command.ImportCommands.ShowErrorMessage("STABRO負荷計算TSVファイルのインポート");
                    }
                }
                catch (Exception exp)
                {
                    // Exceptions from reading, header indexing or Convert.ToDecimal end up here,
                    // possibly after some rooms were already written. isImportFlag stays false, so
                    // the cancel branch below runs.
                    ExceptionLogic.Show(exp);
                }

                if (isImportFlag)
                {
                    Project.Current.Update();
                    Project.Current.DoRecordServer.EndRecord(doRecorder);
                    WorkViewLogic.ResetMainViewBind(true);
                    MessageBox.Show("インポートが完了しました。", "STABRO負荷計算TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // Reached after a header mismatch, a caught exception, or any other path where
                    // isImportFlag was not set. The early returns above cancel with true instead
                    // and never get here.
                    Project.Current.DoRecordServer.CancelRecord(doRecorder, false);
                }
            }
            else if (exception != null)
            {
                ExceptionLogic.Show("ファイルダイアログが開けませんでした。", exception);
            }
        }

        /// <summary>
        /// TSVの一通りの情報を取得
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns></returns>
        private static List<string[]> GetTsvData(string filePath)
        {
            StreamReader sr = null;
            // Each line of the file, header included, becomes one entry, in file order.
            List<string[]> returnObj = new List<string[]>();
            try
            {
                // Decoded with the encoding named by ImportCommands.charCord rather than the
                // StreamReader default; the using block closes the file on every exit.
                using (sr = new StreamReader(filePath, System.Text.Encoding.GetEncoding(Belnedex.Seacd.Command.ImportCommands.charCord)))
                {
                    while (!sr.EndOfStream)
                    {
                        string readLine = sr.ReadLine();
                        string[] splitData = readLine.Split('\t');
                        // Every row is sized to the full column count. Shorter lines are padded
                        // with nulls, so later index access by column never goes out of range for
                        // them; fields beyond the last column are dropped.
                        string[] strArray = new string[Enum.GetNames(typeof(TsvColumns)).Length];

                        // Example: a line with 5 fields fills indexes 0 to 4 and leaves 5 to 30
                        // null. Convert.ToDecimal turns a null string into 0, while an empty field
                        // throws FormatException.
                        Array.Copy(splitData, 0, strArray, 0, Math.Min(splitData.Length, strArray.Length));

                        returnObj.Add(strArray);
                    }
                }
            }
            catch (Exception)
            {
                // On a read error the exception is passed on to the caller, which shows it and
                // cancels the import instead of continuing with a partial list.
                throw;
            }

            return returnObj;
        }

        /// <summary>
        /// TSVから室情報を取得
        /// </summary>
        /// <param name="tsvList">TSV情報</param>
        /// <returns></returns>
        private static List<string[]> GetRoomList(List<string[]> tsvList)
        {
            // A kept row needs a non-empty 階 (index 2) and 区分／室番号 (index 3). It is dropped when 名称
            // is （合計） or 区分／室番号 is ゾーン or 系統. Blank lines fail here because their index 2 is null.
            List<string[]> returnObj = tsvList.FindAll(x => !string.IsNullOrEmpty(x[2]) && !string.IsNullOrEmpty(x[3]) && x[4] != "（合計）" &&
            !string.IsNullOrEmpty(x[2]) && x[3] != "ゾーン" &&
            !string.IsNullOrEmpty(x[2]) && x[3] != "系統");

            return returnObj;
        }

        /// <summary>
        /// インポートファイルチェック
        /// </summary>
        /// <param name="headers"></param>
        /// <returns></returns>
        private static bool CanImportTsvFile(string[] headers, ref string errorCol)
        {
            // インポート可能ファイルか確認
            bool flg = true;
            // Walks the columns in enum order and stops at the first index whose header text
            // differs. Because GetTsvData sized the header to 31 entries, a short header fails at
            // its first missing column (null), and header fields past the last column are never
            // seen.
            foreach (TsvColumns col in Enum.GetValues(typeof(TsvColumns)))
            {
                if (headers[(int)col] != col.DisplayName())
                {
                    // errorCol receives the file's text at that index, not the expected name.
                    errorCol = headers[(int)col];
                    flg = false;
                    break;
                }
            }

            return flg;
        }

        /// <summary>
        /// 取り込みファイルの室をチェック確認
        /// </summary>
        /// <param name="roomList">TSVの室情報</param>
        /// <returns></returns>
        private static string CheckTsvRoom(IList<string[]> roomList)
        {
            string returnObj = null;

            // TSVにあり、プロジェクトにない
            var dontExistRoomList = new List<string>();

            // プロジェクトにあり、TSVにない
            var existRoomList = new List<string>();

            string message;
            string roomInfo = "";

            // 室一覧取得
            RoomContainer rooms = Project.Current.RoomContainer;

            // TSVにあり、プロジェクトにない
            foreach (string[] items in roomList)
            {
                // A TSV row matches a project room only when floor name, room number and room name
                // are all equal. Any TSV row without such a room is listed, whether that room
                // would be air-conditioned or not.
                string floorName = items[(int)TsvColumns.階];
                string roomNumber = items[(int)TsvColumns.区分_室番号];
                string roomName = items[(int)TsvColumns.名称];

                // チェック、TSVの室がプロジェクトにあるか
                if (!rooms.Items.Any(x => x.Floor.Name == floorName && x.Number == roomNumber && x.Name == roomName))
                {
                    // Each entry begins with a newline. Identical entries are added once, so a
                    // room that appears on several rows is listed only once.
                    roomInfo = Environment.NewLine + "階=" + floorName + " 室番号=" + roomNumber + " 室名=" + roomName;

                    if (!dontExistRoomList.Any(x => x == roomInfo))
                    {
                        dontExistRoomList.Add(roomInfo);
                    }
                }
            }

            // プロジェクトにあり、TSVにない
            foreach (var room in rooms.Items.Where(x => x.IsAirCondition))
            {
                if (!roomList.Any(x => x[(int)TsvColumns.階] == room.Floor.Name && x[(int)TsvColumns.区分_室番号] == room.Number && x[(int)TsvColumns.名称] == room.Name))
                {
                    roomInfo = Environment.NewLine + "階=" + room.Floor.Name + " 室番号=" + room.Number + " 室名=" + room.Name;

                    if (!existRoomList.Any(x => x == roomInfo))
                    {
                        existRoomList.Add(roomInfo);
                    }
                }
            }

            // Import treats a null or whitespace result as no mismatch and skips the warning.
            message = Belnedex.Seacd.Command.ImportCommands.GetCheckMessage(dontExistRoomList, existRoomList);
            returnObj = message;

            return returnObj;
        }

        /// <summary>
        /// 負荷計算表に対して取込み対象の負荷計算表の情報を反映する
        /// </summary>
        /// <param name="roomList"></param>
        /// <param name="isImportOutdoorAir"></param>
        private static void ImportTsvLoadValue(List<string[]> roomList, bool isImportOutdoorAir)
        {
            // 取込みファイルをRoomで束ねて取り込みを行う
            var groupRooms = roomList.GroupBy(item => item[(int)TsvColumns.階] + item[(int)TsvColumns.区分_室番号] + item[(int)TsvColumns.名称]);
            bool isFirst = false;
            foreach (var rooms in groupRooms)
            {
                // Reset per group so the first written row of each room clears its old values
                // before adding.
                isFirst = true;
                foreach (var item in rooms)
                {
                    // 対象の部屋を取得
                    var room = Project.Current.RoomContainer.Items.FirstOrDefault(x =>
                        x.Floor.Name == item[(int)TsvColumns.階] &&
                        x.Number == item[(int)TsvColumns.区分_室番号] &&
                        x.Name == item[(int)TsvColumns.名称]);

                    // Rows with no matching room, or whose room is not air-conditioned, write
                    // nothing and leave isFirst unchanged.
                    if (room != null && room.IsAirCondition)
                    {
                        var roomLoad = room.LoadValue;

                        // Example: for a group whose 冷房室内顕熱9時 values are 1200 and 300, the first
                        // row sets Value9 to 0 and adds 1200, and the second adds 300. The result
                        // is 1500 whatever value the room held before.
                        if (isFirst)
                        {
                            // 初回のデータはクリアしてから入れる。普段は既存の値に加算する。
                            roomLoad.IndoorCoolingSHTime.Value9 = 0;
                            roomLoad.IndoorCoolingSHTime.Value12 = 0;
                            roomLoad.IndoorCoolingSHTime.Value14 = 0;
                            roomLoad.IndoorCoolingSHTime.Value16 = 0;

                            roomLoad.IndoorCoolingLHTime.Value9 = 0;
                            roomLoad.IndoorCoolingLHTime.Value12 = 0;
                            roomLoad.IndoorCoolingLHTime.Value14 = 0;
                            roomLoad.IndoorCoolingLHTime.Value16 = 0;

                            roomLoad.IndoorHeating = 0;

                            // When outdoor air is not taken over, the room keeps its existing
                            // outdoor-air values untouched.
                            if (isImportOutdoorAir)
                            {
                                // 外気負荷も手入力で上書きの場合は、それもクリアする
                                roomLoad.OutdoorAirCoolingTime.Value9 = 0;
                                roomLoad.OutdoorAirCoolingTime.Value12 = 0;
                                roomLoad.OutdoorAirCoolingTime.Value14 = 0;
                                roomLoad.OutdoorAirCoolingTime.Value16 = 0;

                                roomLoad.OutdoorAirHeating = 0;
                            }
                        }

                        // Only the indoor sensible and latent cooling columns for 9, 12, 14 and 16
                        // o'clock and 暖房室内全熱 are read here. Area, volume, totals and unit-load
                        // columns are checked in the header but never imported.
                        roomLoad.IndoorCoolingSHTime.Value9 += Convert.ToDecimal(item[(int)TsvColumns.冷房室内顕熱9時]);
                        roomLoad.IndoorCoolingSHTime.Value12 += Convert.ToDecimal(item[(int)TsvColumns.冷房室内顕熱12時]);
                        roomLoad.IndoorCoolingSHTime.Value14 += Convert.ToDecimal(item[(int)TsvColumns.冷房室内顕熱14時]);
                        roomLoad.IndoorCoolingSHTime.Value16 += Convert.ToDecimal(item[(int)TsvColumns.冷房室内顕熱16時]);

                        roomLoad.IndoorCoolingLHTime.Value9 += Convert.ToDecimal(item[(int)TsvColumns.冷房室内潜熱9時]);
                        roomLoad.IndoorCoolingLHTime.Value12 += Convert.ToDecimal(item[(int)TsvColumns.冷房室内潜熱12時]);
                        roomLoad.IndoorCoolingLHTime.Value14 += Convert.ToDecimal(item[(int)TsvColumns.冷房室内潜熱14時]);
                        roomLoad.IndoorCoolingLHTime.Value16 += Convert.ToDecimal(item[(int)TsvColumns.冷房室内潜熱16時]);

                        roomLoad.IndoorHeating += Convert.ToDecimal(item[(int)TsvColumns.暖房室内全熱]);

                        // Outdoor-air cooling and heating are summed only when the user chose to
                        // take them over, matching the clearing above.
                        if (isImportOutdoorAir)
                        {
                            roomLoad.OutdoorAirCoolingTime.Value9 += Convert.ToDecimal(item[(int)TsvColumns.冷房外気9時]);
                            roomLoad.OutdoorAirCoolingTime.Value12 += Convert.ToDecimal(item[(int)TsvColumns.冷房外気12時]);
                            roomLoad.OutdoorAirCoolingTime.Value14 += Convert.ToDecimal(item[(int)TsvColumns.冷房外気14時]);
                            roomLoad.OutdoorAirCoolingTime.Value16 += Convert.ToDecimal(item[(int)TsvColumns.冷房外気16時]);

                            roomLoad.OutdoorAirHeating += Convert.ToDecimal(item[(int)TsvColumns.暖房外気全熱]);
                        }

                        // Cleared only after a write, so clearing happens once per group at most.
                        isFirst = false;
                    }
                }
            }
        }
    }
}
