/*
 * Opens the pattern editor from its mouse-down profile. A drag setup still waiting in
 * PreparingToTransformCopies is dropped back to None, the copy info tip is hidden if shown, and
 * EditPatternCommand runs when it can execute.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Nesting.States;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class EditCopySource : Action
	{
		public EditCopySource(IEditor editor) : base(editor)
		{

		}

		public override string Id => "EditCopySource";
		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, 2);
			}
		}

		public override void Execute(ProfileData data)
		{
			if (CurrentState is PreparingToTransformCopies)
			{
				// With the state now None, a pending DragCopies bitmap callback matches neither of
				// its cases and never starts the drag.
				CurrentState = new None();
			}

			if (CurrentState is None && (EditPatternCommand?.CanExecute(null) ?? false))
			{
				if (CopyInfoTipView.Visibility == Visibility.Visible)
				{
					CopyInfoTipView.Visibility = Visibility.Hidden;
				}

				EditPatternCommand.Execute(null);
			}
		}
	}
}
