using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Xunit;

namespace Seacd.Tests.Seacd.Ventilation
{
    /// <summary>
    /// The airflow drawing's paper size commands (VentilationCommands.ToVAirflowPageSizeA3 ...): offered on the
    /// airflow work view, they set the drawing's paper and keep the choice in the user settings, where the next
    /// project's airflow drawing starts from it.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class AirflowPaperSizeTests
    {
        [Fact]
        public void PaperSize_IsSetAndKeptForTheNextProject()
        {
            try
            {
                var project = VentilationDesignTests.NewProject();
                Assert.Equal(ModelConstants.PaperSizeTypes.A4, project.VAirflowContainer.PaperSizeType);
                Assert.False(VentilationCommands.ToVAirflowPageSizeA3.CanExecute(null));
                project.ViewCache.ActiveWorkViewKey = ModelConstants.WorkViewKeys.エアフロー;
                Assert.True(VentilationCommands.ToVAirflowPageSizeA3.CanExecute(null));

                VentilationCommands.ToVAirflowPageSizeA3.Execute(null);
                Assert.Equal(ModelConstants.PaperSizeTypes.A3, project.VAirflowContainer.PaperSizeType);
                // Written to the settings file, which a new start reads.
                var saved = AppConfig.LoadFile("Belnedex.Seacd.2.Config.", 10000, AppConfig.Current.FilePath);
                Assert.Equal((int)ModelConstants.PaperSizeTypes.A3, saved.GetValue("VAirflowPaperSizeType", 0));
                Assert.Equal(ModelConstants.PaperSizeTypes.A3, new Belnedex.Seacd.Model.Project().VAirflowContainer.PaperSizeType);
            }
            finally
            {
                // The user settings are shared by the tests: the next ones start on the usual A4.
                AppConfig.Current.Remove("VAirflowPaperSizeType");
                Belnedex.Seacd.Model.Project.Current = null;
            }
        }
    }
}
