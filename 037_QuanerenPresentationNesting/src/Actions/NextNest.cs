/*
 * Binds Ctrl+Right and Ctrl+Left to moving to the next and previous nest. Each action only
 * forwards to the editor's NextNestCommand or PreviousNestCommand with a null parameter, and only
 * while the editor is in None and the command's CanExecute returns true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class NextNest : Action
	{
		public NextNest(IEditor editor) : base(editor) {}

		public override String Id
		{
			get { return "NextNest"; }
		}

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				// Requires one Ctrl key, whereas the nestle arrow profiles use no modifier or one
				// Shift.
				yield return new ModifierKeyProfile(Id, Key.Right, KeyState.Down, false, new Key[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
			}
		}

		public override void Execute(ProfileData data)
		{
			if (CurrentState is None && NextNestCommand.CanExecute(null))
				NextNestCommand.Execute(null);
		}
	}

	/// <summary>
	/// Mirror of NextNest on the Left arrow, with the same None-state and CanExecute guard.
	/// </summary>
	public class PreviousNest : Action
	{
		public PreviousNest(IEditor editor) : base(editor) {}

		public override String Id
		{
			get { return "PreviousNest"; }
		}

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new ModifierKeyProfile(Id, Key.Left, KeyState.Down, false, new Key[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
			}
		}

		public override void Execute(ProfileData data)
		{
			if (CurrentState is None && PreviousNestCommand.CanExecute(null))
				PreviousNestCommand.Execute(null);
		}
	}
}
