/*
 * Enters the multiple-selection mode when either Shift key goes down, then refreshes the copy info
 * tip. It acts only from the None state and does nothing while any Ctrl or Alt key is down, so
 * Shift combined with those keys leaves the mode unchanged.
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
	public class EnableSelectingMultipleCopies : Action
	{
		public EnableSelectingMultipleCopies(IEditor editor) : base(editor) {}

		public override String Id
		{
			get { return "EnableSelectingMultipleCopies"; }
		}

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new KeyProfile(Id, Key.LeftShift, KeyState.Down, false);
				yield return new KeyProfile(Id, Key.RightShift, KeyState.Down, false);
			}
		}

		public override void Execute(ProfileData data)
		{
			// Ctrl and Alt are read from the live keyboard state at the moment Execute runs.
			if (!(CurrentState is None) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)
				|| Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
			{
				return;
			}

			CurrentState = new SelectingMultipleCopies();
			Run<RenewCopyInfoTip>();
		}
	}
}
