// Stand-in for the USB / licence-ID licence client (Belnedex.LicenseObjects): no licence is ever found.
using System;

namespace Belnedex.LicenseObjects
{
    /// <summary>Kind of classic licence looked for.</summary>
    public enum LicenseModes
    {
        USB,
        ProductId,
    }

    /// <summary>State of a classic licence.</summary>
    public enum LicenseStatus
    {
        Valid,
        NotFound,
        ServiceUnavailable,
    }

    /// <summary>What GetLicenseState reports.</summary>
    public class LicenseState
    {
        public LicenseStatus Status { get; internal set; }
        public bool LimitNothing { get; internal set; }
        public DateTime StartDate { get; internal set; }
        public DateTime EndDate { get; internal set; }
    }

    /// <summary>
    /// A classic licence (USB key or licence ID). This stand-in finds none: it is never valid
    /// and has no period.
    /// </summary>
    public class License : IDisposable
    {
        public License(string companyName, string programName, string version, string licenseKeyName, string installFolderValueName,
            int productId, string productKeyFirstBlockName, LicenseModes mode)
        {
        }

        /// <summary>No product is licensed.</summary>
        public int ProductID => 0;

        public bool IsLicense()
        {
            return false;
        }

        public LicenseState GetLicenseState()
        {
            return new LicenseState { Status = LicenseStatus.NotFound };
        }

        public string GetLicenseMessage()
        {
            return "ライセンスが見つかりません。";
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The dialog in which a licence ID is entered. The stand-in shows nothing and nothing is
    /// entered.
    /// </summary>
    public class LicenseWizard
    {
        public LicenseWizard(License license)
        {
        }

        public string Text { get; set; } = "ライセンス認証";

        /// <summary>Returns at once: nothing was entered.</summary>
        public bool ShowDialog()
        {
            return false;
        }
    }
}
