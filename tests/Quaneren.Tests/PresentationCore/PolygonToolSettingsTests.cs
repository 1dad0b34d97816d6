using System.Reflection;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Polygon;
using Xunit;

namespace Quaneren.Tests.PresentationCore
{
    public class PolygonToolSettingsTests
    {
        /// <summary>
        /// Saved by the tool's xml builder and read back element by element as AtomicReader.BuildObject
        /// does (Mono cannot reflect the WPF-typed methods its deserialized-callback search visits).
        /// </summary>
        [Fact]
        public void LengthModeUpdateTurnedOffIsLoadedBack()
        {
            var element = ToolSettingsXmlBuilder.BuildElement("Polygon", new ToolSettings { LengthModeUpdate = false }, 1);

            var loaded = new ToolSettings();
            foreach (var field in typeof(ToolSettings).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy))
            {
                if (field.GetValue(null) is AtomicElement atomicElement)
                {
                    atomicElement.SetValue(element, loaded, 1, new AtomicErrorRecord());
                }
            }

            Assert.False(loaded.LengthModeUpdate);
        }
    }
}
