/*
 * Draws a geometry stroked, filled or both; Stroked is the zero default.
 */
namespace Quaneren.Presentation.Core.Rendering.Elements
{
    public enum GeometryDrawMethod
    {
        Stroked,
        Filled,
        FilledAndStroked
    }
}
