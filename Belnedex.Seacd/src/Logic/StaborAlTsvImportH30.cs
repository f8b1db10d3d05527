/*
 * Imports room load figures from a tab-separated results file into the current project's rooms,
 * with Import driving every step. Import asks for a file and reads every line into fixed-width
 * rows. It checks the first row against the headings declared in TsvColumns and then keeps only
 * the per-room rows. Rows and project rooms are matched on floor name, room number and room name,
 * and rooms that exist on only one side are listed for the user to accept or cancel. Accepted data
 * is written into each air-conditioned room's LoadValue after an undo record is opened, and Import
 * ends that record on success or cancels it otherwise.
 */
using Belnedex.DoRecord;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace Belnedex.Seacd.Logic
{
    public static class StaborAlTsvImportH30
    {
        public static void Import()
        {
            WorkViewLogic.Validation();

            // ファイルのインポート
            var filePath = Project.Current.CombineFilePath("", true);
            // The dialog opens in the last import folder kept in the view cache, or in the project
            // file's folder when no folder has been stored yet.
            var ofd = new OpenFileDialog()
            {
                Title = "STABRO負荷計算H30計算結果TSVのインポート",
                InitialDirectory = Project.Current.ViewCache.ImportDirectory ?? Path.GetDirectoryName(filePath),
                Filter = ImportCommands.almTsvFileFilter + " (*.tsv)|*.tsv|すべてのファイル (*.*)|*.*",
                FilterIndex = 0,
            };
            Exception sowDialogException;
            // A null result is treated like a cancel; the exception passed out is checked in the
            // else branch, so a dialog that could not be opened is reported while a plain cancel
            // stays silent.
            if (FileTools.ShowDialog(ofd, out sowDialogException) ?? false)
            {
                // The folder is stored before anything is read, so it is remembered even when the
                // import later fails.
                Project.Current.ViewCache.ImportDirectory = Path.GetDirectoryName(ofd.FileName);

                // doRecord stays null until the headings pass. isExcute becomes true only after
                // the values have been written, and the block after the try reads it to decide
                // between ending and cancelling the record.
                DoRecorder doRecord = null;
                var isExcute = false;

                try
                {
                    //CSV取得
                    var tsvList = GetTsvData(ofd.FileName);

                    //CSVヘッダチェック
                    var headers = tsvList[0];
                    // Row 0 must be the heading row. An empty file makes tsvList[0] throw, the
                    // catch below shows the error, and the record is then cancelled.
                    tsvList.RemoveAt(0); //ヘッダを除去

                    //ヘッダチェック
                    string errorCol = null;
                    // errorCol receives the first mismatching heading but is not read afterwards;
                    // any mismatch only leads to the generic error message in the else branch.
                    if (CanImportTsvFile(headers, ref errorCol))
                    {
                        // The returned flag means manual outdoor-air input. It is stored in the
                        // project properties, and it also decides whether outdoor-air loads are
                        // reset and imported.
                        var isManual = ImportCommands.ShowLoadImportMessage("STABRO負荷計算TSVファイルのインポート");

                        // The record is opened before the property change and before any load
                        // value is written.
                        doRecord = Project.Current.DoRecordServer
                            .BeginRecord("STABRO負荷計算データ: インポート");

                        Project.Current.Properties.IsOutdoorAirLoadManualInput = isManual;
                        if (isManual)
                        {
                            foreach (var room in Project.Current.RoomContainer.Items)
                            {
                                // DoRecordしないフラグを下げる
                                room.LoadValue.OutdoorAirCoolingTime.IsDoRecord = true;
                            }
                        }

                        //立表インポート
                        var roomList = GetRoomList(tsvList);
                        // When filtering leaves no room rows, the record is cancelled right here.
                        // The return then skips the end-or-cancel step after the try, so the
                        // record is only handled once.
                        if (!roomList.Any())
                        {
                            MessageBox.Show(
                                "計算データが見つかりません。",
                                "STABRO負荷計算TSVファイルのインポート",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            Project.Current.DoRecordServer
                                .CancelRecord(doRecord, true);
                            return;
                        }

                        // A non-blank text means some rooms exist only in the file or only in the
                        // project. If the user chooses OK, file rows without a matching room are
                        // simply skipped by ImportTsvLoadValue.
                        var corsValue = CheckTsvRoom(roomList);
                        if (!String.IsNullOrWhiteSpace(corsValue))
                        {
                            // 確認メッセージ表示
                            var msResult = MessageBox.Show(
                                corsValue,
                                "STABRO負荷計算TSVファイルのインポート",
                                MessageBoxButton.OKCancel,
                                MessageBoxImage.Exclamation);

                            if (msResult == MessageBoxResult.Cancel)
                            {
                                //インポートをキャンセルする
                                Project.Current.DoRecordServer
                                    .CancelRecord(doRecord, true);
                                return;
                            }
                        }
                        ImportTsvLoadValue(roomList, isManual);

                        isExcute = true;
                    } else
                    {
                        // Reached on a heading mismatch: doRecord is still null and isExcute stays
                        // false, so the cancel below runs with no open record.
                        ImportCommands.ShowErrorMessage("STABRO負荷計算TSVファイルのインポート");
                    }

                } catch (Exception ex)
                {
                    // Exceptions from reading, parsing or writing all end up here, for example a
                    // FormatException from a non-numeric load cell, and isExcute then stays false.
                    ExceptionLogic.Show(ex);
                }

                // On success, Update is called while the record is still open, before EndRecord
                // closes it. After that the main view bindings are reset and a completion message
                // is shown.
                if (isExcute)
                {
                    //インポートが問題なかった場合
                    Project.Current.Update();

                    Project.Current.DoRecordServer
                        .EndRecord(doRecord);

                    WorkViewLogic.ResetMainViewBind(true);

                    MessageBox.Show(
                        "インポートが完了しました。",
                        "STABRO負荷計算TSVファイルのインポート",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                } else
                {
                    // The failure path covers a heading mismatch and any exception. The second
                    // argument here is false, unlike the early returns above, which pass true.
                    Project.Current.DoRecordServer
                        .CancelRecord(doRecord, false);
                }

            } else if (sowDialogException != null)
            {
                ExceptionLogic.Show(
                    "ファイルダイアログが開けませんでした。",
                    sowDialogException);
            }
        }

        /// <summary>
        /// 指定したTSVファイルからデータを取得します。
        /// </summary>
        /// <param name="filePath">TSVファイルパス</param>
        /// <returns></returns>
        private static List<String[]> GetTsvData(String filePath)
        {
            StreamReader sr = null;
            var returnList = new List<String[]>();

            try
            {
                // The file is read with the encoding named by ImportCommands.charCord, and every
                // line, the heading row included, becomes one row.
                using (sr = new StreamReader(filePath,
                    Encoding.GetEncoding(ImportCommands.charCord)))
                {
                    // Blank lines are kept as well. A blank line becomes a row with an empty first
                    // cell and null in every other cell, and GetRoomList later drops it because
                    // its floor cell is null.
                    while (!sr.EndOfStream)
                    {
                        //ファイルを読み込む
                        var readLine = sr.ReadLine();

                        var temp = readLine.Split('\t');
                        // Each row is padded or cut to exactly the number of TsvColumns members
                        // (31), so index access up to 30 never goes out of range. For example, a
                        // 5-field line leaves indexes 5 to 30 null, and any fields past the 31st
                        // are dropped.
                        var bufLine = new string[Enum.GetNames(typeof(TsvColumns)).Length];
                        Array.Copy(temp, 0, bufLine, 0, Math.Min(temp.Length, bufLine.Length));

                        returnList.Add(bufLine);
                    }
                }
            }
            catch (Exception)
            {
                // On a read failure, the error is passed on to Import, which shows it.
                throw;
            }

            // Rows come back in file order, and Import relies on the heading row being element 0.
            return returnList;
        }

        /// <summary>
        /// 立表を取得します。
        /// </summary>
        /// <param name="tsvList"></param>
        /// <returns></returns>
        private static List<String[]> GetRoomList(List<String[]> tsvList)
        {
            // A row is kept only when its floor (index 2) and 区分_室番号 (index 3) are filled, its
            // name (index 4) is not the total marker, and index 3 is neither the zone label nor
            // the system label. For example, a row whose index 3 reads ゾーン is dropped, while a row
            // with a null name still passes.
            List<String[]> resultList = tsvList.FindAll(x =>
            {
                return (!String.IsNullOrEmpty(x[2])
                && !String.IsNullOrEmpty(x[3])
                && x[4] != "（合計）")
                && (!String.IsNullOrEmpty(x[2])
                && x[3] != "ゾーン")
                && (!String.IsNullOrEmpty(x[2])
                && x[3] != "系統");
            });

            return resultList;
        }

        /// <summary>
        /// Tsvファイルの設定に合ったファイルであるかチェックします。
        /// </summary>
        /// <param name="headers">The headers.</param>
        /// <param name="errorCol">エラーカラム</param>
        /// <returns></returns>
        private static bool CanImportTsvFile(String[] headers, ref String errorCol)
        {
            // Headings are compared position by position, in enum order, against each member's
            // display name. Text after the last expected column is ignored, and a missing heading
            // is null after padding, so a short heading row fails.
            var canImport = true;

            foreach (TsvColumns val in Enum.GetValues(typeof(TsvColumns)))
            {
                if (headers[(int)val] != val.DisplayName())
                {
                    errorCol = headers[(int)val];
                    canImport = false;
                    // The loop stops at the first mismatch, so errorCol names only that one
                    // heading.
                    break;
                }
            }
            return canImport;
        }

        /// <summary>
        /// Tsvファイルをインポートするか確認メッセージを表示する
        /// </summary>
        /// <param name="roomList">インポート対象のTsvデータ</param>
        /// <returns>存在しない部屋情報</returns>
        private static String CheckTsvRoom(IList<String[]> roomList)
        {
            String returnValue = null;

            //Seacdにのみ存在している部屋
            var seacdonly = new List<string>();

            //Tsvにのみ存在している部屋
            var tsvonly = new List<string>();

            string templbl = "";

            //Tsvファイルにのみ存在する部屋
            var roomContainer = Project.Current.RoomContainer;
            // A file row counts as known when any project room, air-conditioned or not, has the
            // same floor name, room number and name.
            foreach (var data in roomList)
            {
                var floorName = data[(int)TsvColumns.階];
                var roomNum = data[(int)TsvColumns.区分_室番号];
                var roomName = data[(int)TsvColumns.名称];
                var exist = roomContainer.Items.Any(x =>
                    {
                        return x.Floor.Name == floorName
                            && x.Number == roomNum
                            && x.Name == roomName;
                    }
                );
                if (!exist)
                {
                    // Each label begins with a line break. Several file rows for the same room
                    // produce the same label, and that label is added only once.
                    templbl = Environment.NewLine
                        + "階=" + floorName
                        + " 室番号=" + roomNum
                        + " 室名=" + roomName;

                    if (!tsvonly.Any(x => x == templbl))
                    {
                        tsvonly.Add(templbl);
                    }
                }
            }

            //Seacdにのみ存在する空調室
            foreach (var room in Project.Current.RoomContainer.Items.Where(x => x.IsAirCondition))
            {
                // The reverse check covers only air-conditioned rooms, which are the same rooms
                // ImportTsvLoadValue writes to.
                var exist = roomList.Any(x =>
                {
                    return x[(int)TsvColumns.階] == room.Floor.Name
                         && x[(int)TsvColumns.区分_室番号] == room.Number
                         && x[(int)TsvColumns.名称] == room.Name;
                }
                );
                if (!exist)
                {
                    templbl = Environment.NewLine
                        + "階=" + room.Floor.Name
                        + " 室番号=" + room.Number
                        + " 室名=" + room.Name;

                    if (!seacdonly.Any(x => x == templbl))
                    {
                        seacdonly.Add(templbl);
                    }
                }
            }

            //存在しない部屋
            returnValue = ImportCommands.GetCheckMessage(tsvonly, seacdonly);
            // The two lists are passed to ImportCommands.GetCheckMessage, and Import shows the
            // result only when it is not blank.
            return returnValue;
        }

        /// <summary>
        /// Expected columns in file order. Each member's position is its column index, and its
        /// display name is the exact heading text. Reordering members therefore changes the heading
        /// check and the row width, and moves the fixed indexes 10 to 21, 27 and 28 that
        /// ImportTsvLoadValue reads.
        /// </summary>
        enum TsvColumns
        {
            [Display(Name = "系統")]
            系統,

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
        /// isImportOutdoorAir is the manual-input flag from Import, and it controls whether the
        /// outdoor-air loads are touched at all.
        /// </summary>
        private static void ImportTsvLoadValue(List<String[]> roomList, Boolean isImportOutdoorAir)
        {
            //階・区分番号・名称が同じ付室など
            var groupRoomList = roomList.GroupBy(item => item[(int)TsvColumns.階] +
                                item[(int)TsvColumns.区分_室番号] +
                                item[(int)TsvColumns.名称]);

            //グループ内の最初のデータか？
            bool isLoadReset = false;

            // Rows that share floor, room number and name form one group, so several rows for one
            // room are summed into that room instead of the last row replacing the earlier ones.
            foreach (var group in groupRoomList)
            {
                // The reset flag is raised for each group and lowered after the first row that
                // matches an air-conditioned room, so earlier values are cleared once and then
                // accumulated. For example, rows with 冷房室内顕熱9時 of 100 and 50 give Value9 = 150
                // whatever it held before. Rows with no match leave the flag raised.
                isLoadReset = true;

                //立表データを取得
                foreach (var item in group)
                {
                    //室を取得
                    var room = Project.Current.RoomContainer.Items.FirstOrDefault(x =>
                    {
                        return x.Floor.Name == item[(int)TsvColumns.階]
                                && x.Number == item[(int)TsvColumns.区分_室番号]
                                && x.Name == item[(int)TsvColumns.名称];
                    }
                    );

                    // Rows whose room is missing or not air-conditioned change nothing.
                    if (room != null && room.IsAirCondition)
                    {
                        //入力した立表
                        var loadValue = room.LoadValue;

                        //初期化（インポートをしたときのみ）
                        if (isLoadReset)
                        {
                            // 負荷値を初期化します
                            loadValue.IndoorCoolingSHTime.Value9 = 0;
                            loadValue.IndoorCoolingSHTime.Value12 = 0;
                            loadValue.IndoorCoolingSHTime.Value14 = 0;
                            loadValue.IndoorCoolingSHTime.Value16 = 0;
                            loadValue.IndoorCoolingLHTime.Value9 = 0;
                            loadValue.IndoorCoolingLHTime.Value12 = 0;
                            loadValue.IndoorCoolingLHTime.Value14 = 0;
                            loadValue.IndoorCoolingLHTime.Value16 = 0;
                            loadValue.IndoorHeating = 0;
                            // Outdoor-air values are cleared only in manual mode; otherwise the
                            // room's existing outdoor-air values are kept.
                            if (isImportOutdoorAir)
                            {
                                // 負荷値を初期化します
                                loadValue.OutdoorAirCoolingTime.Value9 = 0;
                                loadValue.OutdoorAirCoolingTime.Value12 = 0;
                                loadValue.OutdoorAirCoolingTime.Value14 = 0;
                                loadValue.OutdoorAirCoolingTime.Value16 = 0;
                                loadValue.OutdoorAirHeating = 0;

                            }
                        }

                        //立表データを加算します
                        loadValue.IndoorCoolingSHTime.Value9 += Convert.ToDecimal(item[10]);
                        // These additions read indexes 10 to 13 for sensible heat, 14 to 17 for
                        // latent heat and 27 for indoor heating. Cells are parsed with the current
                        // culture: a null cell from a short line converts to 0, while non-numeric
                        // text throws.
                        loadValue.IndoorCoolingSHTime.Value12 += Convert.ToDecimal(item[11]);
                        loadValue.IndoorCoolingSHTime.Value14 += Convert.ToDecimal(item[12]);
                        loadValue.IndoorCoolingSHTime.Value16 += Convert.ToDecimal(item[13]);

                        loadValue.IndoorCoolingLHTime.Value9 += Convert.ToDecimal(item[14]);
                        loadValue.IndoorCoolingLHTime.Value12 += Convert.ToDecimal(item[15]);
                        loadValue.IndoorCoolingLHTime.Value14 += Convert.ToDecimal(item[16]);
                        loadValue.IndoorCoolingLHTime.Value16 += Convert.ToDecimal(item[17]);

                        loadValue.IndoorHeating += Convert.ToDecimal(item[27]);

                        if (isImportOutdoorAir)
                        {
                            //外気を入力モードで立表を入力したとき
                            loadValue.OutdoorAirCoolingTime.Value9 += Convert.ToDecimal(item[18]);
                            // Outdoor-air cooling comes from indexes 18 to 21 and outdoor heating
                            // from index 28. The total, per-area and heating-total columns are
                            // never read.
                            loadValue.OutdoorAirCoolingTime.Value12 += Convert.ToDecimal(item[19]);
                            loadValue.OutdoorAirCoolingTime.Value14 += Convert.ToDecimal(item[20]);
                            loadValue.OutdoorAirCoolingTime.Value16 += Convert.ToDecimal(item[21]);
                            loadValue.OutdoorAirHeating += Convert.ToDecimal(item[28]);
                        }

                        //次ループ以降は、立表のデータを初期化しない
                        isLoadReset = false;
                    }
                }
            }
        }
    }
}
