/*
 * Describes an arc geometry change for the undo/redo history. The single-entity constructor writes
 * a text block of the old arc's values and then a block for its replacement, which may be a circle
 * or an arc. The multi-entity constructor passes the old and new entity lists to
 * EntityReportHelpers instead. Title, description and icon come from fixed resources.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
    /// <summary>
    /// Report when setting Arc geometry
    /// </summary>
    public class ArcGeometryReport : OperationReport
    {
        public ArcGeometryReport(ArcEntity oldEntity, CurveEntity newEntity)
        {
            // Numbers use the F3 format, so a radius of 2.5 appears as "Radius: 2.500"; the
            // trailing blank line separates the old block from the new one.
            var details =
                string.Format("{0}:\n", oldEntity.PersistentId)
                + string.Format("Center: {0:F3}\n", oldEntity.Center)
                + string.Format("Start Angle: {0:F3}\n", oldEntity.StartAngle)
                + string.Format("Sweep Angle: {0:F3}\n", oldEntity.SweepAngle)
                + string.Format("Radius: {0:F3}\n\n", oldEntity.Radius);

            // A CurveEntity that is neither a circle nor an arc adds nothing, so Details then
            // holds only the old arc's block.
            switch (newEntity)
            {
                // A circle has no start angle, so its block omits that line and takes the sweep
                // from Circle2d geometry; this case arises when the sweep setter turns an arc into
                // a circle.
                case CircleEntity circle:
                    details +=
                        string.Format("{0}:\n", circle.PersistentId)
                        + string.Format("Center: {0:F3}\n", circle.Center)
                        + string.Format("Sweep Angle: {0:F3}\n", circle.Geometry.Sweep)
                        + string.Format("Radius: {0:F3}", circle.Radius);
                    break;
                case ArcEntity arc:
                    details += string.Format("{0}:\n", arc.PersistentId)
                               + string.Format("Center: {0:F3}\n", arc.Center)
                               + string.Format("Start Angle: {0:F3}\n", arc.StartAngle)
                               + string.Format("Sweep Angle: {0:F3}\n", arc.SweepAngle)
                               + string.Format("Radius: {0:F3}", arc.Radius);
                    break;
            }

            Details = details;
        }

        public ArcGeometryReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
        {
            // The multi-entity form passes an empty string as the helper's first argument.
            Details = EntityReportHelpers.BuildEntityIdentificationList("", oldEntities, newEntities);
        }

        public override string Title
        {
            get { return Resources.ChangeArcGeometryUndoTitle; }
        }

        public override string Description
        {
            get { return Resources.ChangeArcGeometryUndoDescription; }
        }

        public override string ImageName
        {
            get { return "Arc"; }
        }

        public override string Details { get; }
    }
}
