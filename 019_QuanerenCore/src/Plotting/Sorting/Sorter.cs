using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting.Sorting.Sorters;
using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    [KnownType("GetDerivedTypes")]
    public abstract class Sorter
    {
        /// <summary>
        /// Orders the figures of one pass into entities, beginning from the given start point and
        /// using the tool map.
        /// </summary>
        public abstract TablePass<Entity> Sort(TablePass<Figure> passComponent, Point2d startPoint, ToolMap toolMap);

        /// <summary>
        /// Supplies the known subtypes for data-contract serialization by scanning every loaded
        /// assembly whose name contains "Quaneren". A subtype in an assembly that is not yet loaded
        /// is not found.
        /// </summary>
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            Type type = typeof(Sorter);
            return AppDomain.CurrentDomain.GetAssemblies().Where(r => r.GetName().Name.Contains("Quaneren")).ToList()
                .SelectMany(s => s.GetTypes()).Where(p => type.IsAssignableFrom(p) && p != type);
        }
    }
}
