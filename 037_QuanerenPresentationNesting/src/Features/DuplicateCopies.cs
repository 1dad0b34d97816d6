/*
 * Creates duplicates of nest copies, either at a fixed offset or as a mirror image next to the
 * originals, and adds them to the nest in one reported step. Mirror measures the combined bounds
 * of the selection and builds a scale transform. It then calls Duplicate with an offset of one
 * bounds width or height. Duplicate maps each copy through GetDuplicatedCopy and adds the results
 * so that only the new copies end up selected. The two report classes describe the offsets or the
 * array size, together with the source patterns of the copies.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Nesting.Features
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Quaneren.Core;
    using Quaneren.Core.Nesting.Pattern;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Editors.States;
    using Quaneren.Presentation.Core.ExtensionMethods;
    using Quaneren.Presentation.Core.UndoRedo;
    using Quaneren.Presentation.Nesting.Properties;

    public class DuplicateCopiesReport : OperationReport
    {
        public DuplicateCopiesReport(IReadOnlyCollection<Copy> copies, double deltaX, double deltaY, bool reverse) : base(null, null)
        {
            SetItems(copies);
            string details = $"Delta X: {deltaX:F3}\n" + $"Delta Y: {deltaY:F3}\n" + $"Reverse: {reverse}";
            Details = PatternReportHelpers.BuildPatternIdentificationList(details, copies.Select(c => c.Source));
        }

        public override string Title => GetTitle(Resources.DuplicateCopy, Resources.DuplicateCopies);
        public override string Description => Resources.CopiesDuplicated;
        public override string ImageName => "DuplicateCopy";
        public override string Details { get; }
    }

    public class DuplicateCopiesIntoArrayReport : OperationReport
    {
        public DuplicateCopiesIntoArrayReport(IReadOnlyCollection<Copy> copies, int rows, int columns) : base(null, null)
        {
            SetItems(copies);
            Details = PatternReportHelpers.BuildPatternIdentificationList($"Rows: {rows}\n" + $"Columns: {columns}", copies.Select(c => c.Source));
        }

        public override string Title => GetTitle(Resources.DuplicateCopyArray, Resources.DuplicateCopiesArray);
        public override string Description => Resources.CopiesDuplicatedArray;
        public override string ImageName => "DuplicateArray";
        public override string Details { get; }
    }

    public class DuplicateCopies : Feature
    {
        public DuplicateCopies(IEditor editor) : base(editor) { }

        public Copy GetDuplicatedCopy(Copy copy, Point2d offset, bool flip, Transform2d transform)
        {
            Point2d location = copy.Location;
            // When a flip is requested it is toggled: an unflipped copy gets Axis.Y and any
            // flipped copy goes back to Axis.None. Without a requested flip, the copy keeps its
            // current flip.
            Axis flipAxis = flip
                ? copy.Flip == Axis.None
                    ? Axis.Y
                    : Axis.None
                : copy.Flip;
            // The location is set after the transform, so the duplicate sits at the original
            // location plus the offset, whatever the transform did to it. A copy at (10, 5) with
            // offset (-20, 0) lands at (-10, 5).
            return copy.Transform(transform).WithLocation(location + offset).WithFlip(flipAxis);
        }

        public void Duplicate(IReadOnlyList<Copy> copies, double offsetX, double offsetY, Transform2d transform, bool flip, OperationReport report)
        {
            if (IsBusy)
            {
                return;
            }

            CurrentState = new CommittingChanges();
            Point2d offset = new Point2d(offsetX, offsetY);
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            AddCopies(copies.Select(c => GetDuplicatedCopy(c, offset, flip, transform)).ToReadOnly(), report, NewItemSelectionAction.SelectOnlyNew);
        }

        public void Mirror(IReadOnlyList<Copy> copies, MirrorDirection direction)
        {
            // The bounds cover all selected copies together, so the whole group shifts as one
            // block. With a combined width of 30, a Left mirror places each duplicate 30 units
            // left of its original.
            RectangularBounds bounds = new RectangularBounds(copies.Select(c => c.GetBounds()));
            Transform2d transform = new Transform2d();
            MirrorCopiesReport report = new MirrorCopiesReport(copies, direction);
            switch (direction)
            {
                case MirrorDirection.Left:
                    transform.Scale(-1, 1);
                    Duplicate(copies, -bounds.Width, 0, transform, true, report);
                    break;
                case MirrorDirection.Right:
                    transform.Scale(-1, 1);
                    Duplicate(copies, bounds.Width, 0, transform, true, report);
                    break;
                case MirrorDirection.Top:
                    transform.Scale(1, -1);
                    Duplicate(copies, 0, bounds.Height, transform, true, report);
                    break;
                case MirrorDirection.Bottom:
                    transform.Scale(1, -1);
                    Duplicate(copies, 0, -bounds.Height, transform, true, report);
                    break;
                default:
                    // Any other direction value throws before anything is duplicated.
                    throw new ArgumentOutOfRangeException(nameof(direction));
            }
        }
    }
}
