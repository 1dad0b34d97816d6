/*
 * Turns pattern files of several formats into a PresentationProject, with a few helpers that show
 * import option dialogs. Each public entry point hands the stream or file to a format-specific
 * reader and gets back patterns, or for PSXML and PAT a fuller model. Unnamed patterns are then
 * usually named after the file by GenerateDefaultPatternNames. The patterns go to
 * BuildProjectWithDefaults or BuildProjectWithNest, which make one roll instance of the requested
 * length per material template and an empty nest for each. BuildFromPan also sets the shared
 * static PanDocumentName, and the dialog and message box calls rely on Application.Current.
 */
using Quaneren.Conversion.Abl;
using Quaneren.Conversion.Cmd;
using Quaneren.Conversion.Cmd.Dialog;
using Quaneren.Conversion.Dxf;
using Quaneren.Conversion.Dxf.Aama;
using Quaneren.Conversion.Gbr;
using Quaneren.Conversion.Ntv;
using Quaneren.Conversion.Pan;
using Quaneren.Conversion.Pat;
using Quaneren.Conversion.Pdf;
using Quaneren.Conversion.Properties;
using Quaneren.Conversion.PostScript;
using Quaneren.Conversion.Psxml;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using static Quaneren.Core.Project;
using Quaneren.Core.Slicer;
using Color = Quaneren.Core.HSLColor;
using Point = Quaneren.Core.Geometry.Point2d;
using Transform = Quaneren.Core.Geometry.Transform2d;
using System.Drawing.Drawing2D;

namespace Quaneren.Conversion
{
    /// <summary>
    /// Stateless apart from PanDocumentName, so every build call works only on its arguments and
    /// the readers it creates.
    /// </summary>
    public static class Importer
    {
        #region PSXML

        /// <summary>
        /// Material templates, nests and naming are left to PsxmlDom.BuildProject; none of the
        /// shared helpers below are used.
        /// </summary>
        public static PresentationProject ImportPsxml(FileStream stream, double materialLength, ImportLayers importLayers, 
            MaterialGroup rootGroup, MaterialTemplateSelector materialTemplateSelector = null)
        {
            var dom = new PsxmlDom(importLayers);
            dom.ReadXml(stream);
            return dom.BuildProject(materialLength, rootGroup, materialTemplateSelector);
        }

        /// <summary>
        /// Same body as the FileStream overload; a caller holding a FileStream binds to that more
        /// specific overload instead.
        /// </summary>
        public static PresentationProject ImportPsxml(Stream stream, double materialLength, ImportLayers importLayers,
            MaterialGroup rootGroup, MaterialTemplateSelector materialTemplateSelector = null)
        {
            var dom = new PsxmlDom(importLayers);
            dom.ReadXml(stream);
            return dom.BuildProject(materialLength, rootGroup, materialTemplateSelector);
        }

        #endregion

        #region NTV

        /// <summary>
        /// Patterns keep the names the NTV reader gave them. An empty result yields null rather
        /// than a project with no patterns.
        /// </summary>
        public static PresentationProject BuildFromNtv(string fileName, StreamReader stream, ImportLayers importLayers, double materialLength,
            IReadOnlyCollection<MaterialTemplate> materialTemplates)
        {
            var reader = new NtvImport();
            // The reader's sequence is copied into a list once, so Any() and the later build do
            // not enumerate it twice.
            var patterns = new List<Pattern>(reader.ImportNtv(fileName, stream, null));

            if (patterns.Any())
            {
                return BuildProjectWithDefaults(patterns, importLayers, materialLength, materialTemplates);
            }

            return null;
        }

        #endregion

        #region PAT

