using System;
using System.IO;
using System.Linq;
using Belnedex.EqDataModel;
using Belnedex.Seacd;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Seacd.Tests.Seacd.Logic;
using Xunit;
using Cols = Belnedex.Seacd.ViewModel.UserVApplianceViewModel.UserApplianceGrid.UserCols;

namespace Seacd.Tests.Seacd.Support
{
    /// <summary>
    /// A user ventilation appliance, added in the view that MasterDataCommands.UserVApplianceView opens
    /// (UserVApplianceViewModel): a catalogue and a type are added to the tree, a model typed into the grid, and
    /// OK writes the user maker to UserMaster_info.json in the user equipment folder (Root.UserEqDataDirPath).
    /// Read back as the master-data load reads it (MasterData.LoadUserData), it is the user maker of the equipment data.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class UserApplianceTests
    {
        /// <summary>The catalogue's figure of a ventilation fan, the default figure of a new type.</summary>
        private sealed class FanFigure : ApplianceFigureEntity
        {
            public FanFigure(string figureDirPath) : base(figureDirPath)
            {
                Key = "FAN";
                ImageFileName = "換気扇.png";
                DxfFileNameV = "換気扇.dxf";
            }
        }

        [Fact]
        public void AddedVentilationAppliance_IsSavedToTheUserFolderAndLoadedBack()
        {
            var root = Root.Current;
            string dir = Path.Combine(Path.GetTempPath(), "seacd-user-" + Guid.NewGuid().ToString("N"));
            using (var eqData = ShippedEqData.Use())
            {
                var figures = eqData.Data.FigureEntityContainer.Items;
                var figure = new FanFigure(eqData.Data.MakerContainer.FigureDirPath);
                figures.Add(figure);
                try
                {
                    Root.Current = new Root { UserEqDataDirPath = dir };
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

                    Assert.True(File.Exists(Path.Combine(dir, ModelConstants.UserEqDataFileName)));
                    var added = MasterData.Current.EqData.MakerContainer.Items.Single(item => item.ViewOrder == 10000);
                    MasterData.LoadUserData(MasterData.Current.EqData);
                    var loaded = MasterData.Current.EqData.MakerContainer.Items.Single(item => item.ViewOrder == 10000);
                    Assert.NotSame(added, loaded);
                    Assert.Equal("ユーザー機器", loaded.Title);

                    // One catalogue with one type, its model and its figure.
                    var catalog = Assert.Single(loaded.Catalogs);
                    Assert.Equal("換気機器", catalog.EqTypeName);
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
                finally
                {
                    foreach (var maker in MasterData.Current.EqData.MakerContainer.Items.Where(item => item.ViewOrder == 10000).ToList())
                    {
                        MasterData.Current.EqData.MakerContainer.Items.Remove(maker);
                    }
                    figures.Remove(figure);
                    Root.Current = root;
                    if (Directory.Exists(dir))
                    {
                        Directory.Delete(dir, true);
                    }
                }
            }
        }
    }
}
