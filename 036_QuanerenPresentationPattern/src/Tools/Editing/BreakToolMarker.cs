/*
 * Break tool marker kinds: plain, marquee, intersection and closed geometry.
 */
namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public enum BreakToolMarker
    {
        Break,

        BreakWithMarquee,

        Intersection,

        ClosedGeometry
    }
}
