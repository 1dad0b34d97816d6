/*
 * Holds the dialog's outcome: the library templates chosen for replacement, and a canceled flag
 * that stays true until the review finishes.
 */
using Quaneren.Core.Nesting.Materials;
using System.Collections.Generic;

namespace Quaneren.MaterialLibrary.Editor.Replacement
{
    public class WorkspaceMaterialComparisonResult
    {
        public List<MaterialTemplate> Templates { get; } = new List<MaterialTemplate>();

        public bool IsCanceled { get; set; } = true;
    }
}
