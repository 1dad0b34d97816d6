/*
 * Defines the abstract serializable base for channel descriptions, each of which builds a live
 * ActiveChannel through CreateChannel. GetDerivedTypes feeds the KnownType attribute, so the data
 * contract serializer can accept any subclass that reflection finds in the matching loaded
 * assemblies when the contract is built.
 */
namespace Quaneren.Plotting.Info
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Reflection;
    using System.Linq;
    using System;

    using Quaneren.Plotting.Channels;


    /// <summary>
    /// Subclasses are found the same way as in Plotter.GetDerivedTypes: only loaded assemblies
    /// whose name contains "Quaneren" are searched.
    /// </summary>
    [KnownType("GetDerivedTypes")]
    [DataContract(Name = "Channel", Namespace = "http://quaneren.com/xml/plotting")]
    [Obfuscation(Exclude = true)]
    public abstract class ChannelInfo
    {
        public abstract ActiveChannel CreateChannel();

        internal static IEnumerable<Type> GetDerivedTypes()
        {
            var iType = typeof(ChannelInfo);
            // Abstract subclasses are returned too, since only the base type itself is filtered
            // out.
            return AppDomain.CurrentDomain.GetAssemblies()
                            .Where(r => r.GetName().Name.Contains("Quaneren"))
                            .ToList()
                            .SelectMany(s => s.GetTypes()).Where(p => iType.IsAssignableFrom(p) && p != iType);
        }

        protected ChannelInfo() { }

        public override string ToString()
        {
            return "";
        }
    }
}
