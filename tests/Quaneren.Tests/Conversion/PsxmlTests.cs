using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Quaneren.Conversion.Psxml;
using Quaneren.Core.Geometry;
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

        /// <summary>
        /// A vector array whose coordinates are given one per scalar child, as the reader's
        /// documented example has them.
        /// </summary>
        [Fact]
        public void VectorArrayOfScalarChildrenGivesItsPoints()
        {
            var document = new XmlDocument();
            document.LoadXml("<p:line xmlns:p=\"http://quaneren.biz/psxml\"><p:va><p:s d=\"1\"/><p:s d=\"2\"/><p:s d=\"3\"/><p:s d=\"4\"/></p:va></p:line>");
            var names = new XmlNamespaceManager(document.NameTable);
            names.AddNamespace("p", "http://quaneren.biz/psxml");
            var points = new List<Point2d>();

            new PsxmlVectorReader(new DomReader(names, null)).GetChildren(document.DocumentElement, points);

            Assert.Equal(new[] { "1,2", "3,4" }, points.Select(p => p.X + "," + p.Y));
        }
    }
}
