/*
 * Bends open continuous entities into arcs through their own start and end points, bulged sideways
 * by a signed offset, and picks the entities by hovering or by a selection marquee. Hover changes,
 * marquee resizes and offset edits all call RebuildVisualPreview, which hides the originals as
 * needed, fills GeneratedEntityCache with arcs and asks the canvas to rebuild or destroy the
 * preview. A left mouse release, or Accept, runs OffsetArcToEntities, which pairs the hovered
 * entity or the marquee set with arcs built from the current offset and passes both to
 * ReplaceEntities. The marquee set and the offset are shared state read by both the preview and
 * the commit. The offset and the display options are loaded from the saved settings in the
 * constructor and written back in Cleanup.
 */
using Quaneren.Core;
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
using System.Windows;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class ArcOffsetTool : EditingTool
    {
        #region -Private Fields-

        /// <summary>
        /// Holds the usable continuous entities inside the current marquee. It is null when no set
        /// is held and is cleared after a commit or a rejected marquee release.
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<Quaneren.Core.Entities.ContinuousEntity> _marqueeEntities;
        /// <summary>
        /// Smallest allowed offset magnitude. The Offset setter pushes smaller values out to this
        /// size while keeping their sign.
        /// </summary>
        private const double MinimumOffsetValue = 0.01;
        /// <summary>
        /// Working offset used by GetArcEntity. The tool edits this value, and only Cleanup stores
        /// it back into Settings.
        /// </summary>
        private double _offset;

        #endregion

        #region -Constructors-

        public ArcOffsetTool(IEditor editor)
            : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/replace-tools/arc-offset/",
                   Quaneren.Presentation.Pattern.Tools.EditingToolFlags.ChangePanelContent | Quaneren.Presentation.Pattern.Tools.EditingToolFlags.ChangePanelContentToThis | Quaneren.Presentation.Pattern.Tools.EditingToolFlags.DeselectAllEntities | EditingToolFlags.AllowEntitySelection | Quaneren.Presentation.Pattern.Tools.EditingToolFlags.DimUnusableEntityTypes, System.Int32.MaxValue, Quaneren.Presentation.Pattern.SelectionVisibilityFlags.AllExceptSnapPoints)
        {
            // Settings must be loaded before the offset and the options below are copied from
            // them.
            this.Settings = this.GetSettings<ArcOffsetToolSettings>(true);

            InstallAction(new ResizeSelectionMarquee(this.Editor, true, false));

            // Each change of the hovered entity rebuilds the preview. The subscription is undone
            // in Cleanup.
            this.SelectionAssistant.ClosestEntityChanged += this.SelectionAssistant_ClosestEntityChanged;
            // Registers the left mouse release from OffsetArcToEntitiesProfiles so that it runs
            // OffsetArcToEntities.
            this.ProfileManager.AddProfiles(this.OffsetArcToEntitiesProfiles, this.OffsetArcToEntities);

            this._offset = this.Settings.Offset;
            this._isShowingPreview = this.Settings.IsShowingPreview;
            this._isShowingOriginal = this.Settings.IsShowingOriginal;
            this._isAutomaticallyClosing = this.Settings.IsAutomaticallyClosing;
        }

        #endregion

        #region -Public Methods-

        public override void Cleanup()
        {
            this.SelectionAssistant.ClosestEntityChanged -= this.SelectionAssistant_ClosestEntityChanged;

            // Writes the offset and the options back, so they carry over to the next use of the
            // tool.
            this.Settings.Offset = this._offset;
            this.Settings.IsShowingPreview = this._isShowingPreview;
            this.Settings.IsShowingOriginal = this._isShowingOriginal;
            this.Settings.IsAutomaticallyClosing = this._isAutomaticallyClosing;

            base.Cleanup();
        }

        #endregion

        #region -Public Properties-

        public override string Name => Resources.ArcOffsetTool;
        public override string Description => Resources.ArcOffsetToolDescription;
        public override string ImageName => "ArcOffset";
        public ArcOffsetToolSettings Settings { get; }
        public override System.Windows.Visibility IsShowingOriginalVisibility => System.Windows.Visibility.Visible;

        public double Offset
        {
            get => this._offset;
            set
            {
                // Magnitudes under the minimum are raised to it with their sign kept. For example,
                // 0.004 becomes 0.01 and -0.005 becomes -0.01, while 0.5 is kept as it is.
                var offset = System.Math.Abs(value) < ArcOffsetTool.MinimumOffsetValue ? value.Sign() * ArcOffsetTool.MinimumOffsetValue : value;
                // The clamped value is stored, and the preview is rebuilt so that the arcs follow
                // the new offset right away.
                this.Set(() => this.Offset, ref this._offset, offset);
                this.RebuildVisualPreview();
            }
        }

        #endregion

        #region -Public Methods-

        /// <summary>
        /// Accepts open continuous entities, lines included, whose start and end lie more than
        /// 0.011 apart. A chord that short gives no usable direction for the perpendicular built in
        /// GetArcEntity.
        /// </summary>
        public static bool IsEntityTypeSupportedCore(Quaneren.Core.Entities.Entity entity)
        {
            if (entity is Quaneren.Core.Entities.ContinuousEntity continuousEntity)
            {
                // Arcs, circles, ellipses, rectangles and closed entities are all rejected as
                // well.
                return !continuousEntity.Start.IsWithinCircle(continuousEntity.End, 0.011) && 

                        !(
                         entity is Quaneren.Core.Entities.ArcEntity ||
                         entity is Quaneren.Core.Entities.CircleEntity ||
                         entity is Quaneren.Core.Entities.EllipseEntity ||
                         entity is Quaneren.Core.Entities.RectangleEntity) &&

                         !EditingTool.IsClosedEntity(entity);
            }

            return false;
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

            // Runs detection again after the view changes, because the entity under the cursor may
            // differ.
            this.SelectionAssistant.Detect(null);
        }

        protected override void Editor_CurrentStateChanged(object sender, Quaneren.Presentation.Core.Editors.StateEventArgs e)
        {
            base.Editor_CurrentStateChanged(sender, e);

            // Detection is refreshed only after leaving a pan.
            if (e.PreviousState is States.Pan)
            {
                this.SelectionAssistant.Detect(null);
            }
        }

        protected override void SelectionMarquee_Resizing(object sender, Quaneren.Presentation.Core.Overlays.MarqueeResizeEventArgs e)
        {
            // The marquee set is fixed at each resize, so the preview and a later commit see the
            // same entities.
            this._marqueeEntities = this.GetEntitiesInMarqueeRect(e.Bounds, this.EditingSource.EditablePattern.Entities.Where(this.IsEntityTypeUsable))
                                        .OfType<Quaneren.Core.Entities.ContinuousEntity>().ToList().AsReadOnly();
            this.RebuildVisualPreview();
        }

        private Quaneren.Core.Entities.Entity GetArcEntity(Quaneren.Core.Entities.Entity entity)
        {
            // The cast holds because callers pass only entities that passed the continuous-entity
            // type filter.
            var continuousEntity = (Quaneren.Core.Entities.ContinuousEntity)entity;
            
            var line = new Line2d(continuousEntity.Start, continuousEntity.End);
            var midpoint = line.Center();
            // Rotating the midpoint a quarter turn about Start and then subtracting Start gives a
            // vector perpendicular to the chord.
            var leftMidpoint = midpoint.RotateAbout(continuousEntity.Start, -System.Math.PI / 2) - continuousEntity.Start;
            var offsetVector = leftMidpoint.Unit() * this._offset;
            // The arc's middle point sits |offset| away from the chord's midpoint, and the sign of
            // the offset picks the side. For example, a chord from (0,0) to (2,0) with offset 0.5
            // puts the arc through (0,0), (1,±0.5) and (2,0).
            var arcMidpoint = line.Center() + offsetVector;

            // The arc runs from the entity's own Start to its End, so the endpoints never move.
            // Layers, seam and dynamic entities are carried over from the source.
            return new Quaneren.Core.Entities.ArcEntity(continuousEntity.Layer, continuousEntity.SecondaryLayers, new Arc2d(continuousEntity.Start, arcMidpoint, continuousEntity.End), seam: continuousEntity.Seam, dynamicEntities: continuousEntity.DynamicEntities);
        }

        protected override void RebuildVisualPreview()
        {
            // Reset first so that the early return and a disabled preview both end with the
            // preview destroyed.
            this.GeneratedEntityCache = null;

            if (!this.IsInitialized)
            {
                return;
            }

            // Entities hidden earlier become visible again before the current hover or marquee set
            // is hidden.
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
                    // A hovered entity takes precedence over the marquee set, for hiding here and
                    // for the cache below.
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

                // The arcs use the current _offset, which is why the Offset setter has to call
                // this method again.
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
            // Keeps the preview and the cache matched to the entity under the cursor.
            this.RebuildVisualPreview();
        }

        private void OffsetArcToEntities(ProfileData data)
        {
            if (!this.CanAccept())
            {
                // A marquee release that cannot be accepted drops the marquee set and returns the
                // tool to idle.
                if (this.CurrentState is MarqueeSelecting)
                {
                    this._marqueeEntities = null;
                    this.SelectionMarquee.Hide();
                    this.Idle();
                }

                return;
            }

            System.Collections.ObjectModel.ReadOnlyCollection<Quaneren.Core.Entities.Entity> sourceEntities, replacingEntities;

            // The marquee set is read before it is cleared, so the order of these steps matters.
            if (this.CurrentState is MarqueeSelecting)
            {
                this.SelectionMarquee.Hide();
                this.Idle();

                sourceEntities = this._marqueeEntities.ToReadOnly();
                // The arcs are built here from the marquee set and the current offset, as the
                // cached preview may hold only a hovered entity's arc.
                replacingEntities = this._marqueeEntities.Select(this.GetArcEntity).ToReadOnly();
                this._marqueeEntities = null;
            }
            else if (this.SelectionAssistant.ClosestEntity == null)
            {
                // With nothing hovered, CanAccept passed through the kept marquee set.
                sourceEntities = this._marqueeEntities.ToReadOnly();
                // The arcs are rebuilt from the kept marquee set with the current offset rather
                // than read from the cache.
                replacingEntities = this._marqueeEntities.Select(this.GetArcEntity).ToReadOnly();
                this._marqueeEntities = null;
            }
            else
            {
                sourceEntities = new[] { this.SelectionAssistant.ClosestEntity }.ToReadOnly();
                // The cache holds the hovered entity's arc. With the preview off it is null, and
                // the arc is built here.
                replacingEntities = this.GeneratedEntityCache ?? new[] { this.GetArcEntity((Quaneren.Core.Entities.ContinuousEntity)this.SelectionAssistant.ClosestEntity) }.ToReadOnly();
            }

            // Stops when either list is empty, so no empty replacement is made.
            if (!sourceEntities.Any() || !replacingEntities.Any())
            {
                return;
            }

            // The report also records the offset that was used to bend the arcs.
            var report = new ArcOffsetToolReport(sourceEntities, replacingEntities, this._offset);
            // IsAutomaticallyClosing is passed as the selection state for the replacement.
            this.ReplaceEntities(sourceEntities, replacingEntities, report, selectionState: this.IsAutomaticallyClosing);

            // The originals are registered as relic entities once they have been replaced.
            this.AddRelicEntities(sourceEntities);
        }

        public System.Collections.Generic.IEnumerable<Profile> OffsetArcToEntitiesProfiles
        {
            get
            {
                // The name OffsetArcToEntities and a left mouse-up make up this tool's single
                // input profile.
                yield return new MouseProfile("OffsetArcToEntities", Quaneren.Presentation.Core.Inputs.Profiles.Mouse.MouseEvent.MouseUp, System.Windows.Input.MouseButton.Left);
            }
        }

        protected override void Accept(ProfileData data = null)
        {
            this.OffsetArcToEntities(data);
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
            // Help lists three keys: the left mouse button to apply, Tab to focus the properties
            // panel, and Esc to switch to the selector.
            yield return new HelpTextItem("LMB", Quaneren.Presentation.Pattern.Properties.Resources.ArcOffsetToolHelpTextForLmb);
            yield return new HelpTextItem("Tab", Quaneren.Presentation.Pattern.Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Quaneren.Presentation.Pattern.Properties.Resources.ActivateSelectorHelpText);
        }

        #endregion
    }
}
