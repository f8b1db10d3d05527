/*
 * Writes a small sheet with C1XLBook, saves it as an .xlsx file, reopens it as a stream and loads
 * it through ApplianceSpecItemCollection.LoadData. The tests then check the resulting items, the
 * load failures, and undo and redo of values set on an ApplianceSpec through a DoRecordServer.
 * Others use the shipped list from LoadDataCurrent. Several tests assign the static
 * ApplianceSpecItemCollection.Current, so whichever collection was loaded last is the one in
 * place.
 */
using System;
using System.IO;
using System.Linq;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using AirSection = Belnedex.Seacd.Model.ModelConstants.VSystemAirSectionTypes;
using C1.WPF.Excel;
using Xunit;

namespace Seacd.Tests.EqDataModel
{
    /// <summary>
    /// A workbook sheet loaded into 003's entities through ExcelDBTools (ApplianceSpecItemCollection.LoadData),
    /// and the catalogue values those entities then record for undo.
    /// </summary>
    public class SpecItemSheetTests
    {
        /// <summary>
        /// Fixed Uids let the tests find items by Uid and compare them exactly.
        /// </summary>
        private static readonly Guid CoolingUid = new Guid("11111111-1111-1111-1111-111111111111");
        private static readonly Guid PhaseUid = new Guid("22222222-2222-2222-2222-222222222222");

        /// <summary>
        /// The first row holds the column names. The first item is keyed by name, and the second by
        /// the number 10002.0, stored as a double as sheet cells hold numbers. The second item also
        /// gives is_read_only as the text "TRUE". The all-null row in between must yield no item.
        /// </summary>
        private static readonly object[][] Rows =
        {
            new object[] { "key", "uid", "name", "group_name", "unit_name", "value_type", "input_texts", "text_delimiter", "is_read_only" },
            new object[] { "空調_冷房能力", CoolingUid.ToString(), "冷房能力", "空調", "kW", "decimal", null, null, false },
            new object[] { null, null, null, null, null, null, null, null, null },
            new object[] { 10002.0, PhaseUid.ToString(), "電源相数", "基本情報", null, "list", "単相;三相", ";", "TRUE" },
        };

