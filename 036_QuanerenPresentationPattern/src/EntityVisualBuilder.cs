using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using system = System;
using quaneren = Quaneren;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Rendering.Extensions;
using quanerenEntities = Quaneren.Core.Entities;
using ents = Quaneren.Core.Entities;
using quanerenEntitiesNotches = Quaneren.Core.Entities.Notches;
using quanerenEntitiesAnchors = Quaneren.Core.Entities.Anchors;
using quanerenPLottingToolMap = Quaneren.Core.Plotting.ToolMap;
using quanerenPSetting = Quaneren.Presentation.Core.Rendering;
using quanerenPRenderingBuilders = Quaneren.Presentation.Core.Rendering.Builders;
using quanerenPRenderingElements = Quaneren.Presentation.Core.Rendering.Elements;
using quanerenPPatternRenderingZOrders = Quaneren.Presentation.Core.Editors;
using SharpDX.Direct2D1;
using SharpDX;

namespace Quaneren.Presentation.Pattern
{
    /// <summary>
    /// A <see cref="IVisualBuilder"/> for an <see cref="Entity"/>.
    /// </summary>
    public abstract class EntityVisualBuilder : Core.Editors.EntityBaseVisualBuilder
    {
        /// <summary>
        /// Entity descriptions are kept apart from point descriptions so that GetRenderDescriptions
        /// can always return them whatever options are passed.
        /// </summary>
        private readonly List<Core.Rendering.Elements.RenderDescription> _entityRenderDescriptions = new List<Core.Rendering.Elements.RenderDescription>();
        private readonly Dictionary<DynamicEntity, List<Core.Rendering.Elements.RenderDescription>> _dynamicEntityDescriptions = new Dictionary<DynamicEntity, List<Core.Rendering.Elements.RenderDescription>>();
        private readonly List<GeometryPoint> _geometryPoints = new List<GeometryPoint>();
        private readonly List<NotchPoint> _notchPoints = new List<NotchPoint>();
        private readonly List<SnapPoint> _snapPoints = new List<SnapPoint>();

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityVisualBuilder"/> class.
        /// </summary>
        /// <param name="editor">The <see cref="IEditor"/> for the visual.</param>
        /// <param name="toolMap">The <see cref="ToolMap"/>.</param>
        /// <param name="entity">The <see cref="Entity"/> for the visual.</param>
        protected EntityVisualBuilder(IEditor editor, quanerenPLottingToolMap toolMap, quanerenEntities.Entity entity)
            : base(editor, toolMap)
        {
            // Only editor and entity are checked here; toolMap is passed to the base constructor
            // unchecked.
            if (editor == null)
                throw new ArgumentNullException(nameof(editor));
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            Editor = editor;
            Entity = entity;

            // The read-only views wrap the same lists, so items added later by the build methods
            // show through them without rebuilding the wrappers.
            EntityRenderDescriptions = new ReadOnlyCollection<Core.Rendering.Elements.RenderDescription>(this._entityRenderDescriptions);
            DynamicEntities = new ReadOnlyDictionary<DynamicEntity, List<Core.Rendering.Elements.RenderDescription>>(this._dynamicEntityDescriptions);
            GeometryPoints = new ReadOnlyCollection<GeometryPoint>(this._geometryPoints);
            NotchPoints = new ReadOnlyCollection<NotchPoint>(this._notchPoints);
            SnapPoints = new ReadOnlyCollection<SnapPoint>(this._snapPoints);
        }

        /// <inheritdoc />
        public override Core.Rendering.Canvas Canvas => Editor.Canvas;

        /// <summary>
        /// Gets the <see cref="IEditor"/>.
        /// </summary>
        public IEditor Editor { get; }

        /// <summary>
        /// Gets the <see cref="Entity"/>.
        /// </summary>
        public quanerenEntities.Entity Entity { get; }

        /// <summary>
        /// Gets the collection of <see cref="Core.Rendering.Elements.RenderDescription"/> objects created for the <see cref="Entity"/>.
        /// </summary>
        public ReadOnlyCollection<Core.Rendering.Elements.RenderDescription> EntityRenderDescriptions { get; }

        /// <summary>
        /// Gets or sets the source <see cref="Entity"/>.
        /// </summary>
        public quanerenEntities.Entity Source { get; set; }

        /// <summary>
        /// Gets the <see cref="GeometryPoint"/> objects created for the <see cref="Entity"/>.
        /// </summary>
        public ReadOnlyCollection<GeometryPoint> GeometryPoints { get; }

