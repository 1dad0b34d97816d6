using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Imaging.Actions;
using Quaneren.Vision;
using Plugin.HideShot.Editor;
using Plugin.HideShot.Editor.Actions;
using Plugin.HideShot.Properties;
using Plugin.HideShot.Settings;
using Bitmap = System.Drawing.Bitmap;

namespace Plugin.HideShot.Perimeter
{
    /// <summary>
    /// View model of the hide perimeter window: places the hide and background markers on the
    /// photo, finds the hide's outline from them, drives the paint, grade, erase and colour
    /// picking tools, and on Done hands back the perimeter and zones in table positions with the
    /// paint strokes.
    /// </summary>
    public sealed class HidePerimeterWindowContext : ObservableObject
    {
        private readonly HideShotSourcesContainer _sources;
        private readonly HidePerimeterContainer _oldContainer;
        private bool _isStarted;
        private bool _isInitialized;
        private Point2d _perimeterHideLocation = Point2d.InvalidPoint;
        private Point2d _perimeterBackgroundLocation = Point2d.InvalidPoint;

        public HidePerimeterWindowContext(HideShotSourcesContainer sources, HidePerimeterContainer oldContainer)
        {
            _sources = sources;
            _oldContainer = oldContainer;
            Settings = sources.HideShotSettings;

            Editor = new HidePerimeterEditor(sources.ToolMap, Settings)
            {
                ImageProcessor = sources.VisionSystemUtility,
                BackgroundImage = LoadImage(HideShotConstants.TempImageFileName)
            };

            Editor.AddActions(
                new Zoom(Editor),
                new ZoomIn(Editor),
                new ZoomOut(Editor),
                new ZoomAll(Editor),
                new EnableZooming(Editor),
                new DisableZooming(Editor),
                new EnablePanning(Editor),
                new DisablePanning(Editor),
                new Pan(Editor),
                new Undo(Editor),
                new Redo(Editor),
                new HoverOnHideVisual(Editor),
                new SelectElement(Editor),
                new DeselectAllElements(Editor),
                new EnableStickyDrag(Editor),
                new DisableStickyDrag(Editor),
                new DragMarkers(Editor),
                new CommitDraggedElements(Editor));

            Editor.Completed += Editor_Completed;
            Editor.ElementCollectionChanged += Editor_ElementCollectionChanged;
            Editor.StatusChanged += (s, e) => RaisePropertyChanged(() => Status);
            Settings.PaintBrushSizeChanged += Settings_PaintBrushSizeChanged;
            Settings.PaintToolBrushTypeChanged += Settings_PaintToolBrushTypeChanged;
            Settings.SelectedGradeChanged += Settings_SelectedGradeChanged;
        }

        private void Settings_PaintBrushSizeChanged(object sender, EventArgs e) => RaisePropertyChanged(() => PaintBrushSize);

