/*
 * Commits a rotation of the selected copies about a shared center when an Alt key or the left
 * button is released. Execute acts only in the RotateCopiesAboutCenter state. A single selected
 * copy with zero angle just leaves that state; otherwise every selected copy goes through
 * RotateCopy and the originals are replaced in one step with a report. Cleanup ends bitmap
 * rendering, resets tracked points, returns to None and refreshes the tip. It runs at once or from
 * the self-unsubscribing ChangesCompleted handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Nesting.States;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class CommitRotatedCopiesAboutCenter : Action
	{
		public CommitRotatedCopiesAboutCenter(IEditor editor) : base(editor) {}

		public override String Id
		{
			get { return "CommitRotatedCopiesAboutCenter"; }
		}

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new KeyProfile(Id, Key.LeftAlt, KeyState.Up, false);
				yield return new KeyProfile(Id, Key.RightAlt, KeyState.Up, false);
				yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new Key[] { Key.LeftAlt, Key.RightAlt }, modifierState: ModifierKeyState.One);
			}
		}

		public static Copy RotateCopy(Copy copy, Point2d center, Double rotationDelta)
		{
			GetRotatedCopyInfo(copy, center, rotationDelta, out Point2d newLocation, out Double newRotation);
			return copy.WithLocation(newLocation).WithRotation(newRotation);
		}

		/// <summary>
		/// For a copy flipped on X or Y, the delta added to its own rotation is negated. E.g.
		/// rotation 30 with delta 10 gives 40 unflipped and 20 flipped, and ConstrainAngle then
		/// normalizes the sum.
		/// </summary>
		public static void GetRotatedCopyInfo(Copy copy, Point2d about, Double rotationDelta, out Point2d newLocation, out Double newRotation)
		{
			// The location always turns by the unnegated delta; only the copy's own angle depends
			// on the flip.
			newLocation = copy.Location.RotateAbout(about, rotationDelta);

			switch (copy.Flip)
			{
				case Axis.X:
				case Axis.Y:
					rotationDelta = -rotationDelta;

					break;

				default:

					break;
			}

			newRotation = (copy.Rotation + rotationDelta).ConstrainAngle();
		}

		private static Boolean HasRotation(States.RotateCopiesAboutCenter state)
		{
			// There is no tolerance: any non-zero angle, however small, counts as a rotation.
			return Math.Abs(state.Angle) > 0;
		}

		private void CleanupState()
		{
			Canvas.EndBitmapRendering();
			InputEventManager.ResetPointsToTracked();
			CurrentState = new None();
			Run<RenewCopyInfoTip>();
		}

		private void Editor_ChangesCompleted(Object sender, ChangesCompletedEventArgs e)
		{
			ChangesCompleted -= Editor_ChangesCompleted;
			CleanupState();
		}

		public override void Execute(ProfileData data)
		{
			if (!(CurrentState is States.RotateCopiesAboutCenter state))
				return;

			// A single unturned copy is left alone with no undo entry, but with several copies
			// selected a zero-angle commit still goes ahead.
			if (CurrentCopies.Selected.Count == 1 && !HasRotation(state))
			{
				CleanupState();

				return;
			}

			CurrentState = new CommittingChanges();

			ReadOnlyCollection<Copy> oldCopies = CurrentCopies.Selected.ToReadOnly();
			// Each new copy is derived from the old copy at the same position, so both lists keep
			// the selection's order.
			ReadOnlyCollection<Copy> newCopies = CurrentCopies.Selected.Select(c => RotateCopy(c, state.Center, state.Angle)).ToReadOnly();
			var report = new CommitRotatedCopiesAboutCenterReport(oldCopies, state.Center, state.Angle);
			// Subscribed before ReplaceCopies, so a completion raised during that call is not
			// missed.
			ChangesCompleted += Editor_ChangesCompleted;
			ReplaceCopies(oldCopies, newCopies, report);
		}
	}
}
