using System.ComponentModel;

namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Specifies when cutting copies is restricted.
    /// </summary>
    public enum CutCopyRestrictionCondition
    {
        /// <summary>
        /// Description strings act as resource keys; the middle one differs from its member name,
        /// so both must be kept when renaming.
        /// </summary>
        [Description("Never")]
        Never,

        [Description("OnlyHideNests")]
        OnlyHideShotNests,

        [Description("Always")]
        Always
    }
}
