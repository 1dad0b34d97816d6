using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Nesting.Materials
{
    /// <summary>
    /// Describes the pattern of the material
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    [KnownType("GetDerivedTypes")]
    public abstract class MaterialPattern
    {
        public abstract MaterialPattern Clone();


        /// <summary>
        /// Gets the width of the pattern
        /// </summary>
        public abstract PositiveDouble Width { get; }

        /// <summary>
        /// Gets if the pattern is a generic horizontal stripe pattern.
        /// </summary>
        public abstract bool HasHorizontalStripePattern { get; }

        /// <summary>
        /// Returns the pattern with the given width.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <returns>The pattern with the new width.</returns>
        public abstract MaterialPattern WithWidth(double width);

        /// <summary>
        /// Lists the concrete pattern types in loaded assemblies whose name contains "Quaneren", so
        /// the serializer knows each subclass of a saved pattern.
        /// </summary>
        internal static Type[] GetDerivedTypes()
        {
            var types = typeof(MaterialPattern);
            var types2 = AppDomain.CurrentDomain.GetAssemblies()
                .Where(r => r.GetName().Name.Contains("Quaneren"));
            return types.GetDerivedTypes(types2).ToArray();
        }

        /// <summary>
        /// Used to create a string continaing all data relevant to the pattern
        /// </summary>
        public virtual string GetDelimitedDataString()
        {
            // The type name goes first, so two patterns of different kinds with equal widths still
            // give different strings.
            return "Pattern:" + this.GetType().Name + "\\t" +
                   string.Format("Width:{0}", Width);
        }
    }
}
