/*
 * Turns a nest flaw into render descriptions for the canvas. A table keyed by flaw type maps each
 * type to a builder method. The first constructor looks up the flaw's runtime type and runs the
 * match at once. The copying constructor takes another builder's descriptions for a new nest
 * without building. Only RectangularFlaw has a builder, so other flaw types get no render
 * descriptions. Both dispose methods release and clear the descriptions, after which
 * RenderDescriptions is empty.
 */
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using System;
using System.Collections.Generic;
using static Quaneren.Presentation.Core.Editors.ProjectBrush;
using static Quaneren.Presentation.Core.Rendering.Elements.GeometryDrawMethod;
using static Quaneren.Presentation.Core.Rendering.GeometryStrokeWidthOptions;
using static Quaneren.Presentation.Core.Rendering.Elements.BasicElementFlags;
using static Quaneren.Presentation.Core.Editors.ProjectRenderingZOrders;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Nesting
{
    public abstract class FlawVisualBuilder : InterfaceWrapper, IDisposable
    {
        /// <summary>
        /// Lookup uses the exact runtime type, so a subclass of RectangularFlaw finds no entry.
        /// </summary>
        private readonly Dictionary<Type, FlawBuilderFunction> _flawBuildingFunctions;
        private readonly RenderDescriptions _renderDescriptions = new RenderDescriptions();

        protected FlawVisualBuilder(IEditor editor, Nest nest, Flaw flaw) : base(editor)
        {
            Nest = nest;
            Flaw = flaw;
            _flawBuildingFunctions = new Dictionary<Type, FlawBuilderFunction>
                       { { typeof(RectangularFlaw), BuildRectangularFlaw } };

            // The table must already be set here, because Build reads it.
            Build();
        }

        protected FlawVisualBuilder(FlawVisualBuilder builder, Nest nest) : base(builder.Editor)
        {
            Nest = nest;
            Flaw = builder.Flaw;
            // Starts from the source builder's descriptions instead of rebuilding from the flaw.
            _renderDescriptions = new RenderDescriptions(builder.RenderDescriptions);
            _flawBuildingFunctions = new Dictionary<Type, FlawBuilderFunction>
                       { { typeof(RectangularFlaw), BuildRectangularFlaw } };
        }

        public void Dispose()
        {
            // An empty set returns early, so a second call after clearing does nothing.
            if (_renderDescriptions.Count == 0) return;
            _renderDescriptions.ForEach(d => d.Dispose());
            _renderDescriptions.Clear();
        }

        /// <summary>
        /// Same steps as Dispose, but each description is released through its DisposeUnsafe.
        /// </summary>
        public void DisposeUnsafe()
        {
            if (_renderDescriptions.Count == 0) return;
            _renderDescriptions.ForEach(d => d.DisposeUnsafe());
            _renderDescriptions.Clear();
        }

        public Nest Nest { get; }

        public Flaw Flaw { get; }

        public IEnumerable<RenderDescription> RenderDescriptions => _renderDescriptions;

        private void BuildRectangularFlaw()
        {
            var flaw = (RectangularFlaw)Flaw;
            // One polyline built from the flaw's nesting perimeter backs both the fill and the
            // outline.
            var geometry = PolylineBuilder.Make(Flaw.GetNestingPerimeter());
            int brush = Brushes.Common[MaterialFlaw];
            // Antialiasing is per primitive only when the flaw is rotated. For example, rotation
            // -15 gives an absolute value of 15, which is above 0. A rotation of 0 is drawn
            // aliased.
            var fill = new RenderDescription(new GeometryElement(geometry, brush, None, Filled,
                                                                 1, UseStrokeWidthFromElementScaled, null, 1))
            {
                AntialiasMode = Math.Abs(flaw.Rotation) > 0 ? AntialiasMode.PerPrimitive : AntialiasMode.Aliased,
                ZOrder = ProjectRenderingZOrders.Flaws
            };
            int outlineBrush = Brushes.Common[MaterialFlawStroke]; 
            var outline = new RenderDescription(new GeometryElement(geometry, outlineBrush, None, Stroked,
                                                                    1, UseStrokeWidthFromElementScaled, null, 1))
            {
                AntialiasMode = Math.Abs(flaw.Rotation) > 0 ? AntialiasMode.PerPrimitive : AntialiasMode.Aliased,
                ZOrder = ProjectRenderingZOrders.Flaws
            };          
            // The fill is added before the outline, and both share the Flaws z-order.
            _renderDescriptions.Add(fill);
            _renderDescriptions.Add(outline);
        }

        private void Build()
        {
            // A flaw type with no entry is skipped, which leaves the render set empty.
            Type type = Flaw.GetType();
            if (_flawBuildingFunctions.TryGetValue(type, out var method))
                method();
        }
    }
}
