using System.IO;
using Belnedex.Seacd;
using Xunit;

namespace Seacd.Tests.Seacd.Start
{
    /// <summary>
    /// The command line the program starts with (Root.ResolutionCommandLine, called by App.OnStartup):
    /// the first argument says how to start, the second the link mode, and /ValidationCheck may stand anywhere.
    /// </summary>
    public class CommandLineTests
    {
        [Fact]
        public void FirstArgument_ChoosesNewOrOpenOrNothing()
        {
            string file = Path.GetTempFileName();
            try
            {
                Assert.Equal(Root.AppStartTypes.None, Root.ResolutionCommandLine(new string[0]).StartType);
                Assert.Equal(Root.AppStartTypes.新規作成, Root.ResolutionCommandLine(new[] { "/newAPP" }).StartType);

                var open = Root.ResolutionCommandLine(new[] { file });
                Assert.Equal(Root.AppStartTypes.開く, open.StartType);
                Assert.Equal(file, open.FilePath);

                // A file that is not there, or an unknown option, starts with no project.
                var missing = Root.ResolutionCommandLine(new[] { file + ".missing" });
                Assert.Equal(Root.AppStartTypes.None, missing.StartType);
                Assert.Null(missing.FilePath);
                Assert.Equal(Root.AppStartTypes.None, Root.ResolutionCommandLine(new[] { "/Open" }).StartType);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Theory]
        [InlineData(new[] { "/NewApp", "/datalink" }, true, false, false)]
        [InlineData(new[] { "/NewApp", "dmslink" }, true, true, false)]
        // An unknown first argument starts nothing, but the second is still read.
        [InlineData(new[] { "/Unknown", "DMSLink", "/ValidationCheck" }, true, true, true)]
        // The link options count only in second place.
        [InlineData(new[] { "/DataLink", "/NewApp", "DMSLink" }, false, false, false)]
        [InlineData(new[] { "/validationcheck" }, false, false, true)]
        public void LinkModesAreReadInSecondPlace_AndTheDataCheckAnywhere(string[] args, bool dataLink, bool bloop, bool validationCheck)
        {
            var param = Root.ResolutionCommandLine(args);

            Assert.Equal(dataLink, param.IsDataLinkMode);
            Assert.Equal(bloop, param.IsBloopMode);
            Assert.Equal(validationCheck, param.IsValidationCheck);
        }
    }
}
