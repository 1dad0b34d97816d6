/*
 * Exercises the undo Manager: single and dual actions, locked entries, the history limit, and
 * recording edits that were already made.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Core.UndoRedo;
using Xunit;

namespace Quaneren.Tests.PresentationCore
{
    public class UndoRedoManagerTests
    {
        /// <summary>
        /// A report whose IsLocked is true, used to make an entry that Undo will not pass.
        /// </summary>
        private sealed class LockedReport : OperationReport
        {
            public override string Title => "Locked";
            public override string Description => "";
            public override string ImageName => "";
            public override string Details => "";
            public override bool IsLocked => true;
        }

        [Fact]
        public void SingleActionIsUndoneAndRedoneThroughItsValues()
        {
            var value = 1;
            var manager = new Manager(new PrimeReport("Start", "", "", ""));

            // SingleAction takes the old value, the new value and a setter. It applies the new
            // value at once, which is why value reads 5 straight away.
            manager.SingleAction(value, 5, v => value = v, new BasicOperationReport("Set to 5"));
            Assert.Equal(5, value);
            Assert.Equal(1, manager.DataModelChangeCount);

            manager.Undo();
            Assert.Equal(1, value);
            // Undo calls the setter with the old value 1. The data model change count drops back
            // to 0, and the entry moves to the redo side.
            Assert.Equal(0, manager.DataModelChangeCount);
            Assert.Equal(1, manager.RedoCount);

            manager.Redo();
            Assert.Equal(5, value);
            Assert.Equal("Set to 5", manager.SelectedReport.Title);
        }

        [Fact]
        public void UndoStopsAtThePrimeAndAtLockedEntries()
        {
            var steps = new List<string>();
            var manager = new Manager(new PrimeReport("Start", "", "", ""));
            // Adding a transition does not run its action; steps stays empty until an undo.
            manager.AddTransition("a", s => steps.Add(s), new LockedReport());
            manager.AddTransition("b", s => steps.Add(s), new BasicOperationReport("b"));

            manager.Undo();
            manager.Undo();
            manager.Undo();

            // Only b's action runs, with its stored value "b". The locked entry and the prime
            // entry behind it stop the second and third calls.
            Assert.Equal(new[] { "b" }, steps);
            Assert.Equal(2, manager.UndoCount);
        }

        [Fact]
        public void ANewEditDropsTheRedoHistoryAndTheLimitTrimsTheOldest()
        {
            var value = 0;
            // This manager keeps at most 3 entries.
            var manager = new Manager(3);

            for (var i = 1; i <= 4; i++)
            {
                manager.SingleAction(value, i, v => value = v, new BasicOperationReport(i.ToString()));
            }

            Assert.Equal(3, manager.UndoCount);
            // The fourth edit pushes out the oldest, "1".
            Assert.Equal(new[] { "2", "3", "4" }, manager.Reports.Select(r => r.Title));

            manager.Undo();
            manager.SingleAction(value, 9, v => value = v, new BasicOperationReport("9"));

            // A new edit after an undo drops the pending redo entry, so "4" can no longer be
            // redone.
            Assert.Equal(0, manager.RedoCount);
            // "9" takes the place of the undone "4".
            Assert.Equal(new[] { "2", "3", "9" }, manager.Reports.Select(r => r.Title));
        }

        /// <summary>
        /// An edit already made and only recorded afterwards is reversed by Undo and made again by Redo.
        /// </summary>
        [Fact]
        public void RecordedActionsAreReversedByUndo()
        {
            var value = 5;
            var steps = new List<string>();
            var manager = new Manager(new PrimeReport("Start", "", "", ""));

            // AddSingleAction only records the change from 1 to 5 and does not call the setter,
            // because value is already 5.
            manager.AddSingleAction(1, 5, v => value = v, new BasicOperationReport("Set to 5"));
            manager.AddDualAction("x", s => steps.Add("undo " + s), s => steps.Add("redo " + s), new BasicOperationReport("Dual"));

            manager.Undo();
            manager.Undo();
            // The first Undo reverses the latest entry, the dual action, and the second reverses
            // the single action, which sets value back to 1.
            Assert.Equal(new[] { "undo x" }, steps);
            Assert.Equal(1, value);

            manager.Redo();
            manager.Redo();
            // Redo replays the entries in the order they were added: first the single action,
            // which sets 5, then the dual action's redo.
            Assert.Equal(new[] { "undo x", "redo x" }, steps);
            Assert.Equal(5, value);
        }
    }
}
