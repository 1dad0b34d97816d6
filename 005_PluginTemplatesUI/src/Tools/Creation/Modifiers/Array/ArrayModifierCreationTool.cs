/*
 * Creates an array duplicate modifier in two steps. First the user picks a base template point,
 * either directly or by clicking an entity whose insertion point maps to one. Then the user sets
 * the array angle by hovering another template point, a continuous entity, or open canvas. The
 * selector predicates switch rules by state. The _point field set in the first step anchors the
 * angle and preview in the second. Cleanup and ChangeStateVisuals restore visual states and status
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Presentation.Visuals.Selectors;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties;
using Plugin.Templates.UI.Tools.Properties.Modifiers.Array;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Modifiers;

namespace Plugin.Templates.UI.Tools.Creation.Modifiers.Array
{
	internal sealed class ArrayModifierCreationTool : ControlCreationTool
	{
		public ArrayModifierCreationTool(IEditor editor)
			: base(editor)
		{
			SetViewCursor(InitialStateCursor);

			SetStatusText(UI.Properties.Resources.SelectTemplatePointStatus);

			// The angle can be edited only in the Initial state, and editing it redraws the
			// preview.
			this.Properties = new ArrayModifierProperties(editor, null, ControlPositionerType.Duplicate)
			{
				AngleChangedAction = ModifyVisual,
				CanChangeAngleFunction = () => State == ToolState.Initial
			};

			// The entity selector and point selector share the tool's state and use the predicates
			// below, which change with it.
			EntitySelector = new SingleEntitySelector(editor, IsEntityValid, e => true);
			EntitySelector.ToggleVisualStates(State, true);

			TemplatePointSelector = new TemplatePointSelector(editor, IsValidInsertionPoint);
			TemplatePointSelector.ToggleVisualStates(State, true);
		}

		private TemplatePointSelector TemplatePointSelector { get; }
		private SingleEntitySelector EntitySelector { get; }

		public new ArrayModifierProperties Properties { get; }

		public override string Name => UI.Properties.Resources.DuplicateArray;
		public override bool CanBeCreatedWithoutSelection => false;

		protected override ControlProperties ControlProperties => Properties;
		public override Type ElementType => typeof(Modifier);
		protected override ControlPositionerType ControlType => ControlPositionerType.Duplicate;
		protected override Cursor InitialStateCursor => Cursors.Cross;

		protected override ToolState State
		{
			get => base.State;
			// Changes the angle field's editability whenever the state changes.
			set
			{
				base.State = value;
				Properties.RaiseCanChangeAngleChanged();
			}
		}
		/// <summary>
		/// The base template point, chosen in the None step. The Initial step reads it for angles,
		/// the preview and GetControl.
		/// </summary>
		private TemplatePoint _point;

		public override Control GetControl() => new ArrayModifier(_point.Id, Properties.NativeAngle, Properties.RowsVariableName, Properties.NativeRowsValue,
			Properties.ColumnsVariableName, Properties.NativeColumnsValue, Properties.XSpacingVariableName, Properties.NativeXSpacingValue,
			Properties.YSpacingVariableName, Properties.NativeYSpacingValue);

		protected override double GetControlValue() => 0;

		/// <summary>
		/// While picking the base, only points mapped to an entity through its insertion point
		/// qualify. While setting the angle, any point does.
		/// </summary>
		private bool IsValidInsertionPoint(TemplatePoint point, ToolState currentState)
		{
			switch (currentState)
			{
				case ToolState.None:
					return point.EntityMaps.GetEntityFromInsertionPoint() != Guid.Empty;
				case ToolState.Initial:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// While picking the base, an entity is valid only if some template point maps to it as its
		/// insertion point. While setting the angle, any continuous entity is valid, since its
		/// start-to-end direction supplies the angle.
		/// </summary>
		private bool IsEntityValid(Entity entity, ToolState currentState)
		{
			switch (currentState)
			{
				case ToolState.None:
					return SelectedPattern.Pattern.TemplatePoints.Values.FirstOrDefault(p => p.EntityMaps.HasMapToEntityAt(entity.PersistentId,
							EntityPointRelationship.InsertionPoint)) != null;
				case ToolState.Initial:
					return entity is ContinuousEntity;
				default:
					return false;
			}
        }

		protected override void HandleMouseDown(ProfileData data)
		{
			if (State == ToolState.None)
			{
				// A hovered template point takes precedence over a hovered entity. With neither,
				// the click is ignored.
				if (TemplatePointSelector.ActivePoint != null)
                {
					_point = TemplatePointSelector.ActivePoint.Point;
				}
				else if (EntitySelector.ActiveEntity != null)
				{
					// This looks up the template point with the same insertion-point predicate
					// that IsEntityValid uses in the None state.
					_point = SelectedPattern.Pattern.TemplatePoints.Values.First(p => p.EntityMaps.HasMapToEntityAt(EntitySelector.ActiveEntity.Entity.PersistentId,
						EntityPointRelationship.InsertionPoint));
				}
				else
				{
					return;
				}
				
				Accept();
			}
			else if (State == ToolState.Initial)
			{
				// If nothing is hovered, the angle from the last mouse move stands, and the click
				// still accepts.
				if (TemplatePointSelector.ActivePoint != null)
				{
					Properties.SetAngle(GetAngleFromActiveTemplatePoint());
				}
				else if (EntitySelector.ActiveEntity != null)
				{
					Properties.SetAngle(GetAngleFromActiveEntity());
				}
				Accept();
			}
		}



		protected override void HandleMouseMove(ProfileData data)
		{
			var point = Editor.InputEventManager.TrackedPoint.ToVector2();
			TrackedPoint = GetCanvasPoint(point);

			switch (State)
			{
				case ToolState.None:
                    {
						// Only when no template point is hovered is an entity tried, and the
						// cursor then reflects whether one was found.
						if (TemplatePointSelector.TryActivateVisual(point, State)) break;

						if (EntitySelector.TryActivateVisual(Canvas.Viewer.GetCanvasPoint(point), State))
						{
							SetViewCursor(Cursors.Hand);
						}
						else
						{
							SetViewCursor(InitialStateCursor);
						}
						
						break;
					}

				case ToolState.Initial:
                    {
						double angle;
                        if (TemplatePointSelector.TryActivateVisual(point, State))
                        {
							angle = GetAngleFromActiveTemplatePoint();
						}
						else if (EntitySelector.TryActivateVisual(Canvas.Viewer.GetCanvasPoint(point), State))
						{
							angle = GetAngleFromActiveEntity();
							SetViewCursor(Cursors.Hand);
                        }
                        else
                        {
							// The vector runs from the base point to the cursor in pattern-local
							// coordinates. With the base at (10,0), the pattern at (100,50) and
							// the cursor at (110,60), it is (0,10).
							angle = (TrackedPoint - _point.Point - SelectedPattern.Pattern.Location).Angle;
							SetViewCursor(InitialStateCursor);
						}
						Properties.SetAngle(angle);
						// The angle is pushed to the properties and the preview on every move, so
						// the panel and canvas follow the mouse.
						ModifyVisual();
						break;
                    }
			}
		}

		private double GetAngleFromActiveTemplatePoint()
		{
			// This is the angle of the vector from the base point to the hovered template point.
			return (TemplatePointSelector.ActivePoint.Point - _point).Angle;
        }

		private double GetAngleFromActiveEntity()
		{
			var entity = (ContinuousEntity)EntitySelector.ActiveEntity.Entity;
			// The entity's own start-to-end direction gives the angle, so a reversed entity gives
			// the opposite angle.
			return (entity.End - entity.Start).Angle;
		}

		protected override void ModifyVisual()
		{
			var visual = MakeVisual();
			Canvas.ReplaceRenderDescriptions(CreationVisual, visual, false);

			CreationVisual.Clear();
			CreationVisual.AddRange(visual);
		}

		private RenderDescriptions MakeVisual()
		{
			switch (State)
			{
				case ToolState.Initial:
					// The preview runs from the base point to the end point that ArrayModifier
					// computes for the current angle.
					return ControlVisualBuilder.BuildArrayModifierRenderDescriptions(Editor.GetVisualDependencies(), _point.Point,
						ArrayModifier.GetEndPoint(_point, Properties.NativeAngle), PatternLocationTransform, Brush);
				default:
					throw new InvalidOperationException("State must be Creating or Mutating in order to make a visual.");
			}
		}

		public override void Cleanup()
		{
			// Only visuals not already Normal are reset, so unchanged visuals are not re-rendered.
			foreach (var visual in SelectedPattern.TemplatePointVisuals.Values)
			{
				if (visual.State != VisualAvailabilityState.Normal)
				{
					visual.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.Render);
				}
			}
			foreach (var visual in SelectedPattern.EntityVisuals.Values)
			{
				if (visual.State != VisualAvailabilityState.Normal)
				{
					visual.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.Render);
				}
			}
			base.Cleanup();
		}

		protected override void ChangeStateVisuals(ToolState newState)
		{
			switch (newState)
			{
				case ToolState.None:
					// Returning to base selection drops the Initial entry from the point
					// selector's enabled map before visuals are toggled for None.
					TemplatePointSelector.EnabledMap.Remove(ToolState.Initial);
					SetStatusText(UI.Properties.Resources.SelectTemplatePointStatus);
					TemplatePointSelector.ToggleVisualStates(newState, true);
					break;

				case ToolState.Initial:
					SetStatusText(UI.Properties.Resources.SetControlAngleStatus);
					TemplatePointSelector.ToggleVisualStates(newState, true);
					break;

				case ToolState.Subsequent:
					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(newState), newState, null);
			}
		}
	}
}
