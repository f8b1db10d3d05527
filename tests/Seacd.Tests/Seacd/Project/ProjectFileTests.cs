using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Belnedex.CommonEntity;
using Belnedex.Seacd;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Project
{
    /// <summary>
    /// The project file as the program handles it (ProjectFileLogic): a new project is built, saved, closed and
    /// opened again; files that are not this program's, or are newer, are refused. The program's Root is made
    /// as App makes it; the history of used files it keeps is put back.
    /// </summary>
    [Collection(ProjectCollection.Name)]
    public class ProjectFileTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "seacd-project-" + Guid.NewGuid().ToString("N"));
        private readonly Root root = Root.Current;
        private readonly AppConfig config = AppConfig.Current;
        private readonly TraceMessages messages = new TraceMessages();
        private readonly bool historyExisted = File.Exists(Root.FileAccessHistoryFilePath);
        private readonly string accessDir = Root.FileAccessDirPath;

        public ProjectFileTests()
        {
            Directory.CreateDirectory(dir);
            Root.Current = new Root();
            Root.Current.GeneralMasterDirPath = dir;
            // The folder the save dialog offers first.
            Root.FileAccessDirPath = dir;
            ShippedMasterData.Use();
            Trace.Listeners.Add(messages);
        }

        public void Dispose()
        {
            Trace.Listeners.Remove(messages);
            foreach (var item in FileAccessInfo.GetItems().Where(i => i.FilePath.StartsWith(dir)))
            {
                FileAccessInfo.RemoveItem(item);
            }
            if (!historyExisted)
            {
                File.Delete(Root.FileAccessHistoryFilePath);
            }
            Belnedex.Seacd.Model.Project.Current = null;
            Root.Current = root;
            Root.FileAccessDirPath = accessDir;
            AppConfig.Current = config;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// What New makes (ProjectFileLogic.NewExecute): the project of the design standard dialog, once its OK is
        /// pressed (the dialog itself is not shown), made the current one.
        /// </summary>
        internal static Belnedex.Seacd.Model.Project NewProject()
        {
            var standard = new DesignStandardViewModel(null, false) { IsStabroNumberR06 = true, IsSelectionMode3 = true };
            standard.OkCommand.Execute(null);
            var project = standard.Project;
            project.IsNew = true;
            // A new project starts on the first outdoor condition of the master; New gives it its own copy.
            var sapporo = project.BuildingInfo.OutdoorConditionMasterContainer.Items[0];
            Assert.Same(sapporo, project.BuildingInfo.OutdoorCondition);
            ProjectFileLogic.conditionUpdating(project);
            Assert.NotSame(sapporo, project.BuildingInfo.OutdoorCondition);
            Belnedex.Seacd.Model.Project.Current = project;

            project.BuildingInfo.Name = "試験ビル";
            project.BuildingInfo.GroundFloorCount = 2;
            project.FloorContainer.Items.Add(Floor.CreateFloor("1F", ModelConstants.FloorTypes.地上階));
            project.FloorContainer.Items.Add(Floor.CreateFloor("2F", ModelConstants.FloorTypes.地上階));
            var office = Room.CreateAcRoom(project);
            office.Row = 0;
            office.FloorUid = project.FloorContainer.Items[0].Uid;
            office.Name = "事務室";
            office.Area = 50m;
            var hall = Room.CreateRoom(1);
            hall.FloorUid = project.FloorContainer.Items[1].Uid;
            hall.Name = "廊下";
            hall.IsAirCondition = false;
            project.RoomContainer.Items.Add(office);
            project.RoomContainer.Items.Add(hall);
            return project;
        }

        internal static string ReadSavedJson(string path)
        {
            using (var archive = ZipFile.OpenRead(path))
            using (var reader = new StreamReader(archive.GetEntry(EntityBase.DataEntryName).Open(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void NewProject_IsSavedAsItIs()
        {
            var project = NewProject();
            project.IsSaved = false;

            // A new project is saved under a name (Save As): the dialog offers its title ("案件" and its number)
            // in the last used folder.
            string title = project.FileTitle;
            Assert.StartsWith("案件", title);
            Assert.True(ProjectFileLogic.SaveExecute());
            string path = project.FilePath;
            Assert.Equal(Path.Combine(dir, title + Belnedex.Seacd.Model.Project.ExtensionName), path);
            Assert.False(project.IsNew);
            Assert.True(project.IsSaved);
            Assert.Equal(Root.ProgramVersion, project.Information.ProgramVersion);
            string saved = ReadSavedJson(path);
            Assert.Equal(project.SerializeJson(), saved);
            // The building information is written once, though Project overrides RootEntity.BuildingInfo.
            Assert.Single(Regex.Matches(saved, "\"BuildingInfo\":"));
            Assert.Equal(path, FileAccessInfo.GetItems()[0].FilePath);

            // Saved again, it goes to its file without asking.
            project.BuildingInfo.Name = "改めた名前";
            Root.FileAccessDirPath = null;
            Assert.True(ProjectFileLogic.SaveExecute());
            Assert.Equal(path, project.FilePath);
            Assert.Contains("改めた名前", ReadSavedJson(path));
        }

        [Fact]
        public void SavedProject_ClosedAndOpened_IsTheSame()
        {
            var project = NewProject();
            Assert.True(ProjectFileLogic.SaveExecute());
            string path = project.FilePath;

            // Closed (as at start, no project is current), then opened from the file.
            Belnedex.Seacd.Model.Project.Current = null;
            Assert.True(ProjectFileLogic.OpenExecute(path), messages.Text);

            var opened = Belnedex.Seacd.Model.Project.Current;
            Assert.NotSame(project, opened);
            Assert.False(opened.IsNew);
            Assert.True(opened.IsSaved);
            Assert.Equal(path, opened.FilePath);
            // The building, floors and rooms come back as saved (opening brings the ventilation design up to date).
            Assert.Equal(EntityBase.SerializeJson(project.BuildingInfo), EntityBase.SerializeJson(opened.BuildingInfo));
            Assert.Equal(EntityBase.SerializeJson(project.FloorContainer), EntityBase.SerializeJson(opened.FloorContainer));
            Assert.Equal(EntityBase.SerializeJson(project.RoomContainer), EntityBase.SerializeJson(opened.RoomContainer));
            Assert.Equal("札幌", opened.BuildingInfo.OutdoorCondition.Name);
            var office = opened.RoomContainer.Items.Single(r => r.Name == "事務室");
            Assert.Equal("1F", opened.FloorContainer.Items.Single(f => f.Uid == office.FloorUid).Name);
            Assert.Equal("", messages.Text);
        }

        [Fact]
        public void Open_RefusesFilesOfOtherProgramsOrNewerVersions()
        {
            var project = Belnedex.Seacd.Model.Project.CreateProject(Root.Current, MasterData.Current);
            string path = Path.Combine(dir, "他" + Belnedex.Seacd.Model.Project.ExtensionName);
            Action<string> refused = reason =>
            {
                messages.Text = "";
                Assert.False(ProjectFileLogic.OpenExecute(path));
                Assert.Equal(Root.Title + ": " + ProjectFileLogic.GetOpenErrorMessageText(path, reason) + "\n", messages.Text);
                Assert.False(Belnedex.Seacd.Model.Project.IsCurrent);
                Assert.False(Root.Current.IsProjectFileDeserializing);
            };

            project.Information.DataID = "Belnedex.Other";
            project.SaveFileEx(path);
            refused(ProjectFileLogic.InvalidFormatMessage);

            project.Information.DataID = Belnedex.Seacd.Model.Project.DataID;
            project.Information.FormatVersion = new Version(9, 0, 0, 0);
            project.SaveFileEx(path);
            refused("新しいバージョンにて作成されたファイルです。\n最新版のシステムに更新してください。");

            File.WriteAllText(path, "not a project");
            refused(ProjectFileLogic.InvalidFormatMessage);
        }

        [Fact]
        public void UnsavedChanges_AreAskedAbout_AndCancellingKeepsTheProject()
        {
            var project = NewProject();
            project.IsSaved = true;
            Assert.True(ProjectFileLogic.QuerySave());
            Assert.Equal("", messages.Text);

            // The user cancels: Open goes no further and the project stays.
            project.IsSaved = false;
            Assert.False(ProjectFileLogic.OpenExecute(Path.Combine(dir, "別" + Belnedex.Seacd.Model.Project.ExtensionName)));
            Assert.Equal(Root.Title + ": '" + project.FileTitle + "' の変更内容を保存しますか?\n", messages.Text);
            Assert.Same(project, Belnedex.Seacd.Model.Project.Current);

            // Started linked to another program, the program always asks, saved or not.
            messages.Text = "";
            project.IsSaved = true;
            Root.Current.StartParam.IsDataLinkMode = true;
            Assert.False(ProjectFileLogic.QuerySave());
            Assert.Equal(Root.Title + ": 編集内容をサーバーへ反映してよろしいですか?\n", messages.Text);
        }
    }
}
