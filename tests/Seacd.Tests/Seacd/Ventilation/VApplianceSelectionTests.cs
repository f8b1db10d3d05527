using System.Linq;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Seacd.Tests.Seacd.Logic;
using Xunit;

namespace Seacd.Tests.Seacd.Ventilation
{
    /// <summary>
    /// Ventilation units chosen from the shipped sample catalogue (見本空調's 天井換気扇 catalogue: the
    /// exhaust ceiling fans EF-10, EF-25, EF-40 and EF-60 for 100, 250, 400 and 600 m³/h at 50, 80, 100
    /// and 120 Pa) for 倉庫's exhaust fan (300 m³/h, 90 Pa typed on the duct-resistance sheet):
    /// the selection dialog opened from the selection sheet (VSelectionV2GridViewModel.VSelectionViewExecute
    /// → ViewCommands.ShowVSelectionDialogView), the appliance change dialog (ViewCommands.ShowVAppChangeDialogView)
    /// and the auto selection (VentilationCommands.VApplianceAutoSelection → VAppAutoSelectionViewModel).
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class VApplianceSelectionTests
    {
        /// <summary>NewProject with 倉庫's design row made an exhaust fan, its design pressure typed as given.</summary>
        internal static VSystem NewExhaustFan(decimal staticPressure)
        {
            var project = VentilationDesignTests.NewProject();
            new VDesignViewModel().ItemGrid.RowItems[1].AppType = "排気ファン";
            project.Update();
            SetStaticPressure(staticPressure);
            return project.VContainer.Systems.Single();
        }

        /// <summary>The design static pressure typed on the duct-resistance sheet's (only) row.</summary>
        private static void SetStaticPressure(decimal staticPressure)
        {
            var resistance = new VDuctResistanceViewModel();
            resistance.Update();
            var row = resistance.ResistanceGrid.RowItems.Single();
            row.IsDirectInput = true;
            row.DesigningStaticPressureResult = staticPressure;
        }

        /// <summary>
        /// The selection dialog as ShowVSelectionDialogView opens it for the sheet's row, the catalogue's
        /// group chosen in its tree, the list narrowed by the design volume and pressure when asked, the
        /// model of that key taken, and OK.
        /// </summary>
        internal static ApplianceInfo Select(VSystem system, string specKey, bool filterByDesign, params string[] listed)
        {
            var project = Belnedex.Seacd.Model.Project.Current;
            var row = new VSelectionV2GridViewModel().VApplianceGrid.RowItems.Single(r => r.VSystem == system);
            var selection = row.ApplianceInfo == null ? null : project.ApplianceContainer.SelectionInfos.TryItem(row.ApplianceInfo.SelectionInfoUid);
            var info = new VSelectionViewModel.VApplianceInfo(row.VSystem, row.VSystemLinkRoomName, row.ApplianceInfo, selection);
            var vm = new VSelectionViewModel(project, info);
            vm.VSelectionResultListViewModel = new VSelectionResultListViewModel(project, info);
            vm.VPqCurveViewModel = new VPqCurveViewModel(info.VSystem);
            var list = vm.VSelectionResultListViewModel;
            list.InitializeSpecItem();

            var catalogs = list.VSelectionCatalogViewModel;
            Assert.Equal("VENT", catalogs.SelectedCatalogEqTypeKey);
            catalogs.SelectedTreeNode = catalogs.ApplianceTreeNodes.OfType<ApplianceInfoTreeNode>().Single();
            list.ResetSpecItem();
            if (filterByDesign)
            {
                Assert.True(list.Filter1Command.CanExecute(null));
                list.Filter1Command.Execute(null);
            }
            var specs = list.VAppSpecData.List.Select(item => item.ApplianceSpec).ToList();
            Assert.Equal(listed, specs.Select(spec => spec.Key));
            list.SelectedSpecItem = specs.Single(spec => spec.Key == specKey);
            Assert.True(vm.OkCommand.CanExecute(null));

            var record = project.DoRecordServer.BeginRecord("換気機器選定: 機器変更");
            VSelectionViewModel.UpdateVAppInfo(project, info, catalogs.SelectedTreeNode, list.SelectedSpecItem);
            vm.VPqCurveViewModel.Save();
            project.Update();
            project.DoRecordServer.EndRecord(record);
            return project.ApplianceContainer.AppInfos.Single(app => app.VSystemUid == system.Uid);
        }

        /// <summary>The selection sheet's error list for the system (as its error pane and header icon read it).</summary>
        private static string[] Errors(VSystem system)
        {
            var errors = Belnedex.Seacd.Model.Project.Current.ErrorInfoContainer;
            errors.ClearCache();
            return errors.GetVSelectionErrorInfos().Where(error => error.Source == system).Select(error => error.Description).ToArray();
        }

        [Fact]
        public void SelectionDialog_PutsTheChosenModelOnTheUnit()
        {
            using (ShippedEqData.Use())
            {
                try
                {
                    var system = NewExhaustFan(90m);
                    Assert.Equal(300m, system.ExhaustAirVolume);
                    Assert.Equal(90m, system.DesigningStaticPressure);
                    Assert.Equal(new[] { "換気機器が選定されていません。" }, Errors(system));

                    // The models meeting 300 m³/h and 90 Pa, smallest first.
                    var unit = Select(system, "EF-40", true, "EF-40", "EF-60");
                    Assert.Equal("EF-40", unit.Spec.Key);
                    Assert.Equal(("見本空調", "VENT", "EF-C"), (unit.SelectionInfo.MakerTitle, unit.SelectionInfo.CatalogEqTypeKey, unit.SelectionInfo.Group.Key));
                    Assert.Equal("排気", unit.Spec.GetStringValue(ApplianceSpecItemKeys.Classification));
                    // Its rated 400 m³/h and 100 Pa meet the design: the sheet shows no error for it.
                    Assert.Empty(Errors(system));
                }
                finally
                {
                    Belnedex.Seacd.Model.Project.Current = null;
                }
            }
        }

        [Fact]
        public void ApplianceChange_PutsTheModelMeetingTheTypedConditionsOnTheUnit()
        {
            using (ShippedEqData.Use())
            {
                try
                {
                    var system = NewExhaustFan(90m);
                    var project = Belnedex.Seacd.Model.Project.Current;
                    var unit = Select(system, "EF-10", false, "EF-10", "EF-25", "EF-40", "EF-60");
                    // As the selection sheet's appliance change opens the dialog for the unit.
                    var info = new VAppChangeViewModel.VApplianceInfo(null, unit, unit.SelectionInfo) { AirSectionType = system.AirSectionType };
                    var vm = new VAppChangeViewModel(project, new[] { info });
                    var data = vm.VAppChangeDataList.Single();
                    Assert.Equal("EF-10", vm.SelectedApplianceSpec.Key);
                    Assert.Equal(new[] { "機器風量×台数が設計風量を下回っています。", "機器静圧が設計静圧を下回っています。" }, Errors(system));

                    // 300 m³/h and 90 Pa typed as the unit's design values: EF-10 (100 m³/h) falls short.
                    vm.AirVolume = "300";
                    vm.StaticPressureResult = "90";
                    Assert.Equal("×", data.SelectionJudge);
                    vm.FilterCommand.Execute(null);
                    Assert.Equal(new[] { "EF-40", "EF-60" }, data.VApplianceItems.Select(item => item.ApplianceSpec.Key));
                    // The current model is filtered out: no OK until one of the list is taken.
                    Assert.False(vm.OkCommand.CanExecute(null));
                    vm.SelectedApplianceSpec = data.VApplianceItems[0].ApplianceSpec;
                    Assert.Equal("○", data.SelectionJudge);
                    Assert.True(vm.OkCommand.CanExecute(null));

                    // OK: ShowVAppChangeDialogView's update, then its caller's Project.Update.
                    VAppChangeViewModel.UpdateVAppInfo(project, vm.VAppChangeDataList);
                    project.Update();
                    var changed = project.ApplianceContainer.AppInfos.Single(app => app.VSystemUid == system.Uid);
                    Assert.Equal("EF-40", changed.Spec.Key);
                    Assert.Equal(400m, changed.Spec.GetAirVolume(system.AirSectionType));
                    Assert.Equal("排気", changed.Spec.GetStringValue(ApplianceSpecItemKeys.Classification));
                    Assert.Empty(Errors(system));
                }
                finally
                {
                    Belnedex.Seacd.Model.Project.Current = null;
                }
            }
        }

        [Fact]
        public void SelectionSheet_DirectInputTurnedOff_KeepsEditingTheUnitOfTheProject()
        {
            using (ShippedEqData.Use())
            {
                try
                {
                    var system = NewExhaustFan(90m);
                    var project = Belnedex.Seacd.Model.Project.Current;
                    Select(system, "EF-40", true, "EF-40", "EF-60");
                    // Direct input on and off again on the sheet's row puts EF-40 from the catalogue back; then 2 units.
                    var row = new VSelectionV2GridViewModel().VApplianceGrid.RowItems.Single(r => r.VSystem == system);
                    row.IsDirectInput = true;
                    row.IsDirectInput = false;
                    row.MachineCount = 2m;
                    var unit = project.ApplianceContainer.AppInfos.Single(app => app.VSystemUid == system.Uid);
                    Assert.Equal(2m, unit.Count);
                }
                finally
                {
                    Belnedex.Seacd.Model.Project.Current = null;
                }
            }
        }

        [Fact]
        public void AutoSelection_ChoosesTheSmallestModelForTheDesignVolumeAndPressure()
        {
            using (ShippedEqData.Use())
            {
                try
                {
                    var system = NewExhaustFan(90m);
                    var project = Belnedex.Seacd.Model.Project.Current;
                    Select(system, "EF-25", false, "EF-10", "EF-25", "EF-40", "EF-60");
                    // 300 m³/h is more than EF-25's 250: the unit is offered for auto selection, and the command with it.
                    Assert.Same(system, Assert.Single(ApplianceContainer.GetVAutoSelections(project)));
                    Assert.True(VentilationCommands.VApplianceAutoSelection.CanExecute(null));

                    var vm = new VAppAutoSelectionViewModel(project);
                    var row = vm.VAppAutoSelectionViewModelGrid.RowItems.Single();
                    Assert.Equal("風量 300m³/h\r\n静圧 90Pa", row.DesigningApplianceSpecStr);
                    Assert.Equal("風量 250m³/h\r\n静圧 80Pa", row.CurrentApplianceSpecStr);
                    vm.AutoSelection();
                    Assert.Equal("EF-40", row.NewApplianceSpec.Key);
                    Assert.Equal("風量 400m³/h\r\n静圧 100Pa", row.NewApplianceSpecStr);
                    vm.OkCommand.Execute(null);
                    Assert.Equal("EF-40", project.ApplianceContainer.AppInfos.Single(app => app.VSystemUid == system.Uid).Spec.Key);
                    Assert.False(VentilationCommands.VApplianceAutoSelection.CanExecute(null));

                    // 110 Pa: EF-40 reaches the volume but not the pressure; EF-60 meets both.
                    SetStaticPressure(110m);
                    vm = new VAppAutoSelectionViewModel(project);
                    vm.AutoSelection();
                    Assert.Equal("EF-60", vm.VAppAutoSelectionViewModelGrid.RowItems.Single().NewApplianceSpec.Key);
                    // 130 Pa: no model reaches it; the volume decides, so the smallest model meeting 300 m³/h stays.
                    SetStaticPressure(130m);
                    vm = new VAppAutoSelectionViewModel(project);
                    vm.AutoSelection();
                    Assert.Equal("EF-40", vm.VAppAutoSelectionViewModelGrid.RowItems.Single().NewApplianceSpec.Key);
                }
                finally
                {
                    Belnedex.Seacd.Model.Project.Current = null;
                }
            }
        }
    }
}
