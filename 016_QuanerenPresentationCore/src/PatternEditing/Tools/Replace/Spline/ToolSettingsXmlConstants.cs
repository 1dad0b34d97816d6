/*
 * Spline replacement names MaximumTolerance and MaximumToleranceUpdate, bare local names with no
 * XML namespace.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Spline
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
