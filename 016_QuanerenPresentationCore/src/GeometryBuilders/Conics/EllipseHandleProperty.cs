/*
 * Ellipse handle identifiers A, B and Center; A is zero and is the default.
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Conics
{
    public enum EllipseHandleProperty
    {
        A,
        B,
        Center,
    }
}
