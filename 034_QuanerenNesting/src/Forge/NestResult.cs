using Quaneren.Core.Nesting.Pattern;
using System;
using System.Linq;

namespace Quaneren.Nesting.Forge
{
    /// <summary>
    /// A single nest produced by the forge, ready for import.
    /// For replacement nests, ExistingNestId preserves the original NestId.
    /// For new nests (from orphaned copies), ExistingNestId is Guid.Empty.
    /// </summary>
    public class NestResult
    {
        /// <summary>
        /// The ply this nest belongs to (1 = single-ply, 2+ = multi-ply group).
        /// </summary>
        public int Ply { get; }

        /// <summary>
        /// The original NestId if this nest replaces a deleted nest, or Guid.Empty for new nests.
        /// </summary>
        public Guid ExistingNestId { get; }

        /// <summary>
        /// The preset captured at extraction time.
        /// </summary>
        public NestPreset Preset { get; }

        /// <summary>
        /// The rearranged copy collection, ready to be added back onto a PresentationNest.
        /// </summary>
        public CopyCollection Copies { get; }

        /// <summary>
        /// Ply defaults to 1, meaning single-ply; the preset may stay null when none was captured
        /// at extraction.
        /// </summary>
        public NestResult(
            CopyCollection copies,
            int ply = 1,
            Guid? existingNestId = null,
            NestPreset preset = null)
        {
            Copies = copies;
            Ply = ply;
            // A null existingNestId becomes Guid.Empty, which marks this nest as new rather than a
            // replacement, so callers must pass a real id for every replacement nest.
            ExistingNestId = existingNestId ?? Guid.Empty;
            Preset = preset;
        }
    }
}
