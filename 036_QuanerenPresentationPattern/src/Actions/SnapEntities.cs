/*
 * Previews snapping the selected entities while an interactive point is dragged with Ctrl held. A
 * Ctrl mouse-down under SetupId captures the closest geometry point. Once the tracked length
 * reaches 4, later moves enter PreparingToSnapEntities, hide the entities' parts, enable the snap
 * controller and request a bitmap render of the entities. When the render finishes, the state
 * becomes SnapEntities, unless a cancel state replaced it meanwhile. Each further move then snaps
 * the tracked point and translates the bitmap and the selection center point. CurrentState and
 * InteractiveObjectClicked carry the progress between these calls.
 */
namespace Quaneren.Presentation.Pattern.Actions {
  using Core.Editors;
  using Core.Inputs;
  using Core.Inputs.Profiles.Keyboard;
  using Core.Inputs.Profiles.Mouse;
  using Core.Rendering;
  using Core.Rendering.Actions;
  using Core.Rendering.Elements;
  using Core.Rendering.Extensions;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Input;
  using Core;
  using Core.ExtensionMethods;
  using Quaneren.Core.Entities;
  using Pattern.States;
  using SharpDX;
  using Snapping;

  public sealed class SnapEntities : Pattern.Action {
    public SnapEntities(IEditor editor) : base(editor, false) {
    }

    public override string Id {
      get { return "SnapEntities"; }
    }

