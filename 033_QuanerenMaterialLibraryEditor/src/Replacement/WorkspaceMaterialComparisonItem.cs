/*
 * Pairs a required library template with an optional workspace template and classifies the pair
 * once, at construction: identical when the workspace template equals the library one, conflicting
 * when both exist but differ, and other when the workspace template is null.
 */
using Quaneren.Core.Nesting.Materials;
using System;

namespace Quaneren.MaterialLibrary.Editor.Replacement
{
    public class WorkspaceMaterialComparisonItem
    {
        public WorkspaceMaterialComparisonItem(MaterialTemplate libraryTemplate, MaterialTemplate workspaceTemplate)
        {
            LibraryTemplate = libraryTemplate ?? throw new ArgumentNullException(nameof(libraryTemplate));
            WorkspaceTemplate = workspaceTemplate;
            IsIdentical = workspaceTemplate != null && workspaceTemplate.Equals(libraryTemplate);
        }

        public MaterialTemplate LibraryTemplate { get; }
        public MaterialTemplate WorkspaceTemplate { get; }
        public bool IsIdentical { get; }
        /// <summary>
        /// The three flags are mutually exclusive, because a null workspace template forces
        /// IsIdentical to false.
        /// </summary>
        public bool IsConflicting => !IsIdentical && WorkspaceTemplate != null;
        public bool IsOther => WorkspaceTemplate == null;
    }
}
