/*
 * Creates a horizontal or vertical expander in two clicks. Before the first click, moving the
 * mouse sets the split position as a percentage of the pattern bounds. After it (state Initial),
 * the side of the split the mouse is on picks the positive or negative direction, and the next
 * click accepts. The panel button's AdvanceCreationCommand drives the same steps. Property changes
 * recompute which template points are affected and rebuild the preview. The State setter keeps the
 * panel's direction editability and button text in step.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties;
using Plugin.Templates.UI.Tools.Properties.Expanders;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Expanders;
using Templates.Engine.Utilities;

namespace Plugin.Templates.UI.Tools.Creation.Expanders
{
	internal abstract class ExpanderCreationTool : ControlCreationTool
	{
		protected ExpanderCreationTool(IEditor editor)
			: base(editor)
		{
			// Any property change recomputes affected points without a separate render and
			// rebuilds the preview. Direction can only be changed once the split position is
			// fixed.
			Properties = new ExpanderProperties(editor, null, ControlType, PositiveDirection, NegativeDirection)
			{
				PropertyChangedAction = () =>
				{
					CalculateAffectedPoints(false);
					ModifyVisual();
				},
				CanChangeDirectionFunction = () => State == ToolState.Initial
			};

			SetStatusText(UI.Properties.Resources.DragExpanderStatus);
			SetExpanderCursor();

			CreationVisual = new RenderDescriptions();
		}

		protected abstract ControlDirection PositiveDirection { get; }
		protected abstract ControlDirection NegativeDirection { get; }

		public new ExpanderProperties Properties { get; }
		protected override ControlProperties ControlProperties => Properties;

		public sealed override bool CanBeCreatedWithoutSelection => false;

		/// <summary>
		/// Reads "Create" while choosing the direction, which is the step that accepts, and
		/// "Continue" otherwise.
		/// </summary>
		public string CreationText => State != ToolState.Initial ? UI.Properties.Resources.Continue : UI.Properties.Resources.Create;
		
		private RelayCommand _advanceCreationCommand;
		/// <summary>
		/// Created lazily so the panel view bound to this tool shares one command instance.
		/// </summary>
		public RelayCommand AdvanceCreationCommand => _advanceCreationCommand ?? (_advanceCreationCommand = new RelayCommand(AdvanceCreation, false));

		protected override ToolState State
		{
			get => base.State;
			// The notifications let the panel re-query CanChangeDirectionFunction and CreationText
			// after every state change.
			set
			{
				base.State = value;
				Properties.RaiseCanChangeDirectionChanged();
				RaisePropertyChanged(() => CreationText);
			}
		}

		public override Type ElementType => typeof(Expander);


		private object _view;
		/// <summary>
		/// The panel view is built once on first access, with this tool as its data context.
		/// </summary>
		public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

		private bool IsVertical => ControlType == ControlPositionerType.Vertical;

		protected sealed override double GetControlValue()
		{
			return 0;
		}

		public override Control GetControl()
		{
			return new Expander(Properties.Fraction, Properties.Direction, Properties.VariableName, Properties.NativeValue);
		}

		protected override Cursor SubsequentStateCursor => null;

		/// <summary>
		/// The first call fixes the position and moves to direction choice. The second call
		/// accepts. In any other state it does nothing.
		/// </summary>
		private void AdvanceCreation()
		{
			if (State == ToolState.None)
			{
				SetStatusText(UI.Properties.Resources.SetExpanderDirectionStatus);
				State = ToolState.Initial;
				SetViewCursor(SubsequentStateCursor);
			}
			else if (State == ToolState.Initial)
			{
				Accept();
			}
		}

		protected override void HandleMouseDown(ProfileData data)
		{
			AdvanceCreation();
		}


		protected override void HandleMouseMove(ProfileData data)
		{
			TrackedPoint = GetCanvasPoint(Editor.InputEventManager.TrackedPoint.ToVector2());
			var patternBounds = SelectedPattern.Pattern.GetPresentationBounds();
			var point = TrackedPoint.ToVector2();
			// The fraction is the mouse position along the expander's axis within the pattern's
			// presentation bounds.
			var fraction = EngineUtilities.GetMouseFraction(IsVertical, point.X, point.Y, patternBounds);

			if (State == ToolState.None)
			{
				Properties.Percentage = fraction * 100;
			}
			else if (State == ToolState.Initial)
			{
				// For a horizontal expander, being right of the split selects positive (Right).
				// For a vertical one, a smaller fraction is higher, so it selects positive (Up).
				// When the fraction equals the split exactly, neither direction changes.
				if ((!IsVertical && fraction > Properties.Fraction) || (IsVertical && fraction < Properties.Fraction))
				{
					Properties.PositiveValueChecked = true;
				}
				else if ((!IsVertical && fraction < Properties.Fraction) || (IsVertical && fraction > Properties.Fraction))
				{
					Properties.NegativeValueChecked = true;
				}
			}
		}

		protected override void ModifyVisual()
		{
			var visual = ControlVisualBuilder.BuildExpanderRenderDescriptions(
				Editor.GetVisualDependencies(), IsVertical,
				Properties.Fraction, Canvas.Viewer.ScaleFactor, Properties.Direction,
				SelectedPattern.Pattern, PatternLocationTransform, "", Brush, State == ToolState.Initial);
			// The previous preview is replaced on the canvas first. CreationVisual is then
			// refilled, so the next call removes exactly what this one drew.
			Canvas.ReplaceRenderDescriptions(CreationVisual, visual, false);

			CreationVisual.Clear();
			CreationVisual.AddRange(visual);
		}

		/// <summary>
		/// This does nothing until the direction step, so point highlighting never appears while
		/// the split position is still following the mouse.
		/// </summary>
		private void CalculateAffectedPoints(bool render)
		{
			if (State != ToolState.Initial)
			{
				return;
			}

			var bounds = SelectedPattern.Pattern.GetBoxPerimeterBounds();
			// The split coordinate is taken from the box perimeter bounds. For a horizontal
			// expander with bounds X 0..200 and Fraction 0.25, dimension = 0 + 200 * 0.25 = 50. A
			// vertical one measures down from Max.Y instead.
			var dimension = IsVertical ? bounds.Max.Y - bounds.Height * Properties.Fraction : bounds.Min.X + bounds.Width * Properties.Fraction;

			foreach (var visual in SelectedPattern.TemplatePointVisuals)
			{
				// Points the expander would move are shown Active, and every other point is shown
				// Enabled.
				visual.Value.SetVisualState(Expander.IsPointAffected(visual.Key, dimension, Properties.Direction, Properties.Fraction) ?
					VisualAvailabilityState.Active :
					VisualAvailabilityState.Enabled, SelectionStateRenderOption.Render);
			}

			if (render)
			{
				Canvas.Render();
			}
		}

		private void SetExpanderCursor()
		{
			SetViewCursor(IsVertical ? Cursors.ScrollNS : Cursors.ScrollWE);
		}

		public override void Cleanup()
		{
			// Point visuals are returned to Normal before the base cleanup runs, so no Active or
			// Enabled highlighting outlives the tool.
			ChangeStateVisuals(ToolState.None);
			base.Cleanup();
		}

		protected sealed override void ChangeStateVisuals(ToolState newState)
		{
			if (newState == ToolState.None)
			{
				SetStatusText(UI.Properties.Resources.DragExpanderStatus);

				foreach (var visual in SelectedPattern.TemplatePointVisuals)
				{
					visual.Value.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.Render);
				}
			}
		}

		protected override void RequestFocus(object state)
		{
			Properties.Focus(state);
		}
	}
}
