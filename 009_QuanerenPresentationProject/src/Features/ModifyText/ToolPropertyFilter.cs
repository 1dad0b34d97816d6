/*
 * Filters the dialog's items by the tool each had when the dialog opened. Matching is by equality,
 * and the greater-than and less-than comparisons always return true. AvailableTools keeps the tool
 * list passed in, and its first entry becomes the starting filter value.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Project.Features.ModifyText
{
    public sealed class ToolPropertyFilter : MultiItemFilter<ModifyTextEntitiesPropertiesContext, Tool>
    {
        #region Constructors

        public ToolPropertyFilter(IReadOnlyList<Tool> availableTools, IPresentationSettingsSource settingsSource)
            : base(i => i.OriginalTool, settingsSource)
        {
            AvailableTools = availableTools;
            // With an empty list, _value keeps whatever the base class left in it.
            if (availableTools.Any()) _value = availableTools[0];
        }

        #endregion

        #region Methods

        protected override bool IsExact(Tool value, Tool filterValue)
        {
            // The == operator compares references unless Tool overloads it. The values come from
            // the same tool collection.
            return value == filterValue;
        }

        protected override bool IsGreaterThan(Tool value, Tool filterValue)
        {
            // Tools have no order, so ranged comparisons always succeed.
            return true;
        }

        protected override bool IsLessThan(Tool value, Tool filterValue)
        {
            return true;
        }

        #endregion

        #region Public Properties

        public IReadOnlyList<Tool> AvailableTools { get; }

        #endregion
    }
}
