/*
 * Each case writes a data folder holding only a current-data info file, loads the shipped data
 * over it, and tells which data won by the result's info and maker list: one maker means the
 * shipped data was installed, and none means the written info stayed, since it brings no makers.
 */
using System;
using System.IO;
using Belnedex.EqDataModel;
using Seacd.Tests.Seacd.Logic;
using Xunit;

namespace Seacd.Tests.EqDataModel
{
    /// <summary>
    /// The install of the shipped equipment data at start (EqData.Load, EqDataUpdater.CurrentUpdate): the
    /// EqData.zip next to the program replaces the data folder's current data when that is older or of
    /// another format, and leaves newer data alone.
    /// </summary>
    public class EqDataInstallTests
    {
        /// <summary>
        /// Fails the test on any load error, so each case below checks only which data was kept.
        /// </summary>
        private static EqData LoadOver(string dir, string formatVersion, string updateDateTime)
        {
            string current = Path.Combine(dir, EqDataConstants.EqDataCurrentDirName);
            Directory.CreateDirectory(current);
            new EqDataInfo { FormatVersion = formatVersion, UpdateDateTime = updateDateTime }.SaveJsonFile(Path.Combine(current, EqDataConstants.EqDataInfoFileName));
            string error;
            var data = ShippedEqData.Load(dir, out error);
            Assert.Null(error);
            return data;
        }

        [Fact]
        public void ShippedDataReplacesOlderOrOtherFormatData_NotNewer()
        {
            string dir = Path.Combine(Path.GetTempPath(), "seacd-eqinstall-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Same format and an older date: the shipped data, dated 2024/04/01, replaces it.
                var older = LoadOver(Path.Combine(dir, "older"), "2.0.0.0", "2020/01/01 00:00:00");
                Assert.Equal("2024/04/01 00:00:00", older.EqDataInfo.UpdateDateTime);
                Assert.Single(older.MakerContainer.Items);

                var otherFormat = LoadOver(Path.Combine(dir, "format"), "1.0.0.0", "2030/01/01 00:00:00");
                Assert.Equal("2.0.0.0", otherFormat.EqDataInfo.FormatVersion);
                Assert.Single(otherFormat.MakerContainer.Items);

                // Same format and a later date than the shipped data's: the written info is kept
                // and no makers are installed.
                var newer = LoadOver(Path.Combine(dir, "newer"), "2.0.0.0", "2030/01/01 00:00:00");
                Assert.Equal("2030/01/01 00:00:00", newer.EqDataInfo.UpdateDateTime);
                Assert.Empty(newer.MakerContainer.Items);
            }
            finally
            {
                // Removes all three case folders at once, even when an assertion above has failed.
                Directory.Delete(dir, true);
            }
        }
    }
}
