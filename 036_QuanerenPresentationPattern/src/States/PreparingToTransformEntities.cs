/*
 * Base for the prepare-to-transform states. It keeps the interactive point, the click position, a
 * copied read-only list of entities and an optional visual guide, and it opts out of the mouse
 * capture interface.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;

namespace Quaneren.Presentation.Pattern.States
{
	public abstract class PreparingToTransformEntities : State
	{
		protected PreparingToTransformEntities(IInteractivePoint interactivePoint, Point clickPoint, IEnumerable<Entity> entities, IVisualGuide visualGuide = null)
		{
			InteractivePoint = interactivePoint;
			ClickPoint = clickPoint;
			// Snapshot of the entities, so later changes to the caller's sequence are not seen; a
			// null sequence throws.
			Entities = entities.ToList().AsReadOnly();
			VisualGuide = visualGuide;
		}


		public IInteractivePoint InteractivePoint { get; }

		public Point ClickPoint { get; }

		public ReadOnlyCollection<Entity> Entities { get; }

		public IVisualGuide VisualGuide { get; }

		/// <summary>
		/// Fixed to true here; none of the three shown subclasses override it.
		/// </summary>
		public override bool IgnoreMouseCaptureInterface => true;
	}
}
