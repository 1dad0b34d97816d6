/*
 * Changes the length of a nest's roll material as one undoable step. Change builds a new nest
 * whose roll has the new length and describes it in a ChangeNestingLengthReport. It then hands
 * both nests, the report and ReplaceNest to the undo/redo manager. ReplaceNest swaps the nest in
 * the project and queues a rebuild of that material's visual on the canvas. The feature stays in
 * the committing state until a handler subscribed to ChangesCompleted runs.
 */
namespace Quaneren.Presentation.Nesting.Features
{
    using Quaneren.Core;
    using Quaneren.Core.Mathematics;
    using Quaneren.Core.Nesting;
    using Quaneren.Core.Nesting.Materials;
    using Quaneren.Presentation.Core.Editors.States;
    using Quaneren.Presentation.Core.UndoRedo;
    using Quaneren.Presentation.Nesting.Parameters;
    using Quaneren.Presentation.Nesting.Properties;

    public class ChangeNestingLengthReport : OperationReport
    {
        /// <summary>
        /// Both nests must carry a RollInstance material, or the casts throw InvalidCastException.
        /// Lengths print with three decimals, so a change from 12.5 to 14 reads 'Lengths: 12.500
        /// -&gt; 14.000'.
        /// </summary>
        public ChangeNestingLengthReport(Nest oldNest, Nest newNest) : base(null, null)
        {
            RollInstance oldMaterial = (RollInstance)oldNest.Material;
            RollInstance newMaterial = (RollInstance)newNest.Material;
            Details = $"Lengths: {oldMaterial.Length:F3} -> {newMaterial.Length:F3}";
        }

        public override string Title => Resources.ChangeNestingLength;
        public override string Description => Resources.NestLengthChanged;
        public override string ImageName => "NestingLength";
        public override string Details { get; }
    }

    public class ChangeNestingLength : Feature
    {
        public ChangeNestingLength(IEditor editor) : base(editor) { }

        private void ReplaceNest(Nest oldNest, Nest newNest)
        {
            ProjectDefinition.Project.ReplaceNest(oldNest, newNest);
            UndoRedoManager.PreventExecutionFrom(Editor);

            // The material, flaw and copy visuals are looked up under the outgoing nest and passed
            // along with both nests, so the visual for the replacement is rebuilt from them.
            RebuildMaterialVisual op = new RebuildMaterialVisual(GetVisualBuildingDependencies(), Materials[oldNest], Flaws[oldNest], Copies[oldNest], oldNest, newNest);
            Canvas.RequestChanges(op);
        }

        public void Change(Nest nest, double length)
        {
            if (IsBusy)
            {
                return;
            }

            CurrentState = new CommittingChanges();

            RollInstance newMaterial = ((RollInstance)nest.Material).WithLength(new PositiveDouble(length));
            Nest newNest = nest.With(newMaterial);
            ChangeNestingLengthReport report = new ChangeNestingLengthReport(nest, newNest);
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            UndoRedoManager.SingleAction(nest, newNest, ReplaceNest, report);
        }

        public void ChangeCurrent(double length)
        {
            Change(ProjectDefinition.Project.CurrentNest, length);
        }
    }
}