        /// <summary>
        /// The reader names patterns itself through the callback: a pattern's own name is kept,
        /// otherwise "file,index" is built from the name without extension.
        /// </summary>
        public static PresentationProject BuildFromPat(string fileName, Stream stream, ImportLayers importLayers, double materialLength, 
            IReadOnlyCollection<MaterialTemplate> materialTemplates)
        {
            var reader = new PATImporter(importLayers);
            var fileNameOnly = Path.GetFileNameWithoutExtension(fileName);
            reader.ProcessPatFile(stream, (p, i) => GenerateDefaultPatternName(p, fileNameOnly, i), materialLength);

            // The file supplied no materials, so the reader is seeded with the given templates, a
            // roll of materialLength and an empty default-named nest for each. The first nest
            // becomes current, and First() throws if materialTemplates is empty.
            if (!reader.MaterialTemplates.Any())
            {
                var instances = materialTemplates.Select(t => new RollInstance(t, new PositiveDouble(materialLength), new FlawCollection())).ToList();
                var nests = instances.Select(i => new Nest(i, new List<Copy>(), Resources.Default)).ToList();

                reader.MaterialTemplates.AddRange(materialTemplates);
                reader.MaterialInstances.AddRange(instances);
                foreach (var nest in nests)
                {
                    reader.Nests.Add(nest);
                }
                reader.CurrentNest = nests.First();
            }

            // When the file did define materials, the reader's own templates, instances, nests and
            // current nest are used unchanged.
            return new PresentationProject(reader.Patterns,
                new MaterialCollection(reader.MaterialTemplates, reader.MaterialInstances),
                reader.Nests,
                importLayers.ToolReferenceMap,
                SavedState.NotPersisted,
                reader.CurrentNest);
        }

        #endregion

        #region DXF

