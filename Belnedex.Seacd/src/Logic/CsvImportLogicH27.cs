/*
 * Imports a load-calculation CSV, chosen by the user, into the current project's rooms.
 * CsvImportExecute drives the flow. GetCsvData parses the file through an off-screen spreadsheet
 * grid, and ConvertCsvDataToList flattens it into string rows with the header row first.
 * CanImportCsvFile and GetCsvFileHeaderIndexList then match the required header names to column
 * positions, CheckCsvtRoom compares the rows with the project's rooms, and ImportCsvLoadValue
 * writes the values. The index list is ordered like the CsvColumns enum, so every later lookup
 * casts an enum member to int to find its column, and all project changes fall inside one undo
 * record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Belnedex.DoRecord;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Command;
using GrapeCity.Windows.SpreadGrid;
using System.IO;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// H27基準 CSVファイル取り込みロジッククラス
    /// </summary>
    public static class CsvImportLogicH27
    {
        /// <summary>
        /// H27eac CSVファイル取り込み処理を実行します。
        /// </summary>
        public static void CsvImportExecute()
        {
            WorkViewLogic.Validation();

            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            // The dialog opens in the folder that holds the current project file.
            ofd.InitialDirectory = System.IO.Path.GetDirectoryName(Project.Current.FilePath);
            ofd.DefaultExt = Project.ExtensionName;
            ofd.Filter = ImportCommands.csvFileFilter + " (*.csv)|*.csv|すべてのファイル (*.*)|*.*";
            ofd.FilterIndex = 0;
            // ShowDialog returns a nullable bool whose value is true only when the user confirmed
            // a file; on cancel the method ends without touching the project.
            if (ofd.ShowDialog().Value)
            {
                DoRecorder dr = null;
                // isInput becomes true only after ImportCsvLoadValue returns without throwing, and
                // it chooses between EndRecord and CancelRecord at the end of the method.
                bool isInput = false;
                try
                {
                    // GetCsvData always returns at least the header row, even after a read error,
                    // so index 0 below exists.
                    var csvValues = GetCsvData(ofd.FileName);
                    var headers = csvValues[0];
                    // ヘッダ行を削除します。
                    csvValues.RemoveAt(0);
                    // Every required header name must be among the columns read; otherwise nothing
                    // in the project is changed and only an error message is shown.
                    if (CanImportCsvFile(headers, csvFileHeaderNames))
                    {
                        // The user's answer decides both whether outdoor-air values are imported
                        // and the value of the project's manual-input flag.
                        bool isImportOutdoorAir = ImportCommands.ShowLoadImportMessage("汎用負荷計算CSVファイルのインポート");
                        // The record is opened before the first project change below, so the flag,
                        // the IsDoRecord settings and the imported values all fall inside it.
                        dr = Project.Current.DoRecordServer.BeginRecord("汎用負荷計算データ: インポート");
                        Project.Current.Properties.IsOutdoorAirLoadManualInput = isImportOutdoorAir;
                        if (isImportOutdoorAir)
                        {
                            foreach (var room in Project.Current.RoomContainer.Items)
                            {
                                room.LoadValue.OutdoorAirCoolingTime.IsDoRecord = true;
                            }
                        }
                        // Indexes are computed once here and shared by the room check and the
                        // import.
                        var csvFileHeaderIndexList = GetCsvFileHeaderIndexList(headers, csvFileHeaderNames);
                        //室情報が0件の場合、エラーメッセージを表示して終了する。
                        if (!csvValues.Any())
                        {
                            var resultSign = MessageBox.Show("計算データが見つかりません。", "汎用負荷計算CSVファイルのインポート",
                                                         MessageBoxButton.OK, MessageBoxImage.Stop);
                            // The record opened above is cancelled here rather than committed,
                            // which also undoes the flag change.
                            Project.Current.DoRecordServer.CancelRecord(dr, true);
                            return;
                        }
                        // The returned message is blank when every row matches a room and every
                        // air-conditioned room has a row; otherwise the user may continue with OK
                        // or abandon the import with Cancel.
                        var roomInfoMessage = CheckCsvtRoom(csvValues, csvFileHeaderIndexList);
                        if (!String.IsNullOrWhiteSpace(roomInfoMessage))
                        {
                            var resultSign = MessageBox.Show(roomInfoMessage, "汎用負荷計算CSVファイルのインポート",
                                                         MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                            if (resultSign == MessageBoxResult.Cancel) { Project.Current.DoRecordServer.CancelRecord(dr, true); return; }
                        }
                        // Rows that do not match an air-conditioned room are skipped here rather
                        // than failing the import.
                        ImportCsvLoadValue(csvValues, isImportOutdoorAir, csvFileHeaderIndexList);

                        isInput = true;

                    }
                    else
                    {
                        ImportCommands.ShowErrorMessage("汎用負荷計算CSVファイルのインポート");
                    }
                }
                catch (Exception ex)
                {
                    // 入力内容が不適切だと例外となるため、最小限のエラー処理を行っています。他に入力途中で例外が発生する可能性は無いため、ロールバック処理等
                    // は実施していません。
                    ExceptionLogic.Show(ex);
                }
                if (isInput)
                {
                    // Update runs before EndRecord, so whatever it changes is also part of the
                    // record.
                    Project.Current.Update();
                    Project.Current.DoRecordServer.EndRecord(dr);
                    WorkViewLogic.ResetMainViewBind(true);
                    var resultSign = MessageBox.Show("インポートが完了しました。", "汎用負荷計算CSVファイルのインポート",
                                             MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // Reached after a header mismatch or any exception, because the two earlier
                    // cancel paths return before this point.
                    Project.Current.DoRecordServer.CancelRecord(dr, false);
                }
            }
        }

        /// <summary>
        /// CSVファイルからデータを取得します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static List<string[]> GetCsvData(string filePath)
        {
            // The grid only serves as a CSV parser and is never displayed here.
            var gridCsv = new GcSpreadGrid();
            List<string[]> list = new List<string[]>();

            try
            {
                // The grid is sized to the number of CsvColumns members, fifteen, so only that
                // many columns are kept from the file.
                gridCsv.ColumnCount = Enum.GetNames(typeof(CsvColumns)).Length;
                var lineCnt = File.ReadAllLines(filePath);
                // The header line is not counted as a row: a file of 11 lines gives 10 data rows,
                // and an empty file gives 0.
                gridCsv.RowCount = lineCnt.Length != 0 ? lineCnt.Length - 1 : 0;
                CsvOpenSettings csvOpenSettings = new CsvOpenSettings();
                csvOpenSettings.ColumnDelimiter = ",";
                // The first line is read into the column header rather than into the data rows.
                csvOpenSettings.ColumnHeaderRowCount = 1;
                csvOpenSettings.Encoding = System.Text.Encoding.GetEncoding(ImportCommands.charCord);
                csvOpenSettings.IncludeColumnHeader = true;
                gridCsv.OpenCsv(filePath, csvOpenSettings);
            }
            catch (Exception ex)
            {
                // Read errors are shown but not rethrown, so conversion still runs on whatever the
                // grid holds.
                ExceptionLogic.Show(ex);
            }
            // GridCsvからList形式に直します。
            list = ConvertCsvDataToList(gridCsv);
            return list;
        }
        /// <summary>
        /// CSVからのデータをList形式に変換します。
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        private static List<string[]> ConvertCsvDataToList(GcSpreadGrid grid)
        {
            List<string[]> list = new List<string[]>();
            // This equals the grid column count set in GetCsvData, since both come from the
            // CsvColumns enum.
            int columnCount = Enum.GetValues(typeof(CsvColumns)).Length;
            // 最初にヘッダ行のみListに格納します。
            string[] values = new string[grid.ColumnCount];
            for (int i = 0; i < columnCount; i++)
            {
                // An empty cell becomes null rather than an empty string; later steps treat null
                // numbers as 0.
                values[i] = grid.ColumnHeader[0, i].Value?.ToString();
            }
            // The header is element 0 of the list; the caller removes it before using the data
            // rows.
            list.Add(values);
            // 次にデータ行を書き込みます。
            for (int j = 0; j < grid.RowCount; j++)
            {
                values = new string[grid.ColumnCount];
                for (int i = 0; i < columnCount; i++)
                {
                    values[i] = grid[j, i].Value?.ToString();
                }
                list.Add(values);
            }
            return list;
        }

        /// <summary>
        /// CSV取り込みを行うことが出来るか確認します。
        /// </summary>
        /// <param name="headers"></param>
        /// <returns></returns>
        private static bool CanImportCsvFile(string[] headers, IDictionary<CsvColumns, string> csvFileHeaderNames)
        {
            // Returns false at the first enum member whose header name is absent; the comparison
            // is exact and case-sensitive.
            bool isImport = true;
            foreach (var csvColumn in Enum.GetValues(typeof(CsvColumns)).Cast<CsvColumns>())
            {
                // Every enum member needs an entry in the dictionary, or this lookup throws
                // KeyNotFoundException.
                var headerName = csvFileHeaderNames[csvColumn];
                if (!headers.Contains(headerName))
                {
                    isImport = false;
                    break;
                }
            }
            return isImport;
        }
        /// <summary>
        /// 室情報Csv群が、モデル図面に登録されているか確認します。
        /// </summary>
        /// <param name="roomList"></param>
        /// <returns></returns>
        private static string CheckCsvtRoom(List<string[]> roomList, IList<int> csvFileHeaderIndexList)
        {
            // 入力値が不正な室の情報を保持する変数
            var roomInfoMessage = default(string);
            // 存在しないCSVの一覧
            List<string> csvErrRooms = new List<string>();
            // 存在しない室の一覧
            List<string> modelErrRooms = new List<string>();
            string roomInfo = "";
            var roomContaiver = Project.Current.RoomContainer;

            foreach (string[] RoomValue in roomList)
            {
                // Positions 0, 1 and 2 of the index list belong to floor name, room number and
                // room name, because the list follows the enum order.
                string floorName = RoomValue[csvFileHeaderIndexList[0]];
                string roomNumber = RoomValue[csvFileHeaderIndexList[1]];
                string roomName = RoomValue[csvFileHeaderIndexList[2]];
                // 図面には登録されていないが、CSVにのみ登録されている室
                if (!roomContaiver.Items.Any(x => x.Floor.Name == floorName && x.Number == roomNumber && x.Name == roomName))
                {
                    // The leading newline puts each room on its own line in the message, and
                    // deduplicating by this text lists repeated rows for one room once.
                    roomInfo = Environment.NewLine + "階=" + floorName + " 室番号=" + roomNumber + " 室名=" + roomName;
                    if (!csvErrRooms.Any(x => x == roomInfo))
                    {
                        csvErrRooms.Add(roomInfo);
                    }
                }
            }
            // Only air-conditioned rooms must appear in the CSV; missing rooms without air
            // conditioning are not reported.
            foreach (var item in roomContaiver.Items.Where(x => x.IsAirCondition))
            {
                //エアコン設置室でCSVに登録されていない室
                if (item.IsAirCondition)
                {
                    if (!roomList.Any(x => x[csvFileHeaderIndexList[0]] == item.Floor.Name && x[csvFileHeaderIndexList[1]] == item.Number && x[csvFileHeaderIndexList[2]] == item.Name))
                    {
                        roomInfo = Environment.NewLine + "階=" + item.Floor.Name + " 室番号=" + item.Number + " 室名=" + item.Name;
                        if (!modelErrRooms.Any(x => x == roomInfo))
                        {
                            modelErrRooms.Add(roomInfo);
                        }

                    }
                }
            }
            // メッセージを取得
            // 図面には登録されていない(CSVにしかない)室、かつエアコン設置室のみのリストを渡します。
            roomInfoMessage = ImportCommands.GetCheckMessage(csvErrRooms, modelErrRooms);
            return roomInfoMessage;
        }
        /// <summary>
        /// 値読み込み
        /// </summary>
        /// <param name="csvList"></param>
        /// <param name="isImportOutdoorAir"></param>
        /// <param name="csvFileHeaderIndexList"></param>
        private static void ImportCsvLoadValue(List<string[]> csvList, bool isImportOutdoorAir,
            IList<int> csvFileHeaderIndexList)
        {
            //時間表記
            var timeTypes = new List<ModelConstants.TimeTypes>(Enum.GetValues(typeof(ModelConstants.TimeTypes)).OfType<ModelConstants.TimeTypes>());

            var roomList = Project.Current.RoomContainer.Items;
            // 画面に表示した順に一行ずつ処理を行います。
            foreach (string[] value in csvList)
            {
                // Only the first room with matching floor, number and name receives values; if the
                // CSV repeats a room, the later row overwrites the earlier one.
                var room = roomList.Where(x => x.Floor.Name == value[csvFileHeaderIndexList[(int)CsvColumns.階名]]
                                            && x.Number == value[csvFileHeaderIndexList[(int)CsvColumns.室番号]]
                                            && x.Name == value[csvFileHeaderIndexList[(int)CsvColumns.室名]])
                               .FirstOrDefault();
                // エアコンが設置していない室の場合は処理しません。
                if (room != null && room.IsAirCondition)
                {
                    //時刻別室内冷房負荷
                    object[] indoorCoolingSHValue = new object[]{
                        value[csvFileHeaderIndexList[(int)CsvColumns.室内顕熱冷房9時]],
                        value[csvFileHeaderIndexList[(int)CsvColumns.室内顕熱冷房12時]],
                        value[csvFileHeaderIndexList[(int)CsvColumns.室内顕熱冷房14時]],
                        value[csvFileHeaderIndexList[(int)CsvColumns.室内顕熱冷房16時]]};
                    //時刻別外気冷房負荷
                    object[] outdoorCoolingValue = new object[]{
                        value[csvFileHeaderIndexList[(int)CsvColumns.外気全熱冷房9時]],
                        value[csvFileHeaderIndexList[(int)CsvColumns.外気全熱冷房12時]],
                        value[csvFileHeaderIndexList[(int)CsvColumns.外気全熱冷房14時]],
                        value[csvFileHeaderIndexList[(int)CsvColumns.外気全熱冷房16時]]};
                    //ピーク時刻とピーク負荷値を保持する変数
                    int indoorCoolingSHPeakIndex = 0;
                    // The peak starts at 0 and changes only on a strictly greater sum, so ties
                    // keep the earlier time and index 0 stays if no sum exceeds 0. Example: indoor
                    // 100, 150, 150, 120 plus outdoor 50, 20, 30, 10 gives 150, 170, 180, 130, so
                    // the peak index is 2.
                    decimal indoorCoolingSHPeakValue = 0;
                    for (int i = 0; i < timeTypes.Count; i++)
                    {
                        // A null cell counts as 0, while non-numeric text throws and ends the
                        // whole import in the caller's catch, after earlier rows have already been
                        // written.
                        decimal indoorCoolingSH = indoorCoolingSHValue[i] != null ? Convert.ToDecimal(indoorCoolingSHValue[i]) : 0;
                        decimal outdoorCooling = outdoorCoolingValue[i] != null ? Convert.ToDecimal(outdoorCoolingValue[i]) : 0;
                        // The peak is chosen on indoor sensible plus outdoor load even when
                        // outdoor values are not imported.
                        decimal value2 = indoorCoolingSH + outdoorCooling;
                        //ピーク負荷が最も大きい時刻を取得
                        if (value2 > indoorCoolingSHPeakValue)
                        {
                            indoorCoolingSHPeakValue = value2;
                            indoorCoolingSHPeakIndex = i;
                        }
                        //室内顕熱冷房負荷を取り込む
                        room.LoadValue.IndoorCoolingSHTime.SetValue(timeTypes[i], indoorCoolingSH);
                    }
                    //室内潜熱冷房負荷を取り込む
                    room.LoadValue.IndoorCoolingLH = Convert.ToDecimal(value[csvFileHeaderIndexList[(int)CsvColumns.室内潜熱冷房]]);

                    //室内全熱暖房負荷を取り込む
                    room.LoadValue.IndoorHeating = Convert.ToDecimal(value[csvFileHeaderIndexList[(int)CsvColumns.室内全熱暖房]]);

                    // Without outdoor import, the room's existing outdoor values are left as they
                    // were.
                    if (isImportOutdoorAir)
                    {
                        //外気負荷の時刻別値を取り込む
                        for (int i = 0; i < timeTypes.Count; i++)
                        {
                            decimal outdoorCooling = outdoorCoolingValue[i] != null ? Convert.ToDecimal(outdoorCoolingValue[i]) : 0;
                            // 時刻別冷房負荷を格納する
                            room.LoadValue.OutdoorAirCoolingTime.SetValue(timeTypes[i], outdoorCooling);
                            //冷房時最大負荷時間のときは、外気冷房負荷に取り込む。
                            if (i == indoorCoolingSHPeakIndex)
                            {
                                // This takes the outdoor value at the combined peak time, not the
                                // largest outdoor value: with the example above, index 2 gives 30
                                // even though 50 is larger.
                                room.LoadValue.OutdoorAirCooling = outdoorCooling;
                            }
                        }
                        //外気暖房負荷を入力する
                        room.LoadValue.OutdoorAirHeating = Convert.ToDecimal(value[csvFileHeaderIndexList[(int)CsvColumns.外気全熱暖房]]);
                    }
                }
            }
        }
        /// <summary>
        /// 各項目のCSVヘッダ名に対して、インデックスを取得して保持するリストを返却
        /// </summary>
        /// <param name="headers"></param>
        /// <param name="csvFileHeaderNames"></param>
        /// <returns></returns>
        private static IList<int> GetCsvFileHeaderIndexList(string[] headers, IDictionary<CsvColumns, string> csvFileHeaderNames)
        {
            // List position equals the enum's int value because the members are visited in order,
            // which every (int)CsvColumns lookup relies on.
            List<int> csvFileHeaderIndexList = new List<int>();
            foreach (var csvColumn in Enum.GetValues(typeof(CsvColumns)).Cast<CsvColumns>())
            {
                var headerName = csvFileHeaderNames[csvColumn];
                // A missing header gives -1 and a repeated header gives its first position;
                // CanImportCsvFile has already ensured every name is present.
                int index = Array.IndexOf(headers, headerName);
                csvFileHeaderIndexList.Add(index);
            }
            return csvFileHeaderIndexList;
        }

        /// <summary>
        /// CSVファイルの各カラム情報
        /// </summary>
        private static IDictionary<CsvColumns, string> csvFileHeaderNames
            = new Dictionary<CsvColumns, string>()
            {
                { CsvColumns.階名, "階名" },
                { CsvColumns.室番号, "室番号"},
                { CsvColumns.室名, "室名" },
                { CsvColumns.面積, "面積" },
                { CsvColumns.室内顕熱冷房9時, "室内顕熱冷房9時"},
                { CsvColumns.室内顕熱冷房12時, "室内顕熱冷房12時" },
                { CsvColumns.室内顕熱冷房14時, "室内顕熱冷房14時" },
                { CsvColumns.室内顕熱冷房16時, "室内顕熱冷房16時" },
                { CsvColumns.室内潜熱冷房, "室内潜熱冷房" },
                { CsvColumns.室内全熱暖房, "室内全熱暖房" },
                { CsvColumns.外気全熱冷房9時, "外気全熱冷房9時" },
                { CsvColumns.外気全熱冷房12時, "外気全熱冷房12時" },
                { CsvColumns.外気全熱冷房14時, "外気全熱冷房14時" },
                { CsvColumns.外気全熱冷房16時, "外気全熱冷房16時" },
                { CsvColumns.外気全熱暖房, "外気全熱暖房" }
            };

        /// <summary>
        /// CSVファイルに含まれるカラム情報
        /// </summary>
        private enum CsvColumns
        {
            /// <summary>
            /// Member order sets each column's position in the index list, so the first three must
            /// stay floor name, room number and room name for CheckCsvtRoom's fixed indexes 0 to 2.
            /// </summary>
            階名,
            室番号,
            室名,
            面積,
            /// <summary>
            /// These four time columns, and the outdoor ones below, must keep this order to pair by
            /// position with the TimeTypes values.
            /// </summary>
            室内顕熱冷房9時,
            室内顕熱冷房12時,
            室内顕熱冷房14時,
            室内顕熱冷房16時,
            室内潜熱冷房,
            室内全熱暖房,
            外気全熱冷房9時,
            外気全熱冷房12時,
            外気全熱冷房14時,
            外気全熱冷房16時,
            外気全熱暖房
        };
    }
}
