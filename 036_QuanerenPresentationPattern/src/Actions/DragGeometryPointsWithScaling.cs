/*
 * Lets the user reshape an entity by dragging one of its geometry points, scaling it around a
 * fixed anchor instead of moving the point freely. Execute switches on CurrentState. From None, a
 * setup event with Alt, or Alt with Shift, captures the closest point and starts dragging. A
 * BypassSetupConditions state aimed at this action starts dragging the points it carries. In the
 * dragging state, each event reapplies the drag at the tracked canvas point. Setup hides dynamic
 * entity parts, starts bitmap rendering and installs the dragging state with CancelOperation as
 * its cancel callback. ContinueDraggingGeometryPoints rebuilds each point's entity through
 * GetScaledEntity, swaps the render geometry and repositions the point marker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Elements.Ellipse;
using Quaneren.Presentation.Pattern.Elements.Rectangle;
using Quaneren.Presentation.Pattern.Elements.Font;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class DragGeometryPointsWithScaling : Action
    {
        public DragGeometryPointsWithScaling(IEditor editor) : base(editor)
        {
        }

        public override string Id => "DragGeometryPointsWithScaling";

        /// <summary>
        /// Three profiles use SetupId and three use Id. Each set pairs the Alt keys
        /// (ModifierKeyState.One) with the left and right Alt+Shift pairs (ModifierKeyState.Two).
        /// The Id profiles pass an extra argument of 2. The last profile is a plain mouse profile
        /// under Id with no modifier keys.
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(SetupId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
                yield return new ModifierMouseProfile(SetupId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftAlt, Key.LeftShift }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(SetupId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.RightAlt, Key.RightShift }, ModifierKeyState.Two);

                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, 2, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, 2, new[] { Key.LeftAlt, Key.LeftShift }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, 2, new[] { Key.RightAlt, Key.RightShift }, ModifierKeyState.Two);

                yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, 2);
            }
        }

        /// <summary>
        /// A point is captured only on the setup profile and only when nothing is captured yet. The
        /// cast yields null if the closest interactive point is not a GeometryPoint, which makes
        /// the result false. Otherwise the result is true only when the modifiers are exactly Alt
        /// or include both Alt and Shift, and at least 4 input events have been tracked.
        /// </summary>
        private bool HasValidSetupConditions(ProfileData data, out GeometryPoint geometryPoint)
        {
            if (data.Profile.ID == SetupId && InteractiveObjectClicked == null)
            {
                InteractiveObjectClicked = SelectionAssistant.ClosestInteractivePoint as GeometryPoint;
            }
            geometryPoint = InteractiveObjectClicked as GeometryPoint;

            return geometryPoint != null && (CurrentModifierFlags == ModifierFlags.Alt
                    || (CurrentModifierFlags.HasFlag(ModifierFlags.Alt) && CurrentModifierFlags.HasFlag(ModifierFlags.Shift)))
                    && InputEventManager.TrackedLength >= 4;
        }

        /// <summary>
        /// Handed to the dragging state as its cancel callback. It runs the cancel action first and
        /// then the finalize action.
        /// </summary>
        private void CancelOperation()
        {
            Run<CancelDraggingGeometryPointsWithScaling>();
            Run<FinalizeOperation>();
        }

        private void SetupDraggingGeometryPoints(ReadOnlyCollection<GeometryPoint> geometryPoints)
        {
            // When a single ellipse axis handle is dragged, the other axis handle is hidden,
            // because both axes change together while scaling.
            if (geometryPoints.Count == 1)
            {
                var entity = geometryPoints[0].ParentVisual.Entity;
                if (entity is EllipseEntity)
                {
                    if (geometryPoints[0].Property.Equals(EllipseGeometryPointProperty.A))
                    {
                        geometryPoints[0].GetRelatedGeometryPoint(EllipseGeometryPointProperty.B).IsVisible = false;
                    }
                    else if (geometryPoints[0].Property.Equals(EllipseGeometryPointProperty.B))
                    {
                        geometryPoints[0].GetRelatedGeometryPoint(EllipseGeometryPointProperty.A).IsVisible = false;
                    }
                }
            }

            // A single point is widened to its connected geometry points, so linked entities scale
            // together. A list of several points is used as given.
            var connectedGeometryPoints = geometryPoints.Count == 1
                ? DragGeometryPoints.GetConnectedGeometryPoints(EntityVisuals, geometryPoints[0],
                    true).ToList().AsReadOnly()
                : geometryPoints;

            // Holds one entry per point, so an entity appears more than once when several of its
            // points are dragged.
            var entities = connectedGeometryPoints.Select(p => p.ParentVisual.Entity).ToList();

            ChangeVisibilityOfEntityParts(entities, EntityParts.DynamicEntity, false);

            // Flags the entities' render descriptions for normal drawing during bitmap rendering
            // before bitmap rendering starts.
            Canvas.AddFlaggedRenderDescriptions(entities.SelectMany(e => EntityVisuals[e].GetRenderDescriptionsWithAdditional()), RenderDescriptionFlags.NormalRenderInBitmapRendering);
            Canvas.BeginBitmapRendering();

            CurrentState = new States.DragGeometryPointsWithScaling(connectedGeometryPoints, CancelOperation);
            // Clearing the captured object makes the next setup pick the closest point afresh.
            InteractiveObjectClicked = null;

            // Holding Shift switches to dragging along an axis.
            if (CurrentModifierFlags.HasFlag(ModifierFlags.Shift))
            {
                Run<BeginDraggingGeometryPointsAlongAxisWithScaling>();
            }
        }

        /// <summary>
        /// The new radius is the distance from the centre to the cursor, with a floor of 0.0195.
        /// For a centre at (0,0) and a cursor at (3,4) the radius is 5. A cursor on the centre
        /// gives 0.0195.
        /// </summary>
        private static Entity GetScaledCircle(GeometryPoint geometryPoint, Point2d position)
        {
            var entity = (CircleEntity)geometryPoint.ParentVisual.Entity;
            var radius = Math.Max((position - entity.Center).Abs(), 0.0195);

            var circle = new Circle2d(entity.Center, radius, entity.Direction);
            return entity.With(geometry: circle);
        }

        /// <summary>
        /// The cursor is rotated into the ellipse's own frame by minus its rotation. Its absolute x
        /// offset from the centre becomes the new A, and B follows at the old B/A ratio; both are
        /// clamped to 0.0195. With A=4, B=2 and a local x offset of 6, A becomes 6 and B becomes 3.
        /// </summary>
        private static Entity GetScaledEllipseAtA(EllipseEntity entity, Point2d position)
        {
            var ratio = entity.B / entity.A;
            var x = Math.Max(Math.Abs((position.RotateAbout(entity.Center, -entity.Rotation) - entity.Center).X), 0.0195);
            var y = Math.Max(x * ratio, 0.0195);

            var ellipse = new Ellipse2d(entity.Center, x, y, entity.Rotation, entity.Direction);
            return entity.With(geometry: ellipse);
        }

        /// <summary>
        /// Mirrors the A case. The absolute local y offset becomes the new B, and A follows at the
        /// old A/B ratio. With A=4, B=2 and a y offset of 5, B becomes 5 and A becomes 10.
        /// </summary>
        private static Entity GetScaledEllipseAtB(EllipseEntity entity, Point2d position)
        {
            var ratio = entity.A / entity.B;
            var y = Math.Max(Math.Abs((entity.Center - position.RotateAbout(entity.Center, -entity.Rotation)).Y), 0.0195);
            var x = Math.Max(y * ratio, 0.0195);
            
            var ellipse = new Ellipse2d(entity.Center, x, y, entity.Rotation, entity.Direction);
            return entity.With(geometry: ellipse);
        }

        private static Entity GetScaledEllipse(GeometryPoint geometryPoint, Point2d position)
        {
            var entity = (EllipseEntity)geometryPoint.ParentVisual.Entity;
            // The centre handle leaves the ellipse unchanged. Any other property throws.
            switch ((EllipseGeometryPointProperty)geometryPoint.Property)
            {
                case EllipseGeometryPointProperty.A:
                    return GetScaledEllipseAtA(entity, position);
                case EllipseGeometryPointProperty.B:
                    return GetScaledEllipseAtB(entity, position);
                case EllipseGeometryPointProperty.Center:
                    return entity;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// B stays fixed. A slides along the B-to-A direction until its distance to B equals the
        /// cursor's distance to B. The cursor's direction is ignored. With A=(0,0), B=(4,0) and a
        /// cursor 5 away from B, the length is 1 and the new A is (-1,0).
        /// </summary>
        private static Entity GetScaledRectangleAtA(GeometryPoint geometryPoint, Point2d position)
        {
            var entity = (RectangleEntity)geometryPoint.ParentVisual.Entity;

            var length = (position - entity.B).Abs() - (entity.B - entity.A).Abs();
            var change = (entity.A - entity.B).Unit() * length;

            var newPoint = entity.A + change;

            return RectangleGeometryPointBuilder.BuildEntityWith(entity, newPoint, newPoint, entity.B);
        }

        /// <summary>
        /// Mirror of the A case: A stays fixed and B slides along A-to-B to the cursor's distance
        /// from A.
        /// </summary>
        private static Entity GetScaledRectangleAtB(GeometryPoint geometryPoint, Point2d position)
        {
            var entity = (RectangleEntity)geometryPoint.ParentVisual.Entity;

            var length = (position - entity.A).Abs() - (entity.B - entity.A).Abs();
            var change = (entity.B - entity.A).Unit() * length;

            var newPoint = entity.B + change;
            
            return RectangleGeometryPointBuilder.BuildEntityWith(entity, entity.A, entity.A, newPoint);
        }

        /// <summary>
        /// C slides along the D-to-C direction to the cursor's distance from D. The moved C is then
        /// converted back to the A and B corners the builder takes.
        /// </summary>
        private static Entity GetScaledRectangleAtC(GeometryPoint geometryPoint, Point2d position)
        {
            var entity = (RectangleEntity)geometryPoint.ParentVisual.Entity;

            var length = (position - entity.D).Abs() - (entity.D - entity.C).Abs();
            var change = (entity.C - entity.D).Unit() * length;

            var newPoint = entity.C + change;

            var (a, b) = RectangleGeometryPointBuilder.GetAbFromC(entity, newPoint);

            return RectangleGeometryPointBuilder.BuildEntityWith(entity, a, a, b);
        }

        /// <summary>
        /// D slides along the C-to-D direction to the cursor's distance from C, then the result is
        /// converted to A and B.
        /// </summary>
        private static Entity GetScaledRectangleAtD(GeometryPoint geometryPoint, Point2d position)
        {
            var entity = (RectangleEntity)geometryPoint.ParentVisual.Entity;

            var length = (position - entity.C).Abs() - (entity.C - entity.D).Abs();
            var change = (entity.D - entity.C).Unit() * length;

            var newPoint = entity.D + change;

            var (a, b) = RectangleGeometryPointBuilder.GetAbFromD(entity, newPoint);

            return RectangleGeometryPointBuilder.BuildEntityWith(entity, a, a, b);
        }

        private static Entity GetScaledRectangle(GeometryPoint geometryPoint, Point2d position)
        {
            var entity = (RectangleEntity)geometryPoint.ParentVisual.Entity;
            // The centre handle leaves the rectangle unchanged. Corners A to D each scale away
            // from their opposite corner. Any other property throws.
            switch ((RectangleGeometryPointProperty)geometryPoint.Property)
            {
                case RectangleGeometryPointProperty.Center:
                    return entity;
                case RectangleGeometryPointProperty.A:
                    return GetScaledRectangleAtA(geometryPoint, position);
                case RectangleGeometryPointProperty.B:
                    return GetScaledRectangleAtB(geometryPoint, position);
                case RectangleGeometryPointProperty.C:
                    return GetScaledRectangleAtC(geometryPoint, position);
                case RectangleGeometryPointProperty.D:
                    return GetScaledRectangleAtD(geometryPoint, position);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static Entity GetScaledPoint(GeometryPoint geometryPoint, Point2d position)
        {
            var entity = (PointEntity)geometryPoint.ParentVisual.Entity;

            // The radius is the distance from the point's centre to the cursor, with the same
            // 0.0195 floor used for circles and ellipses.
            var radius = Math.Max((position - ((DiscreteEntity)entity).Center).Abs(), 0.0195);

            return entity.With(radius: new NonnegativeDouble(radius, 1e-5));
        }

        /// <summary>
        /// Text is not scaled; its centre simply follows the cursor.
        /// </summary>
        private static Entity GetTranslatedText(GeometryPoint geometryPoint, Point2d position)
        {
            return ((DiscreteEntity)(TextEntity)geometryPoint.ParentVisual.Entity).WithCenter(position);
        }

        private static Entity GetScaledFont(GeometryPoint geometryPoint, Point2d position)
        {
            var entity = (FontEntity)geometryPoint.ParentVisual.Entity;

            // The centre handle moves the font entity. Every other handle is scaled by
            // FontGeometryPointBuilder from the visual, the entity, the cursor and the handle
            // property.
            if (geometryPoint.Property.Equals(FontGeometryPointProperty.Center))
            {
                return ((DiscreteEntity)entity).WithCenter(position);
            }

            return FontGeometryPointBuilder.GetScaledEntity(new FontGeometryScaleResults(new FontGeometryPointMutationSource(geometryPoint.ParentVisual, entity), position, (FontGeometryPointProperty)geometryPoint.Property));
        }

        /// <summary>
        /// Barcodes are translated to the cursor rather than scaled. ContinueDraggingGeometryPoints
        /// handles barcodes separately before reaching this method.
        /// </summary>
        private static Entity GetTranslatedBarcode(GeometryPoint geometryPoint, Point2d position)
        {
            return ((DiscreteEntity)(Quaneren.Core.Entities.BarcodeEntity)geometryPoint.ParentVisual.Entity).WithCenter(position);
        }
       

        public static Entity GetScaledEntity(GeometryPoint geometryPoint, Point2d position)
        {
            // Shape types with a centre or corners get their own handlers. Anything else falls
            // through and is treated as a ContinuousEntity, and the cast throws for other types.
            switch (geometryPoint.ParentVisual.Entity)
            {
                case CircleEntity _:
                    return GetScaledCircle(geometryPoint, position);
                case Quaneren.Core.Entities.EllipseEntity _:
                    return GetScaledEllipse(geometryPoint, position);
                case Quaneren.Core.Entities.RectangleEntity _:
                    return GetScaledRectangle(geometryPoint, position);
                case PointEntity _:
                    return GetScaledPoint(geometryPoint, position);
                case TextEntity _:
                    return GetTranslatedText(geometryPoint, position);
                case FontEntity _:
                    return GetScaledFont(geometryPoint, position);
                case Quaneren.Core.Entities.BarcodeEntity _:
                    return GetTranslatedBarcode(geometryPoint, position);
            }

            var entity = (ContinuousEntity)geometryPoint.ParentVisual.Entity;
            // Dragging the start point keeps the end fixed. Dragging any other point type keeps
            // the start fixed.
            var isStart = geometryPoint.PointType == GeometryPointType.Start;

            var fixedPoint = isStart ? entity.End : entity.Start;

            // The scale factor is the new anchor-to-cursor distance over the current start-to-end
            // distance. The rotation is the turn from the dragged end's current direction to the
            // cursor's direction. For Start (0,0), End (2,0) and the end dragged to (0,4), the
            // ratio is 4/2=2 and the angle is a quarter turn, so the end lands exactly on (0,4).
            var ratio = (position - fixedPoint).Abs() / (entity.End - entity.Start).Abs();

            var angle1 = isStart ? (entity.Start - entity.End).Angle : (entity.End - entity.Start).Angle;
            var angle2 = (position - fixedPoint).Angle;

            var angle = angle2 - angle1;

            var transform = new Transform2d();

            // The order matters: move the anchor to the origin, scale, rotate, then move it back,
            // so the fixed point stays where it is.
            transform.Translate(-fixedPoint);
            transform.Scale(ratio);
            transform.Rotate(angle);
            transform.Translate(fixedPoint);

            // The transform is applied to the result of Clone, not to the entity held by the
            // visual.
            var newEntity = ((Entity)entity).Clone();
            newEntity.Transform(transform);

            return newEntity;
        }

        public static void ContinueDraggingGeometryPoints(Canvas canvas, ToolMap toolMap, IEnumerable<GeometryPoint> geometryPoints, Point2d position)
        {
            // Each point gets its own new entity built from the same cursor position.
            foreach (var geometryPoint in geometryPoints)
            {
                // Barcode points skip scaling and are set directly to the cursor through
                // DragGeometryPoints.
                if (geometryPoint.ParentVisual.Entity is BarcodeEntity)
                {
                    DragGeometryPoints.SetGeometryPointPosition(new[] { geometryPoint }.ToList().AsReadOnly(), position.ToVector2());
                    continue;
                }
                var entity = GetScaledEntity(geometryPoint, position);
                // A null result leaves that point and its rendering untouched.
                if (entity == null)
                {
                    continue;
                }

                // Every render description of the point's visual must be a GeometryElement, or the
                // drag throws. Each element's geometry is replaced with a builder that draws this
                // iteration's scaled entity.
                foreach (var renderDescription in geometryPoint.ParentVisual.EntityRenderDescriptions)
                {
                    if (!(renderDescription.Element is GeometryElement geometryElement))
                    {
                        throw new NotSupportedException("Can not scale a non-geometry element!");
                    }

                    geometryElement.MutateGeometryFunction = () => GeometryBuilders.Get(entity, toolMap, SharpDX.Matrix3x2.Identity);
                }

                // The rectangle handle is placed at the corner opposite the one that stayed within
                // 0.011 of its original position. Corners are checked in the order A, B, C, D. If
                // none stayed put, the handle goes to the cursor.
                if (entity is RectangleEntity rectangleEntity)
                {
                    var originalEntity = (RectangleEntity)geometryPoint.ParentVisual.Entity;

                    SharpDX.Vector2 translation;

                    if (originalEntity.A.IsWithinCircle(rectangleEntity.A, 0.011))
                    {
                        translation = rectangleEntity.B.ToVector2();
                    }
                    else if (originalEntity.B.IsWithinCircle(rectangleEntity.B, 0.011))
                    {
                        translation = rectangleEntity.A.ToVector2();
                    }
                    else if (originalEntity.C.IsWithinCircle(rectangleEntity.C, 0.011))
                    {
                        translation = rectangleEntity.D.ToVector2();
                    }
                    else if (originalEntity.D.IsWithinCircle(rectangleEntity.D, 0.011))
                    {
                        translation = rectangleEntity.C.ToVector2();
                    }
                    else
                    {
                        translation = position.ToVector2();
                    }

                    geometryPoint.Translate(translation);
                    continue;
                }

                // For all other entities the handle marker follows the cursor.
                geometryPoint.Translate(position.ToVector2());
            }
        }

        public override void Execute(ProfileData data)
        {
            // Events in any other state are ignored.
            switch (CurrentState)
            {
                case None _ when HasValidSetupConditions(data, out var geometryPoint):
                    SetupDraggingGeometryPoints(new[] { geometryPoint }.ToList().AsReadOnly());

                    break;
                // Only bypass states aimed at this action are handled. Their geometry points are
                // set up and dragged to the current tracked point at once, without waiting for the
                // next event.
                case BypassSetupConditions bypassSetupConditions when bypassSetupConditions.Type == typeof(DragGeometryPointsWithScaling):
                    var geometryPoints = bypassSetupConditions.InteractivePoints.OfType<GeometryPoint>().ToList()
                        .AsReadOnly();

                    SetupDraggingGeometryPoints(geometryPoints);
                    ContinueDraggingGeometryPoints(Canvas, EditingSource.ToolMap, geometryPoints, InputEventManager.TrackedCanvasPoint.ToPoint2d());
                    break;

                case States.DragGeometryPointsWithScaling dragGeometryPointsWithScaling:

                    // Each event while dragging reapplies the scaling to the state's points at the
                    // latest tracked canvas point.
                    ContinueDraggingGeometryPoints(Canvas, EditingSource.ToolMap, dragGeometryPointsWithScaling.GeometryPoints, InputEventManager.TrackedCanvasPoint.ToPoint2d());
                    break;
            }
        }
    }
}
