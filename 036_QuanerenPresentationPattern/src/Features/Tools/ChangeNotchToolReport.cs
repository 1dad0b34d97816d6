/*
 * Records a change to the tool of an entity's notches for the undo history, with fixed resource
 * title and description.
 */
#region Using Directives

using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.Elements.Shared;

#endregion

namespace Quaneren.Presentation.Pattern.Features.Tools
{
    public class ChangeNotchToolReport : OperationReport
    {
        #region Constructors

        public ChangeNotchToolReport(Entity entity, IEnumerable<Notch> notches) : base(null, null)
        {
            // The notches are handed to ChangeNotchReportHelpers.GetDetails as given, and its
            // string is stored once, so Details is never recomputed.
            Details = ChangeNotchReportHelpers.GetDetails(entity, notches);
        }

        #endregion

        #region Properties

        public override string Title => Resources.ChangeNotchToolUndoTitle;
        public override string Description => Resources.ChangeNotchToolUndoDescription;
        public override string ImageName => "Notch";
        public override string Details { get; }

        #endregion
    }
}
