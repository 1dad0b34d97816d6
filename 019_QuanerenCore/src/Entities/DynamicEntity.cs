using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Notches;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Base for attachments carried by path pieces. KnownType points at GetDerivedTypes so the data
    /// contract serializer can accept any subclass.
    /// </summary>
    [Serializable, DataContract(Namespace = "http://quaneren.com/xml/entities"), KnownType("GetDerivedTypes"), Obfuscation(Exclude=true)]
    public abstract class DynamicEntity
    {
        /// <summary>
        /// This determines if the entity should be used as part of a perimeter path
        /// </summary>
        public abstract bool IsPathEligible(PerimeterPathOptions perimeterPathOptions);
        /// <summary>
        /// This returns the object scaled by the given factor, used whenever the parent entity is scaled
        /// </summary>
        public abstract DynamicEntity Scale(double scaleFactor);

        /// <summary>
        /// Only assemblies already loaded whose name contains "Quaneren" are searched, so
        /// subclasses in assemblies not yet loaded will not be found.
        /// </summary>
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            var type = typeof(DynamicEntity);
            var loadedAssemblies =
                AppDomain.CurrentDomain.GetAssemblies().Where(r => r.GetName().Name.Contains("Quaneren")).ToList();

            return from assemblyLoaded in loadedAssemblies
                   from typeFound in assemblyLoaded.GetTypes()
                   where type.IsAssignableFrom(typeFound) && typeFound != type
                   select typeFound;
        }


    }


    


    
}
