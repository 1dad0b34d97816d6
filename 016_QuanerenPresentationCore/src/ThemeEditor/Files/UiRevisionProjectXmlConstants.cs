/*
 * Holds the element and attribute names of the UI revision project XML format. Each is created
 * once as a namespace-free XName, so the reader compares names without rebuilding them. Some names
 * serve several shapes of the format. Color is the child element of both solid brushes and
 * gradient stops. Theme and Name are read as attributes, while most other names are child
 * elements.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    public static class UiRevisionProjectXmlConstants
    {
        /// <summary>
        /// These cover the root, the per-theme Revisions group, each Revision with its Container,
        /// key and friendly name, and the wrappers around the old and new resource.
        /// </summary>
        public static readonly XName UiRevisionProject = XName.Get("UiRevisionProject");
        public static readonly XName Theme = XName.Get("Theme");
        public static readonly XName Revisions = XName.Get("Revisions");
        public static readonly XName Revision = XName.Get("Revision");
        public static readonly XName Container = XName.Get("Container");
        public static readonly XName ResourceKey = XName.Get("ResourceKey");
        public static readonly XName ResourceKeyFriendlyName = XName.Get("ResourceKeyFriendlyName");
        public static readonly XName OldResource = XName.Get("OldResource");
        public static readonly XName NewResource = XName.Get("NewResource");
        /// <summary>
        /// These are the resource element names the reader dispatches on to pick a builder. A new
        /// name here only takes effect once it is also mapped to a builder there.
        /// </summary>
        public static readonly XName SolidColorBrush = XName.Get("SolidColorBrush");
        public static readonly XName LinearGradientBrush = XName.Get("LinearGradientBrush");
        public static readonly XName RadialGradientBrush = XName.Get("RadialGradientBrush");
        public static readonly XName GradientStops = XName.Get("GradientStops");
        public static readonly XName GradientStop = XName.Get("GradientStop");
        public static readonly XName Offset = XName.Get("Offset");
        public static readonly XName Color = XName.Get("Color");
        /// <summary>
        /// X and Y are attributes on point elements such as StartPoint, EndPoint, GradientOrigin
        /// and Center.
        /// </summary>
        public static readonly XName X = XName.Get("X");
        public static readonly XName Y = XName.Get("Y");
        public static readonly XName StartPoint = XName.Get("StartPoint");
        public static readonly XName EndPoint = XName.Get("EndPoint");
        public static readonly XName GradientOrigin = XName.Get("GradientOrigin");
        public static readonly XName Center = XName.Get("Center");
        public static readonly XName RadiusX = XName.Get("RadiusX");
        public static readonly XName RadiusY = XName.Get("RadiusY");
        public static readonly XName MappingMode = XName.Get("MappingMode");
        public static readonly XName SpreadMethod = XName.Get("SpreadMethod");
        public static readonly XName ColorInterpolationMode = XName.Get("ColorInterpolationMode");
        public static readonly XName Thickness = XName.Get("Thickness");
        /// <summary>
        /// The Thickness sides and the corner names below are attributes on the Thickness or
        /// CornerRadius element itself, not child elements.
        /// </summary>
        public static readonly XName Left = XName.Get("Left");
        public static readonly XName Top = XName.Get("Top");
        public static readonly XName Right = XName.Get("Right");
        public static readonly XName Bottom = XName.Get("Bottom");
        public static readonly XName CornerRadius = XName.Get("CornerRadius");
        public static readonly XName TopLeft = XName.Get("TopLeft");
        public static readonly XName TopRight = XName.Get("TopRight");
        public static readonly XName BottomRight = XName.Get("BottomRight");
        public static readonly XName BottomLeft = XName.Get("BottomLeft");

        /// <summary>
        /// In the preset section, Brushes and ColorSwatches each carry a Theme attribute and
        /// contain Preset elements identified by a Name attribute.
        /// </summary>
        public static readonly XName Presets = XName.Get("Presets");
        public static readonly XName Preset = XName.Get("Preset");
        public static readonly XName Name = XName.Get("Name");
        public static readonly XName Brushes = XName.Get("Brushes");
        public static readonly XName ColorSwatches = XName.Get("ColorSwatches");
    }
}
