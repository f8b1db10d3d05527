using System;
using System.Drawing;
using System.IO;
using Belnedex.EqDataModel;
using Belnedex.Seacd;
using Belnedex.Seacd.Model;
using Seacd.Tests.Seacd.Start;

namespace Seacd.Tests.Seacd.Logic
{
    /// <summary>
    /// The equipment data as MasterData.Load reads it: EqData.Load installs the shipped EqData\EqData.zip
    /// found next to the program (Root.InstallEqDataDirPath) into a data folder (a temporary one here, in
    /// place of Root.EqDataDirPath) and reads its makers. Use puts it on the shipped master data
    /// (ShippedMasterData) as MasterData.Current; disposing the result takes it off again.
    /// </summary>
    public sealed class ShippedEqData : IDisposable
    {
        private static readonly object gate = new object();
        private static EqData loaded;

        private static readonly string DataDirPath = Path.Combine(Path.GetTempPath(), "seacd-eqdata-" + Guid.NewGuid().ToString("N"));

        public EqData Data { get; private set; }

        public static ShippedEqData Use()
        {
            lock (gate)
            {
                if (loaded == null)
                {
                    string error;
                    loaded = Load(DataDirPath, out error);
                    if (error != null)
                    {
                        throw new InvalidDataException(error);
                    }
                }
                SetEqData(ShippedMasterData.Use(), loaded);
                return new ShippedEqData { Data = loaded };
            }
        }

        /// <summary>EqData.Load as MasterData.Load calls it, into the given data folder.</summary>
        public static EqData Load(string dataDirPath, out string error)
        {
            return EqData.Load(MasterData.SupportEqDataFormatVersion, Root.InstallEqDataDirPath, dataDirPath,
                new Uri(Root.WebConfig.EqDataReleaseUrl), new Uri(Root.WebConfig.EqDataReleaseInfosFileUrl),
                new Uri(Root.WebConfig.EqDataReleaseNoteUrl), Point.Empty, null, out error);
        }

        public void Dispose()
        {
            SetEqData(MasterData.Current, null);
        }

        private static void SetEqData(MasterData master, EqData data)
        {
            typeof(MasterData).GetProperty(nameof(MasterData.EqData)).SetValue(master, data);
        }
    }
}
