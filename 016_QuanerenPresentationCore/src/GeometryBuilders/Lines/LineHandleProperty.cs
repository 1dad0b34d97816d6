/*
 * Line handle identifiers; Start is zero and is the default, and End is one.
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Lines
{
    public enum LineHandleProperty
    {
        Start,
        End,
    }
}
