/*
 * Gives the update window the current and offered data sets, plus display text describing the
 * change, built from their update dates.
 */
using System;

namespace Belnedex.EqDataModel
{
    internal class EqDataUpdateViewModel
    {
        public EqDataInfo CurrentInfo { get; set; }

        public EqDataReleaseInfo ReleaseInfo { get; set; }

        public Uri ReleaseNoteUri { get; set; }

        /// <summary>
        /// The current date appears only when it parses. The release date appears whenever a
        /// release exists, even if it fell back to MinValue. With a current date the text reads
        /// current → release, or current → a fixed latest label when there is no release. Without a
        /// current date it shows the release alone, or just the latest label. The format pattern
        /// writes the month and day without zero padding.
        /// </summary>
        public string UpdateDataVersion
        {
            get
            {
                string currentVersion = null;
                string releaseVersion = null;

                if (CurrentInfo != null && CurrentInfo.ToUpdateDateTime() != DateTime.MinValue)
                {
                    currentVersion = CurrentInfo.ToUpdateDateTime().ToString("yyyy年M月d日版");
                }

                if (ReleaseInfo != null)
                {
                    releaseVersion = ReleaseInfo.ToUpdateDateTime().ToString("yyyy年M月d日版");
                }

                if (!string.IsNullOrEmpty(currentVersion))
                {
                    if (!string.IsNullOrEmpty(releaseVersion))
                    {
                        return currentVersion + " → " + releaseVersion;
                    }
                    else
                    {
                        return currentVersion + " → 最新";
                    }
                }
                else if (!string.IsNullOrEmpty(releaseVersion))
                {
                    return releaseVersion;
                }
                else
                {
                    return "最新";
                }
            }
        }
    }
}
