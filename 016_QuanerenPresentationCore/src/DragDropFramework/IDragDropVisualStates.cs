/*
 * Exposes drag state: read-only draggability, a settable drop flag and drag opacity.
 */
namespace Quaneren.Presentation.Core.DragDropFramework
{
    public interface IDragDropVisualStates
    {
        bool IsDraggable { get; }
        bool CanDrop { get; set; }
        double OriginalElementDragOpacity { get; set; }
    }
}
