/*
 * Ctrl+F12 zooms the view to copies, and only when the editor is idle.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Project.Actions
{
	public sealed class ZoomToCopies : Action
	{
		public ZoomToCopies(IEditor editor) : base(editor)
		{
		}

		public override string Id => nameof(ZoomToCopies);

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new ModifierKeyProfile(Id, Key.F12, KeyState.Down, false, new Key[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
			}
		}

		public override void Execute(ProfileData data)
		{
			if (!(CurrentState is None)) return;

			// This call resolves to an extension method, because a class cannot declare a member
			// named after itself, so it is not recursion.
			this.ZoomToCopies();
		}
	}
}
