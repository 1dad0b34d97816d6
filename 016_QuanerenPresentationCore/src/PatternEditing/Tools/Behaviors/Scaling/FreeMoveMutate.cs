/*
 * Drags the selected visuals and previews how other selected entities joined to the dragged
 * visual's endpoints would stretch to follow it. Every call to Mutate translates the canvas by the
 * drag delta, then rebuilds the preview set from nothing. The first call, while IsMutating is
 * still false, also captures the mouse and locks input profiles to this action and Executable's.
 * It removes the dragged visual's path, clears the transforms of the other selected visuals and
 * removes their paths, and takes the delta from the clicked point. ActionIds, GetAction and
 * GetProfiles expose Mutate under the single id FreeMoveMutateId, so the input layer can bind it.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling
{
  using Quaneren.Presentation.Core.Inputs;
  using Quaneren.Presentation.Core.Inputs.Profiles;
  using Quaneren.Presentation.Core.PatternEditing.DataSources;
  using Quaneren.Presentation.Core.VisualModel;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using System.Windows;

  [Obfuscation(Exclude = true)]
  public abstract class FreeMoveMutate : Behavior
  {
    public static readonly string FreeMoveMutateId = "FreeMoveMutate";

    protected readonly VisualInstance VisualInstance;
    protected readonly PreviewManager PreviewManager;

    protected FreeMoveMutate(IToolHost host, VisualInstance visualInstance, PreviewManager previewManager)
      : base(host)
    {
      // Both dependencies are required, and construction fails if either is null.
      if (visualInstance == null || previewManager == null)
      {
        throw new NullReferenceException("A required dependency was null.");
      }

      this.VisualInstance = visualInstance;
      this.PreviewManager = previewManager;
    }

    protected IEnumerable<ContinuousHandleSource> GetContinuousSources(EntityVisual visual)
    {
      // The first Start handle and the last End handle mark the visual's two ends; without both,
      // there is nothing to join and the result is empty.
      var sourceHandle = visual.Handles.FirstOrDefault(h => h.PointType == GeometryPointType.Start);
      var endHandle = visual.Handles.LastOrDefault(h => h.PointType == GeometryPointType.End);

      if (sourceHandle == null || endHandle == null)
      {
        return new List<ContinuousHandleSource>();
      }

      var sourceJoins = HelperMethods.GetJoinedSources(this.Host, sourceHandle);
      var endJoins = HelperMethods.GetJoinedSources(this.Host, endHandle);

      // Joins at either end are kept, except those on the visual's own entity, which
      // GetJoinedSources also returns because it scans every selected visual. ToArray runs the
      // lazy iterators once.
      return sourceJoins.Concat(endJoins)
                        .Where(s => s.Entity != visual.Entity)
                        .ToArray();
    }

    public virtual void Mutate(ProfileData data)
    {
      if (!this.Host.Visuals.SelectedInteractable.Any())
      {
        return;
      }

      var mousePoint = this.Host.TrackedPosition;
      var deltaVector = this.Host.GetDragDelta(mousePoint);
      var continuousJoins = this.GetContinuousSources(this.VisualInstance.Visual).ToArray();

      // Only the first call sets up the drag; later calls go straight to translating and
      // previewing.
      if (!this.IsMutating)
      {
        this.IsMutating = true;
        this.Host.CaptureMouseOnView();
        this.Host.LockProfiles(FreeMoveMutateId, Executable.ExecuteId);
        this.Host.RemovePath(this.VisualInstance.Visual);

        foreach (var selected in this.Host.Visuals.SelectedInteractable.Where(v => v != this.VisualInstance.Visual))
        {
          selected.ClearTransform();
          this.Host.RemovePath(selected);
        }

        // On the first call, the delta is measured from the clicked point to the current position,
        // replacing the one-argument result taken above.
        deltaVector = this.Host.GetDragDelta(this.Host.ClickedPoint, mousePoint);
      }

      this.Host.CanvasManager.Translate(deltaVector);

      // Previews from the previous call are removed first, so they never pile up across moves.
      this.PreviewManager.ClearAll();

      foreach (var join in continuousJoins)
      {
        // The canvas's current translation offset is passed as the displacement for the joined
        // handle, so each previewed neighbour is stretched toward where the moved end now sits.
        var referenceTransform = this.Host.CanvasManager.Transform.Matrix;
        var previewEntity = HelperMethods.MakeScaledEntity(
          join.Entity,
          join.Handle,
          new Quaneren.Core.Geometry.Point2d(referenceTransform.OffsetX, referenceTransform.OffsetY));

        // The real joined visual is hidden while its scaled copy stands in for it.
        join.Visual.Hide();
        this.PreviewManager.Add(previewEntity);
      }
    }

    public override IEnumerable<string> ActionIds
    {
      get
      {
        yield return FreeMoveMutateId;
      }
    }

    /// <summary>
    /// Any id other than FreeMoveMutateId throws.
    /// </summary>
    public override Action<ProfileData> GetAction(string id)
    {
      if (id == FreeMoveMutateId)
      {
        return this.Mutate;
      }

      throw new InvalidOperationException($"No action for input id: {id}");
    }

    public override IEnumerable<Profile> GetProfiles()
    {
      return this.GetProfiles(FreeMoveMutateId);
    }

    /// <summary>
    /// Set to true on the first Mutate call; nothing in this class resets it.
    /// </summary>
    public bool IsMutating { get; protected set; }
  }
}
