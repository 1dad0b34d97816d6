/*
 * Circle handle identifiers: a center plus separate Radius and Diameter members.
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Conics
{
    public enum CircleHandleProperty
    {
        Center,
        Radius,
        Diameter,
    }
}
