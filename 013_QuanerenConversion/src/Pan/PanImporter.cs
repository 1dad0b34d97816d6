using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Quaneren.Conversion.Cmd;
using Quaneren.Core;
using Quaneren.Core.Nesting.MaterialLibrary;

namespace Quaneren.Conversion.Pan
{
    /// <summary>
    /// Imports a PAN file: its panels are an Eastman command stream, read as a CMD file, and the
    /// XML file chosen with it names the document and the materials. The document name is the
    /// "name" attribute of the XML root (or, without one, of its first element carrying it); each
    /// "material" element gives a material by its "name" attribute, with an optional "#RRGGBB"
    /// "color" attribute. The layers come from the command stream, so importLayers is not needed.
    /// </summary>
    public class PanImporter
    {
        private readonly XmlDocument _xmlDocument;

        public PanImporter(ImportLayers importLayers, XmlDocument xmlDocument)
        {
            _xmlDocument = xmlDocument;
            MaterialNames = new List<string>();
            MaterialColors = new Dictionary<string, HSLColor>();
        }

        public string DocumentName { get; private set; }

        /// <summary>
        /// The materials of the XML file in document order, each name once.
        /// </summary>
        public List<string> MaterialNames { get; }

        public Dictionary<string, HSLColor> MaterialColors { get; }

        /// <summary>
        /// Reads the XML file, then the panels of the PAN stream. A stream that is not in the
        /// command format gives a PanFileReadError.
        /// </summary>
        public List<Pattern> BuildPatterns(Stream stream, string fileName, MaterialGroup rootGroup)
        {
            ReadXml();

            try
            {
                return new CmdImporter().BuildPatterns(stream, fileName, new CmdImportOptions());
            }
            catch (Exception e) when (e is IOException || e is FormatException || e is ArgumentException)
            {
                throw new ImportException(string.Format(Properties.Resources.PanFileReadError, Environment.NewLine, e.Message));
            }
        }

        private void ReadXml()
        {
            MaterialNames.Clear();
            MaterialColors.Clear();
            var root = _xmlDocument.DocumentElement;
            if (root == null)
            {
                DocumentName = string.Empty;
                return;
            }

            var named = root.HasAttribute("name")
                ? root
                : root.SelectNodes("//*[@name]")?.Cast<XmlElement>().FirstOrDefault(e => !IsMaterial(e));
            DocumentName = named?.GetAttribute("name") ?? string.Empty;

            foreach (var material in root.SelectNodes("//*")?.Cast<XmlElement>().Where(IsMaterial) ?? Enumerable.Empty<XmlElement>())
            {
                var name = material.GetAttribute("name").Trim();
                if (string.IsNullOrEmpty(name) || MaterialNames.Contains(name))
                {
                    continue;
                }

                MaterialNames.Add(name);
                var color = material.GetAttribute("color").Trim();
                if (color.Length > 0)
                {
                    MaterialColors[name] = HSLColor.FromWebColor(color);
                }
            }
        }

        private static bool IsMaterial(XmlElement element)
        {
            return string.Equals(element.LocalName, "material", StringComparison.OrdinalIgnoreCase);
        }
    }
}
