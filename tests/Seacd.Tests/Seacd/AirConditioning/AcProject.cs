using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Seacd.Tests.Seacd.Logic;

namespace Seacd.Tests.Seacd.AirConditioning
{
    /// <summary>
    /// A project with one package air-conditioning system, made as the air-conditioning selection
    /// screen makes it: the system through the system dialog's view models (the shipped catalogue's
    /// outdoor unit ticked, number and pipe length filled in, OK), the two rooms dropped on it
    /// (AcSelectionDrawingViewModel.AddDroppedRoom: a zone each), and the indoor unit group dropped on
    /// the first zone as the drawing view adds it, each step in its record with Project.Update.
    /// Rooms: 事務室 30 ㎡ and 会議室 20 ㎡, 150 W/㎡ cooling and 100 W/㎡ heating (simple selection),
    /// 26 ℃ WB 18.7 in summer, 22 ℃ in winter. Dispose takes the project and the catalogue off again.
    /// </summary>
    internal sealed class AcProject : IDisposable
    {
        private readonly ShippedEqData eqData;

        public Belnedex.Seacd.Model.Project Project { get; }
        public AcSystem Sys { get; private set; }
        public Room Office { get; }
        public Room Meeting { get; }
        public ApplianceMakerCatalog Catalog { get; }

        public AcProject()
        {
            // MasterData.Load reads the capacity correction tables with the other masters (cases 3 and 4).
            AcCoefficientLogicR06.InitData();
            AcCoefficientLogicR03.InitData();
            eqData = ShippedEqData.Use();
            Catalog = MasterData.Current.ApplianceMakerContainer.Items.Single().Catalogs.Single(c => c.AcApplianceExists);

            Project = new Belnedex.Seacd.Model.Project();
            Belnedex.Seacd.Model.Project.Current = Project;
            Project.BuildingInfo.SelectionMode = ModelConstants.SelectionModes.簡易選定モード;
            ProjectFileLogic.conditionUpdating(Project);
            var floor = Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階);
            Project.FloorContainer.Items.Add(floor);
            Office = AddRoom(floor, "事務室", 30m);
            Meeting = AddRoom(floor, "会議室", 20m);
            Project.Update();
        }

        public Room AddRoom(Floor floor, string name, decimal area)
        {
            var room = Room.CreateRoom(Project.RoomContainer.Items.Count);
            room.Name = name;
            room.FloorUid = floor.Uid;
            room.IsAirCondition = true;
            room.Area = area;
            room.IndoorCondition.Summer.DB = 26m;
            room.IndoorCondition.Summer.RH = 50m;
            room.IndoorCondition.Summer.WB = 18.7m;
            room.IndoorCondition.Winter.DB = 22m;
            room.LoadValue.SimpleUnitCooling = 150m;
            room.LoadValue.SimpleUnitHeating = 100m;
            Project.RoomContainer.Items.Add(room);
            return room;
        }

        /// <summary>The system dialog as ViewCommands.ShowAcSystemView opens it for a new system, answered with OK.</summary>
        public AcSystem CreateSystem()
        {
            var system = new AcSystem(false);
            var vm = new AcSystemViewModel(Project, system, true);
            vm.AcSystemCatalogViewModel = new AcSystemCatalogViewModel(Project, system, true);
            vm.AcSystemCatalogViewModel.ApplianceBottomTreeNodes.Single(node => node.SelectionInfo.Group.Key == "PAC-OUT").IsChecked = true;
            vm.SetSystemNumberAndDefaultPineLength();
            bool ok = false;
            vm.EnterCloseViewHandler = () => ok = true;
            vm.OkCommand.Execute(null);
            if (ok)
            {
                var record = Project.DoRecordServer.BeginRecord("空調機器選定: 系統の新規作成");
                vm.SetValueToProject();
                Project.Update();
                Project.DoRecordServer.EndRecord(record);
            }
            return system;
        }

        /// <summary>The system made, the rooms and the indoor unit group dropped on it.</summary>
        public AcProject WithSystem()
        {
            Sys = CreateSystem();
            return WithRoomsAndIndoorUnit();
        }

        /// <summary>The rooms (the office and the meeting room unless given) and the indoor unit group dropped on the active system.</summary>
        public AcProject WithRoomsAndIndoorUnit(params Room[] rooms)
        {
            Sys = Project.AcContainer.ActiveSystem;
            var record = Project.DoRecordServer.BeginRecord("空調機器選定: 室ドロップ");
            new AcSelectionDrawingViewModel().AddDroppedRoom(rooms.Any() ? rooms.Cast<object>().ToList() : new List<object> { Office, Meeting });
            Project.Update();
            Project.DoRecordServer.EndRecord(record);

            record = Project.DoRecordServer.BeginRecord("空調機器選定: 機器ドロップ");
            var zone = Project.AcContainer.Zones.First(item => item.SystemUid == Sys.Uid);
            var selectionInfo = Project.ApplianceContainer.AddSelectionInfo(ApplianceSelectionInfo.CreateItem(Catalog, "PAC-IN"));
            Project.ApplianceContainer.ZoneApps[zone.Uid].Infos.Insert(0, new ZoneApplianceInfo { SelectionInfo = selectionInfo });
            Project.Update();
            Project.DoRecordServer.EndRecord(record);
            return this;
        }

        /// <summary>
        /// The package outdoor unit changed by hand to the given place in the change dialog's list
        /// (as AcAppChangeExecuted opens it), OK, in its record with Project.Update.
        /// </summary>
        public void ChangeOutdoorByHand(int item)
        {
            var change = Create("AcAppChangeViewModel", Indoor, Outdoor, Outdoor.Spec.Key);
            Set(change, "SelectedItem", ((System.Collections.IEnumerable)Get(change, "AcApplianceItems")).Cast<object>().ElementAt(item));
            var record = Project.DoRecordServer.BeginRecord("空調機器選定: 機器変更");
            ((System.Windows.Input.ICommand)Get(change, "OkCommand")).Execute(null);
            Project.Update();
            Project.DoRecordServer.EndRecord(record);
        }

        public ApplianceInfo Outdoor => Sys.OutdoorApplianceInfoList.Single();

        public ApplianceInfo Indoor => Project.ApplianceContainer.ZoneApps.SelectMany(app => app.Infos).Single(info => info.ApplianceInfo != null).ApplianceInfo;

        /// <summary>A view model the program keeps internal, made as its command makes it.</summary>
        public static object Create(string typeName, params object[] args)
        {
            var type = typeof(AcSystemViewModel).Assembly.GetType("Belnedex.Seacd.ViewModel." + typeName, true);
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        public static object Get(object target, string name) => target.GetType().GetProperty(name).GetValue(target);

        public static void Set(object target, string name, object value) => target.GetType().GetProperty(name).SetValue(target, value);

        public void Dispose()
        {
            Belnedex.Seacd.Model.Project.Current = null;
            eqData.Dispose();
        }
    }
}
