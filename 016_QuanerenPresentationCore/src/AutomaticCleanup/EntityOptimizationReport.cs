/*
 * Operation report for an element optimization. The base receives null for both arguments, and
 * Details lists the persistent ids of the old and new patterns on two lines, 'Old: …' then 'New:
 * …'. The title and description come from resources, and the image name is fixed.
 */
using System.Text;
using Quaneren.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Core.AutomaticCleanup;

public class EntityOptimizationReport : OperationReport
{
    public EntityOptimizationReport(Pattern oldPattern, Pattern newPattern) : base(null, null)
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine($"Old: {oldPattern.PersistentId}");
        sb.AppendLine($"New: {newPattern.PersistentId}");
        Details = sb.ToString();
    }

    public override string Title => Properties.Resources.OptimizeElementsReportTitle;

    public override string Description => Properties.Resources.OptimizeElementsReportDescription;

    public override string ImageName => "CutSpeedOptimize";

    public override string Details { get; }
}
