/*
 * Builds a project with one floor and three rooms, exports it to an R6 load-calculation document,
 * then saves and reloads that file. It then imports the rooms back and checks that the
 * air-conditioned rooms keep their typed values. The office room covers direct-input lighting,
 * typed people and heat-exchange efficiencies. The meeting room covers fixture-power lighting and
 * machine power given without a name. The store room is not air-conditioned and checks that such a
 * room is left out.
 */
using System;
using System.IO;
using System.Linq;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Stabro.AcLoad7.Model;
using Seacd.Tests.Seacd.Project;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Stabro
{
    /// <summary>
    /// A project's air-conditioned rooms written to a load-calculation R6 file by the export
    /// (StabroAlFileExportR06.GetAlmDocument: template + master + the project's data, then the
    /// document's save, as NewExport does below its dialog) and read back into project rooms by
    /// the import (StaborAlFileImportR06.CreateImportRoomInfoList, which the import dialog's view
    /// model is given). The template and master are the shipped ones at the ModelConstants paths
    /// (Template/AlmDocumentR06 beside the program): the template carries the file's DataID and
    /// format 3, the master the user-registered outdoor data (ID 0) and the office-machine rows.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class AlmFileR06RoundTripTests
    {
        [Fact]
        public void RoomsExportedToAnR6File_ReadBackByTheImport_KeepTheirValuesAndLoads()
        {
            // The loaded master data goes to the export; the import below reads its master from
            // the shipped JSON file instead.
            var masterData = ShippedMasterData.Use();
            // Project.Current is static, so it is swapped for this test and put back in the
            // finally block for the other tests in the collection.
            var previous = global::Belnedex.Seacd.Model.Project.Current;
            var project = new global::Belnedex.Seacd.Model.Project();
            global::Belnedex.Seacd.Model.Project.Current = project;
            // A random file name with the R6 extension in the temp folder; the finally block
            // deletes it whether or not the asserts pass.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ModelConstants.AlmExtensionNameR06);
            try
            {
                var floor = Floor.CreateFloor("2F", ModelConstants.FloorTypes.地上階);
                project.FloorContainer.Items.Add(floor);

                // Lighting by direct input, people and office machines typed in, heat exchange on.
                var office = Room.CreateRoom(0);
                // Rooms refer to their floor by Uid; the import gives back the floor's name, "2F".
                office.FloorUid = floor.Uid;
                office.Name = "事務室";
                office.Number = "201";
                office.IsAirCondition = true;
                office.Area = 50m;
                office.FloorHeight = 3.5m;
                office.CeilingHeight = 2.7m;
                // Equals area × ceiling height: 50 × 2.7 = 135.
                office.Volume = 135m;
                office.IndoorCondition.Summer.DB = 26m;
                office.IndoorCondition.Summer.RH = 50m;
                office.IndoorCondition.Winter.DB = 22m;
                office.IndoorCondition.Winter.RH = 40m;
                office.Lighting.IsDirectInput = true;
                office.Lighting.Power = 12m;
                // Agrees with the unit power over the area: 12 × 50 = 600.
                office.Lighting.PowerTotal = 600m;
                office.Ventilation.PeopleCount = 10m;
                office.Ventilation.PeopleAirVolume = 30m;
                office.Ventilation.DesigningVentilationVolume = 300m;
                office.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency = 60m;
                office.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency = 65m;
                office.Human.ValueSH = 640m;
                office.Human.ValueLH = 680m;
                // This name matches an office-machine row of the shipped master. AppPower is left
                // unset here, so the 15 read back at import can only come from that row.
                office.OtherInnerHeat.Name = "OA機器(一般)";
                office.OtherInnerHeat.AppLoadRate = 0.5m;
                office.OtherInnerHeat.ValueSH = 375m;
                office.OtherInnerHeat.ValueLH = 0m;
                // The two rooms use different calculation types, so each value is checked after
                // the round trip.
                office.AirConditionCalcType = ModelConstants.AirConditionCalcTypes.冷房負荷のみ;
                project.RoomContainer.Items.Add(office);

                // Lighting by fixture power, no heat exchange; a room without air conditioning is not exported.
                var meeting = Room.CreateRoom(1);
                meeting.FloorUid = floor.Uid;
                meeting.Name = "会議室";
                meeting.Number = "202";
                meeting.IsAirCondition = true;
                meeting.Area = 20m;
                meeting.CeilingHeight = 2.5m;
                meeting.Volume = 50m;
                meeting.Lighting.IsDirectInput = false;
                meeting.Lighting.IsClacByPower = true;
                // Fixture power times count gives the total: 40 × 10 = 400.
                meeting.Lighting.OnePower = 40m;
                meeting.Lighting.Count = 10;
                meeting.Lighting.PowerTotal = 400m;
                // The machine power has no name to look up, so the import marks it as direct input
                // and keeps the 8.
                meeting.OtherInnerHeat.AppPower = 8m;
                meeting.AirConditionCalcType = ModelConstants.AirConditionCalcTypes.冷暖房負荷;
                project.RoomContainer.Items.Add(meeting);

                // The export leaves this room out because it is not air-conditioned, so the
                // document holds two rooms numbered 1 and 2.
                var store = Room.CreateRoom(2);
                store.FloorUid = floor.Uid;
                store.Name = "倉庫";
                store.IsAirCondition = false;
                project.RoomContainer.Items.Add(store);

                var exported = StabroAlFileExportR06.GetAlmDocument(project, masterData);
                Assert.NotNull(exported);
                // Saved and loaded again, so the checks see what went through the file and not the
                // in-memory document.
                exported.SaveFileForApp(path);

                var document = AlmDocument.LoadFileForApp(path);
                Assert.Equal("Belnedex.Stabro.AcLoad7", document.AlmInformation.DataID);
                Assert.Equal(3, document.AlmInformation.FormatVersion.Major);
                // The import gets its master straight from the JSON at AlmConstantPathR06, along
                // with the project the rooms are imported into.
                var almMaster = EntityBase.DeserializeJsonFile<AlmMaster>(ModelConstants.AlmConstantPathR06);
                var imported = StaborAlFileImportR06.CreateImportRoomInfoList(document, almMaster, project);

                // Imported rooms keep the export's order, office first, then the meeting room.
                Assert.Equal(new[] { "事務室", "会議室" }, imported.Select(i => i.Room.Name));
                Assert.Equal(new[] { 1, 2 }, document.Rooms.Select(r => r.ID));

                var o = imported[0];
                Assert.Equal("2F", o.FloorName);
                Assert.Equal("201", o.Room.Number);
                Assert.Equal(50m, o.Room.Area);
                Assert.Equal(3.5m, o.Room.FloorHeight);
                Assert.Equal(2.7m, o.Room.CeilingHeight);
                Assert.Equal(135m, o.Room.Volume);
                Assert.Equal(ModelConstants.AirConditionCalcTypes.冷房負荷のみ, o.Room.AirConditionCalcType);
                Assert.Equal(26m, o.Room.IndoorCondition.Summer.DB);
                Assert.Equal(50m, o.Room.IndoorCondition.Summer.RH);
                Assert.Equal(22m, o.Room.IndoorCondition.Winter.DB);
                Assert.True(o.Room.Lighting.IsDirectInput);
                Assert.Equal(12m, o.Room.Lighting.Power);
                Assert.Equal(600m, o.Room.Lighting.PowerTotal);
                Assert.Equal(10m, o.Room.Ventilation.PeopleCount);
                Assert.Equal(30m, o.Room.Ventilation.PeopleAirVolume);
                Assert.Equal(300m, o.Room.Ventilation.DesigningVentilationVolume);
                Assert.Equal(60m, o.Room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency);
                Assert.Equal(65m, o.Room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency);
                Assert.Equal(640m, o.Room.Human.ValueSH);
                Assert.Equal(680m, o.Room.Human.ValueLH);
                // The office machines were found in the master by name: the import takes its power from there.
                Assert.Equal("OA機器(一般)", o.Room.OtherInnerHeat.Name);
                Assert.Equal(15m, o.Room.OtherInnerHeat.AppPower);
                Assert.Equal(0.5m, o.Room.OtherInnerHeat.AppLoadRate);
                Assert.Equal(375m, o.Room.OtherInnerHeat.ValueSH);
                // The export writes no calculated loads, so the import clears them.
                Assert.Null(o.Room.LoadValue.IndoorCoolingSHTime.Value14);
                Assert.Null(o.Room.LoadValue.IndoorHeating);

                var m = imported[1];
                Assert.Equal(20m, m.Room.Area);
                Assert.Equal(ModelConstants.AirConditionCalcTypes.冷暖房負荷, m.Room.AirConditionCalcType);
                Assert.True(m.Room.Lighting.IsClacByPower);
                Assert.Equal(40m, m.Room.Lighting.OnePower);
                Assert.Equal(10, m.Room.Lighting.Count);
                Assert.True(m.Room.OtherInnerHeat.IsDirectInput);
                Assert.Equal(8m, m.Room.OtherInnerHeat.AppPower);
                // No efficiency was set on the meeting room, and none comes back.
                Assert.Null(m.Room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency);
            }
            finally
            {
                // File.Delete does not throw when the file is missing, so cleanup also holds if
                // the save never ran.
                File.Delete(path);
                global::Belnedex.Seacd.Model.Project.Current = previous;
            }
        }
    }
}
