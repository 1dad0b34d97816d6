/*
 * Produces the undo/redo entry when one notch is added to or removed from a continuous entity. The
 * notch's properties and the entity's arc length form the header, the action chooses the title,
 * description and image, and the single-entity identification list becomes Details.
 */
using System;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class SingleNotchCreationToolReport : OperationReport
	{
		public SingleNotchCreationToolReport(ContinuousEntity entity, Notch notch, NotchCreationToolAction action)
		{
			var header = string.Format("{0}: {1}\n", "Style", notch.Style)
				+ string.Format("{0}: {1:F3}\n", "Depth", notch.Depth)
				+ string.Format("{0}: {1:F3}\n", "Width", notch.Width)
				+ "Layer: " + notch.Layer.Name + "\n"
				+ string.Format("{0}: {1}\n", "ExecutionStyle", notch.ExecutionStyle)
				+ string.Format("{0}: {1:F3}\n", "Distance", notch.Position.Distance)
				+ string.Format("{0}: {1}\n", "DistanceUnits", notch.Position.DistanceUnits)
				+ string.Format("{0}: {1}\n", "Placement", notch.Position.Placement)
				+ string.Format("{0}: {1}\n", "Side", notch.Position.Side)
				+ string.Format("Element Length: {0:F3}", entity.GetArcLength());

			// Only Added and Removed are handled; any other NotchCreationToolAction value, such as
			// Replaced, throws ArgumentOutOfRangeException, unlike in the midpoint report, which
			// accepts Replaced.
			switch (action) {
				case NotchCreationToolAction.Added:
					Title = Resources.CreateSingleNotchUndoTitle;
					Description = Resources.CreateSingleNotchUndoDescription;
					ImageName = "Notch";
					break;
				case NotchCreationToolAction.Removed:
					Title = Resources.RemoveSingleNotchUndoTitle;
					Description = Resources.RemoveSingleNotchUndoDescription;
					ImageName = "Delete";
					break;
				default:
					throw new ArgumentOutOfRangeException("action", action, null);
			}

			// This line is reached only after the switch succeeds, so Details is never built for
			// an unsupported action.
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
		}

		public override string Title { get; }
		public override string Description { get; }

		public override string ImageName { get; }

		public override string Details { get; }
	}
}
