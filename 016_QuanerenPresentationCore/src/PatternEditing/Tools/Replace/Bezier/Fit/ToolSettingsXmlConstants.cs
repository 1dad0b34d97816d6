/*
 * Bezier fit replacement names: MaximumTolerance and its Update partner, equal in value to the
 * spline replacement constants.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier.Fit
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName MaximumTolerance = XName.Get("MaximumTolerance");
            public static readonly XName MaximumToleranceUpdate = XName.Get("MaximumToleranceUpdate");
        }
    }
}
