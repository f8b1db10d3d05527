/*
 * Checks that entities survive the project file format and the copy helpers. The first test saves
 * an AcCombination to a temporary path and loads it back twice: once plainly, and once through the
 * overload that also hands back the directory it extracted into. The second test expects a plain
 * JSON text file to be refused. The third takes three copies of one AcSetCombination, then changes
 * the source to show that no copy follows it.
 */
using System.IO;
using System.Linq;
using Belnedex;
using Belnedex.CommonEntity;
using Belnedex.EqDataModel;
using Xunit;

namespace Seacd.Tests.EqDataModel
{
    /// <summary>
    /// Saving and loading 003's entities as the project file does (EntityBase.SaveFile, EntityBase.LoadFile), and their copies.
    /// </summary>
    public class EntityFileTests
    {
        [Fact]
        public void SavedFileLoadsBackWithValuesAndLists()
        {
            var combination = new AcCombination { OutdoorApplianceSpecKey = "OUT-1" };
            combination.IndoorApplianceSpecKeyRanges.Add("IN-1");
            // A null element is kept in the list, so the round trip must preserve nulls and their
            // positions, not only the non-null keys.
            combination.IndoorApplianceSpecKeyRanges.Add(null);
            // GetRandomFileName only builds a name; SaveFile creates the file, and the finally
            // block removes it even when an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                combination.SaveFile(path);
                var loaded = EntityBase.LoadFile<AcCombination>(path);

                Assert.Equal("OUT-1", loaded.OutdoorApplianceSpecKey);
                Assert.Equal(new[] { "IN-1", null }, loaded.IndoorApplianceSpecKeyRanges.ToArray());

                string dir;
                // This overload also returns the extraction directory. The test expects the
                // DataEntryName file to be there after the call, then deletes the directory
                // itself.
                var extracted = EntityBase.LoadFile<AcCombination>(path, null, out dir);
                Assert.Equal("OUT-1", extracted.OutdoorApplianceSpecKey);
                Assert.True(File.Exists(Path.Combine(dir, EntityBase.DataEntryName)));
                Directory.Delete(dir, true);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FileThatIsNotAProjectArchiveIsRejectedAsInvalidData()
        {
            string path = Path.GetTempFileName();
            try
            {
                // This JSON would map onto the entity's properties, but it is not packed as a
                // project file, so the loader has to reject it by its format rather than by its
                // content.
                File.WriteAllText(path, "{\"OutdoorApplianceSpecKey\":\"X\"}");
                Assert.Throws<InvalidDataException>(() => EntityBase.LoadFile<AcCombination>(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void DeepCloneAndJsonCopiesAreIndependent()
        {
            var set = new AcSetCombination { SetSpecKey = "S", SpecKey = "A", Count = 2 };

            var clone = set.DeepClone();
            var typedClone = ((EntityBase)set).DeepClone<AcSetCombination>();
            var fromJson = EntityBase.DeserializeJsonString<AcSetCombination>(EntityBase.SerializeJson(set));
            // Count is changed only after all three copies are taken. Each copy still holding 2
            // shows that none of them shares state with set.
            set.Count = 9;

            Assert.Equal((2, 2, 2), (clone.Count, typedClone.Count, fromJson.Count));
            Assert.Equal(("S", "A"), (fromJson.SetSpecKey, fromJson.SpecKey));
        }
    }
}
