using System;
using Quaneren.Core.Geometry;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Pattern
{
    /// <summary>   Punkt in dem die Geometrie eines <see cref="Entity"/> sein kann. </summary>
    public class PreviewPoint
    {
        /// <summary>   Initialisiert eine neue Instanz der <see cref="PreviewPoint"/> Klasse. </summary>
        /// <param name="position"> Die 2d Position des Punktes. </param>
        /// <param name="rotation"> Die Rotation im Raum in Radiant. </param>
        /// <param name="property"> Einer zusätzlichen Eigenschaft. </param>
        public PreviewPoint(Point2d position, double rotation = 0, Enum property = null)
        {
            // Rotation is in radians, and Property may be null when the point carries no extra
            // type.
            Position = position;
            Rotation = rotation;
            Property = property;
        }

        /// <summary>   Initialisiert eine neue Instanz der <see cref="PreviewPoint"/> Klasse, welche einen <see cref="GeometryPoint"/> klont. </summary>
        /// <param name="geometryPoint">    Der Punkt der kopiert werden soll. </param>
        public PreviewPoint([NotNull] GeometryPoint geometryPoint)
            : this(geometryPoint.Position, geometryPoint.TangentAngle, geometryPoint.PointType)
        {
        }

        /// <summary>   Initialisiert eine neue Instanz der <see cref="PreviewPoint"/> Klasse, welche einen <see cref="PreviewPoint"/> klont. </summary>
        /// <param name="point">    Der Punkt der kopiert werden soll. </param>
        public PreviewPoint([NotNull] PreviewPoint point)
        {
            // All three properties are get-only, so this copy is fixed after construction.
            Position = point.Position;
            Rotation = point.Rotation;
            Property = point.Property;
        }

        /// <summary>   Ruft die Position ab. </summary>
        public Point2d Position { get; }

        /// <summary>   Ruft die Rotation ab. </summary>
        public double Rotation { get; }

        /// <summary>   Ruft das Property ab. </summary>
        public Enum Property { get; }
    }
}
