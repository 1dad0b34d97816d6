/*
 * Reacts to a mouse-down that matches the Ctrl-key profile by selecting through Select and then
 * switching the snapping manager to entity snapping. If entity snapping cannot be enabled, the
 * method returns and nothing else changes. Otherwise it captures the mouse, shows the snap-search
 * cursor, and locks profiles to the handle-move action and Executable's. It then hides the grabbed
 * handle's visual and the selected visuals joined to that visual's ends, and removes their paths.
 * Unless the grabbed handle is a notch handle, the visual's dynamic shapes and notch handles are
 * hidden as well.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling
{
  using Quaneren.Presentation.Core.GeometryBuilders.Notches;
  using Quaneren.Presentation.Core.Inputs;
  using Quaneren.Presentation.Core.Inputs.Profiles;
  using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
  using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
  using Quaneren.Presentation.Core.VisualModel;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Input;

  [Obfuscation(Exclude = true)]
  public class SnapEntityMove : FreeHandleMoveCommit
  {
    private readonly Select _select;

    public SnapEntityMove(
      IToolHost host,
      VisualInstance visualInstance,
      HandleInstance handleInstance,
      PreviewManager previewManager,
      SnappingManager snappingManager,
      Select select)
      : base(host, visualInstance, handleInstance, previewManager, snappingManager)
    {
      if (select == null)
      {
        throw new NullReferenceException("A required dependency was null.");
      }

      _select = select;
    }

    public override void Mutate(ProfileData data)
    {
      // Select runs before the snapping check, so the selection updates even when snapping is not
      // enabled.
      _select.Execute(data);

      if (!this.SnappingManager.Enable(SnappingScheme.Entity))
      {
        return;
      }

      this.Host.CaptureMouseOnView();
      this.Host.SetViewCursor("Resources/Cursors/SnapSearch.cur");
      this.Host.LockProfiles(FreeHandleMoveMutate.FreeHandleMoveMutateId, Executable.ExecuteId);

      var visual = this.HandleInstance.Handle.Visual;
      var sourceHandle = visual.Handles.FirstOrDefault(h => h.PointType == GeometryPointType.Start);
      var endHandle = visual.Handles.LastOrDefault(h => h.PointType == GeometryPointType.End);

      // By this point the mouse is captured, the cursor has changed and profiles are locked; only
      // the hiding steps are skipped when the visual lacks a start or end handle.
      if (sourceHandle == null || endHandle == null)
      {
        return;
      }

      var sourceJoins = HelperMethods.GetJoinedSources(this.Host, sourceHandle);
      var endJoins = HelperMethods.GetJoinedSources(this.Host, endHandle);
      var connectedJoins = sourceJoins.Concat(endJoins).ToList();

      // The grabbed handle's own visual is added so it is hidden too. It may already be in the
      // list, because the join search does not exclude it.
      connectedJoins.Add(new Quaneren.Presentation.Core.PatternEditing.DataSources.ContinuousHandleSource(visual, this.HandleInstance.Handle));

      foreach (var cJoin in connectedJoins)
      {
        cJoin.Visual.Hide();
        this.Host.RemovePath(cJoin.Visual);
      }

      // With a non-notch handle, the visual's dynamic shapes and notch handles are hidden as well.
      if (!NotchHandle.Is(this.HandleInstance.Handle))
      {
        visual.ForEachDynamicShape(p => p.Visibility = Visibility.Hidden);
        visual.Handles.Where(NotchHandle.Is).ToList().ForEach(h => h.Hide());
      }
    }

    /// <summary>
    /// Only FreeHandleMoveMutateId gets a profile: a mouse-down with Ctrl under
    /// ModifierKeyState.One. Other ids yield nothing.
    /// </summary>
    public override IEnumerable<Profile> GetProfiles(string id)
    {
      if (id == FreeHandleMoveMutate.FreeHandleMoveMutateId)
      {
        yield return new ModifierMouseProfile(
          FreeHandleMoveMutate.FreeHandleMoveMutateId,
          MouseEvent.MouseDown,
          MouseButtonState.Pressed,
          MouseButtonState.Released,
          new[] { Key.LeftCtrl, Key.RightCtrl },
          ModifierKeyState.One);
      }
    }
  }
}
