/*
 * Lets the user create an arc fillet enhancer by hovering over a template point where two straight
 * entities meet and clicking it. Mouse moves try to activate a point-and-neighbours set under the
 * cursor; the active set is shared with the properties panel. The two predicates below decide
 * which sets can activate. A click checks the variable and value before accepting. GetControl then
 * builds the enhancer from the active set.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties;
using Plugin.Templates.UI.Tools.Properties.Enhancers.Fillet;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Enhancers;

namespace Plugin.Templates.UI.Tools.Creation.Enhancers.Fillet
{
	internal sealed class Tool : MultiEntityControlCreationTool
	{
		public Tool(IEditor editor) : base(editor)
		{
			Properties = new ArcFilletEnhancerProperties(editor, null, ControlType);

			SetStatusText(UI.Properties.Resources.SelectFilletStatus);
		}

		public new ArcFilletEnhancerProperties Properties { get; }

		protected override ControlProperties ControlProperties => Properties;
		public override bool CanBeCreatedWithoutSelection => false;
		public override string Name => UI.Properties.Resources.CreateArcFilletEnhancer;

		public override Type ElementType => typeof(ArcFilletEnhancer);

		protected override ControlPositionerType ControlType => ControlPositionerType.Fillet;

		protected override Cursor SubsequentStateCursor => null;

		/// <summary>
		/// The enhancer references both neighbouring entities by persistent id and the connecting
		/// point by id, so ActiveSet must be non-null when this is called.
		/// </summary>
		public override Control GetControl() => new ArcFilletEnhancer(ActiveSet.AdjacentVisual1.Entity.PersistentId, ActiveSet.AdjacentVisual2.Entity.PersistentId,
			ActiveSet.Point.Point.Id, Properties.VariableName, Properties.NativeValue);
		protected override double GetControlValue() => 0;

		protected override void HandleMouseMove(ProfileData data)
		{
			// The hand cursor appears only while a valid set is under the pointer.
			// Properties.ActiveSet is refreshed on every move, so it becomes null when nothing is
			// active.
			SetViewCursor(TryActivateSet(Editor.InputEventManager.TrackedPoint.ToVector2()) ? Cursors.Hand : null);
			Properties.ActiveSet = ActiveSet;
		}

		protected override void HandleMouseDown(ProfileData data)
		{
			if (ActiveSet == null)
			{
				return;
			}

			if (!Properties.ValidateVariableValue(Properties.VariableName))
			{
				SetStatusText(UI.Properties.Resources.VariableValueOutOfRange);
				return;
			}
			
			// When the value is out of range, NativeValue is replaced with the value ValueInRange
			// hands back, and creation then continues rather than stopping.
			if (!Properties.ValueInRange(Properties.NativeValue, out var value))
			{
				Properties.NativeValue = value;
			}

			Accept();
		}

		protected override void ChangeStateVisuals(ToolState newState)
		{
		}

		protected override bool IsPointValid(TemplatePoint point)
		{
			// A fillet needs a corner: the point must have exactly two connections, so an end
			// point with one or a junction with three is rejected. The point must also not already
			// carry a fillet enhancer.
			return point.ConnectedPoints.Count == 2 && !SelectedPattern.Pattern.Controls.Enhancers.Any(a => a.ControlType == ControlPositionerType.Fillet &&
					((ArcFilletEnhancer)a).ConnectingPointId == point.Id);
		}

		protected override bool IsValidEntityNeighbor(TemplatePoint point, Entity entity)
		{
			// Only straight segments qualify: a line entity, or a poly entity with exactly two
			// points, that passes through the point.
			return ToolUtilities.PointIsOnEntity(point, entity) && (entity is LineEntity ||
					(entity is PolyEntity polyEnt && polyEnt.Points.Count() == 2));
        }
		protected override void RequestFocus(object state)
		{
			Properties.Focus(state);
		}
	}
}
