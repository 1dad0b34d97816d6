/*
 * Commits an in-progress snapping drag into real entity replacements, triggered by a left-button
 * release with Ctrl-based modifier combinations or by pressing Ctrl. Execute picks a commit
 * routine from the runtime type of CurrentState, and each routine pairs the entities before the
 * snap with the entities rebuilt at SnapController.TargetCanvasPosition. Each routine wraps both
 * in a report, passes them to ReplaceEntities or ReplaceEntity and marks the input handled. A
 * PreparingToSnapEntities state is not committed but switched to CancelSnappingEntities. All
 * routines read the target position and interactive points from the shared SnapController, so it
 * must already describe the snap when Execute runs.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
    using System.Linq;
    using Quaneren.Core.Entities;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.ExtensionMethods;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
    using Quaneren.Presentation.Pattern.States;

    public sealed class CommitSnapped : Action
    {
        public CommitSnapped(IEditor editor) : base(editor) { }

        public override string Id => nameof(CommitSnapped);

        /// <summary>
        /// Left-button release is matched with one Ctrl, with a Ctrl/Shift or Ctrl/Alt set at
        /// ModifierKeyState.Two, or with ModifierKeyState.Three over AllModifiers; a bare LeftCtrl
        /// or RightCtrl press also commits.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(this.Id, MouseEvent.MouseUp, System.Windows.Input.MouseButton.Left, new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.RightCtrl }, ModifierKeyState.One);
                yield return new KeyProfile(this.Id, System.Windows.Input.Key.LeftCtrl, KeyState.Down, false);
                yield return new KeyProfile(this.Id, System.Windows.Input.Key.RightCtrl, KeyState.Down, false);

                yield return new ModifierMouseProfile(this.Id, MouseEvent.MouseUp, System.Windows.Input.MouseButton.Left, new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.LeftShift, System.Windows.Input.Key.RightCtrl, System.Windows.Input.Key.RightShift }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(this.Id, MouseEvent.MouseUp, System.Windows.Input.MouseButton.Left, new[] { System.Windows.Input.Key.LeftAlt, System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.RightAlt, System.Windows.Input.Key.RightCtrl }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(this.Id, MouseEvent.MouseUp, System.Windows.Input.MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }

        /// <summary>
        /// Commits a multi-point snap, but returns without replacing anything when the controller
        /// has no active interactive points or any of them lacks a parent visual. In that case data
        /// is left unhandled.
        /// </summary>
        private void CommitPointsSnapped(States.SnapGeometryPoints state, ProfileData data)
        {
            // In some cases, some of the points associated to the state are not part of the IInteractivePoint collection
            // However, it is safe to apply the snapping since clicking on an interactive point ensures that the point belongs to an entity.
            if (this.SnapController.ActiveInteractivePoints == null || !this.SnapController.ActiveInteractivePoints.Any() || this.SnapController.ActiveInteractivePoints.Any(p => p.ParentVisual == null))
                return;

            // The "before" entities come from the previous state's geometry points, while the
            // "after" entities are rebuilt by this state at the target. The two read-only lists
            // are handed over together with the report.
            var initialTemporalEntities = state.PreviousState.GeometryPoints.Select(p => p.ParentVisual.Entity).ToReadOnly();
            var finalTemporalEntities = state.GetEntities(this.SnapController.TargetCanvasPosition).ToReadOnly();
            var report = new CommitSnappedGeometryPointsReport(initialTemporalEntities, finalTemporalEntities, state.GeometryPoints, this.SnapController.TargetCanvasPosition);

            this.ReplaceEntities(initialTemporalEntities, finalTemporalEntities, report);
            if (data != null) data.IsHandled = true;
        }

        /// <summary>
        /// Unlike CommitPointsSnapped, this runs without a guard on the active interactive points.
        /// Both lists are built from the same GeometryPoints sequence, so the original and scaled
        /// entity for each point share an index.
        /// </summary>
        private void CommitPointsSnappedWithScaling(States.SnapGeometryPointsWithScaling state, ProfileData data)
        {
            var initialTemporalEntities = state.GeometryPoints.Select(p => p.ParentVisual.Entity).ToReadOnly();
            // Each point's entity is rescaled by DragGeometryPointsWithScaling.GetScaledEntity
            // toward the snapped target position.
            var finalTemporalEntities = state.GeometryPoints.Select(p => DragGeometryPointsWithScaling.GetScaledEntity(p, this.SnapController.TargetCanvasPosition)).ToReadOnly();
            var report = new CommitDraggedGeometryPointsWithScalingReport(initialTemporalEntities, finalTemporalEntities, state.GeometryPoints, this.SnapController.TargetCanvasPosition);

            this.ReplaceEntities(initialTemporalEntities, finalTemporalEntities, report);
            if (data != null) data.IsHandled = true;
        }

        /// <summary>
        /// Commits an angle snap of a single geometry point to a labelled target interactive point.
        /// </summary>
        private void CommitPointSnappedToAngle(States.SnapGeometryPointToAngle state, ProfileData data)
        {
            // Guide visuals are cleared first, so they disappear even when the guard below returns
            // early.
            Canvas.RemoveRenderDescriptions(state.SnapPoints.SelectMany(p => p.RenderDescriptions), true);
            // In some cases, some of the points associated to the state are not part of the IInteractivePoint collection
            // However, it is safe to apply the snapping since clicking on an interactive point ensures that the point belongs to an entity.
            if (this.SnapController.ActiveInteractivePoints == null || !this.SnapController.ActiveInteractivePoints.Any() || this.SnapController.ActiveInteractivePoints.Any(p => p.ParentVisual == null) || this.SnapController.TargetInteractivePoint == null) return;

            // There is only one point in the collection
            var initialTemporalEntity = this.SnapController.ActiveInteractivePoints.First().ParentVisual.Entity;
            // The mutated entity is built at the snapped target position, and the report also
            // records the target point's label. That is why TargetInteractivePoint must be
            // non-null.
            var finalTemporalEntity = state.BuildMutatedEntity(this.SnapController.TargetCanvasPosition);

            var report = new CommitSnappedGeometryPointRadialReport(initialTemporalEntity, finalTemporalEntity, state.GeometryPoint, this.SnapController.TargetCanvasPosition, this.SnapController.TargetInteractivePoint.PointLabel);

            this.ReplaceEntity(initialTemporalEntity, finalTemporalEntity, report);
            if (data != null) data.IsHandled = true;
        }

        /// <summary>
        /// Builds a pure translation; for example, a displacement of (5, -3) moves every point 5
        /// along x and -3 along y.
        /// </summary>
        private static Quaneren.Core.Geometry.Transform2d GetDisplacementTransform(Quaneren.Core.Geometry.Point2d displacement)
        {
            var transform = new Quaneren.Core.Geometry.Transform2d();
            transform.Translate(displacement);
            return transform;
        }

        /// <summary>
        /// The displacement is the target minus the grabbed point's position; for a target of (120,
        /// 40) and a point at (100, 50), each selected entity is shifted by (20, -10).
        /// </summary>
        private void CommitSnappedEntities(ProfileData data, States.SnapEntities state)
        {
            var displacement = this.SnapController.TargetCanvasPosition - state.InteractivePoint.Position;
            // Each selected interactive entity, real or virtual, is mapped to the first entity
            // produced by its translated copy.
            var temporalEntities = EntityVisuals.GetRealOrVirtualSelectedInteractive().ToDictionary(e => e, e => e.GetTransformedEntities(GetDisplacementTransform(displacement)).First());
            var report = new CommitSnappedEntitiesReport(temporalEntities, state.InteractivePoint, displacement);

            // The keys and values of a Dictionary enumerate in matching order, so the original and
            // moved lists stay paired index by index.
            this.ReplaceEntities(temporalEntities.Keys.ToReadOnly(), temporalEntities.Values.ToReadOnly(), report);
            if (data != null) data.IsHandled = true;
        }

        /// <summary>
        /// A null state returns at once. Any state not listed in the switch passes through without
        /// effect and leaves data unhandled.
        /// </summary>
        public override void Execute(ProfileData data)
        {
            if (this.CurrentState == null)
                return;

            switch (this.CurrentState)
            {
                case States.SnapGeometryPoints state:
                    this.CommitPointsSnapped(state, data);
                    break;
                case States.SnapGeometryPointsWithScaling state:
                    this.CommitPointsSnappedWithScaling(state, data);
                    break;
                case States.SnapGeometryPointToAngle state:
                    this.CommitPointSnappedToAngle(state, data);
                    break;
                // Snapping of entities had not begun yet, so the release cancels it instead of
                // committing anything, and data is not marked handled.
                case PreparingToSnapEntities state:
                    this.CurrentState = new States.CancelSnappingEntities(state.Entities);
                    break;
                case States.SnapEntities state:
                    this.CommitSnappedEntities(data, state);
                    break;
            }
        }
    }
}
