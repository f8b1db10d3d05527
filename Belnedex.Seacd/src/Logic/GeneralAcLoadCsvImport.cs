/*
 * Imports room load values from a CSV file into the current project's rooms. CsvImportExecute
 * drives the whole import. It asks for a file and reads it through an off-screen GcSpreadGrid
 * (GetCsvData, then ConvertCsvDataToList) into string arrays whose first entry is the header row.
 * It then checks that every CsvColumns header is present, maps each column to its position in the
 * file, and warns about rooms that do not match in either direction. Finally it writes summed
 * values into the matching air-conditioned rooms. These writes happen between BeginRecord and
 * EndRecord on the project's DoRecordServer, and an early return or exception cancels the record
 * instead of ending it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using GrapeCity.Windows.SpreadGrid;

using Microsoft.Win32;


using Belnedex.DoRecord;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

using System.Windows;



namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// 汎用負荷計算CSVを取り込むクラスです。
    /// </summary>
    public static class GeneralAcLoadCsvImport
    {
        /// <summary>
        /// インポートファイルのカラム名
        /// </summary>
        private enum CsvColumns
        {
            // 並び順、任意
            [Display(Name = "階名")]
            階名,
            /// <summary>
            /// Each member's ordinal, from 階名 = 0 to 外気全熱暖房 = 17, is used as an index into the list
            /// built by GetCsvFileHeaderIndexList. Its display name is the exact header text a file
            /// must contain, and the member count also fixes how many grid columns are read.
            /// </summary>
            [Display(Name = "室番号")]
            室番号,
            [Display(Name = "室名")]
            室名,
            [Display(Name = "面積")]
            面積,
            [Display(Name = "室内顕熱冷房9時")]
            室内顕熱冷房9時,
            [Display(Name = "室内顕熱冷房12時")]
            室内顕熱冷房12時,
            [Display(Name = "室内顕熱冷房14時")]
            室内顕熱冷房14時,
            [Display(Name = "室内顕熱冷房16時")]
            室内顕熱冷房16時,
            [Display(Name = "室内潜熱冷房9時")]
            室内潜熱冷房9時,
            [Display(Name = "室内潜熱冷房12時")]
            室内潜熱冷房12時,
            [Display(Name = "室内潜熱冷房14時")]
            室内潜熱冷房14時,
            [Display(Name = "室内潜熱冷房16時")]
            室内潜熱冷房16時,
            [Display(Name = "室内全熱暖房")]
            室内全熱暖房,
            /// <summary>
            /// CanImportCsvFile requires these outdoor air columns even when the user later chooses
            /// not to import outdoor air; in that case they are simply not read.
            /// </summary>
            [Display(Name = "外気全熱冷房9時")]
            外気全熱冷房9時,
            [Display(Name = "外気全熱冷房12時")]
            外気全熱冷房12時,
            [Display(Name = "外気全熱冷房14時")]
            外気全熱冷房14時,
            [Display(Name = "外気全熱冷房16時")]
            外気全熱冷房16時,
            [Display(Name = "外気全熱暖房")]
            外気全熱暖房,
        }

        /// <summary>
        /// CSVファイル　取り込み。
        /// </summary>
        public static void CsvImportExecute()
        {
            // ヴァリデーション
            WorkViewLogic.Validation();

            // プロジェクトファイルの存在しているディレクトリ
            string dir = Belnedex.Seacd.Model.Project.Current.CombineFilePath("", true);

            // The dialog opens in the last import folder, falling back to the folder that holds
            // the project file.
            OpenFileDialog ofd = new OpenFileDialog();
            // タイトル
            ofd.Title = "汎用負荷計算CSVファイルのインポート";

            // ディレクトリ
            ofd.InitialDirectory = Belnedex.Seacd.Model.Project.Current.ViewCache.ImportDirectory ?? System.IO.Path.GetDirectoryName(dir);

            // ファイルの種類
            ofd.Filter = Belnedex.Seacd.Command.ImportCommands.csvFileFilter + " (*.csv)|*.csv|すべてのファイル (*.*)|*.*";

            // 最初に表示するファイルの種類
            ofd.FilterIndex = 0;

            // ダイアログを表示する
            Exception exception;
            // ShowDialog yields a nullable result, and null counts as not selected, like false. A
            // failure to open the dialog comes back through exception instead of being thrown.
            if (FileTools.ShowDialog(ofd, out exception).GetValueOrDefault())
            {
                // The folder is remembered as soon as a file is picked, so it is kept even when
                // the import below fails or is cancelled.
                Project.Current.ViewCache.ImportDirectory = System.IO.Path.GetDirectoryName(ofd.FileName);

                // Stays null until the header check passes; the final else branch cancels with
                // whatever value it holds at that point.
                DoRecorder recorder = null;

                // トランザクションの終了
                bool isEndRecord = false;

                // An exception from reading, checking or writing values is shown by the catch
                // below and leaves isEndRecord false, so the record is cancelled rather than
                // ended.
                try
                {
                    // The returned list always begins with a header row, because
                    // ConvertCsvDataToList adds one even when GetCsvData caught a read error, so
                    // index 0 exists here.
                    var roomList = GetCsvData(ofd.FileName);

                    // The header row is split off so that roomList holds only data rows from here
                    // on.
                    var tmpHeaders = roomList[0];
                    roomList.RemoveAt(0);

                    // ヘッダー情報から、ファイル形式のチェック
                    string errorCol = null;
                    // Fails when any CsvColumns display name is absent from the header row. The
                    // order of the columns in the file does not matter.
                    if (CanImportCsvFile(tmpHeaders, ref errorCol))
                    {
                        // インポートする外気の場合と、インポートしない外気の場合、それぞれの空調時間帯の数で、上書き、削除が発生するので、メッセージ
                        bool isImportOutdoorAir = Belnedex.Seacd.Command.ImportCommands.ShowLoadImportMessage("汎用負荷計算CSVファイルのインポート");

                        // トランザクションの開始
                        recorder = Project.Current.DoRecordServer.BeginRecord("汎用負荷計算データ: インポート");

                        // 該当項目、外気負荷入力フラグを立てる
                        Project.Current.Properties.IsOutdoorAirLoadManualInput = isImportOutdoorAir;

                        //「負荷時間」を記録する                    
                        if (isImportOutdoorAir)
                        {
                            // Sets IsDoRecord on the outdoor cooling values of every project room,
                            // not only rooms in the file, after the record is opened and before
                            // ImportCsvLoadValue changes any of them.
                            foreach (var room in Project.Current.RoomContainer.Items)
                            {
                                // 外気全熱冷房9時間帯.
                                room.LoadValue.OutdoorAirCoolingTime.IsDoRecord = true;
                            }
                        }

                        // ヘッダー配列のインデックスを取得
                        IList<int> head = GetCsvFileHeaderIndexList(tmpHeaders);

                        // 画面にGridデータがあるか
                        if (!roomList.Any())
                        {
                            // Reached when the file has a header but no data lines, which
                            // GetCsvData turns into zero grid rows.
                            MessageBoxResult result = MessageBox.Show("計算データが見つかりません。", "汎用負荷計算CSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Error);
                            // The open record is cancelled before returning, which also discards
                            // the flag change above.
                            Project.Current.DoRecordServer.CancelRecord(recorder, true);
                            return;
                        }

                        // 画面　csvファイル、存在する室チェック
                        string checkMsg = CheckCsvRoom(roomList, head);
                        // A blank message from CheckCsvRoom means every data row matches a room
                        // and every air-conditioned room has at least one row.
                        if (!string.IsNullOrWhiteSpace(checkMsg))
                        {
                            // OK continues the import, writing only the rows that match. Unmatched
                            // rows are dropped, and air-conditioned rooms missing from the file
                            // keep their values.
                            MessageBoxResult result = MessageBox.Show(checkMsg, "汎用負荷計算CSVファイルのインポート", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                            if (result == MessageBoxResult.Cancel)
                            {
                                // Cancelling the room-mismatch warning also skips the import, and
                                // the record is cancelled here.
                                Project.Current.DoRecordServer.CancelRecord(recorder, true);
                                return;
                            }
                        }

                        // 画面に計算データセット
                        ImportCsvLoadValue(roomList, isImportOutdoorAir, head);
                        // Set only after all values are written. An exception inside
                        // ImportCsvLoadValue skips this line, so the record is cancelled rather
                        // than ended.
                        isEndRecord = true;
                    }
                    else
                    {
                        // Header mismatch: no record has been opened yet, so the final else branch
                        // cancels with recorder still null.
                        Belnedex.Seacd.Command.ImportCommands.ShowErrorMessage("汎用負荷計算CSVファイルのインポート");
                    }
                }
                catch (Exception e)
                {
                    ExceptionLogic.Show(e);
                }

                // Commit order: update the project, end the record, then rebind the main view so
                // it shows the imported values.
                if (isEndRecord)
                {
                    // データの更新
                    Project.Current.Update();
                    // トランザクションの終了　
                    Project.Current.DoRecordServer.EndRecord(recorder);

                    //「ビュー」を最新の情報にする。
                    WorkViewLogic.ResetMainViewBind(true);

                    MessageBox.Show("インポートが完了しました。", "汎用負荷計算CSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    // トランザクションのキャンセル
                    Project.Current.DoRecordServer.CancelRecord(recorder, false);
                }
            }
            else
            {
                // ファイルダイアログの結果が異常
                if (exception != null)
                {
                    // Shown only when the dialog itself failed; a plain Cancel leaves exception
                    // null and does nothing.
                    ExceptionLogic.Show("ファイルダイアログが開けませんでした。", exception);
                }
            }
        }


        /// <summary>
        /// CSVファイルから文字配列を取得
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static List<string[]> GetCsvData(string filePath)
        {
            //ファイルをGcSpreadSheetで開く
            GcSpreadGrid grid = new GcSpreadGrid();

            //読み込んだデータを入れる変数
            List<string[]> result = new List<string[]>();

            // Read errors are shown here and not rethrown, so the caller still receives a list
            // built from whatever the grid holds.
            try
            {
                // 列数を、取り込む列の数に設定する
                grid.ColumnCount = Enum.GetNames(typeof(CsvColumns)).Length;

                // The raw lines are read only to size the grid, and the header takes one line. A
                // header plus 5 data lines gives 6 lines and 5 rows; an empty file gives 0 rows.
                string[] lineDatas = System.IO.File.ReadAllLines(filePath);
                grid.RowCount = lineDatas.Length == 0 ? 0 : lineDatas.Length - 1;

                // The settings treat the first line as a single column header row, split fields on
                // commas, and decode with the encoding named by ImportCommands.charCord.
                CsvOpenSettings settings = new CsvOpenSettings();
                settings.ColumnDelimiter = ",";
                settings.ColumnHeaderRowCount = 1;
                settings.Encoding = Encoding.GetEncoding(ImportCommands.charCord);
                settings.IncludeColumnHeader = true;

                grid.OpenCsv(filePath, settings);
            }
            catch (Exception ex)
            {
                ExceptionLogic.Show(ex);
            }

            // Conversion runs even after a caught exception, which is why the caller can always
            // rely on a header row.
            result = ConvertCsvDataToList(grid);
            return result;
        }

        /// <summary>
        /// SpreadGridからListにデータを変換
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        private static List<string[]> ConvertCsvDataToList(GcSpreadGrid grid)
        {
            List<string[]> result = new List<string[]>();

            // Only the first numColumn columns (18, one per CsvColumns member) are copied. Each
            // array still gets grid.ColumnCount slots.
            int numColumn = Enum.GetValues(typeof(CsvColumns)).Length;

            string[] gridHeader = new string[grid.ColumnCount];

            // ヘッダーのデータをgridHeaderに格納。
            for (int c = 0; c < numColumn; c++)
            {
                // Header cells with no value become null entries, not empty strings.
                gridHeader[c] = grid.ColumnHeader[0, c].Value?.ToString();
            }
            // The header row goes first; CsvImportExecute treats index 0 as the header.
            result.Add(gridHeader);

            // データ部
            for (int r = 0; r < grid.RowCount; r++)
            {
                string[] gridDataRow = new string[grid.ColumnCount];

                for (int c = 0; c < numColumn; c++)
                {
                    // Data is read from row 0, because the file's header is held in ColumnHeader,
                    // not in the data rows.
                    gridDataRow[c] = grid[r, c].Value?.ToString();
                }
                result.Add(gridDataRow);
            }

            return result;
        }


        /// <summary>
        /// ヘッダーをチェックして、インポートできるか確認する（バージョン違いチェック）
        /// </summary>
        /// <param name="headers"></param>
        /// <returns></returns>
        private static bool CanImportCsvFile(string[] headers, ref string errorCol)
        {
            bool result = true;

            // Checks names in enum order and stops at the first missing one, storing it in
            // errorCol. On success errorCol is left as passed in.
            foreach (CsvColumns val in Enum.GetValues(typeof(CsvColumns)))
            {
                string headerName = val.DisplayName();
                // Contains compares whole strings exactly, so a header with extra spaces around
                // the name does not match.
                if (!headers.Contains(headerName))
                {
                    errorCol = headerName;
                    result = false;
                    break;
                }
            }

            return result;
        }


        /// <summary>
        /// CSVファイル、存在する部屋と存在しない部屋のチェックを行う
        /// 返り値は存在しない部屋のメッセージ
        /// </summary>
        /// <param name="roomList"></param>
        /// <returns></returns>
        private static string CheckCsvRoom(IList<string[]> roomList, IList<int> csvFileHeaderIndexList)
        {
            string result = null;

            List<string> notExistRoomListCsvContainer = new List<string>();
            List<string> roomNameProcessingBeforeList = new List<string>();

            string roomInfo = "";



            RoomContainer roomContainer = Project.Current.RoomContainer;

            // csvの行の部屋が　プロコングリッドに存在するか確認
            foreach (string[] item in roomList)
            {
                // A room is identified by floor name, room number and room name together, read
                // through the header index list so the file's column order is free.
                string floorName = item[csvFileHeaderIndexList[(int)CsvColumns.階名]];
                string roomNumber = item[csvFileHeaderIndexList[(int)CsvColumns.室番号]];
                string roomName = item[csvFileHeaderIndexList[(int)CsvColumns.室名]];

                // Matches against all rooms, air-conditioned or not. A row for an existing
                // non-air-conditioned room therefore raises no warning, even though
                // ImportCsvLoadValue skips it.
                var theApplicableRoom = roomContainer.Items.Any(x => x.Floor.Name == floorName
                                                            && x.Number == roomNumber
                                                            && x.Name == roomName);
                if (theApplicableRoom == false)
                {
                    // Each entry starts with a newline, for example a line reading 階=1F 室番号=101
                    // 室名=事務室, so the entries can be joined into one message.
                    roomInfo = Environment.NewLine + "階=" + floorName + " 室番号=" + roomNumber + " 室名=" + roomName;

                    // 重複削除
                    if (!roomNameProcessingBeforeList.Any(x => x == roomInfo))
                    {
                        // Several CSV rows for the same missing room are listed only once.
                        roomNameProcessingBeforeList.Add(roomInfo);
                    }
                }

            }



            // プロコングリッドの空調する部屋がcsvに存在するかのチェック
            foreach (Room room in roomContainer.Items.Where(x => x.IsAirCondition))
            {
                // Second direction: only air-conditioned rooms are required to have at least one
                // CSV row.
                if (!roomList.Any(x => x[csvFileHeaderIndexList[(int)CsvColumns.階名]] == room.Floor.Name
                                     && x[csvFileHeaderIndexList[(int)CsvColumns.室番号]] == room.Number
                                     && x[csvFileHeaderIndexList[(int)CsvColumns.室名]] == room.Name
                    ))
                {
                    roomInfo = Environment.NewLine + "階=" + room.Floor.Name + " 室番号=" + room.Number + " 室名=" + room.Name;
                    // 重複削除
                    if (!notExistRoomListCsvContainer.Any(x => x == roomInfo))
                    {
                        notExistRoomListCsvContainer.Add(roomInfo);
                    }
                }
            }

            // ImportCommands.GetCheckMessage builds the warning from both lists; the caller treats
            // a blank result as no mismatch.
            result = ImportCommands.GetCheckMessage(roomNameProcessingBeforeList, notExistRoomListCsvContainer);

            return result;
        }

        /// <summary>
        /// CSVの負荷データを該当する部屋に取り込む
        /// </summary>
        /// <param name="roomList"></param>
        /// <param name="isImportOutdoorAir"></param>
        /// <param name="csvFileHeaderIndexList"></param>
        private static void ImportCsvLoadValue(IList<string[]> roomList, bool isImportOutdoorAir, IList<int> csvFileHeaderIndexList)
        {
            // Rows are grouped by the concatenated floor, number and name, so all rows for one
            // room are handled together in one group.
            var roomGroupList = roomList.GroupBy(item =>
                                                            item[csvFileHeaderIndexList[(int)CsvColumns.階名]] +
                                                            item[csvFileHeaderIndexList[(int)CsvColumns.室番号]] +
                                                            item[csvFileHeaderIndexList[(int)CsvColumns.室名]]);

            bool isFirstItem = false;

            // csvファイルのデータ、部屋グループ（被り禁止）
            foreach (var rooms in roomGroupList)
            {
                // isFirstItem is reset for each group and cleared only after a row is applied. The
                // room's old values are therefore zeroed exactly once, just before its first
                // applied row.
                isFirstItem = true;

                foreach (string[] item in rooms)
                {
                    // プロコングリッドのデータ
                    Room gridRoom = Project.Current.RoomContainer.Items.FirstOrDefault(x => x.Floor.Name == item[csvFileHeaderIndexList[(int)CsvColumns.階名]] &&
                                                                                x.Number == item[csvFileHeaderIndexList[(int)CsvColumns.室番号]] &&
                                                                                x.Name == item[csvFileHeaderIndexList[(int)CsvColumns.室名]]);
                    // Rows with no matching room, or for a room that is not air-conditioned, are
                    // skipped without a message.
                    if (gridRoom != null)
                    {
                        if (gridRoom.IsAirCondition)
                        {
                            // Convert.ToDecimal turns a null cell into 0 but throws on empty or
                            // non-numeric text, parsing with the current culture. A throw stops
                            // the whole import through the caller's catch, after earlier rooms
                            // have already been changed inside the record that is then cancelled.
                            var gridRoomLoad = gridRoom.LoadValue;

                            // Zeroing only before the first row turns the += lines below into a
                            // sum. Two rows with 100 and 50 in 室内顕熱冷房9時 give Value9 = 150,
                            // replacing the old value, while rooms absent from the file keep
                            // theirs.
                            if (isFirstItem)
                            {
                                gridRoomLoad.IndoorCoolingSHTime.Value9 = default(decimal);
                                gridRoomLoad.IndoorCoolingSHTime.Value12 = default(decimal);
                                gridRoomLoad.IndoorCoolingSHTime.Value14 = default(decimal);
                                gridRoomLoad.IndoorCoolingSHTime.Value16 = default(decimal);

                                gridRoomLoad.IndoorCoolingLHTime.Value9 = default(decimal);
                                gridRoomLoad.IndoorCoolingLHTime.Value12 = default(decimal);
                                gridRoomLoad.IndoorCoolingLHTime.Value14 = default(decimal);
                                gridRoomLoad.IndoorCoolingLHTime.Value16 = default(decimal);

                                gridRoomLoad.IndoorHeating = default(decimal);

                                // Outdoor values are cleared only when outdoor air is imported;
                                // otherwise they stay untouched.
                                if (isImportOutdoorAir)
                                {
                                    gridRoomLoad.OutdoorAirCoolingTime.Value9 = default(decimal);
                                    gridRoomLoad.OutdoorAirCoolingTime.Value12 = default(decimal);
                                    gridRoomLoad.OutdoorAirCoolingTime.Value14 = default(decimal);
                                    gridRoomLoad.OutdoorAirCoolingTime.Value16 = default(decimal);
                                    gridRoomLoad.OutdoorAirHeating = default(decimal);
                                }
                            }

                            // 部位別冷房負荷：「9時」
                            gridRoomLoad.IndoorCoolingSHTime.Value9 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内顕熱冷房9時]]);
                            // 部位別冷房負荷：「12時」
                            gridRoomLoad.IndoorCoolingSHTime.Value12 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内顕熱冷房12時]]);
                            // 部位別冷房負荷：「14時」
                            gridRoomLoad.IndoorCoolingSHTime.Value14 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内顕熱冷房14時]]);
                            // 部位別冷房負荷：「16時」
                            gridRoomLoad.IndoorCoolingSHTime.Value16 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内顕熱冷房16時]]);

                            // 「室潜熱冷房9時」
                            gridRoomLoad.IndoorCoolingLHTime.Value9 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内潜熱冷房9時]]);
                            // 「室潜熱冷房12時」
                            gridRoomLoad.IndoorCoolingLHTime.Value12 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内潜熱冷房12時]]);
                            // 「室潜熱冷房14時」
                            gridRoomLoad.IndoorCoolingLHTime.Value14 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内潜熱冷房14時]]);
                            // 「室潜熱冷房16時」
                            gridRoomLoad.IndoorCoolingLHTime.Value16 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内潜熱冷房16時]]);

                            // 「部位別暖房負荷」
                            gridRoomLoad.IndoorHeating += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内全熱暖房]]);

                            // The outdoor columns are parsed only in this branch, so bad text in
                            // them causes no error when outdoor air is not imported.
                            if (isImportOutdoorAir)
                            {
                                // 外気全熱冷房9時間帯の情報をインポートする必要がある
                                // 「外気全熱冷房負荷：「9時」」
                                gridRoomLoad.OutdoorAirCoolingTime.Value9 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.外気全熱冷房9時]]);
                                // 「外気全熱冷房負荷：「12時」」
                                gridRoomLoad.OutdoorAirCoolingTime.Value12 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.外気全熱冷房12時]]);
                                // 「外気全熱冷房負荷：「14時」」
                                gridRoomLoad.OutdoorAirCoolingTime.Value14 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.外気全熱冷房14時]]);
                                // 「外気全熱冷房負荷：「16時」」
                                gridRoomLoad.OutdoorAirCoolingTime.Value16 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.外気全熱冷房16時]]);
                                // 「外気全熱暖房負荷」
                                gridRoomLoad.OutdoorAirHeating += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.外気全熱暖房]]);
                            }

                            isFirstItem = false;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// ヘッダー情報の配列インデックスを取得する
        /// CSVファイルのヘッダーと画面のヘッダーが合わない場合インポートできない場合があるので、対応
        /// </summary>
        /// <param name="headers"></param>
        /// <returns></returns>
        private static IList<int> GetCsvFileHeaderIndexList(string[] headers)
        {
            // Position i of the result holds the file column of the CsvColumns member with ordinal
            // i, because Enum.GetValues lists members in value order. If 室名 is the file's first
            // column, result[2] = 0.
            List<int> result = new List<int>();

            foreach (CsvColumns val in Enum.GetValues(typeof(CsvColumns)))
            {
                // 列数分だけ、配列のインデックスを取得
                int index = Array.IndexOf(headers, val.DisplayName());
                // A missing header gives -1. CanImportCsvFile has already rejected such files
                // before this method is called.
                result.Add(index);
            }
            return result;
        }
    }
}
