/*
 * Builds the pattern editor's entity, path and perimeter visuals in parallel, and finishes the
 * editor's state after the canvas reports that changes are done. Entity visuals are built over
 * per-processor workloads: entities that pass IsDenseEntity are split by summed density, and the
 * rest are spread evenly. Path and perimeter visuals are built only for seam-bearing or
 * derived-perimeter geometry. Each generator reads an EntityVisualDataSource and checks its
 * cancellation token; if canceled, it disposes what it already built and returns null, so null
 * means canceled, not empty. Canvas initialization builds brushes and helper geometry, then raises
 * ChangesCompleted, whose handler ends committing and refreshes selection, snapping and grid
 * state.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using SharpDX.Direct2D1;
using DashStyle = SharpDX.Direct2D1.DashStyle;

namespace Quaneren.Presentation.Pattern
{
    public partial class PatternEditor : Control, IEditor, IPatternEditor, IResourceLifetimeManager, IGeometryCacheSource, IPanelContentHost
    {
        /// <summary>
        /// Splits the data source's entities into batchCount lists of roughly equal work. Dense
        /// entities are shuffled and cut into runs whose densities sum to about the average. Each
        /// batch then gets an equal contiguous slice of the remaining entities.
        /// </summary>
        private static IEnumerable<List<Entity>> GenerateEqualizedEntityWorkLoads(EntityVisualDataSource dataSource, int batchCount)
        {
            // The random sort keys shuffle the dense entities, so each call can group them
            // differently.
            Random random = new Random();
            Dictionary<Entity, int> skimmedDensityMap = dataSource.Entities
                .Where(IsDenseEntity)
                .OrderBy(i => random.Next())
                .ToDictionary(e => e, GetEntityDensity);

            List<Entity> totalEntities = skimmedDensityMap.Keys.ToList();
            // Integer division. For example, densities 5, 3, 4 and 2 (sum 14) with batchCount 2
            // give a target of 7 per batch.
            int averageEntityDensity = skimmedDensityMap.Values.Sum(d => d) / batchCount;

            List<Entity> leftoverEntities = dataSource.Entities.Except(skimmedDensityMap.Keys).ToList();
            // Rounded up so every leftover lands in some batch. For example, 10 leftovers in 4
            // batches gives a size of 3, and the slices hold 3, 3, 3 and 1.
            int leftoverBatchSize = (int)Math.Ceiling((double)leftoverEntities.Count / batchCount);

            List<List<Entity>> workLoads = new List<List<Entity>>(batchCount);
            // Only the initial capacity of each list; lists grow past it if needed.
            int loadSize = (int)Math.Ceiling((double)dataSource.Entities.Count / batchCount);
            for (int i = 0; i < batchCount; i++)
            {
                workLoads.Add(new List<Entity>(loadSize));
            }

            int startIndex = 0, entityDensity = 0;
            for (int idx = 0; idx < batchCount; idx++)
            {
                List<Entity> workLoad = workLoads[idx];
                // Resumes at startIndex, the dense entity that closed the previous batch, so that
                // entity opens this batch and its density is counted again here.
                for (int i = startIndex; i < skimmedDensityMap.Count; i++)
                {
                    Entity currEntity = totalEntities[i];
                    entityDensity += skimmedDensityMap[currEntity];
                    // A batch closes once its running density reaches the average, unless it is
                    // the final workload, which takes every remaining dense entity. With densities
                    // 5, 3, 4 and 2 and a target of 7, batch 0 holds only the first entity,
                    // because 5 + 3 = 8 ends it before the second is added. Batch 1 then takes the
                    // other three.
                    if (entityDensity >= averageEntityDensity && !workLoads.Last().References(workLoad))
                    {
                        startIndex = i;
                        entityDensity = 0;
                        break;
                    }

                    workLoad.Add(currEntity);
                }

                // Batches past the leftovers' end get an empty slice from Skip/Take rather than an
                // error.
                workLoad.AddRange(leftoverEntities.Skip(idx * leftoverBatchSize).Take(leftoverBatchSize));
            }

            // With fewer entities than batches, some lists stay empty, so those are filtered out.
            // Otherwise all batchCount lists are returned, including any that happen to be empty.
            return dataSource.Entities.Count >= batchCount ? workLoads : workLoads.Where(b => b.Count > 0);
        }

        private EntityVisualDictionary GenerateEntityVisuals(EntityVisualDataSource dataSource)
        {
            // One workload per logical processor, so Parallel.ForEach can give each core a similar
            // amount of work.
            List<List<Entity>> workLoads = GenerateEqualizedEntityWorkLoads(dataSource, Environment.ProcessorCount).ToList();
            // Bails out before any visual is built, so there is nothing to dispose.
            if (dataSource.CancellationToken.IsCancellationRequested)
            {
                return null;
            }

            // Keyed by the workload list itself; each list is a distinct object, so every worker's
            // result gets its own entry.
            ConcurrentDictionary<IList, List<EntityVisual>> visualGroups = new ConcurrentDictionary<IList, List<EntityVisual>>();
            ParallelOptions parallelOptions = new ParallelOptions { CancellationToken = dataSource.CancellationToken };
            try
            {
                Parallel.ForEach(workLoads, parallelOptions, entities =>
                {
                    List<EntityVisual> visuals = new List<EntityVisual>();
                    foreach (Entity entity in entities)
                    {
                        // A worker that sees cancellation mid-loop disposes its own partial
                        // visuals and never publishes them, so the cleanup below only touches
                        // finished groups.
                        if (dataSource.CancellationToken.IsCancellationRequested)
                        {
                            visuals.ForEach(v => v.DisposeUnsafe());
                            return;
                        }

                        // The selection flag is true only if the entity's PersistentId has a
                        // stored state and that state is true; entities with no entry are built
                        // unselected.
                        var visual = new EntityVisual(this, dataSource.SettingsSource.PatternEditorSettings, dataSource.ToolMap, entity, EntityVisualBuildOptions.All, -1, true, dataSource.EntitySelectionStates.TryGetValue(entity.PersistentId, out bool isSelected) && isSelected);
                        visuals.Add(visual);
                    }

                    visualGroups.TryAdd(entities, visuals);
                });

                // Flattens all workload groups into one dictionary; the order across groups
                // follows the concurrent dictionary, not the entity list.
                return new EntityVisualDictionary(visualGroups.SelectMany(p => p.Value));
            }
            catch (OperationCanceledException)
            {
                // Canceled
            }

            // Reached only after cancellation; disposes visuals from workloads that finished
            // before it.
            visualGroups.ForEach(p => p.Value.ForEach(v => v.Dispose()));
            return null;
        }

        /// <summary>
        /// Builds a display-only visual with no build options at the given z-order. Source records
        /// the original entity the displayed geometry was derived from.
        /// </summary>
        private EntityVisual BuildNonInteractiveVisual(EntityVisualDataSource dataSource, Entity source, Entity entity, int zOrder)
        {
            return new EntityVisual(this, dataSource.SettingsSource.PatternEditorSettings, dataSource.ToolMap, entity, EntityVisualBuildOptions.None, zOrder)
            {
                Source = source
            };
        }

        private EntityVisualSourceDictionary GeneratePathVisuals(EntityVisualDataSource dataSource)
        {
            // If there are simply no seams on the path, it will never need seamless visuals, as they are just seams.
            if (!dataSource.Entities.Any(e => e.HasSeam()))
            {
                return new EntityVisualSourceDictionary();
            }

            // A concurrent bag because visuals are added from several path workers at once.
            ConcurrentBag<EntityVisual> visuals = new ConcurrentBag<EntityVisual>();
            ParallelOptions parallelOptions = new ParallelOptions { CancellationToken = dataSource.CancellationToken };
            try
            {
                Parallel.ForEach(dataSource.EntityGroupResult.PathsResult, parallelOptions, collection =>
                {
                    if (dataSource.CancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Each path collection is turned into concrete path entities with default
                    // perimeter path options.
                    var path = collection.GetPathEntities(new PerimeterPathOptions());
                    foreach (var entity in path.Path)
                    {
                        // Finds the source whose mapped path pieces contain this entity. This is a
                        // linear scan taking the first match; an entity with no source yields
                        // null.
                        var source = path.SourceToPathMap.FirstOrDefault(p => p.Value.Contains(entity)).Key;
                        if (source == null || !source.HasSeam)
                        {
                            continue;
                        }

                        // Drawn at the path z-order, and only for pieces of seam-bearing sources.
                        visuals.Add(BuildNonInteractiveVisual(dataSource, source, entity, PatternRenderingZOrders.Path));
                    }
                });
            }
            catch (OperationCanceledException)
            {
                // Canceled
            }

            // This check also catches workers that returned early without an exception being
            // thrown. Those cases return null rather than a partial dictionary.
            if (dataSource.CancellationToken.IsCancellationRequested)
            {
                visuals.ForEach(v => v.Dispose());
                return null;
            }

            return new EntityVisualSourceDictionary(visuals);
        }

        /// <summary>
        /// Restyles every geometry element of a perimeter visual as a custom dash pattern with flat
        /// dash caps.
        /// </summary>
        private void ChangePerimeterVisualStrokeStyle(IEditorSettings settings, EntityVisual visual, bool isOverlapping)
        {
            float[] strokeDashes = { settings.PerimeterStrokeDash1, settings.PerimeterStrokeDash2 };
            if (isOverlapping)
            {
                // Swaps the dash and gap lengths for overlapping segments. For example, settings
                // of 4 and 2 give {4, 2} normally and {2, 4} when overlapping, so the two kinds of
                // segment stay visually distinct.
                strokeDashes = strokeDashes.Reverse().ToArray();
            }

            StrokeStyleProperties properties = new StrokeStyleProperties
            {
                DashCap = CapStyle.Flat,
                DashStyle = DashStyle.Custom
            };

            foreach (GeometryElement element in visual.EntityRenderDescriptions.Select(d => d.Element).OfType<GeometryElement>())
            {
                if (isOverlapping)
                {
                    element.Brush = Brushes.Common[PatternBrush.RemoveIcon];
                }

                // Each element gets its own new StrokeStyle, created from the shared Direct2D
                // factory.
                element.StrokeStyle = new StrokeStyle(ResourceManager.Direct2DFactory, properties, strokeDashes);
            }
        }

        private EntityVisualSourceDictionary GeneratePerimeterVisuals(EntityVisualDataSource dataSource)
        {
            // With a single entity and a derived perimeter, no path is computed. At most one
            // visual is made: the seam of that entity, and only if it is a ContinuousEntity with a
            // seam.
            if (dataSource.Pattern.Entities.Count == 1 && dataSource.Pattern.PerimeterType == PerimeterType.Derived)
            {
                List<EntityVisual> seamVisuals = new List<EntityVisual>();
                if (dataSource.Pattern.Entities[0] is ContinuousEntity { HasSeam: true } source)
                {
                    seamVisuals.Add(BuildNonInteractiveVisual(dataSource, source, source.GetSeamEntity(), PatternRenderingZOrders.Perimeter));
                }

                if (dataSource.CancellationToken.IsCancellationRequested)
                {
                    seamVisuals.ElementAtOrDefault(0)?.Dispose();
                    return null;
                }

                return new EntityVisualSourceDictionary(seamVisuals);
            }

            ParallelOptions parallelOptions = new ParallelOptions { CancellationToken = dataSource.CancellationToken };
            // Built once here and read by every worker below.
            var path = dataSource.EntityGroupResult.Perimeter.GetPathEntities(new PerimeterPathOptions());
            ConcurrentBag<EntityVisual> visuals = new ConcurrentBag<EntityVisual>();
            try
            {
                Parallel.ForEach(path.Path, parallelOptions, entity =>
                {
                    if (entity is NotchPrimitive)
                    {
                        return;
                    }

                    bool isSeamless = false;
                    // Looks up the source in the regular path map first and falls back to the
                    // seamless map. A piece found only in the seamless map is flagged, and a piece
                    // found in neither is skipped.
                    ContinuousEntity source = path.SourceToPathMap.FirstOrDefault(p => p.Value.Contains(entity)).Key;
                    if (source == null)
                    {
                        source = path.SourceToSeamlessPath.FirstOrDefault(p => p.Value.Contains(entity)).Key;
                        if (source == null)
                        {
                            return;
                        }

                        isSeamless = true;
                    }

                    // On a derived perimeter, every mapped piece is drawn with dashed styling.
                    // Otherwise, only pieces whose source has a seam are drawn, with default
                    // styling.
                    if (dataSource.Pattern.PerimeterType == PerimeterType.Derived)
                    {
                        var visual = BuildNonInteractiveVisual(dataSource, source, entity, PatternRenderingZOrders.Perimeter);
                        // A piece counts as overlapping if it is itself one of the pattern's
                        // entities or came from the seamless path.
                        bool isOverlapping = dataSource.Pattern.Entities.Contains(entity) || isSeamless;
                        ChangePerimeterVisualStrokeStyle(dataSource.SettingsSource.PatternEditorSettings, visual, isOverlapping);

                        visuals.Add(visual);
                        return;
                    }

                    if (source.HasSeam)
                    {
                        visuals.Add(BuildNonInteractiveVisual(dataSource, source, entity, PatternRenderingZOrders.Perimeter));
                    }
                });

                // Unlike the path generator, there is no cancellation re-check after the loop;
                // only a thrown OperationCanceledException leads to the null return.
                return new EntityVisualSourceDictionary(visuals);
            }
            catch (OperationCanceledException)
            {
                // Canceled
            }

            visuals.ForEach(v => v.Dispose());
            return null;
        }

        /// <summary>
        /// Returns two rectangles for the perimeter-with-notches entities. When the background
        /// photo is valid and visible and entities exist, the first item is the entities' bounds
        /// and the second is their union with the photo's bounds. With a photo but no entities,
        /// both items are the photo's bounds. With no visible photo, both items are the entities'
        /// bounds.
        /// </summary>
        private (RectangularBounds Combined, RectangularBounds BackgroundPhotoBounds) GetPatternVisualBounds(Quaneren.Core.Pattern pattern, ToolMap toolMap)
        {
            List<Entity> entities = pattern.GetPerimeterWithNotches(false).AllEntities.ToList();
            if (pattern.HasValidBackgroundPhoto && BackgroundPhotoEditor.IsVisible)
            {
                RectangularBounds patternBounds = BackgroundPhotoEditor.GetBounds(pattern.BackgroundPhoto);
                if (entities.Any())
                {
                    RectangularBounds entitiesBounds = entities.GetBoundsForRendering(toolMap);
                    RectangularBounds combinedBounds = entitiesBounds.Combine(patternBounds);

                    return (entitiesBounds, combinedBounds);
                }

                return (patternBounds, patternBounds);
            }

            if (entities.Any())
            {
                RectangularBounds combinedBounds = entities.GetBoundsForRendering(toolMap);
                return (combinedBounds, combinedBounds);
            }

            // With nothing to measure, a square centred on the origin is used, with sides of 2 ×
            // DefaultBoundsSize.
            RectangularBounds editorBounds = new RectangularBounds(new Point2d(-DefaultBoundsSize, -DefaultBoundsSize), new Point2d(DefaultBoundsSize, DefaultBoundsSize));

            return (editorBounds, editorBounds);
        }

        public event EventHandler<ChangesCompletedEventArgs> ChangesCompleted;

        /// <summary>
        /// The cast throws if the parameter is not an InitialRequestedParameter. The rendering
        /// groups, brushes, snap point geometry and selection centre point are all set up here,
        /// before ChangesCompleted fires.
        /// </summary>
        private void Canvas_InitialRequested(object sender, InitialRequestedEventArgs e)
        {
            var parameter = (InitialRequestedParameter)e.Parameter;
            Canvas.AddRenderingGroups(PatternRenderingGroups.GeometryPoints, PatternRenderingGroups.NotchPoints, PatternRenderingGroups.SnapPoints, PatternRenderingGroups.GuidePoints, PatternRenderingGroups.Anchors);

            Brushes = PatternBrushes.Build(Canvas, parameter.DataSource.ToolCollection);
            BuildSnapPointGeometry();
            SelectionCenterPoint.Build();

            // Raised later on the dispatcher at Normal priority, not inline. If Dispatcher is
            // null, nothing is raised.
            Dispatcher?.BeginInvoke(new System.Action(() => ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs(null, true))), DispatcherPriority.Normal);
        }

        private void PatternEditor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            EndCommittingChanges();
            SelectionCenterPoint.Update();
            // The canvas ends bitmap rendering only when SnapController.Disable() returns false.
            if (!SnapController.Disable())
            {
                Canvas?.EndBitmapRendering();
            }

            // If Alt is already held when changes finish, the scaling interaction points are set
            // up again on the new entity visuals.
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            {
                ScalingModeBase.SetupInteractivePoints(EntityVisuals, true);
            }

            // Selection detection is queued on the canvas rather than run inside this handler.
            Canvas?.QueueDispatch(() => SelectionAssistant.Detect());
            if (_isSpatialGridShowing)
            {
                RequestBuildingSpatialGridVisual();
            }
        }

        /// <summary>
        /// Requests a rebuild of the perimeter visual from a fresh data source and the current
        /// entity visuals. Any exception, whether from building the request or from RequestChanges,
        /// is swallowed, so this method never throws.
        /// </summary>
        private void RebuildBrokenPerimeterVisual()
        {
            try
            {
                Canvas.RequestChanges(new RebuildBrokenPerimeterVisualParameter(GetVisualDataSource(), EntityVisuals));
            }
            catch
            {
            }
        }
    }
}
