/*
 * Re-applies the last undone change on Ctrl+Y or Ctrl+Shift+Z.
 */
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class Redo : Action
	{
		public Redo(IEditor editor) : base(editor)
		{
		}

		public override string Id
		{
			get
			{
				return nameof(Redo);
			}
		}

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new ModifierKeyProfile(
						Id,
						Key.Y,
						KeyState.Down,
						false,
						new[] { Key.LeftCtrl, Key.RightCtrl },
						ModifierKeyState.One
				);

				// ModifierKeyState.Two with both Ctrl and Shift keys listed makes this the
				// Ctrl+Shift+Z binding.
				yield return new ModifierKeyProfile(
						Id,
						Key.Z,
						KeyState.Down,
						false,
						new[] { Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift },
						ModifierKeyState.Two
				);
			}
		}

		public override void Execute(ProfileData data)
		{
			// A redo is refused during any other state, such as a pan or a pending commit, so
			// history never shifts under an unfinished operation.
			if (!(CurrentState is None))
			{
				return;
			}

			UndoRedoManager.Redo();
		}
	}
}
