/*
 * Clears the copy selection when Escape goes down, but only while the editor is idle in None and
 * only if no earlier handler has already marked the key event handled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class DeselectAllCopies : Action
	{
		public DeselectAllCopies(IEditor editor) : base(editor) {}

		public override string Id
		{
			get { return "DeselectAllCopies"; }
		}

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new KeyProfile(Id, Key.Escape, KeyState.Down, false);
			}
		}

		public override void Execute(ProfileData data)
		{
			// The Handled check keeps one Escape press from doing an earlier handler's job and
			// also deselecting.
			if (CurrentState is None && !(data.EventArgs is KeyEventArgs && ((KeyEventArgs)data.EventArgs).Handled))
				DeselectAllCopies();
		}
	}
}
