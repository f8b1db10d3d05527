using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Project
{
    /// <summary>
    /// The project file: Project.SaveFileEx (what ProjectFileLogic.SaveFile calls) and
    /// EntityBase.LoadFile&lt;Project&gt; (what ProjectFileLogic.OpenExecute calls; under Mono only its
    /// parts that need no Root are read back).
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class ProjectFileTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "seacd-project-" + Guid.NewGuid().ToString("N"));

        public ProjectFileTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Belnedex.Seacd.Model.Project.Current = null;
            Directory.Delete(dir, true);
        }

        private Belnedex.Seacd.Model.Project NewProject()
        {
            ShippedMasterData.Use();
            var project = new Belnedex.Seacd.Model.Project();
            Belnedex.Seacd.Model.Project.Current = project;
            project.Information.DataID = Belnedex.Seacd.Model.Project.DataID;
            project.Information.FormatVersion = Belnedex.Seacd.Model.Project.WriteVersion;
            project.BuildingInfo.Name = "試験ビル";
            project.BuildingInfo.GroundFloorCount = 2;
            // A new project starts on the first outdoor condition of the master; New gives it its own copy.
            var sapporo = project.BuildingInfo.OutdoorConditionMasterContainer.Items[0];
            Assert.Same(sapporo, project.BuildingInfo.OutdoorCondition);
            ProjectFileLogic.conditionUpdating(project);
            Assert.NotSame(sapporo, project.BuildingInfo.OutdoorCondition);
            project.FloorContainer.Items.Add(Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階));
            project.FloorContainer.Items.Add(Floor.CreateFloor("2F", ModelConstants.FloorTypes.地上階));
            return project;
        }

        private static string ReadSavedJson(string path)
        {
            using (var archive = ZipFile.OpenRead(path))
            using (var reader = new StreamReader(archive.GetEntry(EntityBase.DataEntryName).Open(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void SaveFileEx_WritesTheProjectAsItIs()
        {
            var project = NewProject();
            project.IsSaved = false;

            string path = Path.Combine(dir, "案件" + Belnedex.Seacd.Model.Project.ExtensionName);
            project.SaveFileEx(path);
            Assert.True(project.IsSaved);

            string saved = ReadSavedJson(path);
            Assert.Equal(project.SerializeJson(), saved);
            Assert.Contains("\"1F\"", saved);
            Assert.Contains("\"2F\"", saved);
            Assert.Contains("\"" + Belnedex.Seacd.Model.Project.DataID + "\"", saved);
        }

        /// <summary>
        /// The parts of a project file that read back without Root: EntityBase.LoadFile&lt;Project&gt; calls
        /// Project.OnDeserialized, and Room.OnDeserialized, which read Root, and Root cannot load under
        /// Mono (its static field Splash is a SplashView, a WPF window). A room is read as its saved members.
        /// </summary>
        [DataContract]
        private sealed class SavedProject
        {
            [DataMember]
            public BuildingInfo BuildingInfo { get; set; }

            [DataMember]
            public FloorContainer FloorContainer { get; set; }

            [DataMember]
            public SavedRooms RoomContainer { get; set; }
        }

        [DataContract]
        private sealed class SavedRooms
        {
            [DataMember]
            public System.Collections.Generic.List<SavedRoom> Items { get; set; }
        }

        [DataContract]
        private sealed class SavedRoom
        {
            [DataMember]
            public Guid FloorUid { get; set; }

            [DataMember]
            public string Name { get; set; }

            [DataMember]
            public decimal? Area { get; set; }

            [DataMember]
            public bool IsAirCondition { get; set; }

            [DataMember]
            public RoomLoad LoadValue { get; set; }
        }

        [Fact]
        public void RoomsOnTheirFloors_SavedAndReadBack_AreTheSame()
        {
            var project = NewProject();
            var office = Room.CreateAcRoom(project);
            office.Row = 0;
            office.FloorUid = project.FloorContainer.Items[0].Uid;
            office.Name = "事務室";
            office.Area = 50m;
            var hall = Room.CreateRoom(1);
            hall.FloorUid = project.FloorContainer.Items[1].Uid;
            hall.Name = "廊下";
            hall.IsAirCondition = false;
            project.RoomContainer.Items.Add(office);
            project.RoomContainer.Items.Add(hall);

            string path = Path.Combine(dir, "案件" + Belnedex.Seacd.Model.Project.ExtensionName);
            project.SaveFileEx(path);
            string saved = ReadSavedJson(path);
            // The building information is written once, though Project overrides RootEntity.BuildingInfo.
            Assert.Single(Regex.Matches(saved, "\"BuildingInfo\":"));

            var opened = EntityBase.LoadFile<SavedProject>(path);
            Assert.Equal(EntityBase.SerializeJson(project.BuildingInfo), EntityBase.SerializeJson(opened.BuildingInfo));
            Assert.Equal(EntityBase.SerializeJson(project.FloorContainer), EntityBase.SerializeJson(opened.FloorContainer));
            Assert.Equal("試験ビル", opened.BuildingInfo.Name);
            Assert.Equal("札幌", opened.BuildingInfo.OutdoorCondition.Name);
            var openedOffice = opened.RoomContainer.Items.Single(r => r.Name == "事務室");
            Assert.Equal("1F", opened.FloorContainer.Items.Single(f => f.Uid == openedOffice.FloorUid).Name);
            Assert.True(openedOffice.IsAirCondition);
            Assert.Equal(50m, openedOffice.Area);
            // The room's load (RoomLoad: LoadValue, a SeacdDataContract type) is saved whole and reads back
            // (its values are read through the room it belongs to, which only Room.LoadValue sets).
            Assert.Contains(EntityBase.SerializeJson(office.LoadValue), saved);
            Assert.NotNull(openedOffice.LoadValue);
            var openedHall = opened.RoomContainer.Items.Single(r => r.Name == "廊下");
            Assert.Equal("2F", opened.FloorContainer.Items.Single(f => f.Uid == openedHall.FloorUid).Name);
            Assert.False(openedHall.IsAirCondition);
        }
    }
}
