/*
 * Defines three comparison modes, each tagged with a Description attribute holding a string key.
 */
using System.ComponentModel;

namespace Quaneren.Presentation.Core
{
    public enum ComparisonMode
    {
        [Description("ComparisonExact")]
        Exact,

        [Description("ComparisonGreaterThan")]
        GreaterThan,

        [Description("ComparisonLessThan")]
        LessThan
    }
}
