/*
 * Leaves the OperationCanceled state that CancelRotatingPatterns sets, once the left mouse button
 * or any Alt, Shift or Ctrl key goes up. Until such a release the editor stays in
 * OperationCanceled, and other actions guarded on None do nothing.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Project.States;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Project.Actions
{
	public sealed class FinalizeCanceledOperation : Action
	{
		public FinalizeCanceledOperation(IEditor editor) : base(editor)
		{
		}

		public override string Id => nameof(FinalizeCanceledOperation);

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);

				// Both keys of each modifier pair are bound, so releasing either side ends the
				// cancel.
				yield return new KeyProfile(Id, Key.LeftAlt, KeyState.Up, false);
				yield return new KeyProfile(Id, Key.RightAlt, KeyState.Up, false);

				yield return new KeyProfile(Id, Key.LeftShift, KeyState.Up, false);
				yield return new KeyProfile(Id, Key.RightShift, KeyState.Up, false);

				yield return new KeyProfile(Id, Key.LeftCtrl, KeyState.Up, false);
				yield return new KeyProfile(Id, Key.RightCtrl, KeyState.Up, false);
			}
		}

		public override void Execute(ProfileData data)
		{
			if (!(CurrentState is OperationCanceled)) return;

			CurrentState = new None();

			InputEventManager.ResetPointsToTracked();
		}
	}
}
