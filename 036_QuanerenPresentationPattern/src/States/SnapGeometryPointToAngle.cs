/*
 * Mouse-captured state for snapping one geometry point to a set of snap points; it rebuilds the
 * point's entity at a chosen location and shows the snap-found cursor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
    public sealed class SnapGeometryPointToAngle : CancelableState, IContinuousRenderState, IMouseCapturedState
    {
        public SnapGeometryPointToAngle(GeometryPoint geometryPoint, IEnumerable<SnapPoint> snapPoints, System.Action cancelAction)
            : base(cancelAction)
        {
            GeometryPoint = geometryPoint;
            // Copied, so the caller's sequence may change later; null throws
            // ArgumentNullException.
            SnapPoints = snapPoints.ToList().AsReadOnly();
        }

        public GeometryPoint GeometryPoint { get; }

        public ReadOnlyCollection<SnapPoint> SnapPoints { get; }

        /// <summary>
        /// Returns null when the geometry point has no BuildEntityMethod.
        /// </summary>
        public Entity BuildMutatedEntity(Point2d point)
        {
            return GeometryPoint.BuildEntityMethod?.Invoke(GeometryPoint.MutationSource, point);
        }

        public object RecaptureCursor => SnapController.SnapFoundCursor;
    }
}
