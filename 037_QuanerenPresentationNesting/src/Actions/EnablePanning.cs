/*
 * Starts panning when the middle mouse button goes down, with or without modifier keys. It acts
 * only from the idle or multi-copy-selection state and never in the Scrollable view mode. It
 * switches the canvas into pan mode and records the press point in a Pan state, which PanRulers
 * later reads to move the rulers.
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
	public class EnablePanning : Action
	{
		public EnablePanning(IEditor editor) : base(editor)
		{

		}

		public override string Id => "EnablePanning";
		public override IEnumerable<Core.Inputs.Profile> Profiles
		{
			get
			{
				yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
				// The modifier variants name the middle button explicitly and repeat the press for
				// each modifier key state.
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Middle, 1, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Middle, 1, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Middle, 1, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
			}
		}

		public override void Execute(ProfileData data)
		{
			if ((CurrentState is None || CurrentState is SelectingMultipleCopies) && ViewMode != NestEditorViewMode.Scrollable)
			{
				Canvas.Pan(true);
				// The ClickPoint stored here is the fixed origin that PanRulers subtracts on every
				// move.
				CurrentState = new States.Pan(InputEventManager.ClickPoint);
			}
		}
	}
}
