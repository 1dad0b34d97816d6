/*
 * Rotates the current selection so that one chosen entity in it (the source) ends up parallel to
 * an entity outside it (the destination), then commits the rotated copies as a single undoable
 * replacement. Hover detection drives the flow: SelectionAssistant_ClosestEntityChanged previews a
 * hovered, selected, supported entity as a possible source, or, once a source is set, a hovered
 * unselected one as the destination. Mouse press and release route to SelectEntity, which either
 * makes the hovered entity the source or applies the alignment. The three RenderDescriptions lists
 * record which rendered elements were restyled so the matching Clear methods can restore them.
 * GeneratedEntityCache holds the rotated clones built for the preview, so a click reuses them
 * instead of computing them again. When a background photo is present and the rotate option is on,
 * previews rotate the photo relative to _backgroundPhotoRotation, and clearing the preview or
 * cleaning up the tool returns it to that angle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using ProfileData = Quaneren.Presentation.Core.Inputs.ProfileData;
using CoreResources = Quaneren.Presentation.Core.Properties.Resources;
using Resources = Quaneren.Presentation.Pattern.Properties.Resources;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AlignParallelTool : EditingTool
    {
        /// <summary>
        /// The reference entity whose angle the selection is turned away from. Only
        /// UseClosestEntityAsSource sets it. It is reset to null when an edit completes, when the
        /// selection becomes empty, or when it drops out of the selection.
        /// </summary>
        private Entity? _selectedSourceEntity;
        /// <summary>
        /// The photo angle that previews are measured from and restored to. After the constructor,
        /// only the undo and redo actions of a committed alignment change it.
        /// </summary>
        private double _backgroundPhotoRotation;
        private bool _isRotatingBackgroundPhoto;
        /// <summary>
        /// Elements currently drawn dotted as a possible source. They are kept so
        /// ClearPreviewForPossibleSource can reset their stroke style and opacity.
        /// </summary>
        private readonly RenderDescriptions _sourceRenderDescriptions = new RenderDescriptions();
        /// <summary>
        /// Elements drawn dashed to mark the committed source. They stay styled until the source is
        /// replaced or cleared.
        /// </summary>
        private readonly RenderDescriptions _selectedSourceRenderDescriptions = new RenderDescriptions();
        /// <summary>
        /// Elements of the hovered destination, drawn with a widened highlight stroke.
        /// </summary>
        private readonly RenderDescriptions _destinationRenderDescriptions = new RenderDescriptions();

        /// <summary>
        /// Settings must be loaded before the three toggles at the end are copied from it. The
        /// ClosestEntityChanged subscription made here is removed in Cleanup.
        /// </summary>
        public AlignParallelTool(IEditor editor)
            : base(
                editor,
                "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/align?section=align-parallel",
                EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.AllowEntitySelection,
                int.MaxValue,
                SelectionVisibilityFlags.GeometryPointsExceptHandles)
        {
            Settings = this.GetSettings<AlignParallelToolSettings>(true);

            SelectionAssistant.ClosestEntityChanged += SelectionAssistant_ClosestEntityChanged;

            SelectionCenterPoint.IsEnabled = false;

            // A press only arms the tool by entering ButtonPressed; the matching release does the
            // actual work in SelectEntityReleased.
            ProfileManager.AddProfiles(SelectEntityPressedProfiles, SelectEntityPressed);
            ProfileManager.AddProfiles(SelectEntityReleasedProfiles, SelectEntityReleased);

            SelectionAssistant.InstallDefaultSelectionActions(this);

            InstallAction(new CutEntities(editor, false));
            InstallAction(new CopyEntities(editor, false));
            InstallAction(new PasteEntities(editor, false));
            InstallAction(new ClearPseudoClipboard(editor, false));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));
            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));

            // Restore the toggles saved from an earlier use of the tool. Cleanup writes them back
            // to Settings.
            _isRotatingBackgroundPhoto = Settings.IsRotatingBackgroundPhoto;
            _isShowingPreview = Settings.IsShowingPreview;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

            // Baseline captured once, so every preview rotation is absolute from this angle rather
            // than stacked on top of the previous preview.
            _backgroundPhotoRotation = BackgroundPhotoEditor.Rotation;
        }

        /// <summary>
        /// Unsubscribes first so no hover event can build a new preview while the tool is being
        /// torn down. It then undoes preview effects, persists the toggles and calls the base
        /// cleanup last.
        /// </summary>
        public override void Cleanup()
        {
            SelectionAssistant.ClosestEntityChanged -= SelectionAssistant_ClosestEntityChanged;

            // Previews only rotate the photo when both conditions hold, so the photo is only put
            // back under the same conditions.
            if (BackgroundPhotoEditor.HasImage && _isRotatingBackgroundPhoto)
                BackgroundPhotoEditor.RotateImage(_backgroundPhotoRotation, false);

            // All three highlight sets are reset inside one canvas request, so their styles are
            // restored together.
            Canvas.RequestChanges(new LocalFunctionParameter(() =>
            {
                ClearPreviewForPossibleSource();
                ClearPreviewForPossibleDestination();
                ClearPreviewForSelectedSource();
            }));

            Settings.IsRotatingBackgroundPhoto = _isRotatingBackgroundPhoto;
            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

            base.Cleanup();
        }

        public override string Name => CoreResources.AlignParallelTool;

        public override string Description => CoreResources.AlignParallelToolDescription;

        public override string ImageName => "AlignParallel";

        public AlignParallelToolSettings Settings { get; }

        /// <summary>
        /// Changing this toggle does not move the photo immediately. The new value is read the next
        /// time a preview is built, cleared or committed.
        /// </summary>
        public bool IsRotatingBackgroundPhoto
        {
            get => _isRotatingBackgroundPhoto;
            set => Set(() => IsRotatingBackgroundPhoto, ref _isRotatingBackgroundPhoto, value);
        }

        public bool IsRotatingBackgroundPhotoEnabled => BackgroundPhotoEditor.HasImage;

        /// <summary>
        /// Detection uses the selector tool's configured range, so hovering picks up entities at
        /// the same distance as in that tool.
        /// </summary>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            return new SelectionAssistantConfiguration {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = this.GetSettings<SelectorToolSettings>(true).EntityDetectionRange
            };
        }

        /// <summary>
        /// For ellipses, points, fonts, text and rectangles, the center point is hidden in the
        /// visual preview. All other types keep every geometry point.
        /// </summary>
        protected override bool ShouldVisualPreviewGeometryPointBeHidden(Entity? entity, GeometryPoint geometryPoint)
        {
            switch (entity)
            {
                case EllipseEntity _:
                case PointEntity _:
                case FontEntity _:
                case TextEntity _:
                case RectangleEntity _:
                    return geometryPoint.PointType == GeometryPointType.Center;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Panning or zooming moves entities under a still cursor, so the closest entity is
        /// detected again.
        /// </summary>
        protected override void Viewer_ViewChanged(object? sender, EventArgs e)
        {
            base.Viewer_ViewChanged(sender, e);
            SelectionAssistant.Detect(null);
        }

        /// <summary>
        /// On leaving the None state, a held Space key clears the preview. Otherwise, returning to
        /// None resets detection before re-detecting. After a pan ends, detection simply runs
        /// again.
        /// </summary>
        protected override void Editor_CurrentStateChanged(object? sender, StateEventArgs e)
        {
            base.Editor_CurrentStateChanged(sender, e);

            switch (e.PreviousState)
            {
                case None _:
                    if (Keyboard.IsKeyDown(Key.Space))
                        ClearVisualPreview();
                    else if (e.CurrentState is None)
                    {
                        SelectionAssistant.ClearDetectionState();
                        SelectionAssistant.Detect(null);
                    }
                    break;
                case States.Pan _:
                    SelectionAssistant.Detect(null);
                    break;
            }
        }

        /// <summary>
        /// Once the aligned copies have replaced the originals, the stored source no longer belongs
        /// to the selection. It is dropped along with every preview, including the dashed source
        /// highlight.
        /// </summary>
        protected override void Editor_ChangesCompleted(object? sender, ChangesCompletedEventArgs e)
        {
            base.Editor_ChangesCompleted(sender, e);
            _selectedSourceEntity = null;
            ClearVisualPreview();
            Canvas.RequestChanges(new LocalFunctionParameter(ClearPreviewForSelectedSource));
        }

        protected override void Editor_SelectedChanged(object? sender, EventArgs e)
        {
            base.Editor_SelectedChanged(sender, e);

            // With nothing selected there is nothing to align, so every highlight and the visual
            // preview are removed together.
            if (!EntityVisuals.SelectedInteractive.Any())
            {
                Canvas.RequestChanges(new LocalFunctionParameter(() =>
                {
                    ClearPreviewForPossibleSource();
                    ClearPreviewForPossibleDestination();
                    ClearPreviewForSelectedSource();
                    DestroyVisualPreview();
                }));

                _selectedSourceEntity = null;
            }
            else
            {
                // Clear the preview for the selected source if the source is no longer part of the selection.
                if (!(_selectedSourceEntity is null) && !GetSelectedEntities<Entity>().Contains(_selectedSourceEntity))
                {
                    Canvas.RequestChanges(new LocalFunctionParameter(ClearPreviewForSelectedSource));
                    _selectedSourceEntity = null;
                }

                // Re-evaluates the hovered entity against the new selection, because the selection
                // decides whether it counts as a source or a destination candidate.
                SelectionAssistant_ClosestEntityChanged(null, EventArgs.Empty);
            }

            RaiseRequirementProperties();
        }

        /// <summary>
        /// Decides which entities can serve as source or destination. Open polylines and splines,
        /// and Bezier shapes, qualify only when their ends are more than 0.011 apart. For example,
        /// an open polyline from (0,0) to (0,0.005) is rejected, and so is any closed polyline or
        /// spline.
        /// </summary>
        private static bool IsSupportedEntityForAlignment(Entity? entity)
        {
            switch (entity)
            {
                case LineEntity _:
                case DiscreteEntity _:
                case RectangleEntity _:
                case EllipseEntity _:
                case ArcEntity _:
                case CircleEntity _:
                    return true;
                case PolyEntity p when !p.IsClosed && !p.Start.IsWithinCircle(p.End, 0.011):
                case SplineEntity s when !s.IsClosed && !s.Start.IsWithinCircle(s.End, 0.011):
                case BezierEntity b when !b.Start.IsWithinCircle(b.End, 0.011):
                case BezierGroupEntity bg when !bg.Start.IsWithinCircle(bg.End, 0.011):
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Restores the default stroke and full opacity, then empties the list so a repeated call
        /// does nothing.
        /// </summary>
        private void ClearPreviewForPossibleSource()
        {
            if (!_sourceRenderDescriptions.Any())
                return;

            _sourceRenderDescriptions.AllGeometry(e =>
            {
                e.ClearStrokeStyle();
                e.Opacity = 1;
            });

            _sourceRenderDescriptions.Clear();
        }

        private void ClearPreviewForSelectedSource()
        {
            if (!_selectedSourceRenderDescriptions.Any())
                return;

            _selectedSourceRenderDescriptions.AllGeometry(e =>
            {
                e.ClearStrokeStyle();
                e.Opacity = 1;
            });

            _selectedSourceRenderDescriptions.Clear();
        }

        /// <summary>
        /// First queues removal of the previous hover highlights and the visual preview. It then
        /// styles the hovered entity and its perimeter visuals in a second request, so the old
        /// styles are reset before the new ones are applied.
        /// </summary>
        private void PreviewPossibleSource()
        {
            Canvas.RequestChanges(new LocalFunctionParameter(ClearPreviewForPossibleSource), new LocalFunctionParameter(ClearPreviewForPossibleDestination), new DestroyVisualPreviewParameter());

            if (SelectionAssistant.ClosestEntity is null)
                return;

            // A separate collection is built here, so the deferred lambda styles exactly the
            // elements gathered now.
            var renderDescriptions = new RenderDescriptions(EntityVisuals[SelectionAssistant.ClosestEntity].EntityRenderDescriptions);

            if (PerimeterVisuals.TryGetValue(SelectionAssistant.ClosestEntity, out var entityPerimeterVisuals))
                renderDescriptions.AddRange(entityPerimeterVisuals.SelectMany(i => i.Value.EntityRenderDescriptions));

            Canvas.RequestChanges(new LocalFunctionParameter(() =>
            {
                // The custom dash array {2, 1} alternates a dash of two stroke widths with a gap
                // of one. This dotted look sets a candidate apart from the plain dashes of the
                // committed source.
                var strokeProperties = new SharpDX.Direct2D1.StrokeStyleProperties { DashStyle = SharpDX.Direct2D1.DashStyle.Custom };
                renderDescriptions.AllGeometry(e =>
                {
                    e.StrokeStyle = new SharpDX.Direct2D1.StrokeStyle(ResourceManager.Direct2DFactory, strokeProperties, new[] { 2, 1.0f });
                    e.Opacity = PreviewOpacity;
                });

                // The elements are recorded only after they are styled, so
                // ClearPreviewForPossibleSource restores exactly what was changed.
                _sourceRenderDescriptions.AddRange(renderDescriptions);
            }));
        }

        /// <summary>
        /// Returns the destination highlight to a width of 1 taken from the view.
        /// </summary>
        private void ClearPreviewForPossibleDestination()
        {
            if (!_destinationRenderDescriptions.Any())
                return;

            _destinationRenderDescriptions.AllGeometry(element =>
            {
                element.StrokeWidth = 1;
                element.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromView;
            });

            _destinationRenderDescriptions.Clear();
        }

        /// <summary>
        /// Rectangles, ellipses and discrete entities use their stored rotation. A circle has no
        /// direction and yields 0. Other continuous entities use the direction from Start to End,
        /// so a line from (0,0) to (3,0) gives the angle of (3,0). The rectangle, ellipse and
        /// circle cases come first, so they keep their own rule even if those types derive from the
        /// later base types.
        /// </summary>
        private static double GetAngle(Entity entity)
        {
            switch (entity)
            {
                case RectangleEntity rectangle:
                    return rectangle.Rotation;
                case EllipseEntity ellipse:
                    return ellipse.Rotation;
                case CircleEntity _:
                    return 0;
                case ContinuousEntity continuousEntity:
                    return (continuousEntity.End - continuousEntity.Start).Angle;
                case DiscreteEntity discreteEntity:
                    return discreteEntity.Rotation;
                default:
                    throw new ArgumentOutOfRangeException(nameof(entity), "Entity of type " + entity.GetType().Name + " is unsupported.");
            }
        }

        /// <summary>
        /// theta is the source angle minus the destination angle. For example, a source at 30 and a
        /// destination at 10 give theta 20, and the selection is then rotated by -20 so the source
        /// lands on 10. A null source falls to GetAngle's default branch, where entity.GetType()
        /// throws NullReferenceException.
        /// </summary>
        private static double GetTheta(Entity? sourceEntity, Entity destinationEntity)
        {
            return GetAngle(sourceEntity!) - GetAngle(destinationEntity);
        }

        /// <summary>
        /// Each entity's own pivot for the rotation: the center of its bounds for continuous
        /// entities and its Center for discrete ones. Any other type throws.
        /// </summary>
        private static Point2d GetAlignmentEntityCenter(Entity entity)
        {
            switch (entity)
            {
                case ContinuousEntity continuousEntity:
                    return continuousEntity.GetBounds().Center;
                case DiscreteEntity discreteEntity:
                    return discreteEntity.Center;
                default:
                    throw new ArgumentOutOfRangeException(nameof(entity), "Entity of type " + entity.GetType().Name + " is unsupported.");
            }
        }

        /// <summary>
        /// This is a lazy iterator: nothing is computed until it is enumerated, and every caller
        /// materializes it with ToReadOnly. The input is enumerated once. The result is empty when
        /// there are no entities or when |theta| is below 0.001, and callers read that as already
        /// parallel. Each entity is cloned, so the originals stay intact for the replacement
        /// report. Each clone is turned by -theta about its own pivot, and the pivot is moved to
        /// where rotating about the group center (or the origin) puts it, so the whole group
        /// rotates rigidly.
        /// </summary>
        public static IEnumerable<Entity> GetAlignedEntities(IEnumerable<Entity> entities, Entity? sourceEntity, Entity destinationEntity, bool isRotatingAboutCenter = true)
        {
            var enumeratedEntities = entities as IList<Entity> ?? entities.ToList();
            if (!enumeratedEntities.Any())
                yield break;

            // Bounds are taken over all entities before the loop, so every entity rotates about
            // the same shared center.
            var editedGeometryBounds = new RectangularBounds(enumeratedEntities);

            var theta = GetTheta(sourceEntity, destinationEntity);
            if (Math.Abs(theta) < 0.001)
                yield break;

            foreach (var entity in enumeratedEntities)
            {
                var alignmentEntityCenter = GetAlignmentEntityCenter(entity);

                // Calculate transform for the destination position per iteration above.
                var translatedPoint = alignmentEntityCenter.RotateAbout(isRotatingAboutCenter ? editedGeometryBounds.Center : Point2d.Zero, -theta);

                // Compose transform.
                var transform = new Transform2d();
                transform.Translate(-alignmentEntityCenter); // Move to origin.
                transform.Rotate(-theta); // Rotate onto destination.
                transform.Translate(translatedPoint); // Move to destination.

                // The rotation is applied to a clone; the caller's entity is not transformed.
                var editedEntity = entity.Clone();
                editedEntity.Transform(transform);

                yield return editedEntity;
            }
        }

        /// <summary>
        /// Builds the rotated clones for the hovered destination, optionally rotates the photo by
        /// the same angle, then highlights the destination and, if enabled, rebuilds the visual
        /// preview.
        /// </summary>
        private void PreviewPossibleDestination()
        {
            Canvas.RequestChanges(new LocalFunctionParameter(ClearPreviewForPossibleSource), new LocalFunctionParameter(ClearPreviewForPossibleDestination));

            // Without a background photo the selection turns about its own bounds center. With a
            // photo, it turns about the world origin instead.
            GeneratedEntityCache = GetAlignedEntities(EntityVisuals.SelectedInteractive, _selectedSourceEntity, SelectionAssistant.ClosestEntity!, !BackgroundPhotoEditor.HasImage).ToReadOnly();

            // If the resulting alignment entities is empty, then it means the the two entities have theta equals to zero.
            if (GeneratedEntityCache.Count == 0)
            {
                // A null cache marks that no preview exists, so a later click computes the
                // alignment afresh.
                GeneratedEntityCache = null;

                // An earlier preview may have rotated the photo for another destination, so it is
                // returned to the baseline.
                if (BackgroundPhotoEditor.HasImage && _isRotatingBackgroundPhoto)
                    BackgroundPhotoEditor.RotateImage(_backgroundPhotoRotation, false);

                return;
            }

            // Rotate the kit photo background along with the to-be aligned entities.
            if (BackgroundPhotoEditor.HasImage && _isRotatingBackgroundPhoto)
                BackgroundPhotoEditor.RotateImage(_backgroundPhotoRotation + GetTheta(_selectedSourceEntity, SelectionAssistant.ClosestEntity!), false);

            // Cache destination entity render descriptions for later use.
            var renderDescriptions = EntityVisuals[SelectionAssistant.ClosestEntity!].EntityRenderDescriptions.ToList();

            // Canvas changes.
            Canvas.RequestChanges(GetDestinationPreviewChanges().ToArray());

            IEnumerable<object> GetDestinationPreviewChanges()
            {
                yield return new LocalFunctionParameter(() =>
                {
                    _destinationRenderDescriptions.AddRange(renderDescriptions);
                    _destinationRenderDescriptions.AllGeometry(element =>
                    {
                        element.StrokeWidth = StrokeHighlightSize;
                        element.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromView;
                    });
                });

                // The rotated-clone preview is only drawn when the preview toggle is on. The
                // destination highlight is applied either way.
                if (IsShowingPreview)
                    yield return new RebuildVisualPreviewParameter(GetVisualDataSource(null), GeneratedEntityCache, PreviewBuildOptions, true, true, 1f, true);
            }
        }

        /// <summary>
        /// Drops the cached clones, returns the photo to the baseline and removes hover highlights
        /// and the visual preview. The committed source's dashed highlight is left in place.
        /// </summary>
        private void ClearVisualPreview()
        {
            GeneratedEntityCache = null;

            if (BackgroundPhotoEditor.HasImage && _isRotatingBackgroundPhoto)
                BackgroundPhotoEditor.RotateImage(_backgroundPhotoRotation, false);

            Canvas.RequestChanges(new LocalFunctionParameter(ClearPreviewForPossibleSource), new LocalFunctionParameter(ClearPreviewForPossibleDestination), new DestroyVisualPreviewParameter());
            RaiseRequirementProperties();
        }

        /// <summary>
        /// Ignored while busy. A hovered selected, supported entity that is not the current source
        /// becomes a source candidate. A hovered unselected, supported entity becomes a destination
        /// candidate once a source exists. Anything else, such as hovering the current source
        /// itself, clears the preview.
        /// </summary>
        private void SelectionAssistant_ClosestEntityChanged(object? sender, EventArgs e)
        {
            if (IsBusy)
                return;

            var closestEntity = SelectionAssistant.ClosestEntity;
            if (closestEntity is null)
            {
                ClearVisualPreview();
                return;
            }

            if (EntityVisuals[closestEntity].IsSelected && !ReferenceEquals(closestEntity, _selectedSourceEntity) && IsSupportedEntityForAlignment(closestEntity))
            {
                PreviewPossibleSource();
                RaiseRequirementProperties();
            }
            else if (!EntityVisuals[closestEntity].IsSelected && _selectedSourceEntity is not null && IsSupportedEntityForAlignment(closestEntity))
            {
                PreviewPossibleDestination();
                RaiseRequirementProperties();
            }
            else
                ClearVisualPreview();
        }

        #region Input handlers

        /// <summary>
        /// A press is ignored when hovering an unselected entity before any source is set, because
        /// a click there could do nothing. In every other case it arms ButtonPressed so the release
        /// reaches SelectEntity.
        /// </summary>
        private void SelectEntityPressed(ProfileData data)
        {
            if (IsBusy || SelectionAssistant.ClosestEntity is not null && !EntityVisuals.SelectedInteractive.Contains(SelectionAssistant.ClosestEntity) && _selectedSourceEntity is null)
                return;

            CurrentState = new ButtonPressed(true);
        }

        public IEnumerable<Quaneren.Presentation.Core.Inputs.Profile> SelectEntityPressedProfiles
        {
            get
            {
                yield return new MouseProfile(nameof(SelectEntityPressed), MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }
        }

        /// <summary>
        /// Callers have already checked that ClosestEntity is not null. The possible-source styling
        /// is removed, any earlier dashed source is restored inline, and the new source is drawn
        /// dashed at full opacity.
        /// </summary>
        private void UseClosestEntityAsSource()
        {
            _selectedSourceEntity = SelectionAssistant.ClosestEntity;
            var renderDescriptions = new RenderDescriptions(EntityVisuals[_selectedSourceEntity!].EntityRenderDescriptions);
            if (PerimeterVisuals.TryGetValue(_selectedSourceEntity!, out var entityPerimeterVisuals))
                renderDescriptions.AddRange(entityPerimeterVisuals.SelectMany(i => i.Value.EntityRenderDescriptions));

            Canvas.RequestChanges(new LocalFunctionParameter(ClearPreviewForPossibleSource), new LocalFunctionParameter(() =>
            {
                // Same restore as ClearPreviewForSelectedSource, but done inside this request so
                // the old source is reset before the new one is styled.
                if (_selectedSourceRenderDescriptions.Any())
                {
                    _selectedSourceRenderDescriptions.AllGeometry(e =>
                    {
                        e.ClearStrokeStyle();
                        e.Opacity = 1;
                    });

                    _selectedSourceRenderDescriptions.Clear();
                }

                var strokeProperties = new SharpDX.Direct2D1.StrokeStyleProperties { DashStyle = SharpDX.Direct2D1.DashStyle.Dash };
                renderDescriptions.AllGeometry(e =>
                {
                    e.ClearStrokeStyle();
                    e.StrokeStyle = new SharpDX.Direct2D1.StrokeStyle(ResourceManager.Direct2DFactory, strokeProperties);
                    e.Opacity = 1.0f;
                });

                _selectedSourceRenderDescriptions.AddRange(renderDescriptions);
            }));

            // Deferred at Background priority, so the return to None happens after the current
            // input handling finishes. If Canvas.Dispatcher is null, the state is not reset here.
            Canvas.Dispatcher?.BeginInvoke(new System.Action(() => { CurrentState = new None(); }), DispatcherPriority.Background);
            RaiseRequirementProperties();
        }

        /// <summary>
        /// Handles a click. If the hovered entity is a selected, supported entity other than the
        /// source, it becomes the source. Otherwise, with a source set and a supported hovered
        /// entity, the selection is replaced by its aligned copies.
        /// </summary>
        private void SelectEntity()
        {
            if (SelectionAssistant.ClosestEntity is not null && !ReferenceEquals(SelectionAssistant.ClosestEntity, _selectedSourceEntity) && GetSelectedEntities<Entity>().Contains(SelectionAssistant.ClosestEntity) && IsSupportedEntityForAlignment(SelectionAssistant.ClosestEntity!))
            {
                UseClosestEntityAsSource();
                return;
            }

            // Called before the remaining checks, so every path from here leaves the ButtonPressed
            // state.
            Idle();
            // A click on the source itself passes this check. Its theta is 0, so the alignment
            // below comes back empty and nothing changes.
            if (_selectedSourceEntity is null || SelectionAssistant.ClosestEntity is null || !IsSupportedEntityForAlignment(SelectionAssistant.ClosestEntity))
                return;

            // The geometry only containing the new entities after the alignment.
            // If a visual preview exists, then use the cache information.
            var alteredEntities = GeneratedEntityCache ?? GetAlignedEntities(EntityVisuals.SelectedInteractive, _selectedSourceEntity, SelectionAssistant.ClosestEntity, !BackgroundPhotoEditor.HasImage).ToReadOnly();
            // An empty result means the shapes are already parallel within 0.001, so no edit is
            // recorded.
            if (alteredEntities.Count == 0)
            {
                GeneratedEntityCache = null;
                return;
            }

            // The unedited geometry.
            var unalteredEntities = EntityVisuals.SelectedInteractive.ToReadOnly();

            // theta here is the rotation actually applied to the entities, the negative of
            // GetTheta.
            var theta = -GetTheta(_selectedSourceEntity, SelectionAssistant.ClosestEntity);
            // These values are captured now, so the undo and redo closures use this moment's photo
            // state regardless of later changes to the fields.
            var isImageEdited = BackgroundPhotoEditor.HasImage && _isRotatingBackgroundPhoto;
            var undoPhotoRotation = _backgroundPhotoRotation;
            var report = new AlignParallelToolReport(unalteredEntities, alteredEntities,
                _selectedSourceEntity, SelectionAssistant.ClosestEntity,
                isImageEdited
                    ? () =>
                    {
                        // Undo returns the photo to the pre-alignment angle and makes it the new
                        // preview baseline.
                        BackgroundPhotoEditor.RotateImage(undoPhotoRotation, true);
                        _backgroundPhotoRotation = undoPhotoRotation;
                    }
                    : (System.Action?)null,
                isImageEdited
                    ? () =>
                    {
                        // Redo applies baseline minus theta, which equals baseline plus GetTheta.
                        // For example, a baseline of 5 and GetTheta of 20 give theta -20 and a
                        // photo angle of 25, the same as the preview showed.
                        BackgroundPhotoEditor.RotateImage(undoPhotoRotation - theta, true);
                        _backgroundPhotoRotation = undoPhotoRotation - theta;
                    }
                    : (System.Action?)null);

            ReplaceEntities(unalteredEntities, alteredEntities, report, false, true);
        }

        /// <summary>
        /// A release after an armed press runs SelectEntity. A marquee release is left to the base
        /// class. Any other state returns to idle.
        /// </summary>
        private void SelectEntityReleased(ProfileData? data)
        {
            switch (CurrentState)
            {
                case ButtonPressed _:
                    SelectEntity();
                    return;
                case MarqueeSelecting _:
                    // Handled by Standard Editor Actions in base class.
                    return;
            }
            Idle();
        }

        /// <summary>
        /// A left-button release, with no modifier or with any of the listed modifier states,
        /// reaches the same handler.
        /// </summary>
        public IEnumerable<Quaneren.Presentation.Core.Inputs.Profile> SelectEntityReleasedProfiles
        {
            get
            {
                yield return new MouseProfile(nameof(SelectEntityReleased), MouseEvent.MouseUp, MouseButton.Left);
                yield return new ModifierMouseProfile(nameof(SelectEntityReleased), MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(nameof(SelectEntityReleased), MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(nameof(SelectEntityReleased), MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }

        #endregion Input handlers

        /// <summary>
        /// Alignment is committed directly by the click in SelectEntity, so the generic accept path
        /// does nothing and is never available.
        /// </summary>
        protected override void Accept(ProfileData? data = null) { }
        protected override bool CanAccept() => false;

        #region Bindable properties

        public bool HasSelectedElements => EntityVisuals.SelectedInteractive.Any();

        public bool HasSelectedSource => _selectedSourceEntity is not null;

        /// <summary>
        /// Ready requires a selection, a source, and a hovered entity outside the selection. The
        /// hovered entity's type is not checked here.
        /// </summary>
        public bool IsAlignmentReady => HasSelectedElements && HasSelectedSource && SelectionAssistant.ClosestEntity is not null && !GetSelectedEntities<Entity>().Contains(SelectionAssistant.ClosestEntity);

        /// <summary>
        /// Called after every change that can affect the three bound requirement flags, so the
        /// panel's bindings refresh together.
        /// </summary>
        private void RaiseRequirementProperties()
        {
            RaisePropertyChanged(() => HasSelectedElements);
            RaisePropertyChanged(() => HasSelectedSource);
            RaisePropertyChanged(() => IsAlignmentReady);
        }

        #endregion Bindable properties

        #region Help text

        /// <summary>
        /// Lists the mouse and key hints shown for this tool: left mouse button for aligning, Tab
        /// for properties focus, Esc for the selector.
        /// </summary>
        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("LMB", Resources.AlignParallelToolHelpTextForLmb, null);
            yield return new HelpTextItem("Tab", Resources.FocusPropertiesHelpText, null);
            yield return new HelpTextItem("Esc", Resources.ActivateSelectorHelpText, null);
        }

        #endregion Help text
    }
}
