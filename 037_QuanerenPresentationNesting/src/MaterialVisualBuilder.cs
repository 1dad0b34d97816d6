/*
 * Builds the Direct2D render descriptions that draw a nest's material: a filled outline and a
 * translucent fill for each quality zone and, for roll materials, a background rectangle plus
 * dotted stripe lines that follow the roll template's pattern. The main constructor validates its
 * inputs and runs Build at once, so a new builder already holds its descriptions. The second
 * constructor reuses another builder's canvas, brushes, bounds and descriptions for a different
 * nest without rebuilding. Every description goes into one shared list, which Dispose or
 * DisposeUnsafe empties.
 */
using System.Collections.Generic;
using System.Linq;
using SharpDX;
using SharpDX.Direct2D1;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Nesting
{
    public abstract class MaterialVisualBuilder : System.IDisposable
    {
        /// <summary>
        /// Holds every description this builder creates, in build order: zone fills and outlines
        /// first, then the background, then the stripe lines.
        /// </summary>
        private readonly RenderDescriptions _renderDescriptions = new RenderDescriptions();
        public Canvas Canvas { get; }
        public ProjectBrushes Brushes { get; }
        public Quaneren.Core.Nesting.Nest Nest { get; }
        public RectangularBounds Bounds { get; }
        public bool IsCurrentNest { get; }
        public IEnumerable<RenderDescription> RenderDescriptions => _renderDescriptions;
        protected MaterialVisualBuilder(Canvas canvas, ProjectBrushes brushes, Quaneren.Core.Nesting.Nest nest, RectangularBounds bounds, bool isCurrentNest)
        {
            Canvas = canvas ?? throw new System.ArgumentNullException(nameof(canvas));
            Brushes = brushes ?? throw new System.ArgumentNullException(nameof(brushes));
            Nest = nest ?? throw new System.ArgumentNullException(nameof(nest));
            Bounds = bounds ?? throw new System.ArgumentNullException(nameof(bounds));
            IsCurrentNest = isCurrentNest;
            // Build runs inside the constructor, so RenderDescriptions is already filled when
            // construction returns.
            Build();
        }
        protected MaterialVisualBuilder(MaterialVisualBuilder builder, Quaneren.Core.Nesting.Nest nest)
        {
            Canvas = builder.Canvas;
            Brushes = builder.Brushes;
            Nest = nest ?? throw new System.ArgumentNullException(nameof(nest));
            Bounds = builder.Bounds;
            IsCurrentNest = builder.IsCurrentNest;
            // Build is not called here, so the new builder starts from the source builder's
            // descriptions rather than from the new nest's zones and pattern.
            _renderDescriptions = new RenderDescriptions(builder.RenderDescriptions);
        }
        public void Dispose()
        {
            // Each description is disposed and the list is then cleared, so a second call finds
            // the list empty and returns here.
            if (!_renderDescriptions.Any()) return;
            _renderDescriptions.ForEach(d => d.Dispose());
            _renderDescriptions.Clear();
        }
        public void DisposeUnsafe()
        {
            if (!_renderDescriptions.Any()) return;
            _renderDescriptions.ForEach(d => d.DisposeUnsafe());
            _renderDescriptions.Clear();
        }
        private void BuildBounds()
        {
            // The background covers Bounds with no transform, and it is drawn aliased so the edges
            // of the filled rectangle stay sharp.
            var rectangle = new RectangleElement(Bounds.ToRectangleF(), Matrix3x2.Identity)
            {
                Brush = Brushes.Common[ProjectBrush.Background]
            };
            var description = new RenderDescription(rectangle)
            {
                AntialiasMode = AntialiasMode.Aliased
            };
            _renderDescriptions.Add(description);
        }
        private void BuildSolidPattern()
        {
            BuildBounds();
        }
        private void BuildLineRenderDescription(Vector2 a, Vector2 b)
        {
            // Lines are dotted and use square caps on the ends and on each dash.
            var line = LineBuilder.Make(a, b, 0);
            var style = new StrokeStyleProperties
            {
                DashStyle = DashStyle.Dot,
                StartCap = CapStyle.Square,
                EndCap = CapStyle.Square,
                DashCap = CapStyle.Square
            };
            var strokeStyle = new StrokeStyle(ResourceManager.Direct2DFactory, style);
            var element = new GeometryElement(line, Brushes.Common[ProjectBrush.MaterialStripeLine], strokeStyle: strokeStyle);
            var description = new RenderDescription(element)
            {
                AntialiasMode = AntialiasMode.PerPrimitive
            };
            _renderDescriptions.Add(description);
        }
        private void BuildHorizontalStripes(StripeMaterialPattern pattern, double firstOffset)
        {
            // X runs along the roll's length and Y across its width, so each horizontal stripe
            // spans the full length at a fixed Y.
            var length = (float)(double)((RollInstance)Nest.Material).Length;
            for (var i = 0; i < pattern.NumberOfRepeats; i++)
            {
                // Stripe i sits at firstOffset + i × RepeatWidth. For example, an offset of 5, a
                // repeat width of 20 and 3 repeats give lines at Y = 5, 25 and 45.
                var offset = (float)(firstOffset + (i * pattern.RepeatWidth));
                var a = new Vector2(0, offset);
                var b = new Vector2(length, offset);
                BuildLineRenderDescription(a, b);
            }
        }
        private void BuildPlaidHorizontalStripes(double materialWidth, double firstOffset, double repeatWidth)
        {
            // A zero repeat width would never advance the loop offset, so the method stops here
            // before looping.
            if (System.Math.Abs(repeatWidth) < double.Epsilon) return;
            var length = (float)(double)((RollInstance)Nest.Material).Length;
            // Lines stop before materialWidth. For example, a first offset of 10, a repeat of 30
            // and a width of 100 give Y = 10, 40 and 70.
            for (var offset = (float)firstOffset; offset < materialWidth; offset += (float)repeatWidth)
            {
                var a = new Vector2(0, offset);
                var b = new Vector2(length, offset);
                BuildLineRenderDescription(a, b);
            }
        }
        private void BuildVerticalStripes(double materialWidth, double firstOffset, double repeatWidth)
        {
            if (System.Math.Abs(repeatWidth) < double.Epsilon) return;
            var roll = (RollInstance)Nest.Material;
            var width = (float)materialWidth;
            // Vertical lines run across the full width at each X from firstOffset, in steps of
            // repeatWidth, while X is below the roll length.
            for (var offset = (float)firstOffset; offset < (double)roll.Length; offset += (float)repeatWidth)
            {
                var a = new Vector2(offset, 0);
                var b = new Vector2(offset, width);
                BuildLineRenderDescription(a, b);
            }
        }
        private void BuildHorizontalStripePattern()
        {
            BuildBounds();
            var roll = (RollTemplate)Nest.Material.Template;
            var pattern = (StripeMaterialPattern)roll.Pattern;
            // Single and alternating stripe patterns are both read through StripeMaterialPattern,
            // so they share this count-based layout.
            BuildHorizontalStripes(pattern, pattern.Offset);
        }
        private void BuildVerticalStripePattern()
        {
            BuildBounds();
            var roll = (RollTemplate)Nest.Material.Template;
            var pattern = (VerticalStripeMaterialPattern)roll.Pattern;
            BuildVerticalStripes(pattern.Width, pattern.HorizontalOffset, pattern.HorizontalRepeatWidth);
        }
        private void BuildPlaidStripePattern()
        {
            BuildBounds();
            var roll = (RollTemplate)Nest.Material.Template;
            var pattern = (PlaidMaterialPattern)roll.Pattern;
            // A plaid pattern combines both directions: horizontal lines are bounded by the width,
            // and vertical lines by the roll length.
            BuildPlaidHorizontalStripes(pattern.Width, pattern.VerticalOffset, pattern.VerticalRepeatWidth);
            BuildVerticalStripes(pattern.Width, pattern.HorizontalOffset, pattern.HorizontalRepeatWidth);
        }
        private void BuildQualityZones()
        {
            foreach (var zone in Nest.QualityZones)
            {
                var polygon = PolylineBuilder.Make(zone.Perimeter);
                // Each zone adds two descriptions: a translucent filled polygon and an opaque
                // outline, 2 units wide, in its grade colours.
                var renderDescriptions = new[]
                {
                    new RenderDescription(new GeometryElement(polygon, Brushes.TranslucentGrades[zone.Grade], drawMethod: GeometryDrawMethod.Filled)) { ZOrder = ProjectRenderingZOrders.QualityZones },
                    new RenderDescription(new GeometryElement(polygon, Brushes.Grades[zone.Grade], strokeWidth: 2, strokeWidthOptions: GeometryStrokeWidthOptions.UseStrokeWidthFromElement)) { ZOrder = ProjectRenderingZOrders.QualityZones }
                };
                _renderDescriptions.AddRange(renderDescriptions);
            }
        }
        private void Build()
        {
            BuildQualityZones();
            // Quality zones are built for every nest. Stripes and background are added only when
            // the material template is a RollTemplate, and a pattern that matches no case adds
            // nothing more.
            if (!(Nest.Material.Template is RollTemplate roll)) return;
            switch (roll.Pattern)
            {
                case SolidMaterialPattern _:
                    BuildSolidPattern();
                    break;
                case SingleStripeMaterialPattern _:
                case AlternatingStripeMaterialPattern _:
                    BuildHorizontalStripePattern();
                    break;
                case VerticalStripeMaterialPattern _:
                    BuildVerticalStripePattern();
                    break;
                case PlaidMaterialPattern _:
                    BuildPlaidStripePattern();
                    break;
            }
        }
    }
}
