/*
 * Base for tools that place a control between two template points of the selected pattern and then
 * let the user drag its offset. Clicking a valid start point moves None to Initial, where a
 * rubber-band line follows the pointer until a valid end point is clicked. Clicking a continuous
 * entity instead takes both points from its start and end maps and jumps straight to Subsequent.
 * In Subsequent, pointer moves feed ControlOffsetProvider and the next click calls Accept. Point
 * validity comes from a PointValidator built by reflection from the subclass's PointValidatorType.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Presentation.Visuals.Selectors;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties;
using SharpDX;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Extenders;
using Plugin.Templates.UI.Tools.Properties.Editing;

namespace Plugin.Templates.UI.Tools.Creation
{
  /// <summary>
  /// Abstract class for control creation classes that connect two points using an <see cref="Templates.Engine.Controls.Extenders.Extender"/>.
  /// </summary>
  internal abstract class TwoPointControlCreationTool : ControlCreationTool
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TwoPointControlCreationTool"/> class.
    /// </summary>
    /// <param name="editor">The editor.</param>
    protected TwoPointControlCreationTool(IEditor editor)
      : base(editor)
    {
      SetViewCursor(InitialStateCursor);
      SetStatusText(Resources.SelectFirstPointStatus);

      // Built before the selectors because both of their validity callbacks consult
      // PointValidator.
      PointValidator = GetValidator(editor);
      // Entities are filtered by IsEntityValid, and template points by IsPointValid.
      EntitySelector = new SingleEntitySelector(editor, IsEntityValid, entity => true);
      EntitySelector.ToggleVisualStates(State, false);
      TemplatePointSelector = new TemplatePointSelector(editor, IsPointValid);
      TemplatePointSelector.ToggleVisualStates(State, true);
    }

    /// <summary>
    /// Gets the extender properties.
    /// </summary>
    public abstract TwoPointControlProperties Properties { get; }

    protected TemplatePointSelector TemplatePointSelector { get; }

    protected SingleEntitySelector EntitySelector { get; }

    /// <summary>
    /// Decides which points may start a control and which may end it given the chosen start.
    /// </summary>
    protected PointValidator PointValidator { get; }

    /// <summary>
    /// The start point of the extender.
    /// </summary>
    protected TemplatePoint Start;

    /// <summary>
    /// The end point of the extender.
    /// </summary>
    protected TemplatePoint End;

    protected override ControlProperties ControlProperties => Properties;

    /// <summary>
    /// Sealed, so every two-point tool needs an existing pattern to attach to.
    /// </summary>
    public sealed override bool CanBeCreatedWithoutSelection => false;

    /// <summary>
    /// Looks up a public constructor taking (IEditor, ControlPositionerType) on PointValidatorType
    /// and invokes it with this tool's ControlType. A validator type without that exact signature
    /// makes construction of the tool fail with InvalidOperationException.
    /// </summary>
    private PointValidator GetValidator(IEditor editor)
    {
      var constructor = PointValidatorType.GetConstructor(new Type[]
      {
        typeof(IEditor),
        typeof(ControlPositionerType)
      });
      if (constructor == null)
      {
        throw new InvalidOperationException("Could not find constructor info for point validator.");
      }

      return (PointValidator)constructor.Invoke(new object[] { editor, ControlType });
    }

    /// <summary>
    /// Every state change also makes Properties raise its CanChangeOffset notification, so offset
    /// editing follows the tool's progress.
    /// </summary>
    protected override ToolState State
    {
      get => base.State;
      set
      {
        base.State = value;
        Properties.RaiseCanChangeOffsetChanged();
      }
    }

    /// <summary>
    /// Viewer-space anchor for offset dragging, computed by GetInitialOffsetStart whenever the tool
    /// enters Subsequent.
    /// </summary>
    private Point2d _controlOffsetStart;
    /// <summary>
    /// True when start and end came from an entity. HandleBack uses it, because that path skips
    /// Initial.
    /// </summary>
    private bool _fromEntity;

    protected sealed override Cursor SubsequentStateCursor => Cursors.Cross;

    protected sealed override Cursor InitialStateCursor => Cursors.Cross;

    /// <summary>
    /// In None, the point must pass the start check. In Initial, it must pass the end check against
    /// the chosen Start. No point is selectable in any other state.
    /// </summary>
    protected bool IsPointValid(TemplatePoint point, ToolState currentState)
    {
      switch (currentState)
      {
        case ToolState.None:
          return PointValidator.IsStartPointValid(point);
        case ToolState.Initial:
          return PointValidator.IsEndPointValid(point, Start);
        default:
          return false;
      }
    }

    /// <summary>
    /// Only a continuous entity in None qualifies, and only if it has mapped start and end points
    /// that pass the same validator checks as a manual pick. This is what lets HandleMouseDown use
    /// First for both lookups.
    /// </summary>
    protected bool IsEntityValid(Entity entity, ToolState currentState)
    {
      switch (currentState)
      {
        case ToolState.None:
          if (!(entity is ContinuousEntity))
          {
            return false;
          }

          var startPoint = SelectedPattern.Pattern.TemplatePoints.Values.FirstOrDefault(
            p => p.EntityMaps.HasMapToEntityAt(entity.PersistentId, EntityPointRelationship.StartPoint));
          var endPoint = SelectedPattern.Pattern.TemplatePoints.Values.FirstOrDefault(
            p => p.EntityMaps.HasMapToEntityAt(entity.PersistentId, EntityPointRelationship.EndPoint));
          if (startPoint == null || endPoint == null)
          {
            return false;
          }
          return PointValidator.IsStartPointValid(startPoint) && PointValidator.IsEndPointValid(endPoint, startPoint);
        default:
          return false;
      }
    }

    protected abstract RenderDescriptions MakeControlVisual();

    protected abstract Type PointValidatorType { get; }

    /// <summary>
    /// In Initial, this draws a line from the absolute start to the pointer. In Subsequent, the
    /// subclass draws the actual control.
    /// </summary>
    protected virtual RenderDescriptions MakeVisual()
    {
      switch (State)
      {
        case ToolState.Initial:
          return ControlVisualBuilder.BuildCreationVisualRenderDescriptions(Editor, GetTransformedStart(), TrackedPoint.ToVector2(), Brush);
        case ToolState.Subsequent:
          return MakeControlVisual();
        default:
          throw new InvalidOperationException("State must be Creating or Mutating in order to make a visual.");
      }
    }

    /// <summary>
    /// Subclasses may drag along a different axis than ControlType. The result drives the offset,
    /// the anchor and the drag cursor.
    /// </summary>
    protected virtual ControlPositionerType GetOffsetType() => ControlType;

    /// <summary>
    /// Handles a mouse down when in any of the <see cref="ToolState"/>s.
    /// </summary>
    /// <param name="data">The profile data.</param>
    protected override void HandleMouseDown(ProfileData data)
    {
      switch (State)
      {
        case ToolState.None:
          if (TemplatePointSelector.ActivePoint != null)
          {
            // A manual start pick clears the entity flag so Back follows the base behavior.
            _fromEntity = false;
            Start = TemplatePointSelector.ActivePoint.Point;
            State = ToolState.Initial;
            SetStatusText(Resources.SelectEndPointStatus);
            TemplatePointSelector.ActivePoint = null;
            TemplatePointSelector.ToggleVisualStates(State, false);
            // Disables Start for the Initial state so the same point cannot be chosen as End.
            TemplatePointSelector.EnabledMap[State][Start.Id] = false;
            SelectedPattern.TemplatePointVisuals[Start].SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.DoNotRender);
          }
          else if (EntitySelector.ActiveEntity != null)
          {
            _fromEntity = true;
            Start = SelectedPattern.Pattern.TemplatePoints.Values.First(
              p => p.EntityMaps.HasMapToEntityAt(EntitySelector.ActiveEntity.Entity.PersistentId, EntityPointRelationship.StartPoint));
            End = SelectedPattern.Pattern.TemplatePoints.Values.First(
              p => p.EntityMaps.HasMapToEntityAt(EntitySelector.ActiveEntity.Entity.PersistentId, EntityPointRelationship.EndPoint));

            Properties.DirectSetOffset(0); // always start the offset at 0
            // The anchor needs both Start and End, so it is computed after both are known.
            _controlOffsetStart = GetInitialOffsetStart();

            State = ToolState.Subsequent;
            SetStatusText(Resources.DragControlStatus);
            // The default value is only filled in for extender controls whose value is still
            // empty, so a value the user already typed is kept.
            if (ElementType == typeof(Extender) && string.IsNullOrEmpty(Properties.Value)
            ) // always start the scalar off at 1 origin
            {
              Properties.NativeValue = GetControlValue();
            }
          }
          else
          {
            return;
          }
          // Shared by both branches. State is already Initial or Subsequent here, so MakeVisual
          // yields the rubber-band line or the control preview respectively.
          CreationVisual = MakeVisual();
          Canvas.AddRenderDescriptions(CreationVisual);
          SetViewCursor(SubsequentStateCursor);
          return;
        case ToolState.Initial:
          if (TemplatePointSelector.ActivePoint == null)
          {
            return;
          }
          End = TemplatePointSelector.ActivePoint.Point; // we know this is not null based on the condition above.

          Properties.DirectSetOffset(0); // always start the offset at 0.
          _controlOffsetStart = GetInitialOffsetStart();

          State = ToolState.Subsequent;
          SetStatusText(Resources.DragControlStatus);
          if (ElementType == typeof(Extender) && string.IsNullOrEmpty(Properties.Value)) // always start the scalar off at 1 origin
          {
            Properties.NativeValue = GetControlValue();
          }
          // The cursor reflects the drag axis: vertical, horizontal or free.
          SetDragCursor();
          return;
        case ToolState.Subsequent:
          Accept();
          return;
      }
    }

    /// <summary>
    /// Handles mouse move when in any of the <see cref="ToolState"/>s.
    /// </summary>
    /// <param name="data">The profile data.</param>
    protected override void HandleMouseMove(ProfileData data)
    {
      var trackedPoint = Editor.InputEventManager.TrackedPoint;

      var trackedPoint2 = trackedPoint.ToVector2();
      TrackedPoint = GetCanvasPoint(trackedPoint2);

      switch (State)
      {
        case ToolState.None:
          if (TemplatePointSelector.TryActivateVisual(trackedPoint2, State))
          {
            return;
          }
          else if (EntitySelector.TryActivateVisual(Canvas.Viewer.GetCanvasPoint(trackedPoint2), State))
          {
            SetViewCursor(Cursors.Hand);
            return;
          }
          else
          {
            SetViewCursor(InitialStateCursor);
            return;
          }
        case ToolState.Initial:
          if (TemplatePointSelector.TryActivateVisual(trackedPoint2, State))
          {
            TrackedPoint = SelectedPattern.Pattern.Location + TemplatePointSelector.ActivePoint.Point.Point;
          }
          ModifyVisual();
          return;
        case ToolState.Subsequent:
          // Converts the pointer position, relative to the anchor, into an offset using both
          // absolute and pattern-relative endpoints.
          Properties.SetOffset(ControlOffsetProvider.GetOffset(
              Canvas.Viewer, GetOffsetType(), trackedPoint.ToPoint(), _controlOffsetStart,
              Start.Point + SelectedPattern.Pattern.Location, End.Point + SelectedPattern.Pattern.Location, Start.Point, End.Point, 0d));
          break;
      }
    }

    protected override void HandleBack(ProfileData data)
    {
      // An entity-started control never went through Initial, so Back returns straight to None and
      // removes the preview instead of stepping back one state.
      if (State == ToolState.Subsequent)
      {
        if (_fromEntity)
        {
          SetViewCursor(InitialStateCursor);
          ChangeStateVisuals(ToolState.None);
          State = ToolState.None;
          _fromEntity = false;
          CleanupCreationVisual();
        }
        else
        {
          base.HandleBack(data);
        }
      }
      else
      {
        base.HandleBack(data);
      }
    }

    /// <summary>
    /// Modifies the visual by replacing the existing one with a new one.
    /// </summary>
    protected override void ModifyVisual()
    {
      // CreationVisual keeps the same list instance and is refilled with the new descriptions, so
      // later replacements still target what the canvas holds.
      var newVisual = MakeVisual();
      Canvas.ReplaceRenderDescriptions(CreationVisual, newVisual, false);
      CreationVisual.Clear();
      CreationVisual.AddRange(newVisual);
    }

    /// <summary>
    /// Vertical anchors at Start.X and the larger Y, e.g. Start (2,5), End (2,1) gives (2,5).
    /// Horizontal anchors at the larger X and Start.Y. Any other type uses the midpoint, e.g. Start
    /// (0,0), End (4,2) gives (2,1). The anchor is then shifted by the pattern location and mapped
    /// to viewer space.
    /// </summary>
    private Point2d GetInitialOffsetStart()
    {
      Point2d offsetLocation;
      switch (GetOffsetType())
      {
        case ControlPositionerType.Vertical:
          offsetLocation = new Point2d(Start.X, Start.Y > End.Y ? Start.Y : End.Y);
          return GetViewerPoint((offsetLocation + SelectedPattern.Pattern.Location).ToVector2());
        case ControlPositionerType.Horizontal:
          offsetLocation = new Point2d(Start.X > End.X ? Start.X : End.X, Start.Y);
          return GetViewerPoint((offsetLocation + SelectedPattern.Pattern.Location).ToVector2());
        default:
          return GetViewerPoint(((Point2d)Start + (End - Start) / 2.0 + SelectedPattern.Pattern.Location).ToVector2());
      }
    }

    private void SetDragCursor()
    {
      switch (GetOffsetType())
      {
        case ControlPositionerType.Vertical:
          SetViewCursor(Cursors.SizeNS);
          return;
        case ControlPositionerType.Horizontal:
          SetViewCursor(Cursors.SizeWE);
          return;
        default:
          SetViewCursor(Cursors.SizeAll);
          return;
      }
    }

    /// <summary>
    /// Template points are stored relative to the pattern, so the pattern location is added to get
    /// the absolute start.
    /// </summary>
    private Vector2 GetTransformedStart() => (Start.Point + SelectedPattern.Pattern.Location).ToVector2();

    public override void Cleanup()
    {
      // Every template point and entity visual left highlighted is reset to Normal without
      // re-rendering before the base cleanup.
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
          // Removing the Initial map re-enables the start point disabled during the previous pass.
          TemplatePointSelector.EnabledMap.Remove(ToolState.Initial);
          SetStatusText(Resources.SelectFirstPointStatus);
          TemplatePointSelector.ToggleVisualStates(newState, false);
          return;
        case ToolState.Initial:
          SetStatusText(Resources.SelectEndPointStatus);
          TemplatePointSelector.ToggleVisualStates(newState, false);
          return;
        // Nothing to update, since the control preview is handled by MakeVisual.
        case ToolState.Subsequent:
          return;
        default:
          throw new ArgumentOutOfRangeException(nameof(newState), newState, null);
      }
    }
  }
}