        private void Settings_PaintToolBrushTypeChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsSquareBrush);
            RaisePropertyChanged(() => IsCircleBrush);
        }

        private void Settings_SelectedGradeChanged(object sender, EventArgs e) => RaisePropertyChanged(() => SelectedGrade);

        /// <summary>
        /// The settings outlive the window: their handlers are detached and the editor released.
        /// </summary>
        public void Cleanup()
        {
            Settings.PaintBrushSizeChanged -= Settings_PaintBrushSizeChanged;
            Settings.PaintToolBrushTypeChanged -= Settings_PaintToolBrushTypeChanged;
            Settings.SelectedGradeChanged -= Settings_SelectedGradeChanged;
            Editor.Completed -= Editor_Completed;
            Editor.ElementCollectionChanged -= Editor_ElementCollectionChanged;
            Editor.Cleanup();
        }

        #region Properties

        public HidePerimeterEditor Editor { get; }

        public IHideShotSettings Settings { get; }

        public string Status => Editor.Status;

        /// <summary>
        /// The photo came from the camera only when a device was handed over; a photo taken from
        /// HideShot's Temp folder cannot be retaken.
        /// </summary>
        public bool CanRetakePicture => _sources.Device != null;

        public IReadOnlyList<Grade> Grades => Grade.AvailableHideGrades;

        public Grade SelectedGrade
        {
            get => Grades.FirstOrDefault(g => g.Id == Settings.SelectedGrade) ?? Grades.FirstOrDefault();
            set
            {
                if (value != null)
                    Settings.SelectedGrade = value.Id;
            }
        }

        public double PaintBrushSize
        {
            get => Settings.PaintBrushSize;
            set => Settings.PaintBrushSize = Math.Max(HideShotSettings.MinimumPaintBrushSize, Math.Min(HideShotSettings.MaximumPaintBrushSize, value));
        }

        public bool IsSquareBrush
        {
            get => Settings.PaintToolBrushType == BrushType.Square;
            set => Settings.PaintToolBrushType = value ? BrushType.Square : BrushType.Circle;
        }

        public bool IsCircleBrush
        {
            get => Settings.PaintToolBrushType == BrushType.Circle;
            set => IsSquareBrush = !value;
        }

        public bool AutomaticallyRefreshPerimeter
        {
            get => Settings.AutomaticallyRefreshPerimeter;
            set
            {
                Settings.AutomaticallyRefreshPerimeter = value;
                RaisePropertyChanged(() => AutomaticallyRefreshPerimeter);
                if (value)
                    RefreshPerimeter();
            }
        }

        /// <summary>
        /// Set by Done; null while the window is open or after a cancel.
        /// </summary>
        public HidePerimeterContainer Result { get; private set; }

        /// <summary>
        /// Raised by Done and Cancel with the dialog result the window closes with.
        /// </summary>
        public event EventHandler<bool> CloseRequested;

        #endregion

        #region Commands

        public RelayCommand PaintCommand => new RelayCommand(() => Editor.BeginPainting(Settings));

        public RelayCommand GradeCommand => new RelayCommand(() => Editor.BeginPaintingGrades(Settings, SelectedGrade), () => Editor.HasPerimeter());

        public RelayCommand EraseZonesCommand => new RelayCommand(() => Editor.BeginErasingGrades(Settings), () => Editor.Zones.Any());

        public RelayCommand PickColorCommand => new RelayCommand(Editor.BeginColorPicking);

        public RelayCommand FillEmptySpaceCommand => new RelayCommand(() => Editor.AddQualityZones(Editor.CreateZonesFromEmptySpace(SelectedGrade)), () => Editor.HasPerimeter());

        public RelayCommand RemoveAllGradesCommand => new RelayCommand(Editor.RemoveAllQualityZones, () => Editor.Zones.Any());

        public RelayCommand RemoveAllPaintCommand => new RelayCommand(Editor.RemoveAllPaintLayers, () => Editor.PaintLayers.Any());

        public RelayCommand IncreaseBrushSizeCommand => new RelayCommand(() => PaintBrushSize += 5);

        public RelayCommand DecreaseBrushSizeCommand => new RelayCommand(() => PaintBrushSize -= 5);

        public RelayCommand RefreshPerimeterCommand => new RelayCommand(RefreshPerimeter);

        public RelayCommand ZoomAllCommand => new RelayCommand(Editor.ZoomAll, Editor.CanZoomAll);

        public RelayCommand<Window> RetakePictureCommand => new RelayCommand<Window>(RetakePicture, w => CanRetakePicture);

        public RelayCommand DoneCommand => new RelayCommand(Done, () => Editor.HasPerimeter());

        public RelayCommand CancelCommand => new RelayCommand(() => CloseRequested?.Invoke(this, false));

        #endregion

        #region Methods

        /// <summary>
        /// Copies the photo into memory so the file stays free for a retake.
        /// </summary>
        private static Bitmap LoadImage(string fileName)
        {
            using (var image = new Bitmap(fileName))
                return new Bitmap(image);
        }

        /// <summary>
        /// Runs once the canvas has built the background: an edited hide gets its old outline,
        /// zones and paint back in photo positions; a new one gets the markers where they were
        /// last left (the centre and a corner of the photo the first time) and its outline found.
        /// </summary>
        private void Editor_Completed(object sender, EventArgs e)
        {
            if (_isStarted)
                return;
            _isStarted = true;

            var image = Editor.BackgroundImage;
            var hideLocation = IsValid(Settings.HideLocation) ? Settings.HideLocation : new Point2d(image.Width * 0.5, image.Height * 0.5);
            var backgroundLocation = IsValid(Settings.BackgroundLocation) ? Settings.BackgroundLocation : new Point2d(image.Width * 0.05, image.Height * 0.05);
            Editor.AddHideMarkers(Editor.GetCanvasPointFromImagePoint(hideLocation.ToPoint()).ToPoint(),
                                  Editor.GetCanvasPointFromImagePoint(backgroundLocation.ToPoint()).ToPoint());

            if (_oldContainer != null)
            {
                var transform = _sources.TransformProvider.GetTransform();
                Editor.ReplaceHidePerimeter(HidePerimeterContainer.TransformPerimeterToPixelLocation(_oldContainer.HidePerimeter, image, transform));
                var zones = HidePerimeterContainer.TransformQualityZonesToPixelLocations(_oldContainer.QualityZones, image, transform);
                if (zones.Any())
                    Editor.AddQualityZones(zones.Select(z => new QualityZoneElement(z.Perimeter.Points.ToList(), z.Grade)).ToList());
                Editor.AddPaintLayers(_oldContainer.Paints.Select(p => new PaintLayer(p)));
                // The kept outline belongs to the markers as they are now.
                _perimeterHideLocation = Editor.GetHideMarkerLocation();
                _perimeterBackgroundLocation = Editor.GetBackgroundMarkerLocation();
            }
            else
            {
                RefreshPerimeter();
            }

            _isInitialized = true;
            WelcomeDialog.TryShowDialog(Window.GetWindow(Editor), Settings);
        }

        /// <summary>
        /// With automatic refresh on, the outline is found again when a marker has moved (a drag
        /// or its undo); paint and zone changes leave it alone.
        /// </summary>
        private void Editor_ElementCollectionChanged(object sender, EventArgs e)
        {
            if (!_isInitialized || !Settings.AutomaticallyRefreshPerimeter)
                return;
            if (Editor.GetHideMarkerLocation().Equals(_perimeterHideLocation)
                && Editor.GetBackgroundMarkerLocation().Equals(_perimeterBackgroundLocation))
                return;
            RefreshPerimeter();
        }

        /// <summary>
        /// Finds the hide's outline in the photo from the hide marker (a point on the hide) and the
        /// background marker (a point on the table), and makes it the perimeter.
        /// </summary>
        private void RefreshPerimeter()
        {
            var hide = Editor.GetHideMarkerLocation();
            var background = Editor.GetBackgroundMarkerLocation();
            if (!IsValid(hide) || !IsValid(background))
                return;

            _perimeterHideLocation = hide;
            _perimeterBackgroundLocation = background;
            Editor.Status = Resources.FindingPerimeter;
            var perimeter = Editor.ImageProcessor.FindHidePerimeter(HideShotConstants.TempImageFileName, VisionSystemConstants.PixelsPerInch, hide, background);
            Editor.ReplaceHidePerimeter(perimeter);
            Editor.Status = null;
            CommandManagerInvalidate();
        }

        private void RetakePicture(Window owner)
        {
            if (!VisionSystemUtility.TryTakeUndistortedPicture(owner, _sources.Device, HideShotConstants.TempImageFileName,
                                                               VisionSystemConstants.CalibrationFolder, null, PictureType.NormalPicture))
                return;

            Editor.RebuildBackgroundVisual(LoadImage(HideShotConstants.TempImageFileName), true);
            RefreshPerimeter();
        }

        /// <summary>
        /// The markers are kept for the next hide; the outline and zones go to table positions,
        /// the paint strokes as they are.
        /// </summary>
        private void Done()
        {
            Editor.ExitTool(true);
            var image = Editor.BackgroundImage;
            var hide = Editor.GetHideMarkerLocation();
            var background = Editor.GetBackgroundMarkerLocation();
            if (IsValid(hide))
                Settings.HideLocation = hide;
            if (IsValid(background))
                Settings.BackgroundLocation = background;

            var transform = _sources.TransformProvider.GetTransform();
            Result = new HidePerimeterContainer(
                HidePerimeterContainer.TransformPerimeterToTableLocation(Editor.Perimeter.Points, image, transform),
                HidePerimeterContainer.TransformQualityZonesToTableLocations(Editor.Zones, image, transform),
                Editor.PaintLayers.Select(l => l.ToPaintStroke()).ToList());
            CloseRequested?.Invoke(this, true);
        }

        private static bool IsValid(Point2d point) =>
            !double.IsInfinity(point.X) && !double.IsInfinity(point.Y) && !double.IsNaN(point.X) && !double.IsNaN(point.Y);

        private static void CommandManagerInvalidate() => System.Windows.Input.CommandManager.InvalidateRequerySuggested();

        #endregion
    }
}
