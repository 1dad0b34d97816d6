/*
 * Leaves the multiple-selection mode when either Shift key is released. Outside
 * SelectingMultipleCopies it does nothing; otherwise the editor returns to None and the copy info
 * tip is refreshed to match the new state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Nesting.States;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class DisableSelectingMultipleCopies : Action
	{
		public DisableSelectingMultipleCopies(IEditor editor) : base(editor) {}

		public override String Id
		{
			get { return "DisableSelectingMultipleCopies"; }
		}

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new KeyProfile(Id, Key.LeftShift, KeyState.Up, false);
				yield return new KeyProfile(Id, Key.RightShift, KeyState.Up, false);
				// Separate profiles with one Alt key held cover a Shift release made while Alt is
				// still down.
				yield return new ModifierKeyProfile(Id, Key.LeftShift, KeyState.Up, false, new Key[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
				yield return new ModifierKeyProfile(Id, Key.RightShift, KeyState.Up, false, new Key[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
			}
		}

		public override void Execute(ProfileData data)
		{
			if (!(CurrentState is SelectingMultipleCopies))
				return;

			CurrentState = new None();
			// The tip is renewed after the state change, so it describes None rather than the
			// selection mode.
			Run<RenewCopyInfoTip>();
		}
	}
}
