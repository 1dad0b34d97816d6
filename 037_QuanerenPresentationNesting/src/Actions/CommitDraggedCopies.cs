/*
 * Commits a drag of copies when the left mouse button is released, with or without modifier keys.
 * If the editor is only preparing to transform copies, the release moves it to a cancel-setup
 * state and replaces nothing. If a drag is under way, the editor enters a committing state, swaps
 * the original copies for their dragged counterparts and records a report. The state returns to
 * None only once the editor raises ChangesCompleted, when bitmap rendering ends and the copy info
 * tip is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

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
	public class CommitDraggedCopies : Action
	{
		public CommitDraggedCopies(IEditor editor) : base(editor) {}

		public override String Id
		{
			get { return "CommitDraggedCopies"; }
		}

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				// Each profile matches a left-button release under a different modifier
				// combination, so the drag commits whichever of these modifiers were held; the key
				// array names the candidate modifiers and the state gives how many of them are
				// down.
				yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new Key[] { Key.LeftCtrl, Key.LeftAlt, Key.RightCtrl, Key.RightAlt }, modifierState: ModifierKeyState.One);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new Key[] { Key.LeftCtrl, Key.LeftAlt, Key.RightCtrl, Key.RightAlt }, modifierState: ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new Key[] { Key.LeftShift, Key.LeftAlt, Key.RightShift, Key.RightAlt }, modifierState: ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new Key[] { Key.LeftShift, Key.LeftCtrl, Key.RightShift, Key.RightCtrl }, modifierState: ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, modifierState: ModifierKeyState.Three);
			}
		}

		/// <summary>
		/// Unsubscribes itself on its first call, so a later completion raised for another action
		/// does not rerun this cleanup.
		/// </summary>
		private void Editor_ChangesCompleted(Object sender, ChangesCompletedEventArgs e)
		{
			ChangesCompleted -= Editor_ChangesCompleted;
			Canvas.EndBitmapRendering();
			// The editor stays in CommittingChanges until this point, and Execute's switch ignores
			// that state.
			CurrentState = new None();
			Run<RenewCopyInfoTip>();
		}

		public override void Execute(ProfileData data)
		{
			switch (CurrentState)
			{
				// The button came up before a drag began, so no copies moved and there is nothing
				// to replace.
				case PreparingToTransformCopies _:
					CurrentState = new CancelSetup();
					break;

				case States.DragCopies dragCopies:
					CurrentState = new CommittingChanges();
					// NestedCopies maps each dragged copy (key) to the copy it came from (value);
					// reading Values and Keys from the same dictionary gives old and new lists in
					// corresponding order.
					ReadOnlyCollection<Copy> oldCopies = dragCopies.NestedCopies.Values.ToReadOnly();
					ReadOnlyCollection<Copy> newCopies = dragCopies.NestedCopies.Keys.ToReadOnly();
					var report = new CommitDraggedCopiesReport(oldCopies, newCopies);
					// Subscribed before ReplaceCopies, so a completion raised during that call
					// still reaches the handler.
					ChangesCompleted += Editor_ChangesCompleted;
					ReplaceCopies(oldCopies, newCopies, report);

					break;
			}
		}
	}
}
