/*
 * Starts angle snapping for a single line or polyline endpoint while Ctrl and Alt are held with
 * the left mouse button down. Execute takes one of two routes. If the editor is already snapping
 * or axis-dragging exactly one geometry point, that point is taken over: any axis guides are
 * removed and the point is moved to the pointer. Otherwise the closest interactive point under the
 * cursor is used. Both routes pass the point, the snap controller and the configured radial
 * snapping delta to SnapGeometryPointToAngleHelper.BuildAndBeginSnapping, which builds and starts
 * the snapping state.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
    using System;
    using Action = Quaneren.Presentation.Pattern.Action;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.ExtensionMethods;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
    using Quaneren.Presentation.Core.Rendering.Extensions;
    using Quaneren.Presentation.Pattern.States;
    using GalaSoft.MvvmLight.Ioc;

    /// <summary>
    /// Defines an action that begins snapping the nearest or selected geometry point to certain angles from another geometry point.
    /// </summary>
    public sealed class BeginSnappingGeometryPointToAngle : Action
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BeginSnappingGeometryPointToAngle"/> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        public BeginSnappingGeometryPointToAngle(IEditor editor) : base(editor)
        {
        }

        /// <summary>
        /// Gets the unique ID of this action.
        /// </summary>
        public override string Id { get; } = nameof(BeginSnappingGeometryPointToAngle);

        /// <summary>
        /// Gets the profiles that represent the inputs that are awaited to execute this
        /// action.
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            // Each side's Ctrl and Alt pair is given as its own profile, for both mouse move and
            // mouse down with the left button pressed.
            get
            {
                // Mouse-move profiles let snapping start when the modifiers are pressed or held
                // during a drag that is already running, not only on a fresh click.
                yield return new ModifierMouseProfile(Id,
                                                      MouseEvent.MouseMove,
                                                      MouseButtonState.Pressed,
                                                      MouseButtonState.Released,
                                                      new[] { Key.LeftCtrl, Key.LeftAlt },
                                                      ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id,
                                                      MouseEvent.MouseMove,
                                                      MouseButtonState.Pressed,
                                                      MouseButtonState.Released,
                                                      new[] { Key.RightCtrl, Key.RightAlt },
                                                      ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id,
                                                      MouseEvent.MouseDown,
                                                      MouseButtonState.Pressed,
                                                      MouseButtonState.Released,
                                                      new[] { Key.LeftCtrl, Key.LeftAlt },
                                                      ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id,
                                                      MouseEvent.MouseDown,
                                                      MouseButtonState.Pressed,
                                                      MouseButtonState.Released,
                                                      new[] { Key.RightCtrl, Key.RightAlt },
                                                      ModifierKeyState.Two);
                // Key releases also reach Execute. When a release leaves Ctrl or Alt missing from
                // CurrentModifierFlags, both checks in Execute fail and nothing happens.
                yield return new KeyProfile(Id, Key.LeftCtrl, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.LeftAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightCtrl, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightAlt, KeyState.Up, false);
            }
        }

        /// <summary>
        /// Only Start or End points qualify, and only when the parent visual's entity is a
        /// LineEntity or PolyEntity. Every other point type or entity kind is rejected.
        /// </summary>
        private static bool IsGeometryPointSupported(GeometryPoint geometryPoint) =>
            (geometryPoint.PointType == GeometryPointType.Start ||
             geometryPoint.PointType == GeometryPointType.End) &&
            (geometryPoint.ParentVisual.Entity is LineEntity ||
             geometryPoint.ParentVisual.Entity is PolyEntity);

        /// <summary>
        /// Takes over a point only when the running snapping or axis-drag state holds exactly one
        /// point. With zero or several points, or in any other state, it returns null and the
        /// transition is abandoned.
        /// </summary>
        private GeometryPoint GetGeometryPointFromCurrentState()
        {
            switch (CurrentState)
            {
                case States.SnapGeometryPoints state:
                {
                    return state.GeometryPoints.Count != 1 ? null : state.GeometryPoints.First();
                }
                case States.DragGeometryPointsAlongAxis state:
                {
                    return state.GeometryPoints.Count != 1 ? null : state.GeometryPoints.First();
                }
                default:
                    return null;
            }
        }

        /// <summary>
        /// HasFlag tests presence only, so extra modifiers do not block this path, unlike the exact
        /// equality test in Execute. Both required states are the ones
        /// GetGeometryPointFromCurrentState can read a point from.
        /// </summary>
        private bool CanTransitionFromOtherState() => Mouse.LeftButton == MouseButtonState.Pressed &&
                                                      CurrentModifierFlags.HasFlag(ModifierFlags.Alt) &&
                                                      CurrentModifierFlags.HasFlag(ModifierFlags.Ctrl) &&
                                                      (CurrentState is States.SnapGeometryPoints ||
                                                       CurrentState is States.DragGeometryPointsAlongAxis);

        private void TransitionFromOtherState()
        {
            var geometryPoint = GetGeometryPointFromCurrentState();

            if (geometryPoint == null || !IsGeometryPointSupported(geometryPoint))
            {
                return;
            }

            // Only the axis-drag state owns guide render descriptions here; they are removed
            // before snapping replaces that state.
            if (CurrentState is States.DragGeometryPointsAlongAxis state)
            {
                Canvas.RemoveRenderDescriptions(state.GuideRenderDescriptions);
            }

            // The tracked pointer is converted from view to canvas coordinates, so snapping starts
            // from where the cursor is.
            geometryPoint.OverridePosition(Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2())
                                                 .ToPoint2d());

            SnapGeometryPointToAngleHelper.BuildAndBeginSnapping(Editor,
                                                                 SnapController,
                                                                 geometryPoint,
                                                                 EditingSource.SettingsSource.PatternEditorSettings
                                                                              .RadialSnappingDelta);
        }

        /// <summary>
        /// Executes this action.
        /// </summary>
        public override void Execute(ProfileData data)
        {
            // The takeover route is tried first and ends Execute whether or not a supported point
            // was found.
            if (CanTransitionFromOtherState())
            {
                TransitionFromOtherState();
                return;
            }

            // From here on exactly Ctrl plus Alt is required; for example, Ctrl+Alt+Shift stops
            // here.
            if (CurrentModifierFlags != (ModifierFlags.Ctrl | ModifierFlags.Alt))
            {
                return;
            }

            // The closest interactive point may be of any kind. The pattern match keeps only
            // geometry points, and the left button must still be down.
            if (IsBusy || !(SelectionAssistant.ClosestInteractivePoint is GeometryPoint geometryPoint) ||
                !IsGeometryPointSupported(geometryPoint) ||
                Mouse.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // Same call as the takeover route, but the point keeps its current position instead of
            // being moved to the pointer.
            SnapGeometryPointToAngleHelper.BuildAndBeginSnapping(Editor,
                                                                 SnapController,
                                                                 geometryPoint,
                                                                 EditingSource.SettingsSource.PatternEditorSettings
                                                                              .RadialSnappingDelta);
        }
    }
}
