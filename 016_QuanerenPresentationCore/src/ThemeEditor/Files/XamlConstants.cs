/*
 * Holds the LINQ to XML namespace and name values used to find and build XAML resource elements.
 * These cover solid, linear and radial brushes, gradient stops, Thickness and CornerRadius, along
 * with their attributes.
 */
namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    using System.Xml.Linq;

    /// <summary>The xaml constants.</summary>
    public static class XamlConstants
    {
        /// <summary>
        /// This is the reserved namespace that LINQ to XML gives to xmlns declaration attributes,
        /// so a name built from it matches a declaration such as xmlns:x.
        /// </summary>
        public static readonly XNamespace DefaultXmlNamespace = "http://www.w3.org/2000/xmlns/";

        public static readonly XNamespace DefaultXamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        public static readonly XNamespace DefaultFrameworkNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// Key is in the XAML language namespace, so it matches the x:Key attribute and not an
        /// unprefixed Key.
        /// </summary>
        public static readonly XName Key = XName.Get("Key", DefaultXamlNamespace.NamespaceName);

        /// <summary>
        /// Element names are qualified with the WPF presentation namespace, the usual default
        /// namespace of a resource dictionary, so they match unprefixed elements such as
        /// SolidColorBrush.
        /// </summary>
        public static readonly XName SolidColorBrush = XName.Get("SolidColorBrush", DefaultFrameworkNamespace.NamespaceName);
        public static readonly XName LinearGradientBrush = XName.Get("LinearGradientBrush", DefaultFrameworkNamespace.NamespaceName);
        public static readonly XName RadialGradientBrush = XName.Get("RadialGradientBrush", DefaultFrameworkNamespace.NamespaceName);

        public static readonly XName Thickness = XName.Get("Thickness", DefaultFrameworkNamespace.NamespaceName);
        public static readonly XName CornerRadius = XName.Get("CornerRadius", DefaultFrameworkNamespace.NamespaceName);

        /// <summary>
        /// These attribute names come from plain strings and so have no namespace. In XML an
        /// unprefixed attribute does not take on its element's default namespace.
        /// </summary>
        public static readonly XName MappingMode = "MappingMode";
        public static readonly XName SpreadMethod = "SpreadMethod";
        public static readonly XName ColorInterpolationMode = "ColorInterpolationMode";

        public static readonly XName StartPoint = "StartPoint";
        public static readonly XName EndPoint = "EndPoint";

        public static readonly XName GradientOrigin = "GradientOrigin";
        public static readonly XName Center = "Center";
        public static readonly XName RadiusX = "RadiusX";
        public static readonly XName RadiusY = "RadiusY";

        public static readonly XName GradientStop = XName.Get("GradientStop", DefaultFrameworkNamespace.NamespaceName);

        public static readonly XName Color = "Color";
        public static readonly XName Offset = "Offset";

        public static readonly XName Top = "Top";
        public static readonly XName Left = "Left";
        public static readonly XName Right = "Right";
        public static readonly XName Bottom = "Bottom";

        public static readonly XName TopLeft = "TopLeft";
        public static readonly XName TopRight = "TopRight";
        public static readonly XName BottomRight = "BottomRight";
        public static readonly XName BottomLeft = "BottomLeft";
    }
}
