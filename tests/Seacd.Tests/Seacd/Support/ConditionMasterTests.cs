using System;
using System.IO;
using System.Linq;
using Belnedex.Seacd;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using Seacd.Tests.Seacd.Start;
using Xunit;

namespace Seacd.Tests.Seacd.Support
{
    /// <summary>
    /// The user's own rows of the master tables that MasterDataCommands edits. Outdoor and indoor conditions
    /// (ShowOutdoorConditionView, ShowIndoorConditionView; their view models are internal to the program): the
    /// view's OK puts a new row after the shipped ones into the master container, the command saves the
    /// container's user rows into the general master folder (SaveUserJson), and the next load (LoadData, as
    /// MasterData.Load reads it, or RecreateMastarData when the view opens again) has it again. Master room groups
    /// (ShowMasterDataRoomGroupView) through their view model, saved with SaveData, and read again from the file
    /// when the command opens them.
    /// </summary>
    [Collection(Project.ProjectCollection.Name)]
    public class ConditionMasterTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "seacd-general-" + Guid.NewGuid().ToString("N"));
        private readonly Root root = Root.Current;

        public ConditionMasterTests()
        {
            Directory.CreateDirectory(dir);
            ShippedMasterData.Use();
            Root.Current = new Root { GeneralMasterDirPath = dir };
        }

        public void Dispose()
        {
            Root.Current = root;
            Directory.Delete(dir, true);
        }

        [Fact]
        public void UserOutdoorCondition_IsSavedAndLoadedAfterTheShippedOnes()
        {
            var edition = ModelConstants.StabroNumbers.令和06年版;
            var container = OutdoorConditionMasterContainer.LoadData(dir, edition);
            int shipped = container.Items.Count;
            Assert.True(shipped > 0 && container.Items.All(item => item.IsReadOnly));

            // What the view's OK puts into the container: the user's row after the shipped ones.
            var row = new OutdoorConditionMaster { Name = "試験地点" };
            row.Cooling9.DB = 31.5m;
            container.Items.Add(row);
            container.SaveUserJson(OutdoorConditionMasterContainer.GetFilePath(dir, edition));

            foreach (var loaded in new[] { OutdoorConditionMasterContainer.LoadData(dir, edition), Reopened(dir, edition) })
            {
                Assert.Equal(shipped + 1, loaded.Items.Count);
                var added = loaded.Items.Last();
                Assert.False(added.IsReadOnly);
                Assert.Equal("試験地点", added.Name);
                Assert.Equal(31.5m, added.Cooling9.DB);
            }
        }

        [Fact]
        public void UserIndoorCondition_IsSavedAndLoadedAfterTheShippedOnes_TheDirectInputRowOnce()
        {
            var edition = ModelConstants.StabroNumbers.令和03年版;
            string path = IndoorConditionMasterContainer.GetFilePath(Root.Current.GeneralMasterDirPath, edition);
            var container = IndoorConditionMasterContainer.LoadData(dir, edition);
            int shipped = container.Items.Count;
            // The view's OK: the user's row after the shipped ones (the first is the direct-input row).
            Assert.True(container.Items[0].IsDirectInput);
            var row = new IndoorConditionMaster { Name = "試験室" };
            row.Summer.DB = 24.5m;
            container.Items.Add(row);
            container.SaveUserJson(path);

            var reopened = new IndoorConditionMasterContainer();
            reopened.RecreateMastarData(path, edition);
            foreach (var loaded in new[] { IndoorConditionMasterContainer.LoadData(dir, edition), reopened })
            {
                Assert.Equal(shipped + 1, loaded.Items.Count);
                Assert.Single(loaded.Items, item => item.IsDirectInput);
                var added = loaded.Items.Last();
                Assert.Equal(new object[] { row.Uid, "試験室", 24.5m, false }, new object[] { added.Uid, added.Name, added.Summer.DB, added.IsReadOnly });
            }
        }

        [Fact]
        public void MasterRoomGroup_TypedIntoTheGrid_IsSavedAndLoadedBack()
        {
            // As MasterDataCommands.ShowMasterDataRoomGroupView sets up its view; on OK it saves the container.
            var edition = ModelConstants.StabroNumbers.令和06年版;
            string path = RoomGroupContainer.GetFilePath(dir, edition);
            var container = RoomGroupContainer.LoadData(path);
            Assert.Empty(container.Items);
            var view = new RoomGroupViewModel(MasterData.Current, null, container, isMasterData: true, edition);
            Assert.True(view.RoomGroupsGrid.SetItemValue(0, (int)RoomGroupViewModel.RoomGroupGrid.Cols.諸元グループ名, "試験事務室"));
            Assert.True(view.RoomGroupsGrid.SetItemValue(0, (int)RoomGroupViewModel.RoomGroupGrid.Cols.設計用屋内条件_夏期_乾球温度, 25.5m));
            view.OkCommand.Execute(null);
            var group = Assert.Single(container.Items);
            container.SaveData(path);

            var loaded = Assert.Single(RoomGroupContainer.LoadData(path).Items);
            Assert.Equal(group.Uid, loaded.Uid);
            Assert.Equal("試験事務室", loaded.Name);
            Assert.Equal(25.5m, loaded.IndoorCondition.Summer.DB);
        }

        [Fact]
        public void MasterRoomGroup_OpensWithTheGroupsAnotherSessionSavedSinceTheLoad()
        {
            var container = MasterData.Current.RoomGroupContainerR06;
            var loadedItems = container.Items;
            try
            {
                var saved = new RoomGroupContainer();
                saved.Items.Add(new RoomGroup { Name = "他の端末の事務室" });
                saved.SaveData(RoomGroupContainer.GetFilePath(dir, ModelConstants.StabroNumbers.令和06年版));

                MasterDataCommands.MasterDataRoomGroupR6.Execute(null);

                Assert.Equal("他の端末の事務室", Assert.Single(container.Items).Name);
            }
            finally
            {
                container.Items = loadedItems;
            }
        }

        private static OutdoorConditionMasterContainer Reopened(string dir, ModelConstants.StabroNumbers edition)
        {
            var container = new OutdoorConditionMasterContainer();
            container.RecreateMastarData(OutdoorConditionMasterContainer.GetFilePath(dir, edition), edition);
            return container;
        }
    }
}
