/*
 * Prepare-to-drag state that adds nothing of its own. It forwards the interactive point, click
 * point and entities to PreparingToTransformEntities, so its visual guide stays null.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using System.Collections.Generic;
using System.Windows;
using Quaneren.Presentation.Core.Editors.Visuals;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class PreparingToDragEntities : PreparingToTransformEntities
	{
		public PreparingToDragEntities(IInteractivePoint interactivePoint, Point clickPoint, IEnumerable<Entity> entities) : base(interactivePoint,clickPoint, entities)
		{
		}
	}
}
