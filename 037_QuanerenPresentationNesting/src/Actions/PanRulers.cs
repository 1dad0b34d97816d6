/*
 * Moves both rulers while the middle button is held during a pan. It acts only in the Pan state
 * created by EnablePanning, and only when the view mode is the enum's default value, which is a
 * narrower test than the one EnablePanning applies.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Nesting.States;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class PanRulers : Action
	{
		public PanRulers(IEditor editor) : base(editor)
		{

		}

		public override string Id => "PanRulers";
		public override IEnumerable<Core.Inputs.Profile> Profiles
		{
			get
			{
				yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Middle, 1, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Middle, 1, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Middle, 1, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
			}
		}

		public override void Execute(ProfileData data)
		{
			// In any other state or view mode, the move is ignored.
			if (CurrentState is not States.Pan pan || ViewMode != default(NestEditorViewMode))
			{
				return;
			}

			// The translation is the total offset from the press, not this move's delta: a press
			// at (100, 50) and a tracked point of (130, 40) give both rulers (30, -10).
			var translatation = InputEventManager.TrackedPoint - pan.ClickPoint;
			// Either ruler may be missing, and a missing one is skipped.
			VerticalRuler?.TranslatePosition(translatation);
			HorizontalRuler?.TranslatePosition(translatation);
		}
	}
}
