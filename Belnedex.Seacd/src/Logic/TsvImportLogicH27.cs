/*
 * Imports STABRO load-calculation results from a tab-separated file into the rooms of the current
 * project, inside one undoable record. AlmImportExecute drives the flow. It reads every line
 * through GetTsvData and checks the first row with CanImportTsvFile against tsvFileHeaderNames. It
 * then narrows the rest to room rows with GetRoomList, reports mismatches between the file and the
 * project from CheckTsvRoom, and writes values with ImportTsvLoadValue. Columns are addressed
 * everywhere by casting a TsvColumns value to an int index, so the enum order is the expected file
 * column order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;

using Microsoft.Win32;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// Keeps no mutable state apart from the fixed header table; each import reads and writes
    /// Project.Current directly.
    /// </summary>
    public static class TsvImportLogicH27
    {
        /// <summary> TSVファイルの列 </summary>
        private enum TsvColumns
        {
            /// <summary>
            /// Each member's value is the zero-based cell index in a row array, counting up by one
            /// from 0. Inserting or reordering members shifts every later index. ImportTsvLoadValue
            /// also needs 冷房外気9時 through 冷房外気16時 and 冷房全熱9時 through 冷房全熱16時 to stay adjacent and in
            /// the same hour order.
            /// </summary>
            系統 = 0,
            集計区分,
            階,
            区分_室番号,
            名称,
            室数,
            面積,
            容積,
            人員,
            外気量,
            冷房室内顕熱9時,
            冷房室内顕熱12時,
            冷房室内顕熱14時,
            冷房室内顕熱16時,
            冷房室内潜熱,
            冷房外気9時,
            冷房外気12時,
            冷房外気14時,
            冷房外気16時,
            冷房全熱9時,
            冷房全熱12時,
            冷房全熱14時,
            冷房全熱16時,
            冷房全熱単位負荷,
            暖房室内全熱,
            暖房外気全熱,
            暖房全熱合計,
            暖房単位負荷
        }

        /// <summary>
        /// Expected header text for each column. CanImportTsvFile looks up every enum member here,
        /// so each member needs an entry or the lookup throws KeyNotFoundException, which the
        /// caller shows as an error.
        /// </summary>
        private static IDictionary<TsvColumns, string> tsvFileHeaderNames = new Dictionary<TsvColumns, string>
        {
            { TsvColumns.系統, "系統" },
            { TsvColumns.集計区分, "集計区分" },
            { TsvColumns.階, "階" },
            { TsvColumns.区分_室番号, "区分／室番号" },
            { TsvColumns.名称, "名称" },
            { TsvColumns.室数, "室数" },
            { TsvColumns.面積, "面積[㎡]" },
            { TsvColumns.容積, "容積[m3]" },
            { TsvColumns.人員, "人員[人]" },
            { TsvColumns.外気量, "外気量[m3/h]" },
            { TsvColumns.冷房室内顕熱9時, "冷房室内顕熱9時" },
            { TsvColumns.冷房室内顕熱12時, "冷房室内顕熱12時" },
            { TsvColumns.冷房室内顕熱14時, "冷房室内顕熱14時" },
            { TsvColumns.冷房室内顕熱16時, "冷房室内顕熱16時" },
            { TsvColumns.冷房室内潜熱, "冷房室内潜熱" },
            { TsvColumns.冷房外気9時, "冷房外気9時" },
            { TsvColumns.冷房外気12時, "冷房外気12時" },
            { TsvColumns.冷房外気14時, "冷房外気14時" },
            { TsvColumns.冷房外気16時, "冷房外気16時" },
            { TsvColumns.冷房全熱9時, "冷房全熱9時" },
            { TsvColumns.冷房全熱12時, "冷房全熱12時" },
            { TsvColumns.冷房全熱14時, "冷房全熱14時" },
            { TsvColumns.冷房全熱16時, "冷房全熱16時" },
            { TsvColumns.冷房全熱単位負荷, "冷房全熱単位負荷(最大)[W/㎡]" },
            { TsvColumns.暖房室内全熱, "暖房室内全熱" },
            { TsvColumns.暖房外気全熱, "暖房外気全熱" },
            { TsvColumns.暖房全熱合計, "暖房全熱合計" },
            { TsvColumns.暖房単位負荷, "暖房単位負荷[W/㎡]" }
        };

        public static void AlmImportExecute()
        {
            WorkViewLogic.Validation();

            List<string[]> roomList = new List<string[]>();
            OpenFileDialog dlg = new OpenFileDialog();
            // The dialog opens in the folder of the currently open project file.
            dlg.InitialDirectory = System.IO.Path.GetDirectoryName(Project.Current.FilePath);
            dlg.DefaultExt = Project.ExtensionName;
            dlg.Filter = ImportCommands.almTsvFileFilter + " (*.tsv)|*.tsv|すべてのファイル (*.*)|*.*";
            dlg.FilterIndex = 0;

            // Cancelling the dialog gives false, so no file is read and no record is started.
            if (dlg.ShowDialog().Value)
            {
                // recorder stays null until the header check passes. IsExec turns true only after
                // ImportTsvLoadValue returns, so a header mismatch or any exception falls through
                // to the cancel branch below.
                Belnedex.DoRecord.DoRecorder recorder = null;
                bool IsExec = false;

                try
                {
                    roomList = GetTsvData(dlg.FileName);

                    // If the file is empty, GetTsvData returns an empty list and this index throws
                    // into the catch below. The header row is removed before the data rows are
                    // filtered.
                    var tsvHeaders = roomList[0];
                    roomList.RemoveAt(0);
                    // The header is checked before any prompt or record, so a file with the wrong
                    // layout leaves the project unchanged.
                    if (CanImportTsvFile(tsvHeaders, tsvFileHeaderNames))
                    {
                        //「外気冷房時間表示状態切り替え用変数」初期化
                        bool isOutdoorAirLoadManualInput = ImportCommands.ShowLoadImportMessage("STABRO負荷計算TSVファイルのインポート");
                        recorder = Project.Current.DoRecordServer.BeginRecord("STABRO負荷計算データ: インポート");
                        // The same answer decides below whether outdoor-air values are cleared and
                        // summed or left as they are.
                        Project.Current.Properties.IsOutdoorAirLoadManualInput = isOutdoorAirLoadManualInput;

                        if (isOutdoorAirLoadManualInput)
                        {
                            // The flag is set on every room in the container, not only on
                            // air-conditioned ones.
                            foreach (Room room in Project.Current.RoomContainer.Items)
                            {
                                room.LoadValue.OutdoorAirCoolingTime.IsDoRecord = true;
                            }
                        }
                        var targetRoomList = GetRoomList(roomList);
                        if (!targetRoomList.Any())
                        {
                            MessageBoxResult messageResult = MessageBox.Show("計算データが見つかりません。", "STABRO負荷計算TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Error);
                            // The early return skips the block below, so the started record is
                            // cancelled here.
                            Project.Current.DoRecordServer.CancelRecord(recorder, true);
                            return;
                        }

                        // A non-blank message means some file row or air-conditioned room has no
                        // counterpart. If the user still chooses OK, the unmatched rows are
                        // skipped during the import.
                        string result = CheckTsvRoom(targetRoomList);
                        if (!string.IsNullOrWhiteSpace(result))
                        {
                            MessageBoxResult messageResult = MessageBox.Show(result, "STABRO負荷計算TSVファイルのインポート", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                            if (messageResult == MessageBoxResult.Cancel)
                            {
                                Project.Current.DoRecordServer.CancelRecord(recorder, true);
                                return;
                            }
                        }
                        ImportTsvLoadValue(targetRoomList, isOutdoorAirLoadManualInput);
                        IsExec = true;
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

                // Update is called before EndRecord, and the view is rebound only after the record
                // is closed.
                if (IsExec)
                {
                    Project.Current.Update();
                    Project.Current.DoRecordServer.EndRecord(recorder);
                    //表示画面を更新
                    WorkViewLogic.ResetMainViewBind(true);
                    MessageBox.Show("インポートが完了しました。", "STABRO負荷計算TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // Reached after a header mismatch or a caught exception. The early returns
                    // above cancel with true instead and never get here.
                    Project.Current.DoRecordServer.CancelRecord(recorder, false);
                }
            }
        }

        /// <summary>テキストファイルを読み込み、List配列で返す</summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns></returns>
        private static List<string[]> GetTsvData(string filePath)
        {
            StreamReader stream = null;
            List<string[]> roomList = new List<String[]>();

            try
            {
                // The file's encoding comes from ImportCommands.charCord. A read error is passed
                // on to the caller, which shows it.
                using (stream = new StreamReader(filePath, Encoding.GetEncoding(ImportCommands.charCord)))
                {
                    while (!stream.EndOfStream)
                    {
                        var item = stream.ReadLine();
                        var recordArray = item.Split('\t');
                        // Every row is padded to at least the number of known columns, so fixed
                        // indexes never go out of range. For example, a 10-field line becomes a
                        // 28-element array whose last 18 cells are null, while a 30-field line
                        // keeps all 30.
                        int iStart = Enum.GetNames(typeof(TsvColumns)).Length;
                        int iEnd = recordArray.Length > iStart ? recordArray.Length : iStart;
                        //TSVの列不足分対応、用意されている列数を配列要素とする
                        var recordArrayExpansion = new string[iEnd];
                        // Missing cells stay null, and Convert.ToDecimal turns a null string into
                        // 0, so absent numeric columns import as zero. An empty field between two
                        // tabs is an empty string, not null.
                        Array.Copy(recordArray, 0, recordArrayExpansion, 0, recordArray.Length);
                        roomList.Add(recordArrayExpansion);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return roomList;
        }

        /// <summary>TSVデータから計算データが入っていた行のみ抜き出す</summary>
        /// <param name="tsvList"></param>
        /// <returns></returns>
        private static List<string[]> GetRoomList(List<string[]> tsvList)
        {
            // FindAll builds a new list and keeps the rows in file order.
            var roomList = tsvList.FindAll(x =>
            {
                // Rows with an empty floor or room number, a "（合計）" name, or a number of "ゾーン"
                // or "系統" are total rows and are dropped.
                if (string.IsNullOrEmpty(x[(int)TsvColumns.階]) || string.IsNullOrEmpty(x[(int)TsvColumns.区分_室番号]) || x[(int)TsvColumns.名称] == "（合計）")
                {
                    return false;
                }
                // A remaining row is kept only when its room number cell is neither of the two
                // subtotal markers.
                return x[(int)TsvColumns.区分_室番号] != "ゾーン" && x[(int)TsvColumns.区分_室番号] != "系統";
            });
            return roomList;
        }

        /// <summary>TSVファイルの列順を判定する</summary>
        /// <param name="rec"></param>
        /// <returns></returns>
        private static bool CanImportTsvFile(string[] headers, IDictionary<TsvColumns, string> tsvFileHeaderNames)
        {
            // The comparison is by position and exact text: the header for each enum member must
            // sit at that member's index. Columns past the last member are not checked. Because
            // rows are padded, a short header row yields null cells, which fail the comparison
            // instead of throwing.
            bool result = true;
            var tsvColumnArray = Enum.GetValues(typeof(TsvColumns));
            foreach (TsvColumns tsvColumn in tsvColumnArray)
            {
                var columnIndex = (int)tsvColumn;
                var columnHeader = tsvFileHeaderNames[tsvColumn];
                if (headers[columnIndex] != columnHeader)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>TSVデータと同じ室名がプロジェクトにあるかをまとめて確認する</summary>
        /// <param name="tsvList"></param>
        /// <returns></returns>
        private static string CheckTsvRoom(List<string[]> roomList)
        {
            // A file row matches a project room only when floor name, room number and room name
            // are all equal as exact strings.
            string result = null;

            List<string> notFoundRoomList = new List<string>();
            List<string> overDataRoomList = new List<string>();
            string roomInfo = "";

            RoomContainer roomContainer = Project.Current.RoomContainer;

            // First pass collects file rows that have no project room. Repeated rows for the same
            // room give one entry, because an identical text is not added twice.
            foreach (var item in roomList)
            {
                if (!roomContainer.Items.Any(x => x.Floor.Name == item[(int)TsvColumns.階] && x.Number == item[(int)TsvColumns.区分_室番号] && x.Name == item[(int)TsvColumns.名称]))
                {
                    roomInfo = Environment.NewLine + "階=" + item[(int)TsvColumns.階] + " 室番号=" + item[(int)TsvColumns.区分_室番号] + " 室名=" + item[(int)TsvColumns.名称];
                    if (!(notFoundRoomList.Any(x => x == roomInfo)))
                    {
                        notFoundRoomList.Add(roomInfo);
                    }
                }
            }

            // Second pass collects air-conditioned project rooms that have no file row; rooms
            // without air conditioning are never reported.
            foreach (var room in roomContainer.Items.Where(x => x.IsAirCondition))
            {
                if (!roomList.Any(x => x[(int)TsvColumns.階] == room.Floor.Name && x[(int)TsvColumns.区分_室番号] == room.Number && x[(int)TsvColumns.名称] == room.Name))
                {
                    roomInfo = Environment.NewLine + "階=" + room.Floor.Name + " 室番号=" + room.Number + " 室名=" + room.Name;
                    if (!(overDataRoomList.Any(x => x == roomInfo)))
                    {
                        overDataRoomList.Add(roomInfo);
                    }
                }
            }
            // The caller treats a null, empty or whitespace result as meaning there is no
            // mismatch.
            result = ImportCommands.GetCheckMessage(notFoundRoomList, overDataRoomList);

            return result;
        }

        /// <summary>TSVファイルの室の空調データをインポートする</summary>
        /// <param name="roomList">TSVファイルで自室に入っていた行のみ抜き出したリスト</param>
        /// <param name="isImportOutdoorAir">外気冷房を読み込むかどうか</param>
        /// <returns></returns>
        private static void ImportTsvLoadValue(List<string[]> roomList, bool isImportOutdoorAir)
        {
            // Rows whose floor, number and name concatenate to the same key form one group, so a
            // room listed on several rows gets the values of all those rows summed.
            var groupByroomInfo = roomList.GroupBy(item => item[(int)TsvColumns.階] + item[(int)TsvColumns.区分_室番号] + item[(int)TsvColumns.名称]);
            // isFirst is reset for each group and cleared only after a row has been written. The
            // room's old values are therefore zeroed once, just before its first matching row is
            // added, rather than on every row.
            bool isFirst = false;

            foreach (var item in groupByroomInfo)
            {
                isFirst = true;
                foreach (var item2 in item)
                {
                    // Rows for rooms that are missing from the project or not air-conditioned are
                    // skipped without a message; CheckTsvRoom has already listed the missing ones.
                    var room = Project.Current.RoomContainer.Items.Where(x => x.Floor.Name == item2[(int)TsvColumns.階] && x.Number == item2[(int)TsvColumns.区分_室番号] && x.Name == item2[(int)TsvColumns.名称])
                                .FirstOrDefault();
                    if (room != null)
                    {
                        //空調室のみ対象とする
                        if (room.IsAirCondition)
                        {
                            RoomLoad roomLoad = room.LoadValue;

                            //初回のみ空調負荷量をクリア
                            if (isFirst)
                            {
                                roomLoad.IndoorCoolingSHTime.Value9 = 0m;
                                roomLoad.IndoorCoolingSHTime.Value12 = 0m;
                                roomLoad.IndoorCoolingSHTime.Value14 = 0m;
                                roomLoad.IndoorCoolingSHTime.Value16 = 0m;
                                roomLoad.IndoorCoolingLH = 0m;
                                roomLoad.IndoorHeating = 0m;
                                // Outdoor-air values are cleared here and summed below only when
                                // isImportOutdoorAir is true; otherwise the room keeps its
                                // existing outdoor-air values.
                                if (isImportOutdoorAir)
                                {
                                    roomLoad.OutdoorAirCoolingTime.Value9 = 0m;
                                    roomLoad.OutdoorAirCoolingTime.Value12 = 0m;
                                    roomLoad.OutdoorAirCoolingTime.Value14 = 0m;
                                    roomLoad.OutdoorAirCoolingTime.Value16 = 0m;
                                    roomLoad.OutdoorAirCooling = 0m;
                                    roomLoad.OutdoorAirHeating = 0m;
                                }
                            }
                            // A non-numeric cell makes Convert.ToDecimal throw. The exception
                            // reaches AlmImportExecute, which cancels the record, so values
                            // written to earlier rooms are not kept as a finished import.
                            roomLoad.IndoorCoolingSHTime.Value9 += Convert.ToDecimal(item2[(int)TsvColumns.冷房室内顕熱9時]);
                            roomLoad.IndoorCoolingSHTime.Value12 += Convert.ToDecimal(item2[(int)TsvColumns.冷房室内顕熱12時]);
                            roomLoad.IndoorCoolingSHTime.Value14 += Convert.ToDecimal(item2[(int)TsvColumns.冷房室内顕熱14時]);
                            roomLoad.IndoorCoolingSHTime.Value16 += Convert.ToDecimal(item2[(int)TsvColumns.冷房室内顕熱16時]);
                            roomLoad.IndoorCoolingLH += Convert.ToDecimal(item2[(int)TsvColumns.冷房室内潜熱]);
                            roomLoad.IndoorHeating += Convert.ToDecimal(item2[(int)TsvColumns.暖房室内全熱]);
                            if (isImportOutdoorAir)
                            {
                                roomLoad.OutdoorAirCoolingTime.Value9 += Convert.ToDecimal(item2[(int)TsvColumns.冷房外気9時]);
                                roomLoad.OutdoorAirCoolingTime.Value12 += Convert.ToDecimal(item2[(int)TsvColumns.冷房外気12時]);
                                roomLoad.OutdoorAirCoolingTime.Value14 += Convert.ToDecimal(item2[(int)TsvColumns.冷房外気14時]);
                                roomLoad.OutdoorAirCoolingTime.Value16 += Convert.ToDecimal(item2[(int)TsvColumns.冷房外気16時]);
                                //全熱最大値の時間帯を探す
                                int maxTimeStep = 0;
                                TsvColumns[] totalHeatColumns = new TsvColumns[] { TsvColumns.冷房全熱9時, TsvColumns.冷房全熱12時, TsvColumns.冷房全熱14時, TsvColumns.冷房全熱16時 };
                                // maxTotalHeat starts at 0 and is replaced only by a strictly
                                // larger value, so ties keep the earlier hour. When every total is
                                // zero or negative, the index stays 0, which is 9時. For example,
                                // totals of 100, 150, 150 and 120 give maxTimeStep 1.
                                decimal maxTotalHeat = 0;
                                for (int i = 0; i < totalHeatColumns.Length; i++)
                                {
                                    //同値の場合は、早い時間帯を優先する
                                    decimal totalHeat = Convert.ToDecimal(item2[(int)totalHeatColumns[i]]);
                                    if (totalHeat > maxTotalHeat)
                                    {
                                        maxTotalHeat = totalHeat;
                                        maxTimeStep = i;
                                    }
                                }

                                // The offset picks the outdoor-air column of the peak total-heat
                                // hour. With maxTimeStep 1 from the example above, 冷房外気9時 + 1 is
                                // 冷房外気12時, so each row adds its own peak-hour outdoor-air load,
                                // and the heating outdoor-air load is summed the same way.
                                roomLoad.OutdoorAirCooling += Convert.ToDecimal(item2[(int)TsvColumns.冷房外気9時 + maxTimeStep]);
                                roomLoad.OutdoorAirHeating += Convert.ToDecimal(item2[(int)TsvColumns.暖房外気全熱]);
                            }
                            isFirst = false;
                        }
                    }
                }
            }
        }
    }
}