    public override IEnumerable<Profile> Profiles {
      get {
        yield return new ModifierMouseProfile(SetupId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);

        // Move profiles under Id cover Ctrl alone and Ctrl together with Shift, with Alt, or with
        // all modifiers.
        yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
        yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.LeftShift, Key.RightCtrl, Key.RightShift }, ModifierKeyState.Two);
        yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.LeftAlt, Key.RightCtrl, Key.RightAlt }, ModifierKeyState.Two);
        yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
      }
    }

    /// <summary>
    /// The point is captured only on the setup profile and only when none is held yet, so later
    /// moves keep the first capture. Returns true when a GeometryPoint is held and the tracked
    /// length is at least 4; a length of 3.5 returns false, and setup waits for a later move.
    /// </summary>
    private bool HasValidSetupConditions(ProfileData data, out GeometryPoint geometryPoint) {
      if (data.Profile.ID == SetupId && InteractiveObjectClicked == null) {
        InteractiveObjectClicked = SelectionAssistant.ClosestInteractivePoint as GeometryPoint;
      }

      geometryPoint = InteractiveObjectClicked as GeometryPoint;

      return geometryPoint != null && InputEventManager.TrackedLength >= 4d;
    }

    /// <summary>
    /// Restores the parts hidden during setup, disables snapping and returns to idle.
    /// </summary>
    private void CancelSetup(Pattern.States.CancelSnappingEntities state) {
      ChangeVisibilityOfEntityParts(state.Entities, EntityParts.All, true);
      SnapController.Disable(true);
      Idle();
    }

    private void CancelOperation() {
      Run<Actions.CancelSnappingEntities>();
      Run<Actions.FinalizeOperation>();
    }

    /// <summary>
    /// Render completion callback. A cancel state that arrived during rendering wins. Otherwise the
    /// preparing state is replaced by SnapEntities, which holds the bitmap and CancelOperation, and
    /// the first position update runs at once. Any other state is ignored. The captured point is
    /// cleared in every case.
    /// </summary>
    private void OnBitmapSetupCompleted(BitmapDescription bitmapDescription) {
      switch (CurrentState) {
        case Pattern.States.CancelSnappingEntities state:
          CancelSetup(state);
          break;
        case Pattern.States.PreparingToSnapEntities state:
          CurrentState = new Pattern.States.SnapEntities(InputEventManager.ClickPoint, state.PreviousState, state.InteractivePoint, state.Entities, bitmapDescription, CancelOperation);
          ContinueSnappingEntities(CurrentState as Pattern.States.SnapEntities);
          break;
      }

      InteractiveObjectClicked = null;
    }

    /// <summary>
    /// A center-point drag snaps through a cursor mode over all interactive points of the dragged
    /// entities, or of the selected interactive entities when not coming from DragEntities.
    /// Entities without a visual are filtered out before indexing EntityVisuals.
    /// </summary>
    private SnapControllerMode GetCursorPointModeForCenterPoint(State previousState) {
      switch (previousState) {
        case Pattern.States.DragEntities state:
          return new CursorPointMode(state.Entities.Where(e => EntityVisuals.ContainsKey(e)).SelectMany(e => EntityVisuals[e].AllInteractivePoints));
      }

      return new CursorPointMode(EntityVisuals.SelectedInteractive.Where(e => EntityVisuals.ContainsKey(e)).SelectMany(e => EntityVisuals[e].AllInteractivePoints));
    }

    private void SetupSnappingEntities(IInteractivePoint interactivePoint, State previousState = null) {
      var entities = EntityVisuals.GetRealOrVirtualSelectedInteractive().AsReadOnly();

      // With nothing selected, setup aborts: the action goes idle and drops the captured point,
      // and no state is entered.
      if (entities.Count == 0) {
        Idle();
        InteractiveObjectClicked = null;

        return;
      }

      {
        // The state is set before rendering is requested, so OnBitmapSetupCompleted finds
        // PreparingToSnapEntities or the cancel state that replaced it.
        CurrentState = new Pattern.States.PreparingToSnapEntities(interactivePoint, entities, previousState);

        ChangeVisibilityOfEntityParts(entities, EntityParts.All, false);

        // For a font entity, the geometry points of the dragged point's own visual are also
        // hidden.
        if (interactivePoint.ParentVisual?.Entity is FontEntity) {
          interactivePoint.ParentVisual.GeometryPoints.ForEach(p => p.IsVisible = false);
        }

        SnapControllerMode snapControllerMode = interactivePoint is CenterPoint ? GetCursorPointModeForCenterPoint(previousState) : new InteractivePointWithEntityMode(interactivePoint, entities, ModifierFlags.Ctrl);
        SnapController.Enable(snapControllerMode);

        Canvas.BeginBitmapRendering(GenerateBitmapOption.BackgroundAndForeground, entities.SelectMany(e => EntityVisuals[e].GetRenderDescriptionsWithAdditional()), BitmapGridConfiguration.Foreground3, OnBitmapSetupCompleted);
      }
    }

    private void ContinueSnappingEntities(Pattern.States.SnapEntities state) {
      SnapController.Snap(InputEventManager.TrackedPoint);

      // The error vector is the view-space offset between the grabbed point and the click start.
      // Subtracting it keeps the cursor's grip: point at (100,50) and click at (103,52) give an
      // error of (-3,-2), so a snapped target at (200,80) becomes (203,82).
      var errorVector = Canvas.Viewer.GetViewPoint(state.InteractivePoint.Position.ToVector2()) - state.StartPoint.ToVector2();
      var point = (Canvas.Viewer.GetViewPoint(SnapController.TargetCanvasPosition.ToVector2()) - errorVector).ToPoint();
      var displacement = state.GetDisplacement(point);

      // The same displacement moves the rendered bitmap and the selection center point.
      state.BitmapDescription.Transform = Matrix3x2.Translation(displacement);
      SelectionCenterPoint.Transform(displacement);
    }

    public override void Execute(ProfileData data) {
      switch (CurrentState) {
        case Core.Editors.States.None _: {
          // In the None state, setup runs only when a point is captured and the drag is long
          // enough; only then is the event marked handled.
          if (HasValidSetupConditions(data, out GeometryPoint geometryPoint)) {
            SetupSnappingEntities(geometryPoint);
            data.IsHandled = true;
          }
          break;
        }
        // A bypass state targeted at this action skips the setup checks and uses its first
        // interactive point and its previous state.
        case Pattern.States.BypassSetupConditions state when state.Type == typeof(SnapEntities): {
          SetupSnappingEntities(state.InteractivePoints.First(), state.PreviousState);
          data.IsHandled = true;
          break;
        }
        // Moves are ignored until the bitmap has been attached.
        case Pattern.States.SnapEntities state when state.BitmapDescription != null: {
          ContinueSnappingEntities(state);
          break;
        }
      }
    }
  }
}
