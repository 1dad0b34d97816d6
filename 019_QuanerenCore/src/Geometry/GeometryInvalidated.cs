/*
 * Handler signature for geometry invalidation; it receives one GeometryInvalidateEventArgs value.
 */
namespace Quaneren.Core.Geometry
{
    public delegate void GeometryInvalidated(GeometryInvalidateEventArgs args);
}
