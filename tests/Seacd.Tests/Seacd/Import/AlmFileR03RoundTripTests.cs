using System;
using System.IO;
using System.Linq;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Stabro.AcLoad6.Model;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Import
{
    /// <summary>
    /// The load-calculation R3 file export (ExportCommands.AlmExport with the R3 edition:
    /// StabroAlFileExportR03.GetAlmDocument, template + master + the project's data, then the
    /// document's save as NewExport does below its dialog) read back by the R3 import
    /// (StaborAlFileImportR03.CreateImportRoomInfoList, which the import dialog's view model is
    /// given). The template and master are the shipped ones at the ModelConstants paths
    /// (Template/AlmDocumentR03 beside the program): the template carries the DataID and format 2
    /// that the import checks, the master the district (25) that a user's own outdoor condition is
    /// written over, and the office-machine rows.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class AlmFileR03RoundTripTests
    {
        [Fact]
        public void RoomsExportedToAnR3File_ReadBackByTheImport_KeepTheirValues()
        {
            var masterData = ShippedMasterData.Use();
            var previous = global::Belnedex.Seacd.Model.Project.Current;
            var project = new global::Belnedex.Seacd.Model.Project();
            global::Belnedex.Seacd.Model.Project.Current = project;
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ModelConstants.AlmExtensionNameR03);
            try
            {
                var floor = Floor.CreateFloor("3F", ModelConstants.FloorTypes.地上階);
                project.FloorContainer.Items.Add(floor);

                // Lighting by direct input, office machines from the master, heat exchange on, cooling only.
                var office = Room.CreateRoom(0);
                office.FloorUid = floor.Uid;
                office.Name = "事務室";
                office.Number = "301";
                office.IsAirCondition = true;
                office.Area = 60m;
                office.FloorHeight = 3.6m;
                office.CeilingHeight = 2.8m;
                office.Volume = 168m;
                office.IndoorCondition.Summer.DB = 26m;
                office.IndoorCondition.Summer.RH = 50m;
                office.IndoorCondition.Winter.DB = 22m;
                office.IndoorCondition.Winter.RH = 40m;
                office.Lighting.IsDirectInput = true;
                office.Lighting.Power = 10m;
                office.Lighting.PowerTotal = 600m;
                office.Ventilation.PeopleCount = 12m;
                office.Ventilation.PeopleAirVolume = 25m;
                office.Ventilation.DesigningVentilationVolume = 300m;
                office.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency = 60m;
                office.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency = 65m;
                office.Human.ValueSH = 700m;
                office.Human.ValueLH = 760m;
                office.OtherInnerHeat.Name = "OA機器(一般)";
                office.OtherInnerHeat.AppLoadRate = 0.6m;
                office.OtherInnerHeat.ValueSH = 540m;
                office.AirConditionCalcType = ModelConstants.AirConditionCalcTypes.冷房負荷のみ;
                project.RoomContainer.Items.Add(office);

                // Lighting by fixture power, office machines typed in, no heat exchange, heating only.
                var meeting = Room.CreateRoom(1);
                meeting.FloorUid = floor.Uid;
                meeting.Name = "会議室";
                meeting.Number = "302";
                meeting.IsAirCondition = true;
                meeting.Area = 25m;
                meeting.Lighting.IsDirectInput = false;
                meeting.Lighting.IsClacByPower = true;
                meeting.Lighting.OnePower = 32m;
                meeting.Lighting.Count = 12;
                meeting.OtherInnerHeat.Name = "会議用機器";
                meeting.OtherInnerHeat.AppPower = 6m;
                meeting.AirConditionCalcType = ModelConstants.AirConditionCalcTypes.暖房負荷のみ;
                project.RoomContainer.Items.Add(meeting);

                // A room without air conditioning is not exported.
                var store = Room.CreateRoom(2);
                store.FloorUid = floor.Uid;
                store.Name = "倉庫";
                store.IsAirCondition = false;
                project.RoomContainer.Items.Add(store);

                var exported = StabroAlFileExportR03.GetAlmDocument(project, masterData);
                Assert.NotNull(exported);
                exported.SaveFileForApp(path);

                var document = AlmDocument.LoadFileForApp(path);
                Assert.Equal("Belnedex.Stabro.AcLoad", document.Information.DataID);
                Assert.Equal(2, document.Information.FormatVersion.Major);
                // The project's outdoor condition is the user's own: the export writes it over the master's district 25.
                Assert.Equal(-1, document.DesignDistrict.OutdoorConditionID);
                var almMaster = EntityBase.DeserializeJsonFile<AlmMaster>(ModelConstants.AlmConstantPathR03);
                var imported = StaborAlFileImportR03.CreateImportRoomInfoList(document, almMaster);

                Assert.Equal(new[] { "事務室", "会議室" }, imported.Select(i => i.Room.Name));

                var o = imported[0];
                Assert.Equal("3F", o.FloorName);
                Assert.Equal("301", o.Room.Number);
                Assert.Equal(60m, o.Room.Area);
                Assert.Equal(3.6m, o.Room.FloorHeight);
                Assert.Equal(2.8m, o.Room.CeilingHeight);
                Assert.Equal(168m, o.Room.Volume);
                Assert.Equal(ModelConstants.AirConditionCalcTypes.冷房負荷のみ, o.Room.AirConditionCalcType);
                Assert.Equal(26m, o.Room.IndoorCondition.Summer.DB);
                Assert.Equal(50m, o.Room.IndoorCondition.Summer.RH);
                Assert.Equal(22m, o.Room.IndoorCondition.Winter.DB);
                Assert.Equal(40m, o.Room.IndoorCondition.Winter.RH);
                Assert.True(o.Room.Lighting.IsDirectInput);
                Assert.Equal(10m, o.Room.Lighting.Power);
                Assert.Equal(600m, o.Room.Lighting.PowerTotal);
                Assert.Equal(12m, o.Room.Ventilation.PeopleCount);
                Assert.Equal(25m, o.Room.Ventilation.PeopleAirVolume);
                Assert.True(o.Room.Ventilation.IsDesigningVolumeDirectInput);
                Assert.Equal(300m, o.Room.Ventilation.DesigningVentilationVolume);
                Assert.Equal(60m, o.Room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency);
                Assert.Equal(65m, o.Room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency);
                Assert.Equal(700m, o.Room.Human.ValueSH);
                Assert.Equal(760m, o.Room.Human.ValueLH);
                // Found in the master by name on export, by ID on import: the power is the master's.
                Assert.Equal("OA機器(一般)", o.Room.OtherInnerHeat.Name);
                Assert.Equal(15m, o.Room.OtherInnerHeat.AppPower);
                Assert.Equal(0.6m, o.Room.OtherInnerHeat.AppLoadRate);
                Assert.Equal(540m, o.Room.OtherInnerHeat.ValueSH);
                // The export writes no calculated loads, so the import clears them.
                Assert.Null(o.Room.LoadValue.IndoorCoolingSHTime.Value14);
                Assert.Null(o.Room.LoadValue.IndoorHeating);

                var m = imported[1];
                Assert.Equal("302", m.Room.Number);
                Assert.Equal(25m, m.Room.Area);
                Assert.Equal(ModelConstants.AirConditionCalcTypes.暖房負荷のみ, m.Room.AirConditionCalcType);
                Assert.True(m.Room.Lighting.IsClacByPower);
                Assert.Equal(32m, m.Room.Lighting.OnePower);
                Assert.Equal(12m, m.Room.Lighting.Count);
                Assert.True(m.Room.OtherInnerHeat.IsDirectInput);
                Assert.Equal(6m, m.Room.OtherInnerHeat.AppPower);
                Assert.Null(m.Room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency);
            }
            finally
            {
                File.Delete(path);
                global::Belnedex.Seacd.Model.Project.Current = previous;
            }
        }
    }
}
