/*
 * Activates whole ControlCreationVisualSet groups instead of single point visuals, using the
 * inherited nearest-point search to decide which set to activate. The sets are built once in the
 * constructor from the selected pattern and keyed by template point Id. At most one set is held in
 * ActiveSet at a time, and Cleanup returns every set to Normal.
 */
using System;
using System.Collections.Generic;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Tools;
using Plugin.Templates.UI.Tools.Creation;
using SharpDX;
using Templates.Engine;

namespace Plugin.Templates.UI.Presentation.Visuals.Selectors
{
	public class AngleSetSelector : TemplatePointSelector
	{
		private readonly Dictionary<Guid, ControlCreationVisualSet> _visuals;

		public AngleSetSelector(Plugin.Templates.UI.TemplateEditing.IEditor editor, Func<TemplatePoint, ToolState, bool> visualValidationFunc) : base(editor, visualValidationFunc)
		{
			// Built once from the pattern selected at construction; the readonly dictionary is not
			// rebuilt later. A point qualifies only if it is valid for an angle in the pattern and
			// lies on an entity.
			_visuals = ToolUtilities.CreateVisualSets(
				SelectedPattern,
				point => ToolUtilities.IsPointValidForAngle(point, SelectedPattern.Pattern),
				ToolUtilities.PointIsOnEntity,
				out _);
		}

		public ControlCreationVisualSet ActiveSet { get; private set; }

		public override TemplatePointVisual ActivePoint
		{
			get { return ActiveSet?.Point; }
			// Non-null assignments are ignored, so only ActivateSet can make a set active;
			// assigning null just drops the reference without changing any visual state.
			set { if (value == null) ActiveSet = null; }
		}
		
		public override bool TryActivateVisual(Vector2 point, ToolState state)
		{
			var visual = GetNearestPoint(point, state);
			if (visual != null)
			{
				if (visual.State == VisualAvailabilityState.Active)
					return true;

				// The lookup throws KeyNotFoundException if no set was built for the nearest
				// point's Id.
				ActivateSet(_visuals[visual.Point.Id]);
				return true;
			}

			if (ActiveSet != null)
			{
				// On a miss the old set is demoted to Enabled without triggering a render.
				ActiveSet.SetVisualState(VisualAvailabilityState.Enabled, SelectionStateRenderOption.DoNotRender);
				ActiveSet = null;
			}
			return false;
		}

		private void ActivateSet(ControlCreationVisualSet visual)
		{
			if (ActiveSet != null)
				ActiveSet.SetVisualState(VisualAvailabilityState.Enabled, SelectionStateRenderOption.Render);
			
			ActiveSet = visual;
			ActiveSet.SetVisualState(VisualAvailabilityState.Active, SelectionStateRenderOption.Render);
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
			// base.Cleanup() sits on the left of || so it always runs, even when dirtyFlag is
			// already true.
			return base.Cleanup() || dirtyFlag;
		}
	}
}
