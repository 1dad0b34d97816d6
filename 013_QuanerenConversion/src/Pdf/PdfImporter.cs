/*
 * Turns a PDF stream into one pattern per page that has drawable paths. It first scans the stream
 * for a marker comment that selects a tenfold scale, then opens the document read-only with
 * PdfSharp. It gathers optional-content layer names from every page and has the user map them to
 * tools in a dialog on the UI thread. Each page's content streams are parsed with the ANTLR lexer
 * and parser and walked by a fresh PdfStreamVisitor given that page's layer keys. The paths found
 * are centered into a pattern, and several patterns are spread out left to right.
 */
using Quaneren.Conversion.Pdf.Antlr;
using Quaneren.Conversion.Pdf.Dialog;
using Quaneren.Core.Entities;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Quaneren.Conversion.Pdf
{
    public class PdfImporter
    {
        #region Private Fields

        private readonly string _fileName;
        private readonly ImportLayers _importLayers;
        private readonly ToolCollection _toolCollection;
        private readonly string _appDataDir;
        private readonly PdfImportOptions _importOptions;

        #endregion

        #region Public Methods

        public PdfImporter(string fileName, ImportLayers importLayers, PdfImportOptions options, string appDataDir)
        {
            _fileName = fileName;
            _importLayers = importLayers;
            _toolCollection = importLayers.ToolCollection;
            _importOptions = options;
            _appDataDir = appDataDir;
        }

        public IList<Core.Pattern> ImportPdf(Stream pdfStream)
        {
            // True when the marker comment is found, which later picks a scale factor of 10.0
            // instead of 1.0 for every page. A read failure during the scan counts as not found.
            var useLargeCanvasScale = PdfCommentFinder.FindComment(pdfStream, _fileName, "%AI24_LargeCanvasScale: 10");

            var patterns = new List<Core.Pattern>();

            PdfDocument document;
            try
            {
                document = PdfReader.Open(pdfStream, PdfDocumentOpenMode.ReadOnly);
            }
            catch (Exception e)
            {
                // Any failure while opening is reported as a PdfReadException naming the file,
                // with the original message appended.
                throw new PdfReadException(string.Format(Properties.Resources.UnableToOpenFile, _fileName) + " " + e.Message);
            }

            if (document.PageCount < 1)
            {
                throw new PdfReadException(Properties.Resources.PdfErrorNoPages);
            }
            var layerNames = FindLayerNames(document);
            // Distinct reduces a layer used on several pages to a single dialog entry.
            var layerItems = GetLayerMappingsFromUser(layerNames.Distinct(), _toolCollection, _importOptions, _appDataDir);

            // If null was returned, then user cancelled the dialog.
            if (layerItems == null)
            {
                return new List<Core.Pattern>();
            }

            // Keyed by layer name; if two items share a name, the later one replaces the earlier
            // rather than throwing.
            var mappingDictionary = new Dictionary<string, PdfLayerItem>();
            foreach (var item in layerItems)
            {
                mappingDictionary[item.LayerName] = item;
            }

            foreach (PdfPage page in document.Pages)
            {
                // Resource keys are local to a page, so each page gets a visitor with its own layer names.
                PdfStreamVisitor visitor = new PdfStreamVisitor(_importLayers, mappingDictionary, _importOptions);
                // Hands the visitor this page's resource-key-to-layer-name pairs from
                // FindPageLayerNames.
                foreach (var reference in FindPageLayerNames(page))
                {
                    visitor.AddLayerName(reference.Key, reference.Value);
                }
                var paths = new EntityCollection(ReadPdfPaths(page, visitor, useLargeCanvasScale ? 10.0 : 1.0));
                // Pages that yield no paths are skipped, so there can be fewer patterns than
                // pages.
                if (paths.Count > 0)
                {
                    var pattern = BuildPattern(paths);
                    pattern.MakeCycleEndpointsCoincident();
                    patterns.Add(pattern);
                }
            }

            // Move the patterns out a bit if there are multiple.
            if (patterns.Count > 1)
            {
                // Patterns are lined up along X, starting from the first pattern's location, with
                // offsetX tracking the last right edge plus one unit. Example: a first pattern at
                // X=0 with width 10 gives offsetX 6. A second pattern of width 4 is centered at
                // 6+2+1=9, which leaves a 2-unit gap, and offsetX becomes 12. Y is kept, and the
                // first pattern is not moved.
                var first = patterns[0];
                var bounds = first.GetBoxPerimeterBounds();
                var offsetX = first.Location.X + bounds.Width / 2 + 1;
                for (int i = 1; i < patterns.Count; i++) 
                {
                    var secondPattern = patterns[i];
                    bounds = secondPattern.GetBoxPerimeterBounds();
                    var secondOffsetX = offsetX + bounds.Width / 2 + 1;
                    // With yields a new pattern, which replaces the old entry in the list.
                    var newPattern = secondPattern.With(location: new Point2d(secondOffsetX, secondPattern.Location.Y));
                    patterns[i] = newPattern;

                    offsetX += bounds.Width + 2;
                }
            }

            if (patterns.Count == 0)
            {
                // The notice is shown through the application dispatcher, and the empty list is
                // still returned.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Presentation.Core.UniformMessageBox.ShowInformation(Properties.Resources.NoPathsFound);
                });
            }
            
            return patterns;
        }

        #endregion

        #region Private Methods

        private static IEnumerable<Entity> ReadPdfPaths(PdfPage page, PdfStreamVisitor visitor, double scaleFactor)
        {
            // The visitor's state is cleared before the page is read.
            visitor.Reset();
            // PDF user space is in points, 72 per inch, so 72 points become 1.0 unit, or 10.0 when
            // the marker comment was found. The crop box origin is passed as the offset.
            visitor.Scale = (1.0 / 72) * scaleFactor;
            visitor.Offset = new Point(page.CropBox.Location.X, page.CropBox.Location.Y);
            try
            {
                foreach (PdfContent content in page.Contents)
                {
                    // UnfilteredValue gives the stream bytes after its filters are decoded. All
                    // content streams of a page feed the same visitor, so its paths accumulate
                    // until CorePaths is read.
                    using (var stream = new MemoryStream(content.Stream.UnfilteredValue))
                    {
                        var antlrInputStream = new Antlr4.Runtime.AntlrInputStream(stream);

                        // Create a lexer that feeds off of the input CharStream.
                        var lexer = new PdfStreamLexer(antlrInputStream);

                        // Create a buffer of tokens pulled from the lexer.
                        var commonTokenStream = new Antlr4.Runtime.CommonTokenStream(lexer);

                        // Create a parser that feeds off the tokens buffer.
                        var parser = new PdfStreamParser(commonTokenStream);
                        // With the default listeners removed, syntax errors are not written to the
                        // console, and the parser still returns a tree.
                        parser.RemoveErrorListeners();

                        // Begin parsing at the content rule.
                        PdfStreamParser.ContentContext tree = parser.content();

                        // Walk the tree with the visitor
                        visitor.Visit(tree);
                    }

                }
                return visitor.CorePaths;
            }
            catch (PdfPathException)
            {
                // PdfPathException passes through unchanged; every other failure is wrapped as a
                // PdfReadException with the content-error text.
                throw;
            }
            catch (Exception e)
            {
                throw new PdfReadException(Properties.Resources.PdfErrorContent + " " + e.Message);
            }
        }

        /// <summary>
        /// The optional-content group names of all pages. Each page is read on its own, since the
        /// same resource key can name different layers on different pages.
        /// </summary>
        private static List<string> FindLayerNames(PdfDocument document)
        {
            try
            {
                List<string> layerNames = new List<string>();
                foreach (var page in document.Pages)
                {
                    // Duplicate names across pages are kept here; the caller removes them.
                    layerNames.AddRange(FindPageLayerNames(page).Values);
                }
                return layerNames;
            }
            catch (Exception e)
            {
                throw new PdfReadException(Properties.Resources.PdfErrorReadingLayerNames + " " + e.Message);
            }
        }

        /// <summary>
        /// Maps the page's property resource keys to their optional-content group names; entries
        /// that are not references or have no name are ignored.
        /// </summary>
        private static Dictionary<string, string> FindPageLayerNames(PdfPage page)
        {
            var pageLayerNames = new Dictionary<string, string>();
            // A page without resources, or without a /Properties dictionary, yields an empty map.
            var dict = page.Resources?.Elements.GetDictionary("/Properties");
            if (dict == null)
            {
                return pageLayerNames;
            }

            foreach (var property in dict)
            {
                var ocg = (property.Value as PdfReference)?.Value as PdfDictionary;
                string layerName = ocg?.Elements.GetString("/Name");
                if (!string.IsNullOrEmpty(layerName))
                {
                    pageLayerNames[property.Key] = layerName;
                }
            }
            return pageLayerNames;
        }

        private static IEnumerable<PdfLayerItem> GetLayerMappingsFromUser(IEnumerable<string> layerNames, 
            ToolCollection toolCollection, PdfImportOptions importOptions, string appDataDir)
        {
            var dialog = new PdfLayerDialog(layerNames, toolCollection, importOptions, appDataDir);
            // The dialog is created on the calling thread but shown through the application
            // dispatcher. A false result becomes null, which ImportPdf treats as a cancel and
            // answers with no patterns.
            var result = Application.Current.Dispatcher.Invoke(() =>
            {
                return dialog.ShowDialog();
            });

            if (!result)
            {
                return null;
            }

            return dialog.LayerMappings;
        }

        private Core.Pattern BuildPattern(EntityCollection entityCollection)
        {
            // Clones of the entities are shifted by minus the bounds center, so the pattern's
            // geometry sits around the origin while its location keeps the original position.
            // Example: a center at (5,3) moves a point at (5,3) to (0,0) and sets the location to
            // (5,3). The source collection is left unchanged.
            var bounds = entityCollection.GetBounds();
            var xfm = new Transform2d();
            xfm.Translate(-bounds.Center);

            var patternEntities = new List<Entity>();
            foreach (var entity in entityCollection.Select(entity => entity.Clone()))
            {
                entity.Transform(xfm);
                patternEntities.Add(entity);
            }

            // Every page's pattern gets the same name, the file name without its extension.
            var name = Path.GetFileNameWithoutExtension(_fileName);
            var pattern = new Core.Pattern(patternEntities, Guid.Empty, default(Core.PerimeterType),
                new Core.PerimeterOptions(true), new PatternConstraintContainer(), new ExtendedPropertyCollection(),
                location: bounds.Center, rotation: 0.0, name: name, isSelected: false);

            return pattern;
        }

        #endregion
    }
}
