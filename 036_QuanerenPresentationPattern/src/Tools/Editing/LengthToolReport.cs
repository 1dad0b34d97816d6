/*
 * Undo report for a length change; it takes a map from each original entity to its replacement and
 * describes the entered length, its unit and whether connections were kept.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public class LengthToolReport : OperationReport
    {
        public LengthToolReport(Dictionary<Entity, Entity> entities, string length, DistanceUnits lengthUnits, string lengthUnitsLabel, bool isStayingConnected)
            : base(null, null)
        {
            // Percentage lengths show "(%)" instead of the supplied label, giving for example "50
            // (%)", or "12.5 mm" when the label is "mm".
            var message = $"Length: {length} {(lengthUnits == DistanceUnits.Percentage ? "(%)" : lengthUnitsLabel)}\n" +
                          $"Staying Connected: {isStayingConnected}";

            // Dictionary Keys and Values enumerate in matching order, so the old and new lists
            // line up entry by entry.
            Details = EntityReportHelpers.BuildEntityIdentificationList(message, entities.Keys, entities.Values);
        }
        
        public override string Title => Resources.LengthToolUndoTitle;
        public override string Description => Resources.LengthToolUndoDescription;
        public override string ImageName => "Length";
        public override string Details { get; }
    }
}
