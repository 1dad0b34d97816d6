using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Nesting.Pattern
{
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    [KnownType("GetDerivedTypes")]
    [ObfuscationAttribute(Exclude = true)]
    [Serializable]
    public abstract class Constraint
    {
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
            var t = typeof(Constraint);
            // Only loaded assemblies whose name contains "Quaneren" are scanned, so a subclass in
            // an assembly that is not yet loaded is not a known type and will not deserialize.
            // ToList takes a snapshot of the assembly list before GetTypes runs.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(r => r.GetName().Name.Contains("Quaneren"))
                .ToList()
                .SelectMany(s => s.GetTypes())
                .Where(p => t.IsAssignableFrom(p) && (p != t));
        }
    }
}
