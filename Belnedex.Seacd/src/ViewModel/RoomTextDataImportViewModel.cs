/*
 * Reads a CSV or TSV room list into an editable grid and, on OK, turns its data rows into
 * ImportRoomInfo objects. Row 0 of the grid assigns each column to a room field. The selected
 * preset supplies the encoding, delimiter, newline, header row count and column assignment.
 * Changing the encoding, delimiter or newline re-reads the temporary copy of the file through
 * ReadFile, which rebuilds both fileRows (the parsed data) and RowItemList (what the grid shows).
 * Settings and assignment edits are copied into the preset by MarkEdited, and the preset container
 * is saved only when OK succeeds. Header rows stay visible in the grid and are skipped only at OK.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using ImportRoomCols = Belnedex.Seacd.Model.TextDataImportPreset.ImportRoomCols;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 室文字データ（CSV・TSV）読込の ViewModel。
    /// 1行目（グリッドの行0）は各列を SeACD のどの項目として読むかの割り当て行で、
    /// その下にファイルの行を表示します。ヘッダー行数の行は読み飛ばします。
    /// </summary>
    public class RoomTextDataImportViewModel : ViewModelBase
    {
        private readonly Project project;
        /// <summary>
        /// Path of the copy that ReadFile opens on every re-read. The user's FileName is used here
        /// only for the .tsv check and is exposed as a property.
        /// </summary>
        private readonly string tempFile;
        /// <summary>
        /// LoadData in the constructor must run before Presets is read, and SaveData runs only from
        /// OkExecute.
        /// </summary>
        private readonly TextDataImportPresetContainer presetContainer = new TextDataImportPresetContainer();
        /// <summary>
        /// These backing fields are set directly by the SelectedPreset setter. Loading a preset
        /// therefore reads the file once and does not mark the preset as edited, unlike the public
        /// setters.
        /// </summary>
        private TextDataImportPreset selectedPreset;
        private TextDataImportPreset.CharacterCodes selectedCharacterCode;
        private TextDataImportPreset.Delimiters selectedDelimiter;
        private TextDataImportPreset.NewLineCodes selectedNewLineCode;
        /// <summary>
        /// Kept as text because the choices in HeaderRowCountList are strings. OkExecute parses it.
        /// </summary>
        private string selectedHeaderRowCount = TextDataImportPreset.MinHeaderCount.ToString();
        /// <summary>
        /// Rows as split from the file, header rows included and without the padding added for the
        /// grid. OK builds rooms from these rows, not from RowItemList, and OkCommand is enabled
        /// only while this list is non-empty.
        /// </summary>
        private List<string[]> fileRows = new List<string[]>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="project">案件</param>
        /// <param name="fileName">利用者が選んだファイル</param>
        /// <param name="tempFile">読み込むファイル（fileName の写し）</param>
        public RoomTextDataImportViewModel(Project project, string fileName, string tempFile)
        {
            this.project = project;
            this.FileName = fileName;
            this.tempFile = tempFile;

            // Must run before Presets is used on the following lines.
            presetContainer.LoadData();
            // The stored Uid is text and is compared with each preset's Uid.ToString(). When
            // nothing matches, the first preset is used.
            var uid = AppConfig.Current.GetValue(AppConfigConstants.TextDataImportPresetUid);
            var preset = Presets.FirstOrDefault(item => item.Uid.ToString() == uid) ?? Presets.First();
            // For the preset whose Uid equals Guid.Empty, a file ending in .tsv (in any letter
            // case) switches the delimiter to tab. This changes the preset object itself before it
            // is selected, so the first read already splits on tabs.
            if (preset.Uid == Guid.Empty && Path.GetExtension(fileName).Equals(".tsv", StringComparison.OrdinalIgnoreCase))
            {
                preset.Delimiter = TextDataImportPreset.Delimiters.タブ;
            }
            // Selecting the preset performs the first read of the file.
            this.SelectedPreset = preset;

            // OK stays disabled until at least one non-empty line has been read.
            OkCommand = new DelegateCommand(() => fileRows.Any(), OkExecute);
            CancelCommand = new DelegateCommand(() => true, () => CloseView());
        }

        /// <summary>読み込むファイル名（利用者が選んだもの）</summary>
        public string FileName { get; }

        /// <summary>プリセットの一覧</summary>
        public ObservableCollection<TextDataImportPreset> Presets => presetContainer.Items;

        /// <summary>選択中のプリセット。選ぶと文字コード・区切り・改行・ヘッダー行数・列の割り当てを取り込みます。</summary>
        public TextDataImportPreset SelectedPreset
        {
            get { return selectedPreset; }
            set
            {
                // A null selection from the view is ignored, and the current settings and grid
                // stay as they are.
                if (value == null)
                {
                    return;
                }
                selectedPreset = value;
                // Preset values that are not set fall back to シフトJIS, カンマ and CRLF.
                selectedCharacterCode = value.CharacterCode ?? TextDataImportPreset.CharacterCodes.シフトJIS;
                selectedDelimiter = value.Delimiter ?? TextDataImportPreset.Delimiters.カンマ;
                selectedNewLineCode = value.NewLineCode ?? TextDataImportPreset.NewLineCodes.CRLF;
                selectedHeaderRowCount = value.HeaderRowCount.ToString();
                // The read uses the preset's own column assignment, not the current one, so
                // switching presets replaces the assignment. Columns beyond the preset's list
                // become なし.
                ReadFile(value.RoomColList);
                OnPropertyChanged(nameof(SelectedPreset));
                OnPropertyChanged(nameof(SelectedCharacterCode));
                OnPropertyChanged(nameof(SelectedDelimiter));
                OnPropertyChanged(nameof(SelectedNewLineCode));
                OnPropertyChanged(nameof(SelectedHeaderRowCount));
                // ChangePreset is raised after the property notifications; it is not the name of a
                // property of this class.
                OnPropertyChanged("ChangePreset");
            }
        }

        /// <summary>文字コードの選択肢</summary>
        public IEnumerable<TextDataImportPreset.CharacterCodes> CharacterCodeList => Enum.GetValues(typeof(TextDataImportPreset.CharacterCodes)).Cast<TextDataImportPreset.CharacterCodes>();

        /// <summary>区切り文字の選択肢</summary>
        public IEnumerable<TextDataImportPreset.Delimiters> DelimiterList => Enum.GetValues(typeof(TextDataImportPreset.Delimiters)).Cast<TextDataImportPreset.Delimiters>();

        /// <summary>改行コードの選択肢</summary>
        public IEnumerable<TextDataImportPreset.NewLineCodes> NewLineCodeList => Enum.GetValues(typeof(TextDataImportPreset.NewLineCodes)).Cast<TextDataImportPreset.NewLineCodes>();

        /// <summary>ヘッダー行数の選択肢</summary>
        public IEnumerable<string> HeaderRowCountList => Enumerable.Range(TextDataImportPreset.MinHeaderCount, TextDataImportPreset.MaxHeaderCount - TextDataImportPreset.MinHeaderCount + 1).Select(i => i.ToString());

        /// <summary>文字コード</summary>
        public TextDataImportPreset.CharacterCodes SelectedCharacterCode
        {
            get { return selectedCharacterCode; }
            // Re-reads with the current assignment by passing SelectedRoomColList, then records
            // the change in the preset. The delimiter and newline setters below follow the same
            // steps.
            set { selectedCharacterCode = value; ReadFile(SelectedRoomColList); MarkEdited(); }
        }

        /// <summary>区切り文字</summary>
        public TextDataImportPreset.Delimiters SelectedDelimiter
        {
            get { return selectedDelimiter; }
            set { selectedDelimiter = value; ReadFile(SelectedRoomColList); MarkEdited(); }
        }

        /// <summary>改行コード</summary>
        public TextDataImportPreset.NewLineCodes SelectedNewLineCode
        {
            get { return selectedNewLineCode; }
            set { selectedNewLineCode = value; ReadFile(SelectedRoomColList); MarkEdited(); }
        }

        /// <summary>ヘッダー行数（ビューは int.Parse して読みます）</summary>
        public string SelectedHeaderRowCount
        {
            get { return selectedHeaderRowCount; }
            set
            {
                // Unlike the other settings, this one does not re-read the file. Header rows stay
                // in the grid and are skipped only in OkExecute.
                selectedHeaderRowCount = value;
                OnPropertyChanged(nameof(SelectedHeaderRowCount));
                MarkEdited();
            }
        }

        /// <summary>割り当て行のコンボボックスの選択肢（項目の表示名）</summary>
        public IList<string> RoomColList { get; } = Enum.GetValues(typeof(ImportRoomCols)).Cast<ImportRoomCols>().Select(col => col.DisplayName()).ToList();

        /// <summary>グリッドの行。行0が割り当て行（項目の表示名）、以降がファイルの行です。</summary>
        public List<string[]> RowItemList { get; private set; } = new List<string[]>();

        /// <summary>グリッドの列数</summary>
        public int ColumnCount => RowItemList.Count == 0 ? 0 : RowItemList.Max(row => row.Length);

        /// <summary>列ごとに割り当てた項目</summary>
        public List<ImportRoomCols> SelectedRoomColList { get; private set; } = new List<ImportRoomCols>();

        /// <summary>読み込んだ室（OK 後に更新画面へ渡します）</summary>
        public List<ImportRoomInfo> ImportRoomInfoList { get; private set; } = new List<ImportRoomInfo>();

        /// <summary>OK</summary>
        public ICommand OkCommand { get; }

        /// <summary>キャンセル</summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// 割り当て行のセルが編集された時に、その列の項目を変えます。
        /// </summary>
        /// <param name="column">列</param>
        /// <param name="value">選ばれた項目の表示名</param>
        public void CellEditEndedRoomCol(int column, string value)
        {
            // The chosen display name's position in RoomColList is cast to ImportRoomCols. This
            // holds only while RoomColList keeps Enum.GetValues order and the enum values run from
            // 0 without gaps. Text that is not in the list becomes なし.
            var index = RoomColList.IndexOf(value);
            var col = index < 0 ? ImportRoomCols.なし : (ImportRoomCols)index;
            // Pads the assignment list with なし so that the edited column index exists.
            while (SelectedRoomColList.Count <= column)
            {
                SelectedRoomColList.Add(ImportRoomCols.なし);
            }
            // 同じ項目を二つの列に割り当てない
            for (int i = 0; i < SelectedRoomColList.Count; i++)
            {
                // Keeps each field on one column. Example: if column 2 is 室名 and 室名 is chosen for
                // column 4, column 2 becomes なし and its row-0 cell is reset to the first entry of
                // RoomColList. なし itself may be assigned to any number of columns.
                if (i != column && col != ImportRoomCols.なし && SelectedRoomColList[i] == col)
                {
                    SelectedRoomColList[i] = ImportRoomCols.なし;
                    RowItemList[0][i] = RoomColList[0];
                }
            }
            SelectedRoomColList[column] = col;
            // The cell is rewritten with the field's display name, so unknown typed text ends up
            // showing なし's name.
            RowItemList[0][column] = RoomColList[(int)col];
            MarkEdited();
            // AdjustRoomColList is raised after the assignment changes; it is not the name of a
            // property of this class.
            OnPropertyChanged("AdjustRoomColList");
        }

        /// <summary>
        /// 割り当て行（行0）がまとめて変わった後（クリア・貼り付け）に、項目の割り当てを行0から読み直します。
        /// </summary>
        public void ChangedRoomColList()
        {
            // RowItemList is empty only before the first ReadFile.
            if (RowItemList.Count == 0)
            {
                return;
            }
            // Each row-0 cell is matched by display name, and null or unknown text becomes なし.
            // Example: cells ["室名", "abc", "面積"] give [室名, なし, 面積].
            SelectedRoomColList = RowItemList[0].Select(text =>
            {
                var index = RoomColList.IndexOf(text ?? string.Empty);
                return index < 0 ? ImportRoomCols.なし : (ImportRoomCols)index;
            }).ToList();
            MarkEdited();
            OnPropertyChanged("AdjustRoomColList");
        }

        /// <summary>
        /// ファイルを今の文字コード・区切り・改行で読み直し、グリッドの行を作ります。
        /// </summary>
        private void ReadFile(IList<ImportRoomCols> roomCols)
        {
            // fileRows is replaced before reading, so a failed read leaves it empty and OK
            // disabled.
            fileRows = new List<string[]>();
            try
            {
                // Any choice other than UTF8 is read with code page 932.
                var encoding = selectedCharacterCode == TextDataImportPreset.CharacterCodes.UTF8 ? Encoding.UTF8 : Encoding.GetEncoding(932);
                // The whole file is read at once; any exception while reading or splitting is
                // caught below.
                var text = File.ReadAllText(tempFile, encoding);
                // Any newline choice other than CRLF or LF splits on a lone CR. Lines are split
                // only on the chosen sequence. For example, a CRLF file read as LF leaves a CR at
                // the end of each line's last value, which the Trim in CreateImportRoomInfo
                // removes.
                var newLine = selectedNewLineCode == TextDataImportPreset.NewLineCodes.CRLF ? "\r\n" : selectedNewLineCode == TextDataImportPreset.NewLineCodes.LF ? "\n" : "\r";
                // Any delimiter other than タブ is read as a comma.
                var delimiter = selectedDelimiter == TextDataImportPreset.Delimiters.タブ ? '\t' : ',';
                foreach (var line in text.Split(new[] { newLine }, StringSplitOptions.None))
                {
                    // Empty lines, including the one after a final newline, are dropped, so they
                    // are never counted as header rows.
                    if (line.Length > 0)
                    {
                        fileRows.Add(SplitLine(line, delimiter));
                    }
                }
            }
            catch (Exception ex)
            {
                // After the warning, processing continues with no rows, so the grid shows only an
                // empty row 0.
                Messenger.Send(new MessengerMessage("ファイルを読み込めませんでした。" + Environment.NewLine + ex.Message, "室文字データ読込", MessageBoxButton.OK, MessageBoxImage.Warning));
            }

            // The grid is as wide as the longest row.
            var columnCount = fileRows.Count == 0 ? 0 : fileRows.Max(row => row.Length);
            // Example: rows of 3 and 5 values give 5 columns. If the given assignment has only 2
            // entries, columns 2 to 4 become なし.
            SelectedRoomColList = Enumerable.Range(0, columnCount)
                .Select(i => roomCols != null && i < roomCols.Count ? roomCols[i] : ImportRoomCols.なし).ToList();
            // Row 0 shows the display name assigned to each column.
            RowItemList = new List<string[]> { SelectedRoomColList.Select(col => RoomColList[(int)col]).ToArray() };
            // Shorter rows are padded with empty strings. In the example above, the 3-value row
            // gains two empty cells.
            RowItemList.AddRange(fileRows.Select(row => row.Concat(Enumerable.Repeat(string.Empty, columnCount - row.Length)).ToArray()));
            OnPropertyChanged(nameof(RowItemList));
            // ChangeGridColumnWidth is another notification name that matches no property of this
            // class.
            OnPropertyChanged("ChangeGridColumnWidth");
        }

        /// <summary>
        /// 1行を区切り文字で分けます。ダブルクォートで囲んだ値の中の区切り文字・"" はそのまま読みます。
        /// </summary>
        private static string[] SplitLine(string line, char delimiter)
        {
            var values = new List<string>();
            var value = new StringBuilder();
            bool quoted = false;
            // Works character by character with a quoted flag. Example with comma: a,"b,""c""",d
            // gives [a] [b,"c"] [d]. Inside quotes a doubled quote adds one quote and a single
            // quote ends quoting. Outside quotes a quote starts quoting even mid-value, and each
            // delimiter closes the current value.
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { value.Append('"'); i++; }
                    else if (c == '"') { quoted = false; }
                    else { value.Append(c); }
                }
                else if (c == '"') { quoted = true; }
                else if (c == delimiter) { values.Add(value.ToString()); value.Clear(); }
                else { value.Append(c); }
            }
            // The last value is added after the loop. A line ending in a delimiter therefore gives
            // a trailing empty value, and a line with no delimiter gives one value.
            values.Add(value.ToString());
            return values.ToArray();
        }

        /// <summary>
        /// 設定が変わったことを選択中のプリセットに残します（次回はこの設定を既定にします）。
        /// </summary>
        private void MarkEdited()
        {
            // Only a selected preset whose Uid equals Guid.Empty takes the edits. With any other
            // preset, the changes apply to this import only.
            if (selectedPreset != null && selectedPreset.Uid == Guid.Empty)
            {
                // ToList copies the assignment, so later changes to SelectedRoomColList reach the
                // preset only through the next MarkEdited.
                selectedPreset.Update(selectedCharacterCode, selectedDelimiter, selectedNewLineCode, selectedHeaderRowCount, SelectedRoomColList.ToList());
                // The edited preset is written out only when OK calls SaveData; Cancel closes
                // without saving.
                selectedPreset.IsEdit = true;
            }
        }

        /// <summary>
        /// OK：割り当てた列から室を作り、ダイアログを閉じます。
        /// </summary>
        private void OkExecute()
        {
            // Without a room name or room number column, the import is refused and the dialog
            // stays open.
            if (!SelectedRoomColList.Any(col => col == ImportRoomCols.室名 || col == ImportRoomCols.室番号))
            {
                Messenger.Send(new MessengerMessage("室名または室番号の列を割り当ててください。", "室文字データ読込", MessageBoxButton.OK, MessageBoxImage.Warning));
                return;
            }

            int headerRowCount;
            // A header count that does not parse leaves headerRowCount at 0, so no rows are
            // skipped.
            int.TryParse(selectedHeaderRowCount, out headerRowCount);
            // Example: with a header count of 1 and three non-empty lines, the first line is
            // skipped and two rooms are made. Rooms are built from the parsed rows, not from the
            // padded grid rows.
            ImportRoomInfoList = fileRows.Skip(headerRowCount).Select(CreateImportRoomInfo).ToList();
            // Presets, including the edits MarkEdited made, are saved only here.
            presetContainer.SaveData();
            EnterCloseView();
        }

        /// <summary>
        /// ファイルの1行から室を作ります。
        /// </summary>
        private ImportRoomInfo CreateImportRoomInfo(string[] values)
        {
            var room = new Room();
            var info = new ImportRoomInfo { Room = room };
            // Values past the end of the row or past the assignment are ignored, and columns
            // assigned なし match no case.
            for (int i = 0; i < values.Length && i < SelectedRoomColList.Count; i++)
            {
                // Trimming also removes a CR left behind by a mismatched newline setting.
                var text = values[i]?.Trim();
                // Parsed for every column. Text that is not a number gives null, and a numeric
                // field then receives null.
                var number = ToDecimal(text);
                switch (SelectedRoomColList[i])
                {
                    case ImportRoomCols.階: info.FloorName = text; break;
                    case ImportRoomCols.室番号: room.Number = text; break;
                    case ImportRoomCols.室名: room.Name = text; break;
                    case ImportRoomCols.面積: room.Area = number; break;
                    // Any text other than empty, "0", "×", "-" or "false" (in any case) marks the
                    // room as air-conditioned. For example, "○" or "1" both give true.
                    case ImportRoomCols.空調室: room.IsAirCondition = !(string.IsNullOrEmpty(text) || text == "0" || text == "×" || text == "-" || text.Equals("false", StringComparison.OrdinalIgnoreCase)); break;
                    case ImportRoomCols.階高: room.FloorHeight = number; break;
                    case ImportRoomCols.天井高: room.CeilingHeight = number; break;
                    case ImportRoomCols.室容積: room.Volume = number; break;
                    // When no value matches, ToEnum keeps the value the new Room already has.
                    case ImportRoomCols.換気方式: room.Ventilation.VentilationType = ToEnum(text, room.Ventilation.VentilationType); break;
                    case ImportRoomCols.人員密度: room.Ventilation.PeopleDensity = number; break;
                    case ImportRoomCols.人員: room.Ventilation.PeopleCount = number; break;
                    case ImportRoomCols.一人当たりの外気量: room.Ventilation.PeopleAirVolume = number; break;
                    case ImportRoomCols.換気回数: room.Ventilation.VentilationCount = number; break;
                    case ImportRoomCols.一人当たりの占有面積: room.Ventilation.OccupancyAreaPerPerson = number; break;
                    case ImportRoomCols.必要換気量:
                        // The direct-input flag follows the parse. "12.5" sets the flag and stores
                        // 12.5, while "abc" clears the flag and stores null. 設計換気量 below works the
                        // same way.
                        room.Ventilation.IsNVVolumeDirectInput = number.HasValue;
                        room.Ventilation.NecessaryVentilationVolume = number;
                        break;
                    case ImportRoomCols.設計換気量:
                        room.Ventilation.IsDesigningVolumeDirectInput = number.HasValue;
                        room.Ventilation.DesigningVentilationVolume = number;
                        break;
                    case ImportRoomCols.空調負荷区分: room.AirConditionCalcType = ToEnum(text, room.AirConditionCalcType); break;
                    // Any of the four indoor-condition columns turns direct input on, even when
                    // its text is not a number.
                    case ImportRoomCols.夏期乾球温度: room.IndoorCondition.IsDirectInput = true; room.IndoorCondition.Summer.DB = number; break;
                    case ImportRoomCols.夏期相対湿度: room.IndoorCondition.IsDirectInput = true; room.IndoorCondition.Summer.RH = number; break;
                    case ImportRoomCols.冬期乾球温度: room.IndoorCondition.IsDirectInput = true; room.IndoorCondition.Winter.DB = number; break;
                    case ImportRoomCols.冬期相対湿度: room.IndoorCondition.IsDirectInput = true; room.IndoorCondition.Winter.RH = number; break;
                }
            }
            return info;
        }

        /// <summary>
        /// Parses with the invariant culture and NumberStyles.Number. For example, "1,234.5" gives
        /// 1234.5 and "-3" gives -3, while "1e3", "12㎡" or null give null.
        /// </summary>
        private static decimal? ToDecimal(string text)
        {
            decimal value;
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : (decimal?)null;
        }

        /// <summary>列挙値を表示名または名前で読みます。読めなければ元の値のままです。</summary>
        private static TEnum ToEnum<TEnum>(string text, TEnum current) where TEnum : struct, Enum
        {
            // Compares the exact, case-sensitive text with each value's display name and then its
            // enum name. The first value in Enum.GetValues order that matches wins.
            foreach (TEnum value in Enum.GetValues(typeof(TEnum)))
            {
                if (value.DisplayName() == text || value.ToString() == text)
                {
                    return value;
                }
            }
            return current;
        }
    }
}
