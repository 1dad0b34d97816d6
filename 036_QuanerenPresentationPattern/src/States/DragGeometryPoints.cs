/*
 * Mouse-captured state for dragging geometry points: it takes a copy of the points and rebuilds
 * each point's entity for a given target point.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;

namespace Quaneren.Presentation.Pattern.States
{
    public sealed class DragGeometryPoints : CancelableState, IContinuousRenderState, IMouseCapturedState
    {
        public DragGeometryPoints(IEnumerable<GeometryPoint> geometryPoints, System.Action cancelAction)
            : base(cancelAction)
        {
            GeometryPoints = geometryPoints.ToList().AsReadOnly();
        }

        public ReadOnlyCollection<GeometryPoint> GeometryPoints { get; }

        /// <summary>
        /// A lazy projection with one result per geometry point, run again on every enumeration; a
        /// point without a BuildEntityMethod yields null.
        /// </summary>
        public IEnumerable<Entity> GetEntities(Point2d point)
        {
            return GeometryPoints.Select(p => p.BuildEntityMethod?.Invoke(p.MutationSource, point));
        }

        /// <summary>
        /// First() throws InvalidOperationException if the state was built with no points.
        /// </summary>
        public object RecaptureCursor => GeometryPoints.First().Cursor;
    }
}
