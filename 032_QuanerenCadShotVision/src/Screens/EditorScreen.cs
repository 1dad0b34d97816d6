/*
 * Runs a two-stage wizard screen around a CadShotEditor. In element selection the user paints on a
 * captured image and places table, pattern and hole marks. In perimeter confirmation the user
 * reviews the pattern outlines that the vision engine found. Forward validates the marks and runs
 * VisionSystemUtility.FindPerimeter on a background task, with the marks mapped to image pixels.
 * UpdateMode then switches to the engine's output image and loads each found pattern from the
 * engine folder's psxml files and the center XML. Finish writes the confirmed patterns as DXF,
 * CadShot or PDF, and editor events keep the bound flags and commands current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.IO;
using Quaneren.CadShotVision.Presentation;
using Quaneren.CadShotVision.Presentation.Marking;
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.CadShotVision.Presentation.Ribbon;
using Quaneren.CadShotVision.Presentation.States;
using Quaneren.CadShotVision.Properties;
using Quaneren.CadShotVision.Security;
using Quaneren.CadShotVision.Settings;
using Quaneren.CadShotVision.Tools.ColorPicking;
using Quaneren.CadShotVision.Tools.Painting;
using Quaneren.Common.UI;
using Quaneren.Common.UI.WizardFramework;
using Quaneren.Conversion;
using Quaneren.Conversion.Dxf.Dxf;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Entities;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Slicer;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Imaging.Actions;
using Quaneren.Presentation.Imaging.States;
using GalaSoft.MvvmLight.CommandWpf;
using SharpDX;
using Unity;
using Quaneren.Vision;
using Pattern = Quaneren.Core.Pattern;
using Point2d = Quaneren.Core.Geometry.Point2d;
using Quaneren.CadShotVision.Screens.Resources;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Windows.Media.Color;
using VisionSystemUtility = Quaneren.Vision.VisionSystemUtility;

namespace Quaneren.CadShotVision.Screens
{
    public sealed partial class EditorScreen : Screen, IEditorScreen
    {
        /// <summary>
        /// Amount that the brush-size commands add to or subtract from PaintBrushSize; no bound is
        /// applied here.
        /// </summary>
        private const int BrushSizeIncrement = 5;
        /// <summary>
        /// Result codes checked by Forward. The two negative values are set on this side, for an
        /// exception or a cancellation, and the others come back from FindPerimeter. Any other
        /// value shows no message and leaves the mode unchanged.
        /// </summary>
        private const int ErrorCallingEngine = -1;
        private const int EngineCancelled = -2;
        private const int EngineSuccess = 0;
        private const int EngineInvalidArguments = 1;
        private const int EngineFileReadError = 2;
        private const int EngineFileWriteError = 8;
        /// <summary>
        /// Nudge distance given to MoveElementIncrement in element selection. In perimeter
        /// confirmation it is multiplied by the image scale, so at 50 ppi it becomes 10 × 0.02 =
        /// 0.2.
        /// </summary>
        private const double IncrementDisplacement = 10.0;
        /// <summary>
        /// Maps each loaded pattern's PersistentId to its zero-based engine index and its center.
        /// LoadFoundPerimeters rebuilds it, and Finish passes it to the CadShot writer.
        /// </summary>
        private readonly Dictionary<Guid, OriginalPatternInfo> _patternIndexMap = new Dictionary<Guid, OriginalPatternInfo>();

        private readonly string _fileName;
        private readonly IVisionSystemDevice _device;
        private EngineProgressWindow _progressWindow;
        private CancellationTokenSource _cts;
        /// <summary>
        /// Tool references taken from the first psxml file imported. Once set it is kept, and
        /// Finish uses it for DXF export.
        /// </summary>
        private ReadOnlyDictionary<Layer, ToolReference> _toolReferenceMap;
        /// <summary>
        /// Pixels per inch read from the center XML by LoadImageScale. BackgroundImageCenterScaled
        /// divides by it, so it must be loaded before any perimeters are placed.
        /// </summary>
        private float _imagePpi;
        /// <summary>
        /// Paint color saved while the erase tool borrows the table color; it is null when nothing
        /// is waiting to be restored.
        /// </summary>
        private Color? _lastSelectedColor;
        /// <summary>
        /// Backing field for the lazily created EngineSettings. ShowEngineSettings puts a snapshot
        /// back here when its dialog is cancelled.
        /// </summary>
        private EngineSettings _engineSettings;
        private object _view;
        private object _ribbonView;
        private RelayCommand _takeLighterImageCommand;
        private RelayCommand _takeDarkerImageCommand;
        private RelayCommand _retakeImageCommand;
        private RelayCommand _showEngineSettingsCommand;
        private RelayCommand<Type> _enterToolCommand;
        private RelayCommand _cancelEngineCommand;
        private RelayCommand _clearAllMarksCommand;
        private RelayCommand _markPatternsCommand;
        private RelayCommand _markHolesCommand;
        private RelayCommand _markTableCommand;
        private RelayCommand _selectCommand;
        private RelayCommand _zoomAllCommand;
        private RelayCommand _setTableColorCommand;
        private RelayCommand _increaseBrushSizeCommand;
        private RelayCommand _decreaseBrushSizeCommand;
        private RelayCommand<PaintToolType> _activatePaintToolCommand;
        private RelayCommand _eraseCommand;
        private RelayCommand _pickColorCommand;

        public EditorScreen(string fileName, IVisionSystemDevice device)
        {
            // A saved location with an infinite coordinate counts as unset. A marker is placed
            // automatically only when its setting is on and both coordinates are finite.
            bool placeTableMarker = Settings.Settings.Default.AutomaticallyPlaceTable &&
                                    !double.IsInfinity(Settings.Settings.Default.TableLocation.X) &&
                                    !double.IsInfinity(Settings.Settings.Default.TableLocation.Y);

            bool placePatternMarker = Settings.Settings.Default.AutomaticallyPlacePattern &&
                                      !double.IsInfinity(Settings.Settings.Default.PatternLocation.X) &&
                                      !double.IsInfinity(Settings.Settings.Default.PatternLocation.Y);

            // The static nudge distance starts at the unscaled value used in element selection.
            MoveElementIncrement.Displacement = IncrementDisplacement;

            Editor = new CadShotEditor
            {
                BackgroundImage = ImageUtilities.LoadImage(fileName),
                DefaultStatus = string.Empty,
                ActivatePaintTool = ActivatePaintTool
            };
            // The handler removes itself the first time it runs. The rendering-group switch and
            // the automatic marks therefore happen once, after the editor reports completion, even
            // if Completed fires again.
            EventHandler completedHandler = null;
            completedHandler = (s, args) =>
            {
                Editor.Completed -= completedHandler;
                // Turns on the ElementSelection rendering group and turns off none, so the marks
                // added next are drawn.
                Editor.Canvas.RequestChanges(new ChangeRenderingGroupsParameter(new object[0],
                    new object[] { CadShotEditorMode.ElementSelection }));

                if (placeTableMarker)
                {
                    Editor.AddMark(new Mark(Settings.Settings.Default.TableLocation.ToPoint(), MarkType.Table));
                }

                if (placePatternMarker)
                {
                    Editor.AddMark(new Mark(Settings.Settings.Default.PatternLocation.ToPoint(), MarkType.Pattern));
                }
            };
            // Every handler is attached before BuildView, so events raised while the view is built
            // are not missed.
            Editor.Completed += completedHandler;
            Editor.CurrentStateChanged += Editor_CurrentStateChanged;
            Editor.ElementCollectionChanged += Editor_ElementCollectionChanged;
            Editor.FinishRequested += Editor_FinishRequested;
            Editor.BuildView();
            _fileName = fileName;
            _device = device;
            // Starts with no mark type chosen, so no marking toggle is active at first.
            Editor.CurrentMarkType = null;

            OutputFileName = Settings.Settings.Default.DefaultFileName;
        }

        /// <summary>
        /// Created on first use. HideProgressWindow sets it back to null because a closed WPF
        /// window cannot be shown again, so each engine run gets a fresh window.
        /// </summary>
        private EngineProgressWindow ProgressWindow
        {
            get
            {
                return _progressWindow ?? (_progressWindow = new EngineProgressWindow
                {
                    Owner = ApplicationContainer.MainWindow,
                    DataContext = this
                });
            }
            set
            {
                _progressWindow = value;
            }
        }

        public CadShotEditor Editor { get; }

        /// <summary>
        /// Image center in inches: half the pixel size divided by _imagePpi. A 2000×1500 image at
        /// 100 ppi gives (10, 7.5). LoadFoundPerimeters uses it to turn engine coordinates into
        /// center-relative locations.
        /// </summary>
        private Point2d BackgroundImageCenterScaled
        {
            get
            {
                return new Point2d(Editor.BackgroundImage.Width*0.5,
                    Editor.BackgroundImage.Height*0.5)/_imagePpi;
            }
        }

        /// <summary>
        /// Copied from the application settings on first access; the settings dialog edits this
        /// instance directly.
        /// </summary>
        public EngineSettings EngineSettings
        {
            get
            {
                return _engineSettings ?? (_engineSettings = new EngineSettings(Settings.Settings.Default));
            }
        }

        /// <summary>
        /// True when the engine settings or the editor elements changed since the last mode switch.
        /// Forward skips the engine run when it is false.
        /// </summary>
        private bool HasChanged
        {
            get
            {
                return EngineSettings.HasChangedSetting || Editor.ElementsChanged;
            }
        }

        public override object View
        {
            get
            {
                return _view ?? (_view = new EditorScreenView
                {
                    DataContext = this
                });
            }
        }

        /// <summary>
        /// Cached ribbon, chosen by the current mode. UpdateMode and OnScreenHidden clear the
        /// cache, so the next read builds the ribbon for whatever mode is then in effect.
        /// </summary>
        public object RibbonView
        {
            get
            {
                if (_ribbonView == null)
                {
                    if (Editor.Mode == CadShotEditorMode.ElementSelection)
                    {
                        _ribbonView = new ElementSelectionRibbon
                        {
                            DataContext = this
                        };
                    }
                    else
                    {
                        _ribbonView = new PerimeterConfirmationRibbon
                        {
                            DataContext = this
                        };
                    }
                }

                return _ribbonView;
            }
        }

        public override string Header
        {
            get
            {
                return null;
            }
        }

        public override bool CanNavigateBack
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Forward is offered only in element selection and Finish only in perimeter confirmation,
        /// which lets both stages share this one screen.
        /// </summary>
        public override bool CanNavigateForward
        {
            get
            {
                return Editor.Mode == CadShotEditorMode.ElementSelection;
            }
        }

        public override bool CanCancel
        {
            get
            {
                return false;
            }
        }

        public override bool CanFinish
        {
            get
            {
                return Editor.Mode == CadShotEditorMode.PerimeterConfirmation;
            }
        }

        /// <summary>
        /// History clearing is requested only when moving on from perimeter confirmation.
        /// </summary>
        protected override bool ClearHistoryOnNavigationForward
        {
            get
            {
                return Editor.Mode == CadShotEditorMode.PerimeterConfirmation;
            }
        }

        public string OutputFileName { get; set; }

        /// <summary>
        /// Each read builds a new list from the editor's elements, so callers get a snapshot that
        /// does not track later edits.
        /// </summary>
        internal ReadOnlyCollection<Mark> PatternMarks => Editor.ElementsAs<Mark>().Where(m => m.Type == MarkType.Pattern).ToList().AsReadOnly();

        internal ReadOnlyCollection<Mark> HoleMarks => Editor.ElementsAs<Mark>().Where(m => m.Type == MarkType.Hole).ToList().AsReadOnly();

        /// <summary>
        /// The first table mark, or null when none is placed.
        /// </summary>
        internal Mark TableMark => Editor.ElementsAs<Mark>().FirstOrDefault(m => m.Type == MarkType.Table);

        /// <summary>
        /// One next-action serves both stages: element selection runs the engine step, and
        /// perimeter confirmation writes the output.
        /// </summary>
        protected override void NavigateToNextScreen()
        {
            if (Editor.Mode == CadShotEditorMode.ElementSelection)
            {
                Forward();
            }
            else
            {
                Finish();
            }
        }

        /// <summary>
        /// In perimeter confirmation, Back returns to element selection within this screen instead
        /// of leaving it.
        /// </summary>
        protected override void Back()
        {
            if (Editor.Mode == CadShotEditorMode.ElementSelection)
            {
                base.Back();
            }
            else
            {
                UpdateMode(CadShotEditorMode.ElementSelection);
            }
        }

        /// <summary>
        /// The ribbon and background are released while the screen is hidden; OnScreenShown reloads
        /// the background for a reused screen.
        /// </summary>
        public override void OnScreenHidden()
        {
            _ribbonView = null;
            Editor.CleanupBackground();
        }

        /// <summary>
        /// A new screen already has its background from the constructor, so only a returning screen
        /// reloads the captured image from disk.
        /// </summary>
        public override void OnScreenShown(bool newScreen)
        {
            if (!newScreen)
            {
                Editor.RebuildBackgroundVisual(ImageUtilities.LoadImage(_fileName), false);
            }
        }

        /// <summary>
        /// The lighter and darker retakes are shown only when a device exists and reports support
        /// for those commands.
        /// </summary>
        public bool IsTakeLightDarkerVisible
        {
            get
            {
                return _device != null && _device.SupportsLighterAndDarkerCmds;
            }
        }

        public RelayCommand TakeLighterImageCommand
        {
            get
            {
                return _takeLighterImageCommand ?? (_takeLighterImageCommand = new RelayCommand(() => RetakeImage(PictureType.LighterPicture), CanRetakeImage));
            }
        }

        public RelayCommand TakeDarkerImageCommand
        {
            get
            {
                return _takeDarkerImageCommand ?? (_takeDarkerImageCommand = new RelayCommand(() => RetakeImage(PictureType.DarkerPicture), CanRetakeImage));
            }
        }

        public RelayCommand RetakeImageCommand
        {
            get
            {
                return _retakeImageCommand ?? (_retakeImageCommand = new RelayCommand(() => RetakeImage(PictureType.NormalPicture), CanRetakeImage));
            }
        }

        /// <summary>
        /// All three retake commands are enabled only when a device was supplied.
        /// </summary>
        private bool CanRetakeImage()
        {
            return _device != null;
        }

        /// <summary>
        /// Takes the picture again with the same vision system, in the given exposure, and shows it
        /// as the new background; a failed picture leaves the background as it was.
        /// </summary>
        private void RetakeImage(PictureType pictureType)
        {
            if (CallabexDiscoveryUtilities.CaptureUndistortedImage(WizardWindow, _fileName, _device, pictureType))
                Editor.RebuildBackgroundVisual(ImageUtilities.LoadImage(_fileName), true);
        }

        public RelayCommand ShowEngineSettingsCommand
        {
            get
            {
                return _showEngineSettingsCommand ?? (_showEngineSettingsCommand = new RelayCommand(ShowEngineSettings));
            }
        }

        /// <summary>
        /// The snapshot is taken before the dialog opens, because the dialog binds to and edits the
        /// live EngineSettings. Any dialog result other than true restores the snapshot and
        /// discards the edits.
        /// </summary>
        private void ShowEngineSettings()
        {
            var oldSettings = new EngineSettings(EngineSettings);
            var window = new EngineSettingsWindow
                {
                    Owner = ApplicationContainer.MainWindow,
                    DataContext = EngineSettings
                };
            if (window.ShowDialog() != true)
            {
                _engineSettings = oldSettings;
            }
        }

        public RelayCommand<Type> EnterToolCommand
        {
            get
            {
                return _enterToolCommand ?? (_enterToolCommand = new RelayCommand<Type>(EnterTool));
            }
        }

        private void EnterTool(Type type)
        {
            Editor.EnterTool(type);
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, each with its own warning. Hole
        /// marks need at least one pattern mark, pattern marks need the check below to pass, and an
        /// output file name must not be blank.
        /// </summary>
        private bool CanRunEngine()
        {
            ReadOnlyCollection<Mark> pMarks = PatternMarks;

            if (pMarks.Count == 0 && HoleMarks.Count > 0)
            {
                UniformMessageBox.ShowWarning(ApplicationContainer.MainWindow, Properties.Resources.HolesWithoutPatternsError, MessageBoxButton.OK);
                return false;
            }

            // CanMarkTable is true while no element that disallows multiple instances is placed.
            // Marked patterns with no such element therefore stop the run with the
            // missing-background warning.
            if (pMarks.Count > 0 && CanMarkTable())
            {
                UniformMessageBox.ShowWarning(ApplicationContainer.MainWindow, Properties.Resources.NoBackgroundError, MessageBoxButton.OK);
                return false;
            }

            if (String.IsNullOrWhiteSpace(OutputFileName))
            {
                UniformMessageBox.ShowWarning(ApplicationContainer.MainWindow, Properties.Resources.EmptyFileNameError, MessageBoxButton.OK);
                return false;
            }

            return true;
        }

        protected override async void Forward()
        {
            if (!CanRunEngine())
            {
                return;
            }

            // When nothing changed since the last switch, the engine is skipped and the perimeters
            // already loaded are kept.
            if (HasChanged)
            {
                // A new token source is made for each run, and CancelEngine cancels it.
                _cts = new CancellationTokenSource();
                ShowProgressWindow();
                // Center in pixels. RunEngine adds it to the center-relative mark coordinates to
                // get image pixels.
                Point2d imageCenter = new Point2d(Editor.BackgroundImage.Width*0.5, Editor.BackgroundImage.Height*0.5);

                int result;
                try
                {
                    // The await resumes on the UI thread, so the progress window and the message
                    // boxes below run there.
                    result = await RunEngine(imageCenter);
                }
                catch (TaskCanceledException)
                {
                    // This arrives when the token is cancelled before the task starts.
                    // FindPerimeter itself is not given the token.
                    result = EngineCancelled;
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    result = ErrorCallingEngine;
                }

                HideProgressWindow();

                // After a user cancel the result is ignored silently, even if the engine call
                // finished, and the mode stays in element selection.
                if (_cts.IsCancellationRequested)
                {
                    return;
                }

                switch (result)
                {
                    case EngineCancelled:
                        return;
                    case ErrorCallingEngine:
                        UniformMessageBox.ShowError(ApplicationContainer.MainWindow, global::Quaneren.Common.UI.Properties.Resources.EngineErrorCallingRoutine, MessageBoxButton.OK);
                        break;
                    case EngineInvalidArguments:
                        UniformMessageBox.ShowError(ApplicationContainer.MainWindow, Properties.Resources.EngineErrorInvalidArguments, MessageBoxButton.OK);
                        break;
                    case EngineFileReadError:
                        UniformMessageBox.ShowError(ApplicationContainer.MainWindow, Properties.Resources.EngineErrorReadingFile, MessageBoxButton.OK);
                        break;
                    case EngineFileWriteError:
                        UniformMessageBox.ShowError(ApplicationContainer.MainWindow, global::Quaneren.Common.UI.Properties.Resources.EngineErrorWritingFile, MessageBoxButton.OK);
                        break;
                    case EngineSuccess:
                        break;
                }

                // Any value other than success stops here without a mode switch, including codes
                // the switch does not list.
                if (result != EngineSuccess)
                {
                    return;
                }

                // Update the saved locations of the markers if they were automatically placed.
                if (Settings.Settings.Default.AutomaticallyPlaceTable)
                {
                    Mark tableMark = TableMark;

                    if (tableMark != null)
                    {
                        // Locations are stored only after a successful run, so the next screen
                        // constructor places these marks where the user last left them.
                        Settings.Settings.Default.TableLocation = tableMark.Location.ToPoint();
                    }
                }
                if (Settings.Settings.Default.AutomaticallyPlacePattern)
                {
                    // Only the first pattern mark's location is remembered.
                    Mark patternMark = PatternMarks.FirstOrDefault();

                    if (patternMark != null)
                    {
                        Settings.Settings.Default.PatternLocation = patternMark.Location.ToPoint();
                    }
                }
            }

            // Reached after a successful run and also when nothing had changed.
            UpdateMode(CadShotEditorMode.PerimeterConfirmation);
        }

        /// <summary>
        /// Order matters here. HasChanged is read before HasChangedSetting is reset, so perimeters
        /// are reloaded only when something changed since the last switch.
        /// </summary>
        private void UpdateMode(CadShotEditorMode mode)
        {
            bool changed = HasChanged;
            Editor.Mode = mode;
            EngineSettings.HasChangedSetting = false;
            Editor.DefaultStatus = string.Empty;
            Editor.CleanupBackground();

            if (mode == CadShotEditorMode.PerimeterConfirmation)
            {
                Matrix3x2 imageTransform;
                // The scale is loaded before the background rebuild and before
                // LoadFoundPerimeters, which reads _imagePpi through BackgroundImageCenterScaled.
                // If loading fails, the nudge distance and the editor transform are left as they
                // were.
                if (LoadImageScale(out imageTransform))
                {
                    MoveElementIncrement.Displacement = IncrementDisplacement*imageTransform.ScaleVector.X;
                    Editor.BackgroundImageTransform = imageTransform;
                }

                // The engine's output image replaces the captured photo as the background.
                Editor.RebuildBackgroundVisual(ImageUtilities.LoadImage(ApplicationContainer.OutputImagePath), true);

                if (changed)
                {
                    // Remove existing pattern perimeters
                    Editor.UndoRedoManager = null;
                    // Undo history is dropped together with the old perimeters before new ones are
                    // loaded, so undo cannot bring back outlines from an earlier run.
                    Editor.ClearPerimeterElements();

                    LoadFoundPerimeters();

                    // Reload spatial grid
                    Editor.BuildSpatialGrid();
                }
            }
            else
            {
                // Going back restores the unscaled nudge, the identity transform and the captured
                // photo from _fileName.
                MoveElementIncrement.Displacement = IncrementDisplacement;
                Editor.BackgroundImageTransform = Matrix3x2.Identity;
                Editor.RebuildBackgroundVisual(ImageUtilities.LoadImage(_fileName), true);
            }

            // Clearing the ribbon and raising a change with an empty name makes every binding
            // reread, so the new mode's ribbon and flags appear.
            _ribbonView = null;
            RaisePropertyChanged(string.Empty);
        }

        protected override void Finish()
        {
            // When output generation is not allowed, the rights dialog is shown and nothing is
            // written.
            if (!Rights.Management.CanGenerateOutput)
            {
                Rights.Management.NotAvailableDialog(Rights.Management.WhatIsDisabled);
                return;
            }

            OutputFileType type = Settings.Settings.Default.OutputFileType;
            // When the setting is Ask, the dialog picks the type; closing it without a choice
            // abandons Finish.
            if (type == OutputFileType.Ask && !OutputTypeSelectionDialog.Show(out type))
            {
                return;
            }

            // Declared outside the try so the error messages can name the path. It is still empty
            // if the failure came before a path was built.
            string outputFilePath = string.Empty;
            bool isValid;

            try
            {
                // A lazy query over the editor's patterns; it is enumerated only by the writer
                // that uses it.
                IEnumerable<Pattern> patterns = Editor.Patterns.Keys.Select(p => p.Pattern);
                switch (type)
                {
                    case OutputFileType.Dxf:
                        outputFilePath = ImageUtilities.GetOutputFileName(OutputFileName, Settings.Settings.Default.OutputDirectory, ".dxf");
                        isValid = FileUtilities.DestinationIsValidForWriting(outputFilePath);

                        if (isValid)
                        {
                            var exporter = new DxfExport(false);
                            var options = new DxfExportOptions
                            {
                                SettingsSource = Settings.Settings.Default
                            };
                            // DXF and PDF receive thinned copies of the patterns, while CadShot
                            // receives them unthinned.
                            exporter.WriteDxf(outputFilePath, new ToolReferenceMap(_toolReferenceMap), ThinPatterns(patterns), options);
                        }

                        break;
                    case OutputFileType.CadShot:
                        // With no confirmed patterns, choosing CadShot writes an image file
                        // carrying the current ppi instead of a pattern file.
                        if (Editor.Patterns.Count == 0)
                        {
                            outputFilePath = ImageUtilities.GetOutputFileName(OutputFileName, Settings.Settings.Default.OutputDirectory, ".cadshotimage");
                            isValid = FileUtilities.DestinationIsValidForWriting(outputFilePath);

                            if (isValid)
                            {
                                IO.CadShot.CadShotWriter.WriteCadShotImageFile(outputFilePath, Settings.Settings.Default.GetCurrentPixelsPerInch());
                            }
                        }
                        else
                        {
                            outputFilePath = ImageUtilities.GetOutputFileName(OutputFileName, Settings.Settings.Default.OutputDirectory, ".cadshot");
                            isValid = FileUtilities.DestinationIsValidForWriting(outputFilePath);

                            if (isValid)
                            {
                                // _patternIndexMap lets the writer relate each pattern to its
                                // engine index and center.
                                IO.CadShot.CadShotWriter.WriteCadShotFile(outputFilePath, patterns.ToList(), _patternIndexMap);
                            }
                        }
                        break;
                    case OutputFileType.Pdf:
                        outputFilePath = ImageUtilities.GetOutputFileName(OutputFileName, Settings.Settings.Default.OutputDirectory, ".pdf");
                        isValid = FileUtilities.DestinationIsValidForWriting(outputFilePath);

                        if (isValid)
                        {
                            IO.Pdf.PdfWriter.WritePdf(outputFilePath, ThinPatterns(patterns));
                        }
                        break;
                    // Ask has already been replaced by the dialog's choice. Reaching this case
                    // throws, and the general catch below reports it.
                    case OutputFileType.Ask:
                        throw new InvalidEnumArgumentException("Ask is not a valid output type.");
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (DirectoryNotFoundException ex)
            {
                Logger.LogException(ex);
                UniformMessageBox.ShowError("Error attempting to write file " + outputFilePath + ". The directory is invalid or couldn't be created.", MessageBoxButton.OK);
                return;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                UniformMessageBox.ShowError("Error attempting to write file " + outputFilePath + ".", MessageBoxButton.OK);
                return;
            }

            // isValid is false when the destination check failed, in which case nothing was
            // written.
            if (isValid)
            {
                // A CadShot file is handed to the program at App.PatternSmithPath only when that
                // path is set and the app was launched from that program or is configured to
                // launch it; otherwise a success message is shown.
                if (type == OutputFileType.CadShot && (App.LaunchedFromPatternSmith || Settings.Settings.Default.LaunchPatternSmithOnCreation)
                    && !string.IsNullOrEmpty(App.PatternSmithPath))
                {
                    OpenCadShotFileInPatternSmith(outputFilePath);
                }
                else
                {
                    UniformMessageBox.ShowInformation(ApplicationContainer.MainWindow, Properties.Resources.FileCreationSuccess, "");
                }
                // Temporary files are cleaned and the wizard returns home only after a file was
                // written.
                ApplicationContainer.CleanTemporaryFiles();

                NavigateToScreenOfType(typeof(HomeScreen));
            }
            else
            {
                UniformMessageBox.ShowError("Error attempting to write file " + outputFilePath + ". The directory is invalid or couldn't be created.", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// The table mark and the mark lists are read on the calling thread before Task.Run, so the
        /// background work does not touch editor elements.
        /// </summary>
        private Task<int> RunEngine(Point2d imageCenter)
        {
            // Old engine output and the layered image are deleted first, so LoadFoundPerimeters
            // sees only files from this run.
            CleanupEngineFiles();
            Mark tableMarker = TableMark;
            ReadOnlyCollection<Mark> patterns = PatternMarks;
            ReadOnlyCollection<Mark> holes = HoleMarks;

            return Task.Run(() =>
            {
                // Paint layers are merged into the layered image before the engine is called.
                CompositeImageLayers(FileUtilities.AppendExtension(_fileName, ".jpg"));
                // imageCenter holds half the size, so doubling its Y gives the height used to flip
                // the Y axis.
                double imageHeight = imageCenter.Y*2;
                // (-1, -1) is passed when no table mark exists.
                Point2d tableLocation = tableMarker != null ? TransformPoint(tableMarker.Location, imageCenter, imageHeight) : new Point2d(-1, -1);

                // Sensitivity and the length limits come from EngineSettings, and ppi comes from
                // the settings. Notch width and depth are -1 when notch calculation is off.
                // Pattern and hole points are each flattened into one list, with their counts
                // passed alongside.
                return VisionSystemUtility.FindPerimeter(
                    ApplicationContainer.OutputImagePath,
                    VisionSystemUtility.FormatFolderPath(ApplicationContainer.EnginePath),
                    "pattern",
                    Settings.Settings.Default.GetCurrentPixelsPerInch(),
                    EngineSettings.EngineSensitivityNative,
                    EngineSettings.CalculateNotches ? EngineSettings.NotchWidth : -1,
                    EngineSettings.CalculateNotches ? EngineSettings.NotchDepth : -1,
                    EngineSettings.ShortestSegmentLength,
                    EngineSettings.ShortestFeatureLength,
                    tableLocation.X,
                    tableLocation.Y,
                    patterns.Count,
                    VisionSystemUtility.FlattenPoint2dCollection(patterns.Select(m => TransformPoint(m.Location, imageCenter, imageHeight)).ToList()),
                    holes.Count,
                    VisionSystemUtility.FlattenPoint2dCollection(holes.Select(m => TransformPoint(m.Location, imageCenter, imageHeight)).ToList()));
            }, _cts.Token);
        }

        /// <summary>
        /// Shifts a center-relative point by the image center, then flips Y so rows count down from
        /// the top. With center (500, 400) and height 800, the point (100, 50) becomes (600, 450)
        /// and then (600, 350).
        /// </summary>
        private static Point2d TransformPoint(Point2d point, Point2d imageCenter, double imageHeight)
        {
            Point2d translatedLocation = point + imageCenter;

            return new Point2d(translatedLocation.X, imageHeight - translatedLocation.Y);
        }

        /// <summary>
        /// Returns when there are no paint layers, so in that case no layered image is written.
        /// </summary>
        private void CompositeImageLayers(string fileName)
        {
            if (!Editor.PaintLayers.Any())
            {
                return;
            }

            // The base photo is read from _fileName with .jpg appended, and each layer's bitmap is
            // read from TempPath under the layer's name.
            using (var result = new Bitmap(fileName))
            {
                foreach (PaintLayer layer in Editor.PaintLayers)
                {
                    // Layer offsets are truncated to whole pixels.
                    var x = (int) layer.Location.X;
                    var y = (int) layer.Location.Y;

                    using (var b = new Bitmap(Path.Combine(ApplicationContainer.TempPath, layer.Name)))
                    {
                        for (int i = 0; i < b.Width; ++i)
                        {
                            for (int j = 0; j < b.Height; ++j)
                            {
                                System.Drawing.Color pixelColor = b.GetPixel(i, j);

                                // Pixels with alpha of 5 or less, or not within tolerance 3 of the
                                // layer's color, are skipped.
                                if (pixelColor.A > 5 && layer.Color.CloseEnough(pixelColor, 3))
                                {
                                    int transformedX = i + x;
                                    int transformedY = j + y;

                                    // Pixels that land outside the base image are dropped. A layer
                                    // at (10, -5) sends its pixel (0, 3) to (10, -2), which is
                                    // skipped.
                                    if (transformedX >= 0 && transformedX < result.Width && transformedY >= 0 && transformedY < result.Height)
                                    {
                                        result.SetPixel(transformedX, transformedY, pixelColor);
                                    }
                                }
                            }
                        }
                    }
                }

                // The result is saved to LayeredImagePath, not back over the source photo.
                result.Save(ApplicationContainer.LayeredImagePath);
            }
        }

        public RelayCommand CancelEngineCommand
        {
            get
            {
                return _cancelEngineCommand ?? (_cancelEngineCommand = new RelayCommand(CancelEngine));
            }
        }

        /// <summary>
        /// The window closes at once. When the engine call returns, Forward sees
        /// IsCancellationRequested and discards the result.
        /// </summary>
        private void CancelEngine()
        {
            _cts.Cancel();
            HideProgressWindow();
        }

        private void ShowProgressWindow()
        {
            ProgressWindow.Show();
        }

        /// <summary>
        /// Closing the window and nulling the field makes the next ProgressWindow read build a new
        /// window.
        /// </summary>
        private void HideProgressWindow()
        {
            ProgressWindow?.Close();
            ProgressWindow = null;
        }

        public RelayCommand ClearAllMarksCommand
        {
            get
            {
                return _clearAllMarksCommand ?? (_clearAllMarksCommand = new RelayCommand(ClearAllMarks, CanClearAllMarks));
            }
        }

        /// <summary>
        /// Every element is passed for removal. The command is enabled only when at least one
        /// element reports CanBeRemoved.
        /// </summary>
        private void ClearAllMarks()
        {
            Editor.RemoveElements(Editor.ElementsAs<CadShotElement>());
        }

        private bool CanClearAllMarks()
        {
            return Editor.ElementsAs<CadShotElement>().Any(e => e.CanBeRemoved);
        }

        public bool IsTogglingCorners
        {
            get
            {
                return Editor.CurrentState is ToggleCorners;
            }
        }

        public bool IsAddingNotches
        {
            get
            {
                return Editor.CurrentState is AddNotches;
            }
        }

        public bool IsAddingPoints
        {
            get
            {
                return Editor.CurrentState is AddRemovePoints;
            }
        }

        public bool IsPaintingLine
        {
            get
            {
                return (Editor.CurrentState is Painting) && Editor.CurrentPaintType == PaintToolType.Line;
            }
        }

        public bool IsPaintingFreehand
        {
            get
            {
                return (Editor.CurrentState is Painting) && Editor.CurrentPaintType == PaintToolType.Freehand;
            }
        }

        public bool IsErasing
        {
            get
            {
                return (Editor.CurrentState is Painting) && Editor.CurrentPaintType == PaintToolType.Erase;
            }
        }

        public bool IsMarkingPatterns
        {
            get
            {
                return (Editor.CurrentState is Marking) && Editor.CurrentMarkType == MarkType.Pattern;
            }
        }

        public bool IsMarkingHoles
        {
            get
            {
                return (Editor.CurrentState is Marking) && Editor.CurrentMarkType == MarkType.Hole;
            }
        }

        public bool IsMarkingTable
        {
            get
            {
                return (Editor.CurrentState is Marking) && Editor.CurrentMarkType == MarkType.Table;
            }
        }

        /// <summary>
        /// Selection counts as active whenever the current state is not a tool state.
        /// </summary>
        public bool IsSelecting
        {
            get
            {
                return !(Editor.CurrentState is IToolState);
            }
        }

        public bool IsColorPicking
        {
            get
            {
                return Editor.CurrentState is ColorPicking;
            }
        }

        public RelayCommand MarkPatternsCommand
        {
            get
            {
                return _markPatternsCommand ?? (_markPatternsCommand = new RelayCommand(() => ToggleMarking(MarkType.Pattern)));
            }
        }

        public RelayCommand MarkHolesCommand
        {
            get
            {
                return _markHolesCommand ?? (_markHolesCommand = new RelayCommand(() => ToggleMarking(MarkType.Hole)));
            }
        }

        public RelayCommand MarkTableCommand
        {
            get
            {
                return _markTableCommand ?? (_markTableCommand = new RelayCommand(() => ToggleMarking(MarkType.Table), CanMarkTable));
            }
        }

        public RelayCommand SelectCommand
        {
            get
            {
                return _selectCommand ?? (_selectCommand = new RelayCommand(() => Editor.ExitTool(true)));
            }
        }

        private void ToggleMarking(MarkType type)
        {
            Editor.ToggleMarking(type);
        }

        /// <summary>
        /// True while no element that disallows multiple instances exists. CanRunEngine uses this
        /// value, and CanSetTableColor uses its negation.
        /// </summary>
        private bool CanMarkTable()
        {
            return Editor.ElementsAs<CadShotElement>().Count(e => !e.CanHaveMultipleInstances) < 1;
        }

        public RelayCommand ZoomAllCommand
        {
            get
            {
                return _zoomAllCommand ?? (_zoomAllCommand = new RelayCommand(ZoomAll));
            }
        }

        private void ZoomAll()
        {
            Editor.ZoomAll();
        }

        /// <summary>
        /// In element selection, marking and painting states keep the chosen mark and paint type.
        /// Any other state clears both, so no tool toggle stays lit, and an empty property name
        /// refreshes every binding. In perimeter confirmation, only the four tool flags are raised.
        /// </summary>
        private void Editor_CurrentStateChanged(object sender, State e)
        {
            if (Editor.Mode == CadShotEditorMode.ElementSelection)
            {
                switch (e)
                {
                    case Marking _:
                    case Painting _:
                        RaisePropertyChanged(string.Empty);
                        break;
                    default:
                        Editor.CurrentPaintType = null;
                        Editor.CurrentMarkType = null;
                        RaisePropertyChanged(string.Empty);
                        break;
                }
            }
            else
            {
                RaisePropertyChanged(() => IsSelecting);
                RaisePropertyChanged(() => IsTogglingCorners);
                RaisePropertyChanged(() => IsAddingNotches);
                RaisePropertyChanged(() => IsAddingPoints);
            }
        }

        private void Editor_ElementCollectionChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// The editor can ask to finish directly; that request goes through the same rights checks
        /// and output path as the Finish button.
        /// </summary>
        private void Editor_FinishRequested(object sender, EventArgs e)
        {
            Finish();
        }

        public RelayCommand SetTableColorCommand
        {
            get
            {
                return _setTableColorCommand ?? (_setTableColorCommand = new RelayCommand(SetTableColor, CanSetTableColor));
            }
        }

        /// <summary>
        /// Sets the paint color to the background pixel under the table mark. GetCurrentTableColor
        /// reads TableMark.Location, and the command is enabled only while CanSetTableColor holds.
        /// </summary>
        private void SetTableColor()
        {
            Editor.SetSelectedPaintColor(GetCurrentTableColor());
        }

        private Color GetCurrentTableColor()
        {
            var tablePoint = TableMark.Location;

            var colors = GetPixelColors(new[] { tablePoint });

            return colors[tablePoint];
        }

        private bool CanSetTableColor()
        {
            return !CanMarkTable();
        }

        public RelayCommand IncreaseBrushSizeCommand
        {
            get
            {
                return _increaseBrushSizeCommand ?? (_increaseBrushSizeCommand = new RelayCommand(IncreaseBrushSize));
            }
        }

        private static void IncreaseBrushSize()
        {
            Settings.Settings.Default.PaintBrushSize += BrushSizeIncrement;
        }

        public RelayCommand DecreaseBrushSizeCommand
        {
            get
            {
                return _decreaseBrushSizeCommand ?? (_decreaseBrushSizeCommand = new RelayCommand(DecreaseBrushSize));
            }
        }

        private static void DecreaseBrushSize()
        {
            Settings.Settings.Default.PaintBrushSize -= BrushSizeIncrement;
        }

        /// <summary>
        /// Each canvas point is mapped to an image point and sampled through PickerTool. All
        /// samples share one bitmap cache, which is released after the loop. Duplicate points make
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<Point2d, Color> GetPixelColors(ICollection<Point2d> locations)
        {
            var bitmapCache = new Dictionary<string, Bitmap>();
            Bitmap backgroundImage = Editor.BackgroundImage;

            var result = new Dictionary<Point2d, Color>(locations.Count);

            foreach (var pixelLocation in locations)
            {
                result.Add(pixelLocation, PickerTool.GetPixelColor(Editor.GetImagePointFromCanvasPoint(pixelLocation.ToPoint()).ToPoint(), Editor, backgroundImage, bitmapCache));
            }

            PickerTool.CleanupBitmaps(bitmapCache);

            return result;
        }

        public RelayCommand<PaintToolType> ActivatePaintToolCommand
        {
            get
            {
                return _activatePaintToolCommand ?? (_activatePaintToolCommand = new RelayCommand<PaintToolType>(ActivatePaintTool));
            }
        }

        /// <summary>
        /// Choosing Erase saves the current paint color and paints with the table color instead.
        /// Switching to another paint tool restores the saved color once. For example, with red
        /// selected, Erase paints the table color, and Line then restores red and clears the saved
        /// value.
        /// </summary>
        private void ActivatePaintTool(PaintToolType type)
        {
            if (type == PaintToolType.Erase)
            {
                _lastSelectedColor = Settings.Settings.Default.SelectedPaintColor;
                SetTableColor();
            }
            else
            {
                if (_lastSelectedColor != null)
                {
                    Editor.SetSelectedPaintColor(_lastSelectedColor.Value);
                    _lastSelectedColor = null;
                }
            }

            Editor.BeginPainting(type);
        }

        public RelayCommand EraseCommand
        {
            get
            {
                // Erase is enabled under the same condition as setting the table color, because it
                // paints with that color.
                return _eraseCommand ?? (_eraseCommand = new RelayCommand(() => ActivatePaintTool(PaintToolType.Erase), CanSetTableColor));
            }
        }

        public RelayCommand PickColorCommand
        {
            get
            {
                return _pickColorCommand ?? (_pickColorCommand = new RelayCommand(PickColor));
            }
        }

        private void PickColor()
        {
            Editor.BeginColorPicking();
        }

        /// <summary>
        /// Does nothing if the written file is missing. The path is quoted so a path with spaces
        /// stays one argument. A launch failure is logged and shown to the user, not thrown.
        /// </summary>
        private static void OpenCadShotFileInPatternSmith(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return;
            }

            try
            {
                string fileArg = "\"" + fileName + "\"";
                System.Diagnostics.Process.Start(App.PatternSmithPath, fileArg);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                UniformMessageBox.ShowError("There was an error attempting to launch PatternSmith.", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// This iterator runs lazily while the writer enumerates it, and it reads ThinningTolerance
        /// at that moment. Only PolyEntity geometry is thinned, and other entities are added as
        /// they are. Each pattern is returned through With, carrying the new entity collection.
        /// </summary>
        private static IEnumerable<Pattern> ThinPatterns(IEnumerable<Pattern> patterns)
        {
            foreach (Pattern pattern in patterns)
            {
                var newCollection = new EntityCollection();

                foreach (Entity entity in pattern.Entities)
                {
                    if (entity is PolyEntity polyEntity)
                    {
                        newCollection.Add(polyEntity.With(geometry: polyEntity.Geometry.Thin(new PositiveDouble(Settings.Settings.Default.ThinningTolerance))));
                    }
                    else
                    {
                        newCollection.Add(entity);
                    }
                }
                yield return pattern.With(entities: newCollection);
            }
        }

        /// <summary>
        /// Reads the first ppi element from the center XML and builds a uniform 1/ppi scale from
        /// pixels to inches, so 50 ppi gives 0.02. It returns false with the identity matrix if the
        /// file is missing, cannot be read, or its value does not parse.
        /// </summary>
        private bool LoadImageScale(out Matrix3x2 scaleTransform)
        {
            scaleTransform = Matrix3x2.Identity;

            if (!File.Exists(ApplicationContainer.CenterFilePath))
            {
                return false;
            }

            try
            {
                using (var streamCenterXml = new FileStream(ApplicationContainer.CenterFilePath, FileMode.Open, FileAccess.Read))
                {
                    string ppiString = XElement.Load(streamCenterXml).Descendants("ppi").ElementAt(0).Value;

                    // Parsing with the invariant culture makes a decimal point read the same in
                    // every locale.
                    if (!float.TryParse(ppiString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _imagePpi))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }

            float scale = 1f/_imagePpi;
            var scaleVector = new Vector2(scale);
            Matrix3x2.Scaling(ref scaleVector, out scaleTransform);
            return true;
        }

        /// <summary>
        /// Imports each psxml file in the engine folder and keeps the first file's tool references.
        /// It places only projects with exactly one pattern, positioning each from the matching x
        /// and y entries in the center XML minus the scaled image center. For example,
        /// "pattern_3.psxml" gives index 2, so the third x and third y are used.
        /// </summary>
        private void LoadFoundPerimeters()
        {
            _patternIndexMap.Clear();

            IToolCollectionSource toolSource = ApplicationContainer.Default.Resolve<IToolCollectionSource>();

            // The center file is opened outside the try, so a failure to open it is not caught
            // here and propagates out of the method.
            using (var streamCenterXml = new FileStream(ApplicationContainer.CenterFilePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    XElement root = XElement.Load(streamCenterXml);

                    Point2d center = BackgroundImageCenterScaled;
                    var library = new Library();

                    // The engine uses 1-based indexing for the pattern file names.
                    foreach (String psxmlFile in Directory.EnumerateFiles(ApplicationContainer.EnginePath, "*.psxml"))
                    {
                        PresentationProject project;
                        using (var psxmlStream = new FileStream(psxmlFile, FileMode.Open, FileAccess.Read))
                        {
                            project = Importer.ImportPsxml(psxmlStream, 1, new ImportLayers(toolSource.GetToolCollection()), library.Root);
                        }

                        if (_toolReferenceMap == null)
                        {
                            _toolReferenceMap = project.ToolReferences;
                        }

                        // A project with zero or several patterns is skipped, though its tool
                        // references may already have been kept above.
                        if (project.Patterns.Count != 1)
                        {
                            continue;
                        }

                        int patternNumber = GetPatternNumber(psxmlFile) - 1;

                        // Unparsable coordinates skip only that file. An index past the end makes
                        // ElementAt throw, and the catch below then shows one error; perimeters
                        // already added stay in place.
                        if (!double.TryParse(root.Descendants("x").ElementAt(patternNumber).Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double xCoord) ||
                            !double.TryParse(root.Descendants("y").ElementAt(patternNumber).Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double yCoord))
                        {
                            continue;
                        }

                        Pattern pattern = project.Patterns[0]
                            .With(location: new Point2d(xCoord - center.X, yCoord - center.Y));
                        Editor.AddPatternPerimeter(pattern);
                        // The index is stored zero-based, together with the pattern's center.
                        _patternIndexMap.Add(pattern.PersistentId, new OriginalPatternInfo(patternNumber, pattern.GetCenter()));
                    }
                }
                catch
                {
                    // Any failure ends the loop early and shows this single message, including a
                    // badly named file rejected by GetPatternNumber.
                    UniformMessageBox.ShowError(WizardWindow, Properties.Resources.ErrorFindingPerimetersMessage, MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Expects exactly one underscore in the name without its extension. "pattern_3.psxml"
        /// gives 3, while "my_pattern_3" or "pattern" throws ArgumentException.
        /// </summary>
        private static int GetPatternNumber(string fileName)
        {
            string[] tokens = (Path.GetFileNameWithoutExtension(fileName) ?? "").Split('_');

            if (tokens.Length != 2)
            {
                throw new ArgumentException("Filename is in the wrong format.  The name structure is \"[name]_[number].psxml\".");
            }

            int patternNumber;

            if (!int.TryParse(tokens[1], out patternNumber))
            {
                throw new ArgumentException("Filename needs to contain a number.");
            }

            return patternNumber;
        }

        /// <summary>
        /// The file list is copied before deleting starts. Any exception is swallowed, so cleanup
        /// failures never stop an engine run.
        /// </summary>
        private static void CleanupEngineFiles()
        {
            try
            {
                foreach (string file in Directory.EnumerateFiles(ApplicationContainer.EnginePath, "*.*").ToList())
                {
                    FileUtilities.DeleteFile(file);
                }
                FileUtilities.DeleteFile(ApplicationContainer.LayeredImagePath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Detaches the three handlers added in the constructor; completedHandler has already
        /// removed itself when it ran.
        /// </summary>
        public override void Cleanup()
        {
            Editor.CurrentStateChanged -= Editor_CurrentStateChanged;
            Editor.ElementCollectionChanged -= Editor_ElementCollectionChanged;
            Editor.FinishRequested -= Editor_FinishRequested;
            Editor.Cleanup();
        }
    }
}
