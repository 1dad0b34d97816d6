/*
 * Moves nest copies, either to a given X and Y or along one axis to a given coordinate. The
 * original copies are replaced with the relocated ones in one reported step. Both Translate
 * overloads return without changes when the editor is busy or no copies are given. Otherwise they
 * enter the committing state and subscribe the completion handler before calling ReplaceCopies.
 * The report records the target values with three decimals.
 */
namespace Quaneren.Presentation.Nesting.Features
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Quaneren.Core;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Nesting.Pattern;
    using Quaneren.Presentation.Core.Editors.States;
    using Quaneren.Presentation.Core.ExtensionMethods;
    using Quaneren.Presentation.Core.UndoRedo;
    using Quaneren.Presentation.Nesting.Properties;

    public class TranslateCopiesReport : OperationReport
    {
        public TranslateCopiesReport(IReadOnlyCollection<Copy> copies, double x, double y) : base(null, null)
        {
            SetItems(copies);
            Details = CopyReportHelpers.BuildCopyIdentificationList($"X: {x:F3}, Y: {y:F3}", copies);
        }

        public TranslateCopiesReport(IReadOnlyCollection<Copy> copies, Axis axis, double value) : base(null, null)
        {
            SetItems(copies);
            // The axis name heads the list, for example 'X: 5.000'.
            Details = CopyReportHelpers.BuildCopyIdentificationList($"{axis}: {value:F3}", copies);
        }

        public override string Title => GetTitle(Resources.MoveCopy, Resources.MoveCopies);
        public override string Description => Resources.CopiesWereMoved;
        public override string ImageName => "MoveFreely";
        public override string Details { get; }
    }

    public class TranslateCopies : Feature
    {
        public TranslateCopies(IEditor editor) : base(editor) { }

        public void Translate(IEnumerable<Copy> copies, double x, double y)
        {
            if (IsBusy)
            {
                return;
            }

            // The input is materialised once, so the count check, the new copies and the report
            // all see the same items.
            ReadOnlyCollection<Copy> copyCollection = copies.ToReadOnly();
            if (copyCollection.Count == 0)
            {
                return;
            }

            CurrentState = new CommittingChanges();

            ReadOnlyCollection<Copy> newCopies = copyCollection.Select(c => c.WithLocation(new Point2d(x, y))).ToReadOnly();
            TranslateCopiesReport report = new TranslateCopiesReport(copyCollection, x, y);
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            ReplaceCopies(copyCollection, newCopies, report);
        }

        /// <summary>
        /// Only a single axis replaces a coordinate: Axis.X sets X and Axis.Y sets Y. Axis.None and
        /// both axes together leave the point as it is, and any other value throws.
        /// </summary>
        private static Point2d GetLocation(Point2d point, Axis axis, double value)
        {
            switch (axis)
            {
                case Axis.None:
                    return point;
                case Axis.X:
                    return new Point2d(value, point.Y);
                case Axis.Y:
                    return new Point2d(point.X, value);
                case Axis.X | Axis.Y:
                    return point;
                default:
                    throw new ArgumentOutOfRangeException(nameof(axis), axis, null);
            }
        }

        public void Translate(IEnumerable<Copy> copies, Axis axis, double value)
        {
            if (IsBusy)
            {
                return;
            }

            ReadOnlyCollection<Copy> copyCollection = copies.ToReadOnly();
            if (copyCollection.Count == 0)
            {
                return;
            }

            // Nothing is committed when every copy already sits at the value. The coordinate
            // compared is X for Axis.X and Y for every other axis.
            if (copyCollection.All(c => Math.Abs((axis == Axis.X ? c.Location.X : c.Location.Y) - value) < double.Epsilon))
            {
                return;
            }

            CurrentState = new CommittingChanges();

            // Moving copies at (1, 2) and (4, 7) along Axis.X to 5 gives (5, 2) and (5, 7).
            ReadOnlyCollection<Copy> newCopies = copyCollection.Select(c => c.WithLocation(GetLocation(c.Location, axis, value))).ToReadOnly();
            TranslateCopiesReport report = new TranslateCopiesReport(copyCollection, axis, value);
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            ReplaceCopies(copyCollection, newCopies, report);
        }
    }
}
