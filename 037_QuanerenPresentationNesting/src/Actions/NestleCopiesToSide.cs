/*
 * Moves the selected copies toward one side when an arrow key is pressed, either alone or with one
 * Shift key. The key becomes an unbounded displacement along one axis and a report is built. The
 * editor then enters CommittingChanges, and Shift chooses NestleAndCompactCopies over
 * NestleCopies. A shared ChangesCompleted handler takes the editor out of the committing state
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Nesting.States;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class NestleCopiesToSide : Action
	{
		public NestleCopiesToSide(IEditor editor) : base(editor) {}

		public override String Id
		{
			get { return "NestleCopiesToSide"; }
		}

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new KeyProfile(Id, Key.Left, KeyState.Down, false);
				yield return new ModifierKeyProfile(Id, Key.Left, KeyState.Down, false, new Key[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
				yield return new KeyProfile(Id, Key.Right, KeyState.Down, false);
				yield return new ModifierKeyProfile(Id, Key.Right, KeyState.Down, false, new Key[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
				yield return new KeyProfile(Id, Key.Up, KeyState.Down, false);
				yield return new ModifierKeyProfile(Id, Key.Up, KeyState.Down, false, new Key[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
				yield return new KeyProfile(Id, Key.Down, KeyState.Down, false);
				yield return new ModifierKeyProfile(Id, Key.Down, KeyState.Down, false, new Key[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
			}
		}

		/// <summary>
		/// The displacement has no finite length; only its axis and sign are fixed, e.g. Left gives
		/// (-∞, 0) and Up gives (0, +∞), so Up points toward increasing Y.
		/// </summary>
		private static Point2d GetDisplacement(Key key)
		{
			switch (key)
			{
				case Key.Left:
					return new Point2d(Double.NegativeInfinity, 0.0);
				case Key.Right:
					return new Point2d(Double.PositiveInfinity, 0.0);
				case Key.Up:
					return new Point2d(0.0, Double.PositiveInfinity);
				case Key.Down:
					return new Point2d(0.0, Double.NegativeInfinity);
				default:
					// Not reached through this action's profiles, which bind only the four arrow
					// keys.
					throw new ArgumentOutOfRangeException(nameof(key));
			}
		}

		public override void Execute(ProfileData data)
		{
			// Only None or SelectingMultipleCopies with at least one selected copy qualify; an
			// empty selection leaves the state untouched.
			if ((!(CurrentState is None || CurrentState is SelectingMultipleCopies) || !CurrentCopies.Selected.Any()))
				return;

			CurrentState = new CommittingChanges();
			// Every profile here is a KeyProfile; the Shift variants pass this cast because
			// ModifierKeyProfile is one too, which the is-check below relies on.
			var p = (KeyProfile)(data.Profile);
			Point2d displacement = GetDisplacement(p.Key);
			var report = new NestleCopiesToSideReport(p.Key, CurrentCopies.Selected, displacement);
			// Subscribed before the nestle call, so a completion raised during it is not missed.
			ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;

			// Shift picks the compacting variant, which receives the same selection, displacement
			// and report.
			if (p is ModifierKeyProfile)
				NestleAndCompactCopies(CurrentCopies.Selected, displacement, report);
			else
				NestleCopies(CurrentCopies.Selected, displacement, report);
		}
	}
}
