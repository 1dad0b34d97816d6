/*
 * Keeps both rulers' target marker at the tracked mouse point while the mouse moves. Moves are
 * matched with both tracked buttons released, or with the first pressed and the second released.
 * The pressed case matches alone, with LeftAlt, or with LeftAlt and LeftShift.
 */
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Nesting.Actions
{
	public class RenewRulerTargetLocation : Action
	{
		public RenewRulerTargetLocation(IEditor editor) : base(editor)
		{
		}

		public override string Id
		{
			get
			{
				return nameof(RenewRulerTargetLocation);
			}
		}

		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new MouseProfile(
						Id,
						MouseEvent.MouseMove,
						MouseButtonState.Released,
						MouseButtonState.Released
				);

				yield return new MouseProfile(
						Id,
						MouseEvent.MouseMove,
						MouseButtonState.Pressed,
						MouseButtonState.Released
				);

				// ModifierKeyState One and Two pair with one and two listed keys, giving the Alt
				// and Alt+Shift variants of the pressed-button move.
				yield return new ModifierMouseProfile(
						Id,
						MouseEvent.MouseMove,
						MouseButtonState.Pressed,
						MouseButtonState.Released,
						new[] { Key.LeftAlt },
						ModifierKeyState.One
				);

				yield return new ModifierMouseProfile(
						Id,
						MouseEvent.MouseMove,
						MouseButtonState.Pressed,
						MouseButtonState.Released,
						new[] { Key.LeftAlt, Key.LeftShift },
						ModifierKeyState.Two
				);
			}
		}

		/// <summary>
		/// Each ruler is optional and is updated only when present. Both get the same point, so
		/// their markers track the same cursor position.
		/// </summary>
		public override void Execute(ProfileData data)
		{
			if (VerticalRuler != null)
			{
				VerticalRuler.TargetLocation = InputEventManager.TrackedPoint;
			}

			if (HorizontalRuler != null)
			{
				HorizontalRuler.TargetLocation = InputEventManager.TrackedPoint;
			}
		}
	}
}
