/*
 * Arc fillet replacement names: Radius and UseMeasuredRadius, each with an Update partner. All are
 * created by XName.Get from bare local names with no namespace.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Fillet
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Radius = XName.Get("Radius");
            public static readonly XName RadiusUpdate = XName.Get("RadiusUpdate");
            public static readonly XName UseMeasuredRadius = XName.Get("UseMeasuredRadius");
            public static readonly XName UseMeasuredRadiusUpdate = XName.Get("UseMeasuredRadiusUpdate");
        }
    }
}
