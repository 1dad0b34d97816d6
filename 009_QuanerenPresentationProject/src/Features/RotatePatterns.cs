using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
	/// <summary>
	/// Rotating of patterns and images underlying them.
	/// </summary>
	public class RotatePatterns : Feature
	{
		public RotatePatterns(IEditor editor)
			: base(editor)
		{
		}

		/// <summary>
		/// Resets the rotation of the specified patterns to 0, updates the UI and history.
		/// </summary>
		/// <param name="patterns">The patterns.</param>
		public void Reset(IEnumerable<Pattern> patterns)
		{
			// Nothing is recorded if either this feature or the nest editor is still committing an
			// earlier change; the call is silently dropped.
			if (IsBusy || NestEditor.IsBusy) return;

			// Both editors enter the committing state before the replacement so neither accepts a
			// second operation until the handlers below restore them.
			CurrentState = new CommittingChanges();
			NestEditor.CurrentState = new CommittingChanges();

			// The input is materialised once so the old and new lists line up item by item and a
			// lazy source is not enumerated twice.
			var oldPatterns = patterns.ToList().AsReadOnly();
			var newPatterns = oldPatterns
				.Select(p => p.With(null, null, null, null, null, null, null, null, 0,
					null, null, null, null, null, null, null, null, null, null,
					null, null, null, null, null, null, null, null, null, null, false))
				.ToList()
				.AsReadOnly();
			// A delta of 0 is what makes the report show the reset title, description and image.
			var operation = new RotatePatternsReport(oldPatterns, 0, true);

			// Restore this after the final completion for rotating patterns
			ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
			NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;

			ReplacePatterns(oldPatterns, newPatterns, operation, GeometryResourceGeneration.New);
		}

		private static Pattern GetRotatedPattern(Pattern pattern, double angle, Lazy<RectangularBounds> bounds, bool rotateAboutCenter)
		{
			// The new angle is the current rotation plus the delta, normalised by ConstrainAngle;
			// for example 350 plus 20 gives 370 before the constraint is applied.
			var constrainedRotationAngle = (pattern.Rotation + angle).ConstrainAngle(true);
			if (rotateAboutCenter)
			{
				// The bounds are lazy, so the union of all patterns' presentation bounds is
				// computed once and only when rotating about the center.
				var rotationCenter = bounds.Value.Center;
				// Each location is turned about the shared center by the same delta, so the group
				// keeps its arrangement as it rotates.
				var constrainedRotationCenter = pattern.Location.RotateAbout(rotationCenter, angle);
				
				return pattern.With(
					location: constrainedRotationCenter,
					rotation: constrainedRotationAngle);
			}

			return pattern.With(rotation: constrainedRotationAngle);
		}

		/// <summary>
		/// Applies the specified rotation to the specified patterns, updates the UI and history.
		/// </summary>
		/// <param name="patterns">The patterns.</param>
		/// <param name="angle">The angle in degrees</param>
		/// <param name="rotateAboutCenter">
		/// If <c>true</c>, the patterns are rotated about the center of the union of their bounds
		/// If <c>false</c>, the patterns only have their angles updated
		/// </param>
		public void Rotate(IEnumerable<Pattern> patterns, double angle, bool rotateAboutCenter)
		{
			if (IsBusy || NestEditor.IsBusy) return;

			CurrentState = new CommittingChanges();
			NestEditor.CurrentState = new CommittingChanges();

			var oldPatterns = patterns.ToReadOnly();
			// One Lazy shared by every pattern means all of them rotate about the same center,
			// taken from the positions before rotation.
			var bounds = new Lazy<RectangularBounds>(() =>
				new RectangularBounds(oldPatterns.Select(p => p.GetPresentationBounds())));
			var newPatterns = oldPatterns
				.Select(p => GetRotatedPattern(p, angle, bounds, rotateAboutCenter))
				.ToReadOnly();
			var operation = new RotatePatternsReport(oldPatterns, angle, rotateAboutCenter);

			// Restore this after the final completion for rotating patterns
			ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
			NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;

			ReplacePatterns(oldPatterns, newPatterns, operation, GeometryResourceGeneration.New);
		}

		/// <summary>
		/// Applies the specified rotation to the specified patterns without moving them, but notch validity may change.
		/// </summary>
		/// <param name="patterns">The patterns.</param>
		/// <param name="angle">The angle in degrees</param>
		public void RotateDirectly(IEnumerable<Pattern> patterns, double angle)
		{
			if (IsBusy || NestEditor.IsBusy) return;

			var oldPatterns = patterns.ToReadOnly();
			// When every pattern already has the target angle there is no change to record, so no
			// state is entered and no history entry is made.
			if (oldPatterns.All(p => Math.Abs(p.Rotation - angle) < double.Epsilon))
				return;

			CurrentState = new CommittingChanges();
			NestEditor.CurrentState = new CommittingChanges();

			var newPatterns = oldPatterns
				.Select(p => p.With(rotation: angle))
				.ToReadOnly();
			// Passing the absolute angle as the delta means a target of 0 is reported as a reset.
			var operation = new RotatePatternsReport(oldPatterns, angle, false);

			// Restore this after the final completion for rotating patterns
			ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
			NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;

			ReplacePatterns(oldPatterns, newPatterns, operation, GeometryResourceGeneration.New);
		}
	}

	public class RotatePatternsReport : OperationReport
	{
		[ExcludeFromCodeCoverage]
		public RotatePatternsReport(IReadOnlyCollection<Pattern> patterns, double delta, bool rotateAboutCenter)
		{
			SetItems(patterns);

			// Any delta smaller in magnitude than double.Epsilon is treated as zero and labelled a
			// reset.
			var isReset = (Math.Abs(delta) < double.Epsilon);

			Title = isReset
				? GetTitle(Resources.ResetRotationOnPattern, Resources.ResetRotationOnPatterns)
				: GetTitle(Resources.RotatePattern, Resources.RotatePatterns);

			Description = isReset
				? Resources.RotationOfPatternsReset
				: Resources.SelectedPatternsRotated;

			// A negative delta is labelled clockwise and a positive one counter-clockwise.
			ImageName = isReset ? "NoRotation" : delta < 0 ? "RotateCW" : "RotateCCW";

			var parms = isReset
				? "Angle: Reset"
				: $"Angle: {delta:F6}\nRotate About Center: {rotateAboutCenter}";

			Details = ReportHelpers.BuildPatternIdentificationList(parms, patterns);
		}

		public override string Title { get; }
		public override string Description { get; }
		public override string ImageName { get; }
		public override string Details { get; }
	}
}
