/*
 * Creates the five drag handles of a font entity: one at its center and one at each corner of its
 * bounds. Each handle gets three delegates: one that repositions handles during a drag, one that
 * builds a Direct2D preview and one that builds the resulting entity. Corner handles resize the
 * text by multiplying the entity's ScaleFactor by the drag's scale factor, kept between limits
 * that depend on the font size in points, while the center handle only moves it. The entity path
 * (GetScaledEntity) works with absolute scales and the preview path (GetScaleTransformForFigure)
 * with multipliers on the rendered geometry, each applying the same limits. One
 * FontGeometryPointMutationSource, made in Build, is shared by all five handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Extensions;
using VectorExtensions = Quaneren.Presentation.Core.Rendering.Extensions.VectorExtensions;


namespace Quaneren.Presentation.Pattern.Elements.Font
{
    public static class FontGeometryPointBuilder
    {
        /// <summary>
        /// Finds the new center for a corner drag. The scaled primitives are rotated by the source
        /// entity's rotation and moved so their bounds are centered on results.Bounds.Center. The
        /// corner of those bounds that matches results.Property is then compared with the same
        /// corner stored in results, and that difference is added to results.Bounds.Center.
        /// </summary>
        private static Point2d GetNewCenterPosition(FontGeometryScaleResults results, List<ContinuousEntity> scaledPrimitives)
        {
            Transform2d tmr = new Transform2d();
            tmr.Rotate(results.Source.Entity.Rotation);

            List<Entity> rotatedEntities = scaledPrimitives.SelectMany(e => e.GetTransformedEntities(tmr)).ToList();
            Transform2d tmm = new Transform2d();
            // Lining up the two bounds centers first makes the corners read below relative to the
            // same center the return value starts from.
            tmm.Translate(results.Bounds.Center - new RectangularBounds(rotatedEntities).Center);


            List<Entity> entities = rotatedEntities.SelectMany(e => e.GetTransformedEntities(tmm)).ToList();
            RectangularBounds bounds = new RectangularBounds(entities);
            switch (results.Property)
            {
                // Center never arrives here from this class: only the corner handles go through
                // GetScaledEntity, and the center handle builds its entity with
                // BuildEntityWithCenter.
                case FontGeometryPointProperty.Center:
                    throw new ArgumentOutOfRangeException();
                case FontGeometryPointProperty.UpperLeft:
                    // Max is treated as the upper side, so upper left is (Min.X, Max.Y); the other
                    // cases pick their corners from Min and Max the same way.
                    return results.Bounds.Center + (new Point2d(bounds.Min.X, bounds.Max.Y) - results.UpperLeft);
                case FontGeometryPointProperty.UpperRight:
                    return results.Bounds.Center + (bounds.Max - results.UpperRight);
                case FontGeometryPointProperty.LowerRight:
                    return results.Bounds.Center + (new Point2d(bounds.Max.X, bounds.Min.Y) - results.LowerRight);
                case FontGeometryPointProperty.LowerLeft:
                    return results.Bounds.Center + (bounds.Min - results.LowerLeft);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Computes the entity a corner drag produces: limits the combined scale, scales the
        /// primitives and places the result through GetNewCenterPosition. The font entity is taken
        /// from the dragged handle's parent visual.
        /// </summary>
        internal static Entity GetScaledEntity(FontGeometryScaleResults results)
        {
            FontEntity entity = (FontEntity)results.GeometryPoint.ParentVisual.Entity;
            // Example for a 12 pt font: pointSize is 12/72 ≈ 0.1667, so min = 0.5/0.1667 = 3 and
            // max = 100000/12 ≈ 8333.3. Larger fonts lower both limits.
            var pointSize = entity.Font.SizeInPoints / 72.0f;
            double min = 0.5 / pointSize;
            var max = 100000.0f / entity.Font.SizeInPoints;

            double newXScale = entity.ScaleFactor.X * results.ScaleFactor.X;
            // When the source entity keeps its aspect ratio, the drag's X factor drives both axes
            // and its Y factor is ignored.
            double newYScale = entity.ScaleFactor.Y * (results.Source.Entity.MaintainAspectRatio ? results.ScaleFactor.X : results.ScaleFactor.Y);

           
            // MinMax is applied to each axis on its own, which can change the X:Y ratio. The block
            // below overrides this for entities that keep their aspect ratio.
            Point2d newScale = new Point2d(newXScale.MinMax(min, max), newYScale.MinMax(min, max));

            // The smaller current scale reaches min first and the larger reaches max first, so
            // each branch tests those and derives the other axis from the current ratio. Example:
            // ScaleFactor (1, 2), 12 pt font (min 3), drag factor 2 with the ratio kept: newXScale
            // 2, newYScale 4. Per-axis limiting would give (3, 4), but here X < Y and 2 < 3, so
            // newScale becomes (3, 3 × 2) = (3, 6), keeping 1:2.
            if (entity.MaintainAspectRatio)
            {
                double factorX = entity.ScaleFactor.X / entity.ScaleFactor.Y;
                double factorY = entity.ScaleFactor.Y / entity.ScaleFactor.X;
                if (entity.ScaleFactor.X < entity.ScaleFactor.Y)
                {
                    if (newXScale < min)
                        newScale = new Point2d(min, min * factorY);

                    // This is tested after the min case, so if both hold, the max result replaces
                    // the min one.
                    if (newYScale > max)
                        newScale = new Point2d(max * factorX, max);
                }
                else
                {
                    if (newYScale < min)
                        newScale = new Point2d(min * factorX, min);

                    if (newXScale > max)
                        newScale = new Point2d(max, max * factorY);
                }
            }

            // Now that we have new scales we need to create a transform for the parent entity
            Transform2d tm = new Transform2d();
            // The scale sits between a rotation by entity.Rotation and one by its negative, so no
            // net rotation is left on the primitives. GetNewCenterPosition applies the rotation
            // itself when it places them.
            tm.Scale(1.0f / 72);
            tm.Rotate(entity.Rotation);
            tm.Scale(newScale);
            tm.Rotate(-entity.Rotation);

            // The cast requires every transformed primitive to be a ContinuousEntity; any other
            // type throws InvalidCastException when ToList runs.
            List<ContinuousEntity> scaledPrimitives = entity.Primitives.SelectMany(e => e.GetTransformedEntities(tm)).Cast<ContinuousEntity>().ToList();

            // The returned entity carries this center and the limited newScale; the other With
            // arguments are passed as null.
            Point2d position = GetNewCenterPosition(results, scaledPrimitives);

            return entity.With(null, null, position, null, null, null, newScale);
        }
        /// <summary>
        /// Builds the preview transform: a Direct2D scaling about scaleFromPoint whose factors
        /// multiply the currently rendered geometry rather than set an absolute scale. The factors
        /// default to the drag's own, and a factor is replaced when the resulting absolute scale
        /// would cross a limit. Example: ScaleFactor.X 2, min 3, drag X factor 1 gives newXScale 2
        /// &lt; 3, so resultScaleX = 3/2 = 1.5, and 2 × 1.5 lands exactly on 3.
        /// </summary>
        private static SharpDX.Matrix3x2 GetScaleTransformForFigure(FontEntity entity, FontGeometryScaleResults results, Point2d scaleFromPoint)
        {

            var pointSize = entity.Font.SizeInPoints / 72.0f;
            double min = 0.5 / pointSize;
            double max = 100000.0 / entity.Font.SizeInPoints;

            float newXScale = (float)entity.ScaleFactor.X * results.ScaleFactor.X;
            float newYScale = (float)entity.ScaleFactor.Y * (results.Source.Entity.MaintainAspectRatio ? results.ScaleFactor.X : results.ScaleFactor.Y);

            float resultScaleX = results.ScaleFactor.X;
            float resultScaleY = results.ScaleFactor.Y;
            // In this branch the two factors set in each case are equal, since limit × (Y/X) / Y
            // and limit / X are the same number. That is why the return can reuse resultScaleX for
            // Y when the aspect ratio is kept.
            if (entity.MaintainAspectRatio)
            {
                double factorX = entity.ScaleFactor.X / entity.ScaleFactor.Y;
                double factorY = entity.ScaleFactor.Y / entity.ScaleFactor.X;
                if (entity.ScaleFactor.X < entity.ScaleFactor.Y)
                {
                    if (newXScale < min)
                    {
                        resultScaleX = (float)(min / entity.ScaleFactor.X);
                        resultScaleY = (float)(min * factorY / entity.ScaleFactor.Y);
                    }
                    if (newYScale > max)
                    {
                        resultScaleX = (float)(max * factorX / entity.ScaleFactor.X);
                        resultScaleY = (float)(max / entity.ScaleFactor.Y);
                    }
                }
                else
                {
                    if (newYScale < min)
                    {
                        resultScaleX = (float)(min * factorX / entity.ScaleFactor.X);
                        resultScaleY = (float)(min / entity.ScaleFactor.Y);
                    }
                    if (newXScale > max)
                    {
                        resultScaleX = (float)(max / entity.ScaleFactor.X);
                        resultScaleY = (float)(max * factorY / entity.ScaleFactor.Y);
                    }
                }
            }
            else
            {
                // Without a kept aspect ratio each axis is limited independently by dividing the
                // limit by that axis's current scale.
                if (newXScale < min) resultScaleX = (float)(min / entity.ScaleFactor.X);
                if (newXScale > max) resultScaleX = (float)(max / entity.ScaleFactor.X);
                if (newYScale < min) resultScaleY = (float)(min / entity.ScaleFactor.Y);
                if (newYScale > max) resultScaleY = (float)(max / entity.ScaleFactor.Y);
            }

            // When the entity keeps its aspect ratio, resultScaleX is used for both axes, so the
            // preview scales uniformly.
            return SharpDX.Matrix3x2.Scaling(resultScaleX, entity.MaintainAspectRatio ? resultScaleX : resultScaleY, scaleFromPoint.ToVector2());
        }

        /// <summary>
        /// Moves the five handles onto a bounds rectangle, with Min as lower left and Max as upper
        /// right, matching the positions the Build* methods give them initially.
        /// </summary>
        private static void SetPositionOnAllCorners(EntityVisualBuilder builder, RectangularBounds bounds)
        {
            builder.GetGeometryPoint(FontGeometryPointProperty.LowerLeft).SetPosition(bounds.Min.ToVector2());
            builder.GetGeometryPoint(FontGeometryPointProperty.LowerRight).SetPosition(new Point2d(bounds.Max.X, bounds.Min.Y).ToVector2());
            builder.GetGeometryPoint(FontGeometryPointProperty.UpperRight).SetPosition(bounds.Max.ToVector2());
            builder.GetGeometryPoint(FontGeometryPointProperty.UpperLeft).SetPosition(new Point2d(bounds.Min.X, bounds.Max.Y).ToVector2());
            builder.GetGeometryPoint(FontGeometryPointProperty.Center).SetPosition(bounds.Center.ToVector2());
        }

        /// <summary>
        /// Shared drag step of the four corner handles. It computes the limited scaled entity for
        /// the dragged position and uses it only for its bounds, re-placing every handle on them.
        /// So when a limit applies, the dragged handle ends at the scaled entity's corner rather
        /// than at the pointer.
        /// </summary>
        private static void TranslateGeometryPoint(GeometryPoint geometryPoint, SharpDX.Vector2 position, FontGeometryPointProperty property)
        {
            // A new mutation source is built from the parent visual and the entity it holds at
            // this call, so each step scales from that entity.
            FontGeometryScaleResults result = new FontGeometryScaleResults(new FontGeometryPointMutationSource(geometryPoint.ParentVisual, (FontEntity)geometryPoint.ParentVisual.Entity), position.ToPoint2d(), property);
            Entity scaledEntity = GetScaledEntity(result);
            SetPositionOnAllCorners(geometryPoint.ParentVisual, scaledEntity.GetBounds());
        }

        #region Lower Left
        private static void TranslateLowerLeft(GeometryPoint geometryPoint, SharpDX.Vector2 position)
        {
            TranslateGeometryPoint(geometryPoint, position, FontGeometryPointProperty.LowerLeft);
        }

        /// <summary>
        /// Preview for the lower-left handle. It scales the source geometry about
        /// results.UpperRight, the opposite corner, and wraps it in a new TransformedGeometry, so
        /// the element itself is not modified.
        /// </summary>
        private static SharpDX.Direct2D1.Geometry BuildFigureWithLowerLeft(GeometryPointMutationSource source, Point2d point)
        {
            FontGeometryPointMutationSource mutationSource = (FontGeometryPointMutationSource) source;
            FontGeometryScaleResults results = new FontGeometryScaleResults(mutationSource, point, FontGeometryPointProperty.LowerLeft);

            // Requires the visual's first render description to hold a GeometryElement; an empty
            // list makes First throw, and another element type throws InvalidCastException.
            Core.Rendering.Elements.GeometryElement fontElement = (Core.Rendering.Elements.GeometryElement)mutationSource.VisualBuilder.EntityRenderDescriptions.First().Element;
            SharpDX.Matrix3x2 transform = GetScaleTransformForFigure(mutationSource.Entity, results, results.UpperRight);
            return new SharpDX.Direct2D1.TransformedGeometry(Core.Rendering.ResourceManager.Direct2DFactory, fontElement.SourceGeometry, transform);
        }

        /// <summary>
        /// Entity counterpart of the lower-left preview: returns the entity with the limited scale
        /// and recomputed center.
        /// </summary>
        private static Entity BuildEntityWithLowerLeft(GeometryPointMutationSource source, Point2d point)
        {
            FontGeometryPointMutationSource mutationSource = (FontGeometryPointMutationSource)source;
            FontGeometryScaleResults results = new FontGeometryScaleResults(mutationSource, point, FontGeometryPointProperty.LowerLeft);
            return GetScaledEntity(results);
        }
        /// <summary>
        /// Lower-left handle at bounds.Min. Across the corners, the offset's X sign is negative for
        /// left and positive for right, and its Y sign is positive for lower and negative for
        /// upper, so each handle is pushed diagonally away from its corner in view space.
        /// </summary>
        private static GeometryPoint BuildLowerLeft(GeometryPointBuildProperties properties, FontGeometryPointMutationSource source)
        {
            RectangularBounds bounds = source.Entity.GetBounds();
            Point2d position = bounds.Min;

            SharpDX.Vector2 gpOffset = new SharpDX.Vector2(-properties.ViewSpaceDisplacementSize, properties.ViewSpaceDisplacementSize);

            // Corner handles are drawn with BuildMidGeometryPoint, shifted by the same offset
            // later given to the GeometryPoint.
            Core.Rendering.Elements.RenderDescription fieldRenderDescription = GeometryPointBuilder.BuildMidGeometryPoint(properties.VisualBuilder.Editor,
                position,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible,
                gpOffset);

            // The Corner priority decides which handle is picked when handles overlap.
            return new GeometryPoint(properties.VisualBuilder,
                FontGeometryPointProperty.LowerLeft,
                GeometryPointType.Point,
                position,
                System.Windows.Input.Cursors.Cross,
                fieldRenderDescription,
                null,
                new GeometryPointTranslationMethod(TranslateLowerLeft),
                new GeometryPointBuildFigureMethod(BuildFigureWithLowerLeft),
                new GeometryPointBuildEntityMethod(BuildEntityWithLowerLeft),
                null,
                source,
                priority: FontGeometryPointPriority.Corner,
                viewSpaceDisplacement: gpOffset);
        }
        #endregion
        #region Lower Right
        private static void TranslateLowerRight(GeometryPoint geometryPoint, SharpDX.Vector2 position)
        {
            TranslateGeometryPoint(geometryPoint, position, FontGeometryPointProperty.LowerRight);
        }

        /// <summary>
        /// Lower-right preview, scaled about results.UpperLeft, the diagonally opposite corner.
        /// </summary>
        private static SharpDX.Direct2D1.Geometry BuildFigureWithLowerRight(GeometryPointMutationSource source, Point2d point)
        {
            FontGeometryPointMutationSource mutationSource = (FontGeometryPointMutationSource)source;
            FontGeometryScaleResults results = new FontGeometryScaleResults(mutationSource, point, FontGeometryPointProperty.LowerRight);

            Core.Rendering.Elements.GeometryElement fontElement = (Core.Rendering.Elements.GeometryElement)mutationSource.VisualBuilder.EntityRenderDescriptions.First().Element;
            SharpDX.Matrix3x2 transform = GetScaleTransformForFigure(mutationSource.Entity, results, results.UpperLeft);
            return new SharpDX.Direct2D1.TransformedGeometry(Core.Rendering.ResourceManager.Direct2DFactory, fontElement.SourceGeometry, transform);
        }

        private static Entity BuildEntityWithLowerRight(GeometryPointMutationSource source, Point2d point)
        {
            FontGeometryPointMutationSource mutationSource = (FontGeometryPointMutationSource)source;
            FontGeometryScaleResults results = new FontGeometryScaleResults(mutationSource, point, FontGeometryPointProperty.LowerRight);
            return GetScaledEntity(results);
        }
        /// <summary>
        /// Lower-right handle at (Max.X, Min.Y), with the offset positive on both axes.
        /// </summary>
        private static GeometryPoint BuildLowerRight(GeometryPointBuildProperties properties, FontGeometryPointMutationSource source)
        {
            RectangularBounds bounds = source.Entity.GetBounds();
            Point2d position = new Point2d(bounds.Max.X, bounds.Min.Y);

            SharpDX.Vector2 gpOffset = new SharpDX.Vector2(properties.ViewSpaceDisplacementSize, properties.ViewSpaceDisplacementSize);

            Core.Rendering.Elements.RenderDescription fieldRenderDescription = GeometryPointBuilder.BuildMidGeometryPoint(properties.VisualBuilder.Editor,
                position,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible,
                gpOffset);

            return new GeometryPoint(properties.VisualBuilder,
                FontGeometryPointProperty.LowerRight,
                GeometryPointType.Point,
                position,
                System.Windows.Input.Cursors.Cross,
                fieldRenderDescription,
                null,
                new GeometryPointTranslationMethod(TranslateLowerRight),
                new GeometryPointBuildFigureMethod(BuildFigureWithLowerRight),
                new GeometryPointBuildEntityMethod(BuildEntityWithLowerRight),
                null,
                source,
                priority: FontGeometryPointPriority.Corner,
                viewSpaceDisplacement: gpOffset);
        }
        #endregion
        #region Upper Right
        private static void TranslateUpperRight(GeometryPoint geometryPoint, SharpDX.Vector2 position)
        {
            TranslateGeometryPoint(geometryPoint, position, FontGeometryPointProperty.UpperRight);
        }

        /// <summary>
        /// Upper-right preview, scaled about results.LowerLeft, the diagonally opposite corner.
        /// </summary>
        private static SharpDX.Direct2D1.Geometry BuildFigureWithUpperRight(GeometryPointMutationSource source, Point2d point)
        {
            FontGeometryPointMutationSource mutationSource = (FontGeometryPointMutationSource)source;
            FontGeometryScaleResults results = new FontGeometryScaleResults(mutationSource, point, FontGeometryPointProperty.UpperRight);


            Core.Rendering.Elements.GeometryElement fontElement = (Core.Rendering.Elements.GeometryElement)mutationSource.VisualBuilder.EntityRenderDescriptions.First().Element;
            SharpDX.Matrix3x2 transform = GetScaleTransformForFigure(mutationSource.Entity, results, results.LowerLeft);
            return new SharpDX.Direct2D1.TransformedGeometry(Core.Rendering.ResourceManager.Direct2DFactory, fontElement.SourceGeometry, transform);
        }

        private static Entity BuildEntityWithUpperRight(GeometryPointMutationSource source, Point2d point)
        {
            FontGeometryPointMutationSource mutationSource = (FontGeometryPointMutationSource)source;
            FontGeometryScaleResults results = new FontGeometryScaleResults(mutationSource, point, FontGeometryPointProperty.UpperRight);
            return GetScaledEntity(results);
        }
        /// <summary>
        /// Upper-right handle at bounds.Max, offset +X and -Y.
        /// </summary>
        private static GeometryPoint BuildUpperRight(GeometryPointBuildProperties properties, FontGeometryPointMutationSource source)
        {
            RectangularBounds bounds = source.Entity.GetBounds();
            Point2d position = bounds.Max;

            SharpDX.Vector2 gpOffset = new SharpDX.Vector2(properties.ViewSpaceDisplacementSize, -properties.ViewSpaceDisplacementSize);

            Core.Rendering.Elements.RenderDescription fieldRenderDescription = GeometryPointBuilder.BuildMidGeometryPoint(properties.VisualBuilder.Editor,
                position,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible,
                gpOffset);

            return new GeometryPoint(properties.VisualBuilder,
                FontGeometryPointProperty.UpperRight,
                GeometryPointType.Point,
                position,
                System.Windows.Input.Cursors.Cross,
                fieldRenderDescription,
                null,
                new GeometryPointTranslationMethod(TranslateUpperRight),
                new GeometryPointBuildFigureMethod(BuildFigureWithUpperRight),
                new GeometryPointBuildEntityMethod(BuildEntityWithUpperRight),
                null,
                source,
                priority: FontGeometryPointPriority.Corner,
                viewSpaceDisplacement: gpOffset);
        }
        #endregion
        #region Upper Left
        private static void TranslateUpperLeft(GeometryPoint geometryPoint, SharpDX.Vector2 position)
        {
            TranslateGeometryPoint(geometryPoint, position, FontGeometryPointProperty.UpperLeft);
        }

        /// <summary>
        /// Upper-left preview, scaled about results.LowerRight, the diagonally opposite corner.
        /// </summary>
        private static SharpDX.Direct2D1.Geometry BuildFigureWithUpperLeft(GeometryPointMutationSource source, Point2d point)
        {
            FontGeometryPointMutationSource mutationSource = (FontGeometryPointMutationSource)source;
            FontGeometryScaleResults results = new FontGeometryScaleResults(mutationSource, point, FontGeometryPointProperty.UpperLeft);

            Core.Rendering.Elements.GeometryElement fontElement = (Core.Rendering.Elements.GeometryElement)mutationSource.VisualBuilder.EntityRenderDescriptions.First().Element;
            SharpDX.Matrix3x2 transform = GetScaleTransformForFigure(mutationSource.Entity, results, results.LowerRight);
            return new SharpDX.Direct2D1.TransformedGeometry(Core.Rendering.ResourceManager.Direct2DFactory, fontElement.SourceGeometry, transform);
        }

        private static Entity BuildEntityWithUpperLeft(GeometryPointMutationSource source, Point2d point)
        {
            FontGeometryPointMutationSource mutationSource = (FontGeometryPointMutationSource)source;
            FontGeometryScaleResults results = new FontGeometryScaleResults(mutationSource, point, FontGeometryPointProperty.UpperLeft);
            return GetScaledEntity(results);
        }
        /// <summary>
        /// Upper-left handle at (Min.X, Max.Y), offset negative on both axes.
        /// </summary>
        private static GeometryPoint BuildUpperLeft(GeometryPointBuildProperties properties, FontGeometryPointMutationSource source)
        {
            RectangularBounds bounds = source.Entity.GetBounds();
            Point2d position = new Point2d(bounds.Min.X, bounds.Max.Y);

            SharpDX.Vector2 gpOffset = new SharpDX.Vector2(-properties.ViewSpaceDisplacementSize, -properties.ViewSpaceDisplacementSize);

            Core.Rendering.Elements.RenderDescription fieldRenderDescription = GeometryPointBuilder.BuildMidGeometryPoint(properties.VisualBuilder.Editor,
                position,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible,
                gpOffset);

            return new GeometryPoint(properties.VisualBuilder,
                FontGeometryPointProperty.UpperLeft,
                GeometryPointType.Point,
                position,
                System.Windows.Input.Cursors.Cross,
                fieldRenderDescription,
                null,
                new GeometryPointTranslationMethod(TranslateUpperLeft),
                new GeometryPointBuildFigureMethod(BuildFigureWithUpperLeft),
                new GeometryPointBuildEntityMethod(BuildEntityWithUpperLeft),
                null,
                source,
                priority: FontGeometryPointPriority.Corner,
                viewSpaceDisplacement: gpOffset);
        }
        #endregion
        #region Center
        /// <summary>
        /// Moves the center handle, then reads a delta as the requested position minus the handle's
        /// Position property after SetPosition. That delta is applied to every other handle of the
        /// same parent visual through SetPositionWithDelta.
        /// </summary>
        private static void TranslateCenter(GeometryPoint geometryPoint, SharpDX.Vector2 position)
        {
            geometryPoint.SetPosition(position);
            SharpDX.Vector2 translationPoint = position - geometryPoint.Position.ToVector2();

            foreach (var otherGeometryPoint in geometryPoint.ParentVisual.GeometryPoints.Except(new[] { geometryPoint }))
            {
                otherGeometryPoint.SetPositionWithDelta(translationPoint);
            }
        }

        /// <summary>
        /// Unlike the corner previews, this sets a translation on the font element itself and
        /// returns null instead of a new geometry. The translation is point minus the entity's
        /// current center; for example, a center at (10, 5) dragged to (12, 9) gives (2, 4).
        /// </summary>
        private static SharpDX.Direct2D1.Geometry BuildFigureWithCenter(GeometryPointMutationSource source, Point2d point)
        {
            FontGeometryPointMutationSource mutationSource = (FontGeometryPointMutationSource)source;
            Core.Rendering.Elements.GeometryElement fontElement = (Core.Rendering.Elements.GeometryElement)mutationSource.VisualBuilder.EntityRenderDescriptions.First().Element;
            Point2d translation = point - mutationSource.Entity.Center;
            fontElement.SetTransform(SharpDX.Matrix3x2.Translation(translation.ToVector2()));
            return null;
        }

        private static Entity BuildEntityWithCenter(GeometryPointMutationSource source, Point2d point)
        {
            FontGeometryPointMutationSource mutationSource = (FontGeometryPointMutationSource)source;
            // Only the position argument is supplied, so a center drag never passes a new scale.
            return mutationSource.Entity.With(null, null, point);
        }

        /// <summary>
        /// The center handle sits at the entity's center with a SizeAll cursor and no view-space
        /// displacement. It is drawn with BuildCenterGeometryPoint and has Center priority instead
        /// of Corner.
        /// </summary>
        private static GeometryPoint BuildCenter(GeometryPointBuildProperties properties, FontGeometryPointMutationSource source)
        {
            Core.Rendering.Elements.RenderDescription fieldRenderDescription = GeometryPointBuilder.BuildCenterGeometryPoint(properties.VisualBuilder.Editor,
                source.Entity.Center,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible);

            return new GeometryPoint(properties.VisualBuilder,
                FontGeometryPointProperty.Center,
                GeometryPointType.Center,
                source.Entity.Center,
                System.Windows.Input.Cursors.SizeAll,
                fieldRenderDescription,
                null,
                new GeometryPointTranslationMethod(TranslateCenter),
                new GeometryPointBuildFigureMethod(BuildFigureWithCenter),
                new GeometryPointBuildEntityMethod(BuildEntityWithCenter),
                null,
                source,
                priority: FontGeometryPointPriority.Center);
        }
        #endregion
        /// <summary>
        /// Iterator: the shared source is created when enumeration starts, and each handle is built
        /// as it is requested, the center first. Enumerating again creates a new source and new
        /// handles.
        /// </summary>
        public static IEnumerable<GeometryPoint> Build(GeometryPointBuildProperties properties, FontEntity entity)
        {
            FontGeometryPointMutationSource source = new FontGeometryPointMutationSource(properties.VisualBuilder, entity);
            // Center
            yield return BuildCenter(properties, source);
            // Lower Left
            yield return BuildLowerLeft(properties, source);
            // Lower Right
            yield return BuildLowerRight(properties, source);
            // Upper Right
            yield return BuildUpperRight(properties, source);
            // Upper Left
            yield return BuildUpperLeft(properties, source);
        }
    }
}
