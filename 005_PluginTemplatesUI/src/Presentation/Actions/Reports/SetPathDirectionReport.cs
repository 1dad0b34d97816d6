/*
 * Undo/redo report for setting a path's start point. Details is "Start point: " followed by the
 * given TemplatePoint's string form; title, description and icon name come from fixed resources.
 */
using Quaneren.Presentation.Core.UndoRedo;
using Plugin.Templates.UI.Properties;
using Templates.Engine;

namespace Plugin.Templates.UI.Presentation.Actions.Reports
{
    public class SetPathDirectionReport : OperationReport
    {
        public SetPathDirectionReport(TemplatePoint point) : base(null, null)
        {
            Details = string.Format("Start point: {0}", point);
        }

        public override string Title => Resources.SetPathStartTitle;

        public override string Description => Resources.SetPathStartDescription;

        public override string ImageName => "StartPoint";

        public override string Details { get; }
    }
}
