/*
 * Represents one notch on a continuous entity as a draggable, snappable point in the editor. It is
 * built with a square marker from NotchPointBuilder and keeps the notch's location on the parent
 * entity as Position. While dragging, Mutate works out the moved notch for the pointer, redraws
 * the notch's primitives as a preview on the parent canvas and moves the marker. GetMutatedEntity
 * returns the entity with the moved notch in place. The preview descriptions stay on the canvas
 * until CleanupPrimitiveRenderDescriptions removes them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using Vector2 = SharpDX.Vector2;
using Geometry = SharpDX.Direct2D1.Geometry;

namespace Quaneren.Presentation.Pattern
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class NotchPoint : IInteractivePoint
    {
        /// <summary>
        /// Preview descriptions for the notch primitives now on the parent canvas; Mutate refills
        /// this list and CleanupPrimitiveRenderDescriptions empties it.
        /// </summary>
        private readonly List<RenderDescription> _primitiveRenderDescriptions = new List<RenderDescription>();

        public NotchPoint([NotNull] EntityVisualBuilder parentVisual, [NotNull] Notch notch, [NotNull] RenderDescription renderDescription)
        {
            ParentVisual = parentVisual ?? throw new ArgumentNullException(nameof(parentVisual));
            Notch = notch ?? throw new ArgumentNullException(nameof(notch));
            Property = NotchPointProperty.Point;

            // One above the parent's highest geometry point priority, so the notch point's number
            // is greater than that of any of the parent's geometry points.
            Priority = ParentVisual.HighestGeometryPointPriority + 1;
            // Only continuous entities can host a notch here; any other entity throws
            // ArgumentException. Position is set once and is not changed by Mutate.
            Position = (ParentVisual.Entity as ContinuousEntity ?? throw new ArgumentException("Entity must be a continuous entity.")).GetPosition(notch).Location;
            RenderDescription = renderDescription ?? throw new ArgumentNullException(nameof(renderDescription));
        }

        [NotNull]
        public EntityVisualBuilder ParentVisual { get; }

        [NotNull]
        public Notch Notch { get; }

        public Enum Property { get; }
        public Point2d Position { get; }
        /// <summary>
        /// No curve parameter is kept for notch points, so this returns -1 and HasPositionTValue is
        /// false.
        /// </summary>
        public double PositionTValue => -1;
        public bool HasPositionTValue => false;
        public int Priority { get; }
        /// <summary>
        /// A notch point has no index among the entity's geometry points and an empty label, so
        /// ReportDetails never writes a label line.
        /// </summary>
        public int PointIndex => -1;
        public string PointLabel => "";
        public bool CanSnap => true;
        public System.Windows.Input.Cursor Cursor => System.Windows.Input.Cursors.Cross;

        [NotNull]
        public RenderDescription RenderDescription { get; }

        /// <summary>
        /// Holds only the square marker; the preview primitives in the private list are not part of
        /// it.
        /// </summary>
        public IEnumerable<RenderDescription> RenderDescriptions
        {
            get { yield return RenderDescription; }
        }

        /// <summary>
        /// Hover detection uses the square marker alone, so previews drawn during a drag cannot be
        /// hovered.
        /// </summary>
        public IEnumerable<RenderDescription> HoverDetectableRenderDescriptions
        {
            get { yield return RenderDescription; }
        }

        public bool IsVisible
        {
            // True if any description is visible; with the single marker this is the marker's own
            // visibility.
            get { return RenderDescriptions.Any(d => d.IsVisible); }
            set { RenderDescriptions.ForEach(d => d.IsVisible = value); }
        }

        public Vector2 ViewSpaceDisplacement => Vector2.Zero;

        /// <summary>
        /// Call when a drag ends, or previews from the last Mutate stay on the canvas. It returns
        /// early when none are shown, which skips the canvas call.
        /// </summary>
        public void CleanupPrimitiveRenderDescriptions()
        {
            if (_primitiveRenderDescriptions.Count == 0)
                return;

            ParentVisual.Canvas.RemoveRenderDescriptions(_primitiveRenderDescriptions, true);
            _primitiveRenderDescriptions.Clear();
        }

        [NotNull]
        public static Notch GetNotchWithDistanceFromPoint([NotNull] ContinuousEntity entity, [NotNull] Notch notch, Point2d point)
        {
            // The pointer's raw distance along the entity, the entity's arc length and the notch's
            // placement and distance units go into ConvertToNotchDistance, which gives the
            // distance in the notch's own terms.
            double distance = ContinuousEntity.ConvertToNotchDistance(notch.Position.Placement, notch.Position.DistanceUnits, entity.GetArcLength(), entity.GetNotchDistance(point));
            // Only the distance of the position changes, and the notch is rebuilt through
            // WithPosition.
            Position position = notch.Position.WithDistance(distance);
            return notch.WithPosition(position);
        }

        [CanBeNull]
        private RenderDescription BuildPrimitiveRenderDescription([NotNull] Entity entity)
        {
            // The geometry builder can return null, and such primitives are left out of the
            // preview.
            Geometry geometry = GeometryBuilders.Get(entity, ParentVisual.ToolMap, ParentVisual.Transform);
            if (geometry == null)
                return null;

            // Uses the brush the parent gives this entity and the view's stroke width, so the
            // preview is drawn like the entity's own lines.
            RenderElement renderElement = new GeometryElement(geometry, ParentVisual.GetBrushIndex(entity), BasicElementFlags.None, default(GeometryDrawMethod), strokeWidthOptions: GeometryStrokeWidthOptions.UseStrokeWidthFromView);
            return new RenderDescription(renderElement)
            {
                Flags = RenderDescriptionFlags.None,
                ZOrder = PatternRenderingZOrders.Entity
            };
        }

        public void Mutate(Point2d point)
        {
            // The cast is unchecked, as the constructor already turned away entities that are not
            // continuous.
            var entity = (ContinuousEntity) ParentVisual.Entity;
            Notch notch = GetNotchWithDistanceFromPoint(entity, Notch, point);
            // The point on the entity's path, not the raw pointer, so the marker follows the
            // entity and not the cursor.
            Point2d mutatedPoint = entity.GetPosition(notch).Location;

            // Keeps a copy of the old list before it is cleared, because ReplaceRenderDescriptions
            // needs the old descriptions to take them off the canvas.
            var previousPrimitiveRenderDescriptions = _primitiveRenderDescriptions.ToList();

            IEnumerable<NotchPrimitive> primitives = notch.GetNotchPrimitives(entity);
            _primitiveRenderDescriptions.Clear();

            foreach (NotchPrimitive primitive in primitives)
            {
                RenderDescription renderDescription = BuildPrimitiveRenderDescription(primitive);
                if (renderDescription != null)
                {
                    _primitiveRenderDescriptions.Add(renderDescription);
                }
            }

            // Moves the square marker to the projected point; Position still holds the notch's
            // original location.
            RenderDescription.ElementAs<RectangleElement>(e => e.TranslateScaled(mutatedPoint.ToVector2()));
            // Old previews are swapped for new ones in a single canvas call.
            ParentVisual.Canvas.ReplaceRenderDescriptions(previousPrimitiveRenderDescriptions, _primitiveRenderDescriptions, true);
        }

        public Entity GetMutatedEntity(Point2d point, out Notch notch)
        {
            var entity = (ContinuousEntity) ParentVisual.Entity;
            notch = GetNotchWithDistanceFromPoint(entity, Notch, point);

            // Builds a new list so the entity's own dynamic entities are not changed in place.
            List<DynamicEntity> dynamicEntities = entity.DynamicEntities.ToList();
            // Finds the original notch, not the moved one. If it is not among the dynamic
            // entities, index is -1 and the assignment throws ArgumentOutOfRangeException.
            int index = dynamicEntities.IndexOf(Notch);
            dynamicEntities[index] = notch;
            return entity.With(null, null, dynamicEntities.AsReadOnly());
        }

        /// <summary>
        /// V, T and Castle all return the vertex of the first primitive. Slit returns the midpoint
        /// of the second primitive, which must exist and be a LineEntity, or the cast throws. Any
        /// other style throws ArgumentOutOfRangeException.
        /// </summary>
        public static Point2d GetPerpendicularPoint(IList<NotchPrimitive> primitives, Style style)
        {
            switch (style)
            {
                case Style.V:
                    return primitives[0].Vertex;
                case Style.T:
                    return primitives[0].Vertex;
                case Style.Castle:
                    return primitives[0].Vertex;
                case Style.Slit:
                    return ((LineEntity) primitives[1]).A.Center(((LineEntity) primitives[1]).B);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Multi-line text giving the style, the layer name in quotes and the position in F3
        /// format. The label line is skipped when PointLabel is blank.
        /// </summary>
        public string ReportDetails
        {
            get
            {
                var builder = new System.Text.StringBuilder();
                builder.AppendLine($"Style: {Notch.Style}");
                builder.AppendLine("Layer: \"" + Notch.Layer.Name + "\"");
                builder.AppendLine($"Position: {Position:F3}");
                if (!string.IsNullOrWhiteSpace(PointLabel))
                    builder.AppendLine("Point Label: " + PointLabel);
                return builder.ToString();
            }
        }
    }
}
