/*
 * Turns every copy of a nest half a turn about the centre of the copies' combined bounds. The
 * rebuilt nest is committed through ReplaceNest, with a report showing the old and new nest names.
 */
using System.Linq;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;
using Quaneren.Core.Mathematics;

namespace Quaneren.Presentation.Nesting.Features
{
    public class RotateNest : Feature
    {
        public RotateNest(IEditor editor)
            : base(editor)
        {
        }

        public void Rotate(Nest nest)
        {
            if (IsBusy)
                return;

            CurrentState = new CommittingChanges();

            // Uses the bounds of the copies, not the material, so the group turns about its own
            // centre.
            var nestBounds = nest.Copies.GetBounds();
            var transform = new Transform2d();
            transform.Rotate(180.0.ToRadians());
            // Applied in the written order, the 180-degree rotation maps p to -p and the
            // translation adds 2c, giving 2c - p: a point reflection through the bounds centre c.
            // For example, c = (50, 20) moves a point at (10, 5) to (90, 35).
            transform.Translate(2.0 * nestBounds.Center);
            var newCopies = nest.Copies.Select(copy => copy.Transform(transform));
            var newNest = nest.With(copies: newCopies);

            var report = new RotateNestReport(nest, newNest);
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            ReplaceNest(nest, newNest, report);
        }
    }

    public class RotateNestReport : OperationReport
    {
        public RotateNestReport(Nest oldNest, Nest newNest)
        {
            Details = oldNest.Name + " -> " + newNest.Name;
        }

        public override string Title => Resources.RotateNest;
        public override string Description => Resources.NestWasRotated;
        public override string ImageName => "RotateTable";
        public override string Details { get; }
    }
}
