/*
 * In Zoomable mode zoom inputs zoom; in Scrollable mode ZoomIn and ZoomOut scroll instead.
 */
namespace Quaneren.Presentation.Nesting
{
    public enum NestEditorViewMode
    {
        Zoomable,
        Scrollable
    }
}
