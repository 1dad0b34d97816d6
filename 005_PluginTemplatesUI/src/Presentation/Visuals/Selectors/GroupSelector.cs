/*
 * Activates a pattern group, meaning its insertion point together with its member entities, when
 * the pointer is near that group's insertion point. Each group is wrapped in a GroupVisual keyed
 * by its insertion point Id. The inherited nearest-point search picks the point, and that Id
 * selects the group. Only one group is active at a time, and Cleanup resets every group to Normal.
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
	public class GroupSelector : TemplatePointSelector
	{
		private readonly Dictionary<Guid, GroupVisual> _visuals;

		public GroupSelector(Plugin.Templates.UI.TemplateEditing.IEditor editor, Func<TemplatePoint, ToolState, bool> visualValidationFunc) : base(editor, visualValidationFunc)
		{
			// Each GroupVisual pairs the insertion point's visual with the entity visuals whose
			// PersistentId appears in the group's Entities list. ToDictionary throws if two groups
			// share an InsertionPointId, and the TemplatePoints lookup throws if an insertion
			// point is missing.
			_visuals = SelectedPattern.Pattern.Groups
				.Select(g => new GroupVisual(g, SelectedPattern.TemplatePointVisuals[SelectedPattern.Pattern.TemplatePoints[g.InsertionPointId]], SelectedPattern.EntityVisuals.Values.Where(e => g.Entities.Exists(ent => e.Entity.PersistentId == ent)).ToList()))
				.ToDictionary(g => g.Group.InsertionPointId);
		}

		public GroupVisual ActiveGroup { get; private set; }

		public override TemplatePointVisual ActivePoint
		{
			get { return ActiveGroup?.InsertionPoint; }
			// Only null is honoured; it clears ActiveGroup without touching visual states.
			set { if (value == null) ActiveGroup = null; }
		}

		public override bool TryActivateVisual(Vector2 point, ToolState state)
		{
			var visual = GetNearestPoint(point, state);
			if (visual != null)
			{
				if (visual.State == VisualAvailabilityState.Active) 
					return true;

				// Throws KeyNotFoundException when the nearest point is not any group's insertion
				// point.
				ActivateGroup(_visuals[visual.Point.Id]);
				return true;
			}

			if (ActiveGroup != null)
			{
				ActiveGroup.SetVisualState(VisualAvailabilityState.Enabled, SelectionStateRenderOption.DoNotRender);
				ActiveGroup = null;
			}
			return false;
		}

		private void ActivateGroup(GroupVisual visual)
		{
			if (ActiveGroup != null)
				ActiveGroup.SetVisualState(VisualAvailabilityState.Enabled, SelectionStateRenderOption.Render);

			ActiveGroup = visual;
			// Unlike the demotion above, this uses the overload without a render option.
			ActiveGroup.SetVisualState(VisualAvailabilityState.Active);
		}

		public override bool Cleanup()
		{
			var dirtyFlag = false;
			foreach (var v in _visuals)
			{
				if (v.Value.State != VisualAvailabilityState.Normal)
				{
					dirtyFlag = true;
					v.Value.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.Render);
				}
			}
			// Base cleanup runs first and unconditionally; the result is true if either reset
			// anything.
			return base.Cleanup() || dirtyFlag;
		}
	}
}
