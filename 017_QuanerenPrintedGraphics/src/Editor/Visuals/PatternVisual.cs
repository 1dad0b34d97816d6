/*
 * Draws a pattern's continuous entities as stroked outlines in the perimeter brush, one render
 * description per entity, and takes no part in hit testing. The constructor builds every
 * description into a dictionary keyed by entity, then copies them all into the base's
 * RenderDescriptions.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using SharpDX;
using IEditor = Quaneren.Presentation.Imaging.IEditor;

namespace Quaneren.PrintedGraphics.Editor.Visuals
{
    public sealed class PatternVisual : ElementVisual
    {
        public PatternVisual(PatternEntities element, IEditor editor, IResourceLifetimeManager lifetimeManager, Matrix3x2 transform) : base(element, editor, lifetimeManager, transform)
        {
            // This element isn't hit testable... but it does need to be invalidated
            IsHitTestable = false;
            
            // Only ContinuousEntity instances are drawn, and other entity kinds are skipped. The
            // transform passed on is the base's Transform property, not the constructor parameter.
            foreach (var entity in element.Entities.Entities.OfType<ContinuousEntity>())
            {
                AddEntityDescriptions(entity, Transform);
            }

            foreach (var description in _entityDescriptions.Values)
            {
                RenderDescriptions.Add(description);
            }
        }

        readonly Dictionary<ContinuousEntity, RenderDescription> _entityDescriptions = new Dictionary<ContinuousEntity, RenderDescription>();

        private void AddEntityDescriptions(ContinuousEntity entity, Matrix3x2 transform)
        {
            // An exact type check: a NotchPrimitive itself is skipped, but a type derived from it
            // is still drawn.
            if (entity.GetType() == typeof(NotchPrimitive))
            {
                return;
            }
            // Dictionary.Add throws ArgumentException if the same entity object appears twice in
            // the list.
            _entityDescriptions.Add(entity, CreateEntityDescription(Editor, entity, transform));
        }

        /// <summary>
        /// Can be used without a PatternVisual instance; each call builds its geometry with a new
        /// ToolMap and the given transform.
        /// </summary>
        internal static RenderDescription CreateEntityDescription(IEditor editor, Entity entity, Matrix3x2 transform)
        {
            return new RenderDescription(
                new GeometryElement(GeometryBuilders.Get(entity, new Core.Plotting.ToolMap(), transform), editor.Brushes.Common[GraphicsBrush.Perimeter],
                BasicElementFlags.None, GeometryDrawMethod.Stroked, 1.0f, GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled),
                null)
            {ZOrder = GraphicsRenderingZOrders.Perimeter};

        }

        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Complex;


        /// <summary>

        /// Brushes are taken from the editor's brush table by name, so no element has an index of its own.

        /// </summary>

        public override int GetBrushIndex<T>(T element) => -1;

    }

}
