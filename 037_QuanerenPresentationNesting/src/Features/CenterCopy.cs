/*
 * Moves one copy along Y only, so that its location sits at half the current material width, and
 * commits the result as a single copy replacement with a report. Center builds nesting arguments
 * from the current nest's bounds, obstructions and copy spacing. It lets NestHelpers.NestCopies
 * resolve where the moved copy lands, then passes the old and new copy to ReplaceCopies.
 */
using System;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Features
{
    public class CenterCopy : Feature
    {
        public CenterCopy(IEditor editor)
			: base(editor)
		{
		}
		
		public void Center(Copy copy)
		{
            if (IsBusy)
                return;

            RectangularBounds nestBounds = GetNestBoundsWithEdgeSpacing();
            var nestingObstructions = GetNestingObstructions(CurrentNest, CurrentNest.Copies);
            var arguments = new NestingArguments(new[] { copy }, nestingObstructions, nestBounds, CurrentNest.HidePerimeter, NestDataQuerySource.GetCopySpacing());

            // Offset to the material's centre line. For example, width 60 and Y = 12 give +18,
            // while Y = 30 gives 0 and triggers the message below.
            var displacementY = ProjectDefinition.Project.CurrentMaterialWidth / 2.0 - copy.Location.Y;
            if (Math.Abs(displacementY) < 1e-05)
            {
                UniformMessageBox.ShowInformation(Quaneren.Presentation.Core.Properties.Resources.CenterCopyErrorAlreadyCentered);
                return;
            }
			
            // Set only after both early returns, so a no-op leaves the editor state untouched.
            CurrentState = new CommittingChanges();

            var displacement = new Point2d(0.0, displacementY);
            // The returned map is keyed by the input copy, which is how the repositioned copy is
            // looked up below.
            var nestedCopies = NestHelpers.NestCopies(arguments, displacement, IsNestle, true);

            var oldCopies = new[] {copy}.ToReadOnly();
            var newCopies = new[] { nestedCopies[copy] }.ToReadOnly();

            var report = new CenterCopyReport(copy, nestedCopies[copy], displacement);
            // Subscribed before ReplaceCopies is called, so the handler is already attached when
            // this commit completes.
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            ReplaceCopies(oldCopies, newCopies, report);
        }
    }


    public class CenterCopyReport : OperationReport
    {
        /// <summary>
        /// Details carry the displacement text followed by identification of the old and new copy.
        /// </summary>
        public CenterCopyReport(Copy oldCopy, Copy newCopy, Point2d displacement)
        {
            Details = CopyReportHelpers.BuildCopyIdentificationList(
                $"Displacement: {displacement}",
                new[] { oldCopy }, new[] { newCopy });
        }

        public override string Title => Resources.CenterCopy;
        public override string Description => Resources.CopyWasCentered;
        public override string ImageName => "MaterialCenter";
        public override string Details { get; }
    }
}
