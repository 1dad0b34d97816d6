/*
 * Loads the default plot font XML from the core assembly's resources and checks that every capital
 * letter and digit has stroke entities, while space has none.
 */
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class PlotFontTests
    {
        [Fact]
        public void DefaultFontResourceHoldsStrokesForLettersAndDigits()
        {
            var manager = new ResourceManager("Quaneren.Core.Entities.Text.Resources", typeof(Quaneren.Core.Entities.Text.Font).Assembly);

            var bytes = (byte[])manager.GetObject("DefaultFont");
            var font = XDocument.Load(new System.IO.MemoryStream(bytes));
            XNamespace fonts = "http://quaneren.com/xml/fonts";
            // Each Character element stores its code as an integer child element. The dictionary
            // maps that character to the number of children under its Entities element.
            var characters = font.Root.Element(fonts + "Characters").Elements(fonts + "Character")
                .ToDictionary(c => (char)(int)c.Element(fonts + "Character"), c => c.Element(fonts + "Entities").Elements().Count());

            foreach (var c in "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789")
            {
                Assert.True(characters.ContainsKey(c), "missing " + c);
                Assert.True(characters[c] > 0, "no strokes for " + c);
            }
            Assert.Equal(0, characters[' ']);
            // The Core3DefaultFont resource must hold exactly the same bytes as DefaultFont.
            Assert.Equal(bytes, (byte[])manager.GetObject("Core3DefaultFont"));
        }
    }
}
