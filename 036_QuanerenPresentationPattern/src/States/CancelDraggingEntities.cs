/*
 * State carrying the entities of a drag being canceled. The collection is stored as given, with no
 * copy and no null check.
 */
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class CancelDraggingEntities : State
	{
		public CancelDraggingEntities(ReadOnlyCollection<Entity> entities)
		{
			Entities = entities;
		}


		public ReadOnlyCollection<Entity> Entities { get; }
	}
}
