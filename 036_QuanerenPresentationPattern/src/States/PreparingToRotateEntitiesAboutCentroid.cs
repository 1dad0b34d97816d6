/*
 * Prepare-to-rotate-about-centroid state that adds nothing of its own. It forwards the interactive
 * point, click point, entities and visual guide unchanged to PreparingToTransformEntities.
 */
using System.Collections.Generic;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class PreparingToRotateEntitiesAboutCentroid : PreparingToTransformEntities
	{
		public PreparingToRotateEntitiesAboutCentroid(IInteractivePoint interactivePoint, Point clickPoint, IEnumerable<Entity> entities, IVisualGuide visualGuide) : base(interactivePoint, clickPoint,
			entities, visualGuide)
		{
		}
	}
}
