/*
 * Backs the background photo panel of the pattern editor. It loads a raster image chosen through a
 * file dialog or by drag and drop, turns it into a Direct2D bitmap element on the editor canvas,
 * and lets the user rotate, hide, fade, resample, rescale and remove it. Edits to visibility,
 * rotation, scale, the image file and its id are written as new BackgroundPhoto values into the
 * editable pattern through the undo/redo manager; the callbacks for those edits re-read the
 * pattern through InitializeFromPattern and ask the canvas to rebuild the visual. A rebuild
 * travels as a BuildBackgroundPhotoVisualParameter through Canvas.RequestChanges and returns in
 * the ChangesRequested handler, which is attached only after the editor has loaded. Slider moves
 * only retransform the element, and CommitRotation records the angle later; opacity lives in the
 * editor settings and the interpolation mode in this object, so neither is written to the pattern
 * here.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using SharpDX;
using SharpDX.Direct2D1;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Data;
using BitmapExtensions = Quaneren.Presentation.Core.ExtensionMethods.BitmapExtensions;

namespace Quaneren.Presentation.Pattern.Tools.Tracing
{
    /// <summary>
    /// View model for the background photo panel, exposing WPF-bindable properties and relay
    /// commands. Its plotting tool members from the header tool contract are inert: there is no
    /// tool list and the tool selector is collapsed.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public sealed class BackgroundPhotoEditor : ObservableObject, IEditingHeaderTool, IContextWithBindImage
    {
        /// <summary>
        /// Limits for the scale distance typed into the scaling dialog. ChangeScaling clamps the
        /// result into this range, so 0 becomes 0.001 and 5000 becomes 1000.
        /// </summary>
        public static readonly double MinimumScaleDistance = 0.001;

        public static readonly double MaximumScaleDistance = 1000.0;

        /// <summary>
        /// Used both for the open-file filter and for the drag-and-drop checks. Those checks
        /// compare only the end of the first dropped name, ignoring case.
        /// </summary>
        private static readonly string[] ImageFileExtensions = new[]
                                                               {
                                                                   ".jpg",
                                                                   ".jpeg",
                                                                   ".png",
                                                                   ".bmp",
                                                                   ".tiff",
                                                                   ".tif",
                                                                   ".gif"
                                                               };

        /// <summary>
        /// Built once for the type: one named filter for the image extensions, with the all-files
        /// entry placed last. Because OpenFileDialog.FilterIndex is 1-based, FilterIndex 1 in
        /// ImportImage preselects the image filter.
        /// </summary>
        private static readonly string ImportImageFileFilters =
            FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.Last, false,
                                                  extensionsByFilterName: new Dictionary<string, string[]>
                                                                          {
                                                                              {
                                                                                  Properties.Resources.
                                                                                      ImageFilesFilterName,
                                                                                  ImageFileExtensions
                                                                              }
                                                                          });

        /// <summary>
        /// The decoded image being shown. Null means there is no photo, which HasImage, CanZoom,
        /// CanChangeScaling and GetBounds all test for.
        /// </summary>
        private BitmapImage _bitmapImage;

        /// <summary>
        /// Working rotation in radians. During slider moves it runs ahead of
        /// BackgroundPhoto.ImageRotation until CommitRotation records it.
        /// </summary>
        private double _rotation;

        private RelayCommand<KeyEventArgs> _sliderPreviewKeyDownCommand;

        private RelayCommand<MouseButtonEventArgs> _sliderPreviewMouseUpCommand;

        /// <summary>
        /// Throws when the editor is null. Listening for length-unit changes lets the bindings
        /// re-read Rotation and ScaleDistance. The canvas change hook is attached in Editor_Loaded
        /// instead of here.
        /// </summary>
        public BackgroundPhotoEditor(IEditor editor)
        {
            Editor = editor ?? throw new ArgumentNullException(nameof(editor));

            Editor.Loaded += Editor_Loaded;

            Editor.EditingSource.SettingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;
        }

        /// <summary>
        /// Detaches itself before subscribing, so further Loaded events never attach
        /// Canvas_ChangesRequested a second time.
        /// </summary>
        private void Editor_Loaded(object sender, RoutedEventArgs e)
        {
            Editor.Loaded -= Editor_Loaded;

            Editor.Canvas.ChangesRequested += Canvas_ChangesRequested;
        }

        /// <summary>
        /// Only notifies the bindings; no value is recomputed.
        /// </summary>
        private void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => Rotation);
            RaisePropertyChanged(() => ScaleDistance);
        }

        /// <summary>
        /// Takes this tool's element off the canvas before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            ClearBackgroundPhotoVisual();

            base.Cleanup();
        }

        public string ImageName
            => "BackgroundTool";

        public int ImageWidth
            => 32;

        public int ImageHeight
            => 32;

        public string Name
            => Quaneren.Presentation.Core.Properties.Resources.BackgroundPhoto;

        public ReadOnlyCollection<Quaneren.Core.Plotting.Tool> AvailablePlottingTools
            => null;

        public Quaneren.Core.Plotting.Tool SelectedPlottingTool { get; set; }

        public Visibility PlottingToolVisibility
            => Visibility.Collapsed;

        public IEditor Editor { get; }

        public IPresentationSettingsSource SettingsSource
            => Editor.EditingSource.SettingsSource;

        public IEditorSettings EditorSettings
            => Editor.EditingSource.SettingsSource.PatternEditorSettings;

        /// <summary>
        /// Guid.Empty when no pattern is open and after RemoveImage. CanChangeScaling treats it as
        /// "no photo".
        /// </summary>
        public Guid BackgroundId
            => Editor.EditingSource.EditablePattern?.BackgroundId ?? Guid.Empty;

        /// <summary>
        /// While no pattern is open, each read returns a new default BackgroundPhoto. Reads are
        /// therefore never null, but two reads never return the same instance.
        /// </summary>
        public BackgroundPhoto BackgroundPhoto
            => Editor.EditingSource.EditablePattern?.BackgroundPhoto ?? new BackgroundPhoto();

        /// <summary>
        /// Prefers the referenced file and falls back to the copy in the project archive keyed by
        /// BackgroundId. A null result becomes a null BitmapImage in InitializeFromPattern.
        /// </summary>
        private Stream GetBackgroundPhotoStream()
            => BackgroundPhoto.GetImageFileStream() ?? BackgroundPhoto.GetArchiveImageStream(BackgroundId);

        public BitmapImage BitmapImage
        {
            get => _bitmapImage;
            private set
            {
                // HasImage is computed from this property, so it is notified as well.
                Set(() => BitmapImage, ref _bitmapImage, value);
                RaisePropertyChanged(() => HasImage);
            }
        }

        public bool HasImage
            => BitmapImage != null;

        /// <summary>
        /// The photo's canvas element. It is null until a visual is built and again after
        /// ClearBackgroundPhotoVisual, so every live update checks it first.
        /// </summary>
        public RenderDescription RenderDescription { get; private set; }

        private bool _isVisible = true;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                // Stores the field first. The change is then handed to the undo manager with
                // ReplaceBackgroundPhoto as the apply callback, the existing element is shown or
                // hidden directly, and the canvas renders.
                Set(() => IsVisible, ref _isVisible, value);

                var oldBackgroundPhoto = BackgroundPhoto;
                var newBackgroundPhoto = BackgroundPhoto.With(isVisible: _isVisible);

                var operationReport =
                    new BackgroundPhotoReport(Properties.Resources.ChangeBackgroundPhotoVisibilityUndoTitle,
                                              Properties.Resources.ChangeBackgroundPhotoVisibilityUndoDescription,
                                              oldBackgroundPhoto,
                                              newBackgroundPhoto);
                Editor.UndoRedoManager.SingleAction(oldBackgroundPhoto,
                                                    newBackgroundPhoto,
                                                    ReplaceBackgroundPhoto,
                                                    operationReport);

                if (RenderDescription != null)
                {
                    RenderDescription.IsVisible = value;
                    Editor.Canvas?.Render();
                }

                // CanZoom depends on IsVisible, so ZoomVisibility must be re-evaluated.
                RaisePropertyChanged(() => ZoomVisibility);
            }
        }

        /// <summary>
        /// Stored as a percentage in the editor settings, not in the pattern, so it gets no undo
        /// entry. The element receives the value divided by 100, so 40 becomes 0.4.
        /// </summary>
        public double Opacity
        {
            get => EditorSettings.BackgroundPhotoOpacity;
            set
            {
                EditorSettings.BackgroundPhotoOpacity = value;

                RaisePropertyChanged(() => Opacity);

                if (RenderDescription != null)
                {
                    RenderDescription.Element.Opacity = (float) EditorSettings.BackgroundPhotoOpacity / 100.0f;

                    Editor.Canvas?.Render();
                }
            }
        }

        /// <summary>
        /// Offset added by DisplaceImage on top of BackgroundPhoto.Location. RotateImage and both
        /// rebuild paths add it to the location, so it survives rebuilds without ever being written
        /// to the pattern.
        /// </summary>
        public Point2d ImageDisplacement { get; private set; }

        public void DisplaceImage(Point2d displacement)
        {
            if (RenderDescription == null) return;

            var bitmapElement = (BitmapElement) RenderDescription.Element;

            // The translation is multiplied after the existing transform, so it acts in canvas
            // space after scaling, rotation and mirroring. A displacement of (5, -2) moves the
            // image by exactly (5, -2) whatever its rotation.
            bitmapElement.Transform = bitmapElement.Transform * Matrix3x2.Translation(displacement.ToVector2());

            ImageDisplacement += displacement;
        }

        /// <summary>
        /// Recomputes the whole transform from the stored scale factor, Location plus
        /// ImageDisplacement, and the new angle, instead of composing with the old transform. The
        /// angle goes through ConstrainAngle before it is stored. Nothing is written to the pattern
        /// here; CommitRotation does that.
        /// </summary>
        public void RotateImage(double rotation, bool isRenderingFrame = true)
        {
            Set(() => Rotation, ref _rotation, rotation.ConstrainAngle(true));
            RaisePropertyChanged(() => SliderRotation);

            if (RenderDescription == null) return;

            var bitmapElement = (BitmapElement) RenderDescription.Element;

            // GetTransform needs the bitmap's size, so a disposed bitmap ends the update and
            // leaves the old transform in place.
            if (bitmapElement.WicBitmap.IsDisposed) return;

            bitmapElement.Transform = GetTransform(bitmapElement.WicBitmap.Size.Width,
                                                   bitmapElement.WicBitmap.Size.Height,
                                                   (float) BackgroundPhoto.ScaleFactor,
                                                   (float) _rotation,
                                                   (BackgroundPhoto.Location + ImageDisplacement).ToVector2());

            // While the thumb is dragged, continuous rendering is on (see IsDraggingSliderThumb),
            // so no explicit render is needed per step. Callers can also suppress the render with
            // isRenderingFrame.
            if (!_isDraggingSliderThumb && isRenderingFrame)
                Editor.Canvas?.Render();
        }

        /// <summary>
        /// Records _rotation as the photo's ImageRotation in one undo step. Nothing happens without
        /// a pattern, or when the angle differs from the stored one by less than 0.001 radians, so
        /// a commit with no real change adds no entry.
        /// </summary>
        public void CommitRotation()
        {
            if (Editor.EditingSource.EditablePattern == null) return;

            if (Math.Abs(_rotation - BackgroundPhoto.ImageRotation) < 0.001) return;

            var oldBackgroundPhoto = BackgroundPhoto;
            var newBackgroundPhoto = BackgroundPhoto.With(imageRotation: _rotation);

            var operationReport =
                new BackgroundPhotoReport(Properties.Resources.ChangeBackgroundPhotoRotationUndoTitle,
                                          Properties.Resources.ChangeBackgroundPhotoRotationUndoDescription,
                                          oldBackgroundPhoto,
                                          newBackgroundPhoto);
            Editor.UndoRedoManager.SingleAction(oldBackgroundPhoto,
                                                newBackgroundPhoto,
                                                ReplaceBackgroundPhoto,
                                                operationReport);
        }

        /// <summary>
        /// For typed values: rotates and commits in one go. Setting about 1.5708 (90 degrees) both
        /// retransforms the element and adds an undo step.
        /// </summary>
        public double Rotation
        {
            get => _rotation;
            set
            {
                RotateImage(value);
                CommitRotation();
            }
        }

        /// <summary>
        /// For the slider: it only rotates. The commit comes later from the key, mouse-up or
        /// drag-end paths, so single slider moves are not each recorded.
        /// </summary>
        public double SliderRotation
        {
            get => _rotation;
            set => RotateImage(value);
        }

        private void SliderPreviewKeyDown(KeyEventArgs e)
        {
            // PreviewKeyDown tunnels before the slider handles the key, so the new value has not
            // yet reached SliderRotation. Queuing CommitRotation at Background priority lets the
            // slider change and its binding update run first. Only the arrow and page keys, which
            // step the slider, trigger this.
            if (e.Key == Key.Up ||
                e.Key == Key.Down ||
                e.Key == Key.Left ||
                e.Key == Key.Right ||
                e.Key == Key.PageUp ||
                e.Key == Key.PageDown)
            {
                Application.Current.Dispatcher.BeginInvoke(new System.Action(CommitRotation), DispatcherPriority.Background);
            }
        }

        public RelayCommand<KeyEventArgs> SliderPreviewKeyDownCommand
            => _sliderPreviewKeyDownCommand ??
               (_sliderPreviewKeyDownCommand = new RelayCommand<KeyEventArgs>(SliderPreviewKeyDown));

        private void SliderPreviewMouseUp(MouseButtonEventArgs e)
        {
            // Commits on release only when the angle has moved at least SmallRotationChange (1
            // degree, about 0.01745 radians), so a click that shifts it by 0.5 degrees is not
            // committed here. The commit is queued at Background priority, like the key handler's.
            if (Math.Abs(_rotation - BackgroundPhoto.ImageRotation) >= SmallRotationChange)
                Application.Current.Dispatcher.BeginInvoke(new System.Action(CommitRotation), DispatcherPriority.Background);
        }

        public RelayCommand<MouseButtonEventArgs> SliderPreviewMouseUpCommand
            => _sliderPreviewMouseUpCommand ?? (_sliderPreviewMouseUpCommand =
                                                    new RelayCommand<MouseButtonEventArgs>(SliderPreviewMouseUp));

        /// <summary>
        /// Slider range and step sizes, all in radians. MaximumRotation is 359.99 degrees, about
        /// 6.2830.
        /// </summary>
        public double MinimumRotation
            => 0.0;

        public double MaximumRotation
            => CallabexMath.ToRadians(359.99);

        public double SmallRotationChange
            => CallabexMath.ToRadians(1.0);

        public double LargeRotationChange
            => CallabexMath.ToRadians(10.0);

        private bool _isDraggingSliderThumb;
        /// <summary>
        /// Turns continuous canvas rendering on for the length of a drag, which is why RotateImage
        /// skips its own render meanwhile. Ending the drag commits the rotation.
        /// </summary>
        public bool IsDraggingSliderThumb
        {
            get => _isDraggingSliderThumb;
            set
            {
                Set(() => IsDraggingSliderThumb, ref _isDraggingSliderThumb, value);

                Editor.Canvas?.EnableContinuousRendering(value);

                if (!value) CommitRotation();
            }
        }

        /// <summary>
        /// Maps the pattern-level mode to the Direct2D one. Any other enum value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static BitmapInterpolationMode GetSharpDxInterpolationMode(BackgroundPhotoInterpolationMode mode)
        {
            switch (mode)
            {
                case BackgroundPhotoInterpolationMode.NearestNeighbor:
                    return BitmapInterpolationMode.NearestNeighbor;
                case BackgroundPhotoInterpolationMode.LinearInterpolation:
                    return BitmapInterpolationMode.Linear;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Apply callback for interpolation undo steps. It writes the backing field through Set
        /// rather than the property setter, so no further undo entry is created, and then updates
        /// the live element if there is one.
        /// </summary>
        private void ChangeBackgroundPhotoVisualInterpolationMode(BackgroundPhotoInterpolationMode oldMode,
                                                                  BackgroundPhotoInterpolationMode newMode)
        {
            Set(() => SelectedInterpolationMode, ref _selectedInterpolationMode, newMode);

            if (RenderDescription == null) return;

            ((BitmapElement) RenderDescription.Element).InterpolationMode = GetSharpDxInterpolationMode(newMode);

            Editor.Canvas?.Render();
        }

        private BackgroundPhotoInterpolationMode _selectedInterpolationMode;
        public BackgroundPhotoInterpolationMode SelectedInterpolationMode
        {
            get => _selectedInterpolationMode;
            set
            {
                // The old mode is captured before Set overwrites the field, so it can be passed to
                // the undo manager. Storing first lets the binding see the new value at once.
                var oldMode = _selectedInterpolationMode;
                Set(() => SelectedInterpolationMode, ref _selectedInterpolationMode, value);

                if (oldMode == value) return;

                var operationReport =
                    new BackgroundPhotoReport(Properties.Resources.ChangeBackgroundPhotoSamplingUndoTitle,
                                              Properties.Resources.ChangeBackgroundPhotoSamplingUndoDescription,
                                              value);
                // ChangeBackgroundPhotoVisualInterpolationMode is the apply callback: it sets the
                // field again and switches the element's sampling mode.
                Editor.UndoRedoManager.SingleAction(oldMode,
                                                    value,
                                                    ChangeBackgroundPhotoVisualInterpolationMode,
                                                    operationReport);
            }
        }

        public double ScaleDistance
            => BackgroundPhoto.ScaleDistance;

        /// <summary>
        /// SharpDX matrices use row vectors, so the factors apply left to right: centre the image
        /// on the origin, rotate, scale uniformly, mirror y, then move to the location. For
        /// example, a 200 by 100 image at scale 2, rotation 0 and location (10, 5) takes pixel (0,
        /// 0) through (-100, -50), (-200, -100) and (-200, 100) to (-190, 105); pixel (200, 100)
        /// ends at (210, -95).
        /// </summary>
        private static Matrix3x2 GetTransform(int width,
                                              int height,
                                              float scaleFactor,
                                              float rotation,
                                              Vector2 location)
            => Matrix3x2.Translation(-width / 2.0f, -height / 2.0f) *
               Matrix3x2.Rotation(rotation) *
               Matrix3x2.Scaling(scaleFactor, scaleFactor) *
               Matrix3x2.Scaling(1.0f, -1.0f) *
               Matrix3x2.Translation(location);

        /// <summary>
        /// After removal RenderDescription is null, so the live updates do nothing until a visual
        /// is built again.
        /// </summary>
        private void ClearBackgroundPhotoVisual()
        {
            if (RenderDescription == null) return;

            Editor.Canvas.RemoveRenderDescription(RenderDescription, true);

            RenderDescription = null;
        }

        /// <summary>
        /// Runs from Canvas_ChangesRequested and uses only the values captured in the parameter.
        /// With a null image nothing is built, so after a clear the photo simply disappears; this
        /// is how removal shows on the canvas. Indexed 8-bit bitmaps are expanded to RGB before the
        /// WIC conversion.
        /// </summary>
        private void BuildBackgroundPhotoVisual(BuildBackgroundPhotoVisualParameter parameter)
        {
            if (parameter.BitmapImage == null) return;

            var drawingBitmap = parameter.BitmapImage.ToDrawingBitmap();
            if (drawingBitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                drawingBitmap = drawingBitmap.ToRgb();
            // Premultiplied alpha, as the pixels are copied in Format32bppPBGRA.
            var background = drawingBitmap.ToWicBitmap();
            // The source and destination rectangles both cover the full pixel size, so the whole
            // image is drawn and only the transform positions it.
            var bounds = new RectangleF(0.0f, 0.0f,
                                        drawingBitmap.Width, drawingBitmap.Height);
            var transform = GetTransform(drawingBitmap.Width, drawingBitmap.Height, parameter.ScaleFactor,
                                         parameter.Rotation, parameter.Location.ToVector2());
            var element = new BitmapElement(background, parameter.Opacity, transform, sourceRectangle: bounds,
                                            destinationRectangle: bounds)
                          {
                              InterpolationMode = GetSharpDxInterpolationMode(parameter.ImageInterpolationMode)
                          };
            // Visibility comes from the parameter, not from IsVisible, so a rebuild with
            // isVisibleOverride can show a photo that the pattern marks as hidden.
            RenderDescription = new RenderDescription(element)
                                {
                                    IsVisible = parameter.IsVisible,
                                    Flags =
                                        RenderDescriptionFlags.None
                                };

            Editor.Canvas.AddRenderDescription(RenderDescription);
        }

        /// <summary>
        /// Builds at once, instead of through a canvas request. The bound values are read inside
        /// Dispatcher.Invoke, so they are taken on the canvas's thread even when this method runs
        /// elsewhere. The clear happens first; a missing canvas or dispatcher then yields null data
        /// and nothing is built.
        /// </summary>
        public void BuildBackgroundPhotoVisual()
        {
            ClearBackgroundPhotoVisual();

            var data = Editor.Canvas?.Dispatcher?.Invoke(() =>
                                                             new
                                                                 {
                                                                     BitmapImage = BitmapImage,
                                                                     BackgroundPhoto = BackgroundPhoto,
                                                                     SelectedInterpolationMode =
                                                                         SelectedInterpolationMode,
                                                                     Opacity = Opacity
                                                                 });

            if (data?.BitmapImage == null) return;

            var parameter =
                new BuildBackgroundPhotoVisualParameter(data.BitmapImage,
                                                        data.BackgroundPhoto.Location + ImageDisplacement,
                                                        (float) data.BackgroundPhoto.ScaleFactor,
                                                        (float) data.BackgroundPhoto.ImageRotation,
                                                        (float) data.Opacity / 100.0f,
                                                        data.BackgroundPhoto.IsVisible,
                                                        data.SelectedInterpolationMode);

            BuildBackgroundPhotoVisual(parameter);
        }

        private void Canvas_ChangesRequested(object sender, ChangesRequested e)
        {
            // Only BuildBackgroundPhotoVisualParameter requests are handled; any other parameter
            // passes through untouched. Clearing before building keeps at most one photo element
            // on the canvas.
            switch (e.Parameter)
            {
                case BuildBackgroundPhotoVisualParameter parameter:
                {
                    ClearBackgroundPhotoVisual();

                    BuildBackgroundPhotoVisual(parameter);

                    break;
                }
            }
        }

        private void LoadImage(string fileName)
        {
            // A blank name or a missing file shows an error and changes nothing.
            if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName))
            {
                UniformMessageBox.ShowError(Editor.EditingSource.EditorWindow,
                                            string.Format(Quaneren.Presentation.Core.Properties.Resources
                                                              .FileDoesNotExist,
                                                          fileName));
                return;
            }

            var backgroundId = BackgroundId;
            // The id is kept only when the photo already has one and the same file name comes in
            // again. The comparison is ordinal, so "C:\a.png" and "c:\a.png" count as different
            // files and the second one gets a fresh Guid.
            if (BackgroundId == Guid.Empty || !BackgroundPhoto.FileName.Equals(fileName))
                backgroundId = Guid.NewGuid();

            // The id and the photo travel together in the undo data, so undo restores both.
            var oldData = new AddRemoveBackgroundPhotoUndoData(BackgroundId, BackgroundPhoto);
            var newData =
                new AddRemoveBackgroundPhotoUndoData(backgroundId, BackgroundPhoto.With(fileName));

            var operationReport =
                new BackgroundPhotoReport(Properties.Resources.BackgroundPhotoImportUndoTitle,
                                          Properties.Resources.BackgroundPhotoImportUndoDescription,
                                          oldData,
                                          newData);
            // The AddRemoveBackgroundPhotoUndoData overload of ReplaceBackgroundPhoto is chosen
            // from the argument types, and it also refreshes the command states.
            Editor.UndoRedoManager.SingleAction(oldData,
                                                newData,
                                                ReplaceBackgroundPhoto,
                                                operationReport);
        }

        private void ImportImage()
        {
            var openFileDialog = new OpenFileDialog {Filter = ImportImageFileFilters, FilterIndex = 1, Multiselect = false};

            var showDialogResult = openFileDialog.ShowDialog();
            // A null or false dialog result means the dialog was cancelled.
            if (!showDialogResult.HasValue || !showDialogResult.Value) return;

            LoadImage(openFileDialog.FileName);
        }

        private RelayCommand _importImageCommand;

        public RelayCommand ImportImageCommand
            => _importImageCommand ?? (_importImageCommand = new RelayCommand(ImportImage));

        /// <summary>
        /// Copies the pattern's state into the backing fields through Set, bypassing the property
        /// setters, so no undo entries are recorded. The missing-file message is optional because
        /// RebuildFromBackgroundPhoto enables it and other callers may not.
        /// </summary>
        public void InitializeFromPattern(bool showMissingFileMessage = false)
        {
            Set(() => IsVisible, ref _isVisible, BackgroundPhoto.IsVisible);
            Set(() => Rotation, ref _rotation, BackgroundPhoto.ImageRotation);
            RaisePropertyChanged(() => SliderRotation);
            RaisePropertyChanged(() => ScaleDistance);

            // When the referenced file is gone, the message is shown and the image is still loaded,
            // from the copy stored in the project archive when there is one.
            if (showMissingFileMessage && !string.IsNullOrWhiteSpace(BackgroundPhoto.FileName) &&
                !File.Exists(BackgroundPhoto.FileName))
            {
                UniformMessageBox.ShowError(Editor.EditingSource.EditorWindow,
                                            string.Format(Quaneren.Presentation.Core.Properties.Resources
                                                              .FileDoesNotExist,
                                                          BackgroundPhoto.FileName));
            }

            try
            {
                // The stream is disposed after decoding. Any exception from opening or decoding is
                // shown and leaves no image.
                using (var photoStream = GetBackgroundPhotoStream())
                    BitmapImage = photoStream?.LoadAsImage().Image;
            }
            catch (Exception ex)
            {
                UniformMessageBox.ShowError(Editor.EditingSource.EditorWindow, ex.Message);
                BitmapImage = null;
            }
        }

        /// <summary>
        /// Captures the current values, including ImageDisplacement and the live interpolation
        /// mode, and hands them to Canvas.RequestChanges; the canvas answers through
        /// Canvas_ChangesRequested. The overrides let ChangeScaling show the photo at scale 1 and
        /// visible without touching the pattern.
        /// </summary>
        public void RebuildBackgroundPhotoVisual(float? scaleFactorOverride = null, bool? isVisibleOverride = null)
        {
            var backgroundImage = BitmapImage;

            var location = BackgroundPhoto.Location + ImageDisplacement;
            var scaleFactor = scaleFactorOverride ?? (float) BackgroundPhoto.ScaleFactor;
            var rotation = (float) BackgroundPhoto.ImageRotation;
            var opacity = (float) Opacity / 100.0f;
            var isVisible = isVisibleOverride ?? BackgroundPhoto.IsVisible;
            var parameter =
                new BuildBackgroundPhotoVisualParameter(backgroundImage, location, scaleFactor, rotation, opacity,
                                                        isVisible, _selectedInterpolationMode);
            Editor.Canvas.RequestChanges(parameter);
        }

        /// <summary>
        /// Shared tail of the photo undo callbacks: reload from the pattern with the missing-file
        /// message enabled. When a canvas exists, it then requests the photo rebuild and lets the
        /// editor rebuild its other visuals.
        /// </summary>
        private void RebuildFromBackgroundPhoto()
        {
            InitializeFromPattern(true);

            if (Editor.Canvas == null) return;

            RebuildBackgroundPhotoVisual();

            Editor.RebuildVisuals(false);
        }

        /// <summary>
        /// Apply callback for photo-only edits (visibility, rotation, scaling); the background id
        /// stays unchanged.
        /// </summary>
        private void ReplaceBackgroundPhoto(BackgroundPhoto oldBackgroundPhoto, BackgroundPhoto newBackgroundPhoto)
        {
            Editor.EditingSource.EditablePattern =
                Editor.EditingSource.EditablePattern.With(backgroundPhoto: newBackgroundPhoto);

            RebuildFromBackgroundPhoto();

            RaisePropertyChanged(() => ScaleDistance);
        }

        private void ReplaceBackgroundPhoto(AddRemoveBackgroundPhotoUndoData oldData,
                                            AddRemoveBackgroundPhotoUndoData newData)
        {
            // Writes the id and the photo together. RemoveImageCommand and ChangeScalingCommand
            // depend on both, so their CanExecute is refreshed afterwards.
            Editor.EditingSource.EditablePattern =
                Editor.EditingSource.EditablePattern.With(backgroundId: newData.BackgroundId,
                                                          backgroundPhoto: newData.BackgroundPhoto);

            RebuildFromBackgroundPhoto();

            RemoveImageCommand.RaiseCanExecuteChanged();
            ChangeScalingCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Apply callback for removal and for its undo. Unlike the import callback, it refreshes
        /// only RemoveImageCommand.
        /// </summary>
        private void AddRemoveBackgroundPhoto(AddRemoveBackgroundPhotoUndoData oldData,
                                              AddRemoveBackgroundPhotoUndoData newData)
        {
            Editor.EditingSource.EditablePattern =
                Editor.EditingSource.EditablePattern.With(backgroundId: newData.BackgroundId,
                                                          backgroundPhoto: newData.BackgroundPhoto);

            RebuildFromBackgroundPhoto();

            RemoveImageCommand.RaiseCanExecuteChanged();
        }

        private void RemoveImage()
        {
            // Captures the pattern's current id and photo. Removal is expressed as a swap to
            // Guid.Empty and a default photo, so undo brings the captured pair back.
            var oldData = new AddRemoveBackgroundPhotoUndoData(Editor.EditingSource.EditablePattern);
            var newData = new AddRemoveBackgroundPhotoUndoData(Guid.Empty, new BackgroundPhoto());

            var operationReport = new BackgroundPhotoReport(Properties.Resources.RemoveBackgroundPhotoUndoTitle,
                                                            Properties.Resources.RemoveBackgroundPhotoUndoDescription,
                                                            oldData,
                                                            newData);
            Editor.UndoRedoManager.SingleAction(oldData,
                                                newData,
                                                AddRemoveBackgroundPhoto,
                                                operationReport);
        }

        /// <summary>
        /// False when no pattern is open.
        /// </summary>
        private bool CanRemoveImage()
            => Editor.EditingSource.EditablePattern?.HasValidBackgroundPhoto == true;

        private RelayCommand _removeImageCommand;

        public RelayCommand RemoveImageCommand => _removeImageCommand ??
                                                  (_removeImageCommand =
                                                      new RelayCommand(RemoveImage, CanRemoveImage));

        private static void DragOver(DragEventArgs e)
        {
            // The default drop effect is left alone when the data is a file drop whose first name
            // ends with an image extension, or when the list cannot be read as a string array; &&
            // binds tighter than ||. Everything else, including an empty list and non-file data,
            // is marked None and handled. For example, "scan.JPG" passes and "notes.txt" is
            // refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var fileNames = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (fileNames == null ||
                    fileNames.Length != 0 &&
                    ImageFileExtensions.Any(ext => fileNames[0].EndsWith(ext, StringComparison.OrdinalIgnoreCase)))
                    return;
            }

            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private RelayCommand<DragEventArgs> _dragOverCommand;

        public RelayCommand<DragEventArgs> DragOverCommand => _dragOverCommand ??
                                                              (_dragOverCommand =
                                                                  new RelayCommand<DragEventArgs>(DragOver));

        /// <summary>
        /// Stricter than DragOver: a null or empty list, or a first name without an image
        /// extension, is ignored. Only the first file is loaded.
        /// </summary>
        private void Drop(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
            if (!(e.Data.GetData(DataFormats.FileDrop) is string[] fileNames) || fileNames.Length == 0) return;
            if (!ImageFileExtensions.Any(ext => fileNames[0].EndsWith(ext, StringComparison.OrdinalIgnoreCase))) return;

            LoadImage(fileNames[0]);
        }

        private RelayCommand<DragEventArgs> _dropCommand;

        public RelayCommand<DragEventArgs> DropCommand => _dropCommand ?? (_dropCommand =
                                                              new RelayCommand<DragEventArgs>(Drop));

        /// <summary>
        /// Set by ChangeScaling to the dialog result after clamping.
        /// </summary>
        public double MarkerPlacementScaleDistance { get; private set; }

        /// <summary>
        /// Writes the distance and the factor in one undo step. A factor within 0.0001 of 1 gets
        /// the reset labels, so 1.00005 is recorded as a reset and 1.001 as a change.
        /// </summary>
        public void ChangeScaleDistanceAndFactor(double scaleDistance, double scaleFactor)
        {
            var oldBackgroundPhoto = BackgroundPhoto;
            var newBackgroundPhoto = BackgroundPhoto.With(scaleDistance: scaleDistance,
                                                          scaleFactor: scaleFactor);

            var operationReport = Math.Abs(scaleFactor - 1.0) < 0.0001
                ? new BackgroundPhotoReport(Properties.Resources.ResetBackgroundPhotoScaleFactorUndoTitle,
                                            Properties.Resources
                                                      .ResetBackgroundPhotoScaleFactorUndoDescription,
                                            oldBackgroundPhoto,
                                            newBackgroundPhoto)
                : new BackgroundPhotoReport(Properties.Resources.ChangeBackgroundPhotoScalingUndoTitle,
                                            Properties.Resources.ChangeBackgroundPhotoScalingUndoDescription,
                                            oldBackgroundPhoto,
                                            newBackgroundPhoto);
            Editor.UndoRedoManager.SingleAction(oldBackgroundPhoto,
                                                newBackgroundPhoto,
                                                ReplaceBackgroundPhoto,
                                                operationReport);
        }

        private void BackgroundPhotoMarkerPlacementTool_CloseRequested(object sender,
                                                                       CloseToolEventArgs e)
        {
            // Detaches itself from the tool that is closing. Only a cancel returns the user to the
            // background photo panel.
            var tool = (EditingTool) sender;
            tool.CloseRequested -= BackgroundPhotoMarkerPlacementTool_CloseRequested;

            if (e.ClosedBy == EditingToolClosedBy.Cancel)
                Editor.ActivatePanelContent(PanelContentType.BackgroundPhoto);
        }

        /// <summary>
        /// Cancels any active marker placement tool and asks for a scale distance; a null dialog
        /// result aborts. The shelving lambda reads RenderDescription when it runs, not when it is
        /// queued, so it picks up whatever element exists at that moment. Finally the marker
        /// placement tool becomes the editing tool and its closing is watched.
        /// </summary>
        private void ChangeScaling()
        {
            if (!CanChangeScaling()) return;

            (Editor.EditingSource.EditingTool as BackgroundPhotoMarkerPlacementTool)?.Cancel();

            var result = ChangeScalingDialog.ShowDialog(Editor.EditingSource.SettingsSource,
                                                        BackgroundPhoto.ScaleDistance);
            if (result == null) return;

            // Clamps into the allowed range: a typed 0.0001 becomes 0.001, and 2500 becomes 1000.
            MarkerPlacementScaleDistance = Math.Min(Math.Max(result.Value, MinimumScaleDistance), MaximumScaleDistance);

            // float.Epsilon is the smallest positive float, so these tests catch practically any
            // difference. When the distance changed, the photo is scaled or the photo is hidden,
            // it is shown at scale 1 and visible, without editing the pattern.
            if (Math.Abs(BackgroundPhoto.ScaleDistance - MarkerPlacementScaleDistance) >= float.Epsilon ||
                Math.Abs(BackgroundPhoto.ScaleFactor - 1.0) >= float.Epsilon || !BackgroundPhoto.IsVisible)
                RebuildBackgroundPhotoVisual(1.0f, true);

            Editor.Canvas.QueueDispatch(() =>
                                            Editor.Canvas.ShelveRenderDescriptions(new[] {RenderDescription}));

            Editor.EditingSource.EditingToolType = typeof(BackgroundPhotoMarkerPlacementTool);
            ((IClosableTool) Editor.EditingSource.EditingTool).CloseRequested +=
                BackgroundPhotoMarkerPlacementTool_CloseRequested;
        }

        /// <summary>
        /// Needs an archived id, a decoded image and no marker placement tool already active.
        /// </summary>
        private bool CanChangeScaling()
            => BackgroundId != Guid.Empty && HasImage &&
               Editor.EditingSource.EditingToolType != typeof(BackgroundPhotoMarkerPlacementTool);

        private RelayCommand _changeScalingCommand;

        public RelayCommand ChangeScalingCommand => _changeScalingCommand ?? (_changeScalingCommand =
                                                        new RelayCommand(ChangeScaling, CanChangeScaling));

        /// <summary>
        /// Box of the photo as stored, ignoring ImageDisplacement: pixel size times scale factor,
        /// centred on the origin, rotated by ImageRotation and moved to Location. For example, 400
        /// by 200 pixels at scale 0.5 give a 200 by 100 box around Location before rotation.
        /// Without an image or a photo it returns the unit square.
        /// </summary>
        public RectangularBounds GetBounds(BackgroundPhoto backgroundPhoto)
        {
            if (BitmapImage == null || backgroundPhoto == null) return RectangularBounds.UnitSquare;

            return backgroundPhoto.Location +
                   RectangularBounds
                       .Centered(BitmapImage.PixelWidth * backgroundPhoto.ScaleFactor,
                                 BitmapImage.PixelHeight * backgroundPhoto.ScaleFactor).Rotate(backgroundPhoto
                                                                                                   .ImageRotation);
        }

        public RectangularBounds GetBounds() => GetBounds(BackgroundPhoto);

        private void Zoom()
        {
            // Does nothing unless there is a visible image; otherwise the canvas zooms to the
            // stored bounds.
            if (!CanZoom()) return;

            Editor.Canvas.ZoomTo((GetBounds().ToRectangleF()));
        }

        private bool CanZoom()
            => BitmapImage != null &&
               IsVisible;

        private RelayCommand _zoomCommand;

        public RelayCommand ZoomCommand => _zoomCommand ?? (_zoomCommand =
                                               new RelayCommand(Zoom, CanZoom));

        /// <summary>
        /// Shows the zoom control only when there is a visible image.
        /// </summary>
        public Visibility ZoomVisibility
            => CanZoom()
                   ? Visibility.Visible
                   : Visibility.Collapsed;
    }
}
