/*
 * Counts of materials updated and of failed replacements during a color pass. Only the updated
 * count decides HasChanges and appears in ToString.
 */
using Quaneren.Core.Properties;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public class MaterialLibraryColorOptimizationReport : MaterialLibraryOptimizationReport
    {
        public MaterialLibraryColorOptimizationReport(IProcessNotificationSource notificationSource) : base(notificationSource)
        {
        }


        public int MaterialsUpdatedCount { get; set; }

        public int MaterialReplaceFailCount { get; set; }

        /// <summary>
        /// Failures alone do not count as changes: 0 updated and 2 failed gives false.
        /// </summary>
        public bool HasChanges => MaterialsUpdatedCount > 0;


        public override string ToString()
        {
            return $"{MaterialsUpdatedCount} {Resources.LowercaseMaterialsUpdated}";
        }
    }
}
