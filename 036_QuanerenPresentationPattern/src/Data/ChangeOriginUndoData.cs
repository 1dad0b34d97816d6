/*
 * Holds the entities from before and after an origin change, along with the displacement applied.
 */
namespace Quaneren.Presentation.Pattern.Data
{
	using System.Collections.ObjectModel;
	using Quaneren.Core.Entities;
	using Quaneren.Core.Geometry;

	public class ChangeOriginUndoData
	{
		public ChangeOriginUndoData(ReadOnlyCollection<Entity> oldEntities, ReadOnlyCollection<Entity> newEntities, Point2d displacement)
		{
			OldEntities = oldEntities;
			NewEntities = newEntities;
			Displacement = displacement;
		}

		public ReadOnlyCollection<Entity> OldEntities { get; }

		public ReadOnlyCollection<Entity> NewEntities { get; }

		public Point2d Displacement { get; }
	}
}
