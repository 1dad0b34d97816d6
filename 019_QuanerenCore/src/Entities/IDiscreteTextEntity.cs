/*
 * Read-only view of a discrete text entity: text, height, rotation, printed scale, System.Drawing
 * font, layout, layer, persistent id and bounds. WithRotation returns a DiscreteEntity.
 */
using System.Drawing;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities
{
    public interface IDiscreteTextEntity
    {
        string Text { get; }

        double GetTextHeight();

        double Rotation { get; }

        Point2d PrintedScaleFactor { get; }

        Font PrintedFont { get; }

        PrintLayout PrintLayout { get; }

        System.Guid PersistentId { get; }

        Layer Layer { get; }

        RectangularBounds GetBounds();

        DiscreteEntity WithRotation(double rotation);
   }
}
