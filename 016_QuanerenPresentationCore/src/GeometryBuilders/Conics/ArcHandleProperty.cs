/*
 * Arc handle identifiers; Center is zero and is the default, followed by Start, Middle and End.
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Conics
{
    public enum ArcHandleProperty
    {
        Center,
        Start,
        Middle,
        End,
    }
}
