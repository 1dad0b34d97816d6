/*
 * Zooms the canvas out at the pointer on wheel down or the Subtract key. It mirrors ZoomIn: while
 * the editor is busy, it zooms only if the current state's type equals one of the constructor's
 * allowed types. An empty list lets every state through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class ZoomOut : Action
    {
        private readonly IReadOnlyCollection<Type> _allowedStateTypes;

        public ZoomOut(IEditor editor, params Type[] allowedStateTypes)
            : base(editor, false)
        {
            // With no types passed, the list is empty and the busy check never stops the zoom.
            _allowedStateTypes = allowedStateTypes.ToList().AsReadOnly();
        }

        public override string Id => nameof(ZoomOut);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseWheelProfile(Id,
                                                   WheelDirection.Down);
                yield return new KeyProfile(Id,
                                            Key.Subtract,
                                            KeyState.Down,
                                            false);
            }
        }

        private bool HasAllowedStates()
        {
            // Compares exact runtime types. Example: with [MarqueeSelecting] allowed and the
            // editor busy, a SelectingElement state blocks the zoom.
            return !_allowedStateTypes.Any() || _allowedStateTypes.Any(t => CurrentState.GetType() == t);
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy && !HasAllowedStates())
            {
                return;
            }

            // The keyboard shortcut also zooms at the last tracked pointer position, not at the
            // view centre.
            Canvas.ZoomOut(InputEventManager.TrackedPoint.ToVector2());
        }
    }
}
