/*
 * Imports per-room cooling and heating loads from a tab-separated load-calculation export into the
 * current project's rooms. The entry method lets the user pick a file and reads every line into
 * string arrays sized to the TsvColumns enum. It checks the first line against the enum's display
 * names and keeps only the data rows that describe single rooms. It compares those rows with the
 * project's rooms in both directions and lets the user cancel on a mismatch, then adds the values
 * into each matching air-conditioned room's load object. Changes are made inside the DoRecord
 * record begun after the header check, which is ended on success and cancelled on the other paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Belnedex.Seacd.Model;
using System.IO;
using System.ComponentModel;
using Belnedex.Seacd.Command;
using System.Windows.Threading;
using System.Windows;


namespace Belnedex.Seacd.Logic
{
    //---------------------------------------------------
    /// <summary>
    /// STABRO負荷計算TSVインポート処理クラス
    /// ファイル名	：TsvImportLogicR03.cs
    /// </summary>
    //---------------------------------------------------
    public static class TsvImportLogicR03
    {
        //-------------------------------------------------------------------
        /// <summary>
        /// STABRO負荷計算TSVファイルのインポート実行
        /// </summary>
        //-------------------------------------------------------------------
        public static void AlmImportExecute()
        {
            // Runs before the dialog opens, so it happens even when the user then cancels the file
            // selection.
            WorkViewLogic.Validation();

            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The dialog opens in the folder of the current project file.
            openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(Project.Current.FilePath);
            openFileDialog.DefaultExt = Project.ExtensionName;
            //STABRO負荷計算TSVファイル(*.tsv)|*.tsv|すべてのファイル(*.*)|*.*
            openFileDialog.Filter = ImportCommands.almTsvFileFilter + " (*.tsv)|*.tsv|すべてのファイル (*.*)|*.*";
            openFileDialog.FilterIndex = 0;

            // ファイル選択ダイアログを表示
            if (openFileDialog.ShowDialog().Value)
            {
                // rcd stays null until the header check passes. isDoRecord becomes true only after
                // ImportTsvLoadValue returns. So a header mismatch or any exception, including a
                // decimal parse failure, reaches the CancelRecord(rcd, false) call below.
                Belnedex.DoRecord.DoRecorder rcd = null;
                bool isDoRecord = false;
                try
                {
                    // TSVファイルからデータ取込み
                    var tsvList = GetTsvData(openFileDialog.FileName);
                    //ヘッダーは除去
                    var headers = tsvList[0];
                    // Removing the header row means GetRoomList, CheckTsvRoom and
                    // ImportTsvLoadValue only ever see data rows.
                    tsvList.RemoveAt(0);

                    //必須ファイル項目有無判定
                    string errCol = null;
                    // errCol receives the first header text that did not match, but only the
                    // boolean result decides the branch.
                    if (CanImportTsvFile(headers, ref errCol))
                    {
                        // ファイル取り込みの確認メッセージ
                        bool isLoadImport = ImportCommands.ShowLoadImportMessage("STABRO負荷計算TSVファイルのインポート");
                        //DoRecord開始
                        rcd = Project.Current.DoRecordServer.BeginRecord("STABRO負荷計算データ: インポート");
                        // The answer to the confirmation is stored in the project and also passed
                        // to ImportTsvLoadValue. That value decides whether the outdoor-air
                        // columns are reset and summed.
                        Project.Current.Properties.IsOutdoorAirLoadManualInput = isLoadImport;
                        //空調室全室の外気負荷のDoRecordをオンにする
                        if (isLoadImport)
                        {
                            // Runs for every room, not only air-conditioned ones, and before any
                            // row is validated. The early returns below cancel the record after
                            // this flag has already been set.
                            foreach (var room in Project.Current.RoomContainer.Items)
                            {
                                //特殊DoRecord
                                //①室別負荷（外気負荷：合計_冷房時刻ごとの値のうち最大値） ※デフォルトON
                                room.LoadValue.OutdoorAirCoolingTime.IsDoRecord = true;
                            }
                        }
                        // Rows are selected by floor and the room-number column. A row passes when
                        // its floor is non-empty and all three conditions hold.
                        var roomList = GetRoomList(tsvList);
                        //合計行以外がない場合はエラー
                        if (!roomList.Any())
                        {
                            // A file whose rows are all totals, zone or system lines, or have an
                            // empty floor or room number, ends here with no project change.
                            var dialogResult = MessageBox.Show("計算データが見つかりません。"
                                    , "STABRO負荷計算TSVファイルのインポート"
                                    , MessageBoxButton.OK
                                    , MessageBoxImage.Error);
                            // The record is cancelled here and the method returns, so the
                            // isDoRecord block at the end never runs for this path.
                            Project.Current.DoRecordServer.CancelRecord(rcd, true);
                            return;
                        }

                        // A null or whitespace message means every filtered row matched a project
                        // room and every air-conditioned room appeared in the file.
                        var message = CheckTsvRoom(roomList);
                        if (!String.IsNullOrWhiteSpace(message))
                        {
                            var dialogResult = MessageBox.Show(message
                            , "STABRO負荷計算TSVファイルのインポート"
                            , MessageBoxButton.OKCancel
                            , MessageBoxImage.Exclamation);
                            // Choosing OK continues the import anyway. Rows without a matching
                            // air-conditioned room are skipped silently inside ImportTsvLoadValue.
                            if (dialogResult == MessageBoxResult.Cancel)
                            {
                                Project.Current.DoRecordServer.CancelRecord(rcd, true);
                                return;
                            }
                        }

                        //Projectデータ更新
                        ImportTsvLoadValue(roomList, isLoadImport);
                        // Set only after all rooms were written, so a failure partway through
                        // still leads to the cancel branch.
                        isDoRecord = true;
                    }
                    else
                    {
                        ImportCommands.ShowErrorMessage("STABRO負荷計算TSVファイルのインポート");
                    }
                }
                catch (Exception ex)
                {
                    //コンバート失敗エラー
                    ExceptionLogic.Show(ex);
                }

                if (isDoRecord)
                {
                    // The project is updated before the record is closed, and the main view is
                    // rebound only after the record has ended.
                    Project.Current.Update();
                    // DoRecord終了
                    Project.Current.DoRecordServer.EndRecord(rcd);
                    WorkViewLogic.ResetMainViewBind(true);
                    // 完了のメッセージ
                    MessageBox.Show("インポートが完了しました。", "STABRO負荷計算TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // Covers the header-mismatch path, where rcd is still null, and the exception
                    // path, where the record was begun.
                    Project.Current.DoRecordServer.CancelRecord(rcd, false);
                }
            }
        }
        //-------------------------------------------------------------------
        /// <summary>
        /// Tsvファイル読込
        /// </summary>
        /// <param name="filePath">filePath必須 tsvファイルのパス</param>
        /// <returns>Tsvファイルデータ</returns>
        //-------------------------------------------------------------------
        private static List<string[]> GetTsvData(string filePath)
        {
            StreamReader sr = null;
            List<string[]> returnList = new List<string[]>();
            try
            {
                // The encoding is taken from ImportCommands.charCord, so the file must be written
                // in that code page for the Japanese headers to compare equal.
                using (sr = new StreamReader(filePath, Encoding.GetEncoding(ImportCommands.charCord)))
                {
                    while (sr.EndOfStream == false)
                    {
                        // A blank line splits into one empty field. After padding its floor is
                        // null, so GetRoomList drops it later.
                        string l = sr.ReadLine();
                        var row = l.Split('\t');
                        // Every row is padded to the enum length, so reads by TsvColumns index are
                        // in range for shorter lines. Fields beyond the last column are dropped.
                        string[] items = new string[Enum.GetNames(typeof(TsvColumns)).Length];
                        // Unfilled slots stay null. Convert.ToDecimal returns 0 for a null string,
                        // so a missing trailing number column is imported as zero, while an empty
                        // field between tabs throws a FormatException.
                        Array.Copy(row, 0, items, 0, Math.Min(row.Length, items.Length));
                        returnList.Add(items);
                    }
                }
            }
            catch (Exception)
            {
                // A read error is passed on to the caller, whose catch shows it. On an empty
                // list the caller's tsvList[0] throws into its own catch.
                throw;
            }
            // Element 0 is the header line; all later elements are data rows in file order.
            return returnList;
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 取込むtsvの室のみにフィルター
        /// </summary>
        /// <param name="tsvList"></param>
        /// <returns></returns>
        //-------------------------------------------------------------------
        private static List<string[]> GetRoomList(List<string[]> tsvList)
        {
            // For example, floor "1F", number "101", name "事務室" passes. A row named "（合計）" is
            // dropped, as is one whose number column reads "ゾーン" or "系統". A row with a null or
            // empty floor or number is dropped too.
            var returnList = tsvList.FindAll(x => (!string.IsNullOrEmpty(x[(int)TsvColumns.階]) && !string.IsNullOrEmpty(x[(int)TsvColumns.区分_室番号]) && x[(int)TsvColumns.名称] != "（合計）")
                && (!string.IsNullOrEmpty(x[(int)TsvColumns.階]) && x[(int)TsvColumns.区分_室番号] != "ゾーン")
                && (!string.IsNullOrEmpty(x[(int)TsvColumns.階]) && x[(int)TsvColumns.区分_室番号] != "系統"));
            return returnList;
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// STABRO負荷計算TSVファイルかどうか判定
        /// </summary>
        /// <param name="headers">STABRO負荷計算TSVファイルのヘッダー情報配列</param>
        /// <param name="errorCol">正しくないヘッダ情報　out用</param>
        /// <returns>インポート可能　true　不可能 false</returns>
        //-------------------------------------------------------------------
        private static bool CanImportTsvFile(string[] headers, ref string errorCol)
        {
            // Each enum member is checked against the header at its own index, so both the order
            // and the exact text of every header must match.
            bool canImpor = true;
            foreach (var item in Enum.GetValues(typeof(TsvColumns)))
            {
                // Because headers is padded to the enum length, a header line with fewer columns
                // yields null here and fails the comparison instead of throwing.
                if (headers[(int)item] != ((TsvColumns)item).DisplayName())
                {
                    // Only the first mismatching header is reported, because the loop stops at the
                    // first failure.
                    errorCol = headers[(int)item];
                    canImpor = false;
                    break;
                }
            }
            return canImpor;
        }
        //-------------------------------------------------------------------
        /// <summary>
        /// Tsvファイルの室情報が計算データの室情報と合っているかのチェック
        /// </summary>
        /// <param name="roomList"></param>
        /// <returns></returns>
        //-------------------------------------------------------------------
        private static string CheckTsvRoom(IList<string[]> roomList)
        {
            string retrunMessage = null;
            List<string> missingRoomInCurrent = new List<string>();
            List<string> missingRoomInTsv = new List<string>();
            string roomInfo = "";

            // Rows are matched to rooms by exact floor name, room number and room name. Any
            // difference in spacing or characters counts as a missing room.
            RoomContainer room = Project.Current.RoomContainer;
            foreach (var item in roomList)
            {
                string floorName = item[(int)TsvColumns.階];
                string roomNumber = item[(int)TsvColumns.区分_室番号];
                string roomName = item[(int)TsvColumns.名称];

                // This direction checks against all project rooms, air-conditioned or not. A row
                // for a non-air-conditioned room is therefore not reported here, yet it is still
                // skipped on import.
                if (!room.Items.Any(x => x.Floor.Name == floorName && x.Number == roomNumber && x.Name == roomName))
                {
                    // Each entry begins with a newline so that the joined list reads one room per
                    // line. The Any check drops duplicates when several rows share the same room.
                    roomInfo = Environment.NewLine + "階=" + floorName + " 室番号=" + roomNumber + " 室名=" + roomName;
                    if (!missingRoomInCurrent.Any(x => x == roomInfo))
                    {
                        missingRoomInCurrent.Add(roomInfo);
                    }
                }
            }

            //Tsvファイルにない室をチェック
            foreach (var item in room.Items.Where(x => x.IsAirCondition))
            {
                // Only air-conditioned rooms are required to appear in the file; other project
                // rooms may be absent without a warning.
                if (!roomList.Any(x => x[(int)TsvColumns.階] == item.Floor.Name && x[(int)TsvColumns.区分_室番号] == item.Number && x[(int)TsvColumns.名称] == item.Name))
                {
                    roomInfo = Environment.NewLine + "階=" + item.Floor.Name + " 室番号=" + item.Number + " 室名=" + item.Name;
                    if (!missingRoomInTsv.Any(x => x == roomInfo))
                    {
                        missingRoomInTsv.Add(roomInfo);
                    }
                }
            }

            // Both lists are turned into one message; CheckTsvRoom has no other way to signal a
            // mismatch.
            retrunMessage = ImportCommands.GetCheckMessage(missingRoomInCurrent, missingRoomInTsv);
            return retrunMessage;
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// TSVファイルからProjectの荷重情報へ値の取込み
        /// </summary>
        /// <param name="roomList"></param>
        //-------------------------------------------------------------------
        private static void ImportTsvLoadValue(List<string[]> roomList, bool isImportOutdoorAir)
        {
            // Rows for the same room are grouped by the concatenated floor, number and name, so
            // repeated rows add up. For example, two rows with 冷房室内顕熱9時 of 1200 and 300 set Value9
            // to 1500.
            var roomGroup = roomList.GroupBy(item => item[(int)TsvColumns.階] + item[(int)TsvColumns.区分_室番号] + item[(int)TsvColumns.名称]);
            bool first = false;
            foreach (var item in roomGroup)
            {
                // Reset for each group, so a room's previous values are cleared once before its
                // first row is added.
                first = true;
                foreach (string[] csvRow in item)
                {
                    //データを取り込む
                    var room = Project.Current.RoomContainer.Items.FirstOrDefault(x => x.Floor.Name == csvRow[(int)TsvColumns.階] && x.Number == csvRow[(int)TsvColumns.区分_室番号] && x.Name == csvRow[(int)TsvColumns.名称]);
                    // The lookup uses the same three-field match as CheckTsvRoom. Rows for missing
                    // or non-air-conditioned rooms change nothing and leave first set.
                    if (room != null && room.IsAirCondition)
                    {
                        var roomLoad = room.LoadValue;

                        // Clearing happens only on the group's first applied row. Later rows in
                        // the group add onto the values instead of replacing them.
                        if (first)
                        {
                            //いったん、ＴＳＶファイルの取込みの内容を初期化する
                            roomLoad.IndoorCoolingSHTime.Value9 = 0m;
                            roomLoad.IndoorCoolingSHTime.Value12 = 0m;
                            roomLoad.IndoorCoolingSHTime.Value14 = 0m;
                            roomLoad.IndoorCoolingSHTime.Value16 = 0m;

                            roomLoad.IndoorCoolingLHTime.Value9 = 0m;
                            roomLoad.IndoorCoolingLHTime.Value12 = 0m;
                            roomLoad.IndoorCoolingLHTime.Value14 = 0m;
                            roomLoad.IndoorCoolingLHTime.Value16 = 0m;

                            // Only these imported fields are zeroed. Other load values on the room
                            // keep their current values.
                            roomLoad.IndoorHeating = 0m;

                            // When the user declined the outdoor-air import, the room's existing
                            // outdoor-air values are neither cleared nor added to.
                            if (isImportOutdoorAir)
                            {
                                roomLoad.OutdoorAirCoolingTime.Value9 = 0m;
                                roomLoad.OutdoorAirCoolingTime.Value12 = 0m;
                                roomLoad.OutdoorAirCoolingTime.Value14 = 0m;
                                roomLoad.OutdoorAirCoolingTime.Value16 = 0m;
                                roomLoad.OutdoorAirHeating = 0m;
                            }
                        }

                        // Convert.ToDecimal parses with the current culture. Text that is not a
                        // number throws out of the import, and the record is then cancelled.
                        roomLoad.IndoorCoolingSHTime.Value9 += Convert.ToDecimal(csvRow[(int)TsvColumns.冷房室内顕熱9時]);
                        roomLoad.IndoorCoolingSHTime.Value12 += Convert.ToDecimal(csvRow[(int)TsvColumns.冷房室内顕熱12時]);
                        roomLoad.IndoorCoolingSHTime.Value14 += Convert.ToDecimal(csvRow[(int)TsvColumns.冷房室内顕熱14時]);
                        roomLoad.IndoorCoolingSHTime.Value16 += Convert.ToDecimal(csvRow[(int)TsvColumns.冷房室内顕熱16時]);

                        roomLoad.IndoorCoolingLHTime.Value9 += Convert.ToDecimal(csvRow[(int)TsvColumns.冷房室内潜熱9時]);
                        roomLoad.IndoorCoolingLHTime.Value12 += Convert.ToDecimal(csvRow[(int)TsvColumns.冷房室内潜熱12時]);
                        roomLoad.IndoorCoolingLHTime.Value14 += Convert.ToDecimal(csvRow[(int)TsvColumns.冷房室内潜熱14時]);
                        roomLoad.IndoorCoolingLHTime.Value16 += Convert.ToDecimal(csvRow[(int)TsvColumns.冷房室内潜熱16時]);

                        roomLoad.IndoorHeating += Convert.ToDecimal(csvRow[(int)TsvColumns.暖房室内全熱]);

                        if (isImportOutdoorAir)
                        {
                            roomLoad.OutdoorAirCoolingTime.Value9 += Convert.ToDecimal(csvRow[(int)TsvColumns.冷房外気9時]);
                            roomLoad.OutdoorAirCoolingTime.Value12 += Convert.ToDecimal(csvRow[(int)TsvColumns.冷房外気12時]);
                            roomLoad.OutdoorAirCoolingTime.Value14 += Convert.ToDecimal(csvRow[(int)TsvColumns.冷房外気14時]);
                            roomLoad.OutdoorAirCoolingTime.Value16 += Convert.ToDecimal(csvRow[(int)TsvColumns.冷房外気16時]);
                            roomLoad.OutdoorAirHeating += Convert.ToDecimal(csvRow[(int)TsvColumns.暖房外気全熱]);
                        }
                        // Cleared only after a row was applied, so the reset always happens on the
                        // first row that actually reaches the room.
                        first = false;
                    }
                }
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// STABRO負荷計算TSVファイルのヘッダー
        /// </summary>
        //-------------------------------------------------------------------
        private enum TsvColumns
        {
            /// <summary>
            /// Member order fixes the column index used everywhere above: the value is the position
            /// in each row array, and the member count sets the padded row length. Every column
            /// must match in the header check, but only floor, room number, name, the 9/12/14/16
            /// o'clock indoor sensible, indoor latent and outdoor-air cooling values, and the
            /// indoor and outdoor heating totals are read.
            /// </summary>
            [Display(Name = "系統")]
            系統=0,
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
            冷房全熱14時,
            [Display(Name = "冷房全熱16時")]
            冷房全熱16時,
            /// <summary>
            /// The header text must include the unit suffix exactly as written here for the file to
            /// pass the header check.
            /// </summary>
            [Display(Name = "冷房全熱単位負荷(最大)[W/m2]")]
            冷房全熱単位負荷,
            /// <summary>
            /// Read into IndoorHeating. The neighbouring outdoor column is read only when the
            /// outdoor-air import was chosen, and the total and per-area columns are never read.
            /// </summary>
            [Display(Name = "暖房室内全熱")]
            暖房室内全熱,
            [Display(Name = "暖房外気全熱")]
            暖房外気全熱,
            [Display(Name = "暖房全熱合計")]
            暖房全熱合計,
            [Display(Name = "暖房単位負荷[W/m2]")]
            暖房単位負荷,
        }
    }
}
