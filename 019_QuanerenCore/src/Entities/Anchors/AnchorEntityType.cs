/*
 * Kinds of anchor entity. Each Description holds text prefixed with Anchor, not the member name.
 */
using System.ComponentModel;

namespace Quaneren.Core.Entities.Anchors
{
    public enum AnchorEntityType
    {
        [Description("AnchorPointDescription")] Point,
        [Description("AnchorCircleDescription")] Circle,
        [Description("AnchorLineDescription")] Line
    }
}
