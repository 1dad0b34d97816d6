/*
 * Interactive tool that replaces entities with Bezier equivalents: either the single entity under
 * the cursor, or every usable entity caught by a selection marquee. Hovering and resizing the
 * marquee both rebuild the preview. Releasing the left mouse button runs ConvertEntities, which
 * picks the entities, converts them, records a report through ReplaceEntities and keeps non-spline
 * originals as relics. One usability filter drives dimming, hover detection and marquee gathering.
 * The preview and closing options are cached in fields on construction and written back to the
 * settings in Cleanup.
 */
namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.ExtensionMethods;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
    using Quaneren.Presentation.Core.Overlays;
    using Quaneren.Presentation.Pattern.Actions;
    using Quaneren.Presentation.Pattern.States;
    using Quaneren.Presentation.Pattern.Tools.Selectors;
    using Properties = Presentation.Core.Properties.Resources;
    using PatternProperties = Pattern.Properties.Resources;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;

    [Obfuscation(Exclude = true)]
    public sealed class ConvertToBezierTool : EditingTool
    {
        #region Constructors

        /// <summary>
        /// Registers the mouse profile that triggers conversion and subscribes to hover changes.
        /// Cleanup removes that subscription, so the two must stay paired.
        /// </summary>
        public ConvertToBezierTool(IEditor editor)
            : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/replace-tools/bezier-replace/",
                EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis |
                EditingToolFlags.DeselectAllEntities | EditingToolFlags.AllowEntitySelection |
                EditingToolFlags.DimUnusableEntityTypes, int.MaxValue,
                SelectionVisibilityFlags.AllExceptSnapPoints)
        {
            Settings = this.GetSettings<ConvertToBezierToolSettings>();
            // The marquee action raises the resizing events handled by SelectionMarquee_Resizing,
            // which builds the set that is converted on release.
            InstallAction(new ResizeSelectionMarquee(Editor, true, false));
            this.SelectionAssistant.ClosestEntityChanged += SelectionAssistant_ClosestEntityChanged;

            ProfileManager.AddProfiles(ConvertEntitiesProfiles, ConvertEntities);

            // Copy the settings values here so we don't have to access the settings file every time one of these properties are read.
            _isShowingPreview = Settings.IsShowingPreview;
            _isShowingOriginal = Settings.IsShowingOriginal;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
        }

        #endregion

        #region Public Overrides

        /// <summary>
        /// Detaches the hover handler attached by the constructor and saves the cached option
        /// values before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            this.SelectionAssistant.ClosestEntityChanged -= SelectionAssistant_ClosestEntityChanged;

            // Write the settings values here so we don't have to access the settings file every time one of these properties are written.
            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsShowingOriginal = _isShowingOriginal;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;
            base.Cleanup();
        }

        public override string Name => Properties.BezierReplaceTool;

        public override string Description => Properties.BezierReplaceToolDescription;

        public override string ImageName => "BezierReplace";

        public ConvertToBezierToolSettings Settings { get; }

        public override Visibility IsShowingOriginalVisibility => Visibility.Visible;

        /// <summary>
        /// This is the single filter used for dimming, hover detection and marquee gathering. A
        /// Bezier or Bezier group entity is refused before the converter is even asked.
        /// </summary>
        protected override bool IsEntityTypeUsable(Entity entity)
        {
            // We do not want to convert to themselves, but only to EntityType that can be converted into.
            return !(entity is BezierEntity) && !(entity is BezierGroupEntity) && _converter.CanConvert(entity);
        }

        /// <summary>
        /// Hover detection is detection-only and ignores interactive points. It borrows the
        /// selector tool's detection range, so the hit distance matches ordinary selection.
        /// </summary>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            return new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = this.GetSettings<SelectorToolSettings>().EntityDetectionRange,
                FilterFunction = IsEntityTypeUsable,
                DetectInteractivePoints = false,
            };
        }

        #endregion

        #region Event Handlers

        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            base.Viewer_ViewChanged(sender, e);

            // Redetect since geometry to world transformation has changed.
            this.SelectionAssistant.Detect(null);
        }

        protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
        {
            base.Editor_CurrentStateChanged(sender, e);

            if (e.PreviousState is States.Pan)
            {
                // Detect when coming from pan state since the mouse manager has been ignoring events.
                this.SelectionAssistant.Detect(null);
            }
        }

        protected override void SelectionMarquee_Resizing(object sender, MarqueeResizeEventArgs e)
        {
            // The set is recomputed on each resize from the usable entities inside the bounds,
            // then narrowed to ContinuousEntity. A usable entity that is not continuous is dropped
            // here and never converted. The preview is rebuilt only after the set has been
            // replaced.
            _marqueeEntities = GetEntitiesInMarqueeRect(e.Bounds, EditingSource.EditablePattern.Entities.Where(IsEntityTypeUsable)).OfType<ContinuousEntity>().ToList().AsReadOnly();
            RebuildVisualPreview();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Only the converter's first result is used; a null result is returned unchanged. A group
        /// with exactly four control points becomes one BezierEntity built from a Bezier2d of those
        /// points, keeping the group's layers, seam, dynamic entities, styles, order and ids. A
        /// group with any other count, such as eight, is returned as it is.
        /// </summary>
        private Entity GetConvertedEntity(Entity entity)
        {
            var convertedEntity = _converter.Convert(entity).FirstOrDefault();

            // Some entities such as Text and Projections will convert into BezierEntityGroup.
            // Here we check if we can collapse this BezierEntityGroup into just one BezierEntity.
            if (!(convertedEntity is BezierGroupEntity group) || group.ControlPoints.Count() != 4)
                return convertedEntity;

            var controlPoints = group.ControlPoints.ToList().AsReadOnly();
            var bezier        = new Bezier2d(controlPoints);

            return new BezierEntity(group.Layer, group.SecondaryLayers, bezier, group.Seam, group.DynamicEntities, group.ExtensionStyles, group.Order, group.PersistentId, group.PartTemplateId, group.ExcludeFromPerimeter);
        }

        private void SelectionAssistant_ClosestEntityChanged(object sender, EventArgs e)
        {
            RebuildVisualPreview();
        }

        /// <summary>
        /// Picks the source set by state, in this order: an active marquee; then, when nothing is
        /// hovered, a kept marquee set; otherwise the hovered entity. Both marquee branches null
        /// _marqueeEntities afterwards, so a later click cannot convert the same set again.
        /// </summary>
        private void ConvertEntities(ProfileData data)
        {
            if (!CanAccept())
            {
                // A release with nothing to convert must still end a marquee drag. Otherwise the
                // tool would stay in MarqueeSelecting with the marquee still shown.
                if (CurrentState is MarqueeSelecting)
                {
                    _marqueeEntities = null;
                    SelectionMarquee.Hide();
                    Idle();
                }

                return;
            }

            ReadOnlyCollection<Entity> oldEntities, newEntities;

            if (CurrentState is MarqueeSelecting)
            {
                // The marquee is hidden and the tool returned to idle before any replacement runs.
                SelectionMarquee.Hide();
                Idle();

                oldEntities = _marqueeEntities.ToReadOnly();
                // The marquee set is converted here, as the cached preview may hold only a hovered
                // entity's result.
                newEntities = _marqueeEntities.Select(GetConvertedEntity).ToReadOnly();
                _marqueeEntities = null;
            }
            else if (this.SelectionAssistant.ClosestEntity == null)
            {
                // With nothing hovered, CanAccept passed through the kept marquee set.
                oldEntities = _marqueeEntities.ToReadOnly();
                newEntities = _marqueeEntities.Select(GetConvertedEntity).ToReadOnly();
                _marqueeEntities = null;
            }
            else
            {
                oldEntities = new Entity[] { this.SelectionAssistant.ClosestEntity }.ToReadOnly();
                // For a hovered entity, the preview's GeneratedEntityCache is reused when present,
                // which avoids a second conversion; otherwise the hovered entity is converted now.
                newEntities = GeneratedEntityCache ?? new[] { GetConvertedEntity((ContinuousEntity)this.SelectionAssistant.ClosestEntity) }.ToReadOnly();
            }

            // If either side is empty, nothing is replaced and no report is recorded.
            if (!oldEntities.Any() || !newEntities.Any())
                return;

            var report = new ConvertToBezierToolReport(oldEntities, newEntities);

            ReplaceEntities(oldEntities, newEntities, report, false, IsAutomaticallyClosing);

            // Only originals that are not already splines are kept as relics.
            var relics = oldEntities.Where(e => !(e is SplineEntity)).ToList();

            // Associate the original entity with the converted entities so that the user can get the original parameters later.
            if (relics.Any())
                AddRelicEntities(relics);
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// A single converter instance serves both the usability check and the conversion itself.
        /// </summary>
        private readonly EntityToBezierConverter _converter = new EntityToBezierConverter();
        /// <summary>
        /// Null while no marquee result is pending. Marquee resizing sets it, and ConvertEntities
        /// clears it once it is used or abandoned.
        /// </summary>
        private ReadOnlyCollection<ContinuousEntity> _marqueeEntities;

        #endregion

        #region Public Properties

        /// <summary>
        /// A single left-button-up profile, so conversion happens on release, and that same release
        /// also ends a marquee drag.
        /// </summary>
        public IEnumerable<Profile> ConvertEntitiesProfiles
        {
            get
            {
                yield return new MouseProfile("ConvertEntities", MouseEvent.MouseUp, MouseButton.Left);
            }
        }

        #endregion

        #region Protected Overrides

        /// <summary>
        /// Every acceptance is routed through ConvertEntities, so all the checks and state handling
        /// live in one place.
        /// </summary>
        protected override void Accept(ProfileData data = null)
        {
            ConvertEntities(data);
        }

        /// <summary>
        /// For example, idle with nothing hovered and _marqueeEntities null gives false. Idle with
        /// nothing hovered but a kept non-empty marquee set gives true, and the second branch of
        /// ConvertEntities relies on that case.
        /// </summary>
        protected override bool CanAccept() => (IsIdle || CurrentState is MarqueeSelecting) && (SelectionAssistant.ClosestEntity != null || _marqueeEntities != null && _marqueeEntities.Any());

        /// <summary>
        /// Three help entries: the left mouse button, Tab and Esc.
        /// </summary>
        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("LMB", PatternProperties.ConvertToBezierToolHelpTextForLmb);
            yield return new HelpTextItem("Tab", PatternProperties.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", PatternProperties.ActivateSelectorHelpText);
        }

        #endregion
    }
}
