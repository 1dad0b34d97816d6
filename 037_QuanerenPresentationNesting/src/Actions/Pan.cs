/*
 * Pans the canvas while the mouse moves with the third tracked button held. It acts only while the
 * editor's current state is the Pan state, which supplies the point where the drag began.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Nesting.States;
using System.Collections.Generic;
using System.Windows.Input;
using PanState = Quaneren.Presentation.Nesting.States.Pan;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class Pan : Action
	{
		public Pan(IEditor editor) : base(editor)
		{
		}

		public override string Id
		{
			get
			{
				return nameof(Pan);
			}
		}

		/// <summary>
		/// Yields one plain mouse profile and three modifier variants of the same move gesture. The
		/// variants match the move with ModifierKeyState One, Two and Three over
		/// ModifierMouseProfile.AllModifiers, each tied to MouseButton.Middle.
		/// </summary>
		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new MouseProfile(
						Id,
						MouseEvent.MouseMove,
						MouseButtonState.Released,
						MouseButtonState.Released,
						MouseButtonState.Pressed
				);

				yield return new ModifierMouseProfile(
						Id,
						MouseEvent.MouseMove,
						MouseButtonState.Released,
						MouseButtonState.Released,
						MouseButtonState.Pressed,
						MouseButton.Middle,
						1,
						ModifierMouseProfile.AllModifiers,
						ModifierKeyState.One
				);

				yield return new ModifierMouseProfile(
						Id,
						MouseEvent.MouseMove,
						MouseButtonState.Released,
						MouseButtonState.Released,
						MouseButtonState.Pressed,
						MouseButton.Middle,
						1,
						ModifierMouseProfile.AllModifiers,
						ModifierKeyState.Two
				);

				yield return new ModifierMouseProfile(
						Id,
						MouseEvent.MouseMove,
						MouseButtonState.Released,
						MouseButtonState.Released,
						MouseButtonState.Pressed,
						MouseButton.Middle,
						1,
						ModifierMouseProfile.AllModifiers,
						ModifierKeyState.Three
				);
			}
		}

		public override void Execute(ProfileData data)
		{
			var pan = CurrentState as PanState;

			// Moves outside a pan drag are ignored, as is every move in Scrollable view mode.
			if (pan == null || ViewMode == NestEditorViewMode.Scrollable)
			{
				return;
			}

			// The shift is measured from the click point, not from the previous move. For example,
			// a click at (100,50) and a tracked point at (130,40) pan by (30,-10).
			Canvas.Pan((InputEventManager.TrackedPoint - pan.ClickPoint).ToVector2());
		}
	}
}
