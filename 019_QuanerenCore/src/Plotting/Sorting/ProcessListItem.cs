/*
 * Abstract root of every entry a process list can hold. Its data contract is serialized by
 * reference, so one item met in several places is read back as one object. GetDerivedTypes gives
 * the serializer every subclass found in loaded "Quaneren" assemblies.
 */
using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
    [Obfuscation(Exclude = true)]
    [DataContract(IsReference = true, Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    [KnownType("GetDerivedTypes")]
    public abstract class ProcessListItem
    {
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            Type type = typeof(ProcessListItem);
            return AppDomain.CurrentDomain.GetAssemblies().Where(r => r.GetName().Name.Contains("Quaneren")).ToList()
                .SelectMany(s => s.GetTypes()).Where(p => type.IsAssignableFrom(p) && p != type);
        }
    }
}
