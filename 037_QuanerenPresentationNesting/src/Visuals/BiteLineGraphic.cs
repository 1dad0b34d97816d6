using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;
using SharpDX.Direct2D1;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Nesting.Visuals {
    public class BiteLineGraphic : InterfaceWrapper, IDisposable {
        private RenderDescription _renderDescription;

        #region Constructors

        public BiteLineGraphic ( IEditor editor ) : base ( editor ) {
        }

        public void Dispose () {
            if ( _renderDescription == null ) {
                return;
            }
            Canvas.RemoveRenderDescription ( _renderDescription, true );
            _renderDescription = null;
        }

        #endregion Constructors

        #region Properties

        public IEnumerable<RenderDescription> RenderDescriptions {
            get {
                // Yields one null entry whenever Build returned false or Dispose ran.
                yield return _renderDescription;
            }
        }

        #endregion Properties

        #region Methods

        public bool Build ( VisualBuildingDependencies buildingDependencies ) {
            // Clears the previous line first, so every false return leaves no bite line on the
            // canvas.
            Dispose ();

            if ( !buildingDependencies.IsShowingBiteLine ) {
                return false;
            }
            // A non-empty hide perimeter suppresses the bite line, so the two overlays are not
            // built together here.
            if ( buildingDependencies.CurrentNest.HidePerimeter != null &&
                buildingDependencies.CurrentNest.HidePerimeter.Any ()) {
                return false;
            }

            // When we divide the length of the nest by the bite-size, it creates a
            // number of partial sections that will probably contain bite lines which overlap the plotter.
            
            // The build bite-line is an artificial one that the operator can utilize to ensure
            // the bite-sections are long enough that they don't have any the cut lines overlap the plotter.
            // Since there are many sharp angles and notches on the smaller sizes, we just always align this
            // to the X, or horizontal, direction.

            var nestBounds = buildingDependencies.CurrentNest.Material.GetBounds ();
            // The line is vertical at x equal to the target bite size and spans the material
            // height: a bite size of 120 and a height of 60 give (120,0) to (120,60).
            var x = ( float ) ( double ) buildingDependencies.CurrentNest.TargetBiteSize;
            var height = ( float ) nestBounds.Height;
            var start = new Vector2 ( x, 0 );
            var end = new Vector2 ( x, height );
            var lineGeometry = LineBuilder.Make ( start, end, 0 );
            var strokeStyleProperties = new StrokeStyleProperties {
                DashStyle = SharpDX.Direct2D1.DashStyle.Custom,
                StartCap = CapStyle.Square,
                EndCap = CapStyle.Square
            };
            // Direct2D scales custom dashes by stroke width, so with width 2 this is a 12-unit
            // dash and a 4-unit gap.
            var strokeStyle = new StrokeStyle (
                ResourceManager.Direct2DFactory,
                strokeStyleProperties,
                new float [] { 6, 2 }
            );
            var geometryElement = new GeometryElement (
                lineGeometry,
                Brushes.Common [ ProjectBrush.NestBiteLine ],
                BasicElementFlags.None,
                GeometryDrawMethod.Stroked,
                2,
                GeometryStrokeWidthOptions.UseStrokeWidthFromElement,
                strokeStyle
            );
            _renderDescription = new RenderDescription ( geometryElement ) {
                ZOrder = ProjectRenderingZOrders.BiteLine,
                AntialiasMode = AntialiasMode.Aliased
            };
            // True only when a new line was built.
            return true;
        }

        #endregion Methods
    }
}
