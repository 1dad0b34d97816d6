/*
 * Marker objects passed as elementChanges to say what kind of change happened; compared by
 * reference.
 */
namespace Quaneren.Presentation.Imaging {
    public static class ElementChanges {
        public static readonly object ChangeSelection = new object();
        public static readonly object MoveIncrement = new object();
        public static readonly object Drag = new object();
    }
}
