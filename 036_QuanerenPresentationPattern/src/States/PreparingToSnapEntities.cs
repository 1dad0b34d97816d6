/*
 * State entered before snapping entities. It holds the interactive point, the entities and the
 * previous state, all stored as given, with no null checks and no copies.
 */
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class PreparingToSnapEntities : State
	{
		public PreparingToSnapEntities(IInteractivePoint interactivePoint, ReadOnlyCollection<Entity> entities, State previousState)
		{
			InteractivePoint = interactivePoint;
			Entities = entities;
			PreviousState = previousState;
		}


		public IInteractivePoint InteractivePoint { get; }

		public ReadOnlyCollection<Entity> Entities { get; }

		public State PreviousState { get; }
	}
}
