/*
 * Implements an editing tool that rotates the selected entities by an angle about one of three
 * pivots: each entity's own centre, the centre of the selection's bounds, or a user-chosen point,
 * optionally turning the background photo along with them. The constructor restores state from
 * RotateToolSettings, and Cleanup writes it back. Every property change or preset goes through
 * RebuildVisualPreview, which computes the rotated copies, caches them in GeneratedEntityCache and
 * previews them on the canvas. Accept later reuses that cache, or recomputes it, to replace the
 * selection. In Point mode, modifier keys switch between snapping the pivot (Ctrl) and clicking a
 * new pivot (Shift+Alt).
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using Quaneren.Presentation.Pattern.Tools.Tracing;
using Quaneren.Presentation.Pattern.Visuals;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [Obfuscation(Exclude = true)]
    public sealed class RotateTool : EditingTool
    {
        private readonly TargetVisual _centerMarker;
        private const float CenterMarkerSize = 10;
        private const float CenterMarkerStrokeWidth = 1.5f;

        private double _backgroundPhotoRotation;
        private double _rotation;
        private RotateAbout _rotateAbout;
        private Point2d _rotateAboutPoint;
        private bool _isRotatingBackgroundPhoto;
        private double? _rotationPreset;
        private RelayCommand<String> _previewRotationCommand;
        private RelayCommand _clearRotationPresetCommand;

        /// <summary>
        /// Registers the snapping and pivot-changing mouse profiles and the standard selection
        /// actions, then copies the saved settings into fields. It keeps the photo's current
        /// rotation as the base that previews and resets are measured from. It ends with a preview
        /// build so the restored rotation shows at once.
        /// </summary>
        public RotateTool(IEditor editor) : base(editor, "https://help.vendor.example/docs/pattern-editor/design-tab/action-tools/rotate/", EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectUnusableEntityTypes | EditingToolFlags.AllowEntitySelection | EditingToolFlags.DimUnusableEntityTypes, Int32.MaxValue, SelectionVisibilityFlags.GeometryPointsExceptHandles)
        {
            Settings = GetSettings<RotateToolSettings>();
            SnapController.LimitsChanged += SnapController_LimitsChanged;
            ProfileManager.AddProfiles(SnapToClosestInteractivePointProfiles, SnapToClosestInteractivePoint);
            ProfileManager.AddProfiles(ChangeCenterProfiles, ChangeCenter);

            SelectionAssistant.InstallDefaultSelectionActions(this);
            // The selection's own centre point is turned off; the pivot is shown by _centerMarker
            // instead.
            SelectionCenterPoint.IsEnabled = false;

            InstallAction(new CutEntities(editor));
            InstallAction(new CopyEntities(editor));
            InstallAction(new PasteEntities(editor));
            InstallAction(new ClearPseudoClipboard(editor));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));
            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));
            InstallAction(new Quaneren.Presentation.Pattern.Actions.RotateEntitiesAboutCenter(editor));
            InstallAction(new Quaneren.Presentation.Pattern.Actions.RotateEntitiesAboutCentroid(editor));
            InstallAction(new CommitRotatedEntitiesAboutCenter(editor));
            InstallAction(new CommitRotatedEntitiesAboutCentroid(editor));

            _rotation = Settings.Rotation;
            _rotateAbout = Settings.RotateAbout;
            _rotateAboutPoint = Settings.RotateAboutPoint;
            _isRotatingBackgroundPhoto = Settings.IsRotatingBackgroundPhoto;
            _isShowingPreview = Settings.IsShowingPreview;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
            _backgroundPhotoRotation = BackgroundPhotoEditor.Rotation;

            // The marker object always exists, but it is drawn only while the pivot mode is Point.
            _centerMarker = new TargetVisual(Canvas, CenterMarkerSize, CenterMarkerStrokeWidth, Brushes.Common[PatternBrush.GuidePoint]);
            if (_rotateAbout == RotateAbout.Point)
                _centerMarker.Create(new[] { new PreviewPoint(_rotateAboutPoint) });

            RebuildVisualPreview();

        }

        /// <summary>
        /// Puts the background photo back to its base rotation, so an unaccepted preview turn does
        /// not stay visible. It then saves the tool's state to Settings so the next instance starts
        /// the same way.
        /// </summary>
        public override void Cleanup()
        {
            _centerMarker.Cleanup();
            SnapController.LimitsChanged -= SnapController_LimitsChanged;
            if (BackgroundPhotoEditor.HasImage)
                BackgroundPhotoEditor.RotateImage(_backgroundPhotoRotation, true);
            Settings.Rotation = _rotation;
            Settings.RotateAbout = _rotateAbout;
            Settings.RotateAboutPoint = _rotateAboutPoint;
            Settings.IsRotatingBackgroundPhoto = _isRotatingBackgroundPhoto;
            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;
            base.Cleanup();
        }

        public override String Name { get { return Quaneren.Presentation.Core.Properties.Resources.RotateTool; } }
        public override String Description { get { return Quaneren.Presentation.Core.Properties.Resources.RotateToolDescription; } }
        public override String ImageName { get { return "IncrementalRotate"; } }
        public RotateToolSettings Settings { get; }

        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            return new SelectionAssistantConfiguration()
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = GetSettings<SelectorToolSettings>().EntityDetectionRange,
                DetectInteractivePoints = false
            };
        }

        /// <summary>
        /// Changing the angle refreshes the accept command's state and rebuilds the preview.
        /// </summary>
        public Double Rotation
        {
            get => _rotation;
            set
            {
                Set(() => Rotation, ref _rotation, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Raises change notices for the three radio-style booleans and the photo option, because
        /// all of them are derived from this one field.
        /// </summary>
        public RotateAbout RotateAbout
        {
            get => _rotateAbout;
            set
            {
                Set(() => RotateAbout, ref _rotateAbout, value);
                RaisePropertyChanged(() => IsRotatingAboutElementCenter);
                RaisePropertyChanged(() => IsRotatingAboutBoundsCenter);
                RaisePropertyChanged(() => IsRotatingAboutPointCenter);
                RaisePropertyChanged(() => IsRotatingBackgroundPhotoEnabled);

                switch (value)
                {
                    // Element mode cannot turn the photo. The flag is cleared through the field,
                    // so the IsRotatingBackgroundPhoto setter and its own preview rebuild do not
                    // run, and the photo is reset here instead.
                    case RotateAbout.Element:
                        Set(() => IsRotatingBackgroundPhoto, ref _isRotatingBackgroundPhoto, false);
                        if (BackgroundPhotoEditor.HasImage)
                            BackgroundPhotoEditor.RotateImage(_backgroundPhotoRotation, true);
                        _centerMarker.Cleanup();
                        break;
                    case RotateAbout.Bounds:
                        _centerMarker.Cleanup();
                        break;
                    case RotateAbout.Point:
                        _centerMarker.Create(new[] { new PreviewPoint(RotateAboutPoint) });
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }
                // Runs once after the switch, for every pivot mode.
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Radio-button style: a false value is ignored, so only the option being checked changes
        /// the mode. The same holds for the two properties below.
        /// </summary>
        public bool IsRotatingAboutElementCenter
        {
            get => _rotateAbout == RotateAbout.Element;
            set
            {
                if (!value)
                    return;
                RotateAbout = RotateAbout.Element;
            }
        }

        public bool IsRotatingAboutBoundsCenter
        {
            get => _rotateAbout == RotateAbout.Bounds;
            set
            {
                if (!value)
                    return;
                RotateAbout = RotateAbout.Bounds;
            }
        }

        public bool IsRotatingAboutPointCenter
        {
            get => _rotateAbout == RotateAbout.Point;
            set
            {
                if (!value)
                    return;
                RotateAbout = RotateAbout.Point;
            }
        }

        /// <summary>
        /// Also notifies RotateAboutX and RotateAboutY, which are computed from this point. The
        /// marker moves only when the pivot mode is Point.
        /// </summary>
        public Point2d RotateAboutPoint
        {
            get => _rotateAboutPoint;
            set
            {
                Set(() => RotateAboutPoint, ref _rotateAboutPoint, value);
                RaisePropertyChanged(() => RotateAboutX);
                RaisePropertyChanged(() => RotateAboutY);
                RebuildVisualPreview();

                if (RotateAbout == RotateAbout.Point)
                    _centerMarker.Create(new[] { new PreviewPoint(RotateAboutPoint) });
            }
        }

        /// <summary>
        /// Each coordinate setter builds a new point and goes through RotateAboutPoint, so the
        /// preview and marker update too.
        /// </summary>
        public Double RotateAboutX
        {
            get => RotateAboutPoint.X;
            set => RotateAboutPoint = new Point2d(value, RotateAboutPoint.Y);
        }

        public Double RotateAboutY
        {
            get => RotateAboutPoint.Y;
            set => RotateAboutPoint = new Point2d(RotateAboutPoint.X, value);
        }

        /// <summary>
        /// Turning the option off puts the photo back to its base rotation. Turning it on relies on
        /// the preview rebuild to apply the offset.
        /// </summary>
        public Boolean IsRotatingBackgroundPhoto
        {
            get => _isRotatingBackgroundPhoto;
            set
            {
                Set(() => IsRotatingBackgroundPhoto, ref _isRotatingBackgroundPhoto, value);
                if (!value)
                    BackgroundPhotoEditor.RotateImage(_backgroundPhotoRotation, !IsShowingPreview || !CanAccept());

                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// The photo option can be used only when there is an image and the pivot is Bounds or
        /// Point.
        /// </summary>
        public bool IsRotatingBackgroundPhotoEnabled => BackgroundPhotoEditor.HasImage && _rotateAbout != RotateAbout.Element;

        public bool IsChangingAboutPoint => CurrentState is DuplicateToolChangePointState;

        public bool IsSnappingAboutPoint => SnapController.Mode is CursorPointMode;

        /// <summary>
        /// Returns false while busy, so the modifier handler falls through to disabling snapping.
        /// Otherwise it enables Ctrl cursor-point snapping.
        /// </summary>
        private Boolean EnableSnapping()
        {
            if (IsBusy)
                return false;

            SnapController.Enable(new CursorPointMode(ModifierFlags.Ctrl));
            RaisePropertyChanged(() => IsSnappingAboutPoint);

            return true;
        }
        private void DisableSnapping()
        {
            SnapController.Disable();
            RaisePropertyChanged(() => IsSnappingAboutPoint);
        }

        /// <summary>
        /// Refused while busy or while any snap mode is active, so Ctrl snapping and Shift+Alt
        /// pivot picking never run together.
        /// </summary>
        private Boolean EnableChangeCenterState()
        {
            if (IsBusy || SnapController.Mode != null)
                return false;

            CurrentState = new DuplicateToolChangePointState();
            RaisePropertyChanged(() => IsChangingAboutPoint);
            SetCursor(Cursors.Cross);

            return true;
        }
        /// <summary>
        /// Returns the tool to idle and clears the cross cursor.
        /// </summary>
        private void DisableChangeCenterState()
        {
            Idle();
            RaisePropertyChanged(() => IsChangingAboutPoint);
            SetCursor(String.Empty);
        }

        /// <summary>
        /// Applies only in Point mode. The key combination must match exactly: Ctrl alone starts
        /// snapping, and Shift+Alt alone enters pivot picking. For example, releasing Ctrl leaves
        /// no modifier flags, so no case matches and snapping is switched off.
        /// </summary>
        protected override void Editor_CurrentModifierFlagsChanged(object sender, EventArgs e)
        {
            base.Editor_CurrentModifierFlagsChanged(sender, e);

            if (RotateAbout != RotateAbout.Point)
                return;

            switch (CurrentModifierFlags)
            {
                case ModifierFlags.Ctrl when EnableSnapping():
                    return;
                case ModifierFlags.Shift | ModifierFlags.Alt when EnableChangeCenterState():
                    return;
            }
            // Reached when no case matched or the matching enable call refused.
            DisableSnapping();
            if (CurrentState is DuplicateToolChangePointState)
                DisableChangeCenterState();
        }

        /// <summary>
        /// After the view changes, the same snap mode is enabled again through the canvas dispatch
        /// queue, so snapping is rebuilt for the new view.
        /// </summary>
        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            var mode = SnapController.Mode;
            if (mode is null)
                return;

            Canvas.QueueDispatch(new System.Action(() => SnapController.Enable(mode)));
        }

        /// <summary>
        /// If the photo is turning, its location is the pivot whatever the mode. Element returns a
        /// placeholder because TryRotateEntity uses each entity's bounds centre in that mode.
        /// Bounds with no entities falls back to the pattern's centre.
        /// </summary>
        private Point2d GetCenter(ReadOnlyCollection<Entity> entities)
        {
            if (EditingSource.EditablePattern.BackgroundPhoto != null && BackgroundPhotoEditor.HasImage && _isRotatingBackgroundPhoto)
                return EditingSource.EditablePattern.BackgroundPhoto.Location;
            switch (_rotateAbout)
            {
                case RotateAbout.Element:
                    return Point2d.Zero;
                case RotateAbout.Bounds:
                    return entities.Any() ? new RectangularBounds(entities).Center : EditingSource.EditablePattern.GetCenter();
                case RotateAbout.Point:
                    return _rotateAboutPoint;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Works on a clone, so the source entity is never changed. When it does not turn about a
        /// given point, a circle is returned as the same instance and reported as not rotated,
        /// because turning it about its own centre would leave it unchanged.
        /// </summary>
        private static Boolean TryRotateEntity(Entity entity, Double angle, Point2d aboutPoint, Boolean isRotatingAboutPoint, out Entity result)
        {
            if (!isRotatingAboutPoint && entity is CircleEntity)
            {
                result = entity;
                return false;
            }

            var preview = entity.Clone();
            // Without a given point, each entity turns about its own bounds centre.
            var rotatePoint = isRotatingAboutPoint ? aboutPoint : preview.GetBounds().Center;
            // The pivot is moved to the origin, rotated and moved back. For example, with a pivot
            // at (10,10), a point at (12,10) becomes offset (2,0), is rotated about the origin,
            // then shifted by (10,10), so it stays 2 units from the pivot.
            var transform = new Transform2d();
            transform.Translate(-rotatePoint);
            transform.Rotate(angle);
            transform.Translate(rotatePoint);
            preview.Transform(transform);
            result = preview;

            return true;
        }

        private (ReadOnlyCollection<Entity> rotated, ReadOnlyCollection<Entity> untouched) GetRotatedEntities(ReadOnlyCollection<Entity> entities)
        {
            // A preset from PreviewRotationCommand, when set, replaces the stored angle.
            var rotation = _rotationPreset ?? _rotation;
            var center = GetCenter(entities);
            // With only one entity, Bounds rotates it about its own bounds centre, which is the
            // same pivot the selection bounds would give, unless the photo turns along, when the
            // photo's location is used. Element always uses each entity's own
            // centre, so the point from GetCenter is ignored there.
            var isPivotOnPhoto = EditingSource.EditablePattern.BackgroundPhoto != null && BackgroundPhotoEditor.HasImage && _isRotatingBackgroundPhoto;
            var rotateAboutPoint = _rotateAbout == RotateAbout.Point || (_rotateAbout == RotateAbout.Bounds && (entities.Count > 1 || isPivotOnPhoto));
            var rotatedEntities = new List<Entity>();
            var untouchedEntities = new List<Entity>();

            foreach (var entity in entities)
            {
                if (TryRotateEntity(entity, rotation, center, rotateAboutPoint, out var result))
                    rotatedEntities.Add(result);
                else
                    untouchedEntities.Add(result);
            }

            // Entities that were not turned keep their original instances in the second list.
            return (rotatedEntities.AsReadOnly(), untouchedEntities.AsReadOnly());
        }

        /// <summary>
        /// Clears the cache first, so Accept never picks up a result that no longer matches the
        /// current settings, even on the early returns.
        /// </summary>
        protected override void RebuildVisualPreview()
        {
            GeneratedEntityCache = null;
            if (!IsInitialized)
                return;
            var rotateBackground = BackgroundPhotoEditor.HasImage && _isRotatingBackgroundPhoto;
            var entities = GetSelectedEntities<Entity>().ToReadOnly();
            // With no selection, the preview turned off or nothing acceptable, the photo goes back
            // to its base rotation and the preview is removed.
            if (!entities.Any() || !IsShowingPreview || !CanAccept())
            {
                if (rotateBackground)
                    BackgroundPhotoEditor.RotateImage(_backgroundPhotoRotation, true);
                Canvas.RequestChanges(new DestroyVisualPreviewParameter());
                return;
            }
                
            // The photo shows the base minus the angle. For example, with a base of 0.5 and an
            // angle of 0.2, the photo is drawn at 0.3.
            if (rotateBackground)
                BackgroundPhotoEditor.RotateImage(_backgroundPhotoRotation - (_rotationPreset ?? _rotation), true);

            (var rotatedEntities, var untouchedEntities) = GetRotatedEntities(entities);
            // The cache holds rotated entities first, then untouched ones. Accept builds the same
            // order when it has to recompute.
            GeneratedEntityCache = rotatedEntities.Concat(untouchedEntities).ToReadOnly();
            Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(), rotatedEntities, PreviewBuildOptions, true, true));
        }

        protected override Boolean CheckHidingVisualPreviewGeometryPoints => true;

        /// <summary>
        /// Hides the centre point of the listed entity types in the preview. Circles have it hidden
        /// only in Element mode.
        /// </summary>
        protected override Boolean ShouldVisualPreviewGeometryPointBeHidden(Entity entity, GeometryPoint geometryPoint)
        {
            switch (entity)
            {
                case EllipseEntity _:
                case FontEntity _:
                case TextEntity _:
                case BarcodeEntity _:
                case PointEntity _:
                case RectangleEntity _:
                    return geometryPoint.PointType == GeometryPointType.Center;
                case CircleEntity _ when _rotateAbout == RotateAbout.Element:
                    return geometryPoint.PointType == GeometryPointType.Center;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Uses the cached preview result when present, so the accepted geometry matches what was
        /// shown; otherwise it computes the result fresh.
        /// </summary>
        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept())
                return;

            var selectedEntities = GetSelectedEntities<Entity>().ToReadOnly();
            var rotatedEntities = GeneratedEntityCache;
            if (rotatedEntities == null)
            {
                (var rotated, var untouched) = GetRotatedEntities(selectedEntities);
                rotatedEntities = rotated.Concat(untouched).ToReadOnly();
            }
            if (rotatedEntities.Count == 0)
                return;

            var rotation = _rotationPreset ?? _rotation;
            var rotateBackground = BackgroundPhotoEditor.HasImage && _isRotatingBackgroundPhoto;
            // Captures the photo's base rotation before the replace. The report gets one delegate
            // that sets _backgroundPhotoRotation back to this value, and one that sets it to this
            // value minus the angle.
            var backgroundPhotoCenter = _backgroundPhotoRotation;
            var report = new RotateToolReport(selectedEntities,
                                              rotatedEntities,
                                              rotation,
                                              _rotateAbout != RotateAbout.Element,
                                              rotateBackground
                                                  ? () => _backgroundPhotoRotation = backgroundPhotoCenter
                                                  : null,
                                              rotateBackground
                                                  ? () => _backgroundPhotoRotation = backgroundPhotoCenter - rotation
                                                  : null);

            // The selected entities are replaced by the cached list, then the photo's rotation is
            // committed.
            ReplaceEntities(selectedEntities, rotatedEntities, report);
            if (rotateBackground)
                BackgroundPhotoEditor.CommitRotation();
        }

        /// <summary>
        /// Refused while busy. In Element mode, a selection made only of circles has nothing to
        /// turn. An empty selection also fails through the final Any check.
        /// </summary>
        protected override Boolean CanAccept()
        {
            if (IsBusy)
                return false;
            var selectedEntities = GetSelectedEntities<Entity>().ToList();
            // A lone circle has no visible rotation unless it turns about a picked point, so
            // otherwise there is nothing to accept.
            if (_rotateAbout != RotateAbout.Point && selectedEntities.Count == 1 && selectedEntities.First() is CircleEntity)
                return false;
            if (_rotateAbout == RotateAbout.Element)
            {
                if (selectedEntities.All(e => e is CircleEntity))
                    return false;
            }
            return selectedEntities.Any();
        }

        /// <summary>
        /// Parses degrees with double.TryParse and stores radians; for example, "90" becomes about
        /// 1.5708. Text that does not parse leaves the current preset unchanged.
        /// </summary>
        private void PreviewRotation(String value)
        {
            if (!Double.TryParse(value, out var result))
                return;

            _rotationPreset = result.ToRadians();
            RebuildVisualPreview();
        }

        public RelayCommand<String> PreviewRotationCommand => _previewRotationCommand ?? (_previewRotationCommand = new RelayCommand<String>(PreviewRotation));

        /// <summary>
        /// Drops the preset, so the preview goes back to the stored Rotation.
        /// </summary>
        private void ClearRotationPreset()
        {
            _rotationPreset = null;
            RebuildVisualPreview();
        }

        public RelayCommand ClearRotationPresetCommand => _clearRotationPresetCommand ?? (_clearRotationPresetCommand = new RelayCommand(ClearRotationPreset));

        /// <summary>
        /// Does nothing unless a snap mode is active. Otherwise it snaps to the tracked cursor
        /// point.
        /// </summary>
        private void SnapToClosestInteractivePoint(ProfileData data)
        {
            if (SnapController.Mode == null)
                return;
            SnapController.Snap(InputEventManager.TrackedPoint);
        }

        /// <summary>
        /// Mouse moves with exactly one Ctrl key held, in two mouse-button state combinations.
        /// </summary>
        public IEnumerable<Profile> SnapToClosestInteractivePointProfiles
        {
            get
            {
                yield return new ModifierMouseProfile("SnapToClosestInteractivePoint", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
                yield return new ModifierMouseProfile("SnapToClosestInteractivePoint", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Works only while picking the pivot or while snapping. It takes the snapped target when
        /// cursor-point snapping is on, otherwise the release point converted to canvas
        /// coordinates. The snap is reset afterwards, so the next pick starts fresh.
        /// </summary>
        private void ChangeCenter(ProfileData data)
        {
            if (!(CurrentState is DuplicateToolChangePointState || CurrentState is SnapCursor))
                return;

            RotateAboutPoint = SnapController.Mode is CursorPointMode ? SnapController.TargetCanvasPosition : Canvas.Viewer.GetCanvasPoint(InputEventManager.ReleasePoint.ToVector2()).ToPoint2d();
            _centerMarker.Create(new[] { new PreviewPoint(RotateAboutPoint) });

            if (SnapController.Mode is CursorPointMode)
                SnapController.Reset();
        }

        /// <summary>
        /// A left click with Shift+Alt held on the same side, or with one Ctrl key held.
        /// </summary>
        public IEnumerable<Profile> ChangeCenterProfiles
        {
            get
            {
                yield return new ModifierMouseProfile("ChangeCenter", MouseEvent.MouseDown, MouseButton.Left, new[] { Key.LeftShift, Key.LeftAlt }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile("ChangeCenter", MouseEvent.MouseDown, MouseButton.Left, new[] { Key.RightShift, Key.RightAlt }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile("ChangeCenter", MouseEvent.MouseDown, MouseButton.Left, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        protected override IEnumerable<Object> GetHelpTextItems()
        {
            yield return new HelpTextItem("Tab", Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Properties.Resources.ActivateSelectorHelpText);
        }

        /// <summary>
        /// Shows the editor's warning while the snap controller reports that its snap points are
        /// limited, and hides it otherwise.
        /// </summary>
        private void SnapController_LimitsChanged(object sender, SnapControllerLimitsChangedEventArgs e)
        {
            EditingSource.SnapLimitWarningVisibility = e.IsSnapPointsLimited ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
    }
}
