using System.Linq;
using Belnedex.Seacd.Model;
using Xunit;

namespace Seacd.Tests.Seacd.AirConditioning
{
    /// <summary>
    /// The air-conditioning selection screen's error list (AcSelectionErrorListViewModel reads
    /// ErrorInfoContainer.AcSelectionErrorInfosTask, which runs GetAcSelectionErrorInfos): per system,
    /// a system without rooms, a room that is not air-conditioned (which stops the other checks of its
    /// system), an outdoor unit below the system's need, a zone without an indoor unit.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class AcErrorTests
    {
        [Fact]
        public void ErrorList_NamesEachSystemsShortcomings()
        {
            using (var ac = new AcProject().WithSystem())
            {
                var project = ac.Project;
                string[] Errors(AcSystem system) => project.ErrorInfoContainer.GetAcSelectionErrorInfos()
                    .Where(error => error.AcSystem == system).Select(error => error.Level + " " + error.Description).ToArray();

                // PO-56 by hand: 5.6 / 6.3 kW against the need of 8.89 / 8.08; the meeting room's zone has no unit.
                ac.ChangeOutdoorByHand(1);
                var errors = Errors(ac.Sys);
                Assert.Contains("注意 室外機の冷房能力が必要能力(定格)を下回っています。", errors);
                Assert.Contains("注意 室外機の暖房能力が必要能力(定格)を下回っています。", errors);
                Assert.Contains("情報 室に空調機が設定されていません。", errors);

                var second = ac.CreateSystem();
                Assert.Equal(new[] { "情報 系統に室が設定されていません。" }, Errors(second));

                ac.Meeting.IsAirCondition = false;
                project.Update();
                Assert.Equal(new[] { "注意 非空調室が設定されています。" }, Errors(ac.Sys));
            }
        }
    }
}
