/*
 * Checks that PlotOptions read through DataContractSerializer from XML that lacks a CutoffGap
 * element take PlotOptions.DefaultCutoffGap, not the 0.5 that was written.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Quaneren.Core.Plotting;
using Xunit;

namespace Quaneren.Tests.Plotting
{
    public class PlotOptionsTests
    {
        [Fact]
        public void StoredPlotOptionsWithoutCutoffGapReadTheDefaultGap()
        {
            var serializer = new DataContractSerializer(typeof(PlotOptions));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, new PlotOptions(cutoffGap: 0.5));
            stream.Position = 0;
            XDocument document = XDocument.Load(stream);
            // The element is matched by local name because DataContractSerializer writes members
            // in the contract's namespace.
            document.Root.Elements().Single(e => e.Name.LocalName == "CutoffGap").Remove();

            var read = (PlotOptions)serializer.ReadObject(document.CreateReader());

            Assert.Equal(PlotOptions.DefaultCutoffGap, read.CutoffGap);
        }
    }
}
