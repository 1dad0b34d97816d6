/*
 * Report of the material ids whose thumbnails were generated. The ids are kept as a read-only
 * snapshot, and the count feeds ToString.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Properties;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public class MaterialLibraryThumbnailOptimizationReport : MaterialLibraryOptimizationReport
    {
        public MaterialLibraryThumbnailOptimizationReport(IProcessNotificationSource notificationSource, IEnumerable<string> materialIds) : base(notificationSource)
        {
            // Copies the ids once, so later changes to the source sequence do not show in the
            // report.
            MaterialIds = materialIds.ToList().AsReadOnly();
        }


        public ReadOnlyCollection<string> MaterialIds { get; }

        /// <summary>
        /// True as soon as one id is present.
        /// </summary>
        public bool HasChanges => MaterialIds.Any();


        public override string ToString()
        {
            return string.Format(Resources.NThumbnailsGenerated, MaterialIds.Count);
        }
    }
}
