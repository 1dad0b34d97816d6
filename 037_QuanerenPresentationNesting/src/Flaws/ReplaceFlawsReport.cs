/*
 * Undo/redo report for replacing a nest's flaws. Its details give the flaw counts before and
 * after.
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;
using System;

namespace Quaneren.Presentation.Nesting.Flaws
{
    public class ReplaceFlawsReport : OperationReport
    {
        public   ReplaceFlawsReport(Nest oldNest, Nest newNest)
          : base(null, null)
        {
            // For example: "3 old flaws, 5 new flaws."
            Details = String.Format("{0} old flaws, {1} new flaws.", oldNest.Material.Flaws.Count, newNest.Material.Flaws.Count);
        }

        public override string  Title       => Resources.ChangeFlaws;
        public override string  Description => Resources.FlawsWereChanged;
        public override string  ImageName   => "Flaws";
        public override string  Details     { get; }
    }
}