        /// <summary>
        /// Checks the entire file named <paramref name="fileName"/> to see if it's an AAMA file.
        /// It does this by seeing if it contains the term "UNITS:", and also looking for "AUTHOR:",
        /// as the presence of "UNITS:" alone might not be enough.
        /// </summary>
        public static bool IsAamaFile(string fileName)
        {
            // Any failure while opening or reading, such as a missing file or denied access, is
            // swallowed and reported as false.
            bool hasUnits = false;
            bool hasAuthor = false;
            try
            {
                using (var inputFile = File.OpenText(fileName))
                {
                    string testString;
                    while ((testString = inputFile.ReadLine()) != null)
                    {
                        if (!(string.IsNullOrEmpty(testString)))
                        {
                            if (!hasUnits && testString.IndexOf("UNITS:", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                hasUnits = true;
                            }

                            if (!hasAuthor && testString.IndexOf("AUTHOR:", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                hasAuthor = true;
                            }

                            // Both markers are matched case-insensitively and may sit on different
                            // lines in either order; reading stops as soon as both are seen.
                            if (hasUnits && hasAuthor) return true;
                        }
                    }
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// A null or empty pattern list yields null. Otherwise the option flag chooses between an
        /// empty default project and one whose first nest already holds a copy of every pattern.
        /// </summary>
        public static PresentationProject BuildFromDxf(string fileName, DxfLoadOptions options, 
            IReadOnlyCollection<DxfLayerToolReference> customLayerToolReferences, ImportLayers importLayers, 
            double materialLength, IReadOnlyCollection<MaterialTemplate> materialTemplates)
        {
            var patterns = Dxf.Dxf.DxfImport.BuildPatterns(fileName, options, customLayerToolReferences, importLayers);

            if (patterns == null || patterns.Count == 0)
            {
                return null;
            }

            // The bounds cover the presentation bounds of all patterns together, so
            // BuildProjectWithNest can shift them as one block.
            if (options.IsCreatingNestWithCopies)
            {
                var bounds = new RectangularBounds(patterns.Select(p => p.GetPresentationBounds()));
                return BuildProjectWithNest(GenerateDefaultPatternNames(patterns, fileName), bounds, importLayers,
                materialLength, Path.GetFileNameWithoutExtension(fileName), materialTemplates);
            }
            else 
            {
                return BuildProjectWithDefaults(GenerateDefaultPatternNames(patterns, fileName), importLayers, materialLength,
                     materialTemplates);
            }
        }

        /// <summary>
        /// Same flow as BuildFromDxf, but the AAMA reader takes no custom layer-to-tool mapping.
        /// </summary>
        public static PresentationProject BuildFromAama(string fileName, DxfLoadOptions options, ImportLayers importLayers, 
            double materialLength, IReadOnlyCollection<MaterialTemplate> materialTemplates)
        {
            var patterns = AamaImport.BuildPatterns(fileName, options, importLayers);
            if (patterns == null || patterns.Count == 0)
            {
                return null;
            }

            if (options.IsCreatingNestWithCopies)
            {
                var bounds = new RectangularBounds(patterns.Select(p => p.GetPresentationBounds()));
                return BuildProjectWithNest(GenerateDefaultPatternNames(patterns, fileName), bounds, importLayers,
                materialLength, Path.GetFileNameWithoutExtension(fileName), materialTemplates);
            }
            else 
            {
                return BuildProjectWithDefaults(GenerateDefaultPatternNames(patterns, fileName), importLayers, materialLength, materialTemplates);
            }
        }

        /// <summary>
        /// Used as the PAT reader's naming callback. For example, an unnamed pattern with file
        /// "Shirt" and iterator 3 becomes "Shirt,3", formatted with the invariant culture.
        /// </summary>
        private static string GenerateDefaultPatternName(Pattern pattern, string fileName, int iterator)
        {
            if (!string.IsNullOrWhiteSpace(pattern.Name))
            {
                return pattern.Name;
            }

            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", fileName, iterator);
        }

        /// <summary>
        /// Returns a new list in which named patterns are passed through and unnamed ones are
        /// replaced by p.With(name: ...). With several patterns the suffix is the 1-based position
        /// among all patterns, so "C:\a\Shirt.dxf" gives "Shirt,2" for an unnamed second pattern.
        /// With a single pattern it gives just "Shirt". Named patterns still use up their number,
        /// so suffixes can skip.
        /// </summary>
        private static IList<Pattern> GenerateDefaultPatternNames(List<Pattern> patterns, string fileName)
        {
            var nameOnly = Path.GetFileNameWithoutExtension(fileName);

            return patterns.Select((p, i) =>
            {
                if (!string.IsNullOrWhiteSpace(p.Name))
                {
                    return p;
                }

                return p.With(name: patterns.Count > 1
                    ? string.Format(CultureInfo.InvariantCulture, "{0},{1}", nameOnly, i + 1)
                    : nameOnly);
            }).ToList();
        }

        /// <summary>
        /// Shows the DXF options window modally, owned by the main window. The flag is true only
        /// when ShowDialog returns true; on cancel or close the returned options are null, so
        /// callers must check the flag first.
        /// </summary>
        public static (bool result, DxfLoadOptions optionsOut) ShowDxfLoadOptions(IEnumerable<string> fileNames, DxfLoadOptions options,
            ReadOnlyCollection<DxfLayerToolReference> customLayerToolReferences, ImportLayers importLayers, bool isImporting)
        {
            var context = new DxfLoadOptionsWindowContext(fileNames, options, customLayerToolReferences, importLayers,
                isImporting);
            var dialog = new DxfLoadOptionsWindow
            {
                DataContext = context,
                Owner = Application.Current.MainWindow
            };

            bool result = dialog.ShowDialog() == true;

            return (result, result ? context.GetNewOptions() : null);
        }

        #endregion

        #region CMD

        /// <summary>
        /// The caller's options object itself is set as the DataContext, not a copy. A null dialog
        /// result, as from closing without a choice, counts as false.
        /// </summary>
        public static bool ShowCmdImportOptionsDialog(CmdImportOptions options)
        {
            var dialog = new CmdImportOptionsWindow
            {
                DataContext = options,
                Owner = Application.Current.MainWindow
            };

            var dialogResult = dialog.ShowDialog();
            if (dialogResult == null) return false;

            return (bool)dialogResult;
        }

        #endregion

        #region ABL

        /// <summary>
        /// Returns null when the reader yields nothing; otherwise unnamed patterns are named after
        /// the file.
        /// </summary>
        public static PresentationProject BuildFromAbl(string fileName, Stream stream, ImportLayers importLayers, double materialLength,
            IReadOnlyCollection<MaterialTemplate> materialTemplates)
        {
            var importer = new AblImporter();
            var patterns = importer.BuildPatterns(stream);
            if (patterns == null || patterns.Count == 0) return null;

            return BuildProjectWithDefaults(GenerateDefaultPatternNames(patterns, fileName).ToList(), importLayers, materialLength, 
                materialTemplates);
        }

        #endregion

        #region GBR

        /// <summary>
        /// The Gerber reader's patterns go straight to default naming and the default project
        /// builder.
        /// </summary>
        public static PresentationProject BuildFromGerber(string fileName, FileStream stream, ImportLayers importLayers, 
            GerberOptions options, double materialLength, IReadOnlyCollection<MaterialTemplate> materialTemplates)
        {
            var importer = new GerberImporter(importLayers, options);

            return BuildProjectWithDefaults(GenerateDefaultPatternNames(importer.BuildPatterns(stream), fileName).ToList(), importLayers, materialLength, materialTemplates);
        }

        #endregion

        #region CMD

        /// <summary>
        /// The file name goes to CmdImporter rather than GenerateDefaultPatternNames, so pattern
        /// names come as that importer sets them.
        /// </summary>
        public static PresentationProject BuildFromCmd(string fileName, Stream stream, ImportLayers importLayers, CmdImportOptions options,
            double materialLength, IReadOnlyCollection<MaterialTemplate> materialTemplates)
        {
            var importer = new CmdImporter();
            return BuildProjectWithDefaults(importer.BuildPatterns(stream, fileName, options), importLayers, materialLength, materialTemplates);
        }

        #endregion

        #region PAN

        /// <summary>
        /// Static and shared by all callers. BuildFromPan overwrites it after patterns are read
        /// successfully, so it holds the name from the latest such import. Imports that return null
        /// earlier leave it unchanged.
        /// </summary>
        public static string PanDocumentName { get; private set; }

        /// <summary>
        /// The companion XML file must load before the PAN stream is parsed. Message boxes are
        /// raised through the dispatcher so they run on the UI thread even if this method is called
        /// from another thread.
        /// </summary>
        public static PresentationProject BuildFromPan(
            string fileName,
            string xmlFileName,
            Stream stream,
            ImportLayers importLayers,
            double materialLength,
            MaterialGroup rootMaterialGroup, 
            IReadOnlyCollection<MaterialTemplate> defaultMaterialTemplates)
        {
            var xmlDoc = new System.Xml.XmlDocument();
            try
            {
                xmlDoc.Load(xmlFileName);
            }
            catch
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    UniformMessageBox.ShowError(Resources.PanXmlReadError);
                }));
                return null;
            }

            var importer = new PanImporter(importLayers, xmlDoc);
            var patterns = importer.BuildPatterns(stream, fileName, rootMaterialGroup);
            // Warnings are shown, joined one per line, before the empty-result check, so they
            // appear even when null is returned.
            if (importer.Warnings.Count > 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    UniformMessageBox.ShowWarning(string.Join(Environment.NewLine, importer.Warnings));
                }));
            }
            if (patterns == null || patterns.Count == 0) return null;

