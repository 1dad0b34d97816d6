/*
 * Helpers for interactive notch editing. GetClosestEntity finds the perimeter entity nearest a
 * canvas point, and GetNotchFromPoint can then build a default notch at that point from the entity
 * and pattern it returns. CanDragNotches decides whether the current selection may be dragged as
 * one group of notches on a single entity.
 */
using Quaneren.CadShotVision.Presentation.Helpers;
using Quaneren.CadShotVision.Properties;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Imaging;
using System;
using System.Linq;
using System.Windows;
using Position = Quaneren.Core.Entities.Notches.Position;
using Style = Quaneren.Core.Entities.Notches.Style;

namespace Quaneren.CadShotVision.Presentation.Perimeter.Notches
{
    internal static class NotchUtilities
    {
        /// <summary>
        /// Checks every pattern's perimeter entities except notch primitives and keeps the entity
        /// with the smallest distance. The comparison is strict, so on a tie the first entity found
        /// wins. Returns false, with both outputs null, when no pattern has a qualifying entity.
        /// </summary>
        public static bool GetClosestEntity(ICadShotEditor editor, Point canvasPoint,
            out ContinuousEntity closestEntity,
            out PatternElement entityPattern)
        {
            closestEntity = null;
            entityPattern = null;

            var minDistance = double.MaxValue;
            foreach (var pattern in editor.Patterns.Keys)
            {
                // Entity geometry is measured relative to the pattern's location, so the canvas
                // point is shifted into those coordinates first. Example: canvas (120,80) on a
                // pattern at (100,50) is measured as (20,30).
                var p2d = canvasPoint.ToPoint() - pattern.Pattern.Location;

                foreach (var entity in pattern.AllPerimeterEntities.Where(e => !(e is NotchPrimitive)))
                {
                    switch (entity)
                    {
                        case PolyEntity poly:
                            {
                                // A polyline is as close as its nearest segment, so each segment
                                // competes on its own, but the polyline entity is what gets
                                // recorded.
                                foreach (var segment in poly.Geometry.Segments)
                                {
                                    var distance = segment.DistanceTo(p2d);
                                    if (distance < minDistance)
                                    {
                                        minDistance = distance;
                                        closestEntity = entity;
                                        entityPattern = pattern;
                                    }
                                }
                                break;
                            }
                        case LineEntity line:
                            {
                                var distance = line.Geometry.DistanceTo(p2d);
                                if (distance < minDistance)
                                {
                                    minDistance = distance;
                                    closestEntity = entity;
                                    entityPattern = pattern;
                                }

                                break;
                            }
                        // Any other continuous entity type is an error rather than being skipped,
                        // so a new entity type needs a case here.
                        default: throw new InvalidOperationException($"Unsupported continuous entity: {entity.GetType()}");
                    }
                }
            }

            return closestEntity != null;
        }

        /// <summary>
        /// Unlike GetClosestEntity, this method takes a point that is first converted with
        /// GetCanvasPoint and then made pattern-relative. The entity turns that location into a
        /// notch distance, which is expressed from the start in native units against the entity's
        /// arc length. The new notch is a V style on the default notch layer, on the internal side,
        /// executed discretely, with depth and width taken from the user settings.
        /// </summary>
        public static Notch GetNotchFromPoint(

            IEditor editor,
            Point point,
            Core.Pattern pattern,
            ContinuousEntity closestEntity)
        {
            var length = closestEntity.GetArcLength();
            var location = editor.Canvas.GetCanvasPoint(point).ToPoint() - pattern.Location;
            var notchDistance = ContinuousEntity.ConvertToNotchDistance(Placement.Start, DistanceUnits.Native,
                length, closestEntity.GetNotchDistance(location));
            return new Notch(Project.DefaultNotchLayer,
                Style.V,
                new PositiveDouble(Settings.Settings.Default.NotchDepth),
                new NonnegativeDouble(Settings.Settings.Default.NotchWidth, 1e-05),
                new Position(notchDistance,
                    Placement.Start,
                    DistanceUnits.Native,
                    Side.Internal,
                    length),
                ExecutionStyle.Discrete);
        }

        /// <summary>
        /// Returns true only if every selected element is a NotchElement and all share the parent
        /// entity of the first one; entityId then holds that entity. With an empty selection the
        /// loop never runs, so the result is true with Guid.Empty. Example: two notches on the same
        /// entity give true; a notch plus a perimeter point gives false.
        /// </summary>
        public static bool CanDragNotches(IEditor editor, out Guid entityId)
        {
            entityId = Guid.Empty;
            for (var i = 0; i < editor.Elements.Selected.Count; i++)
            {
                if (!(editor.Elements.Selected[i] is NotchElement notchElement))
                {
                    return false;
                }
                if (i == 0)
                {
                    entityId = notchElement.ParentEntityId;
                }
                else if (entityId != notchElement.ParentEntityId)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
