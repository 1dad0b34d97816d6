/*
 * Replaces each pattern entity that the Bezier converter accepts, other than rectangles, with the
 * first entity that the conversion produces. When power-executing, the whole current selection is
 * converted at once and the tool closes. Otherwise hovering hit-tests the tracked pointer,
 * remembers the visual found and previews its conversion, and a mouse-down commit replaces that
 * remembered visual. Both paths pass GetEntityFit as the factory and AddToHost as the callback to
 * PatternManager.Replace, wrap the work in one undo record, and queue the selection-changed notice
 * on the dispatcher.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.VisualModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Visual = Quaneren.Presentation.Core.VisualModel.EntityVisual;
using Matrix = SharpDX.Matrix;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier
{
  [System.Reflection.Obfuscation(Exclude = true)]
  public sealed class Convert : PreviewTool
  {
    public static readonly string CommitId = "Commit";

    /// <summary>
    /// With power execution the selection is converted inside the constructor and no behavior is
    /// installed; otherwise deselect-all handling is set up for interactive hovering.
    /// </summary>
    public Convert(IToolHost host, Branch branch)
      : base(host, branch, true)
    {
      if (IsPowerExecuting)
      {
        Accept();
        return;
      }

      InitializeBehavior(new DeselectAll(host));
    }

    public override bool SupportsPowerExecution => true;

    protected override void HoverPreview(ProfileData data)
    {
      _lastHoverPosition = Host.TrackedPosition;
      List<Visual> lessen = new List<Visual>();
      Visual visual = Host.HitTestVisual(_lastHoverPosition, lessen);

      if (visual == null)
      {
        ClearHoverPreview();
        return;
      }

      // Returning while the same visual stays under the pointer keeps the preview from being
      // rebuilt on every mouse move.
      if (visual == _lastHoveredVisual)
      {
        return;
      }

      _lastHoveredVisual = visual;
      OnHoverPreview(visual);
    }


    /// <summary>
    /// Factory handed to Replace: the state must be a VisualSource, and only the first entity the
    /// converter yields is used as the replacement.
    /// </summary>
    private Entity GetEntityFit(object state)
    {
      VisualSource source = (VisualSource)state;
      return _converter.Convert(source.Visual.Entity).First();
    }

    protected override void OnHoverPreview(Visual visual)
    {
      base.OnHoverPreview(visual);

      // Rectangles are skipped even when the converter accepts them, the same filter that Accept
      // and Commit apply.
      if (!_converter.CanConvert(visual.Entity) || visual.Entity is RectangleEntity)
      {
        return;
      }

      Entity fit = GetEntityFit(new VisualSource(visual));

      AddPreviewEntity(fit);
    }

    protected override void ClearHoverPreview()
    {
      base.ClearHoverPreview();
      _lastHoveredVisual = null;
    }

    private void Accept()
    {
      // ToArray fixes the list of candidates before any replacement starts, so the loop runs over
      // a snapshot of the filtered selection.
      VisualSource[] commits = Host.Visuals.SelectedInteractable
        .Where(v => _converter.CanConvert(v.Entity) && !(v.Entity is RectangleEntity))
        .Select(v => new VisualSource(v))
        .ToArray();

      // Every replacement made between Record and Stop becomes a single undo step under the Bezier
      // replace header.
      Host.UndoRedo.Record();
      foreach (VisualSource info in commits)
      {
        Host.PatternManager.Replace(info.Visual.Entity, info, GetEntityFit, AddToHost);
      }
      Host.UndoRedo.Stop(Resources.BezierReplaceUndoHeader);
      Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
      Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(false));
    }

    /// <summary>
    /// Replace callback: the replaced visual is kept as a relic and the new entity is added as a
    /// visual.
    /// </summary>
    protected override void AddToHost(object state, Entity entity)
    {
      VisualSource source = (VisualSource)state;
      Host.AddRelic(source.Visual);
      Host.AddVisual(entity, true, true);
    }

    private System.Windows.Point _lastHoverPosition;
    private Visual _lastHoveredVisual;
    /// <summary>
    /// One converter instance is shared by preview, commit and accept.
    /// </summary>
    private readonly EntityToBezierConverter _converter = new EntityToBezierConverter();

    /// <summary>
    /// Commit acts on the visual remembered by the last hover, not on the click position, so it
    /// replaces exactly what the preview showed.
    /// </summary>
    private void Commit(ProfileData data)
    {
      if (_lastHoveredVisual == null || _lastHoveredVisual.Entity is RectangleEntity ||
          !_converter.CanConvert(_lastHoveredVisual.Entity))
      {
        return;
      }

      VisualSource source = new VisualSource(_lastHoveredVisual);

      Host.UndoRedo.Record(PreviewVisuals);
      Host.PatternManager.Replace(source.Visual.Entity, source, GetEntityFit, AddToHost);
      Host.UndoRedo.Stop(Resources.BezierReplaceUndoHeader);
      Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
      // The deferred ClearHoverPreview resets the remembered visual, so the next hover builds a
      // fresh preview of the new entity.
      Host.Dispatcher.BeginInvoke(new Action(ClearHoverPreview));
    }

    #region Public

    public override string Name
    {
      get { return Resources.BezierReplaceTool; }
    }

    public override string Description
    {
      get { return Resources.BezierReplaceToolDescription; }
    }

    #endregion

    #region Inputs

    public override IEnumerable<string> ActionIds
    {
      get
      {
        yield return CommitId;

        foreach (string id in base.ActionIds)
        {
          yield return id;
        }
      }
    }

    /// <summary>
    /// The commit id maps to a mouse-down profile; any base profiles for the same id are still
    /// yielded after it.
    /// </summary>
    public override IEnumerable<Profile> GetProfiles(string id)
    {
      if (id == CommitId)
      {
        yield return
          new MouseProfile(CommitId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
      }

      foreach (Profile profile in base.GetProfiles(id))
      {
        yield return profile;
      }
    }

    public override Action<ProfileData> GetAction(string id)
    {
      if (id == CommitId)
      {
        return Commit;
      }

      return base.GetAction(id);
    }

    #endregion
  }
}
