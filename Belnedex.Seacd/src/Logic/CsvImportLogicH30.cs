/*
 * Imports per-room load values from a CSV file into the current project's rooms, inside one
 * DoRecordServer record. CsvImportExecute drives the flow. GetCsvData parses the file through a
 * GcSpreadGrid, and ConvertCsvDataToList turns the grid into string arrays with the header row
 * first. CanImportCsvFile and GetCsvFileHeaderIndexList match that header against the CsvColumns
 * display names, so columns are found by header text, not by position. CheckCsvRoom reports
 * mismatches between CSV rows and project rooms, then ImportCsvLoadValue writes summed values into
 * each air-conditioned room.
 */
using GrapeCity.Windows.SpreadGrid;
using BelnedexFw.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Belnedex.Seacd.Model;
using Microsoft.Win32;
using Belnedex.Seacd.Command;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// CSVインポートロジック
    /// </summary>
    public static class CsvImportLogicH30
    {
        /// <summary>
        /// CSVファイルからのインポート
        /// </summary>
        public static void CsvImportExecute()
        {
            // Runs before the dialog opens, so validation happens even when the user then cancels
            // the file selection.
            WorkViewLogic.Validation();

            var ofd = new OpenFileDialog();
            ofd.InitialDirectory = Path.GetDirectoryName(Project.Current.FilePath);
            ofd.DefaultExt = Project.ExtensionName;
            ofd.Filter = ImportCommands.csvFileFilter + " (*.csv)|*.csv|すべてのファイル (*.*)|*.*";
            ofd.FilterIndex = 0;

            // ShowDialog returns a nullable bool; nothing happens unless the user confirmed a
            // file.
            if (ofd.ShowDialog().Value)
            {
                // record stays null until the header check passes; flag is set only after a
                // successful import and decides below whether the record is ended or cancelled.
                DoRecorder record = null;
                var flag = false;
                try
                {
                    var csvData = GetCsvData(ofd.FileName);
                    // ConvertCsvDataToList always puts the header row at index 0, so this index
                    // exists even for a file with no data rows; removing it leaves csvData with
                    // data rows only.
                    var csvColumnTitle = csvData[0];
                    csvData.RemoveAt(0);
                    string errorCol = null;
                    // errorCol receives the display name of the first missing column, in
                    // CsvColumns order.
                    if (CanImportCsvFile(csvColumnTitle, ref errorCol))
                    {
                        // The answer decides whether outdoor-air columns are imported, and is also
                        // stored in the project's IsOutdoorAirLoadManualInput flag.
                        var confirm = ImportCommands.ShowLoadImportMessage("汎用負荷計算CSVファイルのインポート");
                        record = Project.Current.DoRecordServer.BeginRecord("汎用負荷計算データ: インポート");
                        Project.Current.Properties.IsOutdoorAirLoadManualInput = confirm;

                        if (confirm)
                        {
                            // Sets IsDoRecord on every room's OutdoorAirCoolingTime before
                            // ImportCsvLoadValue writes those values.
                            foreach (var room in Project.Current.RoomContainer.Items)
                            {
                                room.LoadValue.OutdoorAirCoolingTime.IsDoRecord = true;
                            }
                        }

                        /* セルのインデックスを保持する */
                        var csvFileHeaderIndexList = GetCsvFileHeaderIndexList(csvColumnTitle);
                        /* 階、室番号、室名のチェック */
                        if (csvData.Any())
                        {
                            // A null or whitespace message means every CSV row matched a room and
                            // every air-conditioned room has a row.
                            var checkRoomList = CheckCsvRoom(csvData, csvFileHeaderIndexList);
                            if (!string.IsNullOrWhiteSpace(checkRoomList))
                            {
                                var r = MessageBox.Show(checkRoomList, "汎用負荷計算CSVファイルのインポート",
                                    MessageBoxButton.OKCancel, MessageBoxImage.Warning);

                                // Cancel stops the import before any load value is written, and
                                // cancels the record begun above.
                                if (r == MessageBoxResult.Cancel)
                                {
                                    Project.Current.DoRecordServer.CancelRecord(record, true);
                                    return;
                                }
                            }

                            // A conversion error thrown here leaves flag false, so the catch below
                            // shows it and the record is cancelled rather than ended.
                            ImportCsvLoadValue(csvData, confirm, csvFileHeaderIndexList);
                            flag = true;
                        }
                        else
                        {
                            // Reached when the file held only the header row.
                            var r = MessageBox.Show("計算データが見つかりません。",
                                "汎用負荷計算CSVファイルのインポート",
                                MessageBoxButton.OK, MessageBoxImage.Error);

                            Project.Current.DoRecordServer.CancelRecord(record, true);
                            return;
                        }
                    }
                    else
                    {
                        // flag stays false on this path, so the code after the try block takes the
                        // cancel branch.
                        ImportCommands.ShowErrorMessage("汎用負荷計算CSVファイルのインポート");
                    }
                }
                catch (Exception ex)
                {
                    ExceptionLogic.Show(ex);
                }

                // Reached after a successful import, a failed header check or a caught exception;
                // the cancels above return before this point and pass true, while this branch
                // passes false.
                if (flag)
                {
                    // Order: update the project, close the record, then rebind the main view and
                    // report success.
                    Project.Current.Update();
                    Project.Current.DoRecordServer.EndRecord(record);
                    WorkViewLogic.ResetMainViewBind(true);//<HACK:階毎の部屋リストのバインドをリセットする。
                    MessageBox.Show("インポートが完了しました。", "汎用負荷計算CSVファイルのインポート", MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
                else
                {
                    Project.Current.DoRecordServer.CancelRecord(record, false);
                    return;
                }
            }
        }

        /// <summary>
        /// csvファイルをSpreadGridに読み込む
        /// </summary>
        /// <param name="filePath">csvファイルパス</param>
        /// <returns>Spreadgrid変換サンプルデータ</returns>
        private static List<string[]> GetCsvData(string filePath)
        {
            // A local grid used only to parse the file; only its cell values are kept.
            var grid = new GcSpreadGrid();
            var csvData = new List<string[]>();
            try
            {
                // One grid column per CsvColumns member, 18 in all.
                grid.ColumnCount = Enum.GetNames(typeof(CsvColumns)).Length;
                var rows = File.ReadAllLines(filePath);
                // The first line is the header, so a file of 3 lines gives 2 data rows and an
                // empty file gives 0.
                grid.RowCount = rows.Length == 0 ? 0 : rows.Length - 1;

                // Comma-delimited, with one header row read into the column header, in the
                // encoding named by ImportCommands.charCord; the line read above uses no such
                // encoding and only its count is used.
                var settings = new CsvOpenSettings()
                {
                    ColumnDelimiter = ",",
                    ColumnHeaderRowCount = 1,
                    Encoding = Encoding.GetEncoding(ImportCommands.charCord),
                    IncludeColumnHeader = true,
                };
                grid.OpenCsv(filePath, settings);
            }
            catch (Exception ex)
            {
                // Errors are shown and swallowed; conversion still runs on whatever the grid
                // holds, so the caller always receives at least a header row.
                ExceptionLogic.Show(ex);
            }

            csvData = ConvertCsvDataToList(grid);

            return csvData;
        }

        /// <summary>
        /// spreadgridデータをlistに変化する
        /// </summary>
        /// <param name="grid">spreadgridのcsvインポートデータ</param>
        /// <returns>List姿式データ</returns>
        private static List<string[]> ConvertCsvDataToList(GcSpreadGrid grid)
        {
            var csvData = new List<string[]>();
            // Only the first columnCount columns are copied, which equals grid.ColumnCount as set
            // in GetCsvData.
            var columnCount = Enum.GetValues(typeof(CsvColumns)).Length;
            var row = new string[grid.ColumnCount];
            for (var j = 0; j < columnCount; j++)
            {
                // Cells without a value become null strings rather than empty ones.
                row[j] = grid.ColumnHeader[0, j].Value?.ToString();
            }
            csvData.Add(row);

            // With 2 data rows the result is 3 arrays, header first.
            for (var i = 0; i < grid.RowCount; i++)
            {
                row = new string[grid.ColumnCount];
                for (var j = 0; j < columnCount; j++)
                {
                    row[j] = grid[i, j].Value?.ToString();
                }
                csvData.Add(row);
            }

            return csvData;
        }

        /// <summary>
        /// インポートCSVファイルのフォマードチェック
        /// </summary>
        /// <param name="headers">CSVファイルの中のタイトルデータ</param>
        /// <param name="errorCol">属性名</param>
        /// <returns>CSVファイルの中のタイトルは如何かの結果(true?false)</returns>
        private static bool CanImportCsvFile(string[] headers, ref string errorCol)
        {
            var can = true;
            // Checks in enum declaration order and stops at the first missing name; the order of
            // headers in the file does not matter.
            foreach (CsvColumns item in Enum.GetValues(typeof(CsvColumns)))
            {
                /* EnumのDisplay属性を取得し、一致しているか判定する */
                var display = StringUtilities.DisplayName(item);
                // Exact, case-sensitive match against the Display name.
                if (!headers.Contains(display))
                {
                    errorCol = display;
                    can = false;
                    break;
                }
            }
            return can;
        }

        /// <summary>
        /// 階毎のデータ数と一致しているかとを確認
        /// </summary>
        /// <param name="roomList">インポートしたデータのリスト</param>
        /// <param name="csvFileHeaderIndexList">csvファイルヘッダーインデックスのリスト</param>
        /// <returns>一致しない室の確認メッセージ</returns>
        private static string CheckCsvRoom(IList<string[]> roomList, IList<int> csvFileHeaderIndexList)
        {
            string checkMessage = null;
            var missingRoomList = new List<string>();
            var addRoomList = new List<string>();
            var roomInfo = "";
            var roomContainer = Project.Current.RoomContainer;
            foreach (var room in roomList)
            {
                // csvFileHeaderIndexList maps each CsvColumns value to its file column; for
                // example, if 室名 is the file's first column, then csvFileHeaderIndexList[2] is 0.
                var floorName = room[csvFileHeaderIndexList[(int)CsvColumns.階名]];
                var roomNumber = room[csvFileHeaderIndexList[(int)CsvColumns.室番号]];
                var roomName = room[csvFileHeaderIndexList[(int)CsvColumns.室名]];

                // First pass: collects CSV rows with no room of the same floor name, number and
                // name; all rooms are searched here, air-conditioned or not.
                if (!roomContainer.Items.Any(x => x.Floor.Name == floorName &&
                    x.Number == roomNumber &&
                    x.Name == roomName))
                {
                    roomInfo = "" + Environment.NewLine
                        + "階=" + floorName + " 室番号=" + roomNumber + " 室名=" + roomName;
                    // Duplicate rows for one room are listed once, compared by their formatted
                    // text.
                    if (!missingRoomList.Any(x => x == roomInfo))
                    {
                        missingRoomList.Add(roomInfo);
                    }
                }
            }

            // Second pass: collects air-conditioned rooms that no CSV row names.
            var roomContainerItems = roomContainer.Items.Where(x => x.IsAirCondition == true);
            foreach (var room in roomContainerItems)
            {
                if (!roomList.Any(x =>
                   x[csvFileHeaderIndexList[(int)CsvColumns.階名]] == room.Floor.Name &&
                   x[csvFileHeaderIndexList[(int)CsvColumns.室番号]] == room.Number &&
                   x[csvFileHeaderIndexList[(int)CsvColumns.室名]] == room.Name))
                {
                    roomInfo = "" + Environment.NewLine
                        + "階=" + room.Floor.Name + " 室番号=" + room.Number + " 室名=" + room.Name;
                    if (!addRoomList.Any(x => x == roomInfo))
                    {
                        addRoomList.Add(roomInfo);
                    }
                }
            }

            // ImportCommands.GetCheckMessage formats both lists into one message; each entry
            // already begins with a newline.
            checkMessage = ImportCommands.GetCheckMessage(missingRoomList, addRoomList);

            return checkMessage;
        }
        /// <summary>
        /// インポートした計算データを室データに設定する
        /// </summary>
        /// <param name="roomList">インポートした計算データ</param>
        /// <param name="isImportOutdoorAir">外気負荷計算データをインポートするかどうかの是非</param>
        /// <param name="csvFileHeaderIndexList">csvファイルヘッダーインデックスのリスト</param>
        private static void ImportCsvLoadValue(IList<string[]> roomList, bool isImportOutdoorAir, IList<int> csvFileHeaderIndexList)
        {
            // Rows are grouped by the concatenated floor name, room number and room name, so
            // repeated rows for one room are handled together.
            var rooms = roomList.GroupBy(
                item => item[csvFileHeaderIndexList[(int)CsvColumns.階名]] +
                       item[csvFileHeaderIndexList[(int)CsvColumns.室番号]] +
                       item[csvFileHeaderIndexList[(int)CsvColumns.室名]]);
            var needInit = false;

            foreach (var row in rooms)
            {
                // Each group starts with needInit true, so the room's values are cleared once
                // before its rows are added.
                needInit = true;
                foreach (var item in row)
                {
                    var room = Project.Current.RoomContainer.Items.FirstOrDefault(x =>
                    x.Floor.Name == item[csvFileHeaderIndexList[(int)CsvColumns.階名]] &&
                    x.Number == item[csvFileHeaderIndexList[(int)CsvColumns.室番号]] &&
                    x.Name == item[csvFileHeaderIndexList[(int)CsvColumns.室名]]);
                    // Rows for unknown or non-air-conditioned rooms are skipped; needInit stays
                    // true, so the next matching row still clears the values.
                    if (room == null || !room.IsAirCondition)
                    {
                        continue;
                    }

                    var loadValue = room.LoadValue;

                    // Indoor values are always cleared, but outdoor values only when they are
                    // imported; with isImportOutdoorAir false the existing outdoor values are
                    // kept.
                    if (needInit)
                    {
                        /* 負荷値を初期化する */
                        loadValue.IndoorCoolingSHTime.Value9 = 0;
                        loadValue.IndoorCoolingSHTime.Value12 = 0;
                        loadValue.IndoorCoolingSHTime.Value14 = 0;
                        loadValue.IndoorCoolingSHTime.Value16 = 0;
                        loadValue.IndoorCoolingLHTime.Value9 = 0;
                        loadValue.IndoorCoolingLHTime.Value12 = 0;
                        loadValue.IndoorCoolingLHTime.Value14 = 0;
                        loadValue.IndoorCoolingLHTime.Value16 = 0;
                        loadValue.IndoorHeating = 0;

                        if (isImportOutdoorAir)
                        {
                            loadValue.OutdoorAirCoolingTime.Value9 = 0;
                            loadValue.OutdoorAirCoolingTime.Value12 = 0;
                            loadValue.OutdoorAirCoolingTime.Value14 = 0;
                            loadValue.OutdoorAirCoolingTime.Value16 = 0;
                            loadValue.OutdoorAirHeating = 0;
                        }
                    }

                    // Values are added, not assigned: two rows for one room with 室内全熱暖房 100 and 50
                    // give IndoorHeating 150. Convert.ToDecimal turns a null cell into 0, and
                    // throws FormatException for non-numeric text, parsed in the current culture.
                    loadValue.IndoorCoolingSHTime.Value9 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内顕熱冷房9時]]);
                    loadValue.IndoorCoolingSHTime.Value12 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内顕熱冷房12時]]);
                    loadValue.IndoorCoolingSHTime.Value14 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内顕熱冷房14時]]);
                    loadValue.IndoorCoolingSHTime.Value16 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内顕熱冷房16時]]);
                    loadValue.IndoorCoolingLHTime.Value9 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内潜熱冷房9時]]);
                    loadValue.IndoorCoolingLHTime.Value12 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内潜熱冷房12時]]);
                    loadValue.IndoorCoolingLHTime.Value14 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内潜熱冷房14時]]);
                    loadValue.IndoorCoolingLHTime.Value16 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内潜熱冷房16時]]);
                    loadValue.IndoorHeating += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.室内全熱暖房]]);

                    if (isImportOutdoorAir)
                    {
                        loadValue.OutdoorAirCoolingTime.Value9 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.外気全熱冷房9時]]);
                        loadValue.OutdoorAirCoolingTime.Value12 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.外気全熱冷房12時]]);
                        loadValue.OutdoorAirCoolingTime.Value14 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.外気全熱冷房14時]]);
                        loadValue.OutdoorAirCoolingTime.Value16 += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.外気全熱冷房16時]]);
                        loadValue.OutdoorAirHeating += Convert.ToDecimal(item[csvFileHeaderIndexList[(int)CsvColumns.外気全熱暖房]]);
                    }

                    // Later rows of the same group only add to the values.
                    needInit = false;
                }
            }
        }

        /// <summary>
        /// 列ごとのCSVファイル内のインデックスを取得する
        /// </summary>
        /// <param name="headers">CSVファイルの中のヘッダーデータ</param>
        /// <returns>列の順に並べたCSVファイル内のインデックスのリスト</returns>
        private static IList<int> GetCsvFileHeaderIndexList(string[] headers)
        {
            // Array.IndexOf yields -1 for a missing header and the first position for a duplicated
            // one; the caller builds this list only after CanImportCsvFile passed, so no entry is
            // -1 there.
            var result = new List<int>();
            foreach (CsvColumns item in Enum.GetValues(typeof(CsvColumns)))
            {
                var indexPos = Array.IndexOf(headers, StringUtilities.DisplayName(item));
                result.Add(indexPos);
            }
            return result;
        }
        /// <summary>
        /// CSVヘッダー列クラス
        /// </summary>
        private enum CsvColumns
        {
            /// <summary>
            /// Declaration order fixes each member's int value, which is its index in the header
            /// index list and sets the grid column count; the Display name is the exact header text
            /// the file must contain.
            /// </summary>
            [Display(Name = "階名")]
            階名,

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
    }
}
