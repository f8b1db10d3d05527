using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Xunit;

namespace Seacd.Tests.Seacd.Support
{
    /// <summary>
    /// The update check and online support of the support menu (SupportCommands) are for licensed users only. The
    /// tests start behind the licence check, whose client refuses: no licence manager, or one that holds no licence.
    /// </summary>
    public class UpdateCheckCommandTests
    {
        [Fact]
        public void WithoutALicence_NoUpdateCheckOrOnlineSupportIsOffered()
        {
            Assert.False(Root.LicenseManager?.IsLicense ?? false);
            Assert.False(SupportCommands.UpdateCheck.CanExecute(null));
            Assert.False(SupportCommands.UpdateCheckStart.CanExecute(null));
            Assert.False(SupportCommands.OnlineSupport.CanExecute(null));
        }
    }
}
