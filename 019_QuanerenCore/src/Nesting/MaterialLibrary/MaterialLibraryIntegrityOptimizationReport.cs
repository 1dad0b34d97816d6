/*
 * Tallies seven kinds of integrity problems found in the library: invalid group references,
 * material references and identifiers, duplicate textures and thumbnails, and orphaned textures
 * and thumbnails. The counters are plain settable integers filled in by the caller. HasChanges is
 * true when any counter is above zero. ToString writes one line per counter, in the same order as
 * the properties.
 */
using Quaneren.Core.Properties;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public class MaterialLibraryIntegrityOptimizationReport : MaterialLibraryOptimizationReport
    {
        public MaterialLibraryIntegrityOptimizationReport(IProcessNotificationSource notificationSource) : base(notificationSource)
        {
        }


        public int InvalidGroupReferenceCount { get; set; }

        public int InvalidMaterialReferenceCount { get; set; }

        public int InvalidMaterialIdentifierCount { get; set; }

        public int DuplicateTextureCount { get; set; }

        public int DuplicateThumbnailCount { get; set; }

        public int OrphanedTextureCount { get; set; }

        public int OrphanedThumbnailCount { get; set; }

        /// <summary>
        /// Any single nonzero counter is enough, for example one orphaned thumbnail with every
        /// other counter at zero.
        /// </summary>
        public bool HasChanges =>
            InvalidGroupReferenceCount > 0 || InvalidMaterialReferenceCount > 0 || InvalidMaterialIdentifierCount > 0 ||
            DuplicateTextureCount > 0 || DuplicateThumbnailCount > 0 ||
            OrphanedTextureCount > 0 || OrphanedThumbnailCount > 0;


        /// <summary>
        /// The last line has no trailing "\n". A counter added here should also be added to
        /// HasChanges.
        /// </summary>
        public override string ToString()
        {
            return $"{InvalidGroupReferenceCount} {Resources.LowercaseInvalidGroupReferences}\n" +
                   $"{InvalidMaterialReferenceCount} {Resources.LowercaseInvalidMaterialReferences}\n" +
                   $"{InvalidMaterialIdentifierCount} {Resources.LowercaseInvalidMaterialIdentifiers}\n" +
                   $"{DuplicateTextureCount} {Resources.LowercaseDuplicateTextures}\n" +
                   $"{DuplicateThumbnailCount} {Resources.LowercaseDuplicateThumbnails}\n" +
                   $"{OrphanedTextureCount} {Resources.LowercaseOrphanedTextures}\n" +
                   $"{OrphanedThumbnailCount} {Resources.LowercaseOrphanedThumbnails}";
        }
    }
}
