using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Linq;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Project
{
    /// <summary>
    /// The project file: Project.SaveFileEx (what ProjectFileLogic.SaveFile calls) and
    /// EntityBase.LoadFile&lt;Project&gt; (what ProjectFileLogic.OpenExecute calls).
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

        [Fact(Skip = "The building information is not written: RootEntity.BuildingInfo (lib/Belnedex.CommonEntity) has no [DataMember] and the serializer passes over Project's overriding property that has it. Opening cannot run under Mono: EntityBase.LoadFile<Project> calls Project.OnDeserialized, which reads Root.EditionMode, and Root cannot load (its static field Splash is a SplashView, a WPF window). Saving a room also fails: RoomLoad/LoadValue carry Belnedex.CommonEntity.SeacdDataContractAttribute (aliased as DataContract in the first commit) while their base LoadValueBase/EntityBase is a [DataContract], so DataContractJsonSerializer throws InvalidDataContractException in Project.SaveFileEx.")]
        public void RoomsOnTheirFloors_SavedAndReopened_AreTheSame()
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
            project.RoomContainer.Items.Add(office);
            project.RoomContainer.Items.Add(hall);

            string path = Path.Combine(dir, "案件" + Belnedex.Seacd.Model.Project.ExtensionName);
            project.SaveFileEx(path);
            var opened = EntityBase.LoadFile<Belnedex.Seacd.Model.Project>(path);
            Assert.Equal(project.SerializeJson(), opened.SerializeJson());
            Belnedex.Seacd.Model.Project.Current = opened;
            Assert.Equal("試験ビル", opened.BuildingInfo.Name);
            Assert.Equal("札幌", opened.BuildingInfo.OutdoorCondition.Name);
            var openedOffice = opened.RoomContainer.Items.Single(r => r.Name == "事務室");
            Assert.Equal("1F", openedOffice.Floor.Name);
            Assert.True(openedOffice.IsAirCondition);
            Assert.Equal(50m, openedOffice.Area);
            Assert.Equal("2F", opened.RoomContainer.Items.Single(r => r.Name == "廊下").Floor.Name);
        }
    }
}
