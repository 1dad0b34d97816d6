/*
 * Mirrors the selected entities across a line taken from whichever entity the selection assistant
 * reports as closest to the cursor. Changes to the closest entity, the view, the selection and the
 * modifier keys all lead to UpdateVisualPreview, which draws a dashed mirror line and a preview of
 * the mirrored copies. A left press while idle enters ButtonPressed, and the matching release
 * returns to idle and commits through MirrorAboutClosestEntity; Accept commits the same way. The
 * static helpers turn the closest entity into a Line2d, turn that line into a reflection
 * Transform2d, and turn each selected entity into a mirrored copy.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using Quaneren.Presentation.Pattern.Visuals;
using SharpDX;
using SharpDX.Direct2D1;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Threading;
using Geometry = SharpDX.Direct2D1.Geometry;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    [Obfuscation(Exclude = true)]
    public sealed class MirrorTool : EditingTool
    {
        /// <summary>
        /// Dashed guide line for the current mirror axis. It is null while no line is drawn, so
        /// RemoveMirrorLineVisual can be called at any time.
        /// </summary>
        private RenderDescription _mirrorLineRenderDescription;

        public MirrorTool(IEditor editor)
            : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/mirror/",
                   EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.AllowEntitySelection, 
                   int.MaxValue,
                   SelectionVisibilityFlags.GeometryPointsExceptHandles)
        {
            Settings = GetSettings<MirrorToolSettings>();
            SelectionAssistant.ClosestEntityChanged +=SelectionAssistant_ClosestEntityChanged;

            // Press and release are registered separately. A commit needs a press that passed
            // CanMirror, followed by a release while the tool is still in ButtonPressed.
            ProfileManager.AddProfiles(MirrorPressedProfiles, MirrorPressed);
            ProfileManager.AddProfiles(MirrorReleasedProfiles, MirrorReleased);

            SelectionAssistant.InstallDefaultSelectionActions(this);
            // The center-point marker is switched off for the selection because the mirror axis
            // comes from the closest entity, not from the selection center.
            SelectionCenterPoint.IsEnabled = false;

            InstallAction(new CutEntities(editor));
            InstallAction(new CopyEntities(editor));
            InstallAction(new PasteEntities(editor));
            InstallAction(new ClearPseudoClipboard(editor));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));
            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));

            // The four options are edited on these fields while the tool runs. They are copied
            // back to Settings only in Cleanup.
            _isChangingMirrorElementToReference = Settings.IsChangingMirrorElementToReference;
            _isReversingContinuousElements = Settings.IsReversingContinuousElements;
            _isShowingPreview = Settings.IsShowingPreview;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
        }
        public override void Cleanup()
        {
            // Any mirror line still drawn is removed before the tool leaves, and the handler is
            // detached so a later ClosestEntityChanged no longer reaches this instance.
            RemoveMirrorLineVisual();

            SelectionAssistant.ClosestEntityChanged -= SelectionAssistant_ClosestEntityChanged;

            Settings.IsChangingMirrorElementToReference = _isChangingMirrorElementToReference;
            Settings.IsReversingContinuousElements = _isReversingContinuousElements;
            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

            base.Cleanup();
        }

        public override string Name
        {
            get { return Core.Properties.Resources.MirrorTool; }
        }
        public override string Description
        {
            get { return Core.Properties.Resources.MirrorToolDescription; }
        }

        public override string ImageName
        {
            get { return nameof(Pattern.Properties.Resources.Mirror); }
        }

        public MirrorToolSettings Settings { get; }

        private bool _isChangingMirrorElementToReference;
        public bool IsChangingMirrorElementToReference
        {
            get { return _isChangingMirrorElementToReference; }
            set { Set(() => IsChangingMirrorElementToReference, ref _isChangingMirrorElementToReference, value); }
        }

        private bool _isReversingContinuousElements;
        public bool IsReversingContinuousElements
        {
            get { return _isReversingContinuousElements; }
            set { Set(() => IsReversingContinuousElements, ref _isReversingContinuousElements, value); }
        }

        public override bool IsShowingPreview
        {
            get { return _isShowingPreview; }
            set
            {
                // Turning the preview off removes the current preview at once. Turning it on draws
                // nothing until the next UpdateVisualPreview.
                Set(() => IsShowingPreview, ref _isShowingPreview, value);

                if (!value)
                {
                    ClearVisualPreview();
                }
            }
        }

        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            // Detection only, without interactive points: the tool needs only the closest entity
            // to use as the mirror source, and IsEntityTypeUsable limits which entities can be
            // that source.
            return new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = GetSettings<SelectorToolSettings>().EntityDetectionRange,
                FilterFunction = IsEntityTypeUsable,
                DetectInteractivePoints = false,
            };
        }

        private void ClearVisualPreview()
        {
            // Dropping the cache together with the canvas preview keeps both in step.
            GeneratedEntityCache = null;
            Canvas.RequestChanges(new DestroyVisualPreviewParameter());
        }

        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            base.Viewer_ViewChanged(sender, e);
            // After a pan or zoom, a different entity can lie under the cursor without the mouse
            // moving, so detection runs again.
            SelectionAssistant.Detect();
        }

        protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
        {
            base.Editor_CurrentStateChanged(sender, e);

            // Chooses the reaction by the state being left, not by the state being entered.
            switch (e.PreviousState)
            {
                case None:
                {
                    // HasFlag matches Ctrl alone or combined with other modifiers, whereas
                    // UpdateVisualPreview clears only when Ctrl is the sole modifier.
                    if (CurrentModifierFlags.HasFlag(ModifierFlags.Ctrl))
                    {
                        ClearVisualPreview();
                    }
                    else if (e.CurrentState is None)
                    {
                        // The old detection is cleared first, so Detect starts from nothing
                        // instead of reusing the last closest entity.
                        SelectionAssistant.ClearDetectionState();
                        SelectionAssistant.Detect();
                    } break;
                }
                case States.Pan:
                {
                    // Leaving a pan means the view has moved, so the entity under the cursor is
                    // found again.
                    SelectionAssistant.Detect();
                    break;
                }
            }
        }

        protected override void Editor_SelectedChanged(object sender, EventArgs e)
        {
            base.Editor_SelectedChanged(sender, e);

            // The cached preview was built from the old selection, so it is discarded whatever
            // happens next.
            ClearVisualPreview();

            if (CurrentState is MarqueeSelecting)
            {
                // During a marquee drag, detection is queued at Background priority rather than
                // run inline. If the canvas has no Dispatcher, the null-conditional skips
                // detection entirely.
                Canvas.Dispatcher?.BeginInvoke(new System.Action(() =>
                {
                    SelectionAssistant.Detect();
                }), DispatcherPriority.Background);
            }
            else
            {
                SelectionAssistant.ClearDetectionState();
                SelectionAssistant.Detect();
            }
        }

        protected override void Editor_CurrentModifierFlagsChanged(object sender, EventArgs e)
        {
            base.Editor_CurrentModifierFlagsChanged(sender, e);
            UpdateVisualPreview();
        }

        /// <summary>
        /// These types count as lying on their own mirror axis. When one of them is the mirror
        /// source and also selected, GetMirroredEntities drops it. When it is the only selected
        /// entity, IsStandaloneAndUnmirrorable blocks the mirror.
        /// </summary>
        private static bool IsEntityCollinear(Entity entity)
        {
            switch (entity)
            {
                case LineEntity:
                case CircleEntity:
                case EllipseEntity:
                case TextEntity:
                case FontEntity:
                case BarcodeEntity:
                case PointEntity:
                {
                    return true;
                } default:
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Axis per type: rotation-aware through the center for discrete entities and ellipses,
        /// horizontal through the center for circles, corner A to B for rectangles. An open
        /// continuous entity from (0,0) to (4,4) gives the diagonal through both ends.
        /// </summary>
        public static Line2d GetHorizonLine(Entity entity)
        {
            switch (entity)
            {
                case DiscreteEntity discrete:
                {
                    return new Line2d(discrete.Center, discrete.Center + new Point2d(1, 0).Rotate(discrete.Rotation));
                }
                case CircleEntity circle:
                {
                    return new Line2d(circle.Center, circle.Center + new Point2d(1, 0));
                } case EllipseEntity ellipse:
                {
                    return new Line2d(ellipse.Center, ellipse.Center + new Point2d(1, 0).Rotate(ellipse.Rotation));
                } case RectangleEntity rectangle:
                {
                    return new Line2d(rectangle.A, rectangle.B);
                } case ContinuousEntity continuous:
                {
                    // When the start lies within the circle of the end (a closed shape), a
                    // start-to-end line has no usable direction. In that case a horizontal line
                    // through the bounds center is used instead.
                    if (continuous.Start.IsWithinCircle(continuous.End))
                    {
                        return new Line2d(continuous.GetBounds().Center, continuous.GetBounds().Center + new Point2d(1, 0));
                    }
                    else
                    {
                        return new Line2d(continuous.Start, continuous.End);
                    }
                } default:
                {
                    RectangularBounds bounds = entity.GetBounds();
                    return new Line2d(bounds.Center, bounds.Center + new Point2d(1, 0));
                }
            }
        }

        /// <summary>
        /// Applied in the order listed, the steps move line.A to the origin, turn the line onto the
        /// x-axis, flip y, then undo the turn and the move: a reflection across the line. Example:
        /// for a horizontal line through (0,2), the point (3,5) becomes (3,3), then (3,-3), then
        /// (3,-1).
        /// </summary>
        public static Transform2d GetMirrorTransform(Entity entity)
        {
            Line2d line = GetHorizonLine(entity);
            var transform = new Transform2d();

            transform.Translate(-line.A);
            transform.Rotate(-line.V.Angle);
            transform.Scale(1, -1);
            transform.Rotate(line.V.Angle);
            transform.Translate(line.A);

            return transform;
        }

        /// <summary>
        /// Adds a half-turn about the given center before the same reflection. The center stays
        /// fixed under the half-turn, so it lands exactly where a plain reflection would put it;
        /// only the orientation of the content around it differs.
        /// </summary>
        public static Transform2d GetMirrorTransformForText(Entity entity, Point2d center)
        {
            Line2d line = GetHorizonLine(entity);

            var transform = new Transform2d();
            transform.Translate(-center);
            transform.Rotate(Math.PI);
            transform.Translate(center);
            transform.Translate(-line.A);
            transform.Rotate(-line.V.Angle);
            transform.Scale(1, -1);
            transform.Rotate(line.V.Angle);
            transform.Translate(line.A);

            return transform;
        }

        /// <summary>
        /// Rectangles are mirrored as polygons and then rebuilt from their first corner and first
        /// edge, keeping the original height, width, direction and layers.
        /// </summary>
        private static Entity GetMirroredRectangleEntity(Entity horizonEntity, RectangleEntity entity)
        {
            Transform2d transform = GetMirrorTransform(horizonEntity);

            var poly = (PolyEntity)entity.AsPoly.Clone();
            poly.Transform(transform);
            // A reflection reverses the winding of the corners. Reversing the points restores the
            // original order, so converted[0] and the edge to converted[1] give the same corner
            // and side as in the source.
            poly.Reverse();

            Poly2d converted = poly.Geometry;

            return new RectangleEntity(entity.Layer,
                                       entity.SecondaryLayers,
                                       entity.Seam,
                                       entity.DynamicEntities,
                                       converted[0],
                                       entity.Height,
                                       entity.Width,
                                       (converted[1] - converted[0]).Angle.ConstrainAngle(),
                                       entity.Direction);
        }

        private static Entity GetMirroredTextEntity(Entity horizonEntity, DiscreteEntity entity)
        {
            Entity entityClone = entity.Copy();
            // The half-turn pivot is the copy's own bounds center, so the result is placed at the
            // mirrored position.
            Transform2d transform = GetMirrorTransformForText(horizonEntity, entity.GetBounds().Center);

            entityClone.Transform(transform);

            return entityClone;
        }

        public static Entity GetMirroredEntity(Entity horizonEntity, Entity entity, bool isReversingContinuousElements)
        {
            // Rectangles and the text-like types (text, font, barcode) take their own paths. Every
            // other entity is copied and transformed with the plain reflection.
            switch (entity)
            {
                case RectangleEntity rectangle:
                {
                    return GetMirroredRectangleEntity(horizonEntity, rectangle);
                } case TextEntity text:
                {
                    return GetMirroredTextEntity(horizonEntity, text);
                } case FontEntity font:
                {
                    return GetMirroredTextEntity(horizonEntity, font);
                } case BarcodeEntity barcode:
                {
                    return GetMirroredTextEntity(horizonEntity, barcode);
                } default:
                {
                    Entity entityClone = entity.Copy();
                    entityClone.Transform(GetMirrorTransform(horizonEntity));

                    // The reflection flips a path's direction of travel. Reversing it is optional
                    // and controlled by the tool's option.
                    if (entityClone is ContinuousEntity continuous && isReversingContinuousElements)
                    {
                        continuous.Reverse();
                    }

                    return entityClone;
                }
            }
        }

        /// <summary>
        /// This is an iterator, so nothing is removed or mirrored until the result is enumerated;
        /// callers use ToReadOnly to force it.
        /// </summary>
        public static IEnumerable<Entity> GetMirroredEntities(Entity horizonEntity, IEnumerable<Entity> entities, bool isReversingContinuousElements)
        {
            // When the argument is already an IList it is used as is, so the Remove below changes
            // the caller's list. Other sequences are copied first.
            IList<Entity> entityList = entities as IList<Entity> ?? entities.ToList();

            // A collinear source mirrored across its own axis maps onto itself, so it is dropped
            // instead of producing a copy on top of the original.
            if (entityList.Contains(horizonEntity) && IsEntityCollinear(horizonEntity))
            {
                entityList.Remove(horizonEntity);
            }

            foreach (Entity entity in entityList)
            {
                yield return GetMirroredEntity(horizonEntity, entity, isReversingContinuousElements);
            }
        }

        /// <summary>
        /// Selection is compared by PersistentId. The result is true only when the single selected
        /// entity is the collinear source itself, because mirroring it would produce nothing.
        /// </summary>
        private bool IsStandaloneAndUnmirrorable(Entity entity)
        {
            List<Entity> selectedEntities = GetSelectedEntities<Entity>().ToList();
            return IsEntityCollinear(entity) && 
                   selectedEntities.Count == 1 &&
                   selectedEntities.Any(e => e.PersistentId == entity.PersistentId);
        }

        private void SelectionAssistant_ClosestEntityChanged(object sender, EventArgs e)
        {
            UpdateVisualPreview();
        }

        private void RemoveMirrorLineVisual()
        {
            if (_mirrorLineRenderDescription == null)
            {
                return;
            }

            Canvas.RemoveRenderDescription(_mirrorLineRenderDescription);
            _mirrorLineRenderDescription = null;
        }

        /// <summary>
        /// Anchor for the drawn mirror line. Discrete entities use their center, open paths use the
        /// midpoint of their ends, and everything else uses the bounds center.
        /// </summary>
        private static Point2d GetCenter(Entity entity)
        {
            switch (entity)
            {
                case DiscreteEntity discrete:
                {
                    return discrete.Center;
                } case ContinuousEntity continuous when !continuous.Start.IsWithinCircle(continuous.End):
                {
                    return continuous.End.Center(continuous.Start);
                } default:
                {
                    return entity.GetBounds().Center;
                }
            }
        }

        private void BuildMirrorLineVisual()
        {
            Entity entity = SelectionAssistant.ClosestEntity;

            if (entity == null || 
                !GetSelectedEntities<Entity>().Any())
            {
                return;
            }

            (Vector2 bottomLeft, Vector2 topRight) = Canvas.Viewer.GetCanvasBounds(
                new RectangleF(0f, 0f, (float)Canvas.ActualWidth, (float)Canvas.ActualHeight));

            // The diagonal of the visible area in canvas units. Example: a 300 by 400 view gives
            // 500, and the line extends 500 times V to each side of the center.
            float magnitude = (topRight - bottomLeft).Length();

            // The line passes through GetCenter rather than line.A, so it runs through the middle
            // of the source entity.
            Point2d center = GetCenter(entity);
            Line2d line = GetHorizonLine(entity);
            Point2d a = center + line.V * magnitude;
            Point2d b = center - line.V * magnitude;

            Geometry geometry = LineBuilder.Make(a, b, 0f);

            // Drawn with the guide-point brush, dash array, rendering group and z-order, so it
            // looks and layers like the other guide visuals.
            int brushIndex = Brushes.Common[PatternBrush.GuidePoint];

            var strokeStyleProperties = new StrokeStyleProperties
            {
                DashStyle = DashStyle.Custom,
                StartCap = CapStyle.Square,
                EndCap = CapStyle.Square,
                DashCap = CapStyle.Square
            };

            var strokeStyle = new StrokeStyle(ResourceManager.Direct2DFactory, strokeStyleProperties, GuideVisualCollection.DashArray);
            var renderElement = new GeometryElement(geometry,
                                                    brushIndex,
                                                    BasicElementFlags.None,
                                                    GeometryDrawMethod.Stroked,
                                                    1f,
                                                    GeometryStrokeWidthOptions.UseStrokeWidthFromView,
                                                    strokeStyle);

            _mirrorLineRenderDescription = new RenderDescription(renderElement)
            {
                AntialiasMode = AntialiasMode.PerPrimitive,
                Flags = RenderDescriptionFlags.None,
                RenderingGroup = PatternRenderingGroups.GuidePoints,
                ZOrder = PatternRenderingZOrders.GuidePoint
            };

            Canvas.AddRenderDescription(_mirrorLineRenderDescription);
        }

        private void UpdateVisualPreview()
        {
            // Each call first removes the old line. Because of this, every early return below
            // leaves no line drawn.
            RemoveMirrorLineVisual();

            // While busy, the existing preview is kept unchanged.
            if (IsBusy)
            {
                return;
            }

            // Exact equality: Ctrl held with other modifiers does not take this branch.
            if (CurrentModifierFlags == ModifierFlags.Ctrl)
            {
                ClearVisualPreview();
                return;
            }

            Entity entity = SelectionAssistant.ClosestEntity;

            // An entity that is not in the editable pattern is never used as a mirror source.
            if (entity == null ||
                !EditingSource.EditablePattern.Entities.Contains(entity))
            {
                ClearVisualPreview();
                return;
            }

            if (IsStandaloneAndUnmirrorable(entity))
            {
                ClearVisualPreview();
                return;
            }

            // The hand cursor appears whenever a mirror is possible, even when the preview is
            // switched off.
            SetCursor(Cursors.Hand);

            if (!IsShowingPreview)
            {
                return;
            }

            // The preview uses the same helper and reverse option as the commit, so it shows the
            // copies that a click would add.
            ReadOnlyCollection<Entity> mirroredEntities = GetMirroredEntities(entity, GetSelectedEntities<Entity>(),
                                                                              _isReversingContinuousElements).ToReadOnly();

            var parameter = new RebuildVisualPreviewParameter(GetVisualDataSource(), mirroredEntities, PreviewBuildOptions,
                                                              true, true, 1f, true);

            Canvas.RequestChanges(parameter);

            // Drawn last, after the preview request, and only when the preview is on.
            BuildMirrorLineVisual();
        }

        private void MirrorPressed(ProfileData data)
        {
            if (!CanMirror())
            {
                return;
            }

            // Recording the pressed state lets MirrorReleased act only on releases that follow an
            // accepted press.
            CurrentState = new ButtonPressed(true);
        }

        public IEnumerable<Profile> MirrorPressedProfiles
        {
            get
            {
                yield return new MouseProfile("MirrorPressed", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }
        }

        private bool CanMirror()
        {
            // IsIdle is part of the check, so callers that leave ButtonPressed must return to idle
            // before calling this.
            return IsIdle &&
                   GetSelectedEntities<Entity>().Any() &&
                   SelectionAssistant.ClosestEntity != null &&
                   !IsStandaloneAndUnmirrorable(SelectionAssistant.ClosestEntity);
        }

        private void MirrorAboutClosestEntity()
        {
            if (!CanMirror())
            {
                return;
            }

            List<Entity> selectedEntities = GetSelectedEntities<Entity>().ToList();
            // GetMirroredEntities may remove the source from selectedEntities itself, and the
            // report below receives that same list.
            ReadOnlyCollection<Entity> mirroredEntities = GetMirroredEntities(SelectionAssistant.ClosestEntity, selectedEntities, _isReversingContinuousElements).ToReadOnly();

            if (mirroredEntities.Count == 0)
            {
                return;
            }

            // With the reference option on, the source moves to the reference layer. If the source
            // is already on that layer, the else branch simply adds the copies.
            if (IsChangingMirrorElementToReference && !SelectionAssistant.ClosestEntity.IsUsingLayer(EditingSource.ReferenceLayer))
            {
                ReadOnlyCollection<Entity> sourceEntities = new List<Entity> { SelectionAssistant.ClosestEntity }.AsReadOnly();
                // The source is replaced by the mirrored copies plus a reference-layer version of
                // itself, all recorded in one replace.
                ReadOnlyCollection<Entity> targetEntities = mirroredEntities.Concat(new[]
                {
                    SelectionAssistant.ClosestEntity.With(EditingSource.ReferenceLayer)
                }).ToList().AsReadOnly();

                var report = new MirrorToolReport(sourceEntities, targetEntities, SelectionAssistant.ClosestEntity);

                ReplaceEntities(sourceEntities, targetEntities, report, false, IsAutomaticallyClosing);
            }
            else
            {
                var report = new MirrorToolReport(selectedEntities, mirroredEntities, SelectionAssistant.ClosestEntity);

                // Without reference conversion, the originals stay untouched and only the copies
                // are added.
                AddEntities(mirroredEntities, report, false, IsAutomaticallyClosing);
            }
        }

        private void MirrorReleased(ProfileData data)
        {
            if (!(CurrentState is ButtonPressed))
            {
                return;
            }

            // Idle must come first: CanMirror inside MirrorAboutClosestEntity requires IsIdle, and
            // ButtonPressed would fail that check.
            Idle();

            MirrorAboutClosestEntity();
        }

        public IEnumerable<Profile> MirrorReleasedProfiles
        {
            get
            {
                yield return new MouseProfile("MirrorReleased", MouseEvent.MouseUp, MouseButton.Left);
                // Further release profiles bind the same handler to left-button releases under the
                // ModifierKeyState values One, Two and Three.
                yield return new ModifierMouseProfile("MirrorReleased", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile("MirrorReleased", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile("MirrorReleased", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }

        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept())
            {
                return;
            }

            // Accept reaches the same commit as a click, through the same CanMirror check.
            MirrorAboutClosestEntity();
        }

        protected override bool CanAccept()
        {
            return CanMirror();
        }

        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("LMB", Pattern.Properties.Resources.MirrorToolHelpTextForLmb);
            yield return new HelpTextItem("Tab", Pattern.Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Pattern.Properties.Resources.ActivateSelectorHelpText);
        }
    }
}
