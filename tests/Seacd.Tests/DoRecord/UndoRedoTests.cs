/*
 * Each fact drives one DoRecordServer through its public calls and checks both the server's state
 * and the entity values it changes. A fact opens a record with BeginRecord, changes
 * AcSetCombination or AcCombination objects, and closes it with EndRecord or CancelRecord. It then
 * runs UndoExecute, RedoExecute or their range forms and compares the values with those before and
 * after. Values set before a record is opened are the baseline that undo must return to.
 */
using System.Linq;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Xunit;

namespace Seacd.Tests.DoRecord
{
    /// <summary>
    /// Undo and redo through 003's catalogue entities, whose setters and lists record through DoRecordServer.
    /// </summary>
    public class UndoRedoTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each fact, so every test starts with an
        /// empty server and no history carries over from another test.
        /// </summary>
        private readonly DoRecordServer server = new DoRecordServer();

        [Fact]
        public void UndoAndRedoOfAValueChange()
        {
            var set = new AcSetCombination { SpecKey = "A", Count = 1 };

            var recorder = server.BeginRecord("count");
            set.Count = 3;
            server.EndRecord(recorder);

            Assert.True(server.CanUndoExecute);
            server.UndoExecute();
            Assert.Equal(1, set.Count);
            Assert.True(server.CanRedoExecute);
            server.RedoExecute();
            Assert.Equal(3, set.Count);
        }

        [Fact]
        public void UndoAndRedoOfAListChange()
        {
            var combination = new AcCombination();
            // These two Adds come before any record is open, so undo returns the list to K1, K2
            // rather than to an empty list.
            combination.IndoorApplianceSpecKeyRanges.Add("K1");
            combination.IndoorApplianceSpecKeyRanges.Add("K2");

            var recorder = server.BeginRecord("ranges");
            combination.IndoorApplianceSpecKeyRanges.RemoveAt(0);
            combination.IndoorApplianceSpecKeyRanges.Add("K3");
            // The assertion shows that this setter writes the list's first entry: after
            // RemoveAt(0) and Add the list is K2, K3, and setting K9 turns it into K9, K3.
            combination.IndoorApplianceSpecKeyRange = "K9";
            server.EndRecord(recorder);
            Assert.Equal(new[] { "K9", "K3" }, combination.IndoorApplianceSpecKeyRanges.ToArray());

            server.UndoExecute();
            Assert.Equal(new[] { "K1", "K2" }, combination.IndoorApplianceSpecKeyRanges.ToArray());
            server.RedoExecute();
            Assert.Equal(new[] { "K9", "K3" }, combination.IndoorApplianceSpecKeyRanges.ToArray());
        }

        [Fact]
        public void OneRecordWithSeveralChangesIsUndoneAndRedoneWhole()
        {
            var set = new AcSetCombination { SetSpecKey = "S", SpecKey = "A", Count = 1 };
            var combination = new AcCombination { OutdoorApplianceSpecKey = "O1" };

            var recorder = server.BeginRecord("edit");
            set.SpecKey = "B";
            set.Count = 2;
            combination.OutdoorApplianceSpecKey = "O2";
            combination.IndoorApplianceSpecKeyRanges.Clear();
            combination.IndoorApplianceSpecKeyRanges.Add("R");
            // Count is set twice in the same record: undo must give the value from before the
            // record (1) and redo the last value (5), not the middle one (2).
            set.Count = 5;
            server.EndRecord(recorder);

            // All six changes count as one history entry, which carries the name given to
            // BeginRecord.
            Assert.Single(server.UndoRecorders);
            Assert.Equal("edit", server.UndoRecorders[0].Name);

            server.UndoExecute();
            // The ranges list was empty before the record, so undo takes Clear and Add back to a
            // count of 0.
            Assert.Equal(("A", 1, "O1", 0), (set.SpecKey, set.Count, combination.OutdoorApplianceSpecKey, combination.IndoorApplianceSpecKeyRanges.Count));
            server.RedoExecute();
            Assert.Equal(("B", 5, "O2", 1), (set.SpecKey, set.Count, combination.OutdoorApplianceSpecKey, combination.IndoorApplianceSpecKeyRanges.Count));
        }

