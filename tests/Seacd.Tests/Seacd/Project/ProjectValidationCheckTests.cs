using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Project
{
    /// <summary>
    /// The data check (/ValidationCheck) with the shipped rules (Resource/Excel/ValidationCheck.xlsx):
    /// a new project passes, and planted errors are named by their path in the project.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class ProjectValidationCheckTests
    {
        [Fact]
        public void Execute_FindsPlantedErrors()
        {
            ShippedMasterData.Use();
            var project = new Belnedex.Seacd.Model.Project();
            Belnedex.Seacd.Model.Project.Current = project;
            try
            {
                project.BuildingInfo.GroundFloorCount = 2;
                project.FloorContainer.Items.Add(Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階));
                project.FloorContainer.Items.Add(Floor.CreateFloor("2F", ModelConstants.FloorTypes.地上階));

                var check = new ProjectValidationCheck();
                Assert.True(check.Execute(project), check.ErrorText);
                Assert.Null(check.ErrorText);

                // Above the 0 to 100 range, and a floor type outside the listed values.
                project.BuildingInfo.GroundFloorCount = 101;
                project.FloorContainer.Items[1].FloorType = (ModelConstants.FloorTypes)9;
                Assert.False(check.Execute(project));
                Assert.Equal(
                    "データ名=\"BuildingInfo.GroundFloorCount\" エラー内容=\"データ値が範囲外\" データ値=\"101\" 最小値=\"0\" 最大値=\"100\"\n" +
                    "データ名=\"FloorContainer.Items[1].FloorType\" エラー内容=\"データ値が有効外\" データ値=\"9\" 有効値=\"0, 1, 2, 3, 4\"\n",
                    check.ErrorText);
            }
            finally
            {
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }
    }
}
