using System;
using System.Xml;
using Quaneren.Conversion.Psxml;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Notches;
using Xunit;

namespace Quaneren.Tests.Conversion
{
    /// <summary>
    /// The PSXML reader's notch and anchor attributes, as the writer (ProjectToPsxmlEntities) puts
    /// them: a notch style as the first letter of its name, an anchor type as "0" to "2".
    /// </summary>
    public class PsxmlTests
    {
        [Fact]
        public void NotchStylesAndAnchorTypesReadBackAsWritten()
        {
            var document = new XmlDocument();
            var reader = new DomReader(new XmlNamespaceManager(document.NameTable), null);
            var element = document.CreateElement("notch");

            foreach (Style style in Enum.GetValues(typeof(Style)))
            {
                element.SetAttribute("style", style.ToString().ToLower()[0].ToString());
                Assert.Equal(style, reader.GetNotchStyleAttribute(element, "style", Style.V == style ? Style.T : Style.V));
            }

            element.SetAttribute("placement", "2");
            Assert.Equal(Placement.End, reader.GetNotchPlacementAttribute(element, "placement", Placement.Start));
            element.SetAttribute("style", "1");
            Assert.Equal(AnchorEntityType.Circle, reader.GetAnchorEntityType(element, "style", AnchorEntityType.Line));
        }
    }
}
