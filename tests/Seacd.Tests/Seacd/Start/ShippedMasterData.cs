using System;
using System.IO;
using System.Reflection;
using Belnedex.Seacd.Model;

namespace Seacd.Tests.Seacd.Start
{
    /// <summary>
    /// MasterData.Current assembled the way MasterData.Load assembles it (cases 0 to 2, 5, 6, 8 and 9 of its
    /// parallel load), through the containers' own loaders and the shipped tables, for the tests that
    /// need master data (MasterDataLoadTests runs MasterData.Load itself). The user settings and user
    /// master folder are empty temporary ones, so only the shipped rows are read. Equipment data is
    /// added by ShippedEqData where a test needs it; cases 3 and 4 (the sol-air temperature tables)
    /// are not needed here.
    /// </summary>
    public static class ShippedMasterData
    {
        private static readonly object gate = new object();
        private static MasterData loaded;

        public static MasterData Use()
        {
            lock (gate)
            {
                if (loaded == null)
                {
                    string dir = Path.Combine(Path.GetTempPath(), "seacd-master-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(dir);
                    var master = new MasterData() { IsSaved = true };
                    foreach (var edition in new[] { ModelConstants.StabroNumbers.令和06年版, ModelConstants.StabroNumbers.令和03年版 })
                    {
                        string suffix = edition == ModelConstants.StabroNumbers.令和06年版 ? "R06" : "R03";
                        Set(master, "outdoorConditionMasterContainer" + suffix, OutdoorConditionMasterContainer.LoadData(dir, edition));
                        Set(master, "indoorConditionMasterContainer" + suffix, IndoorConditionMasterContainer.LoadData(dir, edition));
                        Set(master, "roomLightingMasterContainer" + suffix, RoomLightingMasterContainer.LoadData(edition));
                        Set(master, "roomOtherInnerHeatMasterContainer" + suffix, RoomOtherInnerHeatMasterContainer.LoadData(edition));
                    }
                    Set(master, "RoomHumanMasterContainer", RoomHumanMasterContainer.LoadData());
                    var tableCustoms = new ApplianceTableCustomContainer();
                    tableCustoms.LoadData(dir);
                    Set(master, "ApplianceTableCustomContainer", tableCustoms);
                    master.VDuctResistanceMaster = VDuctResistanceMaster.LoadData(VDuctResistanceMaster.GetFilePath(dir));
                    master.RoomGroupContainerR06 = RoomGroupContainer.LoadData(RoomGroupContainer.GetFilePath(dir, ModelConstants.StabroNumbers.令和06年版));
                    master.RoomGroupContainerR03 = RoomGroupContainer.LoadData(RoomGroupContainer.GetFilePath(dir, ModelConstants.StabroNumbers.令和03年版));
                    loaded = master;
                }
                // Root.Initialize reads the user settings before the master data; a new user has none.
                // Set on every use: a test may have cleared them.
                AppConfig.Current = AppConfig.LoadFile("Belnedex.Seacd.2.Config.", 10000, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json"));
                MasterData.Current = loaded;
                return loaded;
            }
        }

        private static void Set(MasterData master, string name, object value)
        {
            var field = typeof(MasterData).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            if (field != null)
            {
                field.SetValue(master, value);
            }
            else
            {
                typeof(MasterData).GetProperty(name).SetValue(master, value);
            }
        }
    }
}
