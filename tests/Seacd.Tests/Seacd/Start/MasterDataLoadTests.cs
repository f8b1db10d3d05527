using System;
using System.IO;
using System.Linq;
using Belnedex.Seacd;
using Belnedex.Seacd.Model;
using Xunit;

namespace Seacd.Tests.Seacd.Start
{
    /// <summary>
    /// The master data read at start (MasterData.Load, as Root.LoadMasterData calls it, for a new user
    /// whose master folder is empty) from the shipped tables (embedded Excel resources) and the shipped
    /// equipment data, looked up through MasterData's own getters by edition.
    /// </summary>
    public class MasterDataLoadTests
    {
        [Fact]
        public void ShippedTablesGiveOutdoorConditionsAndLightingByEdition()
        {
            var previous = Root.Current;
            string dir = Path.Combine(Path.GetTempPath(), "seacd-master-" + Guid.NewGuid().ToString("N"));
            MasterData master;
            try
            {
                Root.Current = new Root();
                Root.Current.GeneralMasterDirPath = Path.Combine(dir, Root.GeneralMasterDirName);
                Root.Current.UserEqDataDirPath = Path.Combine(dir, Root.UserEqDataDirName);
                master = MasterData.Load(System.Drawing.Point.Empty, null);
            }
            finally
            {
                Root.Current = previous;
            }
            Assert.Equal(new[] { "見本空調" }, master.EqData.MakerContainer.Items.Select(m => m.Title).ToArray());

            // The R06 table is the workbook's second sheet, read from its fourth row on.
            var outdoor = MasterData.GetOutdoorConditionMasterContainer(master, ModelConstants.StabroNumbers.令和06年版);
            Assert.Equal(new[] { "札幌", "東京", "大阪" }, outdoor.Items.Select(i => i.Name).ToArray());
            var tokyo = outdoor.Items.Single(i => i.Name == "東京");
            Assert.Equal(2, tokyo.Number);
            Assert.True(tokyo.IsReadOnly);
            Assert.Equal(34.8m, tokyo.CoolingDailyMax.DB);
            Assert.Equal(34.4m, tokyo.Cooling14.DB);
            Assert.Equal(1.4m, tokyo.Heating.DB);
            // Each edition keeps its own rows (its own sheet and Uids).
            var tokyoR03 = MasterData.GetOutdoorConditionMasterContainer(master, ModelConstants.StabroNumbers.令和03年版).Items.Single(i => i.Number == 2);
            Assert.NotEqual(tokyo.Uid, tokyoR03.Uid);

            // Lighting: the two input modes come first, then the sheet's rows.
            var lighting = MasterData.GetRoomLightingMasterContainer(master, ModelConstants.StabroNumbers.令和06年版).Items;
            Assert.True(lighting[0].IsDirectInput);
            Assert.True(lighting[1].IsClacByPower);
            var office = lighting.Single(i => i.Name == "事務室");
            Assert.Equal(750m, office.StandardIllumination);
            // Columns C to G go to power slots 4, 5, 1, 2, 3.
            Assert.Equal(new decimal?[] { null, 20m, 22m, 25m, 10m, 8m }, office.StandardPowers.Take(6).ToArray());
        }
    }
}