        /// <summary>
        /// sheetName lets a test write under a name the loader does not expect. skipColumn drops
        /// one column from every row, and the default -1 matches no index, so nothing is dropped.
        /// </summary>
        private static ApplianceSpecItemCollection LoadSheet(string sheetName = "Items", int skipColumn = -1)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
            try
            {
                using (var book = new C1XLBook())
                {
                    var sheet = book.Sheets.Add(sheetName);
                    for (int r = 0; r < Rows.Length; r++)
                    {
                        // c walks the source row while column advances only on a written cell.
                        // With skipColumn 1, "uid" is never written and "name" lands in column 1.
                        for (int c = 0, column = 0; c < Rows[r].Length; c++)
                        {
                            if (c != skipColumn)
                            {
                                sheet[r, column++].Value = Rows[r][c];
                            }
                        }
                    }
                    // The book is saved and closed before being reopened as a stream. Both using
                    // blocks end before finally deletes the file.
                    book.Save(path, FileFormat.OpenXml);
                }
                using (var stream = File.OpenRead(path))
                {
                    return ApplianceSpecItemCollection.LoadData(stream);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void SheetRowsBecomeSpecItems()
        {
            var items = LoadSheet();

            // Two items from three data rows shows that the blank row was passed over.
            Assert.Equal(2, items.Count);
            var cooling = items[ApplianceSpecItemKeys.空調_冷房能力];
            Assert.Equal((CoolingUid, "冷房能力", "kW", false), (cooling.Uid, cooling.Name, cooling.UnitName, cooling.IsReadOnly));
            Assert.Null(cooling.InputTextList);
            // The sheet leaves text_delimiter empty for this row, yet the item reports "|" as its
            // delimiter.
            Assert.Equal("|", cooling.TextDelimiter);

            var phase = items.TryItem(PhaseUid);
            Assert.Equal(ApplianceSpecItemKeys.基本情報_電源相数, phase.Key);
            Assert.True(phase.IsReadOnly);
            Assert.Equal(new[] { "単相", "三相" }, phase.InputTextList.ToArray());
        }

        [Fact]
        public void SheetWithoutTheSheetOrARequiredColumnFailsToLoad()
        {
            Assert.Throws<InvalidDataException>(() => LoadSheet("Other"));
            // Dropping column 1 removes the uid column; this failure is expected as
            // ArgumentException, not the InvalidDataException of a missing sheet.
            Assert.Throws<ArgumentException>(() => LoadSheet(skipColumn: 1));
        }

        [Fact]
        public void SpecValueAddedAndRemovedIsUndoneAndRedone()
        {
            ApplianceSpecItemCollection.Current = LoadSheet();
            var server = new DoRecordServer();
            var spec = new ApplianceSpec();

            var add = server.BeginRecord("add");
            spec.SetValue(ApplianceSpecItemKeys.空調_冷房能力, "5.6");
            server.EndRecord(add);
            // Both changes go into one record, so a single undo must return to "5.6", not to
            // "7.1".
            var remove = server.BeginRecord("replace, then remove");
            spec.SetValue(ApplianceSpecItemKeys.空調_冷房能力, "7.1");
            spec.SetValue(ApplianceSpecItemKeys.空調_冷房能力, null);
            server.EndRecord(remove);
            Assert.Null(spec.GetDecimalNValue(ApplianceSpecItemKeys.空調_冷房能力));

            // Trace: the first undo gives 5.6 back, the second removes the value, two redos end at
            // null again, and one more undo restores "5.6".
            server.UndoExecute();
            Assert.Equal(5.6m, spec.GetDecimalNValue(ApplianceSpecItemKeys.空調_冷房能力));
            server.UndoExecute();
            Assert.Null(spec.GetStringValue(ApplianceSpecItemKeys.空調_冷房能力));
            server.RedoExecute();
            server.RedoExecute();
            Assert.Null(spec.GetStringValue(ApplianceSpecItemKeys.空調_冷房能力));
            server.UndoExecute();
            Assert.Equal("5.6", spec.GetStringValue(ApplianceSpecItemKeys.空調_冷房能力));
        }

        [Fact]
        public void ShippedListHoldsEveryKeyAndKeepsTheNumberedRows()
        {
            ApplianceSpecItemCollection.LoadDataCurrent();
            var items = ApplianceSpecItemCollection.Current;

            // Every key of the enum except None must have a row in the shipped list.
            var missing = Enum.GetValues(typeof(ApplianceSpecItemKeys)).Cast<ApplianceSpecItemKeys>()
                .Where(key => key != ApplianceSpecItemKeys.None && items.TryItem(key) == null);
            Assert.Empty(missing);
            // Rows keyed by number (10007) and by name (ModelNumber) both resolve; Uids are unique.
            var cooling = items.TryItem(new Guid("5b9c3e42-2d3f-4a4c-9e33-7c2a8d9e0007"));
            Assert.Equal((ApplianceSpecItemKeys.空調_冷房能力, "冷房能力"), (cooling.Key, cooling.Name));
            Assert.Equal("ModelNumber", items[ApplianceSpecItemKeys.ModelNumber].Name);
        }

        [Fact]
        public void AirVolumeBySectionTakesTheLargerMaximumAndTheSupplyDesign()
        {
            ApplianceSpecItemCollection.LoadDataCurrent();
            var spec = new ApplianceSpec();

            // Trace: air volume for 給排気 is expected as the larger of 給気 300 and 排気 250, so 300.
            // The design value for 給排気 is expected as 150 from 給気, not the 120 set on 給排気, while
            // 排気 reads 120.
            spec.SetAirVolume(AirSection.給気, 300m);
            spec.SetAirVolume(AirSection.排気, 250m);
            spec.SetDesigningAirVolume(AirSection.給排気, 120m);
            spec.SetDesigningAirVolume(AirSection.給気, 150m);

            Assert.Equal(300m, spec.GetAirVolume(AirSection.給排気));
            Assert.Equal(250m, spec.GetAirVolume(AirSection.排気));
            Assert.Equal(150m, spec.GetDesigningAirVolume(AirSection.給排気));
            Assert.Equal(120m, spec.GetDesigningAirVolume(AirSection.排気));
            Assert.Null(spec.GetAirVolume(AirSection.None));
        }
    }
}
