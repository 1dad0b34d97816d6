/*
 * Moves the preview bitmap of patterns being imported so it follows the pointer. It acts only
 * while CurrentState is States.DragPatternsImporting. Each move sets the bitmap transform to a
 * fresh translation from the centre of the view to the tracked pointer, so translations are
 * absolute and do not add up across moves.
 */
using System.Collections.Generic;
using System.Windows.Input;

using SharpDX;

using Quaneren.Core.Geometry;

using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;

using Quaneren.Presentation.Project.States;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class DragPatternsImporting : Action
    {
        public DragPatternsImporting(IEditor editor)
            : base(editor)
        { }

        public override string Id { get { return "DragPatternsImporting"; } }

        /// <summary>
        /// Eight profiles cover mouse moves with no button pressed and with the first listed button
        /// pressed, each bare and with one, two or three modifier keys, so the preview keeps
        /// following the pointer whatever is held.
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.One);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.Two);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.Three);

                yield return new MouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.One);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.Two);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.Three);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Any other state returns at once, so these profiles do nothing outside an import
            // drag.
            if (CurrentState is not States.DragPatternsImporting dragState)
            {
                return;
            }

            // The offset is measured from the view's centre, not from a click point. For a view of
            // 800 by 600 and a pointer at (500, 200), the centre is (400, 300) and the bitmap
            // moves by (100, -100). A pointer at the centre gives no translation.
            Vector2 offset = (InputEventManager.TrackedPoint.ToPoint() - new Point2d(
                View.ActualWidth / 2d, View.ActualHeight / 2d)).ToVector2();

            dragState.BitmapDescription.Transform = Matrix3x2.Translation(offset);
        }
    }
}
