/*
 * Previews and applies a Bézier fillet: with two entities selected, hovering a poly, spline or arc
 * whose ends touch both replaces it with a fitted Bézier that GetContinuousPathEntity combines
 * with those neighbours. The selection assistant's ClosestEntityChanged event drives
 * RebuildVisualPreview, which computes the result through CanAccept and GetFilletEntities and
 * stores it in GeneratedEntityCache. A left press that passes CanAccept sets the ButtonPressed
 * state; the matching release, or Accept, rechecks CanAccept and calls FilletClosestEntity, which
 * reuses the cache when present. The preview, original and auto-closing flags captured in the
 * constructor are written back in Cleanup.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
  [global::System.Reflection.Obfuscation(Exclude = true)]
  public sealed class BezierFilletTool : EditingTool
  {
    /// <summary>
    /// Handed to the base constructor with the flags; the checks below compare selection counts
    /// with the inherited MaximumSelectionCount and then read exactly two selected entities, at
    /// indexes 0 and 1.
    /// </summary>
    public const int MaximumSelectionCountCore = 2;

    public BezierFilletTool(IEditor editor) : base(editor, "https://help.example/docs/pattern-editor/design-tab/replace-tools/fillet?section=bezier-fillet", EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectUnusableEntityTypes | EditingToolFlags.AllowEntitySelection | EditingToolFlags.DimUnusableEntityTypes, MaximumSelectionCountCore, SelectionVisibilityFlags.GeometryPointsExceptHandles)
    {
      // The preview, original and closing flags of this settings object are captured at the end of
      // the constructor and written back in Cleanup.
      Settings = this.GetSettings<BezierFilletToolSettings>(true);
      // A fillet needs a press accepted by FilletPressed followed by a release handled in
      // FilletReleased, or else a call to Accept.
      ProfileManager.AddProfiles(FilletPressedProfiles, FilletPressed);
      ProfileManager.AddProfiles(FilletReleasedProfiles, FilletReleased);

      // Install action
      this.SelectionAssistant.InstallDefaultSelectionActions(this);

      // Handle SelectionAssistant
      this.SelectionAssistant.ClosestEntityChanged += SelectionAssistant_ClosestEntityChanged;

      // Enable from arc fillet.
      SelectionFilterFunctionForMarquee = ArcFilletTool.GetEntitiesInPath;

      // Custom start point must be ignored.
      SelectionCenterPoint.IsEnabled = false;

      // Registers the clipboard, removal, corner-breaking and flip actions with the tool,
      // alongside the default selection actions installed above.
      InstallAction(new CutEntities(editor, false));
      InstallAction(new CopyEntities(editor, false));
      InstallAction(new PasteEntities(editor, false));
      InstallAction(new ClearPseudoClipboard(editor, false));
      InstallAction(new RemoveEntities(editor));
      InstallAction(new BreakAtCorners(editor));
      InstallAction(new FlipEntitiesHorizontal(editor));
      InstallAction(new FlipEntitiesVertical(editor));

      // Store current values
      _isShowingPreview = Settings.IsShowingPreview;
      _isShowingOriginal = Settings.IsShowingOriginal;
      _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
    }

    /// <summary>
    /// Writes the three captured flag values back into Settings before base cleanup, overwriting
    /// whatever the settings held by then.
    /// </summary>
    public override void Cleanup()
    {
      this.SelectionAssistant.ClosestEntityChanged -= SelectionAssistant_ClosestEntityChanged;
      Settings.IsShowingPreview = _isShowingPreview;
      Settings.IsShowingOriginal = _isShowingOriginal;
      Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;
      base.Cleanup();
    }

    public override string Name => Quaneren.Presentation.Core.Properties.Resources.BezierFilletTool;

    public override string Description => Quaneren.Presentation.Core.Properties.Resources.BezierFilletToolDescription;

    public override string ImageName => "BezierFillet";

    /// <summary>
    /// Holds the value of the tool settings.
    /// </summary>
    public BezierFilletToolSettings Settings
    {
      get;
    }

    public override Visibility IsShowingOriginalVisibility => Visibility.Visible;

    /// <summary>
    /// Returns true if there is exactly the maximum count of selected elements.
    /// </summary>
    public bool HasSelectedElements => EntityVisuals.SelectedInteractive.Count() == MaximumSelectionCount;

    /// <summary>
    /// Returns true if the hovered entity can be replaced by a fillet.
    /// </summary>
    public bool HasHoveredElement => CanAccept();

    /// <summary>
    /// An entity qualifies only if it is continuous, is not a circle, ellipse or rectangle, and
    /// IsClosedEntity returns false for it; this test also backs IsEntityTypeUsable and therefore
    /// the assistant's FilterFunction.
    /// </summary>
    public static bool IsEntityTypeSupportedCore(Entity entity) => entity is ContinuousEntity && !(entity is CircleEntity) && !(entity is EllipseEntity) && !(entity is RectangleEntity) && !IsClosedEntity(entity);

    protected override bool IsEntityTypeUsable(Entity entity) => IsEntityTypeSupportedCore(entity);

    /// <summary>
    /// Gets the configuration of the <see cref="SelectionAssistant"/>.
    /// </summary>
    public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration() => new SelectionAssistantConfiguration
    {
      AssistantMode = SelectionAssistantMode.DetectionOnly,
      EntityDetectionRange = this.GetSettings<SelectorToolSettings>(true).EntityDetectionRange,
      FilterFunction = IsEntityTypeUsable,
      DetectInteractivePoints = false /* <- IMPORTANT! */
    };

    /// <summary>
    /// Removes the fillet (if existant).
    /// </summary>
    private void ClearVisualPreview()
    {
      // The cache is cleared because FilletClosestEntity uses GeneratedEntityCache whenever it is
      // non-null; a stale result would otherwise be applied to a different hovered entity.
      GeneratedEntityCache = null;
      // remove preview
      Canvas.RequestChanges(new DestroyVisualPreviewParameter());

      // make the original part of the entities visible again
      RestoreHiddenEntities(false);

      // HasHoveredElement re-runs CanAccept, so listeners re-read it once the preview is gone.
      RaisePropertyChanged(() => HasHoveredElement);
    }

    protected override void Viewer_ViewChanged(object sender, EventArgs e)
    {
      base.Viewer_ViewChanged(sender, e);
      // Detection runs again after the base handling, because a view change can move entities
      // relative to the cursor.
      this.SelectionAssistant.Detect(null);
    }

    protected override void Editor_SelectedChanged(object sender, EventArgs e)
    {
      // HasSelectedElements counts the SelectedInteractive visuals, so it is notified whenever the
      // selection changes.
      RaisePropertyChanged(() => HasSelectedElements);
      base.Editor_SelectedChanged(sender, e);
    }

    protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
    {
      base.Editor_CurrentStateChanged(sender, e);

      // Leaving None with Ctrl held clears the preview; otherwise a return to None from None or
      // from MarqueeSelecting resets detection and detects again, and leaving Pan only detects
      // again.
      switch (e.PreviousState)
      {
        case Quaneren.Presentation.Core.Editors.States.None _:
          if (((IPatternEditor) Editor).CurrentModifierFlags.HasFlag(ModifierFlags.Ctrl))
          {
            ClearVisualPreview();
          }
          else if (e.CurrentState is Quaneren.Presentation.Core.Editors.States.None)
          {
            this.SelectionAssistant.ClearDetectionState();
            this.SelectionAssistant.Detect(null);
          }
          break;

        case MarqueeSelecting _:
          if (e.CurrentState is Quaneren.Presentation.Core.Editors.States.None)
          {
            this.SelectionAssistant.ClearDetectionState();
            this.SelectionAssistant.Detect(null);
          }
          break;
        case States.Pan _:
          this.SelectionAssistant.Detect(null);
          break;
      }
    }

    private static bool CanConvertToBezier(Entity entity)
    {
      // Only poly, spline and arc entities can be replaced; CanAccept rejects any other hovered
      // entity before any geometry is computed.
      return entity is PolyEntity
        || entity is SplineEntity
        || entity is ArcEntity;
    }

    private static bool IsConnected(ContinuousEntity entity1, ContinuousEntity entity2)
    {
      // Two entities count as connected when any endpoint of one lies within 0.011 of any endpoint
      // of the other, across all four pairings.
      if (entity1.Start.IsWithinCircle(entity2.Start, 0.011d)) return true;
      if (entity1.End.IsWithinCircle(entity2.Start, 0.011d)) return true;
      if (entity1.Start.IsWithinCircle(entity2.End, 0.011d)) return true;
      if (entity1.End.IsWithinCircle(entity2.End, 0.011d)) return true;
      return false;
    }

    private static Point2d GetPoint(ContinuousEntity entity1, ContinuousEntity entity2)
    {
      // Start is checked first, and End is returned without a test; this relies on callers having
      // already confirmed the connection with IsConnected.
      if (entity1.Start.IsWithinCircle(entity2.Start, 0.011d)) return entity1.Start;
      if (entity1.Start.IsWithinCircle(entity2.End, 0.011d)) return entity1.Start;
      return entity1.End;
    }

    private static Point2d GetVector(ContinuousEntity entity1, ContinuousEntity entity2)
    {
      // Returns entity1's tangent at the touching end, with StartVector negated at the start so it
      // is flipped relative to the end case; as in GetPoint, End is the untested fallback.
      if (entity1.Start.IsWithinCircle(entity2.Start, 0.011d)) return -entity1.StartVector;
      if (entity1.Start.IsWithinCircle(entity2.End, 0.011d)) return -entity1.StartVector;
      return entity1.EndVector;
    }

    public IEnumerable<ContinuousEntity> GetFilletEntities(IEnumerable<ContinuousEntity> entities, ContinuousEntity entity)
    {
      // Filter entity
      var list = entities as IList<ContinuousEntity> ?? entities.ToList();

      // When the list holds exactly MaximumSelectionCount entries and includes the hovered entity,
      // that entity is removed; otherwise the list is used as given, and its first two entries
      // become the neighbours.
      var selectedEntities = list.Count == MaximumSelectionCount && list.Contains(entity)
        ? list.Except(new[] { entity })
        : list;

      var list2 = selectedEntities.ToList();
      var entity1 = list2[0];
      var entity2 = list2[1];
      // Yields nothing unless the hovered entity touches both neighbours, so callers receive an
      // empty sequence.
      if (!(IsConnected(entity, entity1) && IsConnected(entity, entity2)))
        yield break;

      // Worked case: if entity1's End is at (0,0) and the hovered entity starts at (0.005,0), only
      // the final fallback applies, so point1 is entity1.End and vector1 is entity1.EndVector.
      var point1 = GetPoint(entity1, entity);
      var point3 = GetPoint(entity2, entity);
      var vector1 = GetVector(entity1, entity);
      var vector3 = GetVector(entity2, entity);
      // Builds a first Bézier from the two junction points and the neighbours' tangents at those
      // points.
      var bezier = Bezier2d.Fit(point1, vector1, vector3, point3);

      // Unless that curve is a line within 0.001, its handles are refitted against the hovered
      // entity's GetPoly(0.001) points with the MaxError style, so the curve follows the shape it
      // replaces.
      if (!bezier.IsLine(0.001d))
      {
        bezier = Bezier2d.FitBezierHandles(bezier, entity.GetPoly(0.001d), Bezier2d.BezierFitStyle.MaxError, 0.001d).Curve;
      }

      // The new entity takes the hovered entity's layer, secondary layers, seam and dynamic
      // entities.
      var bezierEntity = new BezierEntity(entity.Layer, entity.SecondaryLayers, bezier, entity.Seam, entity.DynamicEntities, null, -1, null, null, false);

      // The one yielded entity combines the first neighbour, the new curve and the second
      // neighbour with EnforceDirection; callers use only element 0.
      yield return Quaneren.Core.Graphs.Extensions.GetContinuousPathEntity(entity1, bezierEntity, entity2, Point2d.Zero, DirectionOptimization.EnforceDirection);
    }

    /// <summary>
    /// Rebuilds the preview if $CanAccept() fits.
    /// </summary>
    protected override void RebuildVisualPreview()
    {
      if (!IsInitialized) return;

      if (CanAccept())
      {
        // Make the actual entity generation.
        var dimensions = this.GetSelectedEntities<ContinuousEntity>();
        // Materialising the iterator is what runs the geometry; the resulting list stays in
        // GeneratedEntityCache for FilletClosestEntity to reuse.
        GeneratedEntityCache = GetFilletEntities(
          dimensions,
          (ContinuousEntity) SelectionAssistant.ClosestEntity
        ).ToReadOnly();

        if (GeneratedEntityCache.Count > 0) // better safe than sorry
        {
          // With preview on, the original is hidden while IsShowingOriginal is off and the cached
          // result is sent to the canvas; with preview off but the original shown, the hovered
          // entity's stroke width is changed instead.
          if (IsShowingPreview && SelectionAssistant.ClosestEntity is ContinuousEntity originalEntity) // show the visual preview
          {
            // hide the one
            if (!IsShowingOriginal) // we need to hide it
            {
              var visual = GetEntityVisual(originalEntity);
              if (visual != null)
                ChangeEntityVisibility(visual, false, false);
            }

            // show this one
            var rebuildDocumentParameter = new RebuildVisualPreviewParameter(GetVisualDataSource(), GeneratedEntityCache, PreviewBuildOptions);

            Canvas.RequestChanges(rebuildDocumentParameter);
          }
          else if (IsShowingOriginal)
          {
            ChangeEntityStrokeWidth(SelectionAssistant.ClosestEntity, true);
          }

          // Each successful path returns here; the cleanup below runs both when CanAccept fails
          // and when no entity was produced.
          RaisePropertyChanged(() => HasHoveredElement);
          return;
        }
      }

      // make the actual entity visible again (must be done first).
      RestoreHiddenEntities(false);

      // remove preview
      Canvas.RequestChanges(new DestroyVisualPreviewParameter());

      RaisePropertyChanged(() => HasHoveredElement);
    }

    private void SelectionAssistant_ClosestEntityChanged(object sender, EventArgs e)
    {
      // Events that arrive while busy are ignored, which leaves the current preview in place.
      if (IsBusy) return;

      // Do not build anything if nothing is under the cursor.
      if (SelectionAssistant.ClosestEntity == null)
      {
        ClearVisualPreview();
        return;
      }

      RebuildVisualPreview();
    }

    private void FilletPressed(ProfileData data)
    {
      // A press arms the tool only when CanAccept holds; FilletReleased then checks for the
      // ButtonPressed state.
      if (!CanAccept()) return;

      // Set state
      CurrentState = new ButtonPressed(true);
    }

    public IEnumerable<Profile> FilletPressedProfiles
    {
      get
      {
        // LMB
        yield return new MouseProfile("FilletPressed", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
      }
    }

    /// <summary>
    /// Creates the fillet for the closest entity.
    /// </summary>
    private void FilletClosestEntity()
    {
      // The cast relies on callers having passed CanAccept, which admits only poly, spline or arc
      // entities.
      var entity = (ContinuousEntity) SelectionAssistant.ClosestEntity;

      // Prefers the result built during the preview, and recomputes from the SelectedInteractive
      // visuals only when no cache exists.
      var entities = GeneratedEntityCache ?? GetFilletEntities(
        EntityVisuals.SelectedInteractive.Cast<ContinuousEntity>(),
        entity
      ).ToReadOnly();

      // No fillet could be created
      if (entities.Count == 0)
        return;

      var report = new BezierFilletToolReport(entity, entities[0]);

      // Only the hovered entity is replaced, by element 0, with a report built from both and the
      // IsAutomaticallyClosing flag; the hovered entity is then recorded through AddRelicEntities.
      ReplaceEntity(entity, entities[0], report, IsAutomaticallyClosing);
      AddRelicEntities(new[] { entity });
    }

    private void FilletReleased(ProfileData data)
    {
      // Releases that did not follow an accepted press are ignored, and Idle leaves the pressed
      // state before anything else happens.
      if (!(CurrentState is ButtonPressed)) return;

      Idle();

      // CanAccept is checked again because the hover or the selection may have changed between
      // press and release.
      if (!CanAccept()) return;

      FilletClosestEntity();
    }

    public IEnumerable<Profile> FilletReleasedProfiles
    {
      get
      {
        // LMB
        yield return new MouseProfile("FilletReleased", MouseEvent.MouseUp, MouseButton.Left);

        // These variants let a left release still complete the fillet for ModifierKeyState One,
        // Two and Three across AllModifiers.
        yield return new ModifierMouseProfile("FilletReleased", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);

        yield return new ModifierMouseProfile("FilletReleased", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);

        yield return new ModifierMouseProfile("FilletReleased", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
      }
    }

    protected override void Accept(ProfileData data = null)
    {
      // Same check and action as a mouse release, but without the pressed-state requirement.
      if (!CanAccept()) return;

      FilletClosestEntity();
    }

    protected override bool CanAccept()
    {
      if (IsBusy || SelectionAssistant.ClosestEntity == null) return false;
      if (!CanConvertToBezier(SelectionAssistant.ClosestEntity)) return false;

      // Example: two selected lines ending 0.005 from a hovered arc's ends pass; a gap of 0.02
      // exceeds the 0.011 radius and fails, as does hovering one of the selected entities.
      var selectedEntities = GetSelectedEntities<Entity>().ToList();
      if (selectedEntities.Count != MaximumSelectionCount) return false;
      if (selectedEntities.Contains(SelectionAssistant.ClosestEntity)) return false;

      var entity1 = (ContinuousEntity) selectedEntities[0];
      var entity2 = (ContinuousEntity) selectedEntities[1];
      var entity = (ContinuousEntity) SelectionAssistant.ClosestEntity;

      if (IsConnected(entity1, entity) && IsConnected(entity2, entity))
        return true;

      return false;
    }

    protected override IEnumerable<object> GetHelpTextItems()
    {
      // Help entries are listed in the order LMB, Tab, Esc.
      yield return new HelpTextItem("LMB", Quaneren.Presentation.Pattern.Properties.Resources.BezierFilletToolHelpTextForLmb, null);
      yield return new HelpTextItem("Tab", Quaneren.Presentation.Pattern.Properties.Resources.FocusPropertiesHelpText, null);
      yield return new HelpTextItem("Esc", Quaneren.Presentation.Pattern.Properties.Resources.ActivateSelectorHelpText, null);
    }

  }
}
