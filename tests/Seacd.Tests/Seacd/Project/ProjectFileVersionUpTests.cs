using System;
using System.IO;
using System.Linq;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Seacd.Tests.Seacd.Logic;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Project
{
    /// <summary>
    /// An old-format project brought to the current format (ProjectFileVersionUp.ConvertV2, which
    /// opening a file runs after reading it): every step above the file's version runs once, in order.
    /// A first-generation file (ConvertV1, which the import of old-version files runs after reading it)
    /// is brought up against the maker catalogue.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class ProjectFileVersionUpTests
    {
        [Fact]
        public void ConvertV2_BringsA2000FileToTheWriteVersion()
        {
            ShippedMasterData.Use();
            var project = new Belnedex.Seacd.Model.Project();
            project.Information.DataID = Belnedex.Seacd.Model.Project.DataID;
            project.Information.FormatVersion = Belnedex.Seacd.Model.Project.Version2_0_0_0;
            project.BuildingInfo.AcUnitSelectionCriteria = ModelConstants.AcUnitSelectionCriterias.None;
            // A ventilation system as a 2.0.0.0 file holds it: duct friction and the total airflow, which later formats no longer use.
            var vSystem = EntityBase.DeserializeJsonString<VSystem>(
                "{\"Uid\":\"" + Guid.NewGuid() + "\",\"Name\":\"SA-1\",\"DuctFriction\":120,\"AirVolume\":500}");
            project.VContainer.Systems.Add(vSystem);
            Belnedex.Seacd.Model.Project.Current = null;

            Assert.True(ProjectFileVersionUp.ConvertV2(project));

            Assert.Equal(Belnedex.Seacd.Model.Project.WriteVersion, project.Information.FormatVersion);
            // 2.0.1.0: the duct friction becomes the directly input static pressure.
            Assert.Equal(120m, vSystem.DesigningStaticPressure);
            Assert.True(vSystem.IsDesigningStaticPressureInput);
            // 2.0.4.0: without an appliance one unit takes the whole airflow, as supply and as exhaust.
            Assert.Equal(1m, vSystem.Count);
            Assert.True(vSystem.IsSupplyAirVolumeInput);
            Assert.Equal(500m, vSystem.SupplyAirVolume);
            Assert.True(vSystem.IsExhaustAirVolumeInput);
            Assert.Equal(500m, vSystem.ExhaustAirVolume);
            // 2.0.570.0: the selection criterion defaults to the design standard.
            Assert.Equal(ModelConstants.AcUnitSelectionCriterias.建築設備設計基準, project.BuildingInfo.AcUnitSelectionCriteria);
            // The project being converted is current only while it is converted.
            Assert.Null(Belnedex.Seacd.Model.Project.Current);

            // A file already in the current format is left alone.
            project.BuildingInfo.AcUnitSelectionCriteria = ModelConstants.AcUnitSelectionCriterias.None;
            Assert.False(ProjectFileVersionUp.ConvertV2(project));
            Assert.Equal(ModelConstants.AcUnitSelectionCriterias.None, project.BuildingInfo.AcUnitSelectionCriteria);
        }

        [Fact]
        public void ConvertV1_PutsA1000FileOnTheShippedCatalogue()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + Belnedex.Seacd.Model.Project.ExtensionName);
            using (ShippedEqData.Use())
            {
                try
                {
                    var maker = MasterData.Current.ApplianceMakerContainer.Items.Single();
                    var catalog = maker.Catalogs.Single(c => c.AcApplianceExists);
                    // A 1.0.0.0 file: its selections name the maker and the group but no catalogue, and
                    // its package outdoor unit is of a group that the catalogue does not combine with the indoor group.
                    var old = new Belnedex.Seacd.Model.Project();
                    old.Information.DataID = Belnedex.Seacd.Model.Project.DataID;
                    old.Information.FormatVersion = Belnedex.Seacd.Model.Project.Version1_0_0_0;
                    Belnedex.Seacd.Model.Project.Current = old;
                    old.FloorContainer.Items.Add(Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階));
                    var indoor = new ApplianceSelectionInfo { MakerUid = maker.Uid, Group = new ApplianceGroup { Key = "PAC-IN", CategoryCode = EqDataConstants.ApplianceCategoryCodes.パッケージエアコン_室内機 } };
                    var outdoor = new ApplianceSelectionInfo { MakerUid = maker.Uid, Group = new ApplianceGroup { Key = "PAC-OUT-OLD", CategoryCode = EqDataConstants.ApplianceCategoryCodes.パッケージエアコン_室外機 } };
                    var outdoorUnit = new ApplianceInfo { SelectionInfoUid = outdoor.Uid, Spec = new ApplianceSpec { Key = "PO-80" }, Count = 1m };
                    var system = new AcSystem { OutdoorSelectionInfoUid = outdoor.Uid };
                    system.OutdoorApplianceInfoUids.Add(outdoorUnit.Uid);
                    var roomApp = new RoomAppliance { AcSystemUid = system.Uid };
                    roomApp.Infos.Add(new RoomApplianceInfo { SelectionInfoUid = indoor.Uid });
                    old.ApplianceContainer.SelectionInfos.Add(indoor);
                    old.ApplianceContainer.SelectionInfos.Add(outdoor);
                    old.ApplianceContainer.AppInfos.Add(outdoorUnit);
                    // 1.x files keep the room appliances in a list later versions no longer make.
                    typeof(ApplianceContainer).GetProperty("RoomApps").SetValue(old.ApplianceContainer, new DoRecordUidList<RoomAppliance> { roomApp });
                    old.AcContainer.Systems.Add(system);
                    old.SaveFile(path);
                    Belnedex.Seacd.Model.Project.Current = null;

                    var project = EntityBase.LoadFile<Belnedex.Seacd.Model.Project>(path);
                    Assert.True(ProjectFileVersionUp.ConvertV1(project));

                    Assert.Equal(Belnedex.Seacd.Model.Project.Version1_0_14_0, project.Information.FormatVersion);
                    // 1.0.1.0 finds the indoor group in the latest catalogue; 1.0.3.0 takes the catalogue's names.
                    var selections = project.ApplianceContainer.SelectionInfos;
                    var indoorGroup = selections[indoor.Uid];
                    Assert.Equal(catalog.Uid, indoorGroup.Group.CatalogUid);
                    Assert.Same(catalog, indoorGroup.MakerCatalog);
                    Assert.Equal(("PAC", "パッケージエアコン", "2024年4月"), (indoorGroup.CatalogEqTypeKey, indoorGroup.CatalogEqTypeName, indoorGroup.CatalogIssuedDate));
                    // 1.0.4.0: the outdoor unit is dropped, and the system takes the outdoor group the catalogue combines.
                    var converted = project.AcContainer.Systems[system.Uid];
                    Assert.Empty(converted.OutdoorApplianceInfoUids);
                    Assert.False(project.ApplianceContainer.AppInfos.Contains(outdoorUnit.Uid));
                    Assert.Equal("PAC-OUT", selections[converted.OutdoorSelectionInfoUid].Group.Key);
                    Assert.Equal(EqDataConstants.EqCategoryCodes.パッケージエアコン_室外機, selections[converted.OutdoorSelectionInfoUid].Group.EqCategoryCode);
                    Assert.True(converted.IsApplianceSelection);
#pragma warning disable CS0618 // RoomApps: read by the 1.x steps only
                    Assert.True(project.ApplianceContainer.RoomApps[roomApp.Uid].IsAcApplianceSelection);
#pragma warning restore CS0618
                }
                finally
                {
                    Belnedex.Seacd.Model.Project.Current = null;
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void ConvertV1_TakesASystemWithoutOutdoorUnitAndAFanWithoutSystem()
        {
            using (ShippedEqData.Use())
            {
                var maker = MasterData.Current.ApplianceMakerContainer.Items.Single();
                // A 1.0.0.0 project: a system with its indoor unit but no outdoor unit yet, and a
                // room's exhaust fan that no ventilation system takes.
                var old = new Belnedex.Seacd.Model.Project();
                old.Information.DataID = Belnedex.Seacd.Model.Project.DataID;
                old.Information.FormatVersion = Belnedex.Seacd.Model.Project.Version1_0_0_0;
                Belnedex.Seacd.Model.Project.Current = old;
                old.FloorContainer.Items.Add(Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階));
                var indoor = new ApplianceSelectionInfo { MakerUid = maker.Uid, Group = new ApplianceGroup { Key = "PAC-IN", CategoryCode = EqDataConstants.ApplianceCategoryCodes.パッケージエアコン_室内機 } };
                var fan = new ApplianceSelectionInfo { Group = new ApplianceGroup { Key = "EF", CategoryCode = EqDataConstants.ApplianceCategoryCodes.排気ファン_20 } };
                var fanUnit = new ApplianceInfo { SelectionInfoUid = fan.Uid, Spec = new ApplianceSpec { Key = "EF-25" }, Count = 1m };
                var system = new AcSystem();
                var roomApp = new RoomAppliance { AcSystemUid = system.Uid };
                roomApp.Infos.Add(new RoomApplianceInfo { SelectionInfoUid = indoor.Uid });
                roomApp.Infos.Add(new RoomApplianceInfo { SelectionInfoUid = fan.Uid, ApplianceInfoUid = fanUnit.Uid });
                old.ApplianceContainer.SelectionInfos.Add(indoor);
                old.ApplianceContainer.SelectionInfos.Add(fan);
                old.ApplianceContainer.AppInfos.Add(fanUnit);
                typeof(ApplianceContainer).GetProperty("RoomApps").SetValue(old.ApplianceContainer, new DoRecordUidList<RoomAppliance> { roomApp });
                old.AcContainer.Systems.Add(system);
                Belnedex.Seacd.Model.Project.Current = null;

                Assert.True(ProjectFileVersionUp.ConvertV1(old));

                Assert.Equal(Belnedex.Seacd.Model.Project.Version1_0_14_0, old.Information.FormatVersion);
                Assert.Equal("PAC-OUT", old.ApplianceContainer.SelectionInfos[system.OutdoorSelectionInfoUid].Group.Key);
            }
        }
    }
}
