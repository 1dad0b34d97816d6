/*
 * Geometry is an abstract, serializable base whose subclasses report rectangular bounds and may
 * build an entity from layers, a seam and dynamic entities. The data contract serializer finds the
 * concrete subclasses at run time through the KnownType hook, which names GetDerivedTypes.
 * GeometryInvalidateEventArgs carries a curve, a cause and an integer range, and its constructors
 * chain so each one fills in the values the shorter ones leave out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Quaneren.Core.Entities;

namespace Quaneren.Core.Geometry
{
    /// <summary>
    /// The serializer calls the static method named here by its string, so renaming GetDerivedTypes
    /// breaks serialization of subclasses.
    /// </summary>
    [KnownType("GetDerivedTypes")]
    [DataContract(Namespace = "http://schemas.example/xml/geometry")]
    [Serializable]
    [Obfuscation(Exclude = true)]
    public abstract class Geometry
    {

        /// <summary>
        /// The scan runs on every call.
        /// </summary>
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            Type t = typeof(Geometry);

            // Only loaded assemblies whose name contains "Quaneren" are scanned, so a Geometry
            // subclass in an assembly not yet loaded, or named otherwise, is not offered as a
            // known type to the serializer. The result excludes Geometry itself.
            return AppDomain.CurrentDomain.GetAssemblies().Where(r => r.GetName().Name.Contains("Quaneren")).ToList().SelectMany(s => s.GetTypes()).Where(p => t.IsAssignableFrom(p) && p != t);
        }

        public abstract RectangularBounds GetBounds();

        /// <summary>
        /// This default always throws, so only subclasses that override it can produce an entity.
        /// </summary>
        public virtual Entity GetEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Seam seam, ReadOnlyCollection<DynamicEntity> dynamicEntities)
        {
            throw new InvalidOperationException(@"GetEntity isn't valid for this type of geometry");
        }

    }

    public class GeometryInvalidateEventArgs : EventArgs
    {
        private GeometryInvalidateCause m_cause;
        private Curve2d m_c;
        /// <summary>
        /// The range stays Open(0, 0) unless the three-argument or copy constructor sets it.
        /// </summary>
        private Interval<int> m_range = Interval<int>.Open(0, 0);

        public GeometryInvalidateEventArgs(Curve2d c)
        {
            // Cause defaults to Full; the longer constructors chain here and then overwrite it.
            Cause = GeometryInvalidateCause.Full;
            C = c;
        }

        public GeometryInvalidateEventArgs(Curve2d c, GeometryInvalidateCause cause) : this(c)
        {
            Cause = cause;
        }

        public GeometryInvalidateEventArgs(Curve2d c, GeometryInvalidateCause cause, Interval<int> range) : this(c, cause)
        {
            m_range = range;
        }

        /// <summary>
        /// Takes C, Cause and RangeChanged from args, so args must not be null.
        /// </summary>
        public GeometryInvalidateEventArgs(GeometryInvalidateEventArgs args)
        {
            C = args.C;
            Cause = args.Cause;
            m_range = args.RangeChanged;
        }

        public GeometryInvalidateCause Cause
        {
            get { return m_cause; }
            set { m_cause = value; }
        }

        public Curve2d C
        {
            get { return m_c; }
            set { m_c = value; }
        }

        public Interval<int> RangeChanged
        {
            get { return m_range; }
            set { m_range = value;}
        }
    }

}
