/*
 * Rebuilds the nest editor's rendered visuals after nests are added, switched or changed. Each
 * handler builds new background, material, flaw or copy visuals for a nest. If that nest is the
 * current one, it swaps the matching render descriptions on the Canvas. It then uses
 * Dispatcher.Invoke to store the results in the Backgrounds, Materials, Flaws, Copies and
 * SpatialGrids dictionaries keyed by nest. Inside that callback the order is: update nest
 * references, InvokePostBuildEventOperations, raise ChangesCompleted, and finally
 * UndoRedoManager.PermitExecutionFrom(this). The cancellable handlers instead dispose whatever
 * they built so far and call RestoreUndoRedoOperations.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Parameters;
using Quaneren.Presentation.Nesting.Visuals;
using SharpDX.Direct2D1;
using SharpDX.DXGI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Brushes = Quaneren.Presentation.Core.Editors.ProjectBrushes;
using RectangleF = System.Drawing.RectangleF;

namespace Quaneren.Presentation.Nesting
{
    [TemplatePart(Name = "PART_View", Type = typeof(Border))]
    [TemplatePart(Name = "PART_Canvas", Type = typeof(Quaneren.Presentation.Core.Rendering.Canvas))]
    [TemplatePart(Name = "PART_Overlay", Type = typeof(System.Windows.Controls.Canvas))]
    [TemplatePart(Name = "PART_ScrollBar", Type = typeof(ScrollBar))]
    [TemplatePart(Name = "PART_VerticalRuler", Type = typeof(UniformRuler))]
    [TemplatePart(Name = "PART_HorizontalRuler", Type = typeof(UniformRuler))]
    public partial class NestEditor : Control, IEditor, INestEditor, IProjectBasedEditor, IResourceLifetimeManager, IView, IZoomableView
    {
        /// <summary>
        /// Builds all visuals for newly added nests. Each nest is paired with its copy visuals
        /// (generated from its own Copies), background, material, flaws and a spatial grid. A nest
        /// counts as current when its PersistentId equals that of
        /// VisualBuildingDependencies.CurrentNest.
        /// </summary>
        private void BuildVisualsForNewNests(BuildVisualsForNewNests parameter, CancellationToken cancellationToken)
        {
            // ToList forces every nest to be built before the cancellation check below, so a
            // cancellation arriving midway is only noticed after all results exist. The
            // current-nest comparison is evaluated twice: once for the result flag and once for
            // the MaterialVisual constructor.
            var results = parameter.Nests
                                   .Select(n => GenerateVisuals(parameter.VisualBuildingDependencies, n, n.Copies, cancellationToken))
                                   .Select(d => new RequestedBuildResults(null,
                                                                          d.Nest,
                                                                          d.Nest.PersistentId.Equals(parameter.VisualBuildingDependencies.CurrentNest.PersistentId),
                                                                          BuildBackgroundVisual(d.Nest, parameter.VisualBuildingDependencies.ResourceLifetimeManager),
                                                                          new MaterialVisual(Canvas,
                                                                                             Brushes,
                                                                                             d.Nest,
                                                                                             GetNestBounds(d.Nest),
                                                                                             d.Nest.PersistentId.Equals(parameter.VisualBuildingDependencies.CurrentNest.PersistentId)),
                                                                          GenerateFlawVisuals(d.Nest),
                                                                          d,
                                                                          BuildSpatialGrid(d, d.Nest.GetBounds())))
                                   .ToList();

            // On cancellation every built result is disposed and nothing is put on the canvas or
            // into the dictionaries. ChangesCompleted is not raised, and undo/redo is handed back
            // through RestoreUndoRedoOperations.
            if (cancellationToken.IsCancellationRequested)
            {
                foreach (var result in results)
                {
                    result.Background.Dispose();
                    result.Material.Dispose();
                    result.Flaws.Dispose();

                    // Copy visuals are disposed only when the dependencies'
                    // ResourceLifetimeManager references this editor; otherwise they are left
                    // alone.
                    if (parameter.VisualBuildingDependencies.ResourceLifetimeManager.References(this))
                    {
                        result.Copies.Dispose();
                    }
                }

                RestoreUndoRedoOperations();

                return;
            }

            // Only the current nest's visuals reach the canvas; results for other nests are just
            // stored in the dictionaries.
            var currentNestResults = results.FirstOrDefault(r => r.IsCurrentNest);

            if (currentNestResults != null)
            {
                // Builds the border, bite-line and hide-perimeter graphics first, because their
                // RenderDescriptions are read in the concatenation just below.
                BuildAdditionalNestVisuals(parameter.VisualBuildingDependencies);

                var descriptions = currentNestResults.Background.RenderDescriptions
                                                     .Concat(currentNestResults.Material.RenderDescriptions)
                                                     .Concat(currentNestResults.Flaws.AllRenderDescriptions)
                                                     .Concat(currentNestResults.Copies.AllRenderDescriptions)
                                                     .Concat(NestedBorderGraphic.RenderDescriptions)
                                                     .Concat(BiteLineGraphic.RenderDescriptions)
                                                     .Concat(HidePerimeterGraphic.RenderDescriptions);

                // Clears the canvas's existing descriptions before adding the new set. The Concat
                // chain is lazy and is only enumerated when AddRenderDescriptions consumes it.
                Canvas.RemoveRenderDescriptions(false);
                Canvas.AddRenderDescriptions(descriptions);
            }

            // The results list is passed as the delegate's argument. Invoke runs the block
            // synchronously on the dispatcher, so the log write after it sees the updated
            // dictionaries.
            Dispatcher?.Invoke(new Action<List<RequestedBuildResults>>(list =>
            {
                foreach (var result in list)
                {
                    // Entries are added with Add here, whereas the rebuild handlers below replace
                    // existing entries through the indexer.
                    Backgrounds.Add(result.NewNest, result.Background);
                    Materials.Add(result.NewNest, result.Material);
                    Flaws.Add(result.NewNest, result.Flaws);
                    Copies.Add(result.NewNest, result.Copies);
                    SpatialGrids.Add(result.NewNest, result.SpatialGrid);

                    if (result.IsCurrentNest)
                    {
                        UpdateCurrentNestReference(result.NewNest);
                    }
                }

                // PermitExecutionFrom comes last, so undo/redo resumes only after the
                // dictionaries, current reference and ChangesCompleted listeners have all been
                // updated.
                InvokePostBuildEventOperations();
                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter, false));
                UndoRedoManager.PermitExecutionFrom(this);
            }), results);

            WriteVisualBuildErrorsToLogFile(parameter.VisualBuildingDependencies.ProjectDefinition.FileSource.FileName);
        }

        /// <summary>
        /// Replaces only a nest's background visual. It has no cancellation path and raises no
        /// ChangesCompleted; it only re-permits undo/redo once the new visual is stored.
        /// </summary>
        private void RebuildBackgroundImage(RebuildBackgroundImage parameter)
        {
            // Removal is skipped when the old background produced no descriptions.
            if (parameter.BackgroundVisual.RenderDescriptions.Any())
            {
                Canvas.RemoveRenderDescriptions(parameter.BackgroundVisual.RenderDescriptions, true);
            }

            var visual = BuildBackgroundVisual(parameter.Nest, parameter.VisualBuildingDependencies.ResourceLifetimeManager);
            Canvas.AddRenderDescriptions(visual.RenderDescriptions);

            Dispatcher?.Invoke(() =>
            {
                Backgrounds[parameter.Nest] = visual;

                UndoRedoManager.PermitExecutionFrom(this);
            });
        }

        /// <summary>
        /// Switches the canvas to a different nest using visuals that already exist. Only the
        /// additional nest graphics are rebuilt; the canvas contents are replaced wholesale and its
        /// bounds are set from the nest's material.
        /// </summary>
        private void ChangeVisuals(ChangeVisuals parameter)
        {
            BuildAdditionalNestVisuals(parameter.VisualBuildingDependencies);

            var newImageDescriptions = 
                                        parameter.BackgroundVisual.RenderDescriptions
                                                 .Concat(parameter.MaterialVisual.RenderDescriptions)
                                                 .Concat(parameter.CopyVisuals.Values.SelectMany(v => v.RenderDescriptions))
                                                 .Concat(parameter.FlawVisuals.Values.SelectMany(v => v.RenderDescriptions))
                                                 .Concat(NestedBorderGraphic.RenderDescriptions)
                                                 .Concat(BiteLineGraphic.RenderDescriptions)
                                                 .Concat(HidePerimeterGraphic.RenderDescriptions);

            Canvas.RemoveRenderDescriptions(false);
            Canvas.AddRenderDescriptions(newImageDescriptions);
            // Bounds come from the nest's Material geometry, whereas RebuildMaterialVisual uses
            // the MaterialVisual's own Bounds.
            Canvas.Bounds = parameter.MaterialVisual.Nest.Material.GetBounds().ToRectangleF();

            Dispatcher?.Invoke(() =>
            {
                UpdateCurrentNestReference(parameter.Nest);

                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter, false));

                // ZoomAll runs after UpdateCurrentNestReference and ChangesCompleted, and after
                // Bounds was set above, so it works against the new nest.
                ZoomAll();

                UndoRedoManager.PermitExecutionFrom(this);
            });
        }

        /// <summary>
        /// Regenerates flaw visuals for NewNest. The material is rewrapped from the existing
        /// MaterialVisual, and the copy visuals are re-keyed to NewNest. Backgrounds and
        /// SpatialGrids are left untouched.
        /// </summary>
        private void RebuildFlawVisuals(RebuildFlawVisuals parameter, CancellationToken cancellationToken)
        {
            // Old flaw descriptions are removed from the canvas only for the current nest, and
            // only when there are some to remove.
            if (parameter.IsCurrentNest)
            {
                var descriptions = parameter.FlawVisuals.SelectMany(v => v.Value.RenderDescriptions)
                                                        .ToList();

                if (descriptions.Count > 0)
                {
                    Canvas.RemoveRenderDescriptions(descriptions, true);
                }
            }

            var material = new MaterialVisual(parameter.MaterialVisual, parameter.NewNest);
            var flaws = GenerateFlawVisuals(parameter.NewNest);

            // Only the newly generated flaws are disposed on cancellation. The old flaw
            // descriptions were already removed from the canvas above.
            if (cancellationToken.IsCancellationRequested)
            {
                flaws.Dispose();
                RestoreUndoRedoOperations();

                return;
            }

            var copies = new CopyVisualDictionary(parameter.CopyVisuals, parameter.NewNest);

            // Material and flaw descriptions are added back; copy descriptions are not re-added
            // here.
            if (parameter.IsCurrentNest)
            {
                var descriptions = material.RenderDescriptions
                                           .Concat(flaws.SelectMany(i => i.Value.RenderDescriptions));

                Canvas.AddRenderDescriptions(descriptions);
            }

            Dispatcher?.Invoke(() =>
            {
                // Nest references are moved from OldNest to NewNest before the dictionaries are
                // assigned under the NewNest key.
                SynchronizeNestReferences(parameter.OldNest, parameter.NewNest);

                Materials[parameter.NewNest] = material;
                Flaws[parameter.NewNest] = flaws;
                Copies[parameter.NewNest] = copies;

                if (parameter.IsCurrentNest)
                {
                    UpdateCurrentNestReference(parameter.NewNest);
                }

                InvokePostBuildEventOperations();
                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter, false));
                UndoRedoManager.PermitExecutionFrom(this);
            });

            WriteVisualBuildErrorsToLogFile(parameter.VisualBuildingDependencies.ProjectDefinition.FileSource.FileName);
        }

        /// <summary>
        /// Builds a fresh MaterialVisual for NewNest, while flaw and copy visuals are only re-keyed
        /// from the existing ones. For the current nest, the nested border graphic is rebuilt and
        /// added together with the material.
        /// </summary>
        private void RebuildMaterialVisual(RebuildMaterialVisual parameter, CancellationToken cancellationToken)
        {
            if (parameter.IsCurrentNest && parameter.MaterialVisual.RenderDescriptions.Any())
            {
                Canvas.RemoveRenderDescriptions(parameter.MaterialVisual.RenderDescriptions, true);
            }

            // Cancellation is checked only after this constructor returns; at that point the old
            // material descriptions may already be off the canvas.
            var material = new MaterialVisual(Canvas, Brushes, parameter.NewNest, GetNestBounds(parameter.NewNest), parameter.IsCurrentNest);

            if (cancellationToken.IsCancellationRequested)
            {
                material.Dispose();
                RestoreUndoRedoOperations();

                return;
            }

            var flaws = new FlawVisualDictionary(parameter.FlawVisuals, parameter.NewNest);
            var copies = new CopyVisualDictionary(parameter.CopyVisuals, parameter.NewNest);

            if (parameter.IsCurrentNest)
            {
                NestedBorderGraphic.Build(parameter.VisualBuildingDependencies);

                var descriptions =  material.RenderDescriptions
                                            .Concat(NestedBorderGraphic.RenderDescriptions);

                Canvas.AddRenderDescriptions(descriptions);
            }

            Dispatcher?.Invoke(() =>
            {
                if (parameter.IsCurrentNest)
                {
                    // Bounds are updated from the new material before ZoomAll, and only for the
                    // current nest.
                    Canvas.Bounds = material.Bounds.ToRectangleF();
                    ZoomAll();
                }

                SynchronizeNestReferences(parameter.OldNest, parameter.NewNest);

                Materials[parameter.NewNest] = material;
                Flaws[parameter.NewNest] = flaws;
                Copies[parameter.NewNest] = copies;

                if (parameter.IsCurrentNest)
                {
                    UpdateCurrentNestReference(parameter.NewNest);
                }

                InvokePostBuildEventOperations();

                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter, false));

                UndoRedoManager.PermitExecutionFrom(this);
            });

            WriteVisualBuildErrorsToLogFile(parameter.VisualBuildingDependencies.ProjectDefinition.FileSource.FileName);
        }

        /// <summary>
        /// _sourceVisualMap groups copy visuals by their source's PersistentId. The visual is found
        /// by Copy.Id rather than by reference, and the key is dropped once its list is empty. For
        /// example, a source with two visuals keeps its key with one left, while a source with one
        /// visual loses its key.
        /// </summary>
        private void RemoveFromSourceVisualMap(CopyVisual visual)
        {
            if (!_sourceVisualMap.TryGetValue(visual.Copy.Source.PersistentId, out var visuals))
            {
                return;
            }

            var visualToRemove = visuals.FirstOrDefault(v => v.Copy.Id == visual.Copy.Id);

            if (visualToRemove != null)
            {
                visuals.Remove(visualToRemove);
            }

            if (visuals.Count == 0)
            {
                _sourceVisualMap.Remove(visual.Copy.Source.PersistentId);
            }
        }

        /// <summary>
        /// Removes a copy visual's descriptions from the canvas. If its source has no entry in
        /// _sourceVisualMap, nothing is removed at all.
        /// </summary>
        private void DisposeVisual(CopyVisual visual)
        {
            if (!_sourceVisualMap.TryGetValue(visual.Copy.Source.PersistentId, out var visuals))
            {
                return;
            }

            // When other visuals still share the source, descriptions are removed with false and
            // each is released through DisposeAsReference; the last remaining visual takes the
            // true path. For example, with three copies of one source, the first two disposals
            // take this branch and the third takes the else branch.
            if (visuals.Count > 1)
            {
                Canvas.RemoveRenderDescriptions(visual.RenderDescriptions, false);

                foreach (var description in visual.RenderDescriptions)
                {
                    description.DisposeAsReference();
                }
            }
            else
            {
                Canvas.RemoveRenderDescriptions(visual.RenderDescriptions, true);
            }

            RemoveFromSourceVisualMap(visual);
        }

        /// <summary>
        /// Replaces a set of copy visuals within a nest. Each entry maps an existing copy (Key,
        /// looked up in CopyVisuals) to a replacement copy (Value, from which new visuals are
        /// generated). Background, material, the copy dictionary and the spatial grid are rebuilt
        /// for NewNest.
        /// </summary>
        private void RebuildVisualsInNest(RebuildVisualsInNest parameter, CancellationToken cancellationToken)
        {
            // A key missing from CopyVisuals falls back to the first entry whose key has the same
            // Id; entries with no match at all are dropped by the null filter.
            var matches =
                parameter.Select(i => parameter.CopyVisuals.ContainsKey(i.Key) ? parameter.CopyVisuals[i.Key] :
                                                                                 parameter.CopyVisuals.FirstOrDefault(p => p.Key.Id.Equals(i.Key.Id)).Value)
                         .Where(v => v != null)
                         .ToList();

            // For the current nest, the old background and material descriptions are removed and
            // the matched copy visuals disposed before anything new is built. For other nests,
            // nothing is removed or disposed here.
            if (parameter.IsCurrentNest)
            {
                var descriptions = parameter.BackgroundVisual.RenderDescriptions
                                            .Concat(parameter.MaterialVisual.RenderDescriptions)
                                            .ToList();

                Canvas.RemoveRenderDescriptions(descriptions, true);

                foreach (var match in matches)
                {
                    DisposeVisual(match);
                }
            }

            var background = BuildBackgroundVisual(parameter.NewNest, parameter.VisualBuildingDependencies.ResourceLifetimeManager);

            // Each of the three cancellation checkpoints disposes everything built up to that
            // point, then returns without touching the dictionaries.
            if (cancellationToken.IsCancellationRequested)
            {
                background.Dispose();
                RestoreUndoRedoOperations();

                return;
            }

            var material = new MaterialVisual(Canvas, Brushes, parameter.NewNest, GetNestBounds(parameter.NewNest), parameter.IsCurrentNest);

            if (cancellationToken.IsCancellationRequested)
            {
                background.Dispose();
                material.Dispose();
                RestoreUndoRedoOperations();

                return;
            }

            var newCopyVisuals = GenerateVisuals(parameter.VisualBuildingDependencies, parameter.NewNest, parameter.Values, cancellationToken);

            if (cancellationToken.IsCancellationRequested)
            {
                background.Dispose();
                material.Dispose();
                newCopyVisuals.Dispose();
                RestoreUndoRedoOperations();

                return;
            }

            // Carries IsSelected from each old visual to its replacement, but only when both sides
            // exist.
            foreach (var pair in parameter)
            {
                if (newCopyVisuals.ContainsKey(pair.Value) && parameter.CopyVisuals.ContainsKey(pair.Key))
                {
                    newCopyVisuals[pair.Value].IsSelected = parameter.CopyVisuals[pair.Key].IsSelected;
                }
            }

            // Unmatched old visuals are kept alongside the new ones, and the spatial grid is
            // rebuilt over the combined set using NewNest's bounds.
            var copyVisuals = parameter.CopyVisuals.Values.Except(matches).Concat(newCopyVisuals.Values);
            var copies = new CopyVisualDictionary(parameter.NewNest, copyVisuals);
            var grid = BuildSpatialGrid(copies, parameter.NewNest.GetBounds());

            if (parameter.IsCurrentNest)
            {
                // Only the new copy visuals' descriptions are added, since unmatched copy visuals
                // were never removed from the canvas.
                BuildAdditionalNestVisuals(parameter.VisualBuildingDependencies);

                var descriptions = background.RenderDescriptions
                                             .Concat(material.RenderDescriptions)
                                             .Concat(newCopyVisuals.AllRenderDescriptions)
                                             .Concat(NestedBorderGraphic.RenderDescriptions)
                                             .Concat(BiteLineGraphic.RenderDescriptions)
                                             .Concat(HidePerimeterGraphic.RenderDescriptions);

                Canvas.AddRenderDescriptions(descriptions);
            }

            Dispatcher?.Invoke(() =>
            {
                // The Flaws dictionary is not updated here, unlike in the material and flaw
                // rebuild handlers.
                SynchronizeNestReferences(parameter.OldNest, parameter.NewNest);

                Backgrounds[parameter.NewNest] = background;
                Materials[parameter.NewNest] = material;
                Copies[parameter.NewNest] = copies;
                SpatialGrids[parameter.NewNest] = grid;

                if (parameter.IsCurrentNest)
                {
                    UpdateCurrentNestReference(parameter.NewNest);
                }

                InvokePostBuildEventOperations();

                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter, false));

                UndoRedoManager.PermitExecutionFrom(this);
            });

            WriteVisualBuildErrorsToLogFile(parameter.VisualBuildingDependencies.ProjectDefinition.FileSource.FileName);
        }
    }
}
