/*
 * Produces the undo/redo entry for notches placed evenly along a continuous entity. Two
 * constructors cover two ways of describing the spacing: a start and end distance with a count, or
 * a position with a repeat interval. Both start from the shared notch description in
 * GetCommonHeader, add their own lines, and set Details from that header and the entity. The title
 * and description are the same in both modes.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public class EvenlySpacedNotchCreationToolReport : OperationReport
	{
		public EvenlySpacedNotchCreationToolReport(
			ContinuousEntity entity,
			Notch notch,
			string lengthUnitsLabel,
			string distanceFromStart,
			DistanceUnits distanceFromStartUnits,
			string distanceFromEnd,
			DistanceUnits distanceFromEndUnits,
			int count
		)
		{
			// Each distance is shown as typed, followed by "(%)" when its units are Percentage and
			// by lengthUnitsLabel otherwise; for example "10" in Percentage and "25" with label
			// "mm" give "Distance From Start: 10 (%)" and "Distance From End: 25 mm".
			var header = GetCommonHeader(entity, notch)
				+ "Distance From Start: " + distanceFromStart + " " + (distanceFromStartUnits == DistanceUnits.Percentage ? "(%)" : lengthUnitsLabel)
				+ "\nDistance From End: " + distanceFromEnd + " " + (distanceFromEndUnits == DistanceUnits.Percentage ? "(%)" : lengthUnitsLabel)
				+ "\n" + string.Format("Count: {0}", count);

			Title = Resources.CreateEvenlySpacedNotchesUndoTitle;
			Description = Resources.CreateEvenlySpacedNotchesUndoDescription;
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
		}

		public EvenlySpacedNotchCreationToolReport(
			ContinuousEntity entity,
			Notch notch,
			string lengthUnitsLabel,
			string position,
			DistanceUnits positionUnits,
			string every,
			DistanceUnits everyUnits
		)
		{
			var header = GetCommonHeader(entity, notch)
				+ "Position: " + position + " " + (positionUnits == DistanceUnits.Percentage ? "(%)" : lengthUnitsLabel)
				+ "\nEvery: " + every + " " + (everyUnits == DistanceUnits.Percentage ? "(%)" : lengthUnitsLabel);

			Title = Resources.CreateEvenlySpacedNotchesUndoTitle;
			Description = Resources.CreateEvenlySpacedNotchesUndoDescription;
			Details = EntityReportHelpers.BuildEntityIdentificationList(header, new[] { entity });
		}

		/// <summary>
		/// Every line, the last included, ends in "\n", so the constructors can append their own
		/// lines straight after it; the notch's own position fields are listed alongside the
		/// element's arc length.
		/// </summary>
		private static string GetCommonHeader(ContinuousEntity entity, Notch notch)
		{
			return string.Format("{0}: {1}\n", "Style", notch.Style)
				+ string.Format("{0}: {1:F3}\n", "Depth", notch.Depth)
				+ string.Format("{0}: {1:F3}\n", "Width", notch.Width)
				+ "Layer: " + notch.Layer.Name + "\n"
				+ string.Format("{0}: {1}\n", "ExecutionStyle", notch.ExecutionStyle)
				+ string.Format("{0}: {1:F3}\n", "Distance", notch.Position.Distance)
				+ string.Format("{0}: {1}\n", "DistanceUnits", notch.Position.DistanceUnits)
				+ string.Format("{0}: {1}\n", "Placement", notch.Position.Placement)
				+ string.Format("{0}: {1}\n", "Side", notch.Position.Side)
				+ string.Format("Element Length: {0:F3}\n", entity.GetArcLength());
		}

		public override string Title { get; }
		public override string Description { get; }

		public override string ImageName => "NotchMultiple";

		public override string Details { get; }
	}
}
