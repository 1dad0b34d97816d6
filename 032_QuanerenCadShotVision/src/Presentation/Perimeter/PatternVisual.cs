/*
 * Builds the visual for a whole pattern. Every perimeter and internal entity gets an outline
 * description stored in _entityDescriptions, keyed by the entity. For each outlined entity,
 * separate NotchVisual and PerimeterPointVisual elements are also registered with the editor. The
 * pattern visual itself is never hit-testable, so interaction happens through those child
 * elements. AddNotch and RemoveNotch move a description from the old entity to the new one when a
 * notch is toggled, and the second constructor takes over the old visual's dictionary.
 */
using Quaneren.CadShotVision.Extensions;
using Quaneren.CadShotVision.Presentation.Helpers;
using Quaneren.CadShotVision.Presentation.Perimeter.Notches;
using Quaneren.CadShotVision.Presentation.Perimeter.Points;
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace Quaneren.CadShotVision.Presentation.Perimeter
{
    public sealed class PatternVisual : CadShotVisual
    {
        /// <summary>
        /// Looked up by the entity's exact runtime type, so a subclass of PolyEntity or LineEntity
        /// gets no point visuals.
        /// </summary>
        private readonly Dictionary<Type, EntityPointVisualBuilder> _pointVisualBuilders;
        /// <summary>
        /// Entries are added with Add, so an entity that appears twice in a pattern throws.
        /// </summary>
        private readonly Dictionary<ContinuousEntity, RenderDescription> _entityDescriptions = new Dictionary<ContinuousEntity, RenderDescription>();
        private readonly CadShotEditor _editor;
        private delegate void EntityPointVisualBuilder(

            Entity entity,
            Core.Pattern pattern,
            Matrix3x2 transform,
            bool patternHasCorners,
            bool isInternal);
        /// <summary>
        /// The transform is a translation by the pattern location, so entity and child element
        /// coordinates stay relative to the pattern.
        /// </summary>
        public PatternVisual(

            PatternElement pattern,
            CadShotEditor editor,
            RenderDescriptionLoadOption loadOption = RenderDescriptionLoadOption.AddToCanvas)
            : base(pattern, editor, Matrix3x2.Translation(pattern.Location.ToVector2()), true, loadOption)
        {
            _editor = editor;
            IsHitTestable = false;

            // This must be filled before the entity loops below, because AddEntityDescriptions
            // reads it for each entity.
            _pointVisualBuilders = new Dictionary<Type, EntityPointVisualBuilder>
            {
                [typeof(PolyEntity)] = CreatePolylinePointVisuals,
                [typeof(LineEntity)] = CreateLinePointVisuals
            };

            foreach (var entity in pattern.Perimeter)
            {
                // Perimeter entities are passed as not internal and internals as internal. In each
                // group, having more than one entity is what turns on corner marking.
                AddEntityDescriptions(pattern.Pattern, entity, Transform, false, pattern.Perimeter.Count > 1);
            }

            foreach (var entity in pattern.Internals)
            {
                AddEntityDescriptions(pattern.Pattern, entity, Transform, true, pattern.Internals.Count > 1);
            }
            // Every description is added to this visual's own list whatever the load option is.
            RenderDescriptions.AddRange(_entityDescriptions.Values);

            // Only the AddToCanvas option pushes the outlines to the canvas here; other options leave
            // that to the caller.
            if (loadOption == RenderDescriptionLoadOption.AddToCanvas)
            {
                Editor.Canvas.AddRenderDescriptions(_entityDescriptions.Values);
            }
        }

        // this constructor is required for the UI to be correctly updated...
        public PatternVisual(PatternElement element, PatternVisual oldVisual)
            : base(element, oldVisual.CadShotEditor, null, oldVisual, Matrix3x2.Translation(element.Location.ToVector2()))
        {
            // The old visual's dictionary instance is reused, not copied, so later AddNotch,
            // RemoveNotch or Dispose through either visual affects both. No child visuals are
            // created here.
            _editor = oldVisual._editor;
            _entityDescriptions = oldVisual._entityDescriptions;
            IsHitTestable = false;
        }

        internal void RemoveNotch(ToggleNotchHelper helper)
        {
            // This only passes the old and new entity to Replace; it creates and removes no
            // element.
            _entityDescriptions.Replace(helper.OldEntity, helper.NewEntity);
        }

        internal void AddNotch(ToggleNotchHelper helper)
        {
            // Here too, the outline description is handed from the old entity to the new one
            // before the notch visual is built.
            _entityDescriptions.Replace(helper.OldEntity, helper.NewEntity);

            // The same pattern-location translation as the first constructor, taken from the
            // helper's new pattern.
            var transform = Matrix3x2.Translation(helper.NewPattern.Location.ToVector2());
            // The notch is drawn against the new entity, so its primitives match the entity that
            // now contains it.
            var notchVisual = new NotchVisual(helper.Notch, helper.NewEntity, _editor, transform);
            _editor.Elements.Add(helper.Notch, notchVisual);
        }

        private void AddEntityDescriptions(Core.Pattern pattern, ContinuousEntity entity, Matrix3x2 transform,
            bool isInternal, bool patternHasCorners)
        {
            // Notch primitives are skipped completely: they get no outline, no notch visuals and
            // no point visuals.
            var entityType = entity.GetType();
            if (entityType == typeof(NotchPrimitive))
            {
                return;
            }

            var color = GetBrush(isInternal);

            _entityDescriptions.Add(entity, VisualBuilderHelper.CreateEntityDescription(Editor, entity, transform, color));

            // Notch visuals for an entity are registered before its point visuals.
            CreateNotchVisuals(_editor, pattern, entity, transform);

            if (_pointVisualBuilders.ContainsKey(entityType))
            {
                _pointVisualBuilders[entityType].Invoke(entity, pattern, transform, patternHasCorners, isInternal);
            }
        }

        private void CreatePolylinePointVisuals(Entity entity, Core.Pattern pattern, Matrix3x2 transform,
            bool patternHasCorners, bool isInternal)
        {
            // Example: points P0 to P3 give visuals for P1, P2 and P3. Only P3 is a corner, and
            // only when the group has more than one entity.
            var points = ((PolyEntity) entity).Points.Skip(1).ToList();

            //First entity in the points collection doesn't have corresponding geometry
            //otherwise you'll have two points visuals for it.
            //And we require being able to work with 2 points at once, i.e. internals have 3 points
            //for a line, external have 4.
            for (var i = 0; i < points.Count; i++)
            {
                CreatePointVisual(points[i], pattern.PersistentId, entity.PersistentId, transform,
                    patternHasCorners && i == points.Count - 1, isInternal);
            }
        }

        private void CreateLinePointVisuals(Entity entity, Core.Pattern pattern, Matrix3x2 transform,
            bool patternHasCorners, bool isInternal)
        {
            var line = (LineEntity) entity;
            // Only endpoint B gets a visual, and it is flagged as a corner whenever
            // patternHasCorners is set.
            CreatePointVisual(line.B, pattern.PersistentId, entity.PersistentId, transform, patternHasCorners, isInternal);
        }

        private void CreatePointVisual(Core.Geometry.Point2d point, Guid patternParentId, Guid entityParentId,
            Matrix3x2 transform, bool isCorner, bool isInternal)
        {
            // No id is passed, so the element's id is whatever the base class assigns for a
            // default id.
            var pointElement = new PerimeterPointElement(patternParentId, entityParentId, point, isCorner, isInternal);
            var pointVisual = new PerimeterPointVisual(pointElement, _editor, transform);
            _editor.Elements.Add(pointElement, pointVisual);
        }

        private
            void CreateNotchVisuals(ICadShotEditor editor, Core.Pattern parent, ContinuousEntity entity,
                Matrix3x2 transform)
        {
            var notches = entity.DynamicEntities.OfType<Notch>();
            foreach (var notch in notches)
            {
                // The notch's location comes from the entity's position for that notch, in the
                // same pattern-relative coordinates the shared transform expects.
                var element = new NotchElement(parent.PersistentId, entity.PersistentId, notch,
                    entity.GetPosition(notch).Location);
                var visual = new NotchVisual(element, entity, editor, transform);
                _editor.Elements.Add(element, visual);
            }
        }

        /// <summary>
        /// Internal entities use the hole mark color and perimeter entities use the pattern mark
        /// color.
        /// </summary>
        private static Color GetBrush(bool isInternal)
        {
            return isInternal
                ? Settings.Settings.Default.HoleMarkColor
                : Settings.Settings.Default.PatternMarkColor;
        }

        public override void Dispose()
        {
            // The dictionary may be shared with a visual built through the second constructor, so
            // clearing it empties that visual's map as well.
            _entityDescriptions.Clear();

            base.Dispose();
        }

        public override bool InHitTestableMode(CadShotEditorMode mode)
        {
            return false;
        }

        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Complex;
    }
}
