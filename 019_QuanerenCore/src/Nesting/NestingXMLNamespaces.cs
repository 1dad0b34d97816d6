namespace Quaneren.Core.Nesting
{
    /// <summary>
    /// XML namespaces of the nesting data contracts.
    /// </summary>
    public static class NestingXMLNamespaces
    {
        /// <summary>
        /// The material library file and its groups.
        /// </summary>
        public const string MATERIAL_LIBRARY = "http://quaneren.com/xml/nesting/MaterialLibrary";

        /// <summary>
        /// Material templates, instances and nests.
        /// </summary>
        public const string MATERIAL_TEMPLATE = "http://quaneren.com/xml/nesting";
    }
}
