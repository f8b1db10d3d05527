using System;
using System.IO;
using System.Linq;
using Belnedex.EqDataModel;
using Belnedex.Seacd;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Seacd.Tests.Seacd.Logic;
using Xunit;
using Cols = Belnedex.Seacd.ViewModel.UserVApplianceViewModel.UserApplianceGrid.UserCols;
using MultiCols = Belnedex.Seacd.ViewModel.UserAcMultiApplianceViewModel.UserApplianceGrid.UserCols;

namespace Seacd.Tests.Seacd.Support
{
    /// <summary>
    /// User appliances, added in the views that MasterDataCommands opens (the view models below): OK writes the
    /// user maker to UserMaster_info.json in the user equipment folder (Root.UserEqDataDirPath); read back as the
    /// master-data load reads it (MasterData.LoadUserData), it is the equipment data's user maker. The equipment
    /// data is the shipped sample catalogue (ShippedEqData); the user folder is a fresh one.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class UserApplianceTests : IDisposable
    {
        private readonly Root root = Root.Current;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "seacd-user-" + Guid.NewGuid().ToString("N"));
        private readonly ShippedEqData eqData = ShippedEqData.Use();

        public UserApplianceTests()
        {
            Root.Current = new Root { UserEqDataDirPath = dir };
        }

