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
				// Releasing either Shift key, alone or while Alt is held, ends multi-selection.
				yield return new KeyProfile(Id, Key.LeftShift, KeyState.Up);
				yield return new KeyProfile(Id, Key.RightShift, KeyState.Up);
				yield return new ModifierKeyProfile(Id, Key.LeftShift, KeyState.Up, modifiers: new Key[] { Key.LeftAlt, Key.RightAlt }, modifierState: ModifierKeyState.Down);
				yield return new ModifierKeyProfile(Id, Key.RightShift, KeyState.Up, modifiers: new Key[] { Key.LeftAlt, Key.RightAlt }, modifierState: ModifierKeyState.Down);
			}
		}

		public override void Execute(ProfileData data)
		{
			// Only leaves multi-selection; a Shift release in any other state is ignored.
			if (!(CurrentState is SelectingMultipleCopies))
				return;

			CurrentState = new None();
			// The info tip is refreshed after the state change so it reflects the new state.
			Run<RenewCopyInfoTip>();
		}
	}
}
