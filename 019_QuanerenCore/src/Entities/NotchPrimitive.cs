/*
 * A line entity that is one stroke of a notch, remembering the notch it came from, its parent
 * entity and a vertex point. Terminus, Angle and the extension and trimming methods pick which end
 * is the vertex by comparing distances from Vertex. Every change returns a new NotchPrimitive,
 * except Transform, which moves Vertex in place. Clone and WithTrimmedEnd rebuild through the
 * first constructor, so the copy gets no seam and default extension styles.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities
{
    [Serializable, DataContract(Name="NotchLine", Namespace = "http://quaneren.com/xml/entities"), Obfuscation(Exclude=true)]
    public class NotchPrimitive : LineEntity
    {
        /// <summary>
        /// This constructor sets no seam, empty dynamic entities and the default extension styles
        /// on the base.
        /// </summary>
        public NotchPrimitive(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Point2d start, Point2d end, Point2d vertex, Notch originNotch,
            ContinuousEntity parentEntity) : base(layer, secondaryLayers, start, end, null, EmptyDynamicEntityCollection, ExtensionStyleContainer.DefaultExtensionStyles)
        {
            Vertex = vertex;
            OriginNotch = originNotch;
            ParentEntity = parentEntity;
        }

        public NotchPrimitive(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Line2d line, Seam seam, Point2d vertex, Notch originNotch,
            ContinuousEntity parentEntity,  ExtensionStyleContainer extensionStyles = null, int order = -1) : base(layer, secondaryLayers, line, seam, EmptyDynamicEntityCollection, extensionStyles, order)
        {
            Vertex = vertex;
            OriginNotch = originNotch;
            ParentEntity = parentEntity;
        }

        public Point2d Vertex { get; private set; }

        public double Angle
        {
            get
            {
                // The direction is measured from the vertex toward the terminus, so it does not
                // depend on which end is Start.
                return (Terminus - Vertex).Angle;
            }
        }

        public Point2d Terminus
        {
            get
            {
                var startDistance = Vertex.DistanceTo(Start);
                var endDistance = Vertex.DistanceTo(End);

                // The end farther from Vertex is returned, and a tie gives End. Example: Vertex
                // (0,0), Start (0,0), End (3,4) gives distances 0 and 5, so End.
                return startDistance > endDistance ? Start : End;
            }
        }

        public Notch OriginNotch { get; }

        public ContinuousEntity ParentEntity { get; }

        public override ContinuousEntity WithToeExtension(double extensionLength)
        {
            var startDistance = Vertex.DistanceTo(Start);
            var endDistance = Vertex.DistanceTo(End);

            var line = Geometry.ExtendToe(extensionLength);
            // The vertex is line.A when Start was nearer the old Vertex, otherwise line.B, so it
            // tracks the same end after extension.
            var vertex = new Point2d(startDistance < endDistance ? line.A : line.B);

            return new NotchPrimitive(Layer, SecondaryLayers, line, _seam, vertex, OriginNotch, ParentEntity,
                ExtensionStyles, Order);
        }

        public override ContinuousEntity WithHeelExtension(double extensionLength)
        {
            var startDistance = Vertex.DistanceTo(Start);
            var endDistance = Vertex.DistanceTo(End);

            var line = Geometry.ExtendHeel(extensionLength);
            var vertex = new Point2d(startDistance < endDistance ? line.A : line.B);

            return new NotchPrimitive(Layer, SecondaryLayers, line, _seam, vertex, OriginNotch, ParentEntity,
                ExtensionStyles, Order);
        }

        public override ContinuousEntity WithExtensions(double heelExtension, double toeExtension)
        {
            // The heel is extended first. Each step recomputes the vertex from the line it
            // returns.
            return WithHeelExtension(heelExtension).WithToeExtension(toeExtension);
        }

        /// <summary>
        /// Left empty, so Start, End and Vertex stay as they are when Reverse is called.
        /// </summary>
        public override void Reverse()
        {
        }

        public NotchPrimitive WithTrimmedEnd(Point2d end)
        {
            var startDistance = Vertex.DistanceTo(Start);
            var endDistance = Vertex.DistanceTo(End);

            // Start stays the vertex if it was nearer; otherwise the new end becomes the vertex.
            var vertex = new Point2d(startDistance < endDistance ? Start : end);

            return new NotchPrimitive(Layer, SecondaryLayers, Start, end, vertex, OriginNotch, ParentEntity);
        }

        public override Entity Clone()
        {
            return new NotchPrimitive(Layer, SecondaryLayers, Start, End, Vertex, OriginNotch, ParentEntity);
        }

        public override bool Transform(ITransform2d tm)
        {
            // Vertex is moved by the same transform as the line, keeping it on the matching end.
            Vertex = tm.Transform(Vertex);
            return base.Transform(tm);
        }
    }
}
