/*
 * Imports one or several presentation projects into the current one. The public Import overloads
 * duplicate the incoming patterns against the current tool map and collection, collect the pattern
 * groups, and lay several projects out side by side. The private Import then stops with a message
 * if nothing is left, registers group and custom brushes, and centers the batch on the origin. It
 * then builds render descriptions and starts BeginPatternImporting with GetReport as the report
 * factory.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using SharpDX;
using Group = Quaneren.Core.Group;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;

namespace Quaneren.Presentation.Project.Features
{
    public class ImportProject : Feature
    {
        public ImportProject(IEditor editor) : base(editor)
        {
        }

        #region Private Methods

        /// <summary>
        /// Lazily yields each project's duplicated patterns, placing the project's left edge at the
        /// running offset and its vertical center at y = 0.
        /// </summary>
        private IEnumerable<Pattern> GetPatternsInHorizontalLayout(IEnumerable<PresentationProject> projects)
        {
            double offset = 0;
            foreach (var project in projects)
            {
                var bounds = new RectangularBounds(project.Patterns.Select(p => p.GetPresentationBounds()));

                // centerX holds the left edge of the project's bounds, which is the center minus
                // half the width.
                var centerX = bounds.Center.X - (bounds.Width / 2);
                var centerY = bounds.Center.Y;

                var patterns = LayerUtilities.DuplicatePatternsWithExistingLayers(
                        project.Patterns,
                        project.ToolReferences,
                        ProjectDefinition.ToolMap,
                        ProjectDefinition.ToolCollection)
                    .Values
                    .Select(p => p.With(location: new Point2d(p.Location.X - centerX + offset, p.Location.Y - centerY)))
                    .ToList();

                foreach (var pattern in patterns)
                {
                    yield return pattern;
                }

                // Example: projects 200 and 100 wide start at x = 0 and x = 210, and a third
                // project would start at 315.
                offset += bounds.Width + ((bounds.Width) * 0.05); //Adds 5 Percent Padding!
            }
        }

        /// <summary>
        /// Matches the report factory shape that BeginPatternImporting takes, building an
        /// ImportProjectReport from the imported patterns and their displacement.
        /// </summary>
        private static OperationReport GetReport(IReadOnlyCollection<Pattern> patterns, Point2d displacement)
        {
            return new ImportProjectReport(patterns, displacement);
        }

        /// <summary>
        /// Same centering as the plugin import: the combined bounds move to the origin unless they
        /// are already there. For several projects this recenters the whole row as one block.
        /// </summary>
        private static IEnumerable<Pattern> CenterPatterns(IEnumerable<Pattern> patterns)
        {
            var @enum = patterns as IList<Pattern> ?? patterns.ToList();
            var bounds = new RectangularBounds(@enum.Select(p => p.GetPresentationBounds()));

            if (bounds.Center.Abs() <= 0)
            {
                return @enum;
            }

            return @enum.Select(p => p.With(location: p.Location - bounds.Center));
        }

        private void Import(ReadOnlyCollection<Pattern> patterns, ReadOnlyCollection<Group> groups, ToolCollection toolCollection)
        {
            // An empty import shows an information message and returns before any brushes are
            // added or importing begins.
            if (!patterns.Any())
            {
                UniformMessageBox.ShowInformation(Properties.Resources.NoPatternsToImport);
                return;
            }

            // Brushes are registered before the render descriptions below are built from Brushes.
            AddGroupBrushes(groups);
            AddCustomBrushes(patterns);

            var readonlyPatterns = CenterPatterns(patterns).ToList().AsReadOnly();

            var renderDescriptions = new List<RenderDescription>();
            foreach (var pattern in readonlyPatterns)
            {
                renderDescriptions.AddRange(VisualBuilder.BuildRenderDescriptions(
                    ProjectDefinition.ToolMap,
                    Brushes,
                    pattern.Entities,
                    Matrix3x2.Translation(pattern.GetPresentationBounds().Center.ToVector2())));
            }

            BeginPatternImporting(readonlyPatterns, groups, toolCollection, renderDescriptions.AsReadOnly(),
                GetReport);
        }

        #endregion

        #region Public Methods

        public void Import(PresentationProject project, ToolCollection toolCollection)
        {
            // Patterns are duplicated against the current tool map and collection, using the
            // incoming project's tool references.
            var readonlyPatterns = LayerUtilities.DuplicatePatternsWithExistingLayers(
                    project.Patterns,
                    project.ToolReferences,
                    ProjectDefinition.ToolMap,
                    ProjectDefinition.ToolCollection)
                .Values.ToReadOnly();

            var readonlyGroups = project.PatternGroups.Values.ToList().AsReadOnly();

            this.Import(readonlyPatterns, readonlyGroups, toolCollection);
        }

        public void Import(IReadOnlyList<PresentationProject> projects, ToolCollection toolCollection)
        {
            // Patterns of all projects are laid out in a row first, and the private Import then
            // centers them as one batch.
            var readonlyPatterns = GetPatternsInHorizontalLayout(projects).ToReadOnly();

            // Groups from all projects are flattened into one list.
            var readonlyGroups = projects.SelectMany(p => p.PatternGroups.Values).ToList().AsReadOnly();

            this.Import(readonlyPatterns, readonlyGroups, toolCollection);
        }

        #endregion
    }
}
