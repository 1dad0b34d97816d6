/*
 * Creates a polar array modifier in two clicks over the selected pattern. While idle, hovering
 * highlights either a template point that is some entity's insertion point or an entity that has
 * such a point. Clicking either one stores that point as the one to repeat and moves the tool to
 * Initial. In Initial, a preview follows the pointer or snaps to another template point, and
 * clicking a point stores it as the center and calls Accept. GetControl then builds the modifier
 * from both point ids plus the angle and count held in Properties.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Presentation.Visuals.Selectors;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties;
using Plugin.Templates.UI.Tools.Properties.Modifiers.PolarArray;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Modifiers;
using TemplateModifier = Templates.Engine.Controls.Modifiers.Modifier;

namespace Plugin.Templates.UI.Tools.Creation.Modifiers.PolarArray
{
  /// <summary>
  /// Tool for creating <see cref="Templates.Engine.Controls.Modifiers.PolarArrayModifier"/> controls.
  /// </summary>
  /// <seealso cref="Plugin.Templates.UI.Tools.Creation.ControlCreationTool" />
  internal sealed class PolarArrayModifierCreationTool : ControlCreationTool
  {
    /// <summary>
    /// Template point the array repeats, set by the first click in HandleMouseDown.
    /// </summary>
    private TemplatePoint _point;
    /// <summary>
    /// Pivot of the array, set by the second click just before Accept.
    /// </summary>
    private TemplatePoint _center;

    private TemplatePointSelector TemplatePointSelector { get; }

    private SingleEntitySelector EntitySelector { get; }

    #region Creation Tool Logic

    public PolarArrayModifierCreationTool(IEditor editor)
      : base(editor)
    {
      SetViewCursor(InitialStateCursor);
      SetStatusText(Resources.SelectTemplatePointStatus);
      Properties = new PolarArrayModifierProperties(editor, null, ControlPositionerType.Duplicate);
      // Entities are offered only through IsEntityValid, which accepts nothing outside the None
      // state.
      EntitySelector = new SingleEntitySelector(editor, IsEntityValid, entity => true);
      EntitySelector.ToggleVisualStates(State, false);
      // Points are filtered per state by IsValidInsertionPoint.
      TemplatePointSelector = new TemplatePointSelector(editor, IsValidInsertionPoint);
      TemplatePointSelector.ToggleVisualStates(State, true);
    }

    public PolarArrayModifierProperties Properties { get; }

    public override string Name => Resources.DuplicatePolarArray;

    public override bool CanBeCreatedWithoutSelection => false;

    protected override ControlProperties ControlProperties => Properties;

    public override Type ElementType => typeof(TemplateModifier);

    protected override ControlPositionerType ControlType => ControlPositionerType.Duplicate;

    protected override Cursor InitialStateCursor => Cursors.Cross;

    /// <summary>
    /// Relies on both _point and _center having been set by the two clicks in HandleMouseDown.
    /// </summary>
    public override Control GetControl() => new PolarArrayModifier(_point.Id,
      _center.Id,
      Properties.AngleToFillVariableName,
      Properties.NativeAngleToFillValue,
      Properties.CountVariableName,
      Properties.NativeCountValue);

    protected override double GetControlValue() => 0.0;

    /// <summary>
    /// In None, a point qualifies only if it is the insertion point of some entity (a non-empty
    /// id). In Initial, every point qualifies here, and the point already chosen is switched off
    /// separately through EnabledMap.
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
    /// An entity is selectable only in None and only when some template point maps to it as its
    /// insertion point. This guarantees that the First lookup in HandleMouseDown finds a match.
    /// </summary>
    private bool IsEntityValid(Entity entity, ToolState currentState)
    {
      switch (currentState)
      {
        case ToolState.None:
          return SelectedPattern.Pattern.TemplatePoints.Values.FirstOrDefault(
            p => p.EntityMaps.HasMapToEntityAt(entity.PersistentId, EntityPointRelationship.InsertionPoint)) != null;
        default:
          return false;
      }
    }

    protected override void HandleMouseDown(ProfileData data)
    {
      switch (State)
      {
        case ToolState.None:
          if (TemplatePointSelector.ActivePoint != null)
          {
            _point = TemplatePointSelector.ActivePoint.Point;
          }
          else if (EntitySelector.ActiveEntity != null)
          {
            // Entity clicks resolve to the template point that is the entity's insertion point.
            // First would throw if none existed, but IsEntityValid only let this entity become
            // active because one does.
            _point = SelectedPattern.Pattern.TemplatePoints.Values.First(
              p => p.EntityMaps.HasMapToEntityAt(EntitySelector.ActiveEntity.Entity.PersistentId, EntityPointRelationship.InsertionPoint));
          }
          else
          {
            return;
          }

          // State changes before the selector calls below, since they take State and must target
          // the Initial visuals.
          State = ToolState.Initial;
          SetStatusText(Resources.SelectCenterTemplatePointStatus);
          TemplatePointSelector.ActivePoint = null;
          TemplatePointSelector.ToggleVisualStates(State, false);
          // Disables the chosen point for the Initial state so it cannot also be picked as the
          // center.
          TemplatePointSelector.EnabledMap[State][_point.Id] = false;
          SelectedPattern.TemplatePointVisuals[_point].SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.DoNotRender);
          EntitySelector.ActiveEntity = null;
          EntitySelector.ToggleVisualStates(State, false);
          // The preview is built only after State is Initial, because MakeVisual throws in any
          // other state.
          CreationVisual = MakeVisual();
          Canvas.AddRenderDescriptions(CreationVisual);
          SetViewCursor(SubsequentStateCursor);
          return;
        case ToolState.Initial:
          if (TemplatePointSelector.ActivePoint == null)
          {
            return;
          }

          _center = TemplatePointSelector.ActivePoint.Point;
          Accept();
          return;
      }
    }

    protected override void HandleMouseMove(ProfileData data)
    {
      var point = Editor.InputEventManager.TrackedPoint;
      var vPoint = point.ToVector2();
      TrackedPoint = GetCanvasPoint(vPoint);

      switch (State)
      {
        case ToolState.None:
        {
          if (TemplatePointSelector.TryActivateVisual(vPoint, State))
          {
            return;
          }
          else if (EntitySelector.TryActivateVisual(Canvas.Viewer.GetCanvasPoint(vPoint), State))
          {
            SetViewCursor(Cursors.Hand);
            return;
          }
          else
          {
            SetViewCursor(InitialStateCursor);
            return;
          }
        }
        case ToolState.Initial:
          if (TemplatePointSelector.TryActivateVisual(vPoint, State))
          {
            // Snaps the tracked point to the hovered point's absolute position, e.g. pattern
            // location (10,10) plus relative point (3,4) gives (13,14).
            TrackedPoint = SelectedPattern.Pattern.Location + TemplatePointSelector.ActivePoint.Point.Point;
          }
          ModifyVisual();
          return;
      }
    }

    protected override void ModifyVisual()
    {
      var newVisual = MakeVisual();
      // The same CreationVisual list is refilled rather than replaced, so later replacements and
      // cleanup keep using the instance the canvas was given.
      Canvas.ReplaceRenderDescriptions(CreationVisual, newVisual, false);
      CreationVisual.Clear();
      CreationVisual.AddRange(newVisual);
    }

    private RenderDescriptions MakeVisual()
    {
      switch (State)
      {
        case ToolState.Initial:
          // Subtracting the pattern location puts the pointer in the same pattern-relative frame
          // as _point.Point, e.g. tracked (13,14) minus location (10,10) gives (3,4).
          return ControlVisualBuilder.BuildPolarArrayModifierRenderDescriptions(Editor.GetVisualDependencies(), _point.Point, TrackedPoint - SelectedPattern.Pattern.Location, PatternLocationTransform, Brush);
        default:
          throw new InvalidOperationException("State must be Initial in order to make a visual.");
      }
    }

    public override void Cleanup()
    {
      // Every template point and entity visual left highlighted is returned to Normal without
      // re-rendering before the base cleanup runs.
      foreach (var visual in SelectedPattern.TemplatePointVisuals.Values)
      {
        if (visual.State != VisualAvailabilityState.Normal)
        {
          visual.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.DoNotRender);
        }
      }

      foreach (var visual in SelectedPattern.EntityVisuals.Values)
      {
        if (visual.State != VisualAvailabilityState.Normal)
        {
          visual.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.DoNotRender);
        }
      }

      base.Cleanup();
    }

    protected override void ChangeStateVisuals(ToolState newState)
    {
      switch (newState)
      {
        case ToolState.None:
          // Dropping the Initial map re-enables the point disabled after the first click, so a new
          // pass starts with all points available.
          TemplatePointSelector.EnabledMap.Remove(ToolState.Initial);
          SetStatusText(Resources.SelectTemplatePointStatus);
          TemplatePointSelector.ToggleVisualStates(newState, false);
          return;
        case ToolState.Initial:
          SetStatusText(Resources.SelectCenterTemplatePointStatus);
          TemplatePointSelector.ToggleVisualStates(newState, false);
          return;
        case ToolState.Subsequent:
          return;
        default:
          throw new ArgumentOutOfRangeException(nameof(newState), newState, null);
      }
    }

    #endregion
  }
}
