/*
 * Undo report for a rotation about the centroid. It records the affected entities and the angle,
 * and lists each entity under an angle header.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;
using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CommitRotatedEntitiesAboutCentroidReport : OperationReport
    {
        public CommitRotatedEntitiesAboutCentroidReport(IReadOnlyCollection<Entity> entities, Double angle)
            : base(null, null)
        {
            base.SetItems(entities);

            // The angle is written with six decimals, for example 0.5 becomes "Angle: 0.500000".
            String cornerDetails = $"Angle: {angle:F6}";
            Details = EntityReportHelpers.BuildEntityIdentificationList(cornerDetails, entities);
        }

        /// <summary>
        /// GetTitle chooses the title from the two rotation resource strings.
        /// </summary>
        public override String Title => GetTitle(Resources.RotateElementCentroid, Resources.RotateElementsCentroid);

        public override String Description => Resources.RotateElementsCentroidDescription;

        public override String ImageName => "RotateCCW";

        public override String Details { get; }
    }
}
