using System.Collections.Generic;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Xunit;

namespace Seacd.Tests.Seacd.Logic
{
    /// <summary>
    /// The automatic choice of an air-conditioning unit from a catalogue's models
    /// (ApplianceSelectionLogic.GetOptimalAppliance): the smallest model whose capacities, times
    /// the unit count, meet the cooling and heating need; the largest when none does.
    /// </summary>
    public class ApplianceSelectionTests
    {
        private static ApplianceSpec Spec(string key, decimal cooling, decimal? heating)
        {
            return new ApplianceSpec { Key = key, CoolingCapacity = cooling, HeatingCapacity = heating };
        }

        [Fact]
        public void SmallestModelMeetingTheNeed_IsChosen_LargestWhenNoneMeetsIt()
        {
            // The shipped spec items (another test may have left its own sheet as Current).
            ApplianceSpecItemCollection.LoadDataCurrent();
            var specs = new List<ApplianceSpec>
            {
                Spec("L", 20m, 22m),
                Spec("S", 10m, 12m),
                Spec("M", 14m, 16m),
            };

            // 2 units: 10/12 gives 20/24 (too little cooling), 14/16 gives 28/32 >= 25/28
            var need = new AcCapacity { Cooling = 25m, Heating = 28m };
            Assert.Equal("M", ApplianceSelectionLogic.GetOptimalAppliance(specs, need, 2).Key);

            // heating decides: 14/16 x 2 = 32 < 40, 20/22 x 2 = 44
            need = new AcCapacity { Cooling = 25m, Heating = 40m };
            Assert.Equal("L", ApplianceSelectionLogic.GetOptimalAppliance(specs, need, 2).Key);

            // no model is enough: the largest
            need = new AcCapacity { Cooling = 100m, Heating = 100m };
            Assert.Equal("L", ApplianceSelectionLogic.GetOptimalAppliance(specs, need, 2).Key);

            // a cooling-only model meets any heating need
            specs.Add(Spec("C", 13m, null));
            need = new AcCapacity { Cooling = 25m, Heating = 90m };
            Assert.Equal("C", ApplianceSelectionLogic.GetOptimalAppliance(specs, need, 2).Key);
        }
    }
}
