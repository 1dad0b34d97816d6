/*
 * Lets several selected vertical-stripe patterns be edited as one. Each property shows the
 * aggregate of all items' values and writes one parsed number to every item.
 */
using System.Collections.Generic;

namespace Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns
{
    /// <summary>
    /// Edits vertical-stripe settings across every selected material at once.
    /// </summary>
    public class MultiVerticalStripesPatternsContext : MultiPatternsContext<VerticalStripes>
    {
        public MultiVerticalStripesPatternsContext(ITemplateItem parent, IReadOnlyList<VerticalStripes> items) : base(parent, items)
        {
        }

        public string HorizontalRepeatWidth
        {
            // GetAggregatedProperty combines every item's value, with DoubleExtensions.NotSame
            // given for both of its extra arguments. GetAggregatedString then formats that result
            // as the shown text.
            get => GetAggregatedString(GetAggregatedProperty<double>(i => i.HorizontalRepeatWidth, DoubleExtensions.NotSame, DoubleExtensions.NotSame));
            set
            {
                // Text that TryParse rejects is ignored, so every item keeps its current value.
                if (DoubleExtensions.TryParse(value, out var result))
                {
                    SetMultipleProperties(i => i.HorizontalRepeatWidth, result);
                }
            }
        }

        public string HorizontalOffset
        {
            get => GetAggregatedString(GetAggregatedProperty<double>(i => i.HorizontalOffset, DoubleExtensions.NotSame, DoubleExtensions.NotSame));
            set
            {
                if (DoubleExtensions.TryParse(value, out var result))
                {
                    SetMultipleProperties(i => i.HorizontalOffset, result);
                }
            }
        }
    }
}
