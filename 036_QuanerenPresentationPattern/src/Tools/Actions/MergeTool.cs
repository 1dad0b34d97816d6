/*
 * Merges the selected open continuous entities into combined entities, one per connected path, and
 * shows the result as a live preview. RebuildVisualPreview groups the selection into paths within
 * the merge distance and runs MergeEntities on them. It caches the paths in _entityPathResult and
 * the merged entities in GeneratedEntityCache. Accept then replaces the paths' originals with the
 * cached results, rebuilding both caches first if either is null. Property values are copied from
 * MergeToolSettings in the constructor and written back in Cleanup.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Graphs;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    /// <summary>
    /// 'Merge' action tool.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class MergeTool : EditingTool
    {
        #region Fields

        /// <summary>
        /// Paths found by GetPathsForMerging for the current selection; its Originals are the
        /// entities Accept removes. Null whenever the preview was reset or produced nothing.
        /// </summary>
        private ContinuousEntityPathsResult _entityPathResult = null;

        // other properties

        private double _mergeDistance;

        /// <summary>
        /// Passed to GetMergedEntity as the isSmoothing flag for every path.
        /// </summary>
        private bool _isSmoothingEnabled;

        /// <summary>
        /// Passed to GetMergedEntity as the smoothing tolerance; clamped to the MergeToolSettings
        /// range by its setter.
        /// </summary>
        private double _tolerance;

        #endregion

        #region Constructor, cleanup

        /// <summary>
        /// Builds the tool as a selector-like editing tool with a fixed set of clipboard, removal,
        /// break and flip actions installed alongside the default selection actions.
        /// </summary>
        public MergeTool(IEditor editor)
            : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/merge/",
                  EditingToolFlags.ChangePanelContent |
                  EditingToolFlags.ChangePanelContentToThis |
                  EditingToolFlags.DeselectUnusableEntityTypes |
                  EditingToolFlags.AllowEntitySelection |
                  EditingToolFlags.DimUnusableEntityTypes,
                  int.MaxValue,
                  SelectionVisibilityFlags.GeometryPointsExceptHandles)
        {
            // Must be loaded before the field copies below, which read their starting values from
            // it.
            Settings = GetSettings<MergeToolSettings>(true);

            // Install actions provided by default
            // for a regular 'selector-like' tool.

            SelectionAssistant.InstallDefaultSelectionActions(this);

            SelectionCenterPoint.IsEnabled = false;

            // Install custom actions

            InstallAction(new CutEntities(editor, false));

            InstallAction(new CopyEntities(editor, false));

            InstallAction(new PasteEntities(editor, false));

            InstallAction(new ClearPseudoClipboard(editor, false));

            InstallAction(new RemoveEntities(editor));

            InstallAction(new BreakAtCorners(editor));

            InstallAction(new FlipEntitiesHorizontal(editor));

            InstallAction(new FlipEntitiesVertical(editor));

            // set default property values here

            _mergeDistance = Settings.MergeDistance;

            _isSmoothingEnabled = Settings.IsSmoothingEnabled;

            _tolerance = Settings.Tolerance;

            // These display flags are read by RebuildVisualPreview to decide whether to draw the
            // preview and whether to hide the originals.
            _isShowingPreview = Settings.IsShowingPreview;

            _isShowingOriginal = Settings.IsShowingOriginal;

            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

            // Runs last so that every field it reads has been set; it clears both caches and
            // returns without drawing while the tool is not initialized.
            RebuildVisualPreview();
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Writes the current values back to the persistent settings before the base cleanup,
            // so a later instance of the tool starts from them.
            Settings.MergeDistance = _mergeDistance;

            Settings.IsSmoothingEnabled = _isSmoothingEnabled;

            Settings.Tolerance = _tolerance;

            Settings.IsShowingPreview = _isShowingPreview;

            Settings.IsShowingOriginal = _isShowingOriginal;

            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

            base.Cleanup();
        }

        #endregion

        #region IPatternSmithTool members

        /// <inheritdoc />
        public override string Name =>
            Core.Properties.Resources.Merge;

        /// <inheritdoc />
        public override string Description =>
            Core.Properties.Resources.MergeToolDescription;

        /// <inheritdoc />
        public override string ImageName => @"Merge";

        /// <inheritdoc />
        public override Visibility IsShowingOriginalVisibility =>
            Visibility.Visible;

        #endregion

        #region Properties

        /// <summary>
        /// Handles to persistent settings.
        /// </summary>
        public MergeToolSettings Settings { get; }

        // maximum merge distance

        /// <summary>
        /// The maximum inter-entity distance for two entities to be regarded as connected.
        /// Influences whether merging takes place or not.
        /// </summary>
        public double MergeDistance
        {
            get => _mergeDistance;
            set
            {
                // Clamps into the settings range before storing: Math.Max lifts a value below
                // MinimumMergeDistance to that minimum, then Math.Min caps anything above
                // MaximumMergeDistance at the maximum.
                Set(() => MergeDistance, ref _mergeDistance,
                    Math.Min(Math.Max(value,
                        MergeToolSettings.MinimumMergeDistance),
                        MergeToolSettings.MaximumMergeDistance));
                // CanAccept depends on the merge distance through AnyPaths, so the command's
                // enabled state must be re-evaluated.
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        // is-smoothing-enabled

        /// <summary>
        /// True, if the merge process involves smoothing, false if not.
        /// </summary>
        public bool IsSmoothingEnabled
        {
            get => _isSmoothingEnabled;
            set
            {
                // No CanExecute refresh is raised here because CanAccept does not read the
                // smoothing flag.
                Set(() => IsSmoothingEnabled, ref _isSmoothingEnabled, value);
                RebuildVisualPreview();
            }
        }

        // tolerance

        /// <summary>
        /// The tolerance for the merge process.
        /// </summary>
        public double Tolerance
        {
            get => _tolerance;
            set
            {
                // Clamped the same way as MergeDistance, using the tolerance bounds from
                // MergeToolSettings.
                Set(() => Tolerance, ref _tolerance,
                    Math.Min(Math.Max(value,
                        MergeToolSettings.MinimumTolerance),
                        MergeToolSettings.MaximumTolerance));
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        #endregion

        #region Entity processing and visual generation

        #region IStandardTool overrides

        /// <inheritdoc />
        protected override bool IsEntityTypeUsable(Entity entity) =>
            entity is ContinuousEntity && !(entity is CircleEntity || entity is EllipseEntity || entity is RectangleEntity || entity is PolyEntity poly && poly.IsClosed);

        /// <inheritdoc />
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration() =>
            new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,

                EntityDetectionRange = GetSettings<Selectors.SelectorToolSettings>(true)
                    .EntityDetectionRange,

                FilterFunction = IsEntityTypeUsable,

                DetectInteractivePoints = false
            };

        #endregion

        /// <summary>
        /// Lazily turns each grouped path into one merged entity. The path's continuous entities
        /// are ordered into a single chain, with reversal allowed. Their ends are trimmed or
        /// extended using mergeDistance, and the chain is merged with the smoothing options.
        /// Callers materialize the sequence with ToReadOnly so the work runs once.
        /// </summary>
        private static IEnumerable<Entity> MergeEntities(ContinuousEntityPathsResult pathsResult, double mergeDistance, bool isSmoothing,
            double smoothTolerance)
        {
            // An empty result yields an empty sequence, which callers treat as nothing to merge.
            if (pathsResult.Count == 0)
                yield break;

            foreach (var path in pathsResult)
            {
                var trimmedPath = new EntityCollection(path)
                    .ContinuousEntities
                    .GetContinuousPath(DirectionOptimization.AllowReversal)
                    .ToList()
                    .GetTrimmedOrExtendedEntities(mergeDistance);

                yield return trimmedPath.GetMergedEntity(smoothTolerance, isSmoothing, mergeDistance);
            }
        }

        /// <inheritdoc />
        protected override void RebuildVisualPreview()
        {
            // Clearing both caches first means every early return below leaves them null, which
            // makes Accept rebuild them from the selection.
            _entityPathResult = null;
            GeneratedEntityCache = null;

            if (!IsInitialized)
                return;

            // Brings back any originals hidden by a previous preview before deciding what to hide
            // for this one.
            RestoreHiddenEntities();

            var selection = GetSelectedEntities<Entity>().ToList();

            // With nothing selected there is nothing to merge, so any existing preview is removed.
            if (selection.Count == 0)
            {
                Canvas.RequestChanges(new DestroyVisualPreviewParameter());
                return;
            }

            _entityPathResult = new EntityCollection(selection)
                .ContinuousEntities
                .GetPathsForMerging(_mergeDistance);

            // Materialized immediately so the preview and a later Accept use the same entity
            // instances.
            GeneratedEntityCache = MergeEntities(_entityPathResult, _mergeDistance, _isSmoothingEnabled, _tolerance)
                    .ToReadOnly();

            // Paths were found but produced no merged entity, so there is nothing to draw.
            if (GeneratedEntityCache.Count == 0)
            {
                Canvas.RequestChanges(new DestroyVisualPreviewParameter());
                return;
            }

            // The caches stay filled when the preview is switched off, so Accept can still use
            // them without recomputing.
            if (!IsShowingPreview)
            {
                Canvas.RequestChanges(new DestroyVisualPreviewParameter());
                return;
            }

            // Only originals that have a visual are hidden; entities without an entry in
            // EntityVisuals are skipped.
            if (!IsShowingOriginal)
            {
                // hide visuals of original entities

                foreach (var entity in _entityPathResult.Originals)
                {
                    if (EntityVisuals.ContainsKey(entity))
                        ChangeEntityVisibility(EntityVisuals[entity],
                            isVisible: false);
                }
            }

            Canvas.RequestChanges(new RebuildVisualPreviewParameter(
                GetVisualDataSource(),
                GeneratedEntityCache, PreviewBuildOptions));
        }

        /// <inheritdoc />
        protected override void Accept(ProfileData data = null)
        {
            // Returns without changes unless the tool is idle and the selection contains at least
            // one mergeable path.
            if (!CanAccept())
                return;

            ReadOnlyCollection<Entity> removedEntities;
            ReadOnlyCollection<Entity> addedEntities;
            MergeToolReport updateReport;

            // Either cache can be null here, for example after RebuildVisualPreview returned
            // early, so both are rebuilt from the interactive selection.
            if (_entityPathResult == null || GeneratedEntityCache == null)
            {
                // we need to build a suitable report from scratch
                // (this happens when calling 'Accept all')

                var selection = EntityVisuals.SelectedInteractive.ToList();

                if (selection.Count == 0)
                    return;

                _entityPathResult = new EntityCollection(selection)
                    .ContinuousEntities
                    .GetPathsForMerging(_mergeDistance);

                // Resetting the cache to null on this and the following empty case keeps a later
                // call on the rebuild path.
                if (_entityPathResult.Count == 0)
                {
                    _entityPathResult = null;
                    return;
                }

                GeneratedEntityCache = MergeEntities(_entityPathResult, _mergeDistance, _isSmoothingEnabled, _tolerance)
                        .ToReadOnly();

                if (GeneratedEntityCache.Count == 0)
                {
                    _entityPathResult = null;
                    GeneratedEntityCache = null;
                    return;
                }
            }

            // Every original entity in the grouped paths is removed and replaced by the merged
            // entities. The report stores the merge distance, smoothing flag and tolerance used to
            // produce them.
            removedEntities = _entityPathResult.Originals.Cast<Entity>().ToReadOnly();
            addedEntities = GeneratedEntityCache;
            updateReport = new MergeToolReport(removedEntities, addedEntities,
                _mergeDistance, _isSmoothingEnabled, _tolerance);

            ReplaceEntities(removedEntities,
                addedEntities, updateReport);
        }

        /// <summary>
        /// Enabled only when the tool is idle and the selected continuous entities contain at least
        /// one path at the current merge distance; MergeDistance raises CanExecuteChanged for that
        /// reason.
        /// </summary>
        protected override bool CanAccept()
        {
            var selectionEntityCollection = new EntityCollection(EntityVisuals.SelectedInteractive);

            return
                IsIdle
                && selectionEntityCollection.ContinuousEntities.AnyPaths(_mergeDistance);
        }

        #endregion

        #region Help text
        /// <inheritdoc />
        protected override IEnumerable<object> GetHelpTextItems()
        {
            // Lists the keyboard hints shown for this tool: Tab focuses the properties and Esc
            // activates the selector.
            yield return new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);

            yield return new HelpTextItem("Esc", Resources.ActivateSelectorHelpText);
        }
        #endregion
    }
}
