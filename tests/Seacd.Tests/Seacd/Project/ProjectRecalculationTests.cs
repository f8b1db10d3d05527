using System.Linq;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Project
{
    /// <summary>
    /// The recalculation of a project (ProjectRecalculation.Execute): the outdoor condition of a
    /// file without a program version is taken again from the master by its number, and each room's
    /// missing values are worked out from its inputs. Expected values by hand from the code:
    /// volume = area × ceiling height (2 places); indoor air by
    /// HeatCalc (26 ℃ 50 %: WB 18.7, H 52.9, X 0.0105, see Logic/HeatCalcTests); lighting power =
    /// standard power × correction × round(illuminance / standard, 2) (1 place), total = power × area
    /// or one power × count (0 places); draft airflow = volume × air changes (0 places).
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class ProjectRecalculationTests
    {
        private static Room AddRoom(Belnedex.Seacd.Model.Project project, string name, bool isAirCondition, decimal area, decimal ceilingHeight)
        {
            var room = Room.CreateRoom(project.RoomContainer.Items.Count);
            room.Name = name;
            room.IsAirCondition = isAirCondition;
            room.Area = area;
            room.CeilingHeight = ceilingHeight;
            room.Volume = null;
            room.IndoorCondition.Summer.DB = 26m;
            room.IndoorCondition.Summer.RH = 50m;
            room.IndoorCondition.Winter.DB = 22m;
            room.Draft.VentilationCountCooling = 3m;
            room.Draft.VentilationCountHeating = 2m;
            project.RoomContainer.Items.Add(room);
            return room;
        }

        [Fact]
        public void Execute_FillsTheMissingRoomValuesAndRefreshesTheOutdoorCondition()
        {
            ShippedMasterData.Use();
            var project = new Belnedex.Seacd.Model.Project();
            Belnedex.Seacd.Model.Project.Current = project;
            try
            {
                // An old file: no program version, and an outdoor condition for 東京 (No. 2) whose values differ from the master's.
                project.Information.ProgramVersion = null;
                var tokyo = project.BuildingInfo.OutdoorConditionMasterContainer.Items.Single(i => i.Number == 2);
                var old = tokyo.DeepClone<OutdoorConditionMaster>();
                old.CoolingDailyMax.DB = 30m;
                project.BuildingInfo.OutdoorCondition = old;

                var office = AddRoom(project, "事務室", true, 50m, 2.7m);
                office.Lighting.StandardIllumination = 750m;
                office.Lighting.StandardPower = 20m;
                office.Lighting.AppRevise = 1.0m;
                office.Lighting.Illumination = 500m;
                office.Lighting.Power = null;
                office.Lighting.PowerTotal = null;

                var meeting = AddRoom(project, "会議室", true, 20m, 2.5m);
                meeting.Lighting.OnePower = 40m;
                meeting.Lighting.Count = 10;
                meeting.Lighting.PowerTotal = null;

                var store = AddRoom(project, "倉庫", false, 10m, 2.5m);
                store.Volume = 30m;

                Assert.Null(office.Volume);
                Assert.Null(office.IndoorCondition.Summer.WB);
                Assert.Null(office.Lighting.Power);
                Assert.Equal(0m, office.Draft.WindVolumeCooling);

                Assert.True(new ProjectRecalculation().Execute(project));

                var outdoor = project.BuildingInfo.OutdoorCondition;
                Assert.Equal(34.8m, outdoor.CoolingDailyMax.DB);
                Assert.Equal("東京", outdoor.Name);
                Assert.NotSame(tokyo, outdoor);

                // 50 × 2.7 = 135.00.
                Assert.Equal(135m, office.Volume);
                var summer = office.IndoorCondition.Summer;
                Assert.Equal(new decimal?[] { 18.7m, 52.9m, 0.0105m }, new[] { summer.WB, summer.H, summer.X });
                // Winter has no humidity: nothing to work out.
                Assert.Null(office.IndoorCondition.Winter.WB);
                Assert.Null(office.IndoorCondition.Winter.H);
                // 500 / 750 → 0.67; 20 × 1.0 × 0.67 = 13.4 W/㎡; × 50 ㎡ = 670 W.
                Assert.Equal(13.4m, office.Lighting.Power);
                Assert.Equal(670m, office.Lighting.PowerTotal);
                // The volume worked out above recalculates the draft: 135 × 3 = 405, 135 × 2 = 270.
                Assert.Equal(405m, office.Draft.WindVolumeCooling);
                Assert.Equal(270m, office.Draft.WindVolumeHeating);

                // Without a lighting power, the fixtures: 40 W × 10 = 400 W. 20 × 2.5 = 50 ㎥ → 150 and 100.
                Assert.Null(meeting.Lighting.Power);
                Assert.Equal(400m, meeting.Lighting.PowerTotal);
                Assert.Equal(150m, meeting.Draft.WindVolumeCooling);

                // A room that is not air-conditioned keeps its given volume and gets no indoor air values.
                Assert.Equal(30m, store.Volume);
                Assert.Null(store.IndoorCondition.Summer.WB);
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }
    }
}
