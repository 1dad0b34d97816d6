using System;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Delegate for method to choose the template to be used when loading material.
    /// </summary>
    /// <param name="fileTemplate">The template embedded in the nest file.</param>
    /// <param name="libraryTemplate">The template in the presentation settings.</param>
    /// <param name="remainingCount">The number of copies remaining to be placed.</param>
    /// <returns>The chosen material template.</returns>
    public delegate MaterialTemplate MaterialTemplateChooser(
        MaterialTemplate fileTemplate, MaterialTemplate libraryTemplate, int remainingCount);
}
