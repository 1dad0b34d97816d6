/*
 * Brings patterns produced by plugins into the project. Each public entry point ignores empty or
 * null input and passes its patterns to ImportPatterns, along with a report factory tagged with
 * its PluginType. ImportPatterns centers the batch on the origin, builds render descriptions for
 * every pattern and hands both to BeginPatternImporting without groups or a tool collection. Only
 * the digitizing path can ask for seams to be rendered.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using Group = Quaneren.Core.Group;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;

namespace Quaneren.Presentation.Project.Features
{
    public class ImportPatternsFromPlugin : Feature
    {
        public ImportPatternsFromPlugin(IEditor editor) : base(editor)
        {
        }

        #region Public Methods

        public void ImportFromPatternEditor(ReadOnlyCollection<Pattern> patterns)
        {
            if (patterns.Count == 0)
            {
                return;
            }

            ImportPatterns(patterns, false, (p, d) => new ImportPatternsFromPluginReport(PluginType.PatternEditor, p, d));
        }

        public void ImportFromSlicer(ReadOnlyCollection<Pattern> patterns)
        {
            if (patterns.Count == 0)
            {
                return;
            }

            ImportPatterns(patterns, false, (p, d) => new ImportPatternsFromPluginReport(PluginType.Slicer, p, d));
        }

        public void ImportFromRevolver(Pattern? pattern)
        {
            if (pattern == null)
            {
                return;
            }

            ImportPatterns(new[] { pattern }, false, (p, d) => new ImportPatternsFromPluginReport(PluginType.Revolver, p, d));
        }


        public void ImportFromDigitizing(Pattern? pattern)
        {
            if (pattern == null)
            {
                return;
            }

            // Whether seams are drawn is decided from the first entity alone and then applies to
            // the whole import.
            var renderSeamInImport = pattern.Entities[0]
                .HasSeam();

            ImportPatterns(new[] { pattern }, renderSeamInImport, (p, d) => new ImportPatternsFromPluginReport(PluginType.Digitizing, p, d));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The input is materialized once, so the bounds and the shift enumerate the same patterns.
        /// The combined presentation bounds are centered on the origin by subtracting their center
        /// from every location; for example, a center of (10, 5) moves each pattern by (-10, -5). A
        /// batch that is already centered is returned unchanged.
        /// </summary>
        private static IEnumerable<Pattern> CenterPatterns(IEnumerable<Pattern> patterns)
        {
            var @enum = patterns as IList<Pattern> ?? patterns.ToList();
            var bounds = new RectangularBounds(@enum.Select(p => p.GetPresentationBounds()));

            if (bounds.Center.Abs() <= 0)
            {
                return @enum;
            }

            // The shifted sequence is lazy, and ImportPatterns materializes it with ToList.
            return @enum.Select(p => p.With(location: p.Location - bounds.Center));
        }

        private void ImportPatterns(IEnumerable<Pattern> patterns, bool renderSeamInImport, ReportGenerationMethod reportGenerationMethod)
        {
            var readonlyPatterns = CenterPatterns(patterns)
                .ToList()
                .AsReadOnly();

            var renderDescriptions = new List<RenderDescription>();
            foreach (var pattern in readonlyPatterns)
            {
                // When seams are requested, the entities come from the perimeter result built with
                // default PerimeterPathOptions instead of from the pattern's own entities.
                var entities = renderSeamInImport ? pattern.GetPerimeterResult(new PerimeterPathOptions())
                    .AllEntities : pattern.Entities;

                // Each description is translated to the center of its pattern's presentation
                // bounds, measured after centering.
                renderDescriptions.AddRange(VisualBuilder.BuildRenderDescriptions(
                    ProjectDefinition.ToolMap,
                    Brushes,
                    entities,
                    Matrix3x2.Translation(pattern.GetPresentationBounds().Center.ToVector2())));
            }

            // No groups or tool collection are passed for plugin imports.
            BeginPatternImporting(readonlyPatterns, null, null, renderDescriptions.AsReadOnly(), reportGenerationMethod);
        }

        #endregion
    }
}