            // remove illegal file name characters...
            var documentName = new string(importer.DocumentName.Select(c => (Path.GetInvalidFileNameChars().Contains(c) || Path.GetInvalidPathChars().Contains(c) || c == '\r' || c == '\n') ? '_' : c).ToArray()).Trim();
            // For example, " A:B " becomes " A_B " and then "A_B" after Trim. If nothing usable is
            // left, the original fileName path is used as the document name.
            if (string.IsNullOrWhiteSpace(documentName))
            {
                PanDocumentName = fileName;
            }
            else
            {
                // Keeps the source folder and extension, so "C:\jobs\in.pan" with document name
                // "A_B" gives "C:\jobs\A_B.pan". Path.GetDirectoryName can return null, for
                // example for a root path, which is why empty is substituted.
                var directory = Path.GetDirectoryName(fileName);
                if (directory == null) directory = string.Empty;
                var extension = Path.GetExtension(fileName);
                PanDocumentName = Path.Combine(directory, documentName) + extension;
            }

            // Files that name no materials get the same default project as the other formats.
            if (importer.MaterialNames.Count == 0) return BuildProjectWithDefaults(patterns, importLayers, materialLength, defaultMaterialTemplates);

            // The library default is cast to RollTemplate and serves as the base for any material
            // the library lacks.
            var defaultMaterials = (RollTemplate)Library.GetDefaultMaterialTemplate();
            var allMaterials = new List<MaterialTemplate>();
            var instances = new List<MaterialInstance>();
            var nests = new List<Nest>();
            // Library materials are matched by exact, case-sensitive MaterialId equality with each
            // name from the file.
            var libMaterials = new HashSet<MaterialTemplate>(rootMaterialGroup.GetAllMaterials());
            foreach (var materialName in importer.MaterialNames)
            {
                // First see if our pattern file has the material name we need in our library...
                var material = libMaterials.FirstOrDefault(m => m.MaterialId == materialName);
                if (material == null)
                {
                    // An unknown material becomes a copy of the default roll with that name as
                    // both id and display name, and it takes the file's color when one was given.
                    material = defaultMaterials.WithMaterialId(materialName).WithName(materialName);
                    if (importer.MaterialColors.TryGetValue(materialName, out var color)) material = material.WithColor(color);
                }

                allMaterials.Add(material);
                var instance = new RollInstance(material, new PositiveDouble(materialLength), new FlawCollection());
                instances.Add(instance);
                // Each material name gets its own roll instance and nest, and the nest is named
                // after the material. A repeated name would produce a second material, instance
                // and nest.
                var nest = new Nest(instance, new List<Copy>(), materialName);
                nests.Add(nest);
            }

