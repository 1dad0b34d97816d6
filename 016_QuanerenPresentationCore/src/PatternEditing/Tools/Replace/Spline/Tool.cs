/*
 * Replaces continuous, non-line entities with a polyline sampled at a user-set tolerance, and
 * turns that polyline into a spline when it has at least four points. The tolerance is read from
 * the saved tool settings at construction, kept within 0.01 to 1.0 by its setter, and written back
 * at Cleanup when the settings request it. Hovering hit-tests the pointer and previews the
 * replacement; a mouse-down Commit replaces the last hovered visual inside an undo record. Accept,
 * which also serves power execution, feeds each selected visual through Commit in turn and then
 * asks for the tool to close.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Thin;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using Visual = Quaneren.Presentation.Core.VisualModel.EntityVisual;
using Matrix = SharpDX.Matrix;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Spline
{
  [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
  public sealed class Tool : ContentTool
  {
    public static readonly string CommitId = "Commit";

    public Tool(IToolHost host, Branch branch) : base(host, branch, true)
    {
      // Use a previously saved tolerance setting, if there is one, instead of the field default.
      ToolSettings settings =
        host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

      if (settings != null)
      {
        _maximumTolerance = settings.MaximumTolerance;
      }

      // The saved tolerance is loaded before this point so that power execution already uses it;
      // it is assigned to the field directly, so the setter's clamp does not run on it.
      if (IsPowerExecuting)
      {
        Accept();
        return;
      }

      InitializeBehavior(new DeselectAll(host));
      Host.DeselectAll();
    }
    
    public override string Name
    {
      get { return Resources.SplineReplaceTool; }
    }

    public override string Description
    {
      get { return Resources.SplineReplaceToolDescription; }
    }

    public override bool SupportsPowerExecution => true;

    /// <summary>
    /// The panel is created once on first request and bound to this tool, which lets it read and
    /// set MaximumTolerance and its bounds.
    /// </summary>
    public override object View => _view  ?? (_view = new ToolPanelView { DataContext = this});

    private ToolPanelView _view;

    public override string ImageName
    {
      get {return @"SplineReplace";}
    }

    /// <summary>
    /// Nothing is saved when no settings object exists; when one does, Save runs whether or not
    /// MaximumToleranceUpdate lets the current tolerance be stored.
    /// </summary>
    public override void Cleanup()
    {
      ToolSettings settings =
        Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

      if (settings != null)
      {
        if (settings.MaximumToleranceUpdate)
        {
          settings.MaximumTolerance = MaximumTolerance;
        }

        Host.EditingSource.SettingsSource.Save();
      }

      base.Cleanup();
    }

    #region Replace

    /// <summary>
    /// State must be a SimpleValueSource&lt;double&gt; whose Value is the tolerance, and the entity
    /// is cast to ContinuousEntity, so only visuals that pass CanReplace may be passed in.
    /// </summary>
    private static Entity MakeReplacement(object state)
    {
      SimpleValueSource<double> source = (SimpleValueSource<double>)state;
      ContinuousEntity entity = (ContinuousEntity)source.Visual.Entity;

      // Poly entities are thinned first by the Thin tool, using the same state, before they are
      // resampled.
      if (entity is PolyEntity)
      {
        entity = (ContinuousEntity)Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Thin.Tool.GetThinnedEntity(state);
      }

      PositiveDouble tolerance = new PositiveDouble(source.Value);
      Poly2d poly = entity.GetPoly(tolerance);
      // The new polyline keeps the original layer, secondary layers, seam and dynamic entities.
      Entity replacement = new PolyEntity(entity.Layer, entity.SecondaryLayers, poly, entity.Seam, entity.DynamicEntities);

      // Example: a result with 3 points stays a PolyEntity, while one with 4 or more is wrapped as
      // a SplineEntity.
      if (poly.Count >= 4)
      {
        replacement = new SplineEntity((PolyEntity)replacement);
      }
      
      return replacement;
    }

    private System.Windows.Point _lastHoverPosition;
    private Visual _lastHoveredVisual;

    private readonly double _minimumMaxTolerance = 0.01;
    private readonly double _maximumMaxTolerance = 1.0;
    private double _maximumTolerance = 1.0;

    public double MinimumMaxTolerance
    {
      get { return _minimumMaxTolerance; }
    }
    public double MaximumMaxTolerance
    {
      get { return _maximumMaxTolerance; }
    }

    public double MaximumTolerance
    {
      get
      {
        return _maximumTolerance;
      }
      set
      {
        // Out-of-range values are pulled to the nearest bound: 5.0 becomes 1.0, 0.001 becomes
        // 0.01, and 0.5 is kept as given.
        double val = value;
        if (value > _maximumMaxTolerance)
        {
          val = _maximumMaxTolerance;
        }
        else if (value < _minimumMaxTolerance)
        {
          val = _minimumMaxTolerance;
        }

        Set(() => MaximumTolerance, ref _maximumTolerance, val);
      }
    }

    protected override void HoverPreview(ProfileData data)
    {
      _lastHoverPosition = Host.TrackedPosition;
      List<Visual> lessen = new List<Visual>();
      Visual visual = Host.HitTestVisual(_lastHoverPosition, lessen);

      // Visuals that cannot be replaced clear the preview here, so Commit never finds one
      // remembered.
      if (!CanReplace(visual))
      {
        ClearHoverPreview();
        return;
      }
      
      if (visual == _lastHoveredVisual)
      {
        return;
      }

      _lastHoveredVisual = visual;
      OnHoverPreview(visual);
    }

    protected override void OnHoverPreview(Visual visual)
    {
      base.OnHoverPreview(visual);
      Entity replacement = MakeReplacement(new SimpleValueSource<double>(visual, _maximumTolerance));

      if (replacement == null)
      {
        return;
      }

      AddPreviewEntity(replacement);
    }

    protected override void ClearHoverPreview()
    {
      base.ClearHoverPreview();
      _lastHoveredVisual = null;
    }

    private void Commit(ProfileData data)
    {
      if (!CanReplace(_lastHoveredVisual))
      {
        return;
      }

      SimpleValueSource<double> source = new SimpleValueSource<double>(_lastHoveredVisual, _maximumTolerance);

      Host.UndoRedo.Record(PreviewVisuals);
      // The original visual is stored as a relic before Replace swaps in the new entity.
      Host.AddRelic(source.Visual);
      Host.PatternManager.Replace(source.Visual.Entity, source, MakeReplacement, AddToHost);
      Host.UndoRedo.Stop(Resources.SplineReplaceUndoHeader);
      Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
      Host.Dispatcher.BeginInvoke(new Action(ClearHoverPreview));
    }

    private static bool CanReplace(Visual visual)
    {
      return visual != null && IsContinuous(visual) && !(visual.Entity is LineEntity);
    }

    /// <summary>
    /// Each selected visual becomes the remembered visual and goes through Commit, so every
    /// replacement is its own undo step; ToList takes a snapshot of the selection first.
    /// </summary>
    protected override void Accept()
    {
      base.Accept();
      foreach (Visual visual in Host.Visuals.SelectedInteractable.Where(CanReplace).ToList())
      {
        _lastHoveredVisual = visual;
        Commit(null);
      }
      // Closing is queued so that it runs after the commits' own queued notices.
      Host.Dispatcher.BeginInvoke( (Action) (() => { OnCloseRequested(new CloseToolEventArgs(false));}));
    }

    protected override bool CanAccept()
    {
      return true;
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

    /// <summary>
    /// Escape cancels the tool and marks the key handled; other keys are left unhandled here and
    /// the base KeyDown is not called.
    /// </summary>
    protected override void KeyDown(KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        // cancels
        Cancel(null);
        e.Handled = true;
      }
    }

    #endregion
  }
}