        /// <summary>
        /// Gets the <see cref="NotchPoint"/> objects created for the <see cref="Entity"/>.
        /// </summary>
        public ReadOnlyCollection<NotchPoint> NotchPoints { get; }

        /// <summary>
        /// Gets the <see cref="SnapPoint"/> objects created for the <see cref="Entity"/>.
        /// </summary>
        public ReadOnlyCollection<SnapPoint> SnapPoints { get; }

        /// <summary>
        /// Gets all the <see cref="IInteractivePoint"/> objects created for the <see cref="Entity"/>.
        /// </summary>
        public IEnumerable<IInteractivePoint> AllInteractivePoints => GeometryPoints.Cast<IInteractivePoint>().Concat(SnapPoints).Concat(NotchPoints);

        /// <summary>
        /// Gets the highest geometry point priority.
        /// </summary>
        public int HighestGeometryPointPriority => GeometryPoints.Max(p => p.Priority);

        /// <summary>
        /// Gets the collection of <see cref="DynamicEntity"/> visual dictionary entries.
        /// </summary>
        public ReadOnlyDictionary<DynamicEntity, List<Core.Rendering.Elements.RenderDescription>> DynamicEntities { get; }

        /// <summary>
        /// Builds a <see cref="quanerenPRenderingElements.RenderDescription"/> for use with the provided `entiy` and adds it to the visual builder.
        /// </summary>
        /// <param name="entity">The <see cref="Entity"/> to build the description for.</param>
        /// <param name="buildOptions">The <see cref="EntityVisualBuildOptions"/> build options.</param>
        /// <param name="zOrder">The Z-order.</param>
        /// <param name="alternateElementsOverride">The <see cref="quanerenPRenderingElements.AlternateElements"/>.</param>
        /// <returns>A <see cref="quanerenPRenderingElements.RenderDescription"/>.</returns>
        private quanerenPRenderingElements.RenderDescription BuildGeometryDescription(quanerenEntities.Entity entity, EntityVisualBuildOptions buildOptions = EntityVisualBuildOptions.None, int zOrder = -1, quanerenPRenderingElements.AlternateElements alternateElementsOverride = null)
        {
            // A null geometry means the entity has nothing to draw, and callers skip it rather
            // than add a null description.
            var geometry = BuildGeometry(entity, true);
            if (geometry == null)
                return null;

            var element = new quanerenPRenderingElements.GeometryElement(geometry, GetBrushIndex(entity));
            // With the AlternateElements flag an explicit override wins and the entity's own
            // alternates are the fallback; without the flag only the override is used, which may
            // be null.
            var list = buildOptions.HasFlag(EntityVisualBuildOptions.AlternateElements) ? alternateElementsOverride ?? GetAlternateElements(entity) : alternateElementsOverride;

            var description = new quanerenPRenderingElements.RenderDescription(element, list)
            {
                ZOrder = zOrder >= 0 ? zOrder : quanerenPPatternRenderingZOrders.PatternRenderingZOrders.Entity
            };
            
            return description;
        }

        /// <summary>
        /// Adds the `geometryPoints` to the <see cref="EntityVisualBuilder"/>.
        /// </summary>
        /// <param name="geometryPoints">The geometry points to add.</param>
        private void AddGeometryPoints(IEnumerable<GeometryPoint> geometryPoints)
        {
            // Unlike the notch and snap variants this loop has no null guard, so geometryPoints
            // must not be null.
            foreach (var point in geometryPoints)
            {
                this._geometryPoints.Add(point);
                AddRenderDescription(point.RenderDescription);
                // Only some geometry points carry a display line, so it is added only when
                // present.
                if (point.DisplayLineRenderDescription != null)
                    AddRenderDescription(point.DisplayLineRenderDescription);
            }
        }

        /// <summary>
        /// Adds the `notchPoints` to the <see cref="EntityVisualBuilder"/>.
        /// </summary>
        /// <param name="notchPoints">The notch points to add.</param>
        private void AddNotchPoints(IEnumerable<NotchPoint> notchPoints)
        {
            if (notchPoints == null)
                return;

            foreach (var point in notchPoints)
            {
                this._notchPoints.Add(point);
                AddRenderDescriptions(point.RenderDescriptions);
            }
        }

        /// <summary>
        /// Adds the `snapPoints` to the <see cref="EntityVisualBuilder"/>.
        /// </summary>
        /// <param name="snapPoints">The snap points to add.</param>
        private void AddSnapPoints(IEnumerable<SnapPoint> snapPoints)
        {
            if (snapPoints == null)
                return;

            foreach (var point in snapPoints)
            {
                this._snapPoints.Add(point);
                AddRenderDescriptions(point.RenderDescriptions);
            }
        }

