/*
 * Aborts a rotation of patterns about their center or centroid when the right button is pressed
 * with an Alt key held; the second profile adds the Shift keys to the modifier set with
 * ModifierKeyState.Two. Instead of None it leaves OperationCanceled, and FinalizeCanceledOperation
 * turns that into None once the left button or a modifier key is released.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Project.States;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Project.Actions
{
	public sealed class CancelRotatingPatterns : Action
	{
		public CancelRotatingPatterns(IEditor editor) : base(editor)
		{
		}

		public override string Id => nameof(CancelRotatingPatterns);

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed, MouseButtonState.Released, MouseButton.Right, 1, new Key[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed, MouseButtonState.Released, MouseButton.Right, 1, new Key[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift }, ModifierKeyState.Two);
			}
		}

		public override void Execute(ProfileData data)
		{
			if (!(CurrentState is States.RotatePatternsAboutCenter) && !(CurrentState is States.RotatePatternsAboutCentroid)) return;

			// Unlike the import cancel, no render descriptions are disposed here; only bitmap
			// rendering is ended.
			Canvas.EndBitmapRendering();
			CurrentState = new OperationCanceled();
		}
	}
}
