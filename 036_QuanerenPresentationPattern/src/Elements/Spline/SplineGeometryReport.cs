/*
 * Builds the undo record for a spline geometry change, with a fixed localized title and
 * description and details giving each entity's persistent id and control-point count.
 */
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    public class SplineGeometryReport : OperationReport
    {
        /// <summary>
        /// Both entities are read here, so passing null for either throws.
        /// </summary>
        public SplineGeometryReport(SplineEntity oldEntity, SplineEntity newEntity) : base(null, null)
        {
            Details = $"{oldEntity.PersistentId}:\n"
                      + $"Points: {oldEntity.ControlPoints.Count()}\n\n"
                      + $"{newEntity.PersistentId}:\n"
                      + $"Points: {newEntity.ControlPoints.Count()}";
        }

        public override string Title => Properties.Resources.ChangeSplineGeometryUndoTitle;
        public override string Description => Properties.Resources.ChangeSplineGeometryUndoDescription;
        public override string ImageName => "Spline";
        public override string Details { get; }
    }
}
