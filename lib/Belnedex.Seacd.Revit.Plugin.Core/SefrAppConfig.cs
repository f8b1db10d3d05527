using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace Belnedex.Seacd.Revit.Plugin.Core
{
    /// <summary>
    /// The add-on's user settings, kept as XML in the user's settings folder.
    /// </summary>
    public class SefrAppConfig
    {
        /// <summary>The folder of the generic families (it must end in 4_機械設備\機械設備).</summary>
        public string RugGenericFamilyDirectoryPath { get; set; } = "";

        [XmlIgnore]
        public string FilePath { get; private set; }

        /// <summary>The settings in the file; the defaults when it is missing or unreadable.</summary>
        public static SefrAppConfig Load(string filePath)
        {
            SefrAppConfig config = null;
            try
            {
                if (File.Exists(filePath))
                {
                    using (var stream = File.OpenRead(filePath))
                    {
                        config = (SefrAppConfig)new XmlSerializer(typeof(SefrAppConfig)).Deserialize(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
            config = config ?? new SefrAppConfig();
            config.RugGenericFamilyDirectoryPath = config.RugGenericFamilyDirectoryPath ?? "";
            config.FilePath = filePath;
            return config;
        }

        /// <summary>Writes the settings back to their file.</summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var stream = File.Create(FilePath))
            {
                new XmlSerializer(typeof(SefrAppConfig)).Serialize(stream, this);
            }
        }
    }
}
