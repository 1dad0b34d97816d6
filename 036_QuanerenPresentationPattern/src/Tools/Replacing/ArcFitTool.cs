/*
 * Replaces continuous entities with a fitted arc, or with a circle when the fitted arc closes on
 * itself. The entities are picked either by hovering or by dragging a selection marquee. Hover
 * changes and marquee resizes both call RebuildVisualPreview, which hides the originals when they
 * are not to be shown, fills GeneratedEntityCache with the converted shapes and asks the canvas to
 * rebuild or destroy the preview. A left mouse release, or Accept, runs FitEntities, which pairs
 * the marquee set or the hovered entity with converted shapes and passes both to ReplaceEntities.
 * The marquee set in _marqueeEntities is shared by the resize handler, the preview and the commit,
 * and it is cleared once committed. Preview and closing options are copied from the saved settings
 * in the constructor and written back in Cleanup.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class ArcFitTool : EditingTool
    {
        #region -Private Fields-

        /// <summary>
        /// One converter instance serves every conversion, both for the preview and for the commit.
        /// </summary>
        private readonly Quaneren.Core.Entities.EntityToArcConverter _converter = new EntityToArcConverter();
        /// <summary>
        /// Holds the usable continuous entities inside the current marquee. It is null when no
        /// marquee set is held, is rebuilt on every marquee resize, and is set to null again after
        /// a commit or when a marquee release cannot be accepted.
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<Quaneren.Core.Entities.ContinuousEntity> _marqueeEntities;

        #endregion

        #region -Constructors-

        public ArcFitTool(IEditor editor)
            : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/replace-tools/arc-fit/",
                   Quaneren.Presentation.Pattern.Tools.EditingToolFlags.ChangePanelContent | Quaneren.Presentation.Pattern.Tools.EditingToolFlags.ChangePanelContentToThis | Quaneren.Presentation.Pattern.Tools.EditingToolFlags.DeselectAllEntities | EditingToolFlags.AllowEntitySelection | Quaneren.Presentation.Pattern.Tools.EditingToolFlags.DimUnusableEntityTypes, System.Int32.MaxValue, Quaneren.Presentation.Pattern.SelectionVisibilityFlags.AllExceptSnapPoints)
        {
            // Settings must be read before the option fields below are copied from them.
            this.Settings = this.GetSettings<ArcFitToolSettings>(true);

            InstallAction(new ResizeSelectionMarquee(this.Editor, true, false));

            // Each change of the hovered entity rebuilds the preview. Cleanup removes this
            // handler, so it must stay paired with this subscription.
            this.SelectionAssistant.ClosestEntityChanged += this.SelectionAssistant_ClosestEntityChanged;
            // Registers the left mouse release from FitClosestEntityProfiles so that it runs
            // FitEntities.
            this.ProfileManager.AddProfiles(this.FitClosestEntityProfiles, this.FitEntities);

            // The tool works on inherited copies of these options, and only Cleanup stores them
            // back into Settings.
            this._isShowingPreview = this.Settings.IsShowingPreview;
            this._isShowingOriginal = this.Settings.IsShowingOriginal;
            this._isAutomaticallyClosing = this.Settings.IsAutomaticallyClosing;
        }

        #endregion

        #region -Public Methods-

        public override void Cleanup()
        {
            this.SelectionAssistant.ClosestEntityChanged -= this.SelectionAssistant_ClosestEntityChanged;

            // Writes the options back, so a change made while the tool was active is kept for its
            // next use.
            this.Settings.IsShowingPreview = this._isShowingPreview;
            this.Settings.IsShowingOriginal = this._isShowingOriginal;
            this.Settings.IsAutomaticallyClosing = this._isAutomaticallyClosing;

            base.Cleanup();
        }

        #endregion

        #region -Public Properties-

        public override string Name => Resources.ArcReplaceTool;
        public override string Description => Resources.ArcReplaceToolDescription;
        public override string ImageName => "ArcFit";
        public ArcFitToolSettings Settings { get; }
        public override System.Windows.Visibility IsShowingOriginalVisibility => System.Windows.Visibility.Visible;

        #endregion

        #region -Public Methods-

        /// <summary>
        /// Accepts only continuous entities that are not arcs, circles, ellipses, lines or
        /// rectangles. The same test decides what is dimmed, detected and caught by the marquee.
        /// </summary>
        public static bool IsEntityTypeSupportedCore(Quaneren.Core.Entities.Entity entity)
        {
            return entity is Quaneren.Core.Entities.ContinuousEntity && !(
                   entity is Quaneren.Core.Entities.ArcEntity ||
                   entity is Quaneren.Core.Entities.CircleEntity ||
                   entity is Quaneren.Core.Entities.EllipseEntity ||
                   entity is Quaneren.Core.Entities.LineEntity ||
                   entity is Quaneren.Core.Entities.RectangleEntity);
        }

        #endregion

        #region -Protected Methods-

        protected override bool IsEntityTypeUsable(Quaneren.Core.Entities.Entity entity)
        {
            return IsEntityTypeSupportedCore(entity);
        }

        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            // Detection only, filtered by this tool's type test, and with the detection range
            // taken from the selector tool's settings.
            return new SelectionAssistantConfiguration()
            {
                AssistantMode = Quaneren.Presentation.Pattern.SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = this.GetSettings<Quaneren.Presentation.Pattern.Tools.Selectors.SelectorToolSettings>(true).EntityDetectionRange,
                FilterFunction = this.IsEntityTypeUsable,
                DetectInteractivePoints = false
            };
        }

        protected override void Viewer_ViewChanged(object sender, System.EventArgs e)
        {
            base.Viewer_ViewChanged(sender, e);

            // Runs detection again after the view moves or zooms, because a different entity may
            // now lie under the cursor.
            this.SelectionAssistant.Detect(null);
        }

        protected override void Editor_CurrentStateChanged(object sender, Quaneren.Presentation.Core.Editors.StateEventArgs e)
        {
            base.Editor_CurrentStateChanged(sender, e);

            // Detection is refreshed only after leaving a pan, since panning moves what lies under
            // the cursor.
            if (e.PreviousState is States.Pan)
            {
                this.SelectionAssistant.Detect(null);
            }
        }

        protected override void SelectionMarquee_Resizing(object sender, Quaneren.Presentation.Core.Overlays.MarqueeResizeEventArgs e)
        {
            // ToList fixes the set at this resize, so the preview and a later commit use the same
            // entities.
            this._marqueeEntities = this.GetEntitiesInMarqueeRect(e.Bounds, this.EditingSource.EditablePattern.Entities.Where(this.IsEntityTypeUsable))
                                        .OfType<Quaneren.Core.Entities.ContinuousEntity>().ToList().AsReadOnly();
            this.RebuildVisualPreview();
        }

        private Quaneren.Core.Entities.Entity GetArcEntity(Quaneren.Core.Entities.ContinuousEntity entity)
        {
            try
            {
                // An entity the converter rejects yields null rather than an exception.
                if (!this._converter.CanConvert(entity)) return null;

                // Only the first converted entity is used. If it is not an arc, the method returns
                // null.
                var convertedEntity = this._converter.Convert(entity).FirstOrDefault();
                var generatedArc = convertedEntity as Quaneren.Core.Entities.ArcEntity;
                if (generatedArc == null) return null;

                // A sweep within 0.001 radians of a full turn counts as closed. For example, a
                // sweep of 6.2828 differs from 2π (about 6.28319) by about 0.0004, so a circle is
                // returned instead.
                if (System.Math.Abs(generatedArc.SweepAngle - (2 * System.Math.PI)) < 0.001)
                {
                    // The circle keeps the arc's center, radius and direction, and it takes its
                    // layers, seam and dynamic entities from the source entity.
                    return new Quaneren.Core.Entities.CircleEntity(entity.Layer, entity.SecondaryLayers,
                                                      new Quaneren.Core.Geometry.Circle2d(
                                                          generatedArc.Center,
                                                          generatedArc.Radius,
                                                          generatedArc.Direction),
                                                      seam: entity.Seam, dynamicEntities: entity.DynamicEntities);
                }

                return generatedArc;
            }
            catch (System.Exception)
            {
                /* Ignore all exceptions. */
            }

            // Reached only when the conversion threw, so a failed fit shows up as null and never
            // as an error.
            return null;
        }

        protected override void RebuildVisualPreview()
        {
            // Cleared first so that every path, including the early return, leaves no stale arcs
            // behind.
            this.GeneratedEntityCache = null;

            if (!this.IsInitialized)
            {
                return;
            }

            // Hiding starts from a clean state each time, so entities hidden for an earlier hover
            // or marquee become visible again.
            if (!this.IsShowingOriginal)
            {
                /* Ensure we are seeing the entity we are hovering over. */
                RestoreHiddenEntities();
            }

            /* Generating the preview is not done if the preview is not shown. */
            if (this.IsShowingPreview)
            {
                if (!this.IsShowingOriginal)
                {
                    // A hovered entity takes precedence over the marquee set, both for hiding here
                    // and for the cache below.
                    if (this.SelectionAssistant.ClosestEntity is Quaneren.Core.Entities.ContinuousEntity entity)
                    {
                        var entityVisual = this.GetEntityVisual(entity);
                        if (entityVisual != null) this.ChangeEntityVisibility(entityVisual, false, false);
                    }
                    else if (this._marqueeEntities != null)
                    {
                        foreach (var item in this._marqueeEntities)
                        {
                            var entityVisual = this.GetEntityVisual(item);
                            if (entityVisual != null) this.ChangeEntityVisibility(entityVisual, false, false);
                        }
                    }
                }

                // The cache may hold null entries where conversion failed. It stays null when the
                // preview is off.
                if (this.SelectionAssistant.ClosestEntity is Quaneren.Core.Entities.ContinuousEntity closestEntity)
                    this.GeneratedEntityCache = new[] { this.GetArcEntity(closestEntity) }.ToReadOnly();
                else if (this._marqueeEntities != null)
                    this.GeneratedEntityCache = this._marqueeEntities.Select(this.GetArcEntity).ToList().AsReadOnly();
            }

            /* Important to do an if, else build here. The build that actually updates the ARC for the cache must be
             * completed in the same change list as the destroys. Otherwise, the BuildThread is likely to build the  
             * arc between the destroy and the build because accessing the cache is not worked into the action on the thread. */
            if (this.GeneratedEntityCache != null)
            {
                /* Here we set the cached arc and its preview visual on the thread. */
                this.Canvas.RequestChanges(new RebuildVisualPreviewParameter(
                                               this.GetVisualDataSource(),
                                               this.GeneratedEntityCache, this.PreviewBuildOptions,
                                               true, true));
            }
            else
            {
                /* Finally, reset or arc and its preview visual on the thread. */
                this.Canvas.RequestChanges(new DestroyVisualPreviewParameter());
            }
        }

        private void SelectionAssistant_ClosestEntityChanged(object sender, System.EventArgs e)
        {
            // Keeps the preview and the cache matched to the entity now under the cursor.
            this.RebuildVisualPreview();
        }

        private void FitEntities(ProfileData data)
        {
            if (!this.CanAccept())
            {
                // A marquee release with nothing to accept drops the marquee set and hides the
                // marquee, so the tool is idle again.
                if (this.CurrentState is MarqueeSelecting)
                {
                    this._marqueeEntities = null;
                    this.SelectionMarquee.Hide();
                    this.Idle();
                }

                return;
            }

            System.Collections.ObjectModel.ReadOnlyCollection<Quaneren.Core.Entities.Entity> sourceEntities, replacingEntities;

            // The source set is read before _marqueeEntities is cleared, so the order of these
            // steps matters.
            if (this.CurrentState is MarqueeSelecting)
            {
                this.SelectionMarquee.Hide();
                this.Idle();

                sourceEntities = this._marqueeEntities.ToReadOnly();
                // The arcs are computed from the marquee set, as the cached preview may hold only a
                // hovered entity's arc; entries may be null where conversion failed.
                replacingEntities = this._marqueeEntities.Select(this.GetArcEntity).ToReadOnly();
                this._marqueeEntities = null;
            }
            else if (this.SelectionAssistant.ClosestEntity == null)
            {
                // With nothing hovered, CanAccept passed through the kept marquee set.
                sourceEntities = this._marqueeEntities.ToReadOnly();
                // The arcs are computed again here rather than read from the cache, so they match
                // the marquee set.
                replacingEntities = this._marqueeEntities.Select(this.GetArcEntity).ToReadOnly();
                this._marqueeEntities = null;
            }
            else
            {
                sourceEntities = new[] { this.SelectionAssistant.ClosestEntity }.ToReadOnly();
                // The cache was built for the hovered entity, so it is used if present. With the
                // preview off it is null, and the arc is computed here instead.
                replacingEntities = this.GeneratedEntityCache ?? new[] { this.GetArcEntity((Quaneren.Core.Entities.ContinuousEntity)this.SelectionAssistant.ClosestEntity) }.ToReadOnly();
            }

            // Stops when either list is empty, so ReplaceEntities is never given an empty set.
            if (!sourceEntities.Any() || !replacingEntities.Any())
            {
                return;
            }

            var report = new ArcFitToolReport(sourceEntities, replacingEntities);
            // The report records the source and replacement pairs. IsAutomaticallyClosing is
            // passed as the selection state.
            this.ReplaceEntities(sourceEntities, replacingEntities, report, selectionState: this.IsAutomaticallyClosing);

            // Registers the replaced originals as relic entities after the replacement.
            this.AddRelicEntities(sourceEntities);
        }

        public System.Collections.Generic.IEnumerable<Profile> FitClosestEntityProfiles
        {
            get
            {
                // The name FitEntities and a left mouse-up make up this tool's single input
                // profile.
                yield return new MouseProfile("FitEntities", Quaneren.Presentation.Core.Inputs.Profiles.Mouse.MouseEvent.MouseUp, System.Windows.Input.MouseButton.Left);
            }
        }

        protected override void Accept(ProfileData data = null)
        {
            this.FitEntities(data);
        }

        protected override bool CanAccept()
        {
            // Acceptance needs the tool to be idle or marquee-selecting, plus either a hovered
            // entity or a non-empty marquee set.
            return (this.IsIdle || this.CurrentState is MarqueeSelecting)
                    && (this.SelectionAssistant.ClosestEntity != null || (this._marqueeEntities != null && this._marqueeEntities.Any()));
        }

        protected override System.Collections.Generic.IEnumerable<object> GetHelpTextItems()
        {
            // Help lists three keys: the left mouse button to fit, Tab to focus the properties
            // panel, and Esc to switch to the selector.
            yield return new HelpTextItem("LMB", Quaneren.Presentation.Pattern.Properties.Resources.ArcFitToolHelpTextForLmb);
            yield return new HelpTextItem("Tab", Quaneren.Presentation.Pattern.Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Quaneren.Presentation.Pattern.Properties.Resources.ActivateSelectorHelpText);
        }

        #endregion
    }
}
