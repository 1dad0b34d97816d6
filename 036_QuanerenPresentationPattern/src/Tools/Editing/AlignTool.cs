/*
 * Rotates the current selection so that a hovered reference entity inside it lies horizontal or
 * vertical. Whenever the selection assistant reports a new closest entity, the tool computes the
 * alignment angle and stores its negation for the rotate cursor. When previews are on, it also
 * caches rotated clones and asks the canvas to draw them. A left press on a selected reference
 * puts the tool into ButtonPressed; the release returns it to idle and replaces the selected
 * entities with rotated clones, reusing the cached preview when present and recording an
 * AlignToolReport for undo. Selection, view and state changes clear the preview and rerun
 * detection, and settings are copied into fields at construction and written back in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    [Obfuscation(Exclude = true)]
    public sealed class AlignTool : EditingTool
    {
        /// <summary>
        /// Orientation the reference is turned onto: true aligns it horizontally, false adds a
        /// quarter turn so it ends up vertical.
        /// </summary>
        private bool _isAlignmentHorizontal;
        /// <summary>
        /// Negated alignment angle of the hovered entity in radians; ClearVisualPreview resets it
        /// to 0, and the rotate-cursor test reads it.
        /// </summary>
        private double _alignmentRotationAngle;

        public AlignTool(IEditor editor)
            : base(editor, 
                "https://help.example/docs/editor/design-tab/edit-tools/align?section=align-tool",
                EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.AllowEntitySelection, 
                Int32.MaxValue, 
                SelectionVisibilityFlags.GeometryPointsExceptHandles)
        {
            Settings = GetSettings<AlignToolSettings>();

            // Press and release are bound separately, so alignment only happens on release, after
            // the press has put the tool into ButtonPressed.
            ProfileManager.AddProfiles(AlignToPressedProfiles, AlignToPressed);
            ProfileManager.AddProfiles(AlignToReleasedProfiles, AlignToReleased);

            SelectionAssistant.InstallDefaultSelectionActions(this);
            // Unsubscribed in Cleanup; every hover change recomputes the angle and, if enabled,
            // the preview.
            SelectionAssistant.ClosestEntityChanged += SelectionAssistant_ClosestEntityChanged;

            SelectionCenterPoint.IsEnabled = false;

            InstallAction(new CutEntities(editor));
            InstallAction(new CopyEntities(editor));
            InstallAction(new PasteEntities(editor));
            InstallAction(new ClearPseudoClipboard(editor));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));
            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));

            // Working copies of the stored settings; Cleanup writes them back so changes made
            // while the tool is open persist.
            _isAlignmentHorizontal = Settings.IsAlignmentHorizontal;
            _isShowingPreview = Settings.IsShowingPreview;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
        }

        public override void Cleanup()
        {
            // Detached before the settings are saved and base cleanup runs, so hover changes no
            // longer reach this tool.
            SelectionAssistant.ClosestEntityChanged -= SelectionAssistant_ClosestEntityChanged;

            Settings.IsAlignmentHorizontal = _isAlignmentHorizontal;
            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

            base.Cleanup();
        }

        public override string Name => Quaneren.Presentation.Core.Properties.Resources.AlignTool;
        public override string Description => Quaneren.Presentation.Core.Properties.Resources.AlignToolDescription;
        public override string ImageName => "AlignHorizontal";

        public AlignToolSettings Settings { get; }

        public bool IsAlignmentHorizontal
        {
            get => _isAlignmentHorizontal;
            set => Set(() => IsAlignmentHorizontal, ref _isAlignmentHorizontal, value);
        }

        public double AlignmentRotationAngle
        {
            get => _alignmentRotationAngle;
            set => Set(() => AlignmentRotationAngle, ref _alignmentRotationAngle, value);
        }

        public override bool IsShowingPreview
        {
            get => _isShowingPreview;
            set
            {
                Set(() => IsShowingPreview, ref _isShowingPreview, value);
                
                // Turning previews off also drops the cached clones, so a later accept recomputes
                // the rotation instead of reusing them.
                if (!value)
                {
                    ClearVisualPreview();
                }
            }
        }

        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            // Detection only: hovering finds the closest usable entity without selecting it. The
            // Rotate cursor shows over a selected entity only while the stored angle exceeds 1e-3
            // rad, so an already aligned reference keeps the normal cursor.
            return new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = GetSettings<SelectorToolSettings>().EntityDetectionRange,
                FilterFunction = IsEntityTypeUsable,
                IsCursorChangesAllowed = true,
                IsCursorOnEntityDetectionWhenSelectedEnabled = true,
                CursorOnEntityDetectionWhenSelected = "Rotate",
                CursorOnEntityDetectionWhenSelectedTestFunction = () => Math.Abs(AlignmentRotationAngle) > 1E-3,
                DetectInteractivePoints = false
            };
        }

        private void ClearVisualPreview()
        {
            // Zeroing the angle switches the Rotate cursor off, and the null cache makes
            // AlignToClosestEntity build fresh clones.
            AlignmentRotationAngle = 0;
            GeneratedEntityCache = null;
            Canvas.RequestChanges(new DestroyVisualPreviewParameter());
        }

        protected override bool CheckHidingVisualPreviewGeometryPoints => true;

        /// <summary>
        /// For these shape types only the center point is hidden in the preview; every point of
        /// other entity types stays visible.
        /// </summary>
        protected override bool ShouldVisualPreviewGeometryPointBeHidden(Entity entity, GeometryPoint geometryPoint)
        {
            if (entity is EllipseEntity or PointEntity or FontEntity or TextEntity or RectangleEntity)
            {
                return geometryPoint.PointType == GeometryPointType.Center;
            }

            return false;
        }

        protected override void Viewer_ViewChanged(object? sender, EventArgs e)
        {
            // A pan or zoom moves entities under the cursor, so the closest entity has to be
            // detected again.
            base.Viewer_ViewChanged(sender, e);
            
            SelectionAssistant.Detect();
        }

        protected override void Editor_CurrentStateChanged(object? sender, StateEventArgs e)
        {
            base.Editor_CurrentStateChanged(sender, e);

            // Cases are tested in order, so leaving None with Alt held only clears the preview,
            // even when the new state is None as well.
            switch (e.PreviousState)
            {
                case None _ when ((IPatternEditor)Editor).CurrentModifierFlags.HasFlag(ModifierFlags.Alt):
                    ClearVisualPreview();
                    break;

                // Resetting detection before detecting again makes the hovered entity get reported
                // afresh.
                case None _ when e.CurrentState is None:
                    SelectionAssistant.ClearDetectionState();
                    SelectionAssistant.Detect();
                    break;

                // After a pan the entity under the cursor may be a different one.
                case States.Pan _:
                    SelectionAssistant.Detect();
                    break;
            }
        }

        protected override void Editor_SelectedChanged(object? sender, EventArgs e)
        {
            base.Editor_SelectedChanged(sender, e);

            // Cached clones were built from the old selection and cannot be reused.
            ClearVisualPreview();

            // During a marquee drag, detection is queued at Background dispatcher priority so it
            // runs after pending higher-priority work; otherwise detection is reset and rerun at
            // once.
            if (CurrentState is MarqueeSelecting)
            {
                Canvas.Dispatcher?.BeginInvoke(() => SelectionAssistant.Detect(), DispatcherPriority.Background);
            }
            else
            {
                SelectionAssistant.ClearDetectionState();
                SelectionAssistant.Detect();
            }
        }

        private static Line2d GetUnitVectorLine(double rotation)
        {
            // Line from the origin to (1,0) turned by the given angle in radians, giving the
            // direction of a shape's rotation.
            return new Line2d(new Point2d(0, 0), new Point2d(1, 0).Rotate(rotation));
        }

        private static Line2d GetAlignmentLine(Entity alignmentEntity)
        {
            // Shapes with a Rotation use that angle, continuous entities use the direction from
            // Start to End, and any other type counts as already horizontal; the first matching
            // case wins.
            switch (alignmentEntity)
            {
                case EllipseEntity ellipseEntity:
                    return GetUnitVectorLine(ellipseEntity.Rotation);
                case RectangleEntity rectangleEntity:
                    return GetUnitVectorLine(rectangleEntity.Rotation);
                case DiscreteEntity discreteEntity:
                    return GetUnitVectorLine(discreteEntity.Rotation);
                case ContinuousEntity continuousEntity:
                    return new Line2d(continuousEntity.Start, continuousEntity.End);
            }

            return Line2d.HorizontalVector;
        }

        private static Point2d? GetAlignmentEntityCenter(Entity entity)
        {
            // Pivot for rotating one entity: the bounds center for continuous entities, the stored
            // center for discrete ones, and null for other types, which are then left out of the
            // result.
            return entity switch
            {
                ContinuousEntity continuousEntity => continuousEntity.GetBounds().Center,
                DiscreteEntity discreteEntity => discreteEntity.Center,
                _ => null
            };
        }

        private static Entity? GetAlignedEntity(Entity entity, RectangularBounds bounds, double rotation)
        {
            // Returns a transformed clone and leaves the original entity untouched.
            var center = GetAlignmentEntityCenter(entity);
            if (center == null)
            {
                return null;
            }
            
            // The translate, rotate, translate sequence equals rotating each point about the
            // bounds center: p maps to R(p - c) + R(c - b) + b = R(p - b) + b, so the whole
            // selection turns as one rigid group.
            var newCenter = center.Value.RotateAbout(bounds.Center, -rotation);
            
            var transform = new Transform2d();
            
            transform.Translate(-center.Value);
            transform.Rotate(-rotation);
            transform.Translate(newCenter);

            var clone = entity.Clone();
            clone.Transform(transform);

            return clone;
        }

        private double GetAlignmentTheta(Entity entity)
        {
            // Angle the selection must turn by, in radians. An angle within 1e-3 of ±π counts as
            // 0, so a reference running right-to-left along the x axis needs no turn. Example: a
            // Start-to-End direction of π/6 gives θ = π/6 for horizontal or 2π/3 for vertical, and
            // rotating by -θ brings the reference to 0 or to -π/2.
            var line = GetAlignmentLine(entity);
            var rotateAmount = _isAlignmentHorizontal ? 0 : Math.PI / 2.0;
            return (Math.Abs(Math.Abs(line.V.Angle) - Math.PI) < 1E-3 ? 0 : line.V.Angle) + rotateAmount; 
        }

        private IEnumerable<Entity> GetAlignedEntities(Entity alignmentEntity)
        {
            // Lazy iterator: each enumeration reads the selection again and recomputes the bounds
            // and clones; an empty selection yields nothing.
            var entities = GetSelectedEntities<Entity>().ToList();
            if (!entities.Any())
            {
                yield break;
            }
            
            // Bounds are taken once over all selected entities, so every clone turns about the
            // same group center.
            var bounds = RotateEntityUtilities.GetBounds(entities);
            var theta = GetAlignmentTheta(alignmentEntity);

            foreach (var entity in entities)
            {
                var alignedEntity = GetAlignedEntity(entity, bounds, theta);
                
                if (alignedEntity != null)
                {
                    yield return alignedEntity;
                }
            }
        }

        private void SelectionAssistant_ClosestEntityChanged(object? sender, EventArgs e)
        {
            // An invalid hover or a negligible angle clears everything. Otherwise the angle is
            // kept for the cursor even with previews off, and only when previews are on are clones
            // cached and drawn.
            if (!CanAccept())
            {
                ClearVisualPreview();
                return;
            }

            AlignmentRotationAngle = -GetAlignmentTheta(SelectionAssistant.ClosestEntity!);

            if (Math.Abs(AlignmentRotationAngle) < 1E-3)
            {
                ClearVisualPreview();
                return;
            }
            
            if (!_isShowingPreview)
            {
                return;
            }

            // Materialized so a later release can commit exactly the previewed clones; the preview
            // request gets its own fresh enumeration.
            GeneratedEntityCache = GetAlignedEntities(SelectionAssistant.ClosestEntity!).ToReadOnly();

            Canvas.RequestChanges(
                new RebuildVisualPreviewParameter(
                    GetVisualDataSource(),
                    GetAlignedEntities(SelectionAssistant.ClosestEntity!),
                    PreviewBuildOptions));
        }

        private void AlignToPressed(ProfileData data)
        {
            if (!CanAccept())
            {
                return;
            }

            // This only marks the press; the alignment itself runs on release.
            CurrentState = new ButtonPressed(true);
        }

        public IEnumerable<Profile> AlignToPressedProfiles
        {
            get
            {
                yield return new MouseProfile(
                    nameof(AlignToPressed),
                    MouseEvent.MouseDown,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released);
            }
        }

        private void AlignToClosestEntity()
        {
            var alignmentAngle = GetAlignmentTheta(SelectionAssistant.ClosestEntity!);
            
            // A negligible angle means the reference is already aligned, so the tool is sent to
            // idle through the dispatcher and nothing is replaced.
            if (Math.Abs(alignmentAngle) < 1E-3)
            {
                Canvas.Dispatcher?.BeginInvoke(Idle);
                return;
            }
            
            // Prefers the clones cached for the preview; any ClearVisualPreview, such as the one
            // on a selection change, nulls the cache first.
            var alignedEntities = GeneratedEntityCache ?? GetAlignedEntities(SelectionAssistant.ClosestEntity!).ToReadOnly();
            
            // Nothing is replaced when no selected entity has a pivot.
            if (!alignedEntities.Any())
            {
                return;
            }
            
            // Originals are read before the replacement, so the report can pair them with the
            // clones, the reference, the angle and the orientation for undo.
            var oldEntities = GetSelectedEntities<Entity>().ToReadOnly();

            ReplaceEntities(oldEntities, alignedEntities, new AlignToolReport(oldEntities, alignedEntities, SelectionAssistant.ClosestEntity!, alignmentAngle, _isAlignmentHorizontal));
        }

        private void AlignToReleased(ProfileData data)
        {
            // Releases that were not preceded by an accepted press are ignored.
            if (CurrentState is not ButtonPressed)
            {
                return;
            }

            // Must come before CanAccept, which requires the tool to be idle.
            Idle();

            if (!CanAccept())
            {
                return;
            }

            AlignToClosestEntity();
        }

        public IEnumerable<Profile> AlignToReleasedProfiles
        {
            get
            {
                yield return new MouseProfile(
                    nameof(AlignToReleased),
                    MouseEvent.MouseUp,
                    MouseButton.Left);
                // Variants with one, two or three modifier states over all modifiers let the
                // release end the press even while modifier keys are down.
                yield return new ModifierMouseProfile(
                    nameof(AlignToReleased),
                    MouseEvent.MouseUp,
                    MouseButton.Left,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.One);
                yield return new ModifierMouseProfile(
                    nameof(AlignToReleased),
                    MouseEvent.MouseUp,
                    MouseButton.Left,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.Two);
                yield return new ModifierMouseProfile(
                    nameof(AlignToReleased),
                    MouseEvent.MouseUp,
                    MouseButton.Left,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.Three);
            }
        }

        protected override void Accept(ProfileData? data = null)
        {
            // Same path as a mouse release, for accepts that do not come from the press and
            // release pair.
            if (!CanAccept())
            {
                return;
            }

            AlignToClosestEntity();
        }

        protected override bool CanAccept()
        {
            // The reference must be hovered and part of the selection, and the tool must be idle;
            // a reference outside the selection is not a valid target.
            return IsIdle && 
                   SelectionAssistant.ClosestEntity != null &&
                   GetSelectedEntities<Entity>().Contains(SelectionAssistant.ClosestEntity);
        }

        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("LMB", Pattern.Properties.Resources.AlignToolHelpTextForLmb);
            yield return new HelpTextItem("Tab", Pattern.Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Pattern.Properties.Resources.ActivateSelectorHelpText);
        }
    }
}
