using System;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Project
{
    /// <summary>
    /// An old-format project brought to the current format (ProjectFileVersionUp.ConvertV2, which
    /// opening a file runs after reading it): every step above the file's version runs once, in order.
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
    }
}
