/*
 * Mirrors a whole nest top to bottom and defines the reports for flipping nests and copies.
 * FlipNest.Flip moves every copy's placement with one shared mirror transform and toggles each
 * copy's Y flip flag so the part geometry mirrors along with its position. It then commits the
 * rebuilt nest through ReplaceNest. FlipCopiesReport derives its title, description, icon and
 * details from the axis and the supplied copies.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Features
{
    public class FlipNest : Feature
    {
        public FlipNest(IEditor editor)
            : base(editor)
        {
        }

        public void Flip(Nest nest)
        {
            if (IsBusy)
                return;

            CurrentState = new CommittingChanges();

            var newCopies = new List<Copy>();
            // The material's bounds, not the copies' bounds, give the height whose midpoint is the
            // mirror line.
            var bounds = nest.Material.GetBounds();
            var transform = new Transform2d();
            // Applied in the written order, the three steps map y to h - y, a reflection about y =
            // h/2. For example, with height 100 a copy at y = 10 moves to y = 90.
            transform.Translate(0, -bounds.Height / 2);
            transform.Scale(1, -1);
            transform.Translate(0, bounds.Height / 2);
            foreach (var copy in nest.Copies)
            {
                var flip = copy.Flip;
                // Only the Y bit is toggled; any X flip is kept as it was.
                if (flip.HasFlag(Axis.Y))
                    flip = flip & ~Axis.Y;
                else
                    flip = flip | Axis.Y;
                newCopies.Add(copy.Transform(transform).WithFlip(flip));
            }

            // The new nest differs from the old one only in its copy list, which keeps the
            // original copy order.
            var newNest = nest.With(copies: newCopies);

            var report = new FlipNestReport(nest, newNest);
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            ReplaceNest(nest, newNest, report);
        }
    }

    public class FlipNestReport : OperationReport
    {
        public FlipNestReport(Nest oldNest, Nest newNest)
        {
            Details = oldNest.Name + " -> " + newNest.Name;
        }

        public override string Title => Resources.FlipNest;
        public override string Description => Resources.CopiesWereFlipped;
        public override string ImageName => "FlipTable";
        public override string Details { get; }
    }

    public class FlipCopiesReport : OperationReport
    {
        public FlipCopiesReport(IReadOnlyCollection<Copy> copies, Axis axis)
        {
            SetItems(copies);

            // Axis.X selects the horizontal label; any other axis value is reported as vertical.
            var directionLabel = axis == Axis.X ? Resources.Horizontal : Resources.Vertical;
            var format = GetTitle(Resources.FlipCopyDirection, Resources.FlipCopiesDirection);
            Title = string.Format(format, directionLabel);
            Description = string.Format(Resources.CopiesWereFlippedDirection, directionLabel.ToLower());
            Details = CopyReportHelpers.BuildCopyIdentificationList($"Axis: {axis}", copies);
            // The icon follows the same rule: X gives the horizontal image and everything else
            // gives the vertical one.
            ImageName = axis == Axis.X ? "FlipHorizontal" : "FlipVertical";
        }
        public override string Title { get; }
        public override string Description { get; }
        public override string ImageName { get; }
        public override string Details { get; }
    }
}
