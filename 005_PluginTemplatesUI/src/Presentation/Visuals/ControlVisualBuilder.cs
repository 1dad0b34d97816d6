/*
 * Turns template controls (adjusters, enhancers, modifiers, expanders, extenders and constraints)
 * into lists of Direct2D render descriptions that draw lines, arcs, arrowheads, icons and text
 * labels for a pattern. Three type-keyed dictionaries route adjusters, enhancers and modifiers to
 * private builders. Expanders, extenders, constraints and the two-point rebuild path have public
 * entry points that read template points from the pattern and then call overloads that take only
 * coordinates. Those overloads share helpers: BuildArrow and its wrappers for arrowheads,
 * BuildControlLabelDescription for text, and GetPointsInBrokenPoly or BuildExpanderLines to cut a
 * control line around its label. Scale-based bypass alternates decide which parts show at a given
 * zoom.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Controls.Constraints;
using Templates.Engine.Controls.Enhancers;
using Templates.Engine.Controls.Expanders;
using Templates.Engine.Controls.Extenders;
using Templates.Engine.Controls.Modifiers;
using Templates.Engine.Extensions;
using Templates.Engine.Groups;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.WIC;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using DashStyle = SharpDX.Direct2D1.DashStyle;
using Factory = SharpDX.DirectWrite.Factory;
using FontStyle = SharpDX.DirectWrite.FontStyle;
using FontWeight = SharpDX.DirectWrite.FontWeight;
using LengthConverter = Quaneren.Core.LengthConverter;
using Size = System.Windows.Size;
using Plugin.Templates.UI.Presentation.Editor;
using ValueType = Templates.Engine.Variables.ValueType;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Group = Templates.Engine.Groups.Group;
using PointExtensions = Templates.Engine.Extensions.PointExtensions;
using AdjusterVisualBuilder = System.Func<Plugin.Templates.UI.Presentation.Visuals.ControlVisualGenerationContainer, Templates.Engine.Controls.Adjusters.Adjuster, Templates.Engine.TemplatePattern, SharpDX.Matrix3x2, int, float, Quaneren.Presentation.Core.Rendering.Elements.RenderDescriptions>;
using EnhancerVisualBuilder = System.Func<Plugin.Templates.UI.Presentation.Visuals.ControlVisualGenerationContainer, Templates.Engine.Variables.VariableCollection, Templates.Engine.Controls.Enhancers.Enhancer, Templates.Engine.TemplatePattern, SharpDX.Matrix3x2, int, float, Quaneren.Presentation.Core.Rendering.Elements.RenderDescriptions>;
using ModifierVisualBuilder = System.Func<Plugin.Templates.UI.Presentation.Visuals.ControlVisualGenerationContainer, Templates.Engine.Controls.Modifiers.Modifier, Templates.Engine.TemplatePattern, SharpDX.Matrix3x2, int, float, Quaneren.Presentation.Core.Rendering.Elements.RenderDescriptions>;

namespace Plugin.Templates.UI.Presentation.Visuals
{
    /// <summary>
    /// Has no mutable fields of its own; the only shared data are the constants and the three
    /// read-only builder maps, so the builders do not depend on being called in any order.
    /// </summary>
    internal static class ControlVisualBuilder
    {
        /// <summary>
        /// Font family for every control label built in BuildControlLabelDescription.
        /// </summary>
        private const string ControlLabelFont = "Segoe UI";

        /// <summary>
        /// Half-width of an arrowhead relative to its one-unit length. BuildVectorDirectionArrow
        /// puts the base one unit behind the tip and moves each base corner 0.3 sideways, so a head
        /// is 1 long and 0.6 wide before the arrow-size scale is applied. The same ratio sets the
        /// half-length of the tangent crossbar and the sideways step in the expander arrows.
        /// </summary>
        private const double ArrowBaseRatio = 0.3;

        /// <summary>
        /// Scale threshold shared by every arrowhead and the tangent crossbar; each of them gets a
        /// bypass alternate compared with GreaterThan against this value.
        /// </summary>
        private const float ControlArrowCullScaleFactor = 4f;

        /// <summary>
        /// Scale threshold above which the scaler icon is replaced by a bypass element.
        /// </summary>
        private const float ScalerIconCullScaleFactor = 3f;

        /// <summary>
        /// Threshold for labels and also the pivot between a control line drawn whole and the same
        /// line drawn in pieces around its label: the whole line uses LessThan and the pieces and
        /// label use GreaterThan against this value, so the two forms take turns as the scale
        /// crosses it.
        /// </summary>
        public const float ControlLabelCullScaleFactor = 7f;

        /// <summary>
        /// Threshold for hiding the point adjuster's small circle and tangent tick. Several label
        /// calls also pass this value as the label's text margin, so changing it also changes the
        /// gap cut around those labels.
        /// </summary>
        private const float PointAdjusterDetailCullScaleFactor = 10f;

        /// <summary>
        /// Maps each concrete adjuster type to its builder. The builders cast or inspect the
        /// adjuster on the assumption that this pairing holds, and a Dictionary keyed by Type only
        /// matches the exact key, so a subclass needs its own entry.
        /// </summary>
        public static readonly Dictionary<Type, AdjusterVisualBuilder> AdjusterVisualBuilders =
            new Dictionary<Type, AdjusterVisualBuilder>
            {
                {
                    typeof(RadiusAdjuster),
                    BuildRadiusAdjusterRenderDescriptions
                },
                {
                    typeof(TangentAdjuster),
                    BuildTangentAdjusterRenderDescriptions
                },
                {
                    typeof(PointAdjuster),
                    BuildPointAdjusterRenderDescriptions
                },
                {
                    typeof(MeasuredLengthAdjuster),
                    BuildMeasuredLengthAdjusterRenderDescriptions
                },
                {
                    typeof(ToolAdjuster),
                    BuildToolAdjusterRenderDescriptions
                }
            };

        /// <summary>
        /// Enhancer builders take an extra VariableCollection because the fillet radius is resolved
        /// from variables; only the arc fillet enhancer is registered.
        /// </summary>
        public static readonly Dictionary<Type, EnhancerVisualBuilder> EnhancerVisualBuilders =
            new Dictionary<Type, EnhancerVisualBuilder>
            {
                {
                    typeof(ArcFilletEnhancer),
                    BuildArcFilletEnhancerRenderDescriptions
                }
            };

        /// <summary>
        /// Modifier builders for the scaler icon and the linear and polar array markers.
        /// </summary>
        public static readonly Dictionary<Type, ModifierVisualBuilder> ModifierVisualBuilders =
            new Dictionary<Type, ModifierVisualBuilder>
            {
                {
                    typeof(Scaler),
                    BuildScalerRenderDescriptions
                },
                {
                    typeof(ArrayModifier),
                    BuildArrayModifierRenderDescriptions
                },
                {
                    typeof(PolarArrayModifier),
                    BuildPolarArrayModifierRenderDescriptions
                }
            };

        /// <summary>
        /// Adapter from the modifier-map signature: resolves the insertion point by id, derives the
        /// end point from the modifier's angle through ArrayModifier.GetEndPoint, then hands plain
        /// coordinates to the public overload.
        /// </summary>
        private static RenderDescriptions BuildArrayModifierRenderDescriptions(
            ControlVisualGenerationContainer container,
            Modifier modifier,
            TemplatePattern pattern,
            Matrix3x2 transform,
            int brush,
            float scaleFactor)
        {
            // The cast relies on the ModifierVisualBuilders pairing; any other modifier type
            // throws an InvalidCastException here.
            var arrayModifier = (ArrayModifier)modifier;
            var insertionPoint = pattern.TemplatePoints[arrayModifier.InsertionPointId];
            var endPoint = ArrayModifier.GetEndPoint(insertionPoint,
                arrayModifier.Angle);

            return BuildArrayModifierRenderDescriptions(container, insertionPoint, endPoint, transform, brush);
        }

        /// <summary>
        /// Draws two solid lines out of start, each with an arrowhead at its far end: one to end
        /// and one to a point at the same distance, turned a quarter turn from the first. Both
        /// heads use BuildVectorDirectionArrow, so each tip sits exactly on its line's end.
        /// </summary>
        public static RenderDescriptions BuildArrayModifierRenderDescriptions(
            ControlVisualGenerationContainer container,
            Point2d start, Point2d end, Matrix3x2 transform, int brush)
        {
            // Rotating the start-to-end vector by π/2 keeps its length, so both arrows are equally
            // long; for start (0,0) and end (2,0) the second line also has length 2, perpendicular
            // to the first.
            var headStart = start + ((end - start).Rotate(Math.PI / 2));


            return new RenderDescriptions(
            new[]
            {
                new RenderDescription(new GeometryElement(
                                          new TransformedGeometry(
                                              ResourceManager
                                                  .Direct2DFactory,
                                              LineBuilder
                                                  .Make(
                                                      start,
                                                      end, 0f),
                                              transform), brush))
                {
                    // Every description built in this class is tagged with the Control z-order.
                    ZOrder =
                        TemplateRenderingZOrders
                            .Control
                },
                BuildVectorDirectionArrow(container,
                                          transform,
                                          start,
                                          end,
                                          brush),
                new RenderDescription(new GeometryElement(
                                          new TransformedGeometry(
                                              ResourceManager
                                                  .Direct2DFactory,
                                              LineBuilder
                                                  .Make(
                                                      start,
                                                      headStart,
                                                      0f),
                                              transform),
                                          brush))
                {
                    ZOrder =
                        TemplateRenderingZOrders
                            .Control
                },
                BuildVectorDirectionArrow(
                    container,
                    transform,
                    start,
                    headStart,
                    brush)
            });
        }

        /// <summary>
        /// Adapter from the modifier-map signature: resolves the insertion point and the rotation
        /// centre by id and delegates to the coordinate overload.
        /// </summary>
        private static RenderDescriptions BuildPolarArrayModifierRenderDescriptions(
            ControlVisualGenerationContainer container,
            Modifier modifier,
            TemplatePattern pattern,
            Matrix3x2 transform,
            int brush,
            float scaleFactor)
        {
            var polarArray = (PolarArrayModifier)modifier;
            var insertionPoint = pattern.TemplatePoints[polarArray.InsertionPointId];
            var centerPointOfRotation = pattern.TemplatePoints[polarArray.RotationCenterPointId];

            return BuildPolarArrayModifierRenderDescriptions(container, insertionPoint, centerPointOfRotation, transform,
                                                             brush);
        }

        /// <summary>
        /// Draws a dashed line from the insertion point to the centre, a short arc through the
        /// insertion point around that centre, and an arrowhead at each end of the arc.
        /// </summary>
        public static RenderDescriptions BuildPolarArrayModifierRenderDescriptions(ControlVisualGenerationContainer container,
                                                                                   Point2d insertion, Point2d center, Matrix3x2 transform, int brush)
        {
            // The vector from centre to insertion gives the arc radius through Abs and its
            // starting direction through Angle.
            var arcStart = insertion - center;
            // Starting π/20 before the insertion direction and sweeping π/10 centres an 18° arc on
            // the insertion point; with the insertion 5 units from the centre at angle 0, the arc
            // has radius 5 and runs from −9° to +9°.
            var arc = new Arc2d(center, arcStart.Abs(), arcStart.Angle - (Math.PI / 20), Math.PI / 10);

            return new RenderDescriptions(
                new[]
                {
                    new RenderDescription(new GeometryElement(
                                              new TransformedGeometry(
                                                  ResourceManager
                                                      .Direct2DFactory,
                                                  LineBuilder
                                                      .Make(
                                                          insertion,
                                                          center, 0f),
                                                  transform), brush,
                                              strokeStyle: new StrokeStyle(
                                                  ResourceManager
                                                      .Direct2DFactory,
                                                  new StrokeStyleProperties
                                                  {
                                                      DashStyle =
                                                          DashStyle
                                                              .Dash
                                                  })))
                    {
                        ZOrder =
                            TemplateRenderingZOrders
                                .Control
                    },
                    new RenderDescription(new GeometryElement(
                                              new TransformedGeometry(
                                                  ResourceManager
                                                      .Direct2DFactory,
                                                  ArcBuilder
                                                      .Make(
                                                          arc),
                                                  transform), brush))
                    {
                        ZOrder =
                            TemplateRenderingZOrders
                                .Control
                    },
                    BuildVectorDirectionArrow(
                        container,
                        transform,
                        arc.Start + arc.TangentAtStart(),
                        arc.Start, brush),
                    BuildVectorDirectionArrow(
                        container,
                        transform,
                        arc.End - arc.TangentAtEnd(),
                        arc.End, brush)
                });
        }

        /// <summary>
        /// Draws a fixed-size icon at the transform's origin and, when labels are allowed, a label
        /// beside it; the icon bitmap is loaded and converted on every call.
        /// </summary>
        private static RenderDescriptions BuildScalerRenderDescriptions(
            ControlVisualGenerationContainer container, Modifier modifier, TemplatePattern pattern, Matrix3x2 transform,
            int brush, float scaleFactor)
        {
            // Loads a 16×16 image resource and casts it to BitmapImage; any other ImageSource type
            // makes the cast throw.
            var defaultImageResource =
                ((BitmapImage)BindImageExtension.Get("ScaledPattern",
                                                     16,
                                                     16, null)).ToDrawingBitmap();
            // Rotate180FlipX gives the same result as RotateNoneFlipY in System.Drawing, so the
            // bitmap is only flipped vertically before it becomes a WIC bitmap.
            defaultImageResource.RotateFlip(RotateFlipType.Rotate180FlipX);
            var defaultImage = defaultImageResource.ToWicBitmap();

            // A 24×24 rectangle centred on (0,0), so the icon is centred on the origin of the
            // given transform.
            var iconBounds = new SharpDX.RectangleF(-12, -12, 24, 24);

            // Drawn at full opacity with linear interpolation and the Scaled flag.
            var iconElement = new BitmapElement(defaultImage, 1f, transform, null, null, iconBounds,
                                                SharpDX.Direct2D1.BitmapInterpolationMode.Linear,
                                                BasicElementFlags.Scaled);

            var renderDescriptions = new RenderDescriptions();
            // The icon is bypassed once the scale is greater than ScalerIconCullScaleFactor.
            renderDescriptions.Add(new RenderDescription(iconElement,
                                                         new[] { new AlternateElement(new BypassElement(),
                                                                              ScalerIconCullScaleFactor,
                                                                              LogicComparison.GreaterThan) })
                                   {
                                       ZOrder = TemplateRenderingZOrders.Control
                                   });

            var labelString = GetControlLabel(container.Settings, modifier);

            if (CanShowLabel(container, labelString))
            {
                // Offset so labels would not collide with arrows
                var labelPos = new Point2d(50d / scaleFactor, 7.5 / scaleFactor);
                // The label's bounds are discarded because nothing is cut around this label.
                renderDescriptions.Add(BuildControlLabelDescription(container, scaleFactor, labelString,
                                                                    labelPos, brush, transform, out var _));
            }

            return renderDescriptions;
        }

        /// <summary>
        /// Rebuilds the fillet arc between two neighbouring lines that meet at the connecting
        /// point, then draws it with a radius line, an arrow along that radius and an optional
        /// label that the radius line is broken around. The arc centre is found by shifting both
        /// lines sideways by the capped radius and intersecting the shifted copies.
        /// </summary>
        private static RenderDescriptions BuildArcFilletEnhancerRenderDescriptions(
            ControlVisualGenerationContainer container,
            VariableCollection variables,
            Enhancer enhancer, TemplatePattern pattern, Matrix3x2 transform, int brush,
            float scaleFactor)
        {
            // Fillets are only valid when between two neighboring lines
            if (!enhancer.TryGetNeighbors(pattern.Entities, out var lineOne, out var lineTwo))
            {
                // Without both neighbouring lines there is no corner to round, so the build fails
                // with an exception.
                throw new ArgumentException("Fillet Enhancer's neighboring entities must exist in the pattern.");
            }

            // The cast relies on the EnhancerVisualBuilders pairing.
            var filletEnhancer = (ArcFilletEnhancer)enhancer;
            var cappedFiilletOffset = Math.Min(Math.Min(lineOne.Length, lineTwo.Length),
                                               filletEnhancer.GetArcRadius(pattern, variables));
            // The connecting point is the corner shared by both lines.
            var connectingPoint = pattern.TemplatePoints[filletEnhancer.ConnectingPointId];

            // A line whose A end lies at the corner, within 1e-12, keeps B as its far end;
            // otherwise its far end is A.
            var lineOneIsSteady = lineOne.A.IsWithinCircle(connectingPoint, 1e-12);
            var lineTwoIsSteady = lineTwo.A.IsWithinCircle(connectingPoint, 1e-12);

            var lineOneMinusPoint = lineOneIsSteady ? lineOne.B : lineOne.A;
            var lineTwoMinusPoint = lineTwoIsSteady ? lineTwo.B : lineTwo.A;

            // The distance between the two far ends is the baseline for deciding which side each
            // offset should point to.
            var lineDistance = lineOneMinusPoint.DistanceTo(lineTwoMinusPoint);

            // Calculate the magnitude vectors for each line
            var lineOneMagnitude = (lineOne.B - lineOne.A).Unit().Rotate(0, -1) * cappedFiilletOffset;
            // Each magnitude is its line's unit direction turned a quarter turn and scaled to the
            // capped radius, so it points straight off the line by the fillet radius; which side
            // it points to depends on the line's A-to-B direction and is corrected below.
            var lineTwoMagnitude = (lineTwo.B - lineTwo.A).Unit().Rotate(0, -1) * cappedFiilletOffset;

            // If the line tips are getting further away by traveling the magnitude, flip it instead
            if ((lineOneMinusPoint + lineOneMagnitude).DistanceTo(lineTwoMinusPoint) > lineDistance)
            {
                // Rotate(-1, 0) reverses the vector, so after this test the first offset points
                // toward the second line's far end.
                lineOneMagnitude = lineOneMagnitude.Rotate(-1, 0);
            }

            // The same test for line two, measured against line one's far end.
            if ((lineTwoMinusPoint + lineTwoMagnitude).DistanceTo(lineOneMinusPoint) > lineDistance)
            {
                lineTwoMagnitude = lineTwoMagnitude.Rotate(-1, 0);
            }

            // Calculate projected lines from the neighbor points using the calculated magnitudes, then intersect
            var lineOneProjection = new Line2d(lineOneMinusPoint + lineOneMagnitude,
                                               connectingPoint + lineOneMagnitude);
            // Each projection is its line shifted sideways by the radius; a point on both shifted
            // lines is one radius from each original line, which makes it the fillet centre.
            var lineTwoProjection = new Line2d(lineTwoMinusPoint + lineTwoMagnitude,
                                               connectingPoint + lineTwoMagnitude);

            // The default value only satisfies definite assignment; Intersection always overwrites
            // it through the out parameter.
            Point2d projectionIntersection = default;

            // Any intersection result other than OnAandB, for example parallel shifted lines, ends
            // the build with an exception.
            if (lineOneProjection.Intersection(lineTwoProjection,
                                               out projectionIntersection) != IntersectionCode.OnAandB)
            {
                throw new InvalidOperationException("Cannot create a fillet arc from two non-intersecting lines.");
            }

            // Generate arc points by moving from the projected intersection by the magnitude
            var arcStart = projectionIntersection + lineOneMagnitude.Rotate(-1, 0);
            // Stepping back from the centre by each reversed magnitude lands on the original
            // lines, at the points where the arc meets them.
            var arcEnd = projectionIntersection + lineTwoMagnitude.Rotate(-1, 0);

            // The boolean picks one of the two arcs that pass through the same start, centre and
            // end; the check below decides which one is kept.
            var finalFillet = new Arc2d(arcStart, projectionIntersection, arcEnd, true);

            // Arc cannot collide with the neighboring point (connectingPoint), so generate an alternate arc for this case.
            if (finalFillet.Middle.DistanceTo(connectingPoint) > projectionIntersection.DistanceTo(connectingPoint))
            {
                // If the middle of the arc is farther from the corner than the centre is, the arc
                // bulges away from the corner, so the other arc through the same points is used.
                finalFillet = new Arc2d(arcStart, projectionIntersection, arcEnd, false);
            }

            // The line from the centre to the arc middle is a radius; it carries the arrow and the
            // label.
            var splitLine = new Line2d(finalFillet.Center, finalFillet.Middle);

            // A fillet whose Value is zero or negative always shows its variable name, whatever
            // label format the settings hold.
            var filletLabel = enhancer.Value > 0 ? container.Settings.ControlLabelFormat : ControlLabelFormat.VariableName;
            var filletLabelString = GetControlLabel(container.Settings, enhancer, filletLabel);
            var showFilletLabel = CanShowLabel(container, filletLabelString);

            var filletRenderDescriptions = new RenderDescriptions();
            // The arc is dashed while the pattern has variables applied and solid otherwise.
            filletRenderDescriptions.Add(new RenderDescription(new GeometryElement(
                                                                   new TransformedGeometry(ResourceManager
                                                                                               .Direct2DFactory,
                                                                                           ArcBuilder.Make(
                                                                                               finalFillet),
                                                                                           transform),
                                                                   brush, strokeStyle: pattern.VariablesApplied
                                                                                           ? new StrokeStyle(
                                                                                               ResourceManager
                                                                                                   .Direct2DFactory,
                                                                                               new StrokeStyleProperties
                                                                                               {
                                                                                                   DashStyle = DashStyle.Dash
                                                                                               })
                                                                                           : null))
                                        {
                                            ZOrder = TemplateRenderingZOrders.Control
                                        });

            // The unbroken radius line gets a LessThan bypass only when a label is shown; the
            // broken pieces added below use GreaterThan, so the two forms do not draw at the same
            // time on either side of the threshold.
            filletRenderDescriptions.Add(new RenderDescription(new GeometryElement(
                                                                   new TransformedGeometry(ResourceManager
                                                                                               .Direct2DFactory,
                                                                                           LineBuilder.Make(
                                                                                               finalFillet.Center
                                                                                                          .ToVector2(),
                                                                                               splitLine.B
                                                                                                        .ToVector2(), 0f),
                                                                                           transform), brush),
                                                               showFilletLabel
                                                                   ? new AlternateElement[]
                                                                   {
                                                                       /* When label is rendered, splitting line should not render
                                                                        under the label and arrow */
                                    new AlternateElement(new BypassElement(),
                                                         ControlLabelCullScaleFactor,
                                                         LogicComparison.LessThan),
                                                                   }
                                                                   : null)
                                        {
                                            ZOrder = TemplateRenderingZOrders.Control
                                        });

            // Arrow Hint
            filletRenderDescriptions.Add(BuildVectorDirectionArrow(container, transform, finalFillet.Center,
                                                                   splitLine.B,
                                                                   brush));


            var filletControlSizeRenderDescription = filletRenderDescriptions;
            // The label and the broken radius pieces are added only when CanShowLabel allows it.
            if (showFilletLabel)
            {
                // The label goes at the midpoint of the radius line; a centre at (0,0) and an arc
                // middle at (0,4) place it at (0,2).
                var labelPos = GetNoOffsetCenter(finalFillet.Center, splitLine.B,
                                                 ControlPositionerType.Distance);
                // The label's bounds come back through the out parameter and decide how much of
                // the radius line is cut away.
                filletControlSizeRenderDescription.Add(BuildControlLabelDescription(container, scaleFactor,
                                                                                    filletLabelString, labelPos,
                                                                                    brush, transform, out var labelBounds));

                // The radius line is cut around the label with a zero offset, and each remaining
                // piece becomes a solid line bypassed above ControlLabelCullScaleFactor.
                filletControlSizeRenderDescription.AddRange(
                    GetPointsInBrokenPoly(container, new Poly2d(finalFillet.Center, splitLine.B),
                                          textBounds: labelBounds, center: labelPos,
                                          type: ControlPositionerType.Distance, offset: 0)
                        .Select(poly2d => new TransformedGeometry(ResourceManager.Direct2DFactory,
                                                                  PolylineBuilder.Make(
                                                                      poly2d),
                                                                  transform))
                        .Select(geometry => new GeometryElement(geometry, brush))
                        .Select(element => new RenderDescription(element,
                                                                 new[] { new AlternateElement(new BypassElement(),
                                                                                      ControlLabelCullScaleFactor,
                                                                                      LogicComparison.GreaterThan) })
                                           {
                                               ZOrder =
                                                   TemplateRenderingZOrders
                                                       .Control
                                           }));
            }

            return filletControlSizeRenderDescription;
        }

        /// <summary>
        /// Draws a dashed outline of the targeted entity, or of every pattern entity in the
        /// targeted group, plus an optional label. Once variables are applied to the pattern it
        /// draws nothing.
        /// </summary>
        private static RenderDescriptions BuildToolAdjusterRenderDescriptions(
            ControlVisualGenerationContainer container,
            Adjuster adjuster, TemplatePattern pattern, Matrix3x2 transform, int brush,
            float scaleFactor)
        {
            if (pattern.VariablesApplied)
            {
                return new RenderDescriptions();
            }

            // This control always labels with its variable name, never with a value.
            var labelString = GetControlLabel(container.Settings, adjuster, ControlLabelFormat.VariableName);

            var showLabel = CanShowLabel(container, labelString);

            // Stays at zero when no label is shown, because the label centre is then never read.
            var labelCenter = Point2d.Zero;

            IEnumerable<Entity> entities;

            // A matching entity id takes priority; the group lookup runs only when no entity has
            // that persistent id.
            if (pattern.Entities.FirstOrDefault(e => e.PersistentId == adjuster.ElementId) is Entity entity)
            {
                entities = new[] { entity };

                if (showLabel)
                {
                    // The label sits in the middle of the entity: at T 0.5 on a curve, the centre
                    // of a line, the middle vertex of a poly with an odd count or the midpoint of
                    // its two middle vertices for an even count, and the centre of a discrete
                    // entity. Any other entity type throws.
                    labelCenter = entity switch
                    {
                        CurveEntity curveEntity => curveEntity.Curve.AtT(0.5),
                        LineEntity lineEntity => lineEntity.Geometry.Center(),
                        PolyEntity polyEntity => polyEntity.Points.ToList() is var points &&
                                                 points.Count % 2 == 0
                                                     ? new Line2d(
                                                         points[points.Count / 2 - 1],
                                                         points[points.Count / 2]).Center()
                                                     : points[(points.Count - 1) / 2],
                        DiscreteEntity discreteEntity => discreteEntity.Center,
                        _ => throw new ArgumentException("Tool Adjuster entity is of an unsupported type: " +
                                                         entity.GetType().Name)
                    };
                }
            }
            else if (pattern.Groups.GetGroup(adjuster.ElementId) is Group entityGroup)
            {
                // The query is deferred and runs in the foreach below; member ids that match no
                // entity in the pattern are skipped.
                entities = pattern.Entities.Where(e => entityGroup.Entities.Contains(e.PersistentId));

                if (showLabel)
                {
                    labelCenter = entityGroup.InsertionPoint;
                }
            }
            else
            {
                throw new ArgumentException("Tool Adjuster must target an entity or group.");
            }

            var renderDescriptions = new RenderDescriptions();

            // One ToolMap instance is shared by every geometry built in this call.
            var toolMap = new ToolMap();

            // Each entity gets its own dashed description, all in the same brush.
            foreach (var e in entities)
            {
                renderDescriptions.Add(
                    new RenderDescription(
                        new GeometryElement(GeometryBuilders.Get(e, toolMap, transform), brush,
                                            strokeStyle: new StrokeStyle(ResourceManager.Direct2DFactory,
                                                                         new StrokeStyleProperties
                                                                         {
                                                                             DashStyle = DashStyle.Dash
                                                                         })))
                    {
                        ZOrder =
                            TemplateRenderingZOrders.Control
                    });
            }

            if (showLabel)
            {
                // The label is aligned with its top at the centre point, and the detail constant
                // is passed as its text margin.
                renderDescriptions.Add(BuildControlLabelDescription(container, scaleFactor, labelString, labelCenter,
                                                                    brush, transform, out var _,
                                                                    VerticalAlignment.Top, PointAdjusterDetailCullScaleFactor));
            }

            return renderDescriptions;
        }

        /// <summary>
        /// Draws a dashed outline of a continuous entity, or a dashed ring at an enhancer's
        /// connecting point, and labels it with the variable name.
        /// </summary>
        private static RenderDescriptions BuildMeasuredLengthAdjusterRenderDescriptions(
            ControlVisualGenerationContainer container, Adjuster adjuster, TemplatePattern pattern, Matrix3x2 transform,
            int brush, float scaleFactor)
        {
            RenderDescriptions measuredVisualDescription;

            Point2d center;

            // The entity branch applies only to a ContinuousEntity; an entity of any other type
            // with this id falls through to the enhancer search.
            if (pattern.Entities.FirstOrDefault(e => e.PersistentId == adjuster.ElementId) is ContinuousEntity
                    continuousEntity)
            {
                measuredVisualDescription =
                    BuildMeasuredLengthControlVisualFromEntity(continuousEntity, transform, brush, out center);
            }
            else if (pattern.Controls.Enhancers.FirstOrDefault(e =>
                                                                   e.ConnectingPointId ==
                                                                   adjuster.ElementId) is Enhancer enhancer)
            {
                // In this branch the adjuster's ElementId names the enhancer's connecting point
                // rather than an entity.
                center = pattern.TemplatePoints[enhancer.ConnectingPointId];
                // The ring is built at the origin with radius 15 and moved to the connecting point
                // by relativeTransform; the Scaled flag is set on it.
                measuredVisualDescription = new RenderDescriptions
                {
                    new RenderDescription(new GeometryElement(
                                              new TransformedGeometry(
                                                  ResourceManager
                                                      .Direct2DFactory,
                                                  CircleBuilder
                                                      .Make(
                                                          new Vector2(
                                                              0),
                                                          15f),
                                                  transform), brush,
                                              BasicElementFlags.Scaled,
                                              strokeStyle: new StrokeStyle(
                                                  ResourceManager
                                                      .Direct2DFactory,
                                                  new StrokeStyleProperties
                                                  {
                                                      DashStyle =
                                                          DashStyle
                                                              .Dash
                                                  }),
                                              relativeTransform: Matrix3x2.Translation(center.ToVector2())))
                    {
                        ZOrder =
                            TemplateRenderingZOrders
                                .Control
                    }
                };
            }
            else
            {
                // Neither a continuous entity nor an enhancer point matched, so the build fails.
                throw new ArgumentException(
                    "Measured Length Adjuster's targeted entity must exist in the pattern.");
            }

            // Measured length labels always use the variable name.
            var labelString = GetControlLabel(container.Settings, adjuster, ControlLabelFormat.VariableName);

            if (CanShowLabel(container, labelString))
            {
                measuredVisualDescription.Add(BuildControlLabelDescription(container, scaleFactor, labelString,
                                                                           center, brush, transform, out var _,
                                                                           VerticalAlignment.Top, PointAdjusterDetailCullScaleFactor));
            }

            return measuredVisualDescription;
        }

        /// <summary>
        /// Builds the dashed outline of a continuous entity and returns the label anchor through
        /// center. Every path that returns sets center, and an unsupported entity type throws.
        /// </summary>
        private static RenderDescriptions BuildMeasuredLengthControlVisualFromEntity(
            ContinuousEntity entity, Matrix3x2 transform,
            int brush, out Point2d center)
        {
            var renderDescriptions = new RenderDescriptions();
            renderDescriptions.Add(new RenderDescription(new GeometryElement(
                                                             GeometryBuilders.Get(entity, new ToolMap(), transform),
                                                             brush,
                                                             strokeStyle: new StrokeStyle(ResourceManager
                                                                                              .Direct2DFactory,
                                                                                          new StrokeStyleProperties
                                                                                          {
                                                                                              DashStyle =
                                                                                                  DashStyle.Dash
                                                                                          })))
                                         {
                                             ZOrder = TemplateRenderingZOrders.Control
                                         });
            switch (entity)
            {
                case CurveEntity curveEntity:
                    center = curveEntity.Curve.AtT(0.5);
                    return renderDescriptions;
                case LineEntity lineEntity:
                    center = lineEntity.Geometry.Center();
                    return renderDescriptions;
                case PolyEntity polyEntity:
                {
                    var points = polyEntity.Points.ToList();

                    // An even count uses the midpoint of the two middle vertices; four points give
                    // index 2 and the midpoint of points[1] and points[2].
                    if (points.Count % 2 == 0)
                    {
                        var index = points.Count / 2;
                        center = new Line2d(points[index - 1], points[index]).Center();
                        return renderDescriptions;
                    }

                    // An odd count uses the middle vertex; five points give points[2].
                    center = points[(points.Count - 1) / 2];

                    return renderDescriptions;
                }
                default:
                    throw new ArgumentException("Continuous entity is of an unknown type.");
            }
        }

        /// <summary>
        /// Draws a small circle and a tangent tick at the entity's point, a pair of opposed
        /// arrowheads across it, and an optional label at one end.
        /// </summary>
        private static RenderDescriptions BuildPointAdjusterRenderDescriptions(
            ControlVisualGenerationContainer container, Adjuster adjuster, TemplatePattern pattern, Matrix3x2 transform,
            int brush, float scaleFactor)
        {
            var targetEntity =
                pattern.Entities.FirstOrDefault(e => e.PersistentId == adjuster.ElementId);

            if (targetEntity == null)
            {
                throw new ArgumentException("Point Adjuster's targeted entity must exist in the pattern.");
            }

            // ComputeEntityPoints supplies the centre, the tangent line and the side direction;
            // when it returns false the entity type is unsupported and the build throws.
            if (!PointAdjuster.ComputeEntityPoints(targetEntity, out var center,
                                                   out var tangentLine,
                                                   out var vectorSide))
            {
                throw new ArgumentException("Point Adjuster's targeted entity must be a poly, bezier, or arc.");
            }

            // Normalising makes each arrow exactly one unit long on either side of the centre.
            vectorSide = vectorSide.Unit();

            var renderDescriptions = new RenderDescriptions();

            // A circle with radius 0.25 at the centre, bypassed above
            // PointAdjusterDetailCullScaleFactor.
            renderDescriptions.Add(new RenderDescription(new GeometryElement(new TransformedGeometry(
                                                                 ResourceManager
                                                                     .Direct2DFactory,
                                                                 CircleBuilder
                                                                     .Make(
                                                                         center.ToVector2(),
                                                                         0.25f),
                                                                 transform), brush),
                                                         new[] { new AlternateElement(new BypassElement(),
                                                                              PointAdjusterDetailCullScaleFactor,
                                                                              LogicComparison.GreaterThan) })
                                   {
                                       ZOrder = TemplateRenderingZOrders.Control
                                   });
            // A tick 0.5 long along the tangent, centred on the point, hidden at the same scale as
            // the circle.
            renderDescriptions.Add(new RenderDescription(new GeometryElement(new TransformedGeometry(
                                                                                 ResourceManager.Direct2DFactory,
                                                                                 LineBuilder.Make(
                                                                                     (center +
                                                                                      tangentLine.V.Unit() * 0.25)
                                                                                     .ToVector2(),
                                                                                     (center -
                                                                                      tangentLine.V.Unit() *
                                                                                      0.25)
                                                                                     .ToVector2(), 0),
                                                                                 transform), brush),
                                                         new[] { new AlternateElement(new BypassElement(),
                                                                              PointAdjusterDetailCullScaleFactor,
                                                                              LogicComparison.GreaterThan) })
                                   {
                                       ZOrder = TemplateRenderingZOrders.Control
                                   });

            var arrowDescriptions = renderDescriptions;

            // With centre (5,5) and side (0,1) the base is (5,6) and the tip is (5,4).
            var arrowBase = center + vectorSide;
            var arrowTip = center - vectorSide;

            var labelString = GetControlLabel(container.Settings, adjuster);

            // This head has its tip at arrowBase and its base corners at the centre, so it points
            // from the centre toward centre + vectorSide.
            arrowDescriptions.AddRange(BuildAdjusterArrow(container, transform, center, vectorSide, arrowBase, brush));
            // The line spans from arrowBase to arrowTip, and the head at its end points toward
            // centre − vectorSide, giving two heads aimed away from the centre.
            arrowDescriptions.AddRange(BuildAdjusterRenderDescriptions(container, arrowBase, arrowTip, transform, brush));

            if (CanShowLabel(container, labelString))
            {
                // The label is bottom-aligned at arrowBase.
                arrowDescriptions.Add(BuildControlLabelDescription(container, scaleFactor, labelString, arrowBase,
                                                                      brush, transform, out var _, VerticalAlignment.Bottom, PointAdjusterDetailCullScaleFactor));
            }

            return arrowDescriptions;
        }

        /// <summary>
        /// Draws an arrow from the centre to a point on the rim of an arc, circle or ellipse,
        /// broken around an optional label placed halfway along it.
        /// </summary>
        private static RenderDescriptions BuildRadiusAdjusterRenderDescriptions(
            ControlVisualGenerationContainer container,
            Adjuster adjuster, TemplatePattern pattern, Matrix3x2 transform, int brush,
            float scaleFactor)
        {
            var targetEntity =
                pattern.Entities.FirstOrDefault(e => e.PersistentId == adjuster.ElementId);
            if (targetEntity == null)
            {
                throw new ArgumentException("Radius Adjuster's targeted entity must exist in the pattern.");
            }

            Point2d center;
            Point2d edge;

            switch (targetEntity)
            {
                case ArcEntity arc:
                    center = arc.Center;
                    // For an arc, the rim point is its middle.
                    edge = arc.Middle;
                    break;
                case CircleEntity circle:
                    center = circle.Center;
                    // For a circle, the rim point is straight up in Y; centre (2,3) with radius 4
                    // gives (2,7).
                    edge = new Point2d(center.X, center.Y + circle.Radius);
                    break;
                case EllipseEntity ellipse:
                {
                    center = ellipse.Center;
                    // For an ellipse, Primary measures A along X and Secondary measures B along Y;
                    // centre (1,1) with A 4 gives (5,1). Any other placement throws.
                    edge = adjuster.Placement switch
                    {
                        AdjusterPlacement.Primary => new Point2d(center.X + ellipse.A, center.Y),
                        AdjusterPlacement.Secondary => new Point2d(center.X, center.Y + ellipse.B),
                        _ => throw new ArgumentOutOfRangeException()
                    };

                    break;
                }
                default:
                    throw new ArgumentException(
                        "Radius adjuster's targeted entity must be a circle, ellipse, or arc.");
            }

            var labelString = GetControlLabel(container.Settings, adjuster);

            var renderDescriptions = new RenderDescriptions();

            if (CanShowLabel(container, labelString))
            {
                // The label sits at the true midpoint of the centre-to-rim line, and its bounds
                // are passed on so the line is cut around it.
                var labelPos = GetNoOffsetCenter(center, edge, ControlPositionerType.Distance);
                renderDescriptions.Add(BuildControlLabelDescription(container, scaleFactor, labelString,
                                                                    labelPos, brush, transform, out var bounds));
                renderDescriptions.AddRange(BuildAdjusterRenderDescriptions(container, center, edge, transform, brush,
                                                                            labelString, bounds));
                return renderDescriptions;
            }

            // With an empty rectangle the helper's own label check fails for the same reasons as
            // here, so the line is drawn whole.
            renderDescriptions.AddRange(BuildAdjusterRenderDescriptions(container, center, edge, transform, brush,
                                                                        labelString, SharpDX.RectangleF.Empty));
            return renderDescriptions;
        }

        /// <summary>
        /// Draws an arrow off the shared joint along the neighbouring entity, a short line off the
        /// joint along the arc's tangent, and a crossbar at that line's end.
        /// </summary>
        private static RenderDescriptions BuildTangentAdjusterRenderDescriptions(
            ControlVisualGenerationContainer container, Adjuster adjuster, TemplatePattern pattern, Matrix3x2 transform,
            int brush,
            float scaleFactor)
        {
            var asTangent = (TangentAdjuster)adjuster;

            // ElementId names the arc and NeighboringEntityId names the continuous entity next to
            // it; both must be present.
            var neighboringEntity =
                pattern.Entities.FirstOrDefault(e => e.PersistentId == adjuster.ElementId);
            if (pattern.Entities.FirstOrDefault(e => e.PersistentId == asTangent.NeighboringEntityId) is not
                    ContinuousEntity
                    adjacentEntity || neighboringEntity == null)
            {
                throw new ArgumentException("Tangent Adjuster's targeted entities must exist in the pattern.");
            }

            if (neighboringEntity is not ArcEntity arcEntity)
            {
                throw new ArgumentException("Tangent Adjuster's targeted entity must be an arc.");
            }

            // The linked point is the first template point mapped to both entities, which is the
            // joint between them.
            var linkedPoint = pattern.TemplatePoints.Find(p =>
                                                              p.EntityMaps.Exists(m =>
                                                                                      m.EntityId == asTangent
                                                                                          .ElementId) &&
                                                              p.EntityMaps.Exists(m =>
                                                                                      m.EntityId ==
                                                                                      asTangent.NeighboringEntityId));

            // Whether the joint is the neighbouring entity's start point decides which of its end
            // vectors is used.
            var linkedPointIsArcStart = linkedPoint.EntityMaps.GetRelationship(adjacentEntity.PersistentId) ==
                                        EntityPointRelationship.StartPoint;
            // The arrow runs 5 units out from the joint along EndVector when the joint is the
            // start, and along the negated StartVector otherwise.
            var adjacentTangent = linkedPoint.Point +
                                  (linkedPointIsArcStart ? adjacentEntity.EndVector : -adjacentEntity.StartVector) * 5;

            var renderDescriptions = BuildAdjusterRenderDescriptions(container, linkedPoint, adjacentTangent,
                                                                     transform, brush);

            // The arc tangent is the negated EndVector when the joint is the arc's start, and
            // StartVector otherwise.
            var pointTangent = linkedPoint.EntityMaps.GetRelationship(arcEntity.PersistentId) ==
                               EntityPointRelationship.StartPoint
                                   ? -arcEntity.EndVector
                                   : arcEntity.StartVector;
            // The tangent line is 2 units long.
            var arcTangent = linkedPoint.Point + pointTangent * 2;

            // The joint-to-tangent direction is turned both ways below to form the crossbar.
            var lineToTangent = arcTangent - linkedPoint.Point;

            renderDescriptions.Add(new RenderDescription(new GeometryElement(
                                                             new TransformedGeometry(ResourceManager.Direct2DFactory,
                                                                                     LineBuilder.Make(
                                                                                         linkedPoint.Point.ToVector2(),
                                                                                         arcTangent.ToVector2(), 0f),
                                                                                     transform), brush))
                                   {
                                       ZOrder = TemplateRenderingZOrders.Control
                                   });

            // The crossbar is built around the origin with half-length ArrowBaseRatio on each
            // side, moved to the tangent end by relativeTransform, scaled by the arrow size
            // setting and bypassed above ControlArrowCullScaleFactor.
            renderDescriptions.Add(new RenderDescription(
                                       new GeometryElement(
                                           new TransformedGeometry(ResourceManager.Direct2DFactory,
                                                                   LineBuilder.Make(
                                                                       (lineToTangent.Rotate(0, 1).Unit() * ArrowBaseRatio)
                                                                       .ToVector2(),
                                                                       (lineToTangent.Rotate(0, -1).Unit() * ArrowBaseRatio)
                                                                       .ToVector2(), 0f),
                                                                   transform), brush,
                                                               BasicElementFlags.Scaled,
                                                               strokeWidthOptions: GeometryStrokeWidthOptions.UseStrokeWidthFromView,
                                                               baseScaleFactor: container.Settings.ControlArrowSize,
                                                               relativeTransform:
                                                               Matrix3x2.Translation(arcTangent.ToVector2())),
                                       new[] { new AlternateElement(new BypassElement(),
                                                            ControlArrowCullScaleFactor,
                                                            LogicComparison.GreaterThan) }) { ZOrder = TemplateRenderingZOrders.Control });

            return renderDescriptions;
        }

        /// <summary>
        /// Draws a line from start to end with an arrowhead at end. When a label is allowed, it
        /// also adds the line's pieces outside textBounds, and the whole line and the pieces swap
        /// at ControlLabelCullScaleFactor.
        /// </summary>
        private static RenderDescriptions BuildAdjusterRenderDescriptions(
            ControlVisualGenerationContainer container,
            Point2d start, Point2d end, Matrix3x2 transform, int brush, string label = null,
            SharpDX.RectangleF textBounds = default)
        {
            // The unit direction gives the head a base one unit behind its tip.
            var lineNormal = (end - start).Unit();

            // For start (0,0) and end (4,0) the base centre is (3,0), so the head spans x 3 to 4.
            var point = end - lineNormal;

            var renderDescriptions = new RenderDescriptions(BuildAdjusterArrow(container, transform, point, lineNormal,
                                                                               end, brush));

            // The label test is repeated here, so callers that pass no label, or run with labels
            // turned off, get the line drawn whole.
            var hasLabel = CanShowLabel(container, label);

            renderDescriptions.Add(new RenderDescription(new GeometryElement(new TransformedGeometry
                                                                                 (ResourceManager.Direct2DFactory,
                                                                                  LineBuilder.Make(start.ToVector2(),
                                                                                      end.ToVector2(), 0f),
                                                                                  transform), brush),
                                                         hasLabel
                                                             ? new AlternateElement[]
                                                             {
                                                                 /* When label is rendered, tangent line should not render
                                                                  under the label and arrow */
                                                                 new AlternateElement(new BypassElement(),
                                                                                      ControlLabelCullScaleFactor,
                                                                                      LogicComparison.LessThan),
                                                             }
                                                             : null)
                                   {
                                       ZOrder = TemplateRenderingZOrders.Control
                                   });

            if (hasLabel)
            {
                var entityTangent = new Poly2d(start, end);

                // This is the same true midpoint the radius adjuster used to place its label, so
                // the cut lines up with the text.
                var labelPoint = GetNoOffsetCenter(start, end);

                renderDescriptions.AddRange(GetPointsInBrokenPoly(container, entityTangent, textBounds, labelPoint,
                                                                  ControlPositionerType.Distance, 0)
                                                .Select(poly2d => new TransformedGeometry(ResourceManager
                                                                                              .Direct2DFactory,
                                                                                          PolylineBuilder.Make(
                                                                                              poly2d),
                                                                                          transform))
                                                .Select(geometry => new GeometryElement(geometry, brush))
                                                .Select(element => new RenderDescription(element,
                                                                                         new[] { new AlternateElement(
                                                                                             new BypassElement(),
                                                                                             ControlLabelCullScaleFactor,
                                                                                             LogicComparison
                                                                                                 .GreaterThan) })
                                                                   {
                                                                       ZOrder =
                                                                           TemplateRenderingZOrders
                                                                               .Control
                                                                   }));
            }

            return renderDescriptions;
        }

        /// <summary>
        /// Public entry for expanders: takes the orientation, fraction, direction and label from
        /// the expander and delegates.
        /// </summary>
        public static RenderDescriptions BuildExpanderRenderDescriptions(
            ControlVisualGenerationContainer container, Expander expander,
            TemplatePattern pattern, Matrix3x2 transform, float scaleFactor, int brush)
        {
            return BuildExpanderRenderDescriptions(container, expander.IsVertical(), expander.FractionOfPattern,
                                                   scaleFactor, expander.Direction, pattern, transform,
                                                   GetControlLabel(container.Settings, expander), brush);
        }

        /// <summary>
        /// Draws a dashed line across the pattern's box bounds at the given fraction, breaks it
        /// around an optional label, and adds a pair of arrows unless drawArrows is false.
        /// </summary>
        internal static RenderDescriptions BuildExpanderRenderDescriptions(
            ControlVisualGenerationContainer container,
            bool isVertical, float fraction, float scaleFactor, ControlDirection direction, TemplatePattern pattern,
            Matrix3x2 transform, string label, int brush, bool drawArrows = true)
        {
            // The box perimeter bounds set where the line sits and how far it reaches.
            var bounds = pattern.GetBoxPerimeterBounds();

            Point2d start, end;

            if (!isVertical)
            {
                // When not vertical, the line holds X constant and spans the full height with 5
                // units extra on each side; bounds from (0,0) with width 20 and height 10 and
                // fraction 0.25 give (5,−5) to (5,15).
                start = new Point2d(bounds.Min.X + bounds.Width * fraction, bounds.Min.Y - 5);
                end = new Point2d(start.X, bounds.Max.Y + 5);
            }
            else
            {
                // When vertical, the line holds Y constant, measured down from Max.Y; the same
                // bounds give (−5,7.5) to (25,7.5).
                start = new Point2d(bounds.Min.X - 5, bounds.Max.Y - bounds.Height * fraction);
                end = new Point2d(bounds.Max.X + 5, start.Y);
            }

            // Main line
            var renderDescriptions = new RenderDescriptions();

            var renderLabel = CanShowLabel(container, label);

            // The whole dashed line gets a LessThan bypass only when a label is shown.
            renderDescriptions.Add(new RenderDescription(new GeometryElement(new TransformedGeometry
                                                                                 (ResourceManager.Direct2DFactory,
                                                                                  LineBuilder.Make(start.ToVector2(),
                                                                                      end.ToVector2(), 0f),
                                                                                  transform), brush)
                                                         {
                                                             StrokeStyle = new StrokeStyle(ResourceManager
                                                                                               .Direct2DFactory,
                                                                                           new StrokeStyleProperties
                                                                                           {
                                                                                               DashStyle =
                                                                                                   DashStyle.Dash
                                                                                           })
                                                         },
                                                         renderLabel
                                                             ? new AlternateElement[]
                                                             {
                                                                 // Hide when scale is too small
                                new AlternateElement(new BypassElement(), ControlLabelCullScaleFactor,
                                                     LogicComparison.LessThan),
                                                             }
                                                             : null)
            {
                ZOrder = TemplateRenderingZOrders.Control
            });

            if (renderLabel)
            {
                // The label sits at the line's midpoint along its own direction: a vertical
                // expander's line runs in X, so the Horizontal positioner keeps start.Y and halves
                // the X span.
                var labelPos = GetNoOffsetCenter(start, end,
                                                 isVertical
                                                     ? ControlPositionerType.Horizontal
                                                     : ControlPositionerType.Vertical);
                // The text bounds come back through the out parameter and decide the size of the
                // gap in the line.
                renderDescriptions.Add(BuildControlLabelDescription(container, scaleFactor, label, labelPos, brush,
                                                                       transform, out var textBounds, VerticalAlignment.Center,
                                                                       PointAdjusterDetailCullScaleFactor));

                // Split main line into two
                renderDescriptions.AddRange(BuildExpanderLines(start, end, labelPos, isVertical, textBounds)
                                                .Select(line => new TransformedGeometry(ResourceManager
                                                                                            .Direct2DFactory,
                                                                                        LineBuilder.Make(
                                                                                            line.A.ToVector2(),
                                                                                            line.B.ToVector2(), 0f),
                                                                                        transform))
                                                .Select(transformed => new GeometryElement(transformed,
                                                                                           brush, strokeStyle:
                                                                                           new StrokeStyle(
                                                                                               ResourceManager
                                                                                                   .Direct2DFactory,
                                                                                               new
                                                                                                   StrokeStyleProperties
                                                                                               {
                                                                                                   DashStyle =
                                                                                                       DashStyle
                                                                                                           .Dash
                                                                                               })))
                                                .Select(element => new RenderDescription(element,
                                                                                         new[] { new AlternateElement(
                                                                                             new BypassElement(),
                                                                                             ControlLabelCullScaleFactor,
                                                                                             LogicComparison
                                                                                                 .GreaterThan) })
                                                                   {
                                                                       ZOrder
                                                                           = TemplateRenderingZOrders
                                                                               .Control
                                                                   }));
            }

            // Arrows are drawn after the line and its label.
            if (drawArrows)
            {
                renderDescriptions.AddRange(BuildExpanderArrows(container, start, end, isVertical, direction, transform,
                                                                brush));
            }

            return renderDescriptions;
        }

        /// <summary>
        /// Yields two segments that stop half the label's size short of the centre on each side;
        /// width is used when the line runs along X and height when it runs along Y. With a line
        /// from (−5,7.5) to (25,7.5), centre (10,7.5) and width 6, the pieces run to 7 and from 13.
        /// </summary>
        private static IEnumerable<Line2d> BuildExpanderLines(Point2d start, Point2d end, Point2d center,
                                                              bool isVertical, SharpDX.RectangleF textBounds)
        {
            double halfTextBounds;

            if (isVertical)
            {
                halfTextBounds = textBounds.Width / 2;

                yield return new Line2d(start, new Point2d(center.X - halfTextBounds, center.Y));
                yield return new Line2d(new Point2d(center.X + halfTextBounds, center.Y), end);
            }
            else
            {
                halfTextBounds = textBounds.Height / 2;

                yield return new Line2d(start, new Point2d(center.X, center.Y - halfTextBounds));
                yield return new Line2d(new Point2d(center.X, center.Y + halfTextBounds), end);
            }
        }

        /// <summary>
        /// Returns the point halfway between start and end for the given positioner type. The
        /// distance type uses the true midpoint along the segment. Horizontal keeps
        /// start.Y, and Vertical keeps start.X, so the label stays on the axis the control
        /// measures.
        /// </summary>
        private static Point2d GetNoOffsetCenter(Point2d start, Point2d end,
                                                 ControlPositionerType type = ControlPositionerType.Distance)
        {
            switch (type)
            {
                case ControlPositionerType.Distance:
                    // A line of half the length along the start-to-end angle ends at the midpoint;
                    // (0,0) to (6,8) has length 10, so a 5-unit line lands on (3,4).
                    var line = new Line2d(start, start.DistanceTo(end) / 2,
                                          (end - start).Angle);

                    return line.B;
                case ControlPositionerType.Horizontal:
                    return new Point2d(start.X + (end.X - start.X) / 2, start.Y);
                case ControlPositionerType.Vertical:
                    return new Point2d(start.X, start.Y + (end.Y - start.Y) / 2);
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Yields two arrowheads, one at each end of the expander line, both pointing the same way
        /// along the control's direction.
        /// </summary>
        private static IEnumerable<RenderDescription> BuildExpanderArrows(ControlVisualGenerationContainer container,
                                                                          Point2d start, Point2d end,
                                                                          bool isVertical,
                                                                          ControlDirection direction, Matrix3x2 transform,
                                                                          int brush)
        {
            // The tip sits 1.3 units along the line from the base edge, and the base is offset by
            // ArrowBaseRatio.
            var tipOffsetRatio = 1.3;

            var arrowBaseExtendedRatio = ArrowBaseRatio;

            // Left and Up negate both offsets, so the heads point the opposite way.
            if (direction == ControlDirection.Left || direction == ControlDirection.Up)
            {
                tipOffsetRatio *= -1;
                arrowBaseExtendedRatio *= -1;
            }

            if (!isVertical)
            {
                var arrowBaseX = start.X + arrowBaseExtendedRatio;

                // With start (5,−5) the tip is (6.3,−4.7) and the base corners are (5.3,−4.4) and
                // (5.3,−5); RightBase anchors the head on the corner that lies on the line.
                yield return BuildArrow(container, new Point2d(start.X + tipOffsetRatio, start.Y + ArrowBaseRatio),
                                        new Point2d(arrowBaseX, start.Y + .6), new Point2d(arrowBaseX, start.Y),
                                        transform, brush,
                                        ArrowAnchor.RightBase);

                yield return BuildArrow(container, new Point2d(start.X + tipOffsetRatio, end.Y - ArrowBaseRatio),
                                        new Point2d(arrowBaseX, end.Y - .6), new Point2d(arrowBaseX, end.Y), transform,
                                        brush, ArrowAnchor.RightBase);
            }
            else
            {
                var arrowBaseY = start.Y + arrowBaseExtendedRatio;

                // In the vertical case the base corner on the line is base1, so LeftBase is used
                // as the anchor.
                yield return BuildArrow(container, new Point2d(start.X + ArrowBaseRatio, start.Y + tipOffsetRatio),
                                        new Point2d(start.X, arrowBaseY), new Point2d(start.X + .6, arrowBaseY),
                                        transform,
                                        brush, ArrowAnchor.LeftBase);

                yield return BuildArrow(container, new Point2d(end.X - ArrowBaseRatio, end.Y + tipOffsetRatio),
                                        new Point2d(end.X, arrowBaseY), new Point2d(end.X - .6, arrowBaseY), transform,
                                        brush, ArrowAnchor.LeftBase);
            }
        }

        /// <summary>
        /// Public entry for extenders: reads both points by id and lets the offset argument
        /// override the extender's stored offset.
        /// </summary>
        public static RenderDescriptions BuildExtenderRenderDescriptions(
            ControlVisualGenerationContainer container, Extender extender,
            TemplatePattern pattern, float scaleFactor, Matrix3x2 transform, string label, int brush,
            double? offset = null)
        {
            var startPoint = pattern.TemplatePoints[extender.StartPointId];
            var endPoint = pattern.TemplatePoints[extender.EndPointId];


            return BuildExtenderRenderDescriptions(container, startPoint, endPoint, transform, scaleFactor, brush,
                                                   offset ?? extender.Offset, extender.ControlType,
                                                   label);
        }

        /// <summary>
        /// Draws the four-point offset polyline of a two-point dimension with an arrow along its
        /// offset segment and an optional label, breaking the polyline around the label.
        /// </summary>
        public static RenderDescriptions BuildExtenderRenderDescriptions(
            ControlVisualGenerationContainer container, Point2d start, Point2d end, Matrix3x2 transform,
            float scaleFactor, int brush, double offset, ControlPositionerType type, string label)
        {
            var controlPosition = default(Point2d);

            // The Distance type uses the local perpendicular offset; Horizontal and Vertical use
            // EngineUtilities, with true passed for Vertical.
            var controlPoints = type == ControlPositionerType.Distance
                                    ? GetTwoPointDistanceControlPoints(start, end, offset,
                                                                       out controlPosition)
                                    : EngineUtilities.GetTwoPointControlPoints(
                                        start, end, offset, type == ControlPositionerType.Vertical,
                                        out controlPosition);

            // The arrow runs along the offset segment from control point 1 to control point 2.
            var renderDescriptions = new RenderDescriptions
            {
                BuildVectorDirectionArrow(container, transform, controlPoints[1], controlPoints[2], brush)
            };

            var renderLabel = CanShowLabel(container, label);

            // The whole polyline gets a LessThan bypass only when a label is shown.
            renderDescriptions.Add(new RenderDescription(new GeometryElement(new TransformedGeometry(
                                                                                 ResourceManager.Direct2DFactory,
                                                                                 PolylineBuilder.Make(controlPoints),
                                                                                 transform), brush),
                                                         renderLabel
                                                             ? new AlternateElement[]
                                                             {
                                                                 // Hide when scale is too small
                                    new AlternateElement(new BypassElement(), ControlLabelCullScaleFactor,
                                                         LogicComparison.LessThan),
                                                             }
                                                             : null)
            {
                ZOrder = TemplateRenderingZOrders.Control
            });

            if (renderLabel)
            {
                // Horizontal keeps the offset Y and halves the X span, Vertical keeps the offset X
                // and halves the Y span, and Distance walks half the start-to-end length from the
                // offset start along the same angle.
                var labelPos = type switch
                {
                    ControlPositionerType.Horizontal => new Point2d(start.X + (end.X - start.X) / 2,
                                                                    controlPosition.Y),
                    ControlPositionerType.Vertical => new Point2d(controlPosition.X,
                                                                  start.Y + (end.Y - start.Y) / 2),
                    ControlPositionerType.Distance => new Line2d(controlPosition,
                                                                       start.DistanceTo(end) / 2,
                                                                       (end - start).Angle).B,
                    _ => throw new ArgumentOutOfRangeException(nameof(type))
                };

                renderDescriptions.Add(BuildControlLabelDescription(container, scaleFactor, label, labelPos,
                                                                    brush, transform, out var textBounds,
                                                                    VerticalAlignment.Center,
                                                                    PointAdjusterDetailCullScaleFactor));

                // The polyline is cut around the label, and the pieces are drawn only above
                // ControlLabelCullScaleFactor.
                renderDescriptions.AddRange(GetPointsInBrokenPoly(container, controlPoints, textBounds, labelPos,
                                                                  type, offset)
                                                .Select(poly2d => new TransformedGeometry(ResourceManager
                                                                                              .Direct2DFactory,
                                                                                          PolylineBuilder.Make(
                                                                                              poly2d),
                                                                                          transform))
                                                .Select(geometry => new GeometryElement(geometry, brush))
                                                .Select(element => new RenderDescription(element,
                                                                                         new[] { new AlternateElement(
                                                                                             new BypassElement(),
                                                                                             ControlLabelCullScaleFactor,
                                                                                             LogicComparison
                                                                                                 .GreaterThan) })
                                                                   {
                                                                       ZOrder =
                                                                           TemplateRenderingZOrders
                                                                               .Control
                                                                   }));
            }

            return renderDescriptions;
        }

        /// <summary>
        /// Splits a control polyline into two pieces that leave a gap for the label. A four-point
        /// polyline is cut on its middle segment (indices 1 and 2), and a two-point one on its only
        /// segment. With complex rendering off it yields the polyline unchanged.
        /// </summary>
        private static IEnumerable<Poly2d> GetPointsInBrokenPoly(ControlVisualGenerationContainer container,
                                                                 Poly2d poly, SharpDX.RectangleF textBounds,
                                                                 Point2d center,
                                                                 ControlPositionerType type, double offset)
        {
            if (!container.Settings.EnableComplexControlRendering)
            {
                yield return poly;
                yield break;
            }

            var asArray = new Poly2d[2];
            // Any count other than 2 takes the complex path, which reads up to index 3 for the
            // last point.
            var isComplexPoly = poly.Count != 2;

            var halfTextWidth = textBounds.Width / 2;
            var halfTextHeight = textBounds.Height / 2;

            // A positive offset decides which side of the text the moved segment goes to when the
            // label overhangs.
            var offsetPos = offset > 0;

            Point2d slicedStart, slicedEnd;

            int firstIndex;
            int secondIndex;

            if (isComplexPoly)
            {
                firstIndex = 1;
                secondIndex = 2;
            }
            else
            {
                firstIndex = 0;
                secondIndex = 1;
            }

            // A Distance cut on a vertical or horizontal segment is handled as a Vertical or
            // Horizontal cut, which avoids dividing by an infinite or zero slope below.
            if (type == ControlPositionerType.Distance)
            {
                var slope = PointExtensions.SlopeBetween(poly[firstIndex], poly[secondIndex]);

                if (double.IsInfinity(slope))
                {
                    type = ControlPositionerType.Vertical;
                }
                else if (Math.Abs(slope) < double.Epsilon)
                {
                    type = ControlPositionerType.Horizontal;
                }
            }

            switch (type)
            {
                case ControlPositionerType.Horizontal:
                    // Here isPositiveSlope means X increases from the first index to the second.
                    var isPositiveSlope = poly[firstIndex].X < poly[secondIndex].X;

                    // topX is the label's left edge.
                    var topX = center.X - halfTextWidth;

                    var subIndex = isPositiveSlope ? firstIndex : secondIndex;

                    // When the label's left edge passes the segment's left end, the label
                    // overhangs the segment.
                    if (topX < poly[subIndex].X)
                    {
                        // A two-point line that the label overhangs yields nothing, so no pieces
                        // are added.
                        if (!isComplexPoly)
                        {
                            yield break;
                        }

                        // The middle segment moves to just past the text's top or bottom edge, on
                        // the side chosen by the offset sign.
                        var yPos = center.Y + (offsetPos ? -halfTextHeight : halfTextHeight);

                        // Max or Min keeps each leg from being pulled back past its outer point.
                        var firstY = offsetPos
                                         ? Math.Max(poly[0].Y, yPos)
                                         : Math.Min(poly[0].Y, yPos);
                        var secondY = offsetPos
                                          ? Math.Max(poly[poly.Count - 1].Y, yPos)
                                          : Math.Min(poly[poly.Count - 1].Y, yPos);

                        slicedStart = new Point2d(poly[firstIndex].X, firstY);
                        slicedEnd = new Point2d(poly[secondIndex].X, secondY);

                        // The moved points are written back into the passed polyline.
                        poly[firstIndex] = slicedStart;
                        poly[secondIndex] = slicedEnd;
                    }
                    else
                    {
                        // Otherwise the cut is at the label's left and right edges on the centre
                        // line; centre (10,2) and width 6 give cuts at x 7 and 13.
                        slicedStart = new Point2d(isPositiveSlope ? topX : center.X + halfTextWidth,
                                                  center.Y);
                        slicedEnd = new Point2d(isPositiveSlope ? center.X + halfTextWidth : topX, center.Y);
                    }

                    break;
                case ControlPositionerType.Vertical:

                    // Here isPositiveSlope means Y increases from the first index to the second.
                    isPositiveSlope = poly[firstIndex].Y < poly[secondIndex].Y;

                    var topY = center.Y - halfTextHeight;

                    subIndex = isPositiveSlope ? firstIndex : secondIndex;

                    // The mirror of the horizontal overhang test, using the label's lower Y edge.
                    if (topY < poly[subIndex].Y)
                    {
                        if (!isComplexPoly)
                        {
                            yield break;
                        }

                        var xPos = center.X + (offsetPos ? -halfTextWidth : halfTextWidth);

                        var firstX = offsetPos
                                         ? Math.Max(poly[0].X, xPos)
                                         : Math.Min(poly[0].X, xPos);
                        var secondX = offsetPos
                                          ? Math.Max(poly[poly.Count - 1].X, xPos)
                                          : Math.Min(poly[poly.Count - 1].X, xPos);

                        slicedStart = new Point2d(firstX, poly[firstIndex].Y);
                        slicedEnd = new Point2d(secondX, poly[secondIndex].Y);

                        poly[firstIndex] = slicedStart;
                        poly[secondIndex] = slicedEnd;
                    }
                    else
                    {
                        // Otherwise the cut is at the label's lower and upper Y edges on the
                        // centre's X.
                        slicedStart = new Point2d(center.X, isPositiveSlope ? topY : center.Y + halfTextHeight);
                        slicedEnd = new Point2d(center.X, isPositiveSlope ? center.Y + halfTextHeight : topY);
                    }

                    break;
                case ControlPositionerType.Distance:

                    // The tangent of the segment's angle is its slope.
                    var slope = Math.Tan((poly[secondIndex] - poly[firstIndex]).Angle);
                    // The X step that reaches the text's top or bottom edge along the segment; at
                    // 45° with half-height 2 it is 2.
                    var sliceXOffset = halfTextHeight / slope;

                    // A shallow segment would exit through the side of the text instead; with
                    // slope 0.2, half-height 2 and half-width 5 the step is clamped to 5 and the
                    // half-height becomes 1.
                    if (Math.Abs(sliceXOffset) > halfTextWidth)
                    {
                        sliceXOffset = sliceXOffset > 0 ? halfTextWidth : -halfTextWidth;
                        halfTextHeight = (float)(sliceXOffset * slope);
                    }

                    // If the cut would reach past the segment's first point in X, a two-point line
                    // yields nothing and a complex one keeps its segment uncut.
                    if (Math.Abs(sliceXOffset) > Math.Abs(center.X - poly[firstIndex].X))
                    {
                        if (!isComplexPoly)
                        {
                            yield break;
                        }

                        slicedStart = poly[firstIndex];
                        slicedEnd = poly[secondIndex];
                    }
                    else if (poly[firstIndex].Y < poly[secondIndex].Y)
                    {
                        // The cut points are ordered to follow the segment's direction in Y.
                        slicedStart = new Point2d(center.X - sliceXOffset, center.Y - halfTextHeight);
                        slicedEnd = new Point2d(center.X + sliceXOffset, center.Y + halfTextHeight);
                    }
                    else
                    {
                        slicedStart = new Point2d(center.X + sliceXOffset, center.Y + halfTextHeight);
                        slicedEnd = new Point2d(center.X - sliceXOffset, center.Y - halfTextHeight);
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The complex pieces keep the legs: point 0 through the first cut, and the second cut
            // through point 3.
            if (isComplexPoly)
            {
                asArray[0] = new Poly2d(poly[0], poly[firstIndex], slicedStart);
                asArray[1] = new Poly2d(slicedEnd, poly[secondIndex], poly[3]);
            }
            else
            {
                asArray[0] = new Poly2d(poly[firstIndex], slicedStart);
                asArray[1] = new Poly2d(slicedEnd, poly[secondIndex]);
            }


            // Both pieces are yielded, in order.
            foreach (var poly2d in asArray)
            {
                yield return poly2d;
            }
        }

        /// <summary>
        /// Builds an arrowhead whose tip is at end, pointing from start. For start (0,0) and end
        /// (10,0) the base centre is (9,0) and the corners sit 0.3 to either side of it.
        /// </summary>
        private static RenderDescription BuildVectorDirectionArrow(ControlVisualGenerationContainer container, Matrix3x2 transform,
                                                                   Point2d start, Point2d end, int brush)
        {
            var arrowBase = (end - start).Unit();
            var arrowTip = end - arrowBase;
            arrowBase *= ArrowBaseRatio;

            return BuildArrow(container, end, arrowTip + arrowBase.Rotate(0, -1), arrowTip + arrowBase.Rotate(0, 1),
                              transform, brush);
        }

        /// <summary>
        /// Builds one arrowhead with its base centred on arrowBase; callers pass a unit vector so
        /// the head is 0.6 wide before scaling.
        /// </summary>
        private static IEnumerable<RenderDescription> BuildAdjusterArrow(ControlVisualGenerationContainer container, Matrix3x2 transform,
                                                                         Point2d arrowBase, Point2d vector,
                                                                         Point2d arrowTip, int brush)
        {
            vector *= ArrowBaseRatio;

            var vectorLeft = vector.Rotate(0, -1);
            var vectorRight = vector.Rotate(0, 1);

            yield return BuildArrow(container, arrowTip, arrowBase + vectorLeft, arrowBase + vectorRight, transform,
                                    brush);
        }

        /// <summary>
        /// Rebuilds a two-point control from explicit coordinates and offset, drawn relative to the
        /// pattern's location.
        /// </summary>
        public static RenderDescriptions RebuildTwoPointControlRenderDescriptions(
            ControlVisualGenerationContainer container,
            float scaleFactor, int brush,
            Point2d start, Point2d end, double offset, TwoPointControl control,
            TemplatePattern pattern)
        {
            // Control coordinates are relative to the pattern, so only the pattern's location is
            // applied.
            var translation = Matrix3x2.Translation(pattern.Location.ToVector2());

            var controlType = control.GetType();

            // The exact type is compared, so subclasses of these constraints take the extender
            // path.
            if (controlType == typeof(AngleConstraint))
            {
                // The angle path reads its points from the pattern and ignores start and end.
                return BuildAngleConstraintRenderDescriptions(container, translation,
                                                              (AngleConstraint)control, pattern, scaleFactor,
                                                              brush, offset);
            }

            if (controlType == typeof(DirectionalConstraint))
            {
                return BuildDirectionalConstraintRenderDescriptions(translation,
                                                                    (DirectionalConstraint)control,
                                                                    start, end, brush, offset);
            }

            // Any other two-point control is drawn as an extender with its own positioner type and
            // label.
            return BuildExtenderRenderDescriptions(container, start, end, translation, scaleFactor, brush, offset,
                                                   control.ControlType, GetControlLabel(container.Settings, control));
        }

        /// <summary>
        /// Resolves the constraint's points by id and delegates.
        /// </summary>
        public static RenderDescriptions BuildDirectionalConstraintRenderDescriptions(Matrix3x2 transform,
                                                                                      DirectionalConstraint constraint,
                                                                                      TemplatePattern pattern, int brush
                                                                                    , double? offset = null)
        {
            // Points
            var startPoint = pattern.TemplatePoints[constraint.StartPointId];
            var endPoint = pattern.TemplatePoints[constraint.EndPointId];

            return BuildDirectionalConstraintRenderDescriptions(transform, constraint,
                                                                startPoint, endPoint, brush, offset);
        }

        /// <summary>
        /// Falls back to the constraint's stored offset and turns its positioner type into an
        /// orientation flag.
        /// </summary>
        private static RenderDescriptions BuildDirectionalConstraintRenderDescriptions(
            Matrix3x2 transform, DirectionalConstraint constraint, Point2d start, Point2d end, int brush
            , double? offset = null)
        {
            return BuildDirectionalConstraintRenderDescriptions(transform, offset ?? constraint.Offset,
                                                                constraint.ControlType ==
                                                                ControlPositionerType.Vertical,
                                                                start, end, brush);
        }

        /// <summary>
        /// Draws the directional constraint as a dashed offset segment between two solid legs, with
        /// no label or arrows.
        /// </summary>
        public static RenderDescriptions BuildDirectionalConstraintRenderDescriptions(Matrix3x2 transform,
                                                                                      double offset, bool isVertical,
                                                                                      Point2d start, Point2d end,
                                                                                      int brush)
        {
            var controlPosition = default(Point2d);

            // The orientation flag is inverted before the call, so a vertical constraint passes
            // false to GetTwoPointControlPoints.
            var controlPoints = EngineUtilities.GetTwoPointControlPoints(start, end,
                                                                         offset,
                                                                         !isVertical,
                                                                         out controlPosition)
                                               .Points.Select(p => p.ToVector2())
                                               .ToArray();

            // The middle segment, points 1 to 2, is dashed; the legs, 0 to 1 and 2 to 3, are
            // solid.
            return new RenderDescriptions(
            new[]
            {
                new RenderDescription(new GeometryElement(new TransformedGeometry(
                                                              ResourceManager.Direct2DFactory,
                                                              LineBuilder.Make(controlPoints[1], controlPoints[2], 0f),
                                                              transform), brush, strokeStyle: new StrokeStyle(
                                                              ResourceManager
                                                                  .Direct2DFactory,
                                                              new StrokeStyleProperties
                                                              {
                                                                  DashStyle =
                                                                      DashStyle
                                                                          .Dash
                                                              })))
                                      {
                                          ZOrder = TemplateRenderingZOrders.Control
                                      },
                                  new RenderDescription(new GeometryElement(new TransformedGeometry(
                                                                                ResourceManager.Direct2DFactory,
                                                                                LineBuilder.Make(controlPoints[0],
                                                                                                 controlPoints[1], 0f),
                                                                                transform), brush)) { ZOrder = TemplateRenderingZOrders.Control },
                                  new RenderDescription(new GeometryElement(new TransformedGeometry(
                                                                                ResourceManager.Direct2DFactory,
                                                                                LineBuilder.Make(controlPoints[2],
                                                                                                 controlPoints[3], 0f),
                                                                                transform), brush)) { ZOrder = TemplateRenderingZOrders.Control },
            });
        }

        /// <summary>
        /// Builds a filled, closed triangle from tip through both base corners and back, placed so
        /// the chosen anchor vertex stays fixed.
        /// </summary>
        private static RenderDescription BuildArrow(ControlVisualGenerationContainer container, Point2d tip, Point2d base1, Point2d base2, Matrix3x2 transform, int brush,
                                                    ArrowAnchor anchor = ArrowAnchor.Tip)
        {
            // Closing line to make polyline an arrow
            var arrowPoly = new Poly2d(tip, base1, base2, tip);

            // The anchor chooses which vertex becomes the local origin.
            Point2d origin;

            switch (anchor)
            {
                case ArrowAnchor.Tip:
                    origin = tip;
                    break;
                case ArrowAnchor.LeftBase:
                    origin = base1;
                    break;
                case ArrowAnchor.RightBase:
                    origin = base2;
                    break;
                default:
                    throw new ArgumentException("Unknown arrow anchor type: " + anchor);
            }

            // The geometry is made relative to the anchor, so a scale applied in this local space
            // leaves the anchor where it is.
            var anchorTransform = new Transform2d();
            anchorTransform.Translate(-origin);
            arrowPoly = (Poly2d)arrowPoly.Transform(anchorTransform).Result;

            // The arrow is filled, scaled by the arrow size setting, moved back to its anchor by
            // relativeTransform, and bypassed above ControlArrowCullScaleFactor.
            return new RenderDescription(new GeometryElement(
                                             new TransformedGeometry(ResourceManager.Direct2DFactory,
                                                                     PolylineBuilder.Make(
                                                                         arrowPoly),
                                                                     transform), brush,
                                             BasicElementFlags.Scaled,
                                             GeometryDrawMethod.Filled,
                                             strokeWidthOptions:
                                             GeometryStrokeWidthOptions
                                                 .UseStrokeWidthFromView,
                                             baseScaleFactor: container.Settings.ControlArrowSize,
                                             relativeTransform: Matrix3x2
                                                 .Translation(origin
                                                                  .ToVector2())), new[] { new AlternateElement(
                                             new BypassElement(),
                                             ControlArrowCullScaleFactor,
                                             LogicComparison.GreaterThan) })
            {
                ZOrder = TemplateRenderingZOrders.Control
            };
        }

        /// <summary>
        /// Resolves the constraint's corner and its two neighbouring points by id, and uses the
        /// stored offset unless an override is given.
        /// </summary>
        public static RenderDescriptions BuildAngleConstraintRenderDescriptions(
            ControlVisualGenerationContainer container, Matrix3x2 transform,
            AngleConstraint constraint, TemplatePattern pattern, float scaleFactor,
            int brush, double? offset = null)
        {
            // Points
            var endPoint = pattern.TemplatePoints[constraint.EndPointId];
            var adjacentPoint1 = pattern.TemplatePoints[constraint.AdjacentPoint1];
            var adjacentPoint2 = pattern.TemplatePoints[constraint.AdjacentPoint2];

            return BuildAngleConstraintRenderDescriptions(container, transform, constraint.Offset, endPoint,
                                                          adjacentPoint1, adjacentPoint2,
                                                          GetControlLabel(container.Settings, constraint), scaleFactor,
                                                          brush, offset);
        }

        /// <summary>
        /// Draws an arc of the angle at middle between the directions to adj1 and adj2, with
        /// dash-dot arms out to the arc and an optional label at the arc's middle.
        /// </summary>
        public static RenderDescriptions BuildAngleConstraintRenderDescriptions(ControlVisualGenerationContainer container, Matrix3x2 transform,
                                                                                double defaultOffset, Point2d middle, Point2d adj1,
                                                                                Point2d adj2,
                                                                                string label, float scaleFactor,
                                                                                int brush, double? offsetOverride = null)
        {
            var baseDistanceFromMiddleToAdj1 = middle.DistanceTo(adj1);
            var baseDistanceToAdj2 = middle.DistanceTo(adj2);

            var distance = offsetOverride ?? defaultOffset;

            // The radius is capped by the shorter arm; middle (0,0), adj1 (10,0), adj2 (0,4) and
            // an offset of 6 give a radius of 4.
            if (distance > baseDistanceFromMiddleToAdj1 || distance > baseDistanceToAdj2)
            {
                distance = baseDistanceFromMiddleToAdj1 > baseDistanceToAdj2
                               ? baseDistanceToAdj2
                               : baseDistanceFromMiddleToAdj1;
            }

            // Each arm is scaled to the radius; in that example the points become (4,0) and (0,4).
            var projection1 = new Point2d(adj1.X - middle.X, adj1.Y - middle.Y) / baseDistanceFromMiddleToAdj1 *
                              distance;
            var projection2 = new Point2d(adj2.X - middle.X, adj2.Y - middle.Y) / baseDistanceToAdj2 * distance;

            // Arc Points
            var point1 = middle + projection1;
            var point2 = middle + projection2;

            // Both start angles are normalised to the 0 to 2π range.
            var point1Rad = EngineUtilities.ZeroToTwoPi((point1 - middle).Angle);
            var point2Rad = EngineUtilities.ZeroToTwoPi((point2 - middle).Angle);

            var sweep = EngineUtilities.FindAngleBetweenPoints(point1, middle, point2);

            // The arc is first tried from point1's angle; if its end misses point2 by more than
            // 0.011, it is rebuilt from point2's angle with the same sweep.
            var arc = new Arc2d(middle, distance, point1Rad, sweep);

            if (!arc.End.IsWithinCircle(point2, 0.011))
            {
                arc = new Arc2d(middle, distance, point2Rad, sweep);
            }

            // One solid arc and two dash-dot arms from the corner.
            var renderDescriptions = new RenderDescription[]
            {
                new RenderDescription(new GeometryElement(new TransformedGeometry(
                                                              ResourceManager.Direct2DFactory,
                                                              ArcBuilder.Make(arc),
                                                              transform), brush))
                                      {
                                          ZOrder = TemplateRenderingZOrders.Control
                                      },
                new RenderDescription(new GeometryElement(new TransformedGeometry
                                                              (ResourceManager.Direct2DFactory,
                                                               LineBuilder.Make(middle.ToVector2(),
                                                                                point1.ToVector2(), 0f),
                                                               transform), brush,
                                                          strokeStyle: new StrokeStyle(ResourceManager.Direct2DFactory,
                                                                                       new StrokeStyleProperties
                                                                                       {
                                                                                           DashStyle = DashStyle.DashDot
                                                                                       }))) { ZOrder = TemplateRenderingZOrders.Control },
                new RenderDescription(new GeometryElement(new TransformedGeometry
                                                              (ResourceManager.Direct2DFactory,
                                                               LineBuilder.Make(middle.ToVector2(),
                                                                                point2.ToVector2(), 0f),
                                                               transform), brush,
                                                          strokeStyle: new StrokeStyle(ResourceManager.Direct2DFactory,
                                                                                       new StrokeStyleProperties
                                                                                       {
                                                                                           DashStyle = DashStyle.DashDot
                                                                                       }))) { ZOrder = TemplateRenderingZOrders.Control }
            };

            var descriptions = new RenderDescriptions(renderDescriptions);

            if (CanShowLabel(container, label))
            {
                // The label is centred at the arc's middle, with the detail constant passed as its
                // margin.
                descriptions.Add(BuildControlLabelDescription(container, scaleFactor, label, arc.Middle,
                                                                 brush, transform,
                                                                 out var _, VerticalAlignment.Center,
                                                                 textMargin: PointAdjusterDetailCullScaleFactor));
            }

            return descriptions;
        }

        /// <summary>
        /// Returns start, the offset start, the offset end and end as a four-point polyline, and
        /// the offset start through the out parameter.
        /// </summary>
        private static Poly2d GetTwoPointDistanceControlPoints(Point2d start, Point2d end, double offset,
                                                               out Point2d offsetStart)
        {
            Point2d offsetEnd;

            var slope = PointExtensions.SlopeBetween(start, end);

            // A vertical segment is shifted along X by the offset.
            if (double.IsInfinity(slope))
            {
                offsetStart = new Point2d(start.X + offset, start.Y);
                offsetEnd = new Point2d(end.X + offset, end.Y);
            }
            else switch (slope)
            {
                // A sloped segment is shifted perpendicular to itself by the offset distance; with
                // start (0,0), end (3,4) and offset 5, both offset points lie 5 units off the
                // line.
                case > 0:
                case < 0:
                    var perp = new Point2d(end.X - start.X, end.Y - start.Y).Unit() * offset;
                    var perpToLineLeft = perp.Rotate(0, -1);
                    offsetStart = start + perpToLineLeft;
                    offsetEnd = end + perpToLineLeft;
                    break;
                // A zero slope falls to the default case and shifts along Y.
                default:
                    offsetStart = new Point2d(start.X, start.Y + offset);
                    offsetEnd = new Point2d(end.X, end.Y + offset);
                    break;
            }

            // The first and last points stay on the measured segment, so the legs join it to the
            // offset line.
            return new Poly2d(start, offsetStart, offsetEnd, end);
        }

        /// <summary>
        /// Builds a plain line from start to end with no transform, optionally dashed, for use
        /// while a control is being created.
        /// </summary>
        public static RenderDescriptions BuildCreationVisualRenderDescriptions(IEditor editor,
                                                                               Vector2 start, Vector2 end,
                                                                               int brush, bool dashed = false)
        {
            var lineGeometry = new GeometryElement(LineBuilder.Make(start,
                                                                    end, 0),
                                                   brush);

            if (dashed)
            {
                lineGeometry.StrokeStyle = new StrokeStyle(ResourceManager.Direct2DFactory,
                                                           new StrokeStyleProperties { DashStyle = DashStyle.Dash });
            }

            // The line is drawn aliased at the Control z-order.
            return new RenderDescriptions(new[] { new RenderDescription(lineGeometry) { AntialiasMode = AntialiasMode.Aliased, ZOrder = TemplateRenderingZOrders.Control } });
        }

        /// <summary>
        /// Builds a label text element at a point and returns its layout bounds, grown by
        /// textMargin / scaleFactor on each side, which callers use to cut gaps in their lines.
        /// </summary>
        private static RenderDescription BuildControlLabelDescription(
            ControlVisualGenerationContainer container, float scaleFactor, string label, Point2d point,
            int brush,
            Matrix3x2 transform, out SharpDX.RectangleF textBounds,
            VerticalAlignment alignment = VerticalAlignment.Center, float textMargin = 10)
        {
            var textElement = new TextElement(dpiScaleProvider: null, transform: transform, text: label, fontName: ControlLabelFont,
                                              fontSize: container.Settings.ControlLabelSize, brush: brush
                                              , flags: BasicElementFlags.Scaled);
            // Scaling first fills ScaledLayoutRectangle, which the Top and Bottom offsets read.
            textElement.ScaleText(scaleFactor);

            // Top subtracts half the scaled height from Y and Bottom adds it; Center uses the
            // point as is.
            var pointOffset = alignment switch
            {
                VerticalAlignment.Top => Matrix3x2.Translation(
                    new Point2d(point.X, point.Y - textElement.ScaledLayoutRectangle.Height / 2).ToVector2()),
                VerticalAlignment.Center => Matrix3x2.Translation(point.ToVector2()),
                VerticalAlignment.Bottom => Matrix3x2.Translation(
                    new Point2d(point.X, point.Y + textElement.ScaledLayoutRectangle.Height / 2).ToVector2()),
                _ => throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null)
            };

            textElement.LocalTransform = pointOffset;
            textElement.ScaleText(scaleFactor);

            textBounds = textElement.ScaledLayoutRectangle;
            textBounds = new SharpDX.RectangleF(textBounds.X, textBounds.Y,
                                                textBounds.Width, textBounds.Height);
            // At a margin of 10 and scaleFactor 2 the bounds grow by 5 units on every side.
            textBounds.Inflate(textMargin / scaleFactor, textMargin / scaleFactor);
            return new RenderDescription(textElement, new[] { new AlternateElement(new BypassElement(),
                                                                              ControlLabelCullScaleFactor,
                                                                              LogicComparison.GreaterThan) })
                   {
                       // Visibility follows ShowControlInfo, on top of the bypass above
                       // ControlLabelCullScaleFactor.
                       ZOrder = TemplateRenderingZOrders.Control,
                       IsVisible = container.Settings.ShowControlInfo
                   };
        }

        /// <summary>
        /// A label is drawn only when it has text and the settings allow control info.
        /// </summary>
        private static bool CanShowLabel(ControlVisualGenerationContainer container, string label)
        {
            return !string.IsNullOrEmpty(label) && container.Settings.ShowControlInfo;
        }

        /// <summary>
        /// Builds a control label. The VariableName format returns the variable name as it stands, and an
        /// empty name means no label. A control whose type has no value type gets an empty label.
        /// Numbers use the length format and angles three decimals.
        /// </summary>
        public static string GetControlLabel(Settings.TemplatesSettings settings, Control control, ControlLabelFormat? format = null)
        {
            // The format argument overrides the setting when given.
            var labelFormat = format ?? settings.ControlLabelFormat;

            if (labelFormat == ControlLabelFormat.VariableName)
            {
                return control.VariableName;
            }

            // Control types without a value type end up unlabelled, because callers check for an
            // empty string.
            if (!EngineUtilities.TryGetValueType(control.ControlType, out var valueType))
            {
                return string.Empty;
            }

            // The raw value is converted for its value type using the settings' length converter.
            var doubleValue = EngineUtilities.ConvertValue(control.Value, valueType,
                                                           settings.LengthConverter);

            // Angles are shown with three decimals, for example 1.5708 becomes 1.571.
            var value = valueType == ValueType.Length
                            ? doubleValue.ToString(LengthUnitsConverter.GetFormat(null))
                            : doubleValue.ToString("F3");

            var asString = labelFormat switch
            {
                ControlLabelFormat.Value => value,
                ControlLabelFormat.Both => $"{control.VariableName} {value}",
                _ => throw new ArgumentOutOfRangeException(nameof(labelFormat), labelFormat, null)
            };

            // Units are appended only when the setting asks for them.
            if (!settings.ShowControlLabelUnits)
            {
                return asString;
            }

            // An empty unit label leaves the string without a trailing space.
            var unit = GetUnitsLabelFromValue(valueType, settings.LengthConverter);

            return !string.IsNullOrEmpty(unit) ? $"{asString} {unit}" : asString;
        }

        /// <summary>
        /// Lengths use the converter's units and angles are always labelled in radians; constant,
        /// tool, measured and text values have no unit, and any other value type throws.
        /// </summary>
        private static string GetUnitsLabelFromValue(ValueType type, LengthConverter converter) => type switch
        {
            ValueType.Length => UnitsLabels.UnitsLabelFromUnits(converter.Units),
            ValueType.Angle => UnitsLabels.UnitsLabelFromUnits(AngleUnits.Radians),
            ValueType.Constant or ValueType.Tool or ValueType.Measured or ValueType.Text => string.Empty,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };

        /// <summary>
        /// Selects which triangle vertex BuildArrow keeps fixed: the tip, or the first or second
        /// base corner.
        /// </summary>
        private enum ArrowAnchor
        {
            Tip,
            LeftBase,
            RightBase
        }
    }
}
