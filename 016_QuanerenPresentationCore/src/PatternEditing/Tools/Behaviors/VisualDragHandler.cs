/*
 * Computes drag offsets through one shared handler that remembers whether the previous move was
 * constrained. Switching between constrained and free dragging then continues from the last
 * constrained point instead of jumping.
 */
using System.Windows;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    public class VisualDragHandler
    {
        private static VisualDragHandler _dragHandler;

        private bool _lastMoveWasConstrained;
        private Point _lastConstrainedPoint;

        private VisualDragHandler()
        {
        }

        public static VisualDragHandler DragHandler => _dragHandler ?? (_dragHandler = new VisualDragHandler());

        public Vector FreeVector(IToolHost host, Point point, Vector vector)
        {
            // After a constrained move, the supplied vector is replaced by the delta from the last
            // constrained point to the pointer.
            var vMove = _lastMoveWasConstrained ? host.GetDragDelta(_lastConstrainedPoint, point) : vector;
            _lastMoveWasConstrained = false;
            return vMove;
        }

        public Vector ConstrainedVector(IToolHost host, Point point)
        {
        var pConstrain = CreationTool.GetConstrainedMutationPoint(host.ClickedPoint, point);
        // The delta starts from the previous constrained point on consecutive constrained moves,
        // and otherwise from the host's last tracked position.
        var vMove = host.GetDragDelta(_lastMoveWasConstrained ? _lastConstrainedPoint : host.LastTrackedPosition, pConstrain);
        _lastConstrainedPoint = pConstrain;
        _lastMoveWasConstrained = true;
        return vMove;
        }

        public void Reset()
        {
            _lastMoveWasConstrained = false;
        }
    }
}
