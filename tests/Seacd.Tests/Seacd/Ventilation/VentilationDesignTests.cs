using System;
using System.IO;
using System.Linq;
using System.Windows;
using Belnedex.Seacd;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Ventilation
{
    /// <summary>
    /// The ventilation design sheet (VDesignViewModel) as the user fills it: a unit type chosen on a room's
    /// design row makes a system, Project.Update (VContainer.Calculation) shares the room's design volume
    /// among its systems and makes each system's duct-resistance row; the simple duct-resistance sheet
    /// (VDuctResistanceViewModel) then works out the system's design static pressure from the shared
    /// resistances and the row's inputs, and saves the shared resistances as the defaults of new projects.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class VentilationDesignTests
    {
        internal static Room AddRoom(Belnedex.Seacd.Model.Project project, Floor floor, string name, decimal designVolume)
        {
            var room = Room.CreateRoom(project.RoomContainer.Items.Count);
            room.Name = name;
            room.FloorUid = floor.Uid;
            room.IsAirCondition = false;
            room.Ventilation.VentilationType = ModelConstants.VentilationTypes.一種;
            room.Ventilation.IsDesigningVolumeDirectInput = true;
            room.Ventilation.DesigningVentilationVolume = designVolume;
            project.RoomContainer.Items.Add(room);
            return room;
        }

        /// <summary>A project with two rooms on 1F: 事務室 (design volume 500 m³/h) and 倉庫 (300 m³/h).</summary>
        internal static Belnedex.Seacd.Model.Project NewProject()
        {
            ShippedMasterData.Use();
            var project = new Belnedex.Seacd.Model.Project();
            Belnedex.Seacd.Model.Project.Current = project;
            var floor = Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階);
            project.FloorContainer.Items.Add(floor);
            AddRoom(project, floor, "事務室", 500m);
            AddRoom(project, floor, "倉庫", 300m);
            project.Update();
            return project;
        }

        /// <summary>The first element's resistance as the duct element dialog sets it on OK, then the command's Project.Update.</summary>
        private static void SetGrilleResistance(Belnedex.Seacd.Model.Project project, decimal resistance)
        {
            var dialog = new VDuctElementEditViewModel(project);
            Assert.Equal("吸込口・吹出口", dialog.ElementGrid.RowItems[0].Name);
            dialog.ElementGrid.RowItems[0].Resistance = resistance;
            dialog.OkCommand.Execute(null);
            project.Update();
        }

        [Fact]
        public void DesignSheet_SharesEachRoomsVolumeAmongItsUnits()
        {
            try
            {
                var project = NewProject();
                var vm = new VDesignViewModel();
                // One design row per room to start with.
                Assert.Equal(new[] { "事務室", "倉庫" }, vm.ItemGrid.RowItems.Select(row => row.Room.Name));

                // 事務室: a second row, two supply fans (the second one counting 2 units); 倉庫: an exhaust fan.
                vm.ItemGrid.InsertBelowExecuted(0, 1);
                vm.Update();
                var rows = vm.ItemGrid.RowItems;
                Assert.Equal(3, rows.Count);
                rows[0].AppType = "給気ファン";
                rows[1].AppType = "給気ファン";
                rows[1].Count = 2m;
                rows[2].AppType = "排気ファン";
                // A type the room's ventilation method cannot use leaves the row without a unit (三種: exhaust only).
                project.RoomContainer.Items[1].Ventilation.VentilationType = ModelConstants.VentilationTypes.三種;
                project.Update();
                vm.Update();
                rows = vm.ItemGrid.RowItems;

                // Numbers: prefix, the floor name without "F", the next free serial.
                Assert.Equal(new[] { "FS-1-1", "FS-1-2", "FE-1-1" }, rows.Select(row => row.AppNumber));
                // 500 shared by the two supply systems: 250 each; the 2-unit system carries 125 a unit.
                Assert.Equal(new decimal?[] { 250m, 125m, null }, rows.Select(row => row.SupplyAirVolume));
                Assert.Equal(new decimal?[] { 250m, 250m, null }, rows.Select(row => row.TotalSupplyAirVolume));
                Assert.Equal(new decimal?[] { null, null, 300m }, rows.Select(row => row.ExhaustAirVolume));
                var total = vm.TotalGrid.RowItems.Single();
                Assert.Equal(new[] { 500m, 300m, 200m }, new[] { total.SupplyAirVolume, total.ExhaustAirVolume, total.Difference });
                // Each system got its duct-resistance row.
                Assert.Equal(project.VContainer.Systems.Select(s => s.Uid).OrderBy(u => u), project.VContainer.DuctResistances.Select(r => r.VSystemUid).OrderBy(u => u));

                // A volume typed on the first system (400) is taken off the room's 500: the other gets the 100 left.
                rows[0].IsSupplyAirVolumeInput = true;
                rows[0].SupplyAirVolume = 400m;
                project.Update();
                vm.Update();
                rows = vm.ItemGrid.RowItems;
                Assert.Equal(new decimal?[] { 400m, 50m }, rows.Take(2).Select(row => row.SupplyAirVolume));

                // 三種 cannot take a supply fan: choosing one leaves the row without a unit.
                rows[2].AppType = "給気ファン";
                Assert.Null(rows[2].DesignRoom.VSystemUid);
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }

        [Fact]
        public void DesignSheet_SharedUnitCarriesTheVolumesOfAllItsRooms()
        {
            try
            {
                var project = NewProject();
                var vm = new VDesignViewModel();
                var rows = vm.ItemGrid.RowItems;
                // 事務室's supply fan marked as one unit for several rooms; 倉庫's row takes the same number.
                rows[0].AppType = "給気ファン";
                rows[0].IsSameApp = true;
                rows[1].AppType = "給気ファン";
                rows[1].AppNumber = "FS-1-1";
                project.Update();
                vm.Update();
                rows = vm.ItemGrid.RowItems;

                // One unit, shown on its first room's row, carrying 500 + 300; the fan made for 倉庫 first is gone.
                var system = project.VContainer.Systems.Single();
                Assert.Equal("FS-1-1", system.AppNumber);
                Assert.Same(system, rows[1].System);
                Assert.Equal(new decimal?[] { 800m, null }, rows.Select(row => row.SupplyAirVolume));
                Assert.Equal(800m, vm.TotalGrid.RowItems.Single().SupplyAirVolume);

                // Two units of it: 400 each.
                rows[0].Count = 2m;
                project.Update();
                Assert.Equal(400m, system.SupplyAirVolume);
                Assert.Equal(800m, system.TotalSupplyAirVolume);
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }

        [Fact]
        public void DuctResistanceSheet_WorksOutTheDesignStaticPressure()
        {
            try
            {
                var project = NewProject();
                var design = new VDesignViewModel();
                design.ItemGrid.RowItems[0].AppType = "給気ファン";
                project.Update();
                var system = project.VContainer.Systems.Single();

                // 15 Pa a grille (吸込口・吹出口), typed in the duct element dialog (ViewCommands.VDuctElementEdit).
                SetGrilleResistance(project, 15m);
                var vm = new VDuctResistanceViewModel();
                vm.Update();
                var define = vm.ResistanceDefineGrid.RowItems.Single();
                // 2 Pa/m of straight duct; the correction factor is 1.1 by default.
                define.Straight = 2m;
                var row = vm.ResistanceGrid.RowItems.Single();
                Assert.Same(system, row.VSystem);

                row.IsDuct = true;
                row.StraightLength = 12.3m;
                row.LocalResistanceRate = 30m;
                row.ElementCount01 = 2m;
                row.OtherResistance = 5m;
                // 12.3 m × 2 = 24.6; local 30 % of it, 7.38 → 7.4; grilles 2 × 15 = 30; other 5: 67.0.
                Assert.Equal(new decimal?[] { 24.6m, 7.4m, 67.0m }, new[] { row.StraightResistance, row.LocalResistance, row.SubTotal });
                // × 1.1 = 73.7, rounded up to the row's unit of 10: 80.
                Assert.Equal(73.7m, row.Correction);
                Assert.Equal(80m, system.DesigningStaticPressure);
                // A unit of 5: 75.
                row.Round = 5m;
                Assert.Equal(75m, system.DesigningStaticPressure);

                // Without a duct only the grilles and the other loss count: 35 × 1.1 = 38.5 → 40.
                row.Round = 10m;
                row.IsDuct = false;
                Assert.Equal(35m, row.SubTotal);
                Assert.Equal(40m, system.DesigningStaticPressure);

                // A changed element resistance recalculates every system: 2 × 20 + 5 = 45 × 1.1 = 49.5 → 50.
                SetGrilleResistance(project, 20m);
                Assert.Equal(50m, system.DesigningStaticPressure);

                // A pressure typed by the user is kept.
                row.IsDirectInput = true;
                row.DesigningStaticPressureResult = 150m;
                row.OtherResistance = 50m;
                Assert.Equal(150m, system.DesigningStaticPressure);
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }
        [Fact]
        public void DuctResistanceDefaults_AreSavedForNewProjects()
        {
            string dir = Path.Combine(Path.GetTempPath(), "seacd-vduct-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var root = Root.Current;
            var master = ShippedMasterData.Use();
            var shippedDefaults = master.VDuctResistanceMaster;
            try
            {
                Root.Current = new Root { GeneralMasterDirPath = dir };
                NewProject();
                var vm = new VDuctResistanceViewModel();
                var define = vm.ResistanceDefineGrid.RowItems.Single();
                define.Straight = 2m;
                define.DefaultLocalRate = 25m;
                define.CorrectCoefficient = 1.2m;
                // The user's answer to "save as the defaults for new projects?", as the view's message box gives it.
                var answer = MessageBoxResult.Cancel;
                vm.Messenger.ShowMessage += (sender, e) => e.Result = answer;
                string filePath = VDuctResistanceMaster.GetFilePath(dir);

                vm.SetDefaultCommand.Execute(null);
                Assert.False(File.Exists(filePath));

                answer = MessageBoxResult.OK;
                vm.SetDefaultCommand.Execute(null);
                Assert.True(File.Exists(filePath));

                // A new project starts from the saved values, in a copy of its own.
                var created = Belnedex.Seacd.Model.Project.CreateProject(Root.Current, master);
                var defaults = created.VContainer.DuctResistanceDefine;
                Assert.Equal(new decimal?[] { 2m, 25m, 1.2m }, new[] { defaults.Straight, defaults.DefaultLocalRate, defaults.CorrectCoefficient });
                Assert.NotSame(master.VDuctResistanceMaster.Define, defaults);
            }
            finally
            {
                master.VDuctResistanceMaster = shippedDefaults;
                Root.Current = root;
                Belnedex.Seacd.Model.Project.Current = null;
                Directory.Delete(dir, true);
            }
        }
    }
}
