/*
 * Undo/redo report for line geometry changes. It gives a fixed title, description and image, and a
 * Details text that depends on which constructor was used.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Line
{
  public class LineGeometryReport : OperationReport
  {
    public LineGeometryReport(LineEntity oldEntity, LineEntity newEntity) : base(null, null)
    {
      // Lists the old line, then a blank line, then the new one. Each line is shown as its
      // persistent id followed by its start and end, formatted with three decimals.
      Details = $"{oldEntity.PersistentId}:\n" +
                $"Start: {oldEntity.Start:F3}\n" +
                $"End: {oldEntity.End:F3}\n\n" +
                $"{newEntity.PersistentId}:\n" +
                $"Start: {newEntity.Start:F3}\n" +
                $"End: {newEntity.End:F3}";
    }

    public LineGeometryReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities) : base(null, null)
    {
      Details = EntityReportHelpers.BuildEntityIdentificationList("", oldEntities, newEntities);
    }

    public override string Title { get { return Resources.ChangeLineGeometryUndoTitle; } }

    public override string Description { get { return Resources.ChangeLineGeometryUndoDescription; } }

    public override string ImageName { get { return "Line"; } }

    public override string Details { get; }
  }
}