        public void Dispose()
        {
            foreach (var maker in UserMakers().ToList())
            {
                eqData.Data.MakerContainer.Items.Remove(maker);
            }
            eqData.Dispose();
            Belnedex.Seacd.Model.Project.Current = null;
            Root.Current = root;
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        private System.Collections.Generic.IEnumerable<ApplianceMaker> UserMakers() =>
            eqData.Data.MakerContainer.Items.Where(item => item.ViewOrder == 10000);

        /// <summary>Checks that OK wrote the file, and reads it as the master-data load does.</summary>
        private ApplianceMaker SavedAndLoaded()
        {
            Assert.True(File.Exists(Path.Combine(dir, ModelConstants.UserEqDataFileName)));
            var added = Assert.Single(UserMakers());
            MasterData.LoadUserData(eqData.Data);
            var loaded = Assert.Single(UserMakers());
            Assert.NotSame(added, loaded);
            Assert.Equal("ユーザー機器", loaded.Title);
            return loaded;
        }

        [Fact]
        public void AddedVentilationAppliance_IsSavedToTheUserFolderAndLoadedBack()
        {
            // From the menu: a catalogue and a type are added to the tree and a model typed into the grid.
            var view = new UserVApplianceViewModel();
            Assert.Equal("ユーザー機器", view.SelectedItem.Name);
            view.AddExecuted();
            Assert.Equal("換気機器", view.SelectedItem.Name);
            view.AddExecuted();
            view.SelectedItem.Name = "天井扇";
            view.SelectedEqCategoryCode = EqDataConstants.EqCategoryCodes.VAPP_00201_0020;
            view.ApplianceGrid.SetItemValue(0, (int)Cols.電源周波数, ApplianceSpec.GetPowerSupplyFrequencyKey(EqDataConstants.AppliancePowerSupplyFrequencys.Dual));
            view.ApplianceGrid.SetItemValue(0, (int)Cols.品名, "試験用天井扇");
            view.ApplianceGrid.SetItemValue(0, (int)Cols.風量_排気, 120m);

            view.OkCommand.Execute(null);

            var loaded = SavedAndLoaded();
            var catalog = Assert.Single(loaded.Catalogs);
            Assert.Equal("換気機器", catalog.EqTypeName);
            // The mark by which the view finds its own catalogues again after a restart.
            Assert.Equal("換気機器", catalog.Tag);
            Assert.Same(loaded, catalog.Maker);
            var entity = Assert.Single(loaded.Entities);
            Assert.Equal(catalog.EntityUid, entity.Uid);
            var group = Assert.Single(entity.ApplianceGroups);
            Assert.Equal(new object[] { "天井扇", EqDataConstants.EqCategoryCodes.VAPP_00201_0020, catalog.Uid }, new object[] { group.GroupName1, group.EqCategoryCode, group.CatalogUid });
            var spec = entity.ApplianceSpecs.Single(item => item.Key == Assert.Single(entity.ApplianceSpecGroups, link => link.GroupKey == group.Key).SpecKey);
            Assert.Equal("試験用天井扇", spec.GetStringValue(ApplianceSpecItemKeys.Model));
            Assert.Equal(120m, spec.GetDecimalNValue(ApplianceSpecItemKeys.ExhaustAirVolume));
            Assert.Equal(EqDataConstants.AppliancePowerSupplyFrequencys.Dual, spec.PowerSupplyFrequency);
            // A new exhaust type's models are classed by its category.
            Assert.Equal(ApplianceGroup.GetClassification(group.EqCategoryCode), spec.GetStringValue(ApplianceSpecItemKeys.Classification));
            var savedFigure = Assert.Single(entity.ApplianceFigures);
            Assert.Equal(new[] { group.Key, "換気扇.png", "換気扇.dxf" }, new[] { savedFigure.Key, savedFigure.ImageFileName, savedFigure.DxfFileNameV });
        }

        [Fact]
        public void SelectedPackagePair_IsSavedAsUserAppliance_AndThenCountsAsRegistered()
        {
            // A chosen package pair, as the air-conditioning selection hands it on: the 8.0 kW outdoor unit
            // and its indoor unit from the set combination.
            // An appliance finds its selection information in the current project.
            var project = new Belnedex.Seacd.Model.Project();
            Belnedex.Seacd.Model.Project.Current = project;
            var catalog = Assert.Single(Assert.Single(eqData.Data.MakerContainer.Items).Catalogs, c => c.AcApplianceExists);
            var outdoorInfo = ApplianceSelectionInfo.CreateItem(catalog, "PAC-OUT");
            var indoorInfo = ApplianceSelectionInfo.CreateItem(catalog, "PAC-IN");
            project.ApplianceContainer.SelectionInfos.Add(outdoorInfo);
            project.ApplianceContainer.SelectionInfos.Add(indoorInfo);
            var outdoor = new ApplianceInfo
            {
                SelectionInfo = outdoorInfo,
                Spec = catalog.Entity.ApplianceSpecs.Single(item => item.Key == "PO-80").DeepClone<ApplianceSpec>(),
                Count = 1,
            };
            var indoor = ApplianceSelectionLogic.GetPackageIndoorApplianceInfo(indoorInfo, outdoor.Spec, ModelConstants.PowerSupplyFrequencys.Value50Hz);
            Assert.True(UserEqTools.CheckAcPackageDuplication(eqData.Data, outdoor));
            // The sets to register: each indoor model of the type with its outdoor model (50/60 Hz ones).
            var sets = UserEqTools.GetAcPackageApplianceSpecs(eqData.Data, outdoor, indoor);
            Assert.Equal(new[] { "PO-45/PI-45", "PO-56/PI-56", "PO-80/PI-80" }, sets.Select(set => set.OutdoorSpec.Key + "/" + set.IndoorSpec.Key));

            var view = new UserAcPackageApplianceViewModel(outdoor, indoor, sets);
            view.OkCommand.Execute(null);

            var loaded = SavedAndLoaded();
            var userCatalog = Assert.Single(loaded.Catalogs);
            Assert.Equal(catalog.EqTypeName, userCatalog.EqTypeName);
            var entity = Assert.Single(loaded.Entities);
            Assert.Equal(new[] { "パッケージエアコン 室外機", "パッケージエアコン 天井4方向カセット形" }, entity.ApplianceGroups.Select(group => group.GetCombineGroupName(" ").Trim()));
            Assert.Equal(catalog.Entity.ApplianceGroups.Select(group => group.EqCategoryCode), entity.ApplianceGroups.Select(group => group.EqCategoryCode));
            // Each set: a copy of the outdoor and the indoor model under new keys, joined with the count.
            Assert.Equal(3, entity.AcSetCombinations.Count);
            var last = entity.AcSetCombinations.Last();
            var outdoorCopy = entity.ApplianceSpecs.Single(item => item.Key == last.SetSpecKey);
            var indoorCopy = entity.ApplianceSpecs.Single(item => item.Key == last.SpecKey);
            Assert.NotEqual("PO-80", outdoorCopy.Key);
            Assert.Equal(catalog.Entity.ApplianceSpecs.Single(item => item.Key == "PO-80").CoolingCapacity, outdoorCopy.CoolingCapacity);
            Assert.Equal(catalog.Entity.ApplianceSpecs.Single(item => item.Key == "PI-80").AcConfigurationType, indoorCopy.AcConfigurationType);
            Assert.Equal(1, last.Count);

            // The same outdoor unit is now refused as already registered.
            Assert.False(UserEqTools.CheckAcPackageDuplication(eqData.Data, outdoor));
        }
        [Fact]
        public void AddedMultiTypeOutdoorAndIndoorUnits_AreSavedInOneCatalogueAndLoadedBack()
        {
            // The two tabs of the view, as MasterDataCommands.ShowUserAcMultiApplianceDialogView sets them up.
            var view = new UserAcMultiViewModel();
            view.OutdoorVM = new UserAcMultiApplianceViewModel(view, true, null, null);
            view.IndoorVM = new UserAcMultiApplianceViewModel(view, false, null, null);
            Func<UserAcMultiApplianceViewModel, string, decimal, bool> addType = (tab, model, cooling) =>
            {
                tab.AddExecuted();
                string frequency = ApplianceSpec.GetPowerSupplyFrequencyKey(EqDataConstants.AppliancePowerSupplyFrequencys.Dual);
                return tab.ApplianceGrid.SetItemValue(0, (int)MultiCols.電源周波数, frequency)
                    && tab.ApplianceGrid.SetItemValue(0, (int)MultiCols.品名, model)
                    && tab.ApplianceGrid.SetItemValue(0, (int)MultiCols.能力_冷房, cooling);
            };
            // A catalogue added on the outdoor tab is there on the indoor tab too.
            view.OutdoorVM.AddExecuted();
            Assert.True(addType(view.OutdoorVM, "試験室外機", 22.4m));
            var indoorCatalogNode = Assert.Single(view.IndoorVM.UserTreeNodes[0].Children.Cast<UserTreeNode<UserAcMultiViewModel.UserApplianceSpec>>());
            Assert.Equal("マルチ型空調機器", indoorCatalogNode.Name);
            view.IndoorVM.SelectedItem = indoorCatalogNode;
            Assert.True(addType(view.IndoorVM, "試験室内機", 2.8m));

            view.OkCommand.Execute(null);

            var loaded = SavedAndLoaded();
            var catalog = Assert.Single(loaded.Catalogs);
            Assert.Equal("マルチ型空調機器", catalog.EqTypeName);
            var entity = Assert.Single(loaded.Entities);
            Assert.Equal(new[] { EqDataConstants.EqCategoryCodes.マルチエアコン_EHP室外機, EqDataConstants.EqCategoryCodes.天井4方向カセット形 },
                entity.ApplianceGroups.Select(group => group.EqCategoryCode).ToArray());
            Assert.All(entity.ApplianceGroups, group => Assert.Equal(catalog.Uid, group.CatalogUid));
            var models = entity.ApplianceGroups.Select(group => entity.ApplianceSpecs.Single(spec => spec.Key == entity.ApplianceSpecGroups.Single(link => link.GroupKey == group.Key).SpecKey));
            Assert.Equal(new[] { "試験室外機/22.4", "試験室内機/2.8" },
                models.Select(spec => spec.GetStringValue(ApplianceSpecItemKeys.Model) + "/" + spec.GetStringValue(ApplianceSpecItemKeys.PerformanceCoolingHeatCapacity)));
        }
    }
}
