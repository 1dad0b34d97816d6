/*
 * Drags the selected copies across the nest. The first pointer move with the button held captures
 * bitmaps of the selection, and once the canvas reports them ready, each later move asks
 * NestHelpers.NestCopies to place the copies against obstructions inside the material bounds.
 * CurrentState drives the flow: None leads to setup, PreparingToTransformCopies waits for the
 * bitmap callback, and States.DragCopies handles moves. On a roll material with a stripe or plaid
 * pattern, the move vector can first be snapped to the pattern repeat.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Nesting.States;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class DragCopies : Action
	{
		/// <summary>
		/// Obstructions the nesting respects. At setup these are the unselected copies minus those
		/// in _overlappingCopies, and a copy is added here once the drag separates it from the
		/// selection.
		/// </summary>
		List<Obstruction> _obstructions;
		/// <summary>
		/// Unselected copies that overlapped the selection when the drag began; they stay out of
		/// _obstructions until the dragged copies stop overlapping them.
		/// </summary>
		List<Copy> _overlappingCopies;
		/// <summary>
		/// The first selected copy's location minus the canvas point of the press; adding it to the
		/// current pointer gives where that copy should land, which keeps the grab offset.
		/// </summary>
		Point2d _centerOffset;
		double _interCopySpacing;
		RectangularBounds _materialBounds;

		public DragCopies(IEditor editor) : base(editor)
		{

		}

		public override string Id => "DragCopies";
		public override IEnumerable<Profile> Profiles
		{
			get
			{
				// Only this profile carries SetupId; the three that follow fire the same move
				// under each modifier key state and carry Id.
				yield return new MouseProfile(SetupId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, MouseButtonState.Released);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
			}
		}

		bool HasValidSetupConditions(ProfileData data)
		{
			// Setup needs the unmodified setup profile, a nestable selection and a tracked length
			// of at least 4; moves from the modifier profiles can only continue a drag that has
			// already started.
			return data.Profile.ID == SetupId &&
				   SelectedCopy != null &&
				   CanNestPatterns &&
				   CurrentCopies.Selected.Any() &&
				   InputEventManager.TrackedLength >= 4;
		}

		void CancelSetup()
		{
			// Ends the bitmap rendering begun in SetupDraggingCopies before going back to None.
			Canvas.EndBitmapRendering();
			CurrentState = new None();
		}

		void CancelOperation()
		{
			// Passed to States.DragCopies as its cancel callback; the cancel action runs before
			// the finalizing one.
			Run<CancelDraggingCopies>();
			Run<FinalizeCanceledOperation>();
		}

		void OnBitmapSetupCompleted(IDictionary<object, Presentation.Core.Rendering.Elements.BitmapDescription> bitmapDescriptions)
		{
			// Runs when bitmap rendering finishes, and the state at that moment decides the
			// outcome; any state other than these two leaves everything as it is.
			switch (CurrentState)
			{
				case States.CancelSetup cancelSetup:

					CancelSetup();
					return;

				case PreparingToTransformCopies preparingToTransformCopies:

					// Keys were supplied as objects in SetupDraggingCopies, so they are cast back
					// to Copy for the drag state.
					var dict = bitmapDescriptions.ToDictionary(p => (Copy)p.Key, p => p.Value);
					CurrentState = new States.DragCopies(dict, CancelOperation);
					return;
			}
		}

		void SetupDraggingCopies()
		{
			// The state is set first so that OnBitmapSetupCompleted can tell the setup is still
			// wanted when it fires.
			CurrentState = new PreparingToTransformCopies(InputEventManager.ClickPoint);

			var copiesToRender = CurrentCopies.Selected.ToDictionary<Copy, object, List<Presentation.Core.Rendering.Elements.RenderDescription>>(c => c, c => CurrentCopies[c].RenderDescriptions.ToList());
			_centerOffset = CurrentCopies.Selected.First().Location - Canvas.Viewer.GetCanvasPoint(InputEventManager.ClickPoint.ToVector2()).ToPoint2d();
			_interCopySpacing = (double)NestDataQuerySource.GetCopySpacing();
			_materialBounds = GetNestBoundsWithEdgeSpacing();
			// Overlap is measured once, at the press, and these copies are left out of the
			// obstructions below.
			_overlappingCopies = NestHelpers.GetOverlappingCopies(CurrentCopies.Selected, CurrentCopies.Unselected);
			_obstructions = GetNestingObstructions(CurrentNest, CurrentCopies.Unselected.Except(_overlappingCopies));

			// Dragging only begins when OnBitmapSetupCompleted is called with the rendered
			// bitmaps.
			Canvas.BeginBitmapRendering(GenerateBitmapOption.BackgroundAndForeground, copiesToRender, BitmapGridConfiguration.Foreground3, OnBitmapSetupCompleted);
		}

		static Point2d SnapToStripeOffsetHorizontal(StripeMaterialPattern pattern, Copy copy, Point2d vector, double offset)
		{
			// The first snapping entity parallel to the horizontal within 0.001 is the reference
			// edge; without one, the vector passes through unsnapped.
			var firstLine = copy.GetSnappingEntities().FirstOrDefault(e => Line2d.HorizontalVector.IsParallel(e.Start, e.End, 0.001, out _));

			if (firstLine is null)
			{
				return vector;
			}

			var position = copy.Location.Y + firstLine.Start.Y - offset;
			// The edge's offset within one repeat, after shifting by the width less two selvages.
			// For example, RepeatWidth 10 and a shifted position of 23 give partial 3.
			var partial = ((double)pattern.Width - pattern.Selvage * 2 + position) % pattern.RepeatWidth;

			// A remainder within 0.01 of a full repeat counts as already being on a boundary.
			if (Math.Abs(partial - pattern.RepeatWidth) < 0.01)
			{
				partial = 0;
			}

			// Only a move of more than half a repeat shifts the copy; smaller moves set Y to zero
			// so the copy stays on its stripe. With partial 3 and repeat 10, a Y of 7 returns 7,
			// -6 returns -3 and 4 returns 0.
			if (Math.Abs(vector.Y) > (pattern.RepeatWidth / 2))
			{
				if (Math.Abs(partial) < 0.01)
				{
					// The edge is already on a boundary, so the copy jumps one whole repeat in the
					// direction of the move.
					return new Point2d(vector.X, vector.Y.Sign() * pattern.RepeatWidth);
				}

				if (vector.Y < 0)
				{
					return new Point2d(vector.X, -partial);
				}

				return new Point2d(vector.X, pattern.RepeatWidth - partial);
			}

			return new Point2d(vector.X, 0);
		}

		static Point2d SnapToStripeOffsetHorizontal(PlaidMaterialPattern pattern, Copy copy, Point2d vector, double offset)
		{
			var firstLine = copy.GetSnappingEntities().FirstOrDefault(e => Line2d.HorizontalVector.IsParallel(e.Start, e.End, 0.001, out _));

			if (firstLine is null)
			{
				return vector;
			}

			var position = (copy.Location.Y + firstLine.Start.Y - offset);
			// Same snapping as the stripe overload, but the remainder is taken on the position
			// directly, with no width or selvage shift, using the vertical repeat.
			var partial = position % pattern.VerticalRepeatWidth;

			if (Math.Abs(partial - pattern.VerticalRepeatWidth) < 0.01)
			{
				partial = 0;
			}

			if (Math.Abs(vector.Y) > (pattern.VerticalRepeatWidth / 2))
			{
				if (Math.Abs(partial) < 0.01)
				{
					return new Point2d(vector.X, vector.Y.Sign() * pattern.VerticalRepeatWidth);
				}

				if (vector.Y < 0)
				{
					return new Point2d(vector.X, -partial);
				}

				return new Point2d(vector.X, pattern.VerticalRepeatWidth - partial);
			}

			return new Point2d(vector.X, 0);
		}

		static Point2d SnapToStripeOffsetVertical(IVerticalStripeMaterialPattern pattern, Copy copy, Point2d vector, double offset)
		{
			// Mirror of the horizontal snap on the X axis: it uses a vertical reference edge and
			// the horizontal repeat, and leaves Y untouched.
			var firstLine = copy.GetSnappingEntities().FirstOrDefault(e => Line2d.VerticalVector.IsParallel(e.Start, e.End, 0.001, out _));

			if (firstLine is null)
			{
				return vector;

			}

			var position = (copy.Location.X + firstLine.Start.X - offset);
			var partial = position % pattern.HorizontalRepeatWidth;

			if (Math.Abs(partial - pattern.HorizontalRepeatWidth) < 0.01)
			{
				partial = 0;
			}

			if (Math.Abs(vector.X) > (pattern.HorizontalRepeatWidth / 2))
			{
				if (Math.Abs(partial) < 0.01)
				{
					return new Point2d(vector.X.Sign() * pattern.HorizontalRepeatWidth, vector.Y);
				}

				if (vector.X < 0)
				{
					return new Point2d(-partial, vector.Y);
				}

				return new Point2d(pattern.HorizontalRepeatWidth - partial, vector.Y);
			}

			return new Point2d(0, vector.Y);
		}

		static Point2d SnapToMaterialPatternHorizontal(RollTemplate template, Copy copy, Point2d vector)
		{
			var materialPattern = template.Pattern;

			if (materialPattern is not null)
			{
				switch (materialPattern)
				{
					// Stripes snap with their Offset and plaids with their VerticalOffset; any
					// other pattern leaves the vector as it is.
					case StripeMaterialPattern stripePattern:
						return SnapToStripeOffsetHorizontal(stripePattern, copy, vector, stripePattern.Offset);

					case PlaidMaterialPattern plaidPattern:
						return SnapToStripeOffsetHorizontal(plaidPattern, copy, vector, plaidPattern.VerticalOffset);
				}
			}

			return vector;
		}

		static Point2d SnapToMaterialPatternVertical(RollTemplate template, Copy copy, Point2d vector)
		{
			if (template.Pattern is IVerticalStripeMaterialPattern pattern)
			{
				return SnapToStripeOffsetVertical(pattern, copy, vector, pattern.HorizontalOffset);
			}

			return vector;
		}

		void ContinueDraggingCopies(States.DragCopies state)
		{
			var copies = state.NestedCopies.Keys;

			//See if any previously overlapping copies are no longer overlapping. If so, remove them.
			foreach (var oc in _overlappingCopies.Except(NestHelpers.GetOverlappingCopies(copies, _overlappingCopies)).ToList())
			{
				// Once separated, the copy is treated as an ordinary obstruction for the rest of
				// the drag.
				_overlappingCopies.Remove(oc);
				_obstructions.Add(new Obstruction(oc, useSpacingOverride: false, spacing: 0, ObstructionType.ExistingCopy, ObstructionCondition.Nestle));
			}

			// The dragged copies are also passed as obstructions, alongside the stored ones.
			var allObstructions = _obstructions.Concat(copies.Select(c => new Obstruction(c, useSpacingOverride: false, spacing: 0, ObstructionType.ExistingCopy, ObstructionCondition.Nestle)));
			var args = new NestingArguments(copies, allObstructions, _materialBounds, CurrentNest.HidePerimeter, _interCopySpacing);
			// Target location of the first copy: the pointer in canvas coordinates plus the grab
			// offset. The vector is how far that copy must move.
			var point = Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2()).ToPoint2d() + _centerOffset;
			var point2 = copies.First().Location;
			var vector = point - point2;

			// Snapping applies only to roll materials. The horizontal snap changes Y and the
			// vertical snap changes X, so with both enabled each axis is snapped once.
			if (ProjectDefinition.Project.CurrentMaterialTemplate is RollTemplate rollTemplate)
			{
				if (SnapCopiesToMaterialPatternHorizontal)
				{
					vector = SnapToMaterialPatternHorizontal(rollTemplate, copies.First(), vector);
				}

				if (SnapCopiesToMaterialPatternVertical)
				{
					vector = SnapToMaterialPatternVertical(rollTemplate, copies.First(), vector);
				}
			}

			// NestCopies maps each moved copy to its new placement; the dictionary entry is
			// rekeyed to the new copy but keeps the bitmap captured at setup.
			foreach (var kvp in NestHelpers.NestCopies(args, vector, IsNestle, nestInPlace: true))
			{
				var oldCopy = kvp.Key;
				var newCopy = kvp.Value;
				var bitmapDescription = state.NestedCopies[oldCopy];

				state.NestedCopies.Remove(oldCopy);
				state.NestedCopies.Add(newCopy, bitmapDescription);

				// The bitmap is translated by the whole distance from where it was captured to the
				// new location, converted to view units, not by this move's step.
				var view = Canvas.Viewer.GetViewVector((newCopy.Location - bitmapDescription.Location).ToVector2());

				state.BitmapDescriptions[bitmapDescription].Transform = SharpDX.Matrix3x2.Translation(view);
			}

			NestedBorderGraphic?.Transform();
		}

		public override void Execute(ProfileData data)
		{
			// While the state is PreparingToTransformCopies, moves fall through both cases and are
			// ignored.
			switch (CurrentState)
			{
				case None when HasValidSetupConditions(data):

					SetupDraggingCopies();
					return;

				case States.DragCopies state:

					ContinueDraggingCopies(state);
					return;
			}
		}
	}
}
