using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Tools.Creation;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Constraints;
using Templates.Engine.Paths;

namespace Plugin.Templates.UI.Tools
{
	/// <summary>
	/// Helpers shared by tools that pick template points and the entities around them.
	/// </summary>
	internal static class ToolUtilities
	{
		/// <summary>
		/// Given angle constraint and line points, place each visual set into the dictionary
		/// </summary>
		/// <param name="selectedPattern">The template visual of the pattern containing all the template points</param>
		/// <param name="isPointValid">Given a template visual, is this point valid to create an angle here?</param>
		/// <param name="isValidEntityNeighbor">Given a template visual and entity, is it valid for the entity to be a line from this point?</param>
		/// <param name="invalidPointVisuals">Any visuals that are determined to be invalid to create an angle</param>
		/// <returns>The visual sets, keyed by template point id</returns>
		public static Dictionary<System.Guid, ControlCreationVisualSet> CreateVisualSets(TemplatePatternVisual selectedPattern, System.Func<TemplatePoint, bool> isPointValid, System.Func<TemplatePoint, Entity, bool> isValidEntityNeighbor, out List<IAvailabilityStateVisual> invalidPointVisuals)
		{
			var visualDictionary = new Dictionary<System.Guid, ControlCreationVisualSet>();
			invalidPointVisuals = new List<IAvailabilityStateVisual>();

			foreach (var pointVisualPair in selectedPattern.TemplatePointVisuals)
			{
				if (!isPointValid(pointVisualPair.Key))
				{
					invalidPointVisuals.Add(pointVisualPair.Value);
					continue;
				}

				var line1 = default(EntityVisual);
				var line2 = default(EntityVisual);

				foreach (var ent in selectedPattern.EntityVisuals)
				{
					if (!isValidEntityNeighbor(pointVisualPair.Key, ent.Key)) continue;

					// A neighbour entity goes to line1 if the first connected point lies on it,
					// otherwise to line2 if the second does; this indexes ConnectedPoints[0] and
					// [1], so isPointValid must reject points without two connections.
					if (selectedPattern.Pattern.TemplatePoints[pointVisualPair.Key.ConnectedPoints[0]].EntityMaps.Exists(m => m.EntityId == ent.Key.PersistentId))
					{
						line1 = ent.Value;
					}
					else if (selectedPattern.Pattern.TemplatePoints[pointVisualPair.Key.ConnectedPoints[1]].EntityMaps.Exists(m => m.EntityId == ent.Key.PersistentId))
					{
						line2 = ent.Value;
					}

					// Stop scanning once both lines are found; a later match for the same slot
					// would otherwise overwrite the earlier one.
					if (line1 != null && line2 != null)
						break;
				}

				// A point with only one matching line cannot form an angle, so it is marked
				// invalid rather than given a visual set.
				if (line1 == null || line2 == null)
				{
					invalidPointVisuals.Add(pointVisualPair.Value);
					continue;
				}

				var visualSet = new ControlCreationVisualSet(pointVisualPair.Value.Editor, line1, line2, pointVisualPair.Value);
				visualSet.SetVisualState(VisualAvailabilityState.Enabled, SelectionStateRenderOption.DoNotRender);
				// Keyed by point id; Add throws on a duplicate id, so the pattern's point visuals
				// must have distinct ids.
				visualDictionary.Add(pointVisualPair.Key.Id, visualSet);
			}

			return visualDictionary;
		}

		/// <summary>
		/// A point takes an angle only when it joins exactly two points, has no non-path two-point
		/// control on it, is not the end of an existing angle constraint and does not both start
		/// and end one closed path.
		/// </summary>
		public static bool IsPointValidForAngle(TemplatePoint point, TemplatePattern selectedPattern)
		{
			if (point.ConnectedPoints.Count != 2)
				return false;

			if (selectedPattern.Controls.TwoPointControls.Any(c => !c.IsPathControl && (c.StartPointId == point.Id || c.EndPointId == point.Id)))
				return false;

			if (selectedPattern.Controls.TwoPointControls.GetAngleConstraints().Any(c => c.EndPointId == point.Id))
				return false;

			if (selectedPattern.Paths.Any(p => p.FirstPointId == point.Id && p.LastPointId == point.Id))
				return false;

			return true;
		}

		public static bool PointIsOnEntity(TemplatePoint point, Entity entity)
		{
			return point.EntityMaps.Exists(m => m.EntityId == entity.PersistentId);
		}
	}
}
