/*
 * Sets the target bite size of the current nest by replacing that nest in one undoable step.
 * Nothing happens when the editor is busy or the size is unchanged. A ChangeTargetBiteSizeReport
 * records the old and new values for the undo history.
 */
namespace Quaneren.Presentation.Nesting.Features
{
    using System;
    using Quaneren.Core.Mathematics;
    using Quaneren.Presentation.Core.Editors.States;
    using Quaneren.Presentation.Core.UndoRedo;
    using Quaneren.Presentation.Nesting.Properties;

    public class ChangeTargetBiteSize : Feature
    {
        public ChangeTargetBiteSize(IEditor editor) : base(editor) { }

        public void Change(double size)
        {
            if (IsBusy)
            {
                return;
            }

            PositiveDouble current = ProjectDefinition.Project.CurrentNest.TargetBiteSize;
            // double.Epsilon is the smallest positive double, so in practice only an identical
            // size is skipped, and any real difference is committed.
            if (Math.Abs(size - current) <= double.Epsilon)
            {
                return;
            }

            CurrentState = new CommittingChanges();

            var oldNest = ProjectDefinition.Project.CurrentNest;
            var newNest = oldNest.With(targetBiteSize: new PositiveDouble(size));
            var op = new ChangeTargetBiteSizeReport(oldNest, newNest);
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            ReplaceNest(oldNest, newNest, op);
        }
    }

    internal class ChangeTargetBiteSizeReport : OperationReport
    {
        public ChangeTargetBiteSizeReport(Quaneren.Core.Nesting.Nest oldNest, Quaneren.Core.Nesting.Nest newNest) : base(null, null)
        {
            // The old and new values are separated by a blank line.
            Details = $"Old: {oldNest.TargetBiteSize}\n\nNew: {newNest.TargetBiteSize}";
        }

        public override string Title => Resources.ChangeTargetBiteSize;
        public override string Description => Resources.TargetBiteSizeChanged;
        public override string ImageName => "TargetBiteSize";
        public override string Details { get; }
    }
}
