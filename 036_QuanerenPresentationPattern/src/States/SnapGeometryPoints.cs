/*
 * Snapping state that wraps a DragGeometryPoints state, reuses its geometry points, and rebuilds
 * each point's entity at a target shifted by that point's view-space offset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.States
{
    public sealed class SnapGeometryPoints : CancelableState, IContinuousRenderState
    {
        public SnapGeometryPoints(DragGeometryPoints state, System.Action cancelAction)
            : base(cancelAction)
        {
            PreviousState = state ?? throw new ArgumentNullException(nameof(state));
        }

        public DragGeometryPoints PreviousState { get; }

        public ReadOnlyCollection<GeometryPoint> GeometryPoints => PreviousState.GeometryPoints;

        /// <summary>
        /// A non-zero view-space offset is turned into a canvas vector through the parent visual,
        /// which must be a VisualBuilder, and then added; for example, point (5,5) with an offset
        /// of (1,-2) in canvas units gives (6,3).
        /// </summary>
        private static Point2d GetRealPoint(GeometryPoint geometryPoint, Point2d point)
        {
            if (geometryPoint.ViewSpaceDisplacement.IsZero) return point;
            var displacement = ((VisualBuilder)geometryPoint.ParentVisual).Canvas.Viewer.GetCanvasVector(geometryPoint.ViewSpaceDisplacement).ToPoint2d();
            return point + displacement;
        }

        /// <summary>
        /// Lazy, with one entry per point, and null where BuildEntityMethod is missing.
        /// </summary>
        public IEnumerable<Entity> GetEntities(Point2d point)
        {
            return GeometryPoints.Select(p => p.BuildEntityMethod?.Invoke(p.MutationSource, GetRealPoint(p, point)));
        }
    }
}
