using System.Linq;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Seacd.Tests.Seacd.Project;
using Xunit;
using Hz = Belnedex.Seacd.Model.ModelConstants.PowerSupplyFrequencys;

namespace Seacd.Tests.Seacd.Logic
{
    /// <summary>
    /// The automatic choice of a package air conditioner from the shipped maker catalogue, as
    /// ApplianceSelectionLogic.GetPackageApplianceInfoList makes it for a zone's indoor-unit selection:
    /// the candidates are the outdoor set models the catalogue combines with the indoor group (for the
    /// building's power frequency), the smallest whose capacities meet the need is taken (the largest
    /// when none does), and the indoor unit and its count come from the set combination.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class ApplianceSelectionTests
    {
        private static ApplianceSpec Choose(ApplianceSelectionInfo indoor, Hz frequency, decimal cooling, decimal heating)
        {
            var specs = ApplianceSelectionLogic.GetApplianceSpecs(indoor.MakerCatalog, indoor.Group, frequency);
            return ApplianceSelectionLogic.GetOptimalAppliance(specs, new AcCapacity { Cooling = cooling, Heating = heating }, 1);
        }

        [Fact]
        public void PackageUnitIsChosenFromTheShippedCatalogue()
        {
            using (var eqData = ShippedEqData.Use())
            {
                Assert.Equal(MasterData.SupportEqDataFormatVersion, eqData.Data.EqDataInfo.ToFormatVersion());
                var maker = Assert.Single(MasterData.Current.ApplianceMakerContainer.Items);
                var catalog = Assert.Single(maker.Catalogs, c => c.AcApplianceExists);
                var indoor = ApplianceSelectionInfo.CreateItem(catalog, "PAC-IN");
                Assert.Same(catalog, indoor.MakerCatalog);
                Assert.Equal(EqDataConstants.EqCategoryCodes.天井4方向カセット形, indoor.Group.EqCategoryCode);

                // The indoor group's candidates are the set models (the 60 Hz-only one only at 60 Hz).
                var specs = ApplianceSelectionLogic.GetApplianceSpecs(indoor.MakerCatalog, indoor.Group, Hz.Value50Hz);
                Assert.Equal(new[] { "PO-45", "PO-56", "PO-80", "PO-140" }, specs.Select(s => s.Key));

                // 5.6/6.3 meets the cooling need but not the heating one: 8.0/9.0.
                Assert.Equal("PO-80", Choose(indoor, Hz.Value50Hz, 5.0m, 7.0m).Key);
                Assert.Equal("PO-140", Choose(indoor, Hz.Value50Hz, 10.0m, 11.0m).Key);
                var outdoor = Choose(indoor, Hz.Value60Hz, 10.0m, 11.0m);
                Assert.Equal("PO-112", outdoor.Key);
                // No model is enough: the largest.
                Assert.Equal("PO-140", Choose(indoor, Hz.Value50Hz, 100m, 100m).Key);

                // The indoor unit of the chosen set: two 5.6 kW cassettes.
                var indoorUnit = ApplianceSelectionLogic.GetPackageIndoorApplianceInfo(indoor, outdoor, Hz.Value60Hz);
                Assert.Equal("PI-56", indoorUnit.Spec.Key);
                Assert.Equal(2m, indoorUnit.Count);
                Assert.Equal(EqDataConstants.AcConfigurationTypes.室内機, indoorUnit.Spec.AcConfigurationType);
                // The set's capacities stay with the outdoor unit.
                Assert.Null(indoorUnit.Spec.CoolingCapacity);
                Assert.Null(indoorUnit.Spec.HeatingCapacity);
            }
        }

        [Fact]
        public void CoolingOnlyModelMeetsAnyHeatingNeed()
        {
            ApplianceSpecItemCollection.LoadDataCurrent();
            var specs = new[]
            {
                new ApplianceSpec { Key = "S", CoolingCapacity = 10m, HeatingCapacity = 12m },
                new ApplianceSpec { Key = "C", CoolingCapacity = 13m },
            };
            // 2 units of 10 cool too little; 2 of the cooling-only 13 are enough whatever the heating need.
            Assert.Equal("C", ApplianceSelectionLogic.GetOptimalAppliance(specs, new AcCapacity { Cooling = 25m, Heating = 90m }, 2).Key);
        }
    }
}
