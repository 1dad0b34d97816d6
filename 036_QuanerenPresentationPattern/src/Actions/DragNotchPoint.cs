/*
 * Lets the user drag a notch point with the mouse. A mouse-down, optionally with Ctrl or Shift,
 * arrives under SetupId and, while the state is None, caches the closest interactive point as the
 * clicked object if it is a notch point. Drag moves under Id start the drag once
 * InputEventManager.TrackedLength reaches 4. Set-up hides the notch's normal render descriptions,
 * adds the notch point's own descriptions for bitmap rendering, starts bitmap rendering, enters a
 * DragNotchPoint state and clears the cache. After that, every move mutates the notch point to the
 * pointer's canvas position.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;

using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions {

    /// <summary>
    /// Defines the behaviour and commands for the DragNotchPoint input mode.
    /// </summary>
    public sealed class DragNotchPoint : Action {

        #region Constructors

        /// <summary>
        /// Holds no state of its own; InteractiveObjectClicked carries the clicked point between
        /// calls.
        /// </summary>
        public DragNotchPoint(IEditor editor) : base(editor, registerLoaded: false) {
        }
        #endregion


        #region Properties
        public override string Id => nameof(DragNotchPoint);

        public override IEnumerable<Profile> Profiles {
            get {
                // initial set up
                yield return new MouseProfile(SetupId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
                // The Ctrl/Shift variants with the modifier states One and Two let the set-up
                // click register while those keys are held.
                yield return new ModifierMouseProfile(SetupId,
                                                      MouseEvent.MouseDown,
                                                      MouseButtonState.Pressed,
                                                      MouseButtonState.Released,
                                                      new[] { Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift },
                                                      ModifierKeyState.One);
                yield return new ModifierMouseProfile(SetupId,
                                                      MouseEvent.MouseDown,
                                                      MouseButtonState.Pressed,
                                                      MouseButtonState.Released,
                                                      new[] { Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift },
                                                      ModifierKeyState.Two);

                // drag
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
                // The drag profiles also accept Alt and up to three modifiers, so modifiers
                // pressed mid-drag keep the drag going.
                yield return new ModifierMouseProfile(Id,
                                                      MouseEvent.MouseMove,
                                                      MouseButtonState.Pressed,
                                                      MouseButtonState.Released,
                                                      new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightCtrl, Key.RightShift, Key.RightAlt },
                                                      ModifierKeyState.One);

                yield return new ModifierMouseProfile(Id,
                                                      MouseEvent.MouseMove,
                                                      MouseButtonState.Pressed,
                                                      MouseButtonState.Released,
                                                      new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightCtrl, Key.RightShift, Key.RightAlt },
                                                      ModifierKeyState.Two);

                yield return new ModifierMouseProfile(Id,
                                                       MouseEvent.MouseMove,
                                                       MouseButtonState.Pressed,
                                                       MouseButtonState.Released,
                                                       new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightCtrl, Key.RightShift, Key.RightAlt },
                                                       ModifierKeyState.Three);
            }
        }
        #endregion


        #region Methods

        /// <summary>
        /// Checks whether various conditions are met for initiating the dragging
        /// of a notch point.
        /// </summary>
        /// <param name="data">The profile state data associated with the current executed command.</param>
        /// <param name="notchPoint">The located notch point or null if no point exists.</param>
        /// <returns>True if the dragging of a notch point can be executed, false otherwise.</returns>
        private bool HasValidSetupConditions(ProfileData data, out NotchPoint notchPoint) {
            // A point is looked up only on a set-up event and only if none is cached, so the point
            // under the first click is kept even after the pointer leaves it.
            if (data.Profile.ID == SetupId && InteractiveObjectClicked == null) {
                // The as cast yields null when the closest point is not a notch point, which
                // leaves the cache empty so the next set-up event can look again.
                InteractiveObjectClicked = SelectionAssistant.ClosestInteractivePoint as NotchPoint;
            }

            notchPoint = InteractiveObjectClicked as NotchPoint;
            // Below the 4 threshold this returns false while the cached point stays, so a later
            // move can still start the drag; for example, 3.5 fails and 4 passes.
            return notchPoint != null && InputEventManager.TrackedLength >= 4d;
        }

        /// <summary>
        /// Sets up the dragging of the specified notch point.
        /// </summary>
        /// <param name="notchPoint">The notch points to setup dragging for.</param>
        private void SetupDraggingNotchPoint(NotchPoint notchPoint) {
            // modify render descriptions to hide the true notch point
            notchPoint.ParentVisual.DynamicEntities.First(p => p.Key.References(notchPoint.Notch))
                      .Value.ForEach(d => d.IsVisible = false);

            // The notch point's own descriptions are added with the NormalRenderInBitmapRendering
            // flag before bitmap rendering begins.
            Canvas.AddFlaggedRenderDescriptions(notchPoint.RenderDescriptions, RenderDescriptionFlags.NormalRenderInBitmapRendering);
            Canvas.BeginBitmapRendering();

            // From now on Execute takes the mutate branch instead of the set-up checks.
            CurrentState = new States.DragNotchPoint(notchPoint);

            // clear the interactive object update cache
            InteractiveObjectClicked = null;
        }

        public override void Execute(ProfileData data) {
            // States other than None and DragNotchPoint fall through with no effect.
            switch (CurrentState) {
                case None _:
                    if (HasValidSetupConditions(data, out NotchPoint notchPoint)) {
                        SetupDraggingNotchPoint(notchPoint);
                        // The event is marked handled only when a drag actually starts; a failed
                        // check leaves it for other actions.
                        data.IsHandled = true;
                    }

                    break;

                case States.DragNotchPoint dragState:
                    // The tracked screen point is converted through the viewer, so the notch point
                    // is moved in canvas coordinates rather than screen pixels.
                    var point = Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2()).ToPoint2d();
                    // Each move sets the point's position again from the pointer rather than
                    // adding a delta, so missed moves do not cause drift.
                    dragState.NotchPoint.Mutate(point);
                    break;
            }
        }
        #endregion
    }
}
