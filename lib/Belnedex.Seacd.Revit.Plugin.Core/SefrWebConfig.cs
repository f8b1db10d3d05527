using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace Belnedex.Seacd.Revit.Plugin.Core
{
    /// <summary>
    /// The add-on's web addresses, kept as XML beside the add-on.
    /// </summary>
    public class SefrWebConfig
    {
        /// <summary>The address of the update history; {0}, {1} and {2} take the version's major, minor and build.</summary>
        public string UpdateHistoryUrlFormat { get; set; }

        /// <summary>The licence server the licence client asks.</summary>
        public string LicenseServerDir { get; set; }

        /// <summary>The settings in the file; null when it is missing or unreadable.</summary>
        public static SefrWebConfig Load(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    using (var stream = File.OpenRead(filePath))
                    {
                        return (SefrWebConfig)new XmlSerializer(typeof(SefrWebConfig)).Deserialize(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
            return null;
        }
    }
}
