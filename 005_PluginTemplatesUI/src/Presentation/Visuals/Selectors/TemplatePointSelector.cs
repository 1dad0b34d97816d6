/*
 * Finds and activates the template point visual nearest to a view position within a snapping
 * tolerance. Candidates are the selected pattern's point visuals that are enabled for the given
 * ToolState. TryActivateVisual promotes the hit to Active and demotes the previous one, or clears
 * the active point on a miss. Derived selectors reuse GetNearestPoint and override ActivePoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Tools;
using SharpDX;
using Templates.Engine;

namespace Plugin.Templates.UI.Presentation.Visuals.Selectors
{
	public class TemplatePointSelector : Selector<TemplatePoint, TemplatePointVisual>
	{
		public TemplatePointSelector(Plugin.Templates.UI.TemplateEditing.IEditor editor, Func<TemplatePoint, ToolState, bool> visualValidationFunc, double? snappingTolerance = null)
			: base(editor, visualValidationFunc)
		{
			// An explicit tolerance takes precedence; null falls back to the editor's
			// SnappingTolerance.
			_snappingTolerance = snappingTolerance ?? editor.SnappingTolerance;
		}


		/// <summary>
		/// Virtual so derived selectors can map the active point onto their own active group or
		/// set.
		/// </summary>
		public virtual TemplatePointVisual ActivePoint { get; set; }

		protected override IReadOnlyDictionary<TemplatePoint, TemplatePointVisual> GetVisuals()
		{
			return SelectedPattern.TemplatePointVisuals;
		}

		protected override Guid GetKeyId(TemplatePoint item)
		{
			return item.Id;
		}

		public override bool TryActivateVisual(Vector2 point, ToolState state)
		{
			var visual = GetNearestPoint(point, state);
			if (visual != null)
			{
				if (visual.State == VisualAvailabilityState.Active)
					return true;

				ActivatePoint(visual);
				return true;
			}

			if (ActivePoint != null)
			{
				ActivePoint.SetVisualState(VisualAvailabilityState.Enabled, SelectionStateRenderOption.DoNotRender);
				ActivePoint = null;
			}
			return false;
		}

		protected TemplatePointVisual GetNearestPoint(Vector2 point, ToolState state)
		{
			var minDistance = double.PositiveInfinity;
			TemplatePointVisual nearest = null;

			// EnabledMap comes from the base selector and is indexed by state and then by point
			// Id.
			var visuals = GetVisuals().Where(p => EnabledMap[state][GetKeyId(p.Key)]);

			foreach (var kvp in visuals)
			{
				// Template points are relative to the pattern, so the pattern Location is added
				// before projecting into view coordinates, where the distance is measured.
				var test = Editor.Canvas.Viewer.GetViewPoint((kvp.Key.Point + SelectedPattern.Pattern.Location).ToVector2());
				var distance = (point - test).Length();
				if (distance > _snappingTolerance) continue;
				// Ties keep the earlier point. With tolerance 5 and distances 7, 4, 4, the 7 is
				// skipped, the first 4 is taken, and the second 4 is not strictly smaller.
				if (distance >= minDistance) continue;

				minDistance = distance;
				nearest = kvp.Value;
			}
			return nearest;
		}

		private void ActivatePoint(TemplatePointVisual visual)
		{
			if (ActivePoint != null)
				ActivePoint.SetVisualState(VisualAvailabilityState.Enabled, SelectionStateRenderOption.Render);

			ActivePoint = visual;
			// Uses the overload without a render option; the previous point was demoted with
			// Render.
			ActivePoint.SetVisualState(VisualAvailabilityState.Active);
		}

		private readonly double _snappingTolerance;
	}
}
