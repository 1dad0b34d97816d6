/*
 * Undo/redo report for a change to a polyline's geometry. The constructor builds Details once from
 * both entities' persistent IDs and point counts, followed by the caller's editDetails text.
 * Title, description and image come from fixed resources, and the base receives null for both of
 * its arguments.
 */
using System.Linq;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Poly
{
    public class PolyGeometryReport : OperationReport
    {
        public PolyGeometryReport(PolyEntity oldEntity, PolyEntity newEntity, string editDetails) : base(null, null)
        {
            // Points.Count() is the LINQ Count, so each entity's point sequence is enumerated once
            // here.
            Details = $"{oldEntity.PersistentId}:\n" +
                      $"Points: {oldEntity.Points.Count()}\n\n" +
                      $"{newEntity.PersistentId}:\n" +
                      $"Points: {newEntity.Points.Count()}\n\n" +
                      $"{editDetails}";
        }

        public override string Title => Resources.ChangePolyGeometryUndoTitle;
        public override string Description => Resources.ChangePolyGeometryUndoDescription;
        public override string ImageName => "Polyline";
        public override string Details { get; }
    }
}
