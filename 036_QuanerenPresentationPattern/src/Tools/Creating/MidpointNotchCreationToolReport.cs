/*
 * Produces the undo/redo entry for a notch at an entity's midpoint that was added, removed or
 * replaced. The constructor describes the notch and the entity's arc length, then picks the title,
 * description and image from the action. Last, it stores the identification list as Details.
 */
using System;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class MidpointNotchCreationToolReport : OperationReport
	{
		public MidpointNotchCreationToolReport(ContinuousEntity entity, Notch notch, NotchCreationToolAction action)
		{
			// Unlike the evenly spaced report, the last line here has no trailing newline, because
			// nothing is appended after it.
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

			// Added and Replaced share the "NotchMidpoint" image, while Removed shows "Delete";
			// any other action value throws before Details is assigned, so no report object is
			// produced.
			switch (action) {
				case NotchCreationToolAction.Added:
					Title = Resources.CreateMidPointNotchUndoTitle;
					Description = Resources.CreateMidPointNotchUndoDescription;
					ImageName = "NotchMidpoint";
					break;
				case NotchCreationToolAction.Removed:
					Title = Resources.RemoveMidPointNotchUndoTitle;
					Description = Resources.RemoveMidPointNotchUndoDescription;
					ImageName = "Delete";
					break;
				case NotchCreationToolAction.Replaced:
					Title = Resources.ReplaceMidPointNotchUndoTitle;
					Description = Resources.ReplaceMidPointNotchUndoDescription;
					ImageName = "NotchMidpoint";
					break;
				default:
					throw new ArgumentOutOfRangeException("action", action, null);
			}

			Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
		}

		public override string Title { get; }
		public override string Description { get; }

		public override string ImageName { get; }

		public override string Details { get; }
	}
}
