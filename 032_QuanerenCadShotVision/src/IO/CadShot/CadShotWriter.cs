/*
 * Writes two zip-based outputs. WriteCadShotImageFile packs the deskewed image together with its
 * pixels-per-inch value. WriteCadShotFile first writes an adjusted copy of the center XML, in
 * which each pattern's entry is moved by how far that pattern has shifted. It then packs that
 * copy, a preview, the deskewed image, and one psxml export per pattern regenerated in the engine
 * folder. Patterns are matched to their original slot through patternIndexMap, keyed by
 * PersistentId.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.IO.Compression;
using System.Xml;
using Quaneren.CadShotVision.Composition;
using Quaneren.Conversion;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.CadShotVision.IO.CadShot
{
    static class CadShotWriter
    {
        /// <summary>
        /// FileMode.Create overwrites any existing target file. WriteLine(double) formats ppi with
        /// the writer's culture, which is the current culture by default.
        /// </summary>
        internal static void WriteCadShotImageFile(string fileName, double ppi)
        {
            using (var fileStream = new FileStream(fileName, FileMode.Create))
            {
                using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Create))
                {
                    archive.CreateEntryFromFile(ApplicationContainer.OutputImagePath, "deskewed.jpg");

                    var textEntry = archive.CreateEntry("ppi.txt");
                    using (var writer = new StreamWriter(textEntry.Open()))
                    {
                        writer.WriteLine(ppi);
                    }
                }
            }
        }

        internal static void WriteCadShotFile(string fileName, IReadOnlyList<Pattern> patterns, IReadOnlyDictionary<Guid, OriginalPatternInfo> patternIndexMap)
        {
            // Must run before the archive is built, because center.xml is copied from the temp
            // file that this call writes.
            WriteTempCenterFile(patterns, patternIndexMap);
            using (var fileStream = new FileStream(fileName, FileMode.Create))
            {
                using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Create))
                {
                    archive.CreateEntryFromFile(ApplicationContainer.TempCenterFilePath, "center.xml");
                    archive.CreateEntryFromFile(ApplicationContainer.CadShotPreviewPath, "preview.png");
                    archive.CreateEntryFromFile(ApplicationContainer.OutputImagePath, "deskewed.jpg");

                    // Clears every psxml file from the engine folder first, so it holds only this
                    // save's exports. ToList takes a snapshot of the listing before any file is
                    // deleted.
                    foreach (var filePath in Directory.EnumerateFiles(ApplicationContainer.EnginePath, "*.psxml").ToList())
                    {
                        FileUtilities.DeleteFile(filePath);
                    }

                    foreach (var pattern in patterns)
                    {
                        // Entry names are 1-based, taken from the pattern's original index; for
                        // example, index 0 gives pattern_1.psxml.
                        var entryName = $"pattern_{patternIndexMap[pattern.PersistentId].Index + 1}.psxml";
                        var engineFileName = Path.Combine(ApplicationContainer.EnginePath, entryName);

                        // Each pattern is exported alone in its own project to the engine folder,
                        // and that file is then copied into the archive.
                        var presentationProject = MakeNewPresentationProject(pattern);
                        Exporter.ExportPsxml(engineFileName, presentationProject);

                        archive.CreateEntryFromFile(engineFileName, Path.GetFileName(entryName));
                    }
                }
            }
        }

        /// <summary>
        /// For each pattern, edits the x and y elements at the pattern's original index by adding
        /// the shift between its current center and its stored original center. For example, a
        /// stored x of 10, an original center X of 5 and a current X of 7 give a new x of 12.
        /// Missing or unparsable nodes are left unchanged. The source center file is only read; the
        /// result goes to the temp path.
        /// </summary>
        static void WriteTempCenterFile(IEnumerable<Pattern> patterns, IReadOnlyDictionary<Guid, OriginalPatternInfo> patternIndexMap)
        {
            // FileMode.Open requires the center file to exist already.
            using (var centerFileStream = new FileStream(ApplicationContainer.CenterFilePath, FileMode.Open))
            {
                var centerData = new XmlDocument();
                centerData.Load(centerFileStream);
                foreach (var pattern in patterns)
                {
                    var xNode = centerData.GetElementsByTagName("x").Item(patternIndexMap[pattern.PersistentId].Index);
                    // Parsing uses the invariant culture and allows thousands separators. The new
                    // values are written back in the invariant culture.
                    if (xNode != null && double.TryParse(xNode.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var cadXConversion))
                    {
                        var yNode = centerData.GetElementsByTagName("y").Item(patternIndexMap[pattern.PersistentId].Index);
                        if (yNode != null && double.TryParse(yNode.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var cadYConversion))
                        {
                            var convertedPatternCenter = pattern.GetCenter();

                            xNode.InnerText = (cadXConversion + convertedPatternCenter.X - patternIndexMap[pattern.PersistentId].Center.X).ToString(CultureInfo.InvariantCulture);
                            yNode.InnerText = (cadYConversion + convertedPatternCenter.Y - patternIndexMap[pattern.PersistentId].Center.Y).ToString(CultureInfo.InvariantCulture);
                        }
                    }
                }

                using (var tempCenterFileStream = new FileStream(ApplicationContainer.TempCenterFilePath, FileMode.Create))
                {
                    centerData.Save(tempCenterFileStream);
                }
            }
        }

        /// <summary>
        /// Wraps one pattern in a minimal project. The project holds the default material template,
        /// a roll instance built from it with the fixed value 140 and no flaws, and a single nest
        /// on that roll with no copies.
        /// </summary>
        static PresentationProject MakeNewPresentationProject(Pattern pattern)
        {
            var materialTemplate = Core.Nesting.MaterialLibrary.Library.GetDefaultMaterialTemplate();
            var materialInstance = new RollInstance(materialTemplate, new PositiveDouble(140), new List<Core.Nesting.Pattern.Flaw>());
            var simplePattern = pattern;
            var presentationProject = new PresentationProject(new List<Pattern> {simplePattern}, new MaterialCollection(new MaterialTemplateCollection { materialTemplate }, new MaterialInstanceCollection { materialInstance }),
                new List<Nest>{new Nest(materialInstance, new List<Core.Nesting.Pattern.Copy>())},
                Project.DefaultToolReferenceMap, Project.SavedState.NotPersisted);

            return presentationProject;
        }
    }
}