        /// <summary>
        /// Notches and anchors get their own layers; any other dynamic entity is drawn on the
        /// entity layer.
        /// </summary>
        private static int GetDynamicEntityZOrder(DynamicEntity entity)
        {
            switch (entity)
            {
                case quanerenEntitiesNotches.Notch _:
                    return quanerenPPatternRenderingZOrders.PatternRenderingZOrders.Notch;

                case quanerenEntitiesAnchors.Anchor _:
                    return quanerenPPatternRenderingZOrders.PatternRenderingZOrders.Anchor;
            }

            return quanerenPPatternRenderingZOrders.PatternRenderingZOrders.Entity;
        }

        /// <summary>
        /// Adds the <see cref="DynamicEntity"/> items on a continuous primary entity to the <see cref="EntityVisualBuilder"/>.
        /// </summary>
        private void AddDynamicEntities()
        {
            // Only continuous entities carry dynamic entities, so any other entity adds nothing
            // here.
            var continuousEntity = this.Entity as quanerenEntities.ContinuousEntity;
            if (continuousEntity == null)
                return;

            foreach (var dynamicEntity in continuousEntity.DynamicEntities)
            {
                var primitives = continuousEntity.GetDynamicEntityPrimitives(dynamicEntity);
                // Dictionary.Add throws on a duplicate key, so this method must run at most once
                // per builder and each dynamic entity may appear only once in the list.
                this._dynamicEntityDescriptions.Add(dynamicEntity, new List<Core.Rendering.Elements.RenderDescription>());

                foreach (var primitive in primitives)
                {
                    var notchPrimitive = primitive as quanerenEntities.NotchPrimitive;
                    // Only notch primitives get alternate elements; other primitives pass null.
                    var alternates =
                        notchPrimitive != null ? Core.Rendering.Builders.LineBuilder.BuildAlternateElementsForNotch(notchPrimitive) : null;
                    var description = BuildGeometryDescription(primitive, EntityVisualBuildOptions.None, GetDynamicEntityZOrder(dynamicEntity), alternates);
                    // Primitives that yield no geometry are skipped, so a dynamic entity can map
                    // to an empty list.
                    if (description == null)
                        continue;

                    AddRenderDescription(description);
                    this._dynamicEntityDescriptions[dynamicEntity].Add(description);
                }
            }
        }

        private void BuildFiducialMark(CircleEntity entity)
        {
            Vector2 center = entity.Center.ToVector2();
            // This is half the entity radius; for example a radius of 4 draws a filled mark of
            // radius 2.
            float radius = (float)(entity.Radius - (entity.Radius * 0.5));
            Geometry circleGeometry = Core.Rendering.Builders.CircleBuilder.Make(center, radius);
            TransformedGeometry geometry = new TransformedGeometry(quanerenPSetting.ResourceManager.Direct2DFactory, circleGeometry, this.Transform);

            // Master and slave fiducials use different common brushes so the two kinds can be told
            // apart on screen.
            int brushIndex = Quaneren.Core.FiducialLayer.EntityIsMasterFiducial(entity) ? this.Editor.Brushes.Common[Core.Editors.PatternBrush.MasterFiducial] : this.Editor.Brushes.Common[Core.Editors.PatternBrush.Fiducial];
            var description = new Core.Rendering.Elements.RenderDescription(new Core.Rendering.Elements.GeometryElement(geometry, brushIndex, Core.Rendering.Elements.BasicElementFlags.None, Core.Rendering.Elements.GeometryDrawMethod.Filled), null)
            {
                GeometryBuilderKey = Core.Editors.GeometryBuilderKeys.Fiducial, // Fiducial mark entity
                ZOrder = quanerenPPatternRenderingZOrders.PatternRenderingZOrders.Entity

            };
            this.AddRenderDescription(description);
            // The mark is stored with the entity descriptions so it is returned whatever options
            // are passed to GetRenderDescriptions.
            this._entityRenderDescriptions.Add(description);
        }


