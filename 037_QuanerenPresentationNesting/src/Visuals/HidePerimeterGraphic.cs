/*
 * Keeps at most one render description, which draws a nest's hide perimeter as a polyline in the
 * common hide-perimeter brush. Build first removes any earlier description from the canvas, so
 * rebuilding never leaves a stale outline behind.
 */
using SharpDX;
using SharpDX.Direct2D1;

using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Builders;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Nesting.Visuals {
    public class HidePerimeterGraphic : InterfaceWrapper, IDisposable {
        private RenderDescription _renderDescription;

        #region Constructors

        public HidePerimeterGraphic ( IEditor editor ) : base ( editor ) {
        }

        public void Dispose () {
            if ( _renderDescription == null ) {
                return;
            }
            Canvas.RemoveRenderDescription ( _renderDescription, true );
            // Clearing the field lets a second Dispose return early instead of removing the same
            // description again.
            _renderDescription = null;
        }

        #endregion Constructors

        #region Properties

        public IEnumerable<RenderDescription> RenderDescriptions {
            get {
                // Yields the single current description even when it is null, as after Dispose.
                yield return _renderDescription;
            }
        }

        #endregion Properties

        #region Methods

        public void Build ( Nest nest ) {
            Dispose ();

            // Null and empty perimeters are treated alike: nothing is drawn and the field stays
            // null.
            if ( nest.HidePerimeter == null ||
                !nest.HidePerimeter.Any ()) {
                return;
            }

            var geometryElement = new GeometryElement ( PolylineBuilder.Make ( nest.HidePerimeter ),
                Brushes.Common [ ProjectBrush.HidePerimeter ]
            );
            // Only this branch sets the field.
            _renderDescription = new RenderDescription ( geometryElement ) {
                ZOrder = ProjectRenderingZOrders.HidePerimeter
            };
        }

        #endregion Methods
    }
}