        [Fact]
        public void RangeUndoGoesBackOverEveryLaterRecordAndRangeRedoForward()
        {
            var set = new AcSetCombination { Count = 0 };
            var records = Enumerable.Range(1, 3).Select(i =>
            {
                var recorder = server.BeginRecord("step " + i);
                set.Count = i;
                server.EndRecord(recorder);
                return recorder;
            }).ToList();

            // Undoing to records[1] undoes step 3 and then step 2, taking the given record with
            // it, so Count falls to step 1's value of 1.
            server.UndoRangeExecute(records[1]);
            Assert.Equal(1, set.Count);
            Assert.Equal(new[] { records[0] }, server.UndoRecorders.ToArray());
            Assert.Equal(new[] { records[2], records[1] }, server.RedoRecorders.ToArray());

            // Redoing to records[2] redoes step 2 and step 3, which empties the redo list and
            // brings Count back to 3.
            server.RedoRangeExecute(records[2]);
            Assert.Equal(3, set.Count);
            Assert.False(server.CanRedoExecute);
        }

        [Fact]
        public void CancelledRecordIsRolledBackOrKeptButNeverUndoable()
        {
            var set = new AcSetCombination { Count = 1 };

            var rolledBack = server.BeginRecord("cancel, undo");
            set.Count = 2;
            // Cancelling with true rolls the change back; cancelling with false keeps it. Neither
            // record reaches the undo list, as the last assertion checks.
            server.CancelRecord(rolledBack, true);
            Assert.Equal(1, set.Count);

            var kept = server.BeginRecord("cancel, keep");
            set.Count = 3;
            server.CancelRecord(kept, false);
            Assert.Equal(3, set.Count);

            Assert.False(server.CanUndoExecute);
        }

        [Fact]
        public void OnlyRealChangesOutsideAPauseAreRecorded()
        {
            var set = new AcSetCombination { SpecKey = "A", Count = 1 };

            var recorder = server.BeginRecord("nothing");
            // Count already holds 1, so this assignment is not a real change. The SpecKey change
            // falls inside the pause, so the record ends with no items and is not kept.
            set.Count = 1;
            server.PauseRecord();
            set.SpecKey = "B";
            server.ResumeRecord();
            server.EndRecord(recorder);

            Assert.Equal("B", set.SpecKey);
            Assert.Empty(recorder.Items);
            Assert.False(server.CanUndoExecute);
        }

        [Fact]
        public void NestedRecordJoinsTheOuterOne()
        {
            var set = new AcSetCombination { Count = 1, SpecKey = "A" };

            var outer = server.BeginRecord("outer");
            set.Count = 2;
            // A record opened while another is open is asserted to add nothing to the history:
            // only outer is listed, and one undo reverts both the Count and the SpecKey change.
            var inner = server.BeginRecord("inner");
            set.SpecKey = "B";
            server.EndRecord(inner);
            server.EndRecord(outer);

            Assert.Equal(new[] { outer }, server.UndoRecorders.ToArray());
            server.UndoExecute();
            Assert.Equal((1, "A"), (set.Count, set.SpecKey));
        }

        [Fact]
        public void NewRecordDropsRedoAndCapacityDropsTheOldest()
        {
            // With a capacity of 2, the third EndRecord pushes out the oldest record, step 1.
            server.Capacity = 2;
            var set = new AcSetCombination { Count = 0 };
            int changed = 0;
            server.RecordChanged += (s, e) => changed++;

            for (int i = 1; i <= 3; i++)
            {
                var recorder = server.BeginRecord("step " + i);
                set.Count = i;
                server.EndRecord(recorder);
            }
            Assert.Equal(new[] { "step 2", "step 3" }, server.UndoRecorders.Select(r => r.Name).ToArray());

            // After this undo, step 3 waits on the redo list; ending the step 4 record clears that
            // list.
            server.UndoExecute();
            var again = server.BeginRecord("step 4");
            set.Count = 4;
            server.EndRecord(again);
            Assert.False(server.CanRedoExecute);
            // Five matches one RecordChanged for each of the three EndRecord calls, the undo and
            // the fourth EndRecord; dropping step 1 raised no extra event.
            Assert.Equal(5, changed);

            // Clear empties the history, so nothing is left to undo.
            server.Clear();
            Assert.False(server.CanUndoExecute);
        }
    }
}
