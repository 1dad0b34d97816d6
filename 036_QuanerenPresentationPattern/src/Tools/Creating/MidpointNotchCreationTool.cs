/*
 * Lets the user put a single notch at the middle of a hovered continuous entity, or take it off. A
 * midpoint notch is one with Middle placement and a distance within 0.001 of zero. While hovering,
 * the closest entity's visual is highlighted. The preview then shows either the existing midpoint
 * notch as a point or the settings notch moved to the middle, and the cursor switches between the
 * add and remove guide cursors. Accept adds the notch, replaces a different one, or removes an
 * identical one, and the entity is swapped through ReplaceEntity with a report. A click away from
 * any interactive entity instead ends a marquee drag, which removes the notches inside the box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Elements.Shared;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Guides;
using SharpDX;
using Resources = Quaneren.Presentation.Core.Properties.Resources;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class MidpointNotchCreationTool : FreeHandNotchCreationTool
    {
        /// <summary>
        /// Installs a marquee resize action and gives the marquee the remove-guide cursor, because
        /// a marquee drag in Accept only removes notches.
        /// </summary>
        public MidpointNotchCreationTool(IEditor editor)
            : base(editor, "https://help.vendor.example/docs/editor-11/pattern-editor/design-tab/create-tools/notches?section=midpoint-notch")
        {
            InstallAction(new ResizeSelectionMarquee(editor, true, true));
            MarqueeCursorOverride = GetCursor(NormalGuideTool.RemoveGuideCursorName);
        }

        /// <summary>
        /// Drops the hover highlight and the marquee cursor before base cleanup, so no entity stays
        /// drawn as selected once the tool is gone.
        /// </summary>
        public override void Cleanup()
        {
            _lastVisual?.SetSelectionState(false);
            _lastVisual = null;
            MarqueeCursorOverride = null;
            base.Cleanup();
        }

        public override string Name => Resources.MidpointNotchTool;

        public override string Description => Resources.MidpointNotchToolDescription;

        public override string ImageName => "NotchMidpoint";

        public override Visibility SelectedDistanceUnitsVisibility => Visibility.Collapsed;

        /// <summary>
        /// Both tests must hold: for example, a Middle notch at distance 0.0004 counts, while one
        /// at 0.002, or a Start notch at 0, does not.
        /// </summary>
        public static bool IsMidpointNotch(Notch notch)
        {
            return notch.Position.Placement == Placement.Middle && Math.Abs(notch.Position.Distance) < 0.001;
        }

        /// <summary>
        /// Returns the first matching notch among the entity's dynamic entities; the result is null
        /// for a null entity or when no midpoint notch exists.
        /// </summary>
        public static Notch GetMidpointNotch(ContinuousEntity entity)
        {
            return entity?.DynamicEntities.OfType<Notch>().FirstOrDefault(IsMidpointNotch);
        }

        #region Hover processing

        /// <summary>
        /// After the base handling, detection is called with null and the preview is rebuilt, so
        /// the highlight and preview follow the changed view.
        /// </summary>
        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            base.Viewer_ViewChanged(sender, e);

            SelectionAssistant.Detect(null);
            PreviewNotch();
        }

        /// <summary>
        /// Notifies MidDistance, then moves the highlight: the old visual is always unselected
        /// first. Without a continuous entity the cursor and point preview are cleared; otherwise
        /// the new entity's visual is selected.
        /// </summary>
        protected override void SelectionAssistant_ClosestEntityChanged(object sender, EventArgs e)
        {
            base.SelectionAssistant_ClosestEntityChanged(sender, e);

            RaisePropertyChanged(() => MidDistance);

            _lastVisual?.SetSelectionState(false);
            _lastVisual = null;

            if (!(SelectionAssistant.ClosestEntity is ContinuousEntity entity))
            {
                SetCursor(string.Empty);
                ShowPointPreview(null);
                return;
            }

            _lastVisual = GetEntityVisual(entity);
            _lastVisual?.SetSelectionState(true);
        }

        /// <summary>
        /// The data argument is ignored. With no hovered continuous entity nothing is redrawn, so
        /// the previous preview stays. An existing midpoint notch yields one translation matrix at
        /// its location and the remove cursor; otherwise the point preview is cleared and the add
        /// cursor shown.
        /// </summary>
        protected override void PreviewNotch(ProfileData data = null)
        {
            if (!(SelectionAssistant.ClosestEntity is ContinuousEntity entity))
                return;

            var notch = GetMidpointNotch(entity);
            var preview = notch != null
                ? new[] { Matrix3x2.Translation(entity.GetPosition(notch).Location.ToVector2()) }.ToList<Matrix3x2>()
                : null;
            ShowPointPreview(preview);
            RebuildVisualPreview();
            var cursor = notch == null ? NormalGuideTool.AddGuideCursorName : NormalGuideTool.RemoveGuideCursorName;
            SetCursor(cursor);
        }

        #endregion

        #region Action

        /// <summary>
        /// Relies on the closest entity still being the one the notch came from; the report carries
        /// the original entity and the removed notch.
        /// </summary>
        private void RemoveNotchFromDetectedEntity(Notch notch)
        {
            var hiveEntity = SelectionAssistant.ClosestEntity as ContinuousEntity;
            var newEntity = GetEntityWithoutNotches(hiveEntity, new[] { notch });
            var report = new MidpointNotchCreationToolReport(hiveEntity, notch, NotchCreationToolAction.Removed);
            ReplaceEntity(hiveEntity, newEntity, report);
        }

        /// <summary>
        /// Regaining keyboard focus refreshes the preview and cursor for the entity already under
        /// the pointer.
        /// </summary>
        protected override void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            base.View_GotKeyboardFocus(sender, e);
            PreviewNotch();
        }

        /// <summary>
        /// A click only counts if the view had keyboard focus when the mouse went down; otherwise
        /// it does nothing.
        /// </summary>
        protected override void AddRemoveNotches(ProfileData data)
        {
            if (!InputEventManager.HadKeyboardFocusOnMouseDown)
                return;
            Accept();
        }

        /// <summary>
        /// Moves property focus to the notch width field.
        /// </summary>
        public override void Focus()
        {
            Focus(NotchPropertiesFocusProperty.Width);
        }

        #endregion

        #region Tool properties

        /// <summary>
        /// Half of ElementLength, for example 5 for a length of 10.
        /// </summary>
        public double MidDistance => ElementLength / 2.0;

        /// <summary>
        /// Result always passes IsMidpointNotch. Only placement and distance are changed on the
        /// position, and the rest of the notch is left to the With calls.
        /// </summary>
        public static Notch GetNotchWithMiddlePlacement(Notch notch)
        {
            return notch.WithPosition(
                notch.Position.WithPlacement(Placement.Middle).WithDistance(0));
        }

        #endregion

        /// <summary>
        /// A notch preview is built only while hovering a continuous entity that has no midpoint
        /// notch yet. An entity that already has one shows just the point preview from
        /// PreviewNotch.
        /// </summary>
        protected override void RebuildVisualPreview()
        {
            var entity = SelectionAssistant.ClosestEntity as ContinuousEntity;
            var existingNotch = entity != null ? GetMidpointNotch(entity) : null;

            var parameter = entity != null && existingNotch == null
                ? new RebuildNotchPreviewParameter
                (
                    Canvas, Brushes, new[] { new NotchBundle(
                        entity, new[]
                        {
                            GetNotchWithMiddlePlacement(Notch)
                        }) }, EditingSource.ToolMap, EditingSource.SettingsSource,
                    DefaultFontFamily, DefaultFontSize, DefaultFontPadding
                )
                : new RebuildNotchPreviewParameter();
            // Simply clear the preview parameter in case of nothing to preview
            Canvas.RequestChanges(parameter);
        }

        /// <summary>
        /// Accept has two paths: a marquee release when no interactive entity is under the pointer,
        /// and an add, replace or remove on the detected entity otherwise.
        /// </summary>
        protected override void Accept(ProfileData data = null)
        {
            var detected = SelectionAssistant.ClosestEntity as ContinuousEntity;

            if (detected == null || !EntityVisuals.Interactive.Contains(detected))
            {
                // Outside a marquee drag, or when RemoveNotches returns false, the tool goes idle;
                // in both cases the marquee is hidden and mouse capture released.
                if (CurrentState is MarqueeSelecting ms)
                {
                    // The stored click point is converted to canvas coordinates so that both
                    // corners of the bounds share the tracked point's space.
                    var clickPoint = Canvas.Viewer.GetCanvasPoint(ms.ClickPoint.ToVector2()).ToPoint2d();
                    var otherPoint = InputEventManager.TrackedCanvasPoint.ToPoint2d();

                    var marqueeBounds = new RectangularBounds(clickPoint, otherPoint);
                    // Collects notch points inside the box from every interactive entity and
                    // groups them by owning entity, so RemoveNotches gets one group per entity.
                    var points = from e in EntityVisuals.Interactive
                                 from p in EntityVisuals[e].NotchPoints
                                 where marqueeBounds.Contains(p.Position)
                                 group p by p.ParentVisual.Entity;

                    if (!RemoveNotches(ms, points.ToList()))
                    {
                        Idle();
                    }
                }
                else
                {
                    Idle();
                }

                SelectionMarquee.Hide();
                ReleaseMouseCapture();
                return;
            }

            var notch = GetMidpointNotch(detected);

            // A click on an entity whose midpoint notch equals the settings notch at the middle
            // toggles that notch off.
            if (notch != null && notch == GetNotchWithMiddlePlacement(Notch))
            {
                RemoveNotchFromDetectedEntity(notch);
                return;
            }

            // A differing midpoint notch is replaced, for example a V notch when the settings hold
            // Slit, giving Replaced; with none, the notch is added.
            var existingNotch = GetMidpointNotch(detected);
            var absoluteNotch = GetNotchWithMiddlePlacement(Notch);
            var newEntity =
                existingNotch != null ? GetEntityWithReplacedNotch(detected, existingNotch, absoluteNotch)
                                      : GetEntityWithNotches(detected, new[] { absoluteNotch });
            var action = existingNotch != null
                ? NotchCreationToolAction.Replaced
                : NotchCreationToolAction.Added;

            var report =
                new MidpointNotchCreationToolReport(detected, absoluteNotch, action);

            ReplaceEntity(detected, newEntity, report);
        }

        /// <summary>
        /// Labels are not offered by this tool.
        /// </summary>
        public override bool IsLabelsSupported => false;

        public bool IsLabelsVisible { get; set; }

        /// <summary>
        /// Help rows for the left mouse button, Tab and Esc, in that order.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("LMB", Quaneren.Presentation.Pattern.Properties.Resources.MidPointNotchCreationToolHelpTextForLmb);
            yield return new HelpTextItem("Tab", Quaneren.Presentation.Pattern.Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Quaneren.Presentation.Pattern.Properties.Resources.ActivateSelectorHelpText);
        }

        /// <summary>
        /// The visual currently highlighted; it is reset on every closest-entity change and on
        /// cleanup, so at most one stays selected.
        /// </summary>
        private EntityVisual _lastVisual;
    }
}
