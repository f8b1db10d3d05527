using System.IO;
using System.IO.Compression;
using System.Text;
using Belnedex.Seacd.Model;
using Belnedex.Stabro.AcLoad6.Model;
using Xunit;

namespace Seacd.Tests.Stabro
{
    /// <summary>
    /// A load-calculation file's rooms read and edited through the room adapter, whose name, area,
    /// ceiling height and volume live on the common room entity the file's rooms derive from.
    /// </summary>
    public class RoomAdapterTests
    {
        [Fact]
        public void RoomValuesOfAFileAreReadEditedAndSavedThroughTheAdapter()
        {
            // The room's members in the file's own (alphabetical) order, not base class first.
            string json = "{\"Rooms\":[{\"AirconCalcType\":1,\"Area\":12.5,\"AreaExpression\":\"2.5*5\",\"CeilingHeight\":2.7,"
                + "\"FloorHeight\":3.5,\"Name\":\"会議室\",\"Number\":\"101\",\"Uid\":\"6f1c2d3e-0000-4000-8000-000000000001\",\"Volume\":33.75}],\"RoomLoads\":[]}";
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
                using (var writer = new StreamWriter(archive.CreateEntry("Data.json").Open(), new UTF8Encoding(false)))
                {
                    writer.Write(json);
                }

                var document = AlmDocument.LoadFileForApp(path);
                var adapter = new AlmRoomAdapterR03(document.Rooms[0]);
                Assert.Equal("会議室", adapter.Name);
                Assert.Equal(12.5m, adapter.Area);
                Assert.Equal(2.7m, adapter.CeilingHeight);
                Assert.Equal(33.75m, adapter.Volume);
                Assert.Equal("101", adapter.Number);

                adapter.Name = "応接室";
                adapter.Area = 20m;
                adapter.Volume = null;
                document.SaveFileForApp(path);

                var reloaded = new AlmRoomAdapterR03(AlmDocument.LoadFileForApp(path).Rooms[0]);
                Assert.Equal("応接室", reloaded.Name);
                Assert.Equal(20m, reloaded.Area);
                Assert.Equal(2.7m, reloaded.CeilingHeight);
                Assert.Null(reloaded.Volume);
                Assert.Equal("2.5*5", reloaded.AreaExpression);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