            // MaterialNames is non-empty on this path, so First() has a nest to return.
            return new PresentationProject(patterns,
                new MaterialCollection(allMaterials, instances),
                nests,
                importLayers.ToolReferenceMap,
                SavedState.NotPersisted,
                nests.First());
        }

        #endregion

        #region PDF

        /// <summary>
        /// The PDF importer also receives appDataDir. Pattern names are kept as the importer gives
        /// them, and an empty result yields null.
        /// </summary>
        public static PresentationProject BuildFromPdf(string fileName, PdfImportOptions options, 
            Stream stream, ImportLayers importLayers, 
            double materialLength, string appDataDir, IReadOnlyCollection<MaterialTemplate> materialTemplates)
        {
            var importer = new PdfImporter(fileName, importLayers, options, appDataDir);
            var patterns = importer.ImportPdf(stream);

            if (patterns == null || patterns.Count == 0) return null;

            return BuildProjectWithDefaults(patterns, importLayers, materialLength, materialTemplates);
        }

        #endregion

        #region POS

        /// <summary>
        /// The single pattern is wrapped in a list, so if it is unnamed it gets the bare file name
        /// with no ",n" suffix.
        /// </summary>
        public static PresentationProject BuildFromPostScript(string fileName, Stream stream, 
            ImportLayers importLayers, 
            double materialLength, IReadOnlyCollection<MaterialTemplate> materialTemplates)
        {
            var importer = new PostScriptImporter();
            var pattern = importer.ImportPostScript(fileName, stream, null);

            return BuildProjectWithDefaults(GenerateDefaultPatternNames(new List<Pattern> { pattern }, fileName), 
                importLayers, materialLength, materialTemplates);
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Only the first material instance is checked and filled; the other templates get empty
        /// default nests. First() throws if materialTemplates is empty.
        /// </summary>
        private static PresentationProject BuildProjectWithNest(IList<Pattern> patterns, RectangularBounds bounds,
            ImportLayers importLayers, double materialLength, string fileName,
            IReadOnlyCollection<MaterialTemplate> materialTemplates)
        {
            ICollection<RollInstance> materialInstances = materialTemplates
                .Select(t => new RollInstance(t, new PositiveDouble(materialLength), new FlawCollection()))
                .ToList();

            var nests = materialInstances.Select(i => new Nest(i, new List<Copy>(), Resources.Default)).ToList();
            RollInstance material = materialInstances.First();
            var spacing = material.EdgeSpacing;
            var nestIsInMaterialBounds = true;

            // Pattern height is compared with roll width and pattern width with roll length, each
            // with edge spacing on both sides. For example, a roll width of 60 with spacing 1 and
            // bounds height 59 needs 61, so the user is asked.
            if (material.Width < bounds.Height + 2 * spacing || material.Length < bounds.Width + 2 * spacing)
            {
                // Only an explicit No leaves the nest empty; Yes or any other result still places
                // the copies.
                var confirmation = UniformMessageBox.ShowConfirmation(
                    string.Format(Resources.PatternsOutOfBounds, fileName, Environment.NewLine));

                if (confirmation == MessageBoxResult.No)
                {
                    nestIsInMaterialBounds = false;
                }
            }

            var copies = new List<Copy>();
            var nest = nests.First();
            if (nestIsInMaterialBounds)
            {
                // The offset moves the block's rounded minimum corner to (spacing, spacing). For
                // example, spacing 0.5 and minX -3.456 give minX -3.46 and an X offset of 3.96.
                // Rounding can leave the corner up to 0.005 away from the spacing.
                double minX = Math.Round(bounds.Min.X, 2);
                double minY = Math.Round(bounds.Min.Y, 2);
                Point offsetPoint = new Point((double)spacing - minX, (double)spacing - minY);

                // Every pattern gets one copy at its own location plus the shared offset, which
                // keeps the patterns in the same layout relative to each other.
                copies.AddRange(patterns.Select(pattern => new Copy(pattern, pattern.Location + offsetPoint)));

                // The filled nest replaces the first default nest and becomes current; if the user
                // declined, the empty default nest stays current.
                nest = new Nest(material, copies, Resources.AllPatterns);
                nests[0] = nest;
            }

            return new PresentationProject(patterns,
                new MaterialCollection(materialTemplates, materialInstances),
                nests,
                importLayers.ToolReferenceMap,
                SavedState.NotPersisted,
                nest);
        }

        /// <summary>
        /// One roll of materialLength is made per template, each with no flaws and an empty nest
        /// named Resources.Default. The first nest is current, so an empty template collection
        /// makes First() throw.
        /// </summary>
        private static PresentationProject BuildProjectWithDefaults(IList<Pattern> patterns, ImportLayers importLayers, double materialLength,
            IReadOnlyCollection<MaterialTemplate> materialTemplates)
        {
            ICollection<RollInstance> materialInstances = materialTemplates
                .Select(t => new RollInstance(t, new PositiveDouble(materialLength), new FlawCollection()))
                .ToList();

            var nests = materialInstances.Select(i => new Nest(i, new List<Copy>(), Resources.Default)).ToList();

            return new PresentationProject(patterns,
                new MaterialCollection(materialTemplates, materialInstances),
                nests,
                importLayers.ToolReferenceMap,
                SavedState.NotPersisted,
                nests.First());
        }

        /// <summary>
        /// Rotates the box's local center (w/2, h/2) about the origin by angle, then adds that
        /// vector to bottomLeft. For example, width 4, height 2 and angle 0 give bottomLeft + (2,
        /// 1). A fresh transform is made for the translation so the rotation is not applied to
        /// bottomLeft as well.
        /// </summary>
        public static Point FindCenterOfRotatedText(
            Point bottomLeft, double boundsHeight, double boundsWidth, double angle, LengthUnits units)
        {
            var LocalCenter = new Point(boundsWidth / 2.0, boundsHeight / 2.0);

            Transform transform = new Transform();
            transform.Rotate(angle);
            var r = transform.Transform(LocalCenter);

            transform = new Transform();
            transform.Translate(r);
            var point = transform.Transform(bottomLeft);

            return point;

        }
        #endregion
    }
}
