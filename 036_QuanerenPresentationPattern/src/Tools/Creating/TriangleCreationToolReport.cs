/*
 * Undo report for triangle creation that identifies the affected entities beneath a header listing
 * the triangle's vertices. One constructor names only the triangle entity. The other lists the
 * created entities but still takes the header from the rebuilt triangle.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public class TriangleCreationToolReport : OperationReport
    {
        public TriangleCreationToolReport(PolyEntity entity)
            : base(null, null)
        {
            string header = GetHeader(entity);
            Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
        }

        /// <param name="entities">These are the entities created.</param>
        /// <param name="entity">This is the entity containing the rebuilt triangle.</param>
        public TriangleCreationToolReport(ReadOnlyCollection<Entity> entities, PolyEntity entity)
            : base(null, null)
        {
            string header = GetHeader(entity);
            Details = EntityReportHelpers.BuildEntityIdentificationList(header, entities);
        }

        /// <summary>
        /// Numbers each vertex with its coordinates to three decimals, one per line, as in "0:
        /// 1.000, 2.500". Aggregate without a seed throws on an entity with no points.
        /// </summary>
        private string GetHeader(PolyEntity entity)
        {
            return entity.Geometry.Points
                .Select((p, i) => string.Format("{0}: {1:F3}, {2:F3}", i, p.X, p.Y))
                .Aggregate((s1, s2) => s1 + "\n" + s2);
        }

        #region Overrides of OperationReport

        public override string Title { get { return Resources.TriangleCreationToolUndoTitle; } }
        public override string Description { get { return Resources.TriangleCreationToolUndoDescription;} }
        public override string ImageName { get { return "Triangle"; } }
        public override string Details { get; }

        #endregion
    }
}
