/*
 * Builds the Direct2D visuals for a project's nests on the canvas's worker side and hands them to
 * the UI thread through the Dispatcher. Canvas_InitialRequested builds the current nest's
 * background, material, flaws, copies and extra graphics, checking cancellation after each step
 * and disposing what already exists before it gives up. It then swaps the results into the
 * per-nest maps (Backgrounds, Materials, Flaws, Copies, SpatialGrids) and queues an idle-priority
 * request that BuildOtherNests answers for the remaining nests. BuildVisualsForNewNest repeats the
 * same sequence for a single nest. The brush helpers register custom and group colours with the
 * canvas, and most exit paths re-grant undo/redo execution to this editor.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Parameters;
using Quaneren.Presentation.Nesting.States;
using Quaneren.Presentation.Nesting.Visuals;
using SharpDX;
using SharpDX.Direct2D1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Nesting
{
    public partial class NestEditor : 
        Control, 
        IEditor, 
        INestEditor,
        IProjectBasedEditor,
        IResourceLifetimeManager,
        IView,
        IZoomableView
    {
        /// <summary>
        /// Builds the visuals for every nest except the current one, then stores them all in the
        /// per-nest maps in one UI-thread call and raises AllNestsCompleted. Every nest is built
        /// before cancellation is checked, because ToList runs the whole lazy query. Only
        /// GenerateVisuals receives the token. Each material visual is created with false, unlike
        /// the current nest's, which is created with true.
        /// </summary>
        private void BuildOtherNests(OtherNestsParameter parameter)
        {
            var dependencies = parameter.InitialRequestedParameter.VisualBuildingDependencies;

            var list = parameter
                .OtherNests
                .Select(n => GenerateVisuals(dependencies, n, n.Copies, parameter.CancellationToken))
                .Select(d => new RequestedBuildResults(
                    null,
                    d.Nest,
                    false,
                    BuildBackgroundVisual(d.Nest, dependencies.ResourceLifetimeManager),
                    new MaterialVisual(parameter.Canvas, parameter.Brushes, d.Nest, GetNestBounds(d.Nest), false),
                    GenerateFlawVisuals(d.Nest),
                    d,
                    BuildSpatialGrid(d, d.Nest.GetBounds())))
                .ToList();

            // The finally block re-permits undo/redo and writes the build-error log on all three
            // outcomes: empty list, cancelled and stored.
            try
            {
                // Even with no other nests, listeners still get AllNestsCompleted so they can stop
                // waiting.
                if (list.Count == 0)
                {
                    Dispatcher?.Invoke(() => AllNestsCompleted?.Invoke(this, EventArgs.Empty));
                    return;
                }

                if (parameter.CancellationToken.IsCancellationRequested)
                {
                    // On cancellation none of the built results reach the maps, so each one is
                    // disposed here.
                    foreach (var r in list)
                    {
                        r.Background.DisposeUnsafe();
                        r.Material.DisposeUnsafe();
                        r.Flaws.DisposeUnsafe();

                        // Copy visuals are disposed only when the dependencies' lifetime manager
                        // references this editor. The same condition guards every copy disposal in
                        // this file.
                        if (dependencies.ResourceLifetimeManager.References(this))
                        {
                            r.Copies.DisposeUnsafe();
                        }
                    }

                    return;
                }

                // Invoke is synchronous, so the finally block runs only after the maps are filled.
                // The indexer assignments overwrite any entries already present for a nest.
                Dispatcher?.Invoke(
                    new Action<List<RequestedBuildResults>>(
                        (builtResults) =>
                        {
                            foreach (var result in builtResults)
                            {
                                Backgrounds[result.NewNest] = result.Background;
                                Materials[result.NewNest] = result.Material;
                                Flaws[result.NewNest] = result.Flaws;
                                Copies[result.NewNest] = result.Copies;
                                SpatialGrids[result.NewNest] = result.SpatialGrid;
                            }

                            AllNestsCompleted?.Invoke(this, EventArgs.Empty);
                        }),
                    list);
            }
            finally
            {
                UndoRedoManager.PermitExecutionFrom(this);
                WriteVisualBuildErrorsToLogFile(dependencies.ProjectDefinition.FileSource.FileName);
            }
        }

        /// <summary>
        /// Marshals the undo/redo permission onto the UI thread, whereas BuildOtherNests and the
        /// brush methods call PermitExecutionFrom on their own thread.
        /// </summary>
        private void RestoreUndoRedoOperations()
        {
            Dispatcher?.Invoke(() => UndoRedoManager.PermitExecutionFrom(this));
        }

        /// <summary>
        /// Placement groups are yielded only when they are being shown, and always before images.
        /// For example, with them hidden the sequence is just Images.
        /// </summary>
        private static IEnumerable<object> GetRenderingGroups(InitialRequestedParameter parameter)
        {
            if (parameter.IsShowingPlacementGroups)
            {
                yield return ProjectRenderingGroups.PlacementGroups;
            }

            yield return ProjectRenderingGroups.Images;
        }

        /// <summary>
        /// Handles the canvas's initial build request. A parameter of any other type is ignored
        /// without re-granting undo/redo.
        /// </summary>
        private void Canvas_InitialRequested(object sender, InitialRequestedEventArgs e)
        {
            if (!(e.Parameter is InitialRequestedParameter parameter))
            {
                return;
            }

            // Brushes are rebuilt before any visual, because MaterialVisual and the other-nests
            // request both take the new Brushes object.
            Brushes = ProjectBrushes.Build(Canvas, parameter.ProjectDefinition);
            PlacementGroups = new PlacementGroups(parameter.ProjectDefinition.Project);

            var background = BuildBackgroundVisual(parameter.CurrentNest, parameter.ResourceLifetimeManager);

            // Each cancellation check disposes only the visuals created so far, so the checks grow
            // longer as the build progresses.
            if (e.CancellationToken.IsCancellationRequested)
            {
                background.Dispose();
                RestoreUndoRedoOperations();
                return;
            }

            var material = new MaterialVisual(Canvas, Brushes, parameter.CurrentNest, GetNestBounds(parameter.CurrentNest), true);

            if (e.CancellationToken.IsCancellationRequested)
            {
                material.Dispose();
                background.Dispose();
                RestoreUndoRedoOperations();
                return;
            }

            var flaws = GenerateFlawVisuals(parameter.CurrentNest);

            if (e.CancellationToken.IsCancellationRequested)
            {
                flaws.Dispose();
                material.Dispose();
                background.Dispose();
                RestoreUndoRedoOperations();
                return;
            }

            // Only this initial build clears _sourceVisualMap; BuildOtherNests and
            // BuildVisualsForNewNest leave it as it is.
            _sourceVisualMap.Clear();
            var copies = GenerateVisuals(parameter.VisualBuildingDependencies, parameter.CurrentNest, parameter.CurrentNest.Copies, e.CancellationToken);

            if (e.CancellationToken.IsCancellationRequested)
            {
                background.Dispose();
                material.Dispose();
                flaws.Dispose();

                if (parameter.VisualBuildingDependencies.ResourceLifetimeManager.References(this))
                {
                    copies.Dispose();
                }

                RestoreUndoRedoOperations();
                return;
            }

            // Restores the previous selection on the new copy visuals. FirstOrDefault yields a
            // default pair with a null Value when no visual references the copy, hence the
            // null-conditional call. DoNotRender is used because the whole canvas is refilled
            // below.
            foreach (var copy in parameter.SelectedCopies)
            {
                copies
                    .FirstOrDefault(p => p.Key.References(copy))
                    .Value?
                    .SetSelectionState(true, SelectionStateRenderOption.DoNotRender);
            }

            // Produces NestedBorderGraphic, BiteLineGraphic and HidePerimeterGraphic, which is why
            // the next cancellation path disposes those three as well.
            BuildAdditionalNestVisuals(parameter.VisualBuildingDependencies);

            if (e.CancellationToken.IsCancellationRequested)
            {
                background.Dispose();
                material.Dispose();
                flaws.Dispose();

                if (parameter.VisualBuildingDependencies.ResourceLifetimeManager.References(this))
                {
                    copies.Dispose();
                }

                NestedBorderGraphic.Dispose();
                BiteLineGraphic.Dispose();
                HidePerimeterGraphic.Dispose();

                RestoreUndoRedoOperations();
                return;
            }
            // The concatenation is lazy and is enumerated only when AddRenderDescriptions consumes
            // it.
            var renderDescriptions = background.RenderDescriptions
                .Concat(material.RenderDescriptions)
                .Concat(flaws.AllRenderDescriptions)
                .Concat(copies.AllRenderDescriptions)
                .Concat(NestedBorderGraphic.RenderDescriptions)
                .Concat(BiteLineGraphic.RenderDescriptions)
                .Concat(HidePerimeterGraphic.RenderDescriptions);

            // The canvas's previous render descriptions are removed before the new set and the
            // rendering groups are added.
            Canvas.RemoveRenderDescriptions(false);
            Canvas.AddRenderDescriptions(renderDescriptions);
            Canvas.AddRenderingGroups(GetRenderingGroups(parameter));

            var spatialGrids = BuildSpatialGrid(copies, parameter.CurrentNest.GetBounds());

            var results = new RequestedBuildResults(null, parameter.CurrentNest, true, background, material, flaws, copies, spatialGrids);
            // CanvasStatistics is read on the UI thread. When it is null, the grid depth and count
            // are simply not reported.
            var stats = Dispatcher?.Invoke(() => CanvasStatistics);

            if (stats != null)
            {
                stats.MaximumSpatialGridDepth = spatialGrids.MaximumDepth;
                stats.SpatialGridCount = spatialGrids.AllGrids.Count();
            }

            // Visuals from the previous build are disposed here, before the UI-thread callback
            // refills the maps with the new current-nest entries.
            Backgrounds.Dispose();
            Materials.Dispose();
            Flaws.Dispose();

            if (parameter.VisualBuildingDependencies.ResourceLifetimeManager.References(this))
            {
                Copies.Dispose();
            }

            Dispatcher?.Invoke(new Action<RequestedBuildResults>(r =>
            {
                // The canvas bounds come from the material's bounds, and ZoomAll then fits the
                // view to them.
                Canvas.Bounds = r.Material.Bounds.ToRectangleF();
                Canvas.ZoomAll();

                Backgrounds[r.NewNest] = r.Background;
                Materials[r.NewNest] = r.Material;
                Flaws[r.NewNest] = r.Flaws;
                // Copies and SpatialGrids are cleared, so until BuildOtherNests runs they hold
                // only the current nest. Backgrounds, Materials and Flaws are overwritten by key
                // without being cleared.
                Copies.Clear();
                Copies[r.NewNest] = r.Copies;
                SpatialGrids.Clear();
                SpatialGrids.Add(r.NewNest, r.SpatialGrid);
                CurrentNest = r.NewNest;

                // ChangesCompleted carries true here, and a Rebuilding state is returned to None
                // once the new visuals are live.
                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter, true));

                if (CurrentState is Rebuilding)
                {
                    CurrentState = new None();
                }
            }), results);

            // If cancellation arrives after the swap, the current nest stays displayed but the
            // other nests are not requested.
            if (e.CancellationToken.IsCancellationRequested)
            {
                RestoreUndoRedoOperations();
                return;
            }

            // The other-nests request is posted at ApplicationIdle, so it is issued only after
            // pending UI work. It reuses the same cancellation token, so a later cancel also stops
            // BuildOtherNests.
            Dispatcher?.BeginInvoke(new System.Action(() =>
            {
                // Every project nest except the current one goes into a read-only list, and the
                // initial parameter is passed along for its dependencies.
                var parameter2 = new OtherNestsParameter(
                    parameter.ProjectDefinition.Project.Nests.Except(new[] { parameter.CurrentNest }).ToList().AsReadOnly(),
                    Canvas,
                    Brushes,
                    parameter,
                    e.CancellationToken);

                Canvas.BreakQueueForRender();
                Canvas.RequestChanges(parameter2);
            }), DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Re-keys an existing nest's entries in all five per-nest maps to a replacement Nest
        /// object, keeping the built visuals.
        /// </summary>
        private void SynchronizeNestReferences(Nest oldNest, Nest newNest)
        {
            Backgrounds.ReplaceNest(oldNest, newNest);
            Materials.ReplaceNest(oldNest, newNest);
            Flaws.ReplaceNest(oldNest, newNest);
            Copies.ReplaceNest(oldNest, newNest);
            SpatialGrids.ReplaceNest(oldNest, newNest);
        }

        /// <summary>
        /// Makes a nest current and resets the selection, then raises the selection, location and
        /// rotation notifications in that order.
        /// </summary>
        private void UpdateCurrentNestReference(Nest nest)
        {
            CurrentNest = nest;
            CurrentNestChanged?.Invoke(this, EventArgs.Empty);

            SelectedCopy = null;

            OnSelectedChanged();
            OnSelectedLocationsChanged();
            OnSelectedRotationChanged();

            // The spatial grid visual is rebuilt only when one is already being shown, so it
            // follows the new current nest.
            if (_spatialGridVisual != null)
            {
                RequestBuildingSpatialGridVisual();
            }

            // The statistics depth is updated only when a grid exists for the nest, and the grid
            // count is left unchanged.
            if (CanvasStatistics != null && SpatialGrids.TryGetValue(nest, out var spatialGrids))
            {
                CanvasStatistics.MaximumSpatialGridDepth = spatialGrids.MaximumDepth;
            }
        }

        /// <summary>
        /// Does nothing when there is no current nest or no spatial grid has been built for it yet.
        /// </summary>
        private void RequestBuildingSpatialGridVisual()
        {
            if (CurrentNest == null || !SpatialGrids.TryGetValue(CurrentNest, out var spatialGrid))
            {
                return;
            }

            Canvas.RequestChanges(new BuildSpatialGridVisualParameter<Copy>(spatialGrid));
        }

        /// <summary>
        /// When a grid visual exists, a parameter without a grid is requested. Otherwise a grid
        /// visual is requested for the current nest.
        /// </summary>
        public void ToggleSpatialGridRendering()
        {
            if (_spatialGridVisual != null)
            {
                Canvas.RequestChanges(new BuildSpatialGridVisualParameter<Copy>());
                return;
            }

            RequestBuildingSpatialGridVisual();
        }

        /// <summary>
        /// Iterates over a snapshot so operations can be removed while looping. Each operation is
        /// removed before it runs, so one added during this pass waits for the next build.
        /// </summary>
        private void InvokePostBuildEventOperations() 
        {
            foreach (var operation in _postBuildEventOperations.ToList())
            {
                _postBuildEventOperations.Remove(operation);
                operation.RunPostOperation();
            }

            OnBoundsCheckingChanged();
        }

        /// <summary>
        /// Matches the exact runtime type, so operations of a type derived from T are kept.
        /// </summary>
        public void ClearPostOperation<T>() where T : IPostBuildEventOperation
        {
            foreach (var operation in _postBuildEventOperations.Where(o => o.GetType() == typeof(T)).ToList())
            {
                _postBuildEventOperations.Remove(operation);
            }

            OnBoundsCheckingChanged();
        }

        public event EventHandler<ChangesCompletedEventArgs> ChangesCompleted;

        /// <summary>
        /// A colour already present in the existing source map or in the map being built gets no
        /// second canvas brush. For example, two patterns sharing one custom colour add a single
        /// brush. The stored value is the index that Canvas.AddBrush returns.
        /// </summary>
        private void AddBrushToCanvasAndMap(HSLColor color, BrushMap<HSLColor> sourceMap, Dictionary<HSLColor, int> map, bool isStriped)
        {
            if (sourceMap.ContainsKey(color) || map.ContainsKey(color))
            {
                return;
            }

            // Striped brushes are linear-gradient stripe brushes made on the canvas render target,
            // while solid brushes use the plain colour.
            var index = isStriped
                ? Canvas.AddBrush(ProjectBrushes.MakeLinearGradientStripeBrush(Canvas.RenderTarget, color), true)
                : Canvas.AddBrush(color.Color); 
            
            map.Add(color, index);
        }

        /// <summary>
        /// Copies only keys the destination lacks, so an existing entry always wins over a new one.
        /// </summary>
        private static void AppendToBrushMap<T>(BrushMap<T> sourceMap, BrushMap<T> destinationMap)
        {
            foreach (var pair in sourceMap)
            {
                if (!destinationMap.ContainsKey(pair.Key))
                {
                    destinationMap.Add(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// Creates canvas brushes for patterns whose fill style is Custom, plus a striped brush
        /// when the pattern asks for stripes. The brushes are created on the calling thread, and
        /// the merge into Brushes happens on the UI thread.
        /// </summary>
        private void AddCustomBrushes(AddCustomBrushesParameter parameter)
        {
            BrushMap<HSLColor> solid = new BrushMap<HSLColor>();
            BrushMap<HSLColor> striped = new BrushMap<HSLColor>();

            foreach (var pattern in parameter.Patterns)
            {
                if (pattern.CopyFillColorStyle == CopyFillColorStyle.Custom)
                {
                    AddBrushToCanvasAndMap(pattern.CopyFillColor, parameter.SolidMap, solid, false);

                    if (pattern.CopyFillStriped)
                    {
                        AddBrushToCanvasAndMap(pattern.CopyFillColor, parameter.StripedMap, striped, true);
                    }
                }
            }

            // Unlike most other Dispatcher calls in this file, this one is not null-conditional.
            Dispatcher.Invoke(new System.Action(() =>
            {
                AppendToBrushMap(solid, Brushes.Custom);
                AppendToBrushMap(striped, Brushes.StripedCustom);
            }));

            UndoRedoManager.PermitExecutionFrom(this);
        }

        /// <summary>
        /// Every group colour gets both a solid and a striped brush, each skipped if the
        /// corresponding map already has it.
        /// </summary>
        private void AddGroupBrushes(AddGroupBrushesParameter parameter)
        {
            var solid = new BrushMap<HSLColor>();
            var striped = new BrushMap<HSLColor>();

            foreach (var group in parameter.Groups)
            {
                AddBrushToCanvasAndMap(group.Color, parameter.SolidMap, solid, false);
                AddBrushToCanvasAndMap(group.Color, parameter.StripedMap, striped, true);
            }

            Dispatcher.Invoke(new System.Action(() =>
            {
                AppendToBrushMap(solid, Brushes.Groups);
                AppendToBrushMap(striped, Brushes.StripedGroups);
            }));

            UndoRedoManager.PermitExecutionFrom(this);
        }

        /// <summary>
        /// Builds and registers the visuals for one nest, using the same cancellation ladder as the
        /// initial build. The canvas contents are replaced only when the nest is the current one.
        /// </summary>
        private void BuildVisualsForNewNest(BuildVisualsForNewNest parameter, CancellationToken cancellationToken)
        {
            if (parameter.IsCurrentNest)
            {
                // For the current nest the old render descriptions are removed first. A cancelled
                // build therefore leaves the canvas without its previous descriptions.
                Canvas.RemoveRenderDescriptions(false);
            }

            var background = BuildBackgroundVisual(parameter.Nest, parameter.VisualBuildingDependencies.ResourceLifetimeManager);

            if (cancellationToken.IsCancellationRequested)
            {
                background.Dispose();
                RestoreUndoRedoOperations();
                return;
            }

            var material = new MaterialVisual(Canvas, Brushes, parameter.Nest, GetNestBounds(parameter.Nest), parameter.IsCurrentNest);

            if (cancellationToken.IsCancellationRequested)
            {
                material.Dispose();
                background.Dispose();
                RestoreUndoRedoOperations();
                return;
            }

            var flaws = GenerateFlawVisuals(parameter.Nest);

            if (cancellationToken.IsCancellationRequested)
            {
                flaws.Dispose();
                material.Dispose();
                background.Dispose();
                RestoreUndoRedoOperations();
                return;
            }

            var copies = GenerateVisuals(parameter.VisualBuildingDependencies, parameter.Nest, parameter.Nest.Copies, cancellationToken);

            if (cancellationToken.IsCancellationRequested)
            {
                background.Dispose();
                material.Dispose();
                flaws.Dispose();

                if (parameter.VisualBuildingDependencies.ResourceLifetimeManager.References(this))
                {
                    copies.Dispose();
                }

                RestoreUndoRedoOperations();
                return;
            }

            BuildAdditionalNestVisuals(parameter.VisualBuildingDependencies);

            if (cancellationToken.IsCancellationRequested)
            {
                background.Dispose();
                material.Dispose();
                flaws.Dispose();

                if (parameter.VisualBuildingDependencies.ResourceLifetimeManager.References(this))
                {
                    copies.Dispose();
                }

                NestedBorderGraphic.Dispose();
                BiteLineGraphic.Dispose();
                HidePerimeterGraphic.Dispose();

                RestoreUndoRedoOperations();
                return;
            }

            // Only the current nest's visuals are added to the canvas; other nests are just
            // stored.
            if (parameter.IsCurrentNest)
            {
                var renderDescriptions = background.RenderDescriptions
                    .Concat(material.RenderDescriptions)
                    .Concat(flaws.AllRenderDescriptions)
                    .Concat(copies.AllRenderDescriptions)
                    .Concat(NestedBorderGraphic.RenderDescriptions)
                    .Concat(BiteLineGraphic.RenderDescriptions)
                    .Concat(HidePerimeterGraphic.RenderDescriptions);
                Canvas.AddRenderDescriptions(renderDescriptions);
            }

            var spatialGrids = BuildSpatialGrid(copies, parameter.Nest.GetBounds());
            var results = new RequestedBuildResults(null, parameter.Nest, parameter.IsCurrentNest, background, material, flaws, copies, spatialGrids);

            Dispatcher?.Invoke(new Action<RequestedBuildResults>(r =>
            {
                // Entries are added through Add rather than the indexer used by the other
                // builders.
                Backgrounds.Add(r.NewNest, r.Background);
                Materials.Add(r.NewNest, r.Material);
                Flaws.Add(r.NewNest, r.Flaws);
                Copies.Add(r.NewNest, r.Copies);
                SpatialGrids.Add(r.NewNest, r.SpatialGrid);

                // The current-nest update runs after the maps are filled, so its spatial-grid
                // lookup finds the new nest.
                if (parameter.IsCurrentNest)
                {
                    UpdateCurrentNestReference(parameter.Nest);
                }

                // Pending post-build operations run before ChangesCompleted, which carries false
                // here, unlike the initial build's true.
                InvokePostBuildEventOperations();
                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(parameter, false));

                UndoRedoManager.PermitExecutionFrom(this);
            }), results);

            // The build-error log is written only when the build finishes, because every
            // cancellation path returns before reaching this call.
            WriteVisualBuildErrorsToLogFile(parameter.VisualBuildingDependencies.ProjectDefinition.FileSource.FileName);
        }
    }
}
