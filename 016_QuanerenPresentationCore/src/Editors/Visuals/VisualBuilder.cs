/*
 * Turns drawing entities into render descriptions, each pairing a Direct2D geometry element with a
 * brush index, a z-order and optional alternate elements. Instance methods collect descriptions
 * into the inherited RenderDescriptions list through AddRenderDescription, which also widens
 * Bounds, while the static BuildRenderDescriptions and perimeter methods yield descriptions lazily
 * to their callers. Geometry comes from GeometryBuilders or CompositeBuilders, except text
 * entities, which BuildGeometry sends through a per-word geometry cache reached via the lifetime
 * manager. In that cache the first thread to claim a word stores a null placeholder and generates
 * the outline, and other threads poll until the outline appears or a timeout passes.
 */
namespace Quaneren.Presentation.Core.Editors.Visuals
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using Quaneren.Core;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Notches;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Nesting.Pattern;
    using Quaneren.Core.Plotting;
    using Quaneren.Presentation.Core.Rendering;
    using Quaneren.Presentation.Core.Rendering.Builders;
    using Quaneren.Presentation.Core.Rendering.Elements;
    using Quaneren.Presentation.Core.Rendering.Extensions;
    using SharpDX;
    using SharpDX.Direct2D1;
    using Geometry = SharpDX.Direct2D1.Geometry;
    using RectangleBuilder = Quaneren.Presentation.Core.Rendering.Builders.RectangleBuilder;

    /// <summary>
    /// Subclasses supply Canvas and GetBrushIndex, while the base holds the tool map and transform
    /// that every instance geometry method uses.
    /// </summary>
    public abstract class VisualBuilder : VisualResource, IVisualBuilder
    {
        /// <summary>
        /// Time to wait for the the first thread to finish generating a word.
        /// If the first thread doesn't generate it in this time (say, dies for some reason), we need to move on.
        /// </summary>
        private const long WordGeometryGenerationWaitTimeout = 6000;

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="VisualBuilder" /> class.
        /// </summary>
        /// <param name="lifetimeManager">Resource lifetime management context.</param>
        /// <param name="toolMap">Layer-to-tool mapping context.</param>
        /// <param name="transform">Transformation to apply to rendered geometry.</param>
        protected VisualBuilder(IResourceLifetimeManager lifetimeManager, ToolMap toolMap, Matrix3x2 transform)
            : base(lifetimeManager)
        {
            // The tool map is required because BuildGeometry and GetGeometry pass it to
            // GeometryBuilders for every entity.
            if (toolMap == null)
            {
                throw new ArgumentNullException(nameof(toolMap));
            }

            this.ToolMap = toolMap;
            this.Transform = transform;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisualBuilder" /> class.
        /// </summary>
        /// <param name="toolMap">Layer-to-tool mapping context.</param>
        /// <param name="resource">Cacheing base resource context.</param>
        /// <param name="transform">Transformation to apply to rendered geometry.</param>
        protected VisualBuilder(ToolMap toolMap, VisualResource resource, Matrix3x2 transform)
            : base(resource, transform)
        {
            if (toolMap == null)
            {
                throw new ArgumentNullException(nameof(toolMap));
            }

            this.ToolMap = toolMap;
            // The transform is both handed to the base resource and kept here, so instance
            // builders read it from this property.
            this.Transform = transform;
        }

        /// <summary>
        /// The copy shares the same ToolMap instance and transform value as the source builder.
        /// </summary>
        protected VisualBuilder(VisualBuilder builder)
            : base(builder)
        {
            this.ToolMap = builder.ToolMap;
            this.Transform = builder.Transform;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the canvas that hosts the built visuals.
        /// </summary>
        public abstract Canvas Canvas { get; }

        /// <summary>
        /// Gets the layer-to-tool mapping context.
        /// </summary>
        public ToolMap ToolMap { get; }

        /// <summary>
        /// Gets the transformation matrix applied to generated geometry.
        /// </summary>
        public Matrix3x2 Transform { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the brush index associated with a render element.
        /// </summary>
        /// <param name="element">A render element.</param>
        /// <typeparam name="T">Type of render element.</typeparam>
        /// <returns>The brush index.</returns>
        public abstract int GetBrushIndex<T>(T element);

        /// <summary>
        /// Gets geometry associated with an entity.
        /// </summary>
        /// <param name="element">An entity.</param>
        /// <typeparam name="T">Type of render element (must be assignable to <see cref="Entity"/>).</typeparam>
        /// <returns>Associated geometry of type <see cref="Geometry"/>.</returns>
        public Geometry GetGeometry<T>(T element)
        {
            // Unlike BuildGeometry, this uses the identity transform, so the result is in entity
            // coordinates and not in this builder's Transform; non-entity elements give null.
            return element is Entity entity
                ? GeometryBuilders.Get(entity, this.ToolMap, Matrix3x2.Identity)
                : null;
        }

        protected static bool IsSingleContinuousEntity(Entity entity)
        {
            // Rectangles, circles and ellipses are closed shapes with their own builders, which
            // lets BuildPerimeterRenderDescriptions draw such a perimeter from its first entity
            // alone instead of building a path.
            return entity is RectangleEntity ||
                   entity is CircleEntity ||
                   entity is EllipseEntity;
        }

        protected virtual void AddRenderDescription(RenderDescription description, object name = null)
        {
            // A non-null name also registers the description for lookup by that key, in addition
            // to the ordered list.
            this.RenderDescriptions.Add(description);
            if (name != null)
            {
                this.NamedRenderDescriptions.Add(name, description);
            }

            // Bounds only ever grows here: each new element's bounds are unioned in and nothing in
            // this method shrinks it.
            this.Bounds = this.Bounds.Union(description.Element.Bounds);
        }

        protected virtual void AddRenderDescriptions(IEnumerable<RenderDescription> descriptions)
        {
            // Each item goes through the virtual single-description overload, without a name, so a
            // subclass override sees every addition.
            foreach (var description in descriptions)
            {
                this.AddRenderDescription(description);
            }
        }

        protected IEnumerable<AlternateElement> GetAlternateElements(Entity entity)
        {
            return GetAlternateElements(entity, this.Transform);
        }

        /// <summary>
        /// Gets alternate elements associated with an entity.
        /// </summary>
        /// <param name="entity">An entity.</param>
        /// <param name="transform">Transformation to apply to rendered geometry.</param>
        /// <returns>Associated rendering properties.</returns>
        public static IEnumerable<AlternateElement> GetAlternateElements(Entity entity, Matrix3x2 transform)
        {
            // Dispatch is by runtime type, so each supported entity type goes to the builder for
            // that shape with the supplied transform.
            switch (entity)
            {
                case ArcEntity arcEntity:
                    return ArcBuilder.BuildAlternateElements(arcEntity, transform);
                case CircleEntity circleEntity:
                    return CircleBuilder.BuildAlternateElements(circleEntity, transform);
                case EllipseEntity ellipseEntity:
                    return EllipseBuilder.BuildAlternateElements(ellipseEntity, transform);
                case FontEntity fontEntity:
                    return FontBuilder.BuildAlternateElements(fontEntity, transform);
                case LineEntity lineEntity:
                    return LineBuilder.BuildAlternateElements(lineEntity, transform);
                case PointEntity pointEntity:
                    return PointBuilder.BuildAlternateElements(pointEntity, transform);
                case PolyEntity polyEntity:
                    return PolylineBuilder.BuildAlternateElements(polyEntity, transform);
                case RectangleEntity rectangleEntity:
                    return RectangleBuilder.BuildAlternateElements(rectangleEntity, transform);
                case TextEntity textEntity:
                    return TextBuilder.BuildAlternateElements(textEntity, transform);
            }

            // Entity types not matched above give null, not an empty sequence, so callers must
            // handle null alternates.
            return null;
        }

        /// <summary>
        /// Gets alternate elements associated with a render element.
        /// </summary>
        /// <param name="element">An entity.</param>
        /// <typeparam name="T">Type of render element (must be assignable to <see cref="Entity"/>).</typeparam>
        /// <returns>Associated rendering properties.</returns>
        public IEnumerable<AlternateElement> GetAlternateElements<T>(T element)
        {
            // Non-entity elements also give null; entities use this builder's Transform through
            // the instance overload.
            return element is Entity entity
                ? this.GetAlternateElements(entity)
                : null;
        }

        /// <summary>
        /// Breaks text into alternating runs of separator and non-separator characters, keeping the
        /// separators as their own chunks, so "AB  C" yields "AB", "  " and "C". char.IsSeparator
        /// covers only Unicode space, line and paragraph separators, so a tab stays inside a word.
        /// </summary>
        private static IEnumerable<string> Split(string text)
        {
            var builder = new System.Text.StringBuilder();

            // The starting state matches the first character, so the first chunk is never empty;
            // text[0] is read, so the caller must pass non-empty text.
            var inSequence = !char.IsSeparator(text[0]);
            foreach (var character in text)
            {
                // Each switch between separator and non-separator emits the finished run and
                // starts a new one with the current character.
                if (inSequence && char.IsSeparator(character))
                {
                    yield return builder.ToString();
                    builder.Clear();
                    builder.Append(character);
                    inSequence = false;
                }
                else if (!inSequence && !char.IsSeparator(character))
                {
                    yield return builder.ToString();
                    builder.Clear();
                    builder.Append(character);
                    inSequence = true;
                }
                else
                {
                    builder.Append(character);
                }
            }

            // The loop emits a run only when the next one starts, so the last run is flushed here.
            if (builder.Length > 0)
            {
                yield return builder.ToString();
            }
        }

        /// <summary>
        /// Both lookups index the dictionary directly, so the word must already be a key; callers
        /// reach this only after ContainsKey succeeds or TryAdd fails.
        /// </summary>
        private static bool WaitForWordGeometry(string word, IDictionary<string, WordGeometryCache> dictionary)
        {
            // If the entry exists already, this is the quick path, the other thread already finished generating the geometry
            if (dictionary[word] != null)
            {
                return true;
            }

            // Otherwise, this is the slow path.  We need to wait for the geometry from the other thread.
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // Loop until it shows up, watching for a timeout so we don't wait forever.
                while (dictionary[word] == null)
                {
                    // Polling every 10 ms against the 6000 ms limit gives about 600 checks before
                    // the method gives up and returns false.
                    Thread.Sleep(10);
                    if (stopwatch.ElapsedMilliseconds > WordGeometryGenerationWaitTimeout)
                    {
                        return false;
                    }
                }
            }
            finally
            {
                stopwatch.Stop();
            }

            return true;
        }

        /// <summary>
        /// Fits a cached word outline to the requested height and returns the factor used. For
        /// example, a word cached at height 2 requested at height 5 gives 2.5.
        /// </summary>
        private static float RescaleTransform(ref Matrix3x2 transform, double height, WordGeometryCache cache)
        {
            // Find the correct scale factor, and "snap to 1.0" if it's close enough.
            // Snapping to 1.0 will help prevent "cross-eyed gears".
            var scaleFactor = (float)(height / cache.Height);
            if (Math.Abs(scaleFactor - 1.0f) < float.Epsilon)
            {
                scaleFactor = 1.0f;
            }

            // With SharpDX row-vector matrices the outline is scaled first, then shifted right by
            // half its scaled width, then placed by the incoming word offset. A cached width of 4
            // at factor 2.5 shifts by 5.
            transform = Matrix3x2.Scaling(scaleFactor)
                        * Matrix3x2.Translation((float)(cache.Width * scaleFactor) / 2.0f, 0.0f)
                        * transform;

            return scaleFactor;
        }

        /// <summary>
        /// The parameter named scaleFactor receives the target text height, and RescaleTransform
        /// turns it into the real factor. On timeout this returns false without touching geometries
        /// or position.
        /// </summary>
        private static bool AddExistingWordGeometry(string word, IGeometryCacheSource cacheSource, Matrix3x2 transform, double scaleFactor, List<Geometry> geometries, ref double position)
        {
            if (!WaitForWordGeometry(word, cacheSource.WordGeometryDictionary))
            {
                return false;
            }

            var cache = cacheSource.WordGeometryDictionary[word];

            var actualScaleFactor = RescaleTransform(ref transform, scaleFactor, cache);
            geometries.Add(new TransformedGeometry(ResourceManager.Direct2DFactory, cache.Geometry, transform));

            // Advances by the scaled width, so in the width-4, factor-2.5 case the next word
            // starts 10 units further on.
            position += cache.Width * actualScaleFactor;
            return true;
        }

        /// <summary>
        /// Lays out a text entity word by word along the x axis, reusing or filling the shared word
        /// cache, then centers, rotates and places the whole line. Returns null for empty text or
        /// when waiting for any word's outline times out, in which case no partial result is
        /// returned.
        /// </summary>
        public static TransformedGeometry BuildUpWordDictionary(IGeometryCacheSource cacheSource, TextEntity entity, Matrix3x2 worldTransform)
        {
            if (entity.Text.Length == 0)
            {
                return null;
            }

            // The array holds word runs and separator runs in order, so spacing between words is
            // kept as its own items.
            var words = Split(entity.Text).ToArray();
            var position = 0.0;
            var scaleFactor = entity.Height;
            var geometries = new List<Geometry>();

            foreach (var word in words)
            {
                // Separator runs add no geometry. They only advance the position by a fixed base
                // plus an amount per separator character, both scaled by the text height.
                if (char.IsSeparator(word[0]))
                {
                    position += (0.1 + 0.30000000000000004 * word.Length) * entity.Height;
                    continue;
                }

                // Each word starts at the running position; its half-width centering shift is
                // added afterwards.
                var worldTransformWithWord = Matrix3x2.Translation((float)position, 0.0f);
                // A key with any value, including the null placeholder, means another call has
                // claimed the word, so this one reuses or waits for its outline.
                if (cacheSource.WordGeometryDictionary.ContainsKey(word))
                {
                    if (!AddExistingWordGeometry(word, cacheSource, worldTransformWithWord, scaleFactor, geometries, ref position))
                    {
                        return null;
                    }

                    continue;
                }

                // TryAdd fails when another caller inserted the word after the ContainsKey check,
                // so that case is also handled as an existing word.
                if (!cacheSource.WordGeometryDictionary.TryAdd(word, null))
                {
                    if (!AddExistingWordGeometry(word, cacheSource, worldTransformWithWord, scaleFactor, geometries, ref position))
                    {
                        return null;
                    }

                    continue;
                }

                // This call now owns the placeholder. If Make throws, the entry stays null and
                // other callers waiting on this word time out and return null.
                var (wordGeometry, entities) = TextBuilder.Make(word, entity.Height, entity.Layer);

                var bounds = new RectangularBounds(entities);
                var wordWidth = bounds.Width;

                // Replacing the placeholder releases waiting callers. The outline is stored at
                // this entity's height, so later requests rescale relative to it.
                cacheSource.WordGeometryDictionary[word] = new WordGeometryCache(wordGeometry, wordWidth, entity.Height);

                // The outline was just built at the requested height, so only the half-width shift
                // is needed, matching what RescaleTransform applies to cached words.
                worldTransformWithWord *= Matrix3x2.Translation((float)wordWidth / 2.0f, 0.0f);
                geometries.Add(new TransformedGeometry(ResourceManager.Direct2DFactory, wordGeometry, worldTransformWithWord));

                position += wordWidth;
            }

            // All word outlines are combined into one group with winding fill, so overlapping
            // glyph parts fill as a single shape.
            var fullGroup = new GeometryGroup(ResourceManager.Direct2DFactory, FillMode.Winding, geometries.ToArray());
            var textTransform = Matrix3x2.Translation(-(float)(position / 2.0), 0.0f) * Matrix3x2.Rotation((float)entity.Rotation) * Matrix3x2.Translation(entity.Center.ToVector2());
            var unionTransformed = new TransformedGeometry(ResourceManager.Direct2DFactory, fullGroup, textTransform);

            // The world transform is applied last, outside the text's own placement.
            return new TransformedGeometry(ResourceManager.Direct2DFactory, unionTransformed, worldTransform);
        }

        /// <summary>
        /// Determines the appropriate rendering geometry to use for an entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="buildWordDictionary">Whether to make a call to populate the word geometry.</param>
        /// <returns>A Direct2D geometry.</returns>
        protected Geometry BuildGeometry(Entity entity, bool buildWordDictionary = true)
        {
            // Text takes the word-cache path only when the lifetime manager also acts as a
            // geometry cache source; otherwise it is built like any other entity.
            if (buildWordDictionary
                && this.LifetimeManager is IGeometryCacheSource cacheSource
                && entity is TextEntity textEntity)
            {
                return BuildUpWordDictionary(cacheSource, textEntity, this.Transform);
            }

            return GeometryBuilders.Get(entity, this.ToolMap, this.Transform);
        }

        private RenderDescription BuildFiducialMark(CircleEntity entity, int fiducialBrush, int masterFiducialBrush)
        {
            var center = entity.Center.ToVector2();
            // The mark is drawn at half the circle's radius, so a radius of 4 gives a filled dot
            // of radius 2.
            var radius = (float)(entity.Radius - (entity.Radius * 0.5));

            var original = CircleBuilder.Make(center, radius);
            var transformed = new TransformedGeometry(ResourceManager.Direct2DFactory, original, this.Transform);

            // Master fiducials get their own brush so they stand out from ordinary ones.
            var brush = FiducialLayer.EntityIsMasterFiducial(entity) ? masterFiducialBrush : fiducialBrush;

            return new RenderDescription(
                new GeometryElement(transformed, brush, BasicElementFlags.None, GeometryDrawMethod.Filled),
                CircleBuilder.BuildAlternateElementsForFiducial(radius))
            {
                ZOrder = ProjectRenderingZOrders.PatternEntities
            };
        }

        /// <summary>
        /// Adds stroked descriptions for the notch primitives of an entity's dynamic notches,
        /// skipping any notch already present in the excluded list.
        /// </summary>
        protected void BuildEntityNotchDescriptions(ContinuousEntity entity, List<NotchPrimitive> excluded)
        {
            foreach (var notch in entity.DynamicEntities.OfType<Notch>())
            {
                // A notch is skipped when the list holds a primitive with the same parent
                // persistent id and an equal origin notch; those primitives are drawn as entities
                // in BuildEntityDescriptions, so this keeps them from being drawn twice.
                var isExcluded = excluded.Any(p => p.ParentEntity.PersistentId == entity.PersistentId && p.OriginNotch.Equals(notch));
                if (isExcluded)
                {
                    continue;
                }

                // Cast throws InvalidCastException if any notch primitive is not a
                // ContinuousEntity.
                foreach (var line in entity.GetDynamicEntityPrimitives(notch).Cast<ContinuousEntity>())
                {
                    var geometry = this.BuildGeometry(line);
                    if (geometry != null)
                    {
                        var geometryElement = new GeometryElement(
                            geometry,
                            this.GetBrushIndex(line),
                            BasicElementFlags.None,
                            GeometryDrawMethod.Stroked);

                        // Notch alternates are sized from the primitive's arc length and not from
                        // its shape type.
                        var alternate = LineBuilder.BuildAlternateElementsForNotch((float)line.GetArcLength());

                        var description = new RenderDescription(geometryElement, alternate)
                        {
                            ZOrder = ProjectRenderingZOrders.PatternEntities,
                        };

                        this.AddRenderDescription(description);
                    }
                }
            }
        }

        /// <summary>
        /// Adds descriptions for every entity of a perimeter result, together with their notches
        /// and, when requested, fiducial marks. The brush indices default to -1, so callers that
        /// render fiducials should pass real brushes.
        /// </summary>
        protected void BuildEntityDescriptions(PerimeterResult perimeterResult, bool renderFiducialMarks = false, int fiducialBrush = -1, int masterFiducialBrush = -1)
        {
            var allEntities = perimeterResult.AllEntities.ToList();
            // Notch primitives are gathered once so each entity's notch pass can exclude notches
            // already drawn as entities.
            var allNotches = allEntities.OfType<NotchPrimitive>().ToList();

            foreach (var entity in allEntities)
            {
                // Composite entities are handled entirely by their builder and skip the notch and
                // fiducial steps below.
                if (CompositeBuilders.IsSupported(entity))
                {
                    var descriptions = CompositeBuilders.Get(this, entity, ProjectRenderingZOrders.PatternEntities).ToList();
                    this.AddRenderDescriptions(descriptions);
                    continue;
                }

                var geometry = this.BuildGeometry(entity);
                if (geometry == null)
                {
                    continue;
                }

                var geometryElement = new GeometryElement(
                    geometry,
                    this.GetBrushIndex(entity),
                    BasicElementFlags.None,
                    GeometryDrawMethod.Stroked);

                // Notch primitives get notch-specific alternates, and other entities get the
                // alternates for their shape type.
                var alternate = entity is NotchPrimitive notchEntity
                    ? LineBuilder.BuildAlternateElementsForNotch(notchEntity)
                    : this.GetAlternateElements(entity);

                var description = new RenderDescription(geometryElement, alternate)
                {
                    ZOrder = ProjectRenderingZOrders.PatternEntities,
                };

                this.AddRenderDescription(description);

                // Notches are added right after their parent entity, so they follow it in the
                // description list.
                if (entity is ContinuousEntity contEntity)
                {
                    this.BuildEntityNotchDescriptions(contEntity, allNotches);
                }

                // The fiducial mark is added as a separate filled description on top of the
                // stroked entity outline.
                if (renderFiducialMarks && FiducialLayer.EntityIsFiducial(entity, out var circle))
                {
                    this.AddRenderDescription(this.BuildFiducialMark(circle, fiducialBrush, masterFiducialBrush));
                }
            }
        }

        /// <summary>
        /// An iterator, so nothing is built until the result is enumerated, and errors also surface
        /// then. Descriptions built here carry no alternate elements.
        /// </summary>
        public static IEnumerable<RenderDescription> BuildRenderDescriptions(
            ToolMap toolMap,
            ProjectBrushes brushes,
            IEnumerable<Entity> entities,
            Matrix3x2 transform)
        {
            foreach (var entity in entities)
            {
                var tool = toolMap[entity.Layer];
                // Tools without a brush entry get -1 instead of throwing.
                var brush = brushes.Tools.ContainsKey(tool) ? brushes.Tools[tool] : -1;

                if (CompositeBuilders.IsSupported(entity))
                {
                    var builders = CompositeBuilders.Get(entity, toolMap, transform, brush, ProjectRenderingZOrders.PatternEntities);
                    foreach (var renderDescription in builders)
                    {
                        yield return renderDescription;
                    }

                    continue;
                }

                var geometry = GeometryBuilders.Get(entity, toolMap, transform);
                if (geometry == null)
                {
                    continue;
                }

                var geometryElement = new GeometryElement(geometry, brush, BasicElementFlags.None, GeometryDrawMethod.Stroked);

                yield return new RenderDescription(geometryElement)
                {
                    ZOrder = ProjectRenderingZOrders.PatternEntities,
                };
            }
        }

        /// <summary>
        /// Unlike the overload taking project brushes, composite entities get no special handling
        /// here and go straight to GeometryBuilders.
        /// </summary>
        public static IEnumerable<RenderDescription> BuildRenderDescriptions(
            ToolMap toolMap,
            BrushMap<Tool> brushMap,
            IEnumerable<Entity> entities,
            Matrix3x2 transform)
        {
            foreach (var entity in entities)
            {
                // Geometry is built before the brush lookup, so entities without geometry never
                // touch the tool map.
                var geometry = GeometryBuilders.Get(entity, toolMap, transform);
                if (geometry == null)
                {
                    continue;
                }

                var tool = toolMap[entity.Layer];
                var brush = brushMap.TryGetValue(tool, out var value) ? value : -1;

                var geometryElement = new GeometryElement(geometry, brush, BasicElementFlags.None, GeometryDrawMethod.Stroked);

                yield return new RenderDescription(geometryElement)
                {
                    ZOrder = ProjectRenderingZOrders.PatternEntities,
                };
            }
        }

        /// <summary>
        /// The perimeter must contain at least one entity because its first item is read. A single
        /// closed shape is built on its own with no tool map, and anything else is joined into one
        /// path.
        /// </summary>
        public static IEnumerable<RenderDescription> BuildPerimeterRenderDescriptions(
            PerimeterResult perimeterResult,
            int fillBrushIndex,
            int backgroundBrushIndex,
            bool isGeneratingFillOutline,
            Matrix3x2 transform)
        {
            var perimeterGeometry = IsSingleContinuousEntity(perimeterResult.Perimeter[0])
                ? GeometryBuilders.Get(perimeterResult.Perimeter[0], null, transform)
                : GeometryBuilders.GetPath(perimeterResult.Perimeter, transform);
            // A fine flattening tolerance keeps curved perimeter edges smooth when Direct2D
            // approximates them with lines.
            perimeterGeometry.FlatteningTolerance = 0.01f;

            yield return new RenderDescription(new GeometryElement(perimeterGeometry, fillBrushIndex, BasicElementFlags.None, GeometryDrawMethod.Filled))
            {
                ZOrder = ProjectRenderingZOrders.PatternPerimeter
            };

            // The optional outline strokes the same geometry with the background brush at the
            // view's masking width, drawn at the mask z-order and flagged as a fill outline.
            if (isGeneratingFillOutline)
            {
                yield return new RenderDescription(
                    new GeometryElement(perimeterGeometry, backgroundBrushIndex, BasicElementFlags.None, GeometryDrawMethod.Stroked, 1.0f, GeometryStrokeWidthOptions.UseMaskingStrokeWidthFromView),
                    null)
                {
                    Flags = RenderDescriptionFlags.UsedAsFillOutline,
                    ZOrder = ProjectRenderingZOrders.PatternPerimeterMask,
                };
            }
        }

        /// <summary>
        /// Draws a polyline perimeter as a filled shape and, by default, a dashed stroke over it,
        /// both at the perimeter z-order.
        /// </summary>
        public static IEnumerable<RenderDescription> BuildBoxPerimeterRenderDescriptions(
            Poly2d perimeter,
            int fillBrushIndex,
            int strokeBrushIndex,
            Matrix3x2 transform,
            bool isGeneratingStroke = true)
        {
            var original = PolylineBuilder.Make(perimeter);
            var perimeterGeometry = new TransformedGeometry(ResourceManager.Direct2DFactory, original, transform)
            {
                FlatteningTolerance = 0.01f,
            };

            yield return new RenderDescription(new GeometryElement(perimeterGeometry, fillBrushIndex, BasicElementFlags.None, GeometryDrawMethod.Filled))
            {
                ZOrder = ProjectRenderingZOrders.PatternPerimeter
            };

            if (isGeneratingStroke)
            {
                // A new dashed stroke style is created on each enumeration and used only by this
                // description.
                var properties = new StrokeStyleProperties { DashStyle = DashStyle.Dash };
                var strokeStyle = new StrokeStyle(ResourceManager.Direct2DFactory, properties);

                yield return new RenderDescription(
                    new GeometryElement(perimeterGeometry, strokeBrushIndex, BasicElementFlags.None, GeometryDrawMethod.Stroked, 1.0f, GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled, strokeStyle),
                    null)
                {
                    ZOrder = ProjectRenderingZOrders.PatternPerimeter,
                };
            }
        }

        #endregion
    }
}
