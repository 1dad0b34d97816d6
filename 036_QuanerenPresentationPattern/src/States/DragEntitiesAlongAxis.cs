/*
 * Cancelable, continuously rendered state for dragging entities along an axis. It keeps the
 * DragEntities state it came from and a read-only view of guide render descriptions. The cancel
 * action is handed to CancelableState.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class DragEntitiesAlongAxis : CancelableState, IContinuousRenderState
	{
		public DragEntitiesAlongAxis(DragEntities previousState, List<RenderDescription> guideRenderDescriptions, System.Action cancelAction) : base(cancelAction)
		{
			// A null previous state throws. The guide list is wrapped rather than copied, so later
			// edits to that list show through here.
			PreviousState = previousState ?? throw new System.ArgumentNullException(nameof(previousState));
			GuideRenderDescriptions = guideRenderDescriptions.AsReadOnly();
		}


		public DragEntities PreviousState { get; }

		public ReadOnlyCollection<RenderDescription> GuideRenderDescriptions { get; }

	}
}
