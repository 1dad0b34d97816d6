/*
 * Cancels rotating entities about their center or their centroid. A right-button mouse-down with
 * Alt, or with keys from the Alt and Shift pairs, triggers it. It removes the rotation visual from
 * the canvas when the state provides one, then shows all parts of the rotated entities again.
 * Finally it ends bitmap rendering and sets the canceled-operation state.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CancelRotatingEntities : Action
    {
        public CancelRotatingEntities(IEditor editor) : base(editor, false) { }

        public override string Id { get; } = "CancelRotatingEntities";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed,
                    MouseButtonState.Released, MouseButton.Right, 1, new[] { Key.LeftAlt, Key.RightAlt },
                    ModifierKeyState.One);

                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed,
                    MouseButtonState.Released, MouseButton.Right, 1, new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift }, ModifierKeyState.Two);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Any state other than these two rotation states leaves the editor untouched.
            if (!(CurrentState is RotateEntitiesAboutCenter) && !(CurrentState is RotateEntitiesAboutCentroid))
            {
                return;
            }

            // The interface is tested separately, so a rotation state that lacks
            // IRotationVisualProvider just skips removing visuals.
            if (CurrentState is IRotationVisualProvider rotationStateProvider)
            {
                Canvas.RemoveRenderDescriptions(rotationStateProvider.RotationVisual.AllRenderDescriptions, true);
            }

            switch (CurrentState)
            {
                case States.RotateEntitiesAboutCenter rotateAboutCenter:
                    ChangeVisibilityOfEntityParts(rotateAboutCenter.Entities, EntityParts.All, true);
                    // Only the center rotation touches the background photo. With an image loaded
                    // and the setting enabled, the rotation kept on the state is passed to
                    // RotateImage.
                    if (BackgroundPhotoEditor.HasImage && EditingSource.SettingsSource.PatternEditorSettings.IsRotatingBackgroundImageInRotateAction)
                        BackgroundPhotoEditor.RotateImage(rotateAboutCenter.BackgroundPhotoRotation, false);
                    break;
                case States.RotateEntitiesAboutCentroid rotateAboutCentroid:
                    ChangeVisibilityOfEntityParts(rotateAboutCentroid.Entities, EntityParts.All, true);
                    break;
            }
            
            Canvas.EndBitmapRendering();

            CurrentState = new OperationCanceled(false);
        }
    }
}
