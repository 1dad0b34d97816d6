/*
 * Editor state that can carry a BitmapDescription; the parameterless constructor leaves it null.
 * It overrides two State defaults: it disallows a state change on lost keyboard focus and ignores
 * the mouse capture interface.
 */
using System;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Core.Editors.States
{
	public sealed class CommittingChanges : State
	{
		public CommittingChanges() { }

		public CommittingChanges(BitmapDescription bitmapDescription)
		{
			BitmapDescription = bitmapDescription ?? throw new ArgumentNullException(nameof(bitmapDescription));
		}

		public BitmapDescription BitmapDescription { get; }

		public override bool AllowStateToChangeOnLostKeyboardFocus { get; } = false;

		public override bool IgnoreMouseCaptureInterface { get; } = true;
	}
}
