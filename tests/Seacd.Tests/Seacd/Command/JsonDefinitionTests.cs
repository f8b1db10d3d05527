using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using C1.WPF.Excel;
using Xunit;

namespace Seacd.Tests.Seacd.Command
{
    /// <summary>
    /// The Json definition document of TestCommands (ProjectJsonDefinitionGenerator): the saved
    /// members of the model, walked from a root type, laid out in a workbook.
    /// </summary>
    public class JsonDefinitionTests
    {
        [Fact]
        public void BookListsTheSavedMembersWithTheirDocSummaries()
        {
            // Project itself does not compile in the normal build yet; ApplianceTableCustom is one
            // of its saved parts, walked the same way.
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                var docPath = Path.Combine(dir, "Seacd.xml");
                File.WriteAllText(docPath,
                    "<doc><members><member name=\"P:Belnedex.Seacd.Model.ApplianceTableCustom.Name\">"
                    + "<summary>\n  カスタマイズ名\n</summary></member></members></doc>");

                var sb = ProjectReferenceGenerator.Generate(typeof(ApplianceTableCustom),
                    new[] { docPath, "NotThere.xml" }, new List<Type> { typeof(Guid) },
                    new HashSet<Type> { typeof(EntityKeys), typeof(AppState) }, new HashSet<string> { "Tag" });
                var book = ProjectReferenceGenerator.CreateBook(sb, "Json定義書", "Json定義書",
                    new Version(2, 1, 0), new Version(2, 0, 570, 0));
                var path = Path.Combine(dir, "def.xlsx");
                book.Save(path, FileFormat.OpenXml);

                var loaded = new C1XLBook();
                loaded.Load(path);
                var sheet = loaded.Sheets["Json定義書"];
                var rows = Enumerable.Range(0, sheet.Rows.Count)
                    .Select(r => Enumerable.Range(0, 4).Select(c => sheet[r, c].Text).ToArray()).ToList();
                Assert.Equal("2.0.570.0", rows[2][1]);

                // The section of the root type: its rows up to the next blank line.
                int start = rows.FindIndex(r => r[0] == "ApplianceTableCustom") + 2;
                var members = rows.Skip(start).TakeWhile(r => r[1] != "").ToDictionary(r => r[1]);
                // Base classes first (EntityBase's private Keys field, EntityUidBase's Uid), then its own; by name within each (ordinal), as the serializer writes them.
                Assert.Equal(new[] { "Keys", "C_IsEnabled", "Uid", "AcColumnContainer", "HEXOutputFormatType", "Name", "VColumnContainer", "VFOutputOrderType" },
                    members.Keys.ToArray());
                Assert.Equal("ApplianceTableColumnContainer", members["AcColumnContainer"][2]);
                Assert.Equal("カスタマイズ名", members["Name"][3]);

                // A type reached without a data contract lists its public read-write properties, less the ignored.
                int container = rows.FindIndex(r => r[0] == "ApplianceTableColumnContainer") + 2;
                Assert.Equal(new[] { "Items" }, rows.Skip(container).TakeWhile(r => r[1] != "").Select(r => r[1]).ToArray());

                // Enums reached by the walk and the ones registered by hand.
                int hex = rows.FindIndex(r => r[0] == "HEXOutputFormatTypes");
                Assert.True(hex > start);
                int keys = rows.FindIndex(r => r[0] == "EntityKeys");
                Assert.Equal(new[] { "", "0", "ImportOrder" }, rows[keys + 2].Take(3).ToArray());
                Assert.Contains(rows, r => r[0] == "AppState");
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
