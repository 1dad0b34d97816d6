/*
 * Merges several patterns into one and swaps them in through an undoable replacement. Combine
 * first counts nest copies that reference any of the patterns. If there are any, it needs nesting
 * permission and user confirmation, and then removes those copies. GetCombinedPattern puts each
 * pattern's rotated entities into one collection, offset by that pattern's location relative to
 * the centre of all locations. It recentres that geometry on the origin and positions the result
 * so the entities keep their places. Fill styles come from the first pattern.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class CombinePatterns : Feature
    {
        public CombinePatterns(IEditor editor) : base(editor)
        {
        }

        private bool CheckForCopies(IEnumerable<Pattern> patterns, out int copyCount)
        {
            // Counts one entry per matching copy and pattern pair, so a copy that references two
            // selected patterns is counted twice.
            copyCount = (from nest in ProjectDefinition.Project.Nests from copy in nest.Copies from pattern in patterns where copy.Source.References(pattern) select copy).Count();
            return copyCount > 0;
        }

        public static Pattern GetCombinedPattern(IReadOnlyList<Pattern> patterns)
        {
            // Worked example: locations (0,0) and (10,0) give a centre of (5,0), so the second
            // pattern's entities are shifted by (5,0) and the first's by (-5,0).
            RectangularBounds bounds = new RectangularBounds(from p in patterns select p.Location);
            EntityCollection combinedEntities = new EntityCollection();
            // First() throws on an empty list. Combine returns before this for an empty selection.
            Guid groupCandidate = patterns.First().Group;
            // The group is kept only when every pattern shares the first pattern's group.
            // Otherwise Guid.Empty is used.
            bool isSameGroup = true;
            foreach (Pattern pattern in patterns)
            {
                Point2d offset = pattern.Location - bounds.Center;
                Transform2d transform = new Transform2d();
                transform.Rotate(pattern.Rotation);
                transform.Translate(offset);
                combinedEntities.AddRange(pattern.Entities.GetTransformedEntities(transform));
                if (pattern.Group != groupCandidate)
                {
                    isSameGroup = false;
                }
            }

            RectangularBounds combinedBounds = combinedEntities.GetBounds();
            Transform2d transformToZero = new Transform2d();
            // Moves the merged geometry so its bounding box is centred on the origin. Adding
            // combinedBounds.Center back to the location below undoes that shift.
            transformToZero.Translate(-combinedBounds.Center);
            combinedEntities.Transform(transformToZero);
            Pattern samplePattern = patterns.First();
            // Fill styles taken from the group fall back to the plain fill colour when the patterns
            // came from different groups.
            return new Pattern(combinedEntities, isSameGroup ? groupCandidate : Guid.Empty, PerimeterType.Box, PerimeterOptions.OnlyContinuous, Pattern.DefaultConstraints, Pattern.DefaultExtendedPatternProperties, bounds.Center + combinedBounds.Center, 0, Resources.CombinedPatternName, true,
                samplePattern.PatternFillColorStyle == PatternFillColorStyle.Group && isSameGroup == false ? PatternFillColorStyle.Custom : samplePattern.PatternFillColorStyle ,samplePattern.PatternFillColor
                ,samplePattern.QuotaFillColorStyle == PatternFillColorStyle.Group && isSameGroup == false
                        ? PatternFillColorStyle.Custom
                        : samplePattern.QuotaFillColorStyle
                ,samplePattern.QuotaFillColor,
                samplePattern.CopyFillColorStyle == CopyFillColorStyle.Group && isSameGroup == false
                        ? CopyFillColorStyle.Custom  : samplePattern.CopyFillColorStyle
                , samplePattern.CopyFillColor);
        }
        
        public void Combine(IReadOnlyList<Pattern> patterns)
        {
            // An empty selection does nothing, not even the copy check.
            if (patterns.Count == 0)
            {
                return;
            }

            int copyCount;
            if (CheckForCopies(patterns, out copyCount))
            {
                if (!NestEditor.CanNestPatterns)
                {
                    UniformMessageBox.ShowInformation(Resources.CombinePatternsHaveCopiesPermissionDenied);
                    return;
                }

                if (UniformMessageBox.ShowConfirmation(Resources.CombinePatternsHaveCopiesConfirmation) != System.Windows.MessageBoxResult.Yes)
                {
                    return;
                }

                // Copies are removed, under their own report, before the replacement is recorded.
                NestEditor.RemoveAllPatternCopies(patterns, new RemovePatternCopiesReport(patterns, copyCount, Resources.CopiesWereRemovedForCombinePatterns));
            }

            ReadOnlyCollection<Pattern> combinedPattern =
                new[] {GetCombinedPattern(patterns)}.ToReadOnly();
            OperationReport report = new CombinePatternsReport(patterns);
            ReplacePatternsData data = new ReplacePatternsData(patterns.ToReadOnly(), combinedPattern, GeometryResourceGeneration.New);
            // The old patterns and the single combined pattern go to DualAction with matching do
            // and undo delegates and the combine report.
            UndoRedoManager.DualAction(data, UndoReplacePatternsWithDiversity, ReplacePatternsWithDiversity, report);
        }
    }
}
