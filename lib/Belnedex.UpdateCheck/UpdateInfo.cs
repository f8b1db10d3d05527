using System;

namespace Belnedex.UpdateCheck
{
    /// <summary>
    /// A newer version of a product, as the update information file gives it.
    /// </summary>
    public class UpdateInfo
    {
        public Version LatestVersion { get; set; }

        /// <summary>Address of the text that tells what the update changes.</summary>
        public string UpdateTextUrl { get; set; }

        /// <summary>Address of the update's download.</summary>
        public string UpdateFileUrl { get; set; }
    }
}
