/*
 * Builds the undo/redo report for anchor operations. The three-argument constructor describes
 * creating an anchor: a header of the anchor's properties, the entities it replaced, then the new
 * elements. The two-argument constructor describes converting an anchor back into elements: only
 * the header and one entity list. Title and Description are fixed resource strings chosen by the
 * constructor, and Details is assembled once through EntityReportHelpers.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public class AnchorCreationToolReport : Core.UndoRedo.OperationReport
    {
        public AnchorCreationToolReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities, Anchor anchor)
        {
            Title = Properties.Resources.CreateAnchorUndoTitle;
            Description = Properties.Resources.CreateAnchorUndoDescription;

            // The anchor header and the old entities share one block, so the anchor's settings
            // appear directly above the elements that existed before the anchor was created.
            var oldEntitiesStringList = EntityReportHelpers.BuildEntityIdentificationList(GetDetailsHeader(anchor), oldEntities);
            var newEntitiesStringList = EntityReportHelpers.BuildEntityIdentificationList("New elements:", newEntities);

            Details = EntityReportHelpers.BuildLineSeparatedAggregate(oldEntitiesStringList, newEntitiesStringList);
        }

        public AnchorCreationToolReport(IEnumerable<Entity> entities, Anchor anchor)
        {
            Title = Properties.Resources.ConvertAnchorToElementsUndoTitle;
            Description = Properties.Resources.ConvertAnchorToElementsUndoDescription;

            Details = EntityReportHelpers.BuildEntityIdentificationList(GetDetailsHeader(anchor), entities);
        }

        public override string Title { get; }

        public override string Description { get; }

        public override string ImageName => "Anchor";

        public override string Details { get; }

        /// <summary>
        /// Numeric values use the F3 format, so a length of 12.34567 prints as 12.346. Layer reads
        /// anchor.Layer.Name, so the anchor must have a layer.
        /// </summary>
        private static string GetDetailsHeader(Anchor anchor)
        {
            return EntityReportHelpers.BuildLineSeparatedAggregate(
                $"Style: {anchor.EntityType}",
                "Layer: " + anchor.Layer.Name,
                $"Length: {anchor.Length:F3}",
                $"Radius: {anchor.Radius:F3}",
                $"Count: {anchor.Count}",
                $"Distance From Start: {anchor.DistanceFromStart:F3}",
                $"Distance From End: {anchor.DistanceFromEnd:F3}");
        }
    }
}
