/*
 * Rebuilds the editor's screen visuals for nests after a change, in several variants: all nests,
 * copies spread over many nests, one nest, or many nests with mixed changes. Each variant builds
 * new visuals into local collections, checking the cancellation token as it goes. On cancellation
 * it disposes what it built and calls RestoreUndoRedoOperations. Otherwise it swaps the editor's
 * per-nest dictionaries inside Dispatcher.Invoke, runs post-build operations, raises
 * ChangesCompleted and re-enables the undo/redo manager. Only the current nest's render
 * descriptions are added to the canvas; the other nests are stored but not drawn. Brush rebuilding
 * and a spatial-grid overlay are also handled here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Nesting.Parameters;
using Quaneren.Presentation.Nesting.Visuals;

namespace Quaneren.Presentation.Nesting
{
  public partial class NestEditor
  {
    /// <summary>
    /// Rebuilds every nest from scratch: it clears the canvas and builds background, material, flaw
    /// and copy visuals plus a spatial grid for each new nest.
    /// </summary>
    private void RebuildVisualsForAllNests(RebuildVisualsForAllNests parameter, CancellationToken cancellationToken)
    {
      Canvas.RemoveRenderDescriptions(true);
      // The source-keyed visual map starts empty for a full rebuild, so the later many-nests path
      // can only reuse visuals created after this point.
      _sourceVisualMap.Clear();

      // New visuals go into these locals, not the editor's dictionaries, so a cancelled build
      // leaves the current Backgrounds, Materials, Copies, SpatialGrids and Flaws untouched.
      var backgrounds = new Dictionary<Nest, BackgroundVisual>();
      var materials = new Dictionary<Nest, MaterialVisual>();
      var copies = new Dictionary<Nest, CopyVisualDictionary>();
      var grids = new Dictionary<Nest, SpatialGrid<Copy>>();
      var flaws = new Dictionary<Nest, FlawVisualDictionary>();

      foreach (var nest in parameter.NewNests)
      {
        // The current nest is matched by PersistentId. With NewNests A, B, C and B current, only B
        // enters the block below and reaches the canvas.
        var result = nest.PersistentId.Equals(parameter.NewCurrentNest.PersistentId);
        backgrounds[nest] = BuildBackgroundVisual(nest, parameter.VisualBuildingDependencies.ResourceLifetimeManager);
        materials[nest] = new MaterialVisual(Canvas, Brushes, nest, GetNestBounds(nest), result);
        flaws[nest] = GenerateFlawVisuals(nest);
        copies[nest] = GenerateVisuals(parameter.VisualBuildingDependencies, nest, nest.Copies, cancellationToken);
        // The grid indexes this nest's copy visuals over the nest bounds.
        grids[nest] = BuildSpatialGrid(copies[nest], nest.GetBounds());

        if (result)
        {
          // Runs only for the current nest. The border, bite-line and hide-perimeter descriptions
          // are then drawn along with that nest's own visuals.
          BuildAdditionalNestVisuals(parameter.VisualBuildingDependencies);

          if (cancellationToken.IsCancellationRequested)
          {
            // Stops before drawing and skips any nests not yet built; everything built so far is
            // disposed after the loop.
            break;
          }

          Canvas.AddRenderDescriptions(
            backgrounds[nest].RenderDescriptions
              .Concat(materials[nest].RenderDescriptions)
              .Concat(flaws[nest].AllRenderDescriptions)
              .Concat(copies[nest].AllRenderDescriptions)
              .Concat(NestedBorderGraphic.RenderDescriptions)
              .Concat(BiteLineGraphic.RenderDescriptions)
              .Concat(HidePerimeterGraphic.RenderDescriptions));
        }
      }
      
      if (cancellationToken.IsCancellationRequested)
      {
        // Cancellation cleanup also disposes the shared border, bite-line and hide-perimeter
        // graphics, not just the per-nest visuals.
        backgrounds.ForEach(p => p.Value.Dispose());
        materials.ForEach(p => p.Value.Dispose());
        flaws.ForEach(p => p.Value.Dispose());
        copies.ForEach(p => p.Value.Dispose());
        NestedBorderGraphic.Dispose();
        BiteLineGraphic.Dispose();
        HidePerimeterGraphic.Dispose();

        RestoreUndoRedoOperations();
      }
      else
      {
        // When Dispatcher is null the swap, event and undo/redo permission are all skipped, though
        // the error log below is still written.
        Dispatcher?.Invoke(() =>
        {
          // Removal runs before assignment, so a nest listed in both OldNests and NewNests ends up
          // holding the new visuals rather than being dropped.
          foreach (var nest in parameter.OldNests)
          {
            Backgrounds.Remove(nest);
            Materials.Remove(nest);
            Copies.Remove(nest);
            SpatialGrids.Remove(nest);
            Flaws.Remove(nest);
          }

          foreach (var nest in parameter.NewNests)
          {
            Backgrounds[nest] = backgrounds[nest];
            Materials[nest] = materials[nest];
            Copies[nest] = copies[nest];
            SpatialGrids[nest] = grids[nest];
            Flaws[nest] = flaws[nest];

            // Here the current nest is found by reference identity; the loop above used
            // PersistentId.
            if (ReferenceEquals(nest, parameter.NewCurrentNest))
            {
              UpdateCurrentNestReference(nest);
              // Canvas bounds are set from the current nest's material before ZoomAll, so the zoom
              // fits that nest.
              Canvas.Bounds = materials[nest].Bounds.ToRectangleF();
            }
          }

          ZoomAll();
          InvokePostBuildEventOperations();
          ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter));
          UndoRedoManager.PermitExecutionFrom(this);
        });
        // Build errors are logged under the project's source file name.
        WriteVisualBuildErrorsToLogFile(parameter.VisualBuildingDependencies.ProjectDefinition.FileSource.FileName);
      }
    }


    /// <summary>
    /// Builds a new visual for each copy key and carries the selection state over from the old
    /// visual. Each new visual is registered under its copy's source PersistentId. If the map
    /// already holds a visual for that source, the first one listed is passed in as a template. For
    /// three keys sharing one source, the first is built from scratch and the next two are built
    /// from it. On cancellation the partial list built so far is returned.
    /// </summary>
    private IEnumerable<CopyVisual> GenerateVisuals(RebuildVisualsInManyNests parameter, CancellationToken cancellationToken)
    {
      var visuals = new List<CopyVisual>();
      foreach (var key in parameter.Keys)
      {
        if (cancellationToken.IsCancellationRequested)
        {
          break;
        }

        // A key is the old copy and indexing the parameter with it gives the new copy; each
        // resolves to its own nest.
        var oldNest = parameter.GetNest(key);
        var newNest = parameter.GetNest(parameter[key]);
        var oldVisual = parameter.Visuals[oldNest][key];

        var visual = _sourceVisualMap.ContainsKey(key.Source.PersistentId) && _sourceVisualMap[key.Source.PersistentId].Count > 0
          ? new CopyVisual( // Re-use an already created visual
            this,
            parameter.VisualBuildingDependencies,
            newNest,
            parameter[key],
            (CopyVisual)_sourceVisualMap[key.Source.PersistentId].First(),
            oldVisual.IsSelected)
          : new CopyVisual( // Create a new visual from scratch
            this,
            parameter.VisualBuildingDependencies,
            newNest,
            parameter[key],
            oldVisual.IsSelected);

        visuals.Add(visual);
        // Registering every visual, reused or not, is what lets later copies of the same source
        // find a template.
        if (!_sourceVisualMap.ContainsKey(key.Source.PersistentId))
        {
          _sourceVisualMap.Add(key.Source.PersistentId, new List<CopyVisual>());
        }
        _sourceVisualMap[key.Source.PersistentId].Add(visual);
      }


      return visuals;
    }

    /// <summary>
    /// Replaces copy visuals spread over several nests. It disposes the old visuals that are still
    /// present, then generates the replacements.
    /// </summary>
    private void RebuildVisualsInManyNests(RebuildVisualsInManyNests parameter, CancellationToken cancellationToken)
    {
      // Remove screen visual of old copies
      foreach (var pair in parameter)
      {
        var nest = parameter.GetNest(pair.Key);

        // Keys whose nest or copy has no visual are skipped rather than disposed.
        if (parameter.Visuals.ContainsKey(nest) && parameter.Visuals[nest].ContainsKey(pair.Key))
        {
          DisposeVisual(parameter.Visuals[nest][pair.Key]);
        }
      }

      // Build new copies
      var visuals = GenerateVisuals(parameter, cancellationToken);

      if (cancellationToken.IsCancellationRequested)
      {
        foreach (var visual in visuals)
        {
          // A visual whose source has more than one entry in the map is released with
          // DisposeAsReference; only a sole entry gets a full Dispose.
          if (_sourceVisualMap[visual.Copy.Source.PersistentId].Count > 1)
          {
            visual.DisposeAsReference();
          }
          else
          {
            visual.Dispose();
          }
        }
        RestoreUndoRedoOperations();
        return;
      }

      // Build new copies of the old key value sets lists
      var results = parameter.Nests.Select(p => new
          {
            OldNest = p.Key,
            NewNest = p.Value,
            Copies =
              parameter.GetUpdatedVisualDictionary(parameter.Visuals[p.Key], p.Value, visuals.Where(v => ReferenceEquals(v.Nest, p.Value))),
            IsCurrentNest = p.Value.PersistentId.Equals(parameter.VisualBuildingDependencies.CurrentNest.PersistentId)
          })
        .Select(a => new RequestedBuildResults(
          a.OldNest,
          a.NewNest,
          a.IsCurrentNest,
          null,
          null,
          null,
          a.Copies,
          BuildSpatialGrid(a.Copies, a.NewNest.GetBounds()))).ToList().AsReadOnly();

      // Rebuild borders
      var isCurrentNest = parameter.Nests.Any(n => n.Value.PersistentId.Equals(parameter.VisualBuildingDependencies.CurrentNest.PersistentId));
      // Each result carries null background, material and flaw slots, so below only Copies and
      // SpatialGrids are replaced per nest; other nest visuals stay as they were.
      if (isCurrentNest)
      {
        NestedBorderGraphic.Build(parameter.VisualBuildingDependencies);
      }

      // Only visuals belonging to the current nest are drawn; those for other nests are just
      // stored.
      var descriptions = visuals.Where(v => v.Nest.PersistentId.Equals(parameter.VisualBuildingDependencies.CurrentNest.PersistentId))
        .SelectMany(v => v.RenderDescriptions)
        .ToList();

      if (isCurrentNest)
      {
        descriptions.AddRange(NestedBorderGraphic.RenderDescriptions);
      }

      // Skips the canvas call when nothing in the current nest changed.
      if (descriptions.Any())
      {
        Canvas.AddRenderDescriptions(descriptions);
      }

      Dispatcher?.Invoke(() =>
      {
        foreach (var r in results)
        {
          // Nest references are synchronised before the new copy dictionary and grid are stored
          // under the new nest.
          SynchronizeNestReferences(r.OldNest, r.NewNest);
          Copies[r.NewNest] = r.Copies;
          SpatialGrids[r.NewNest] = r.SpatialGrid;

          if (r.IsCurrentNest)
          {
            UpdateCurrentNestReference(r.NewNest);
          }
        }

        InvokePostBuildEventOperations();
        ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter));
        UndoRedoManager.PermitExecutionFrom(this);
      });
      WriteVisualBuildErrorsToLogFile(parameter.VisualBuildingDependencies.ProjectDefinition.FileSource.FileName);
    }

    /// <summary>
    /// Rebuilds a single nest. Old copy visuals are disposed only for the current nest. The
    /// cancellation token is passed to GenerateVisuals; on a cancellation the new visuals are
    /// disposed and the swap below is skipped.
    /// </summary>
    private void RebuildVisualsWithMixedChanges(RebuildVisualsWithMixedChanges parameter, CancellationToken cancellationToken)
    {
      // Remove screen visual of old copies
      if (parameter.IsCurrentNest)
      {
        foreach (var copy in parameter.OldNest.Copies)
        {
          if (parameter.OldCopyVisuals.TryGetValue(copy, out var v))
          {
            DisposeVisual(v);
          }
        }
      }

      // Returns a dictionary of copy visuals, built with the parameter's selection-aware factory.
      var visuals = GenerateVisuals(
        parameter.VisualBuildingDependencies,
        parameter.NewNest, parameter.NewNest.Copies,
        cancellationToken,
        parameter.CreateCopyVisualWithSelection);
      // The grid is built before the cancellation check; if cancelled, it is simply discarded.
      var grid = BuildSpatialGrid(visuals, parameter.NewNest.GetBounds());

      if (cancellationToken.IsCancellationRequested)
      {
        visuals.Dispose();
        RestoreUndoRedoOperations();
        return;
      }

      // A non-current nest gets no border rebuild and no canvas descriptions; its visuals are only
      // stored by the swap below.
      if (parameter.IsCurrentNest)
      {
        NestedBorderGraphic.Build(parameter.VisualBuildingDependencies);

        Canvas.AddRenderDescriptions(visuals.SelectMany(v => v.Value.RenderDescriptions).Concat(NestedBorderGraphic.RenderDescriptions));
      }

      Dispatcher?.Invoke(() =>
      {
        SynchronizeNestReferences(parameter.OldNest, parameter.NewNest);
        Copies[parameter.NewNest] = visuals;
        SpatialGrids[parameter.NewNest] = grid;

        if (parameter.IsCurrentNest)
        {
          UpdateCurrentNestReference(parameter.NewNest);
        }

        InvokePostBuildEventOperations();
        ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter));
        UndoRedoManager.PermitExecutionFrom(this);
      });
      WriteVisualBuildErrorsToLogFile(parameter.VisualBuildingDependencies.ProjectDefinition.FileSource.FileName);
    }

    /// <summary>
    /// OldNests and NewNests are paired by index in the swap below, so the two lists must have the
    /// same length and order. Old visuals of the current nest, when given, are disposed before its
    /// replacement is built.
    /// </summary>
    private void RebuildVisualsInManyNestsWithMixedChanges(RebuildVisualsInManyNestsWithMixedChanges parameter, CancellationToken cancellationToken)
    {
      var copies = new Dictionary<Nest, CopyVisualDictionary>();
      var grids = new Dictionary<Nest, SpatialGrid<Copy>>();

      foreach (var newN in parameter.NewNests)
      {
        var isCurrentNest = parameter.IsCurrentNest(newN);
        // Old current-nest visuals are disposed only when the parameter supplies them, and only on
        // reaching the new current nest.
        if (isCurrentNest && parameter.OldCopyVisuals != null)
        {
          foreach (var copy in parameter.OldCurrentNest.Copies)
          {
            DisposeVisual(parameter.OldCopyVisuals[parameter.OldCurrentNest][copy]);
          }
        }

        copies[newN] = GenerateVisuals(
          parameter.VisualBuildingDependencies,
          newN, newN.Copies,
          cancellationToken,
          parameter.CreateCopyVisualWithSelection);
        grids[newN] = BuildSpatialGrid(copies[newN], newN.GetBounds());

        // The check follows the build, so the nest just built is already in copies and is disposed
        // with the rest.
        if (cancellationToken.IsCancellationRequested)
        {
          break;
        }

        if (isCurrentNest)
        {
          NestedBorderGraphic.Build(parameter.VisualBuildingDependencies);
          Canvas.AddRenderDescriptions(copies[newN].SelectMany(v => v.Value.RenderDescriptions).Concat(NestedBorderGraphic.RenderDescriptions));
        }
      }

      if (cancellationToken.IsCancellationRequested)
      {
        // Only copy dictionaries hold disposable visuals here; the grids are dropped.
        copies.ForEach(p => p.Value.Dispose());

        RestoreUndoRedoOperations();
      }
      else
      {
        Dispatcher?.Invoke(() =>
        {
          for (var i = 0; i < parameter.OldNests.Count; i++)
          {
            var oldNest = parameter.OldNests[i];
            var newNest = parameter.NewNests[i];

            SynchronizeNestReferences(oldNest, newNest);
            Copies[newNest] = copies[newNest];
            SpatialGrids[newNest] = grids[newNest];

            // IsCurrentNest is asked again per new nest to move the current-nest reference.
            if (parameter.IsCurrentNest(newNest))
            {
              UpdateCurrentNestReference(newNest);
            }
          }

          InvokePostBuildEventOperations();
          ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter));
          UndoRedoManager.PermitExecutionFrom(this);
        });
        WriteVisualBuildErrorsToLogFile(parameter.VisualBuildingDependencies.ProjectDefinition.FileSource.FileName);
      }
    }

    /// <summary>
    /// Replaces the brush set from the project definition, then re-brushes the perimeter of each
    /// current copy on the dispatcher. Unlike the rebuilds, it raises no ChangesCompleted event.
    /// </summary>
    private void RebuildBrushes(RebuildBrushesParameter parameter)
    {
      Brushes = ProjectBrushes.Build(Canvas, parameter.ProjectDefinition);

      Dispatcher?.Invoke(() =>
      {
        CurrentCopies.ForEach(p => p.Value.BrushPerimeterWithCurrentState());
      });

      UndoRedoManager.PermitExecutionFrom(this);
    }

    /// <summary>
    /// Does nothing when no overlay exists. Clearing the field lets BuildSpatialGridVisual call
    /// this each time.
    /// </summary>
    private void RemoveSpatialGridVisual()
    {
      if (_spatialGridVisual == null)
      {
        return;
      }

      Canvas.RemoveRenderDescriptions(_spatialGridVisual, true);
      _spatialGridVisual = null;
    }

    private void BuildSpatialGridVisual(BuildSpatialGridVisualParameter<Copy> parameter)
    {
      // Any previous overlay is removed first, so at most one grid overlay is on the canvas.
      RemoveSpatialGridVisual();

      if (parameter.SpatialGrid == null)
      {
        // A null grid only clears the overlay.
        return;
      }

      // The overlay uses the common grid-line and background brushes and sits one z-order above
      // the material layer.
      _spatialGridVisual = new SpatialGridVisual<Copy>(
        Canvas,
        parameter.SpatialGrid,
        Brushes.Common[ProjectBrush.SpatialGridLine],
        Brushes.Common[ProjectBrush.Background],
        ProjectRenderingZOrders.Material + 1);

      // The overlay instance is registered as owner of its descriptions, which is how
      // RemoveSpatialGridVisual finds them again.
      Canvas.AddRenderDescriptions(_spatialGridVisual.RenderDescriptions, RenderDescriptionFlags.None, _spatialGridVisual);
    }
  }
}
