/*
 * Holds the entities from before and after a perimeter type change, along with the new type; the
 * old type is not stored.
 */
namespace Quaneren.Presentation.Pattern.Data
{
	using System.Collections.Generic;
	using Quaneren.Core;
	using Quaneren.Core.Entities;

	public class ChangePerimeterTypeUndoData
	{
		public ChangePerimeterTypeUndoData(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities, PerimeterType newPerimeterType)
		{
			OldEntities = oldEntities;
			NewEntities = newEntities;
			NewPerimeterType = newPerimeterType;
		}

		public IReadOnlyCollection<Entity> OldEntities { get; }

		public IReadOnlyCollection<Entity> NewEntities { get; }

		public PerimeterType NewPerimeterType { get; }
	}
}
