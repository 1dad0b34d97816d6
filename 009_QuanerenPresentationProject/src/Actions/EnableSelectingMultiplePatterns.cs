/*
 * Pressing either Shift key in the idle state enters SelectingMultiplePatterns and refreshes the
 * pattern info tip. DisableSelectingMultiplePatterns leaves that state when Shift is released.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Project.States;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Project.Actions
{
	public sealed class EnableSelectingMultiplePatterns : Action
	{
		public EnableSelectingMultiplePatterns(IEditor editor) : base(editor)
		{
		}

		public override string Id => nameof(EnableSelectingMultiplePatterns);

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
			if (!(CurrentState is None)) return;

			// A held Ctrl or Alt, read live from the keyboard, blocks the switch, so Shift chords
			// with those keys do not start multi-select.
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) return;

			CurrentState = new SelectingMultiplePatterns();

			this.Run<RenewPatternInfoTip>();
		}
	}
}
