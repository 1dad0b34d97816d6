/*
 * Simplifies the selected entities of supported types by thinning them within a maximum error, and
 * previews the result in place of the originals. ThinEntityTool decides which entity types are
 * usable and produces each thinned entity, and spline results are further split and optimized.
 * While a preview is shown, the selected originals are hidden and their persistent ids are kept in
 * _hiddenEntities; each rebuild restores those first, so hiding and restoring stay paired. Accept
 * reuses the preview cache when one exists and replaces the usable selected entities through
 * ReplaceEntities. Settings are loaded in the constructor and saved in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Core.Tools;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class ThinTool : EditingTool
    {
        /// <summary>
        /// When true, the original geometry points follow the show-original option instead of the
        /// hide/show state.
        /// </summary>
        private bool _isShowingOriginalGeometryPoints;

        private double _maximumError;

        /// <summary>
        /// Persistent ids of entities hidden for the preview. RestoreHiddenEntities makes them
        /// visible again and empties the list.
        /// </summary>
        private readonly List<Guid> _hiddenEntities = new List<Guid>();

        // Constructors =======================================================

        public ThinTool(IEditor editor) :
            base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/thin/",
                EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis |
                EditingToolFlags.DeselectUnusableEntityTypes | EditingToolFlags.AllowEntitySelection |
                EditingToolFlags.DimUnusableEntityTypes,
                int.MaxValue,
                SelectionVisibilityFlags.AllExceptSnapPoints)
        {
            Settings = GetSettings<ThinToolSettings>(true);

            SelectionAssistant.InstallDefaultSelectionActions(this);

            SelectionCenterPoint.IsEnabled = false;

            InstallAction(new CutEntities(editor, false));
            InstallAction(new CopyEntities(editor, false));
            InstallAction(new PasteEntities(editor, false));
            InstallAction(new ClearPseudoClipboard(editor, false));
            InstallAction(new RemoveEntities(editor));

            InstallAction(new BreakAtCorners(editor));

            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));

            // Seeded from saved settings. Values written through the MaximumError property are
            // clamped, but this initial load is not passed through that clamp.
            _maximumError = Settings.MaximumError;

            _isShowingOriginalGeometryPoints = Settings.IsShowingOriginalGeometryPoints;

            _isShowingPreview = Settings.IsShowingPreview;
            _isShowingOriginal = Settings.IsShowingOriginal;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

            // Runs after every field is seeded, so a first preview uses the saved tolerance. It
            // returns early while IsInitialized is false.
            RebuildVisualPreview();
        }

        public override void Cleanup()
        {
            // Working values are written back before base.Cleanup, so the next instance starts
            // from them.
            Settings.MaximumError = _maximumError;

            Settings.IsShowingOriginalGeometryPoints = _isShowingOriginalGeometryPoints;

            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsShowingOriginal = _isShowingOriginal;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

            base.Cleanup();
        }

        // IEditingTool =======================================================

        public override string Name => Resources.ThinPointsHeader;

        public override string Description => Resources.ThinPointsToolDescription;

        public override string ImageName => "Thin";

        public override Visibility IsShowingOriginalVisibility => Visibility.Visible;

        public bool IsShowingOriginalGeometryPoints
        {
            get { return _isShowingOriginalGeometryPoints; }
            set
            {
                Set(() => IsShowingOriginalGeometryPoints, ref _isShowingOriginalGeometryPoints, value);

                // Point visibility is decided inside ChangeEntityVisibility, so the preview is
                // rebuilt to re-apply it.
                RebuildVisualPreview();
            }
        }

        // Properties =========================================================

        public ThinToolSettings Settings { get; }

        /// <summary>
        /// Used as the single filter for the selection assistant, preview hiding, thinning,
        /// acceptance and CanAccept, so all of them agree on which entities take part.
        /// </summary>
        protected override bool IsEntityTypeUsable(Entity entity) => ThinEntityTool.IsEntityTypeSupported(entity);

        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            return new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = GetSettings<Selectors.SelectorToolSettings>(true).EntityDetectionRange,
                FilterFunction = IsEntityTypeUsable,
                DetectInteractivePoints = false
            };
        }

        /// <summary>
        /// Lazily thins each usable selected entity with the current _maximumError.
        /// </summary>
        private IEnumerable<Entity> GetThinnedSelectedEntities()
        {
            var selectedEntities =
                GetSelectedEntities<Entity>().Where(IsEntityTypeUsable).
                    Select(e => ThinEntityTool.GetThinnedEntity(e, _maximumError));

            foreach (var entity in selectedEntities)
            {
                // A thinned spline is passed, as a one-element array, through
                // OptimizeSplitResultsForTolerance and may come back as several entities, so the
                // output count can differ from the input count.
                if (entity is SplineEntity splineEntity)
                {
                    foreach (var optimizedEntity in
                        splineEntity.OptimizeSplitResultsForTolerance(new[] { splineEntity }))
                    {
                        yield return optimizedEntity;
                    }
                }
                else
                {
                    yield return entity;
                }
            }
        }

        protected override void ChangeEntityVisibility(EntityVisual visual, bool isVisible, bool isChangingOnlyEntityDescriptions = false)
        {
            // Render descriptions follow isVisible directly. Geometry points follow
            // _isShowingOriginal instead when IsShowingOriginalGeometryPoints is set.
            visual.EntityRenderDescriptions.ForEach(d => d.IsVisible = isVisible);
            visual.GeometryPoints.ForEach(p => p.IsVisible = IsShowingOriginalGeometryPoints ? _isShowingOriginal : isVisible);

            // Showing an entity removes its id and hiding one adds it. Add does not check for
            // duplicates, and each rebuild clears the list first.
            if (isVisible)
            {
                _hiddenEntities.Remove(visual.Entity.PersistentId);
            }
            else
            {
                _hiddenEntities.Add(visual.Entity.PersistentId);
            }
        }

        protected override void RestoreHiddenEntities(bool renderFrame = false)
        {
            // Ids whose visual no longer exists are skipped. Every id is dropped from the list
            // either way.
            foreach (var hiddenEntity in _hiddenEntities)
            {
                var visual = GetEntityVisual(hiddenEntity);

                if (visual != null)
                {
                    visual.EntityRenderDescriptions.ForEach(d => d.IsVisible = true);
                    // Geometry points come back only for selected visuals, which matches how
                    // unhidden entities display them.
                    visual.GeometryPoints.ForEach(p => p.IsVisible = visual.IsSelected);
                }
            }

            _hiddenEntities.Clear();
        }

        protected override void RebuildVisualPreview()
        {
            GeneratedEntityCache = null;

            if (!IsInitialized)
            {
                return;
            }

            // Restoring first undoes the previous rebuild's hiding, so entities deselected since
            // then become visible again.
            RestoreHiddenEntities();

            // The preview needs at least one selected entry in EntitySelectionStates. The
            // originals are hidden so that only the thinned versions show.
            if (IsShowingPreview && EntitySelectionStates.Any(p => p.Value))
            {
                // Hide selected entities.

                foreach (Entity selectedEntity in GetSelectedEntities<Entity>().Where(IsEntityTypeUsable))
                {
                    EntityVisual visual = GetEntityVisual(selectedEntity);

                    if (visual != null)
                    {
                        ChangeEntityVisibility(visual, false);
                    }
                }

                // Set the cache.

                GeneratedEntityCache = GetThinnedSelectedEntities().ToReadOnly();

                Canvas.RequestChanges(
                    new RebuildVisualPreviewParameter(GetVisualDataSource(), GeneratedEntityCache, PreviewBuildOptions, true, true));
            }
            else
            {
                // The hidden originals were already restored above, so destroying the preview
                // leaves the normal drawing.
                Canvas.RequestChanges(new DestroyVisualPreviewParameter());
            }
        }

        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept())
            {
                return;
            }

            // The preview cache is reused when present. Without a preview, the thinned entities
            // are computed here.
            var generatedEntities = GeneratedEntityCache ?? GetThinnedSelectedEntities().ToReadOnly();
            // Thinning can yield nothing, and then the drawing is left untouched.
            if (!generatedEntities.Any())
            {
                return;
            }

            // The same usable filter as generation, so the originals replaced are exactly the ones
            // that were thinned.
            var entities = GetSelectedEntities<Entity>().Where(IsEntityTypeUsable).ToReadOnly();

            var report = new ThinToolReport(entities, generatedEntities, _maximumError);

            ReplaceEntities(entities, generatedEntities, report);
        }

        protected override bool CanAccept()
        {
            // Needs an idle tool and at least one usable selected entity. The tolerance plays no
            // part.
            return IsIdle && GetSelectedEntities<Entity>().Any(IsEntityTypeUsable);
        }

        // MaximumError -------------------------------------------------------

        public double MaximumError
        {
            get { return _maximumError; }
            set
            {
                // Clamped to the settings limits. A value below MinimumMaximumError becomes that
                // minimum, and a value above MaximumMaximumError becomes that maximum.
                Set(() => MaximumError, ref _maximumError,
                    Math.Min(Math.Max(value, ThinToolSettings.MinimumMaximumError), ThinToolSettings.MaximumMaximumError));

                // The accept command re-queries CanAccept, and the preview is rebuilt with the new
                // tolerance.
                AcceptCommand.RaiseCanExecuteChanged();

                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// A fixed step of 0.1, independent of the clamp limits.
        /// </summary>
        public double MaximumErrorTickFrequency => 0.1;

        // Internals ==========================================================

        protected override IEnumerable<object> GetHelpTextItems()
        {
            // Each help item pairs a key name with its resource text.
            yield return new HelpTextItem("Tab", Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Properties.Resources.ActivateSelectorHelpText);
        }
    }
}
