using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Nesting.Pattern
{
    /// <summary>
    /// Base class for zones of sheet material that parts must avoid. Subclasses found by
    /// GetDerivedTypes are registered as known types for data-contract serialization.
    /// </summary>
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    [KnownType("GetDerivedTypes")]
    [ObfuscationAttribute(Exclude = true)]
    [Serializable]
    public abstract class Flaw : IPerimeterProvider
    {
        public abstract PerimeterType PerimeterType { get; }
        public abstract PerimeterOptions PerimeterOptions { get; }

        /// <summary>
        /// Gets the poly of the outer boundary of the flaw.
        /// </summary>
        public abstract Poly2d GetNestingPerimeter();

        /// <summary>
        /// Gets the nesting perimeter.
        /// </summary>
        public abstract PerimeterResult GetPerimeterResult();

        /// <summary>
        /// Gets the types of classes that derive from this class.
        /// </summary>
        /// <remarks>
        /// All known derived types regardless of the leaf node status.  For example, Person derives from the
        /// base type Entity, and ArmoredPerson derive from Person.  The standard C# behaviour of System.Type.GetTypes
        /// returns entity, person and armoredperson.
        /// </remarks>
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            //http://stackoverflow.com/questions/8645287/getting-all-types-that-derive-from-a-certain-base-type
            var t = typeof(Flaw);

            // Same scan as Constraint.GetDerivedTypes. A flaw subclass outside a loaded assembly
            // whose name contains "Quaneren" cannot be read from a serialized nest.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(r => r.GetName().Name.Contains("Quaneren"))
                .ToList()
                .SelectMany(s => s.GetTypes())
                .Where(p => t.IsAssignableFrom(p) && (p != t));
        }
    }
}