        /// <summary>
        /// Entity descriptions are built first, then the optional items in the order given by the
        /// flags. Each call appends to the lists and does not clear them.
        /// </summary>
        protected virtual void BuildFromEntity(EntityVisualBuildOptions buildOptions, bool isGeometryPointsVisible = false, int zOrder = -1)
        {
            if (Core.Rendering.Builders.CompositeBuilders.IsSupported(this.Entity))
            {
                // Composite builders replace the plain geometry path completely, so neither the
                // single geometry description nor the fiducial mark is built for such entities.
                var descriptions = Core.Rendering.Builders.CompositeBuilders.Get(this, Entity, zOrder == -1 ? quanerenPPatternRenderingZOrders.PatternRenderingZOrders.Entity : zOrder).ToList();
                AddRenderDescriptions(descriptions);
                this._entityRenderDescriptions.AddRange(descriptions);
            }
            else
            {
                // The primary entities needed by this visual take precedence, so create them first.
                var description = BuildGeometryDescription(this.Entity, buildOptions, zOrder);
                if (description != null)
                {
                    AddRenderDescription(description);
                    this._entityRenderDescriptions.Add(description);
                }

                // Special case build fiducial symbol for fiducial mark entities
                if (Quaneren.Core.FiducialLayer.EntityIsFiducial(this.Entity, out var fiducialEntity))
                {
                    this.BuildFiducialMark(fiducialEntity);
                }
            }

            if (buildOptions.HasFlag(EntityVisualBuildOptions.DynamicEntities))
                AddDynamicEntities();

            if (buildOptions.HasFlag(EntityVisualBuildOptions.GeometryPoints))
                AddGeometryPoints(GeometryPointBuilder.Build(this, isGeometryPointsVisible));

            if (buildOptions.HasFlag(EntityVisualBuildOptions.NotchPoints))
                AddNotchPoints(NotchPointBuilder.Build(this, isGeometryPointsVisible));

            if (buildOptions.HasFlag(EntityVisualBuildOptions.SnapPoints))
                AddSnapPoints(SnapPointBuilder.Build(this));
        }

        /// <inheritdoc />
        protected override int GetToolBrushIndex(quanerenEntities.Entity entity)
        {
            // -1 means no tool brush, either because the layer has no tool or because the tool has
            // no brush.
            if (!this.ToolMap.TryGetValue(entity.Layer, out Quaneren.Core.Plotting.Tool tool))
                return -1;

            int brushIndex;
            if (!this.Editor.Brushes.Tools.TryGetValue(tool, out brushIndex))
                return -1;

            return brushIndex;
        }

        /// <summary>
        /// Gets the <see cref="GeometryPoint"/> that's associated with the `propertyOrType` <see cref="Enum"/> type.
        /// </summary>
        /// <param name="propertyOrType">The property or type to return the <see cref="GeometryPoint"/> for.</param>
        /// <returns>A <see cref="GeometryPoint"/> that's associated with the `propertyOrType`.</returns>
        public virtual GeometryPoint GetGeometryPoint(Enum propertyOrType)
        {
            // The first match wins, and a point matches on either its Property or its PointType.
            return this.GeometryPoints.FirstOrDefault(p => p.Property.Equals(propertyOrType) || p.PointType.Equals(propertyOrType));
        }

        /// <summary>
        /// Gets the <see cref="IVisualBuilder.RenderDescription"/> created for the visual, typically called from within the <see cref="VisualDescriptionBuilder.Build(IVisual)"/> method.
        /// </summary>
        /// <param name="options">The <see cref="EntityVisualBuildOptions"/> values indicating the included items to return in the enumerator.</param>
        /// <returns>A <see cref="IVisualBuilder.RenderDescription"/>.</returns>
        public virtual IEnumerable<Core.Rendering.Elements.RenderDescription> GetRenderDescriptions(EntityVisualBuildOptions options)
        {
            // Entity items.
            foreach (var d in this._entityRenderDescriptions)
                yield return d;

            // Dynamic entity items.
            if (options.HasFlag(EntityVisualBuildOptions.DynamicEntities))
            {
                // Dynamic items come out in dictionary order, and each entity's descriptions keep
                // the order they were added.
                foreach (var d in this.DynamicEntities.SelectMany(i => i.Value))
                    yield return d;
            }

            // Geometry point items.
            if (options.HasFlag(EntityVisualBuildOptions.GeometryPoints))
            {
                foreach (var p in this.GeometryPoints)
                    yield return p.RenderDescription;
            }

            // Notch point items.
            if (options.HasFlag(EntityVisualBuildOptions.NotchPoints))
            {
                // Only each point's single RenderDescription is yielded here, while AddNotchPoints
                // registered every entry in RenderDescriptions.
                foreach (var p in this.NotchPoints)
                    yield return p.RenderDescription;
            }

            // Snap point items.
            if (options.HasFlag(EntityVisualBuildOptions.SnapPoints))
                foreach (var p in this.SnapPoints)
                    yield return p.RenderDescription;
        }
    }
}
