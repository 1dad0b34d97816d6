/*
 * Contract for anything that can report its RectangularBounds through GetBounds.
 */
using System.Numerics;
using System.Reflection;

namespace Quaneren.Core.Geometry
{
    [Obfuscation(Exclude = true)]
    public interface IRectangularBoundsProvider
    {
        RectangularBounds GetBounds();
    }
}
