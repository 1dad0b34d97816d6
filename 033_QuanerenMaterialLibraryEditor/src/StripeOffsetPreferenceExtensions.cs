using Quaneren.Core.Nesting.Materials.Patterns;

namespace Quaneren.MaterialLibrary.Editor
{
    /// <summary>
    /// The stripe offset preference shown while the selected patterns differ.
    /// </summary>
    public static class StripeOffsetPreferenceExtensions
    {
        /// <summary>
        /// Neither stripe: stands for "the selected patterns have different preferences".
        /// </summary>
        public const StripeOffsetPreference NotSame = (StripeOffsetPreference)(-1);
    }
}
