using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using CoreResources = Quaneren.Presentation.Core.Properties.Resources;
using Resources = Plugin.Templates.UI.Properties.Resources;

namespace Plugin.Templates.UI.Presentation.Actions.Reports
{
    /// <summary>
    /// Undo-history entry for selecting patterns; the title and description follow whether one or
    /// several patterns were selected, and the details list them.
    /// </summary>
    public class SelectPatternsReport : OperationReport
    {
        public SelectPatternsReport(IEnumerable<Pattern> patterns) : base(null, null)
        {
            var list = patterns.ToList();
            SetItems(list);
            Details = OperationReportHelper.BuildPatternIdentificationList(string.Empty, list);
            Description = list.Count == 1 ? CoreResources.SelectPatternsReportSingleDescription : CoreResources.SelectPatternsReportMultipleDescription;
        }

        public override string Title => GetTitle(Resources.SelectPattern, Resources.SelectPatterns);

        public override string Description { get; }

        public override string ImageName => "Selector";

        public override string Details { get; }
    }
}
