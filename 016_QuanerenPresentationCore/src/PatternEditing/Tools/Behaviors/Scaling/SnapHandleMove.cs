/*
 * Snaps a grabbed endpoint handle while the mouse moves with Ctrl held. Mutate acts only when the
 * handle can mutate, is a Start or End point, and the snapping manager has a scheme other than
 * None, which SnapEntityMove can set. It then passes the tracked position to the manager's handle
 * or entity snap, depending on that scheme.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling
{
  using Quaneren.Presentation.Core.Inputs;
  using Quaneren.Presentation.Core.Inputs.Profiles;
  using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
  using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
  using Quaneren.Presentation.Core.VisualModel;
  using System.Collections.Generic;
  using System.Reflection;
  using System.Windows.Input;

  [Obfuscation(Exclude = true)]
  public class SnapHandleMove : FreeHandleMoveCommit
  {
    public SnapHandleMove(
      IToolHost host,
      VisualInstance visualInstance,
      HandleInstance handleInstance,
      PreviewManager previewManager,
      SnappingManager snappingManager)
      : base(host, visualInstance, handleInstance, previewManager, snappingManager)
    {
    }

    /// <summary>
    /// Only the Start and End handles count; any other point type is ignored by Mutate.
    /// </summary>
    private static bool IsEndPoint(GeometryHandle handle)
    {
      return handle.PointType == GeometryPointType.Start || handle.PointType == GeometryPointType.End;
    }

    public override void Mutate(ProfileData data)
    {
      // All three conditions must hold, or the call does nothing and IsMutating is left unchanged.
      if (!this.HandleInstance.CanMutate || !IsEndPoint(this.HandleInstance.Handle) || this.SnappingManager.Scheme == SnappingScheme.None)
      {
        return;
      }

      // IsMutating is set on the first call that passes the guards and never cleared here.
      if (!this.IsMutating)
      {
        this.IsMutating = true;
      }

      var pos = this.Host.TrackedPosition;

      // Schemes other than Handle and Entity fall through without snapping.
      switch (this.SnappingManager.Scheme)
      {
        case SnappingScheme.Handle:
          this.SnappingManager.SnapHandleToNearest(pos);
          break;

        case SnappingScheme.Entity:
          this.SnappingManager.SnapEntityToNearest(pos);
          break;
      }
    }

    /// <summary>
    /// Same Ctrl profile shape as SnapEntityMove, but triggered by mouse-move rather than
    /// mouse-down; other ids yield nothing.
    /// </summary>
    public override IEnumerable<Profile> GetProfiles(string id)
    {
      if (id == FreeHandleMoveMutate.FreeHandleMoveMutateId)
      {
        yield return new ModifierMouseProfile(
          FreeHandleMoveMutate.FreeHandleMoveMutateId,
          MouseEvent.MouseMove,
          MouseButtonState.Pressed,
          MouseButtonState.Released,
          new[] { Key.LeftCtrl, Key.RightCtrl },
          ModifierKeyState.One);
      }
    }
  }
}
