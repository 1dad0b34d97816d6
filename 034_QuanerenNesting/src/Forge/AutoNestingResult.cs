using Quaneren.Presentation.Core.Data;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Nesting.Forge
{
    /// <summary>
    /// The result of an AutoNesting session — the modified project with its new nests,
    /// ready to be imported into the current adapter.
    /// </summary>
    public class AutoNestingResult
    {
        /// <summary>
        /// The PresentationProject with copies replaced by nests.
        /// </summary>
        public PresentationProject Project { get; }

        /// <summary>
        /// Nests whose copies came from deleted nests — they replace those nests, preserving NestId.
        /// </summary>
        public IReadOnlyList<NestResult> ReplacementNests { get; }

        /// <summary>
        /// Nests whose copies came from orphaned copies — they are new nests added to the import.
        /// </summary>
        public IReadOnlyList<NestResult> NewNests { get; }

        /// <summary>
        /// True if the Auto-Nesting Forge was configured for plys and could/did produce multi-ply nests.
        /// </summary>
        public bool IsMultiPly { get; }

        /// <summary>
        /// Total nests produced (replacement + new).
        /// </summary>
        public int Count => ReplacementNests.Count + NewNests.Count;

        /// <summary>
        /// How many copies in the snapshot were full nest copies.
        /// </summary>
        public int NestedCopyCount { get; }

        /// <summary>
        /// The nest width from the project at time of extraction.
        /// </summary>
        public double DefaultNestWidth { get; }

        /// <summary>
        /// Stores the lists as given with no copy or null check, so callers must pass non-null
        /// lists; Count reads both and throws on a null list.
        /// </summary>
        public AutoNestingResult(
            PresentationProject project,
            IReadOnlyList<NestResult> replacementNests,
            IReadOnlyList<NestResult> newNests,
            bool isMultiPly,
            int nestedCopyCount,
            double defaultNestWidth)
        {
            Project = project;
            ReplacementNests = replacementNests;
            NewNests = newNests;
            // IsMultiPly is passed in rather than derived from the nests' Ply values, so it can be
            // true even when every nest has Ply 1.
            IsMultiPly = isMultiPly;
            NestedCopyCount = nestedCopyCount;
            // Carries the width read from the project at extraction, so later edits to the project
            // width do not change this value.
            DefaultNestWidth = defaultNestWidth;
        }
    }
}
