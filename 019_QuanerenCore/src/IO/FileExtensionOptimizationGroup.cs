/*
 * Groups file extensions as Quaneren, LegacyQuaneren or Other, numbered 0 to 2.
 */
namespace Quaneren.Core.IO
{
    public enum FileExtensionOptimizationGroup
    {
        Quaneren,
        LegacyQuaneren,
        Other
    }
}
