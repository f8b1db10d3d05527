using System;
using System.Linq;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Xunit;

namespace Seacd.Tests.Seacd.Ventilation
{
#pragma warning disable 0618 // VRoom and VDuct serve the ventilation diagram (Ver1.0 data).
    /// <summary>
    /// The exhaust destinations of an exhaust duct that exhausts into rooms (VExhaustDestinationViewModel, as
    /// ViewCommands.ShowVExhaustDestinationView opens it from a row of the duct dialog of the ventilation diagram, on a project whose file
    /// carries the diagram's rooms and ducts): each room ticked is offered
    /// what is left of the duct's volume, a total above the duct's volume is refused, and once the duct dialog is
    /// confirmed DuctSettingViewModel.UpdateDuctData gives each destination room a supply duct fed by the exhaust.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class ExhaustDestinationTests
    {
        [Fact]
        public void ExhaustIntoRooms_SplitsTheDuctsVolumeAndMakesTheirSupplyDucts()
        {
            try
            {
                var project = VentilationDesignTests.NewProject();
                var floor = project.FloorContainer.Items.Single();
                VentilationDesignTests.AddRoom(project, floor, "会議室", 200m);
                // The diagram's lists, filled as a project file of that version fills them.
                var group = new VGroup { Name = "1F" };
                project.VContainer.Groups.Add(group);
                var vRooms = project.RoomContainer.Items.Select(room => new VRoom { RoomUid = room.Uid, GroupUid = group.Uid }).ToList();
                project.VContainer.Rooms.AddRange(vRooms);

                // 事務室's exhaust duct (500 m³/h), set to exhaust into rooms.
                var duct = new VDuct { AirSectionType = ModelConstants.VDuctAirSectionTypes.排気, IsRoomExhaustSetting = true };
                var connection = new VDuct.RoomConnection(vRooms[0].Uid, 0) { IsBase = true, AirVolume = 500m };
                duct.RoomConnections.Add(connection);
                project.VContainer.Ducts.Add(duct);
                var gridDatas = new[] { new DuctSettingViewModel.DuctGridData(duct, connection) };
                var ductDialog = new DuctSettingViewModel(project, gridDatas);
                var ductRow = ductDialog.DuctEditGrid.RowItems.Single();

                var vm = new VExhaustDestinationViewModel(ductDialog.DuctEditGrid.RowItems, ductRow);
                var rows = vm.ExhaustRoomEditGrid.RowItems;
                Assert.Equal(new[] { "事務室", "倉庫", "会議室" }, rows.Select(row => row.RoomName));
                // 倉庫 ticked: offered the whole 500, of which the user sends 200; 会議室 ticked: offered the 300 left.
                rows[1].IsExhaust = true;
                Assert.Equal(500m, rows[1].AirVolume);
                rows[1].AirVolume = 200m;
                rows[2].IsExhaust = true;
                Assert.Equal(300m, rows[2].AirVolume);
                Assert.Equal(new[] { "500", "500", "0" }, new[] { vm.AirVolumeString, vm.AirVolumeToRoomString, vm.AirVolumeToOutdoorString });

                // More than the duct carries is refused and leaves the destinations as they were.
                rows[2].AirVolume = 400m;
                vm.OkCommand.Execute(null);
                Assert.Empty(ductRow.DuctData.ExhaustDestinations);

                rows[2].AirVolume = 250m;
                Assert.Equal("50", vm.AirVolumeToOutdoorString);
                vm.OkCommand.Execute(null);
                Assert.Equal(new[] { (vRooms[1].Uid, (decimal?)200m), (vRooms[2].Uid, (decimal?)250m) },
                    ductRow.DuctData.ExhaustDestinations.Select(dest => (dest.RoomUid, dest.AirVolume)));

                // The duct dialog confirmed: each destination room gets a supply duct fed by this exhaust duct.
                ductDialog.OkCommand.Execute(null);
                DuctSettingViewModel.UpdateDuctData(project, gridDatas);
                var fed = project.VContainer.Ducts.Where(d => d.IsFromExhaust).ToList();
                Assert.Equal(new[] { (vRooms[1].Uid, (decimal?)200m), (vRooms[2].Uid, (decimal?)250m) },
                    fed.Select(d => (d.BaseRoomConnection.Uid, d.BaseRoomConnection.AirVolume)));
                Assert.True(fed.All(d => d.IsSupply && d.ConnectDuctUidList.Single() == duct.Uid));
                Assert.Equal(fed.Select(d => d.Uid), duct.ConnectDuctUidList);
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }
    }
#pragma warning restore 0618
}
