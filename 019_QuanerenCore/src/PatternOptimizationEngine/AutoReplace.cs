/*
 * Rewrites a pattern's entities into cleaner geometry and returns a new pattern, leaving the input
 * pattern object as it was. Each public entry point hands one private static step of the
 * OptimizationFunction shape to CallOptimizeFunction. That method can rejoin polylines first, then
 * fills a TargetSetCollection with the entities that IsValidForAutoCleanup accepts and runs the
 * step. It rebuilds the entity list from each set's target or replacement, can re-break polylines
 * at corners, centers the result, and falls back to a box perimeter when the derived one is
 * invalid. Optimize instead takes SimpleOptimizeFunction when simple mode is enabled, a fixed
 * pipeline of combine, break, convert and thin. The configuration and tool map given to the
 * constructor are shared by every step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Core.Graphs;
using Quaneren.Core.Properties;
using Quaneren.Core.Tools;

namespace Quaneren.Core.PatternOptimizationEngine
{
    /// <summary>
    /// Used to handle the optimization of available outlines
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class AutoReplace : ObservableObject
    {
        #region Fields

        // ReSharper disable once InconsistentNaming
        private static readonly HashSet<Type> ValidTypes = new HashSet<Type>
        {
            typeof(PolyEntity),
            typeof(SplineEntity),
            typeof(ArcEntity)
        };

        /// <summary>
        /// Maps an entity's layer to the tool that will process it. IsValidForAutoCleanup rejects
        /// every entity while this is null, and the notch finders also receive it.
        /// </summary>
        private readonly ToolMap _toolMap;

        /// <summary>
        /// Holds every switch and tolerance the pipelines read. It is not null-checked, so Optimize
        /// dereferences it at once, and the static Optimize step only guards its own parameter.
        /// </summary>
        private readonly AutomaticReplacementConfiguration _curConfig;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor stores the reference to the request and algorithm objects.
        /// </summary>
        /// <param name="configuration">The target value.</param>
        /// <param name="toolMap"></param>
        public AutoReplace(AutomaticReplacementConfiguration configuration, ToolMap toolMap)
        {
            _toolMap = toolMap;
            _curConfig = configuration;
        }

        #endregion Constructors

        #region Functions

        /// <summary>
        /// The OptimizationFunction that runs the Pattern optimizations and returns the results to the
        /// OptimizeFunction.
        /// </summary>
        /// <param name="processNotificationSource"></param>
        /// <param name="targetSetCollection"></param>
        /// <param name="configuration"></param>
        /// <param name="toolMap"></param>
        /// <returns></returns>
        private delegate TargetSetCollection OptimizationFunction(
            IProcessNotificationSource processNotificationSource,
            TargetSetCollection targetSetCollection,
            AutomaticReplacementConfiguration configuration,
            ToolMap toolMap);

        #endregion Functions

        #region Methods

        /// <summary>
        /// Determines whether the entity and source pattern combination are valid for cleanup disregarding the configuration
        /// settings.
        /// </summary>
        private bool IsValidForAutoCleanup(ContinuousEntity entity)
        {
            // Without a tool map no layer can be resolved to a process type, so nothing qualifies.
            if (_toolMap == null || entity == null) return false;

            var type = entity.GetType();

            // GetType gives the exact runtime type, so only PolyEntity, SplineEntity and ArcEntity
            // themselves pass; a subclass of one of them is rejected.
            if (!ValidTypes.Contains(type)) return false;

            if (type == typeof(ArcEntity))
            {
                // Arcs qualify only when smoothing may turn them into curves; otherwise they are
                // left out of cleanup.
                if (!_curConfig.Smoothing.ReplaceArcsWithCurves) return false;
            }

            var tool = _toolMap[entity.Layer];

            // A layer with no tool is never reshaped.
            if (tool == null) return false;

            switch (tool.ProcessType)
            {
                // Reference geometry is cleaned only when it carries a seam.
                case ProcessType.Reference:
                    return entity.HasSeam;

                // Drill, notch and punch layers are excluded, so their geometry is never altered
                // by any step.
                case ProcessType.Drill:
                case ProcessType.Notch:
                case ProcessType.Punch:
                    return false;

                case ProcessType.Mark:
                case ProcessType.Inkjet:
                case ProcessType.Print:
                case ProcessType.Cut:
                case ProcessType.Crease:
                    return true;

                // Any other process type is rejected.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Optimizes the target pattern as set in the parameters.
        /// </summary>
        public Pattern Optimize(AutoReplaceData data)
        {
            // The check is inverted: with simple mode off, the full step pipeline runs with its
            // rejoin, filtering and centering. With simple mode on, SimpleOptimizeFunction handles
            // every entity, whatever its layer or tool, and never centers.
            if (!_curConfig.Simple.Enabled)
            {
                // The method group resolves to the private static four-argument Optimize, because
                // only that overload matches OptimizationFunction; it is not a recursive call to
                // this method.
                return CallOptimizeFunction(data, Optimize);
            }

            return SimpleOptimizeFunction(data);
        }

        /// <summary>
        /// Each single-step entry point runs its step through the same pre- and post-processing as
        /// Optimize. It ignores the Enabled flags that gate that step inside Optimize, so for
        /// example ReplaceSNotches runs even with notches disabled.
        /// </summary>
        public Pattern JoinPolylines(AutoReplaceData data)
        {
            return CallOptimizeFunction(data, JoinPolylines);
        }

        public Pattern ReplaceSNotches(AutoReplaceData data)
        {
            return CallOptimizeFunction(data, ReplaceSNotches);
        }

        public Pattern ReplaceVNotches(AutoReplaceData data)
        {
            return CallOptimizeFunction(data, ReplaceVNotches);
        }

        public Pattern ReplacePolyCommand(AutoReplaceData data)
        {
            return CallOptimizeFunction(data, ReplacePolyCommand);
        }

        /// <summary>
        /// FivePointSpacing is reachable only through this entry point; the full Optimize pipeline
        /// never calls it.
        /// </summary>
        public Pattern FivePointFilter(AutoReplaceData data)
        {
            return CallOptimizeFunction(data, FivePointFilter);
        }

        public Pattern PointSpacingFilter(AutoReplaceData data)
        {
            return CallOptimizeFunction(data, PointSpacingFilter);
        }

        public Pattern InlineFilter(AutoReplaceData data)
        {
            return CallOptimizeFunction(data, InlineFilter);
        }

        public Pattern AbsoluteCornerBreak(AutoReplaceData data)
        {
            return CallOptimizeFunction(data, AbsoluteCornerBreak);
        }

        public Pattern HardCornerBreak(AutoReplaceData data)
        {
            return CallOptimizeFunction(data, HardCornerBreak);
        }

        public Pattern SoftCornerBreak(AutoReplaceData data)
        {
            return CallOptimizeFunction(data, SoftCornerBreak);
        }

        public Pattern TransitionBreak(AutoReplaceData data)
        {
            return CallOptimizeFunction(data, TransitionBreak);
        }

        /// <summary>
        /// Runs four stages, each splitting the current entities into those a tool supports and the
        /// rest, then rebuilding the collection from both. Progress moves 0, 25, 50, 75 and 100
        /// between the stages.
        /// </summary>
        private Pattern SimpleOptimizeFunction(AutoReplaceData data)
        {
            var pattern = data.TargetPattern;

            if (data.ProcessNotificationSource != null)
            {
                data.ProcessNotificationSource.ProgressValue = 0;
            }

            // Cast requires every entity that IsSupportedEntityType accepts to be a
            // ContinuousEntity.
            var entitiesToCombine = pattern.Entities
                .Where(CombineEntitiesTool.IsSupportedEntityType)
                .Cast<ContinuousEntity>()
                .ToList();

            // Except yields a distinct set difference under the entities' equality, so duplicate
            // entries among the kept entities collapse to one.
            var entitiesToKeep = new EntityCollection(pattern.Entities.Except(entitiesToCombine));

            //Combine lines
            var combineIterator = new CombineEntitiesIterator(entitiesToCombine, true);

            var combineGroup = combineIterator.GetNext();

            while (combineGroup != null)
            {
                // A group of one has nothing to merge with, so the entity is kept unchanged and
                // not passed to Combine.
                if (combineGroup.Count == 1)
                {
                    //Keep the only entity
                    entitiesToKeep.Add(combineGroup[0]);
                    combineGroup = combineIterator.GetNext();
                    continue;
                }

                // The thinning tolerance doubles as the combine tolerance. When Combine returns
                // null, none of the group's entities are added back, so that whole group drops out
                // of the result.
                var combined = CombineEntitiesTool.Combine(combineGroup, _curConfig.Simple.ThinningTolerance);

                if (combined != null)
                {
                    entitiesToKeep.Add(combined);
                }

                combineGroup = combineIterator.GetNext();
            }

            if (data.ProcessNotificationSource != null)
            {
                data.ProcessNotificationSource.ProgressValue = 25;
            }

            var entitiesToBreak = entitiesToKeep
                .Where(BreakAtCornersTool.IsSupportedEntityType)
                .Cast<ContinuousEntity>()
                .ToList();

            var newEntitiesToKeep = new EntityCollection(entitiesToKeep.Except(entitiesToBreak));

            foreach (var entity in entitiesToBreak)
            {
                var newEntities = BreakAtCornersTool.BreakAtCorners(entity, _curConfig.Simple.BreakAngle)
                    .ToList();

                // An empty result means the entity had no corner sharper than BreakAngle, so the
                // original entity is kept.
                if (!newEntities.Any())
                {
                    newEntitiesToKeep.Add(entity);
                }
                else
                {
                    newEntitiesToKeep.AddRange(newEntities);
                }
            }

            if (data.ProcessNotificationSource != null)
            {
                data.ProcessNotificationSource.ProgressValue = 50;
            }

            // Only polylines with at least the minimum point count become splines; shorter ones
            // pass through as polylines.
            var entitiesToConvert = newEntitiesToKeep.OfType<PolyEntity>()
                .Where(e => e.Points.Count() >= ConvertPolyToSplineTool.MinimumRequiredPolyPointsForConversion)
                .ToList();

            var newEntitiesToKeep2 = new EntityCollection(newEntitiesToKeep.Except(entitiesToConvert));

            newEntitiesToKeep2.AddRange(
                entitiesToConvert.Select(ConvertPolyToSplineTool.ConvertPolyToSpline));

            if (data.ProcessNotificationSource != null)
            {
                data.ProcessNotificationSource.ProgressValue = 75;
            }

            // Thinning runs after conversion, so splines made in the previous stage are thinned as
            // well.
            var entitiesToThin = newEntitiesToKeep2.Where(ThinEntityTool.IsEntityTypeSupported).ToList();

            var newEntitiesToKeep3 = new EntityCollection(newEntitiesToKeep2.Except(entitiesToThin));

            newEntitiesToKeep3.AddRange(
                entitiesToThin.Select(e => ThinEntityTool.GetThinnedEntity(e, _curConfig.Simple.ThinningTolerance)));

            if (data.ProcessNotificationSource != null)
            {
                data.ProcessNotificationSource.ProgressValue = 100;
            }

            // A derived perimeter is requested and oriented counter-clockwise; if it cannot be
            // derived, the box perimeter below replaces it.
            var newPattern = pattern.With(entities: newEntitiesToKeep3, perimeterType: PerimeterType.Derived)
                .WithCounterClockwisePerimeter();

            if (newPattern.HasInvalidDerivedPerimeter(out _))
            {
                newPattern = newPattern.With(perimeterType: PerimeterType.Box);
            }
            return newPattern;
        }

        /// <summary>
        /// Returns null when the step hands back an empty collection, for example when no entity
        /// passed IsValidForAutoCleanup, so callers must treat null as "no result".
        /// </summary>
        private Pattern CallOptimizeFunction(AutoReplaceData data, OptimizationFunction optimizeFunction)
        {
            var pattern = data.TargetPattern;

            // Rejoining runs before Populate so the step sees whole polylines; a null from
            // BuildPolyLines means nothing joined, and the pattern is left as given.
            if (_curConfig.Filters.Enabled && _curConfig.Filters.RejoinAllPolylines)
            {
                var rejoinCollection = BuildPolyLines(data.TargetPattern);
                if (rejoinCollection != null)
                {
                    pattern = data.TargetPattern.With(entities: rejoinCollection);
                }
            }

            var targetSets = new TargetSetCollection();
            var collection = new EntityCollection();

            // collection is passed to Populate and then receives each set's resulting entity; it
            // becomes the complete entity list of the new pattern.
            targetSets.Populate(pattern, IsValidForAutoCleanup, collection);

            targetSets = optimizeFunction(data.ProcessNotificationSource, targetSets, _curConfig, _toolMap);

            if (targetSets.Count == 0)
            {
                return null;
            }

            // Each set contributes its replacement when the step made one, and otherwise its
            // original target.
            foreach (var set in targetSets)
            {
                if (set.ReplacementEntity is null)
                {
                    var targetSet = set as TargetSetPoly;
                    var targetEntity = targetSet?.TargetEntity as PolyEntity;

                    // A poly target with exactly two geometry items and no replacement is rebuilt
                    // as a LineEntity. The line copies the target's layers, endpoints, seam,
                    // dynamic entities, extension styles, order, persistent id, template id and
                    // perimeter flag, so identity and placement survive the change of type.
                    if (targetEntity?.Geometry.Count == 2)
                    {
                        var lineEntity = new LineEntity(
                            set.TargetEntity.Layer,
                            set.TargetEntity.SecondaryLayers,
                            set.TargetEntity.Start,
                            set.TargetEntity.End,
                            set.TargetEntity.Seam,
                            set.TargetEntity.DynamicEntities,
                            set.TargetEntity.ExtensionStyles,
                            set.TargetEntity.Order,
                            new Guid?(set.TargetEntity.PersistentId),
                            set.TargetEntity.PartTemplateId,
                            set.TargetEntity.ExcludeFromPerimeter);

                        collection.Add(lineEntity);
                    }
                    else
                    {
                        collection.Add(set.TargetEntity);
                    }
                }
                else
                {
                    collection.Add(set.ReplacementEntity);
                }
            }

            var replacedOptimizedPattern = pattern
                .With(entities: collection, perimeterType: PerimeterType.Derived)
                .WithCounterClockwisePerimeter();

            // Re-breaking needs breakpoints, filters and rejoin all enabled. It joins the result
            // again and then splits polylines at CornerAngle, so corners that the earlier rejoin
            // merged across are restored.
            if (_curConfig.Breakpoints.Enabled && _curConfig.Filters.Enabled && _curConfig.Filters.RejoinAllPolylines)
            {
                var rebreakCollection = BuildPolyLines(replacedOptimizedPattern);
                // A null means nothing joined, so no re-break is done and the pattern from the
                // step stays as it is.
                if (rebreakCollection != null)
                {
                    rebreakCollection = BreakPolyLinesAtAngle(rebreakCollection, _curConfig.Breakpoints.CornerAngle);

                    replacedOptimizedPattern = replacedOptimizedPattern.With(entities: rebreakCollection, perimeterType: PerimeterType.Derived)
                        .WithCounterClockwisePerimeter();
                }
            }

            // Centering is applied after every geometric change so it acts on the final shape;
            // AutoReplaceData turns it on by default.
            if (data.CenterEntities)
            {
                var centeredShiftedPattern = replacedOptimizedPattern.CenterEntities(true, true);
                replacedOptimizedPattern = centeredShiftedPattern;
            }

            // The same fallback as the simple pipeline: an invalid derived perimeter is replaced
            // by a box perimeter.
            if (replacedOptimizedPattern.HasInvalidDerivedPerimeter(out _))
            {
                replacedOptimizedPattern = replacedOptimizedPattern.With(perimeterType: PerimeterType.Box);
            }
            return replacedOptimizedPattern;
        }

        /// <summary>
        /// Groups continuous entities within Entity.JoinTolerance, then joins the perimeter
        /// entities and, separately, the entities of every other path. For each join, the second
        /// returned item is removed by id from the full entity list and the first is added.
        /// </summary>
        private static EntityCollection BuildPolyLines(Pattern pattern)
        {
            var graphedPattern = pattern
                .GetGroupedEntities(DirectionConstraint.None, CycleGroups.Continuous, joinTolerance: Entity.JoinTolerance);

            var (pathsA, remA) = JoinLinesAndPolylines.Join(
                new EntityCollection(graphedPattern.Perimeter));

            var origEntities = new EntityCollection();

            foreach (var path in graphedPattern.PathsResult)
            {
                foreach (var entity in path)
                {
                    origEntities.Add(entity);
                }
            }

            var (pathsB, remB) = JoinLinesAndPolylines.Join(origEntities);

            // Null tells callers that neither join produced anything, so the pattern can stay
            // unchanged.
            if (pathsA.Any() || remA.Any() || pathsB.Any() || remB.Any())
            {
                var entities = new EntityCollection(pattern.Entities);

                // Removal is by id rather than by reference, so equal-id entities held in other
                // collections are matched.
                entities.RemoveRangeById(remA);
                entities.RemoveRangeById(remB);

                entities.AddRange(pathsA);
                entities.AddRange(pathsB);

                return entities;
            }

            return null;
        }

        /// <summary>
        /// Iterates the original list while editing a copy, so removing a split polyline does not
        /// disturb the loop.
        /// </summary>
        private static EntityCollection BreakPolyLinesAtAngle(EntityCollection oldEntities, double transitionAngle)
        {
            var newEntities = new EntityCollection(oldEntities);

            foreach (var entity in oldEntities)
            {
                if (entity is PolyEntity polyEntity)
                {
                    var breakGroup = polyEntity.BreakAtAngle(transitionAngle).ToList();

                    // An empty break group means no corner exceeded transitionAngle, and the
                    // polyline stays whole.
                    if (breakGroup.Any())
                    {
                        newEntities.Remove(polyEntity);
                        newEntities.AddRange(breakGroup);
                    }
                }
            }

            return newEntities;
        }

        /// <summary>
        /// This function handles the actions needed to Optimize a found path.
        /// </summary>
        /// <param name="processNotificationSource">A mechanism to allow reports progress</param>
        /// <param name="targetSetCollection">The list of entities to search for Optimize opportunities.</param>
        /// <param name="config">The algorithm specific config to apply to the target sets.</param>
        /// <param name="toolMap"></param>
        private static TargetSetCollection Optimize(
            IProcessNotificationSource processNotificationSource,
            TargetSetCollection targetSetCollection,
            AutomaticReplacementConfiguration config,
            ToolMap toolMap)
        {
            // With no configuration the target sets come back unchanged, so CallOptimizeFunction
            // still rebuilds the pattern from the original targets.
            if (config == null)
            {
                return targetSetCollection;
            }

            if (processNotificationSource != null)
            {
                processNotificationSource.Status = Resources.OptimizingElementsStatus;
                processNotificationSource.ProgressValue = 25;
            }

            // Arcs and splines are optimized first, before any join or finder, and no
            // PushChangesToTargetEntity follows these two calls.
            Arc.Optimize(targetSetCollection, config);
            Spline.Optimize(targetSetCollection, config);

            if (config.Filters.Enabled && config.Filters.RejoinAllPolylines)
            {
                PolyLines.Join(targetSetCollection, config);
                // Pushing changes after the join makes the joined targets the input of the notch
                // and filter finders below.
                targetSetCollection.PushChangesToTargetEntity();
            }

            {
                // S-notches are searched before V-notches, each followed by a push so the V search
                // sees the S replacements.
                if (config.Notches.Enabled)
                {
                    SNotches.Find(targetSetCollection, toolMap, config);
                    targetSetCollection.PushChangesToTargetEntity();

                    VNotches.Find(targetSetCollection, toolMap, config);
                    targetSetCollection.PushChangesToTargetEntity();
                }

                if (config.Filters.Enabled)
                {
                    // Point spacing runs before inline spacing; each runs only with filters
                    // enabled.
                    PointSpacingFinder.Find(targetSetCollection, config);
                    targetSetCollection.PushChangesToTargetEntity();

                    InlineSpacingFinder.Find(targetSetCollection, config);
                    targetSetCollection.PushChangesToTargetEntity();
                }
            }

            if (processNotificationSource != null)
            {
                processNotificationSource.ProgressValue = 50;
            }

            // The corner finders run in the fixed order absolute, hard, soft, transition, each
            // pushing its changes before the next looks at the targets.
            if (config.Breakpoints.Enabled)
            {
                AbsoluteCornerFinder.Find(targetSetCollection, config);
                targetSetCollection.PushChangesToTargetEntity();

                HardCornerFinder.Find(targetSetCollection, config);
                targetSetCollection.PushChangesToTargetEntity();

                SoftCornerFinder.Find(targetSetCollection, config);
                targetSetCollection.PushChangesToTargetEntity();

                TransitionFinder.Find(targetSetCollection, config);
                targetSetCollection.PushChangesToTargetEntity();
            }

            if (processNotificationSource != null)
            {
                processNotificationSource.Status = Resources.OptimizingElementsReplacementStatus;
                processNotificationSource.ProgressValue = 75;
            }

            // The final replacement pass is the only step that also receives the notification
            // source.
            ReplacePolylines.Replace(processNotificationSource, targetSetCollection, config);

            if (processNotificationSource != null)
            {
                processNotificationSource.Status = Resources.Done;
                processNotificationSource.ProgressValue = 100;
            }

            return targetSetCollection;
        }

        private static TargetSetCollection JoinPolylines(
            IProcessNotificationSource processNotificationSource,
            TargetSetCollection targetSetCollection,
            AutomaticReplacementConfiguration config,
            ToolMap toolMap)
        {
            {
                // Only the join runs, without the Filters.Enabled or RejoinAllPolylines checks
                // that gate it inside Optimize.
                PolyLines.Join(targetSetCollection, config);

                targetSetCollection.PushChangesToTargetEntity();
            }

            return targetSetCollection;
        }

        private static TargetSetCollection ReplaceSNotches(
            IProcessNotificationSource processNotificationSource,
            TargetSetCollection targetSetCollection,
            AutomaticReplacementConfiguration config,
            ToolMap toolMap)
        {
            {
                // Notch finders take the tool map as well as the configuration; the other
                // single-step functions ignore it.
                SNotches.Find(targetSetCollection, toolMap, config);
                targetSetCollection.PushChangesToTargetEntity();
            }

            return targetSetCollection;
        }

        private static TargetSetCollection ReplaceVNotches(
            IProcessNotificationSource processNotificationSource,
            TargetSetCollection targetSetCollection,
            AutomaticReplacementConfiguration config,
            ToolMap toolMap)
        {
            {
                VNotches.Find(targetSetCollection, toolMap, config);
                targetSetCollection.PushChangesToTargetEntity();
            }

            return targetSetCollection;
        }

        private static TargetSetCollection ReplacePolyCommand(
            IProcessNotificationSource processNotificationSource,
            TargetSetCollection targetSetCollection,
            AutomaticReplacementConfiguration config,
            ToolMap toolMap)
        {
            {
                // Unlike the full Optimize pipeline, this single-step form pushes changes after
                // the replacement pass.
                ReplacePolylines.Replace(processNotificationSource, targetSetCollection, config);

                targetSetCollection.PushChangesToTargetEntity();
            }

            return targetSetCollection;
        }

        private static TargetSetCollection FivePointFilter(
            IProcessNotificationSource processNotificationSource,
            TargetSetCollection targetSetCollection,
            AutomaticReplacementConfiguration config,
            ToolMap toolMap)
        {
            {
                // Runs only the five-point spacing finder and pushes its changes to the targets.
                FivePointSpacing.Find(targetSetCollection, config);
                targetSetCollection.PushChangesToTargetEntity();
            }

            return targetSetCollection;
        }

        private static TargetSetCollection PointSpacingFilter(
            IProcessNotificationSource processNotificationSource,
            TargetSetCollection targetSetCollection,
            AutomaticReplacementConfiguration config,
            ToolMap toolMap)
        {
            {
                PointSpacingFinder.Find(targetSetCollection, config);
                targetSetCollection.PushChangesToTargetEntity();
            }

            return targetSetCollection;
        }

        private static TargetSetCollection InlineFilter(
            IProcessNotificationSource processNotificationSource,
            TargetSetCollection targetSetCollection,
            AutomaticReplacementConfiguration config,
            ToolMap toolMap)
        {
            {
                InlineSpacingFinder.Find(targetSetCollection, config);
                targetSetCollection.PushChangesToTargetEntity();
            }

            return targetSetCollection;
        }

        /// <summary>
        /// This function handles the actions needed to Optimize a found path.
        /// </summary>
        /// <param name="processNotificationSource"></param>
        /// <param name="targetSetCollection"></param>
        /// <param name="config">The algorithm specific config to apply to the target sets.</param>
        /// <param name="toolMap"></param>
        private static TargetSetCollection AbsoluteCornerBreak(
            IProcessNotificationSource processNotificationSource,
            TargetSetCollection targetSetCollection,
            AutomaticReplacementConfiguration config,
            ToolMap toolMap)
        {
            {
                // Runs only the absolute corner finder, without the Breakpoints.Enabled check used
                // inside Optimize.
                AbsoluteCornerFinder.Find(targetSetCollection, config);
                targetSetCollection.PushChangesToTargetEntity();
            }

            return targetSetCollection;
        }

        private static TargetSetCollection HardCornerBreak(
            IProcessNotificationSource processNotificationSource,
            TargetSetCollection targetSetCollection,
            AutomaticReplacementConfiguration config,
            ToolMap toolMap)
        {
            {
                HardCornerFinder.Find(targetSetCollection, config);
                targetSetCollection.PushChangesToTargetEntity();
            }

            return targetSetCollection;
        }

        private static TargetSetCollection SoftCornerBreak(
            IProcessNotificationSource processNotificationSource,
            TargetSetCollection targetSetCollection,
            AutomaticReplacementConfiguration config,
            ToolMap toolMap)
        {
            {
                SoftCornerFinder.Find(targetSetCollection, config);
                targetSetCollection.PushChangesToTargetEntity();
            }

            return targetSetCollection;
        }

        private static TargetSetCollection TransitionBreak(
            IProcessNotificationSource processNotificationSource,
            TargetSetCollection targetSetCollection,
            AutomaticReplacementConfiguration config,
            ToolMap toolMap)
        {
            {
                TransitionFinder.Find(targetSetCollection, config);
                targetSetCollection.PushChangesToTargetEntity();
            }

            return targetSetCollection;
        }

        #endregion Methods
    }
}
