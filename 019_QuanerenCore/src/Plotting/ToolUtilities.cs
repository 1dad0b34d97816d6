/*
 * Finds the distinct patterns in a set of nests that hold a continuous element, or its seam, too
 * short for the undercut that its layer's tool applies. TryGetEntityExtension reads the combined
 * start and end extension of a layer's tool. A local cache keyed by layer keeps that lookup from
 * repeating.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting.Sorting;

namespace Quaneren.Core.Plotting
{
    public static class ToolUtilities
    {
        /// <summary>
        /// Fails with extension 0 for reference tools, for tools that are not continuous steered
        /// tools, and for steered tools with over/under cut disabled.
        /// </summary>
        static bool TryGetEntityExtension(Layer layer, ToolMap toolMap, out double extension)
        {
            extension = 0;

            var tool = toolMap[layer].GetTrueTool;
            if (tool.ProcessType == ProcessType.Reference) return false;

            var steeredTool = tool as ContinuousSteeredTool;
            if (steeredTool == null) return false;
            if (!steeredTool.IsOverUnderCutEnabled) return false;

            extension = steeredTool.Extension.Start + steeredTool.Extension.End;
            return true;
        }

        public static IReadOnlyList<Pattern> GetNestedPatternsWithElementsTooShortForUndercut(ReadOnlyCollection<Quaneren.Core.Nesting.Nest> nests, ToolMap toolMap)
        {
            // Only layers whose lookup succeeded are cached; a failing layer is looked up again
            // for each of its entities.
            var layerToExtensionMap = new Dictionary<Layer, double>();

            bool EntityIsTooShortToBeCut(ContinuousEntity entity)
            {
                double extension;
                if (!layerToExtensionMap.TryGetValue(entity.Layer, out extension))
                {
                    if (!TryGetEntityExtension(entity.Layer, toolMap, out extension))
                    {
                        return false;
                    }

                    layerToExtensionMap.Add(entity.Layer, extension);
                }

                // A positive total lengthens the cut, so nothing can be too short. With a total of
                // -3, an arc of 2.5 gives -0.5 and is flagged.
                if (extension > 0) return false;

                foreach (var arc in entity.GetIndividualArcLengths())
                {
                    if (arc + extension <= 0) return true;
                }

                return false;
            }

            var tooShortPatterns = new List<Pattern>();
            var allPatterns = nests.SelectMany(n => n.Copies).Select(c => c.Source).Distinct();
            foreach (var pattern in allPatterns)
            {
                foreach (var entity in pattern.Entities.OfType<ContinuousEntity>())
                {
                    if (EntityIsTooShortToBeCut(entity))
                    {
                        tooShortPatterns.Add(pattern);
                        // One hit is enough, so the pattern is listed once and its remaining
                        // entities are skipped.
                        break;
                    }

                    if (entity.HasSeam && EntityIsTooShortToBeCut(entity.GetSeamEntity()))
                    {
                        tooShortPatterns.Add(pattern);
                        break;
                    }
                }
            }

            return tooShortPatterns;
        }
    }
}
