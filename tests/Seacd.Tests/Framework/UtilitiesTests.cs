using System.Collections.Generic;
using Belnedex.Seacd.Model;
using Belnedex.Utilities;
using BelnedexFw.Common;
using Xunit;

namespace Seacd.Tests.Framework
{
    /// <summary>
    /// The text and number rules that the appliance lists, the reports, the file names and the
    /// CSV/TSV imports rest on.
    /// </summary>
    public class UtilitiesTests
    {
        [Fact]
        public void CompareNumberTo_SortsApplianceNumbersByTheirNumbers()
        {
            // As the appliance tables and the garari list sort: V-2 before V-10, a missing
            // number first, full-width digits read as numbers too.
            var numbers = new List<string> { "V-10", "EF-1", null, "V-2", "V-１１", "V-02", "" };

            numbers.Sort(TextTools.CompareNumberTo);

            Assert.Equal(new[] { null, "", "EF-1", "V-02", "V-2", "V-10", "V-１１" }, numbers);
        }

        [Fact]
        public void GetValidateFileName_ReplacesWhatAWindowsFileNameCannotHold()
        {
            // The project's default file name is made from the building's subject.
            Assert.Equal("A_B棟_1F_ 2_", TextTools.GetValidateFileName("A/B棟:1F* 2?"));
        }

        [Fact]
        public void RoundUp_RoundsAwayFromZero()
        {
            // The figure's paper size: an extent of 120.3 becomes 121, 11 stays 11.
            Assert.Equal(121, ConvertValue.RoundUp(120.3, 0));
            Assert.Equal(11, ConvertValue.RoundUp(1.1 * 10, 0));
            Assert.Equal(-1.3, ConvertValue.RoundUp(-1.21, 1), 10);
        }

        [Fact]
        public void GetMessage_FillsArgumentsAndLeavesAnUnfilledMessageAsItIs()
        {
            Assert.Equal("SeACD_forRevit操作マニュアル.pdf", StringUtilities.GetMessage(CommonParams.ファイル_forRevit操作マニュアル_ファイル名, "SeACD"));
            // A message built with an address can hold braces; with no argument it is not formatted.
            Assert.Equal("アドレス: http://localhost/{0}", StringUtilities.GetMessage("アドレス: http://localhost/{0}"));
        }

        [Fact]
        public void DisplayName_IsTheDisplayAttributesNameElseTheMemberName()
        {
            // The ventilation diagram labels a room with its ventilation type's display name.
            Assert.Equal("第1種", StringUtilities.DisplayName(ModelConstants.VentilationTypes.一種));
            Assert.Equal("A3", StringUtilities.DisplayName(ModelConstants.PaperSizeTypes.A3));
        }

        [Fact]
        public void Substring_CutsToTheLimitWithoutThrowingOnShortText()
        {
            // The duct comment keeps at most 20 characters.
            Assert.Equal("12345678901234567890", StringUtilities.Substring("1234567890123456789012345", 0, 20));
            Assert.Equal("短い", StringUtilities.Substring("短い", 0, 20));
        }
    }
}
