/*
 * State that closes a pan during an import. It carries the DragEntitiesImporting state, which must
 * not be null.
 */
using Quaneren.Core.Geometry;
using System;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
	public class EndPanningImportingEntities : State
	{
		public EndPanningImportingEntities(DragEntitiesImporting state)
		{
			DragState = state ?? throw new ArgumentNullException(nameof(state));
		}

		public DragEntitiesImporting DragState { get; }
	}
}
