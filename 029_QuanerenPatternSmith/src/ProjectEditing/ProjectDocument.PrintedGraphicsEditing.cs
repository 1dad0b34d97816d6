using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.PatternSmith.Plugins;
using Quaneren.Plotting.UI;
using Quaneren.PrintedGraphics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Project.Features;
using Quaneren.Vision.ImageProcessing;
using Resources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// PrintShot: the table is photographed, the printed register marks are found and matched
    /// with the pattern's, the user confirms them in the printed graphics editor and the pattern's
    /// cut paths are placed where the print lies on the table. Large patterns are sliced or
    /// separated into frames that run one after the other.
    /// </summary>
    public sealed partial class ProjectDocument
    {
        /// <summary>
        /// The pattern PrintShot works on: the selected pattern with register marks, else the
        /// first such pattern in the project.
        /// </summary>
        private Pattern GetPrintShotPattern()
        {
            return SelectedPatterns.FirstOrDefault(PatternUtilities.PatternHasFiducials)
                   ?? Project.Patterns.FirstOrDefault(PatternUtilities.PatternHasFiducials);
        }

        /// <summary>
        /// The project holds patterns with register marks, so its nests are laid out for
        /// PrintShot (without spacing).
        /// </summary>
        public bool CanEditPrintedGraphics => Project.Patterns.Any(PatternUtilities.PatternHasFiducials);

        private bool CanStartPrintShot()
        {
            return CanEditPrintedGraphics && CanNestPatterns && EditingMode == EditingMode.ProjectEditing && !HasJob
                   && PlotterManager.Plotter != null && GetPrintShotPattern() != null;
        }

        private void StartPrintShot()
        {
            if (!CanStartPrintShot())
                return;

            EditPrintedGraphics(GetPrintShotPattern(), true);
        }

        private RelayCommand _editPrintedGraphicsCommand;

        public RelayCommand EditPrintedGraphicsCommand => _editPrintedGraphicsCommand ??= new RelayCommand(StartPrintShot, CanStartPrintShot);

        private RelayCommand _cancelPrintedGraphicsCommand;

        public RelayCommand CancelPrintedGraphicsCommand => _cancelPrintedGraphicsCommand ??= new RelayCommand(CleanupPrintShot, () => EditingMode == EditingMode.PrintedGraphics);

        /// <summary>
        /// Photographs the table and opens the printed graphics editor on the image for the
        /// pattern. startAutomation prepares the run: a pattern wider than the usable table is
        /// sliced or separated into frames, each plotted after the other.
        /// </summary>
        private void EditPrintedGraphics(Pattern pattern, bool startAutomation)
        {
            if (pattern == null)
                return;

            if (startAutomation)
            {
                _printshotAutomationManager = CreatePrintShotAutomation(pattern);
                if (_printshotAutomationManager == null)
                    return;

                pattern = _printshotAutomationManager.GetCurrentPattern()?.Pattern ?? pattern;
            }

            if (!TakeUndistortedImage(out _))
                return;

            var image = LoadPrintShotImage();
            if (image == null)
                return;

            var helper = ProcessPrintShotImage(image, pattern);
            if (helper.PdfFiducialCount == 0)
            {
                UniformMessageBox.ShowWarning(Resources.NoRegisterMarkersInPattern, MessageBoxButton.OK);
                return;
            }

            PrintedGraphicsEditingHost.PlotPatternRequested -= PrintedGraphicsEditingHost_PlotPatternRequested;
            PrintedGraphicsEditingHost.PlotPatternRequested += PrintedGraphicsEditingHost_PlotPatternRequested;
            PrintedGraphicsEditingHost.Setup(helper, image, !helper.PatternHasMasterFiducial && !helper.PatternPartOfMasterFiducialPattern);

            EditingMode = EditingMode.PrintedGraphics;
        }

        private JobAutomationManager CreatePrintShotAutomation(Pattern pattern)
        {
            var plotter = PlotterManager.Plotter;
            var patternType = PrintShotUtilities.GetPatternType(pattern, plotter);
            var sliceSize = PrintShotUtilities.GetDesiredPatternSliceSize(plotter);

            List<AutomatablePattern> patterns;
            switch (patternType)
            {
                case PatternTypeForPrintShot.LargeSingle:
                    patterns = PrintShotUtilities.SlicePattern(ProjectDefinition, pattern, sliceSize);
                    break;
                case PatternTypeForPrintShot.LargeMultiple:
                    patterns = PrintShotUtilities.SeparatePattern(ProjectDefinition, pattern, sliceSize, CombinePatterns.GetCombinedPattern);
                    break;
                default:
                    patterns = new List<AutomatablePattern> { new AutomatablePattern(pattern) };
                    break;
            }

            if (!patterns.Any())
                return null;

            // Each frame is plotted RunCount times.
            var runCount = Math.Max(1, AppSettings.Default.PrintedGraphicsSettings.RunCount);
            return new JobAutomationManager(_undoRedoManager, patterns.Count * runCount, patterns, patternType, PatternUtilities.GetMasterFiducialLocation(pattern));
        }

        private static Bitmap LoadPrintShotImage()
        {
            try
            {
                return FileUtilities.LoadImage(PrintedGraphicsConstants.ImageFilePath);
            }
            catch (Exception e)
            {
                Core.Logging.Logger.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Finds the printed marks in the image, section by section as the separators divide it,
        /// and matches them with the pattern's.
        /// </summary>
        private GraphicsConfirmationHelper ProcessPrintShotImage(Bitmap image, Pattern pattern)
        {
            var settings = AppSettings.Default.PrintedGraphicsSettings;
            var helper = new GraphicsConfirmationHelper(pattern, ProjectDefinition.ToolMap, Project.ToolReferences, settings,
                AppSettings.Default.VisionSystemSettings, TransformProvider, _printshotAutomationManager?.GetCurrentPatternMasterFiducialLocation());

            double offset = 0;
            IReadOnlyList<Point2d> masterLocations = new Point2d[0];
            if (_printshotAutomationManager != null)
                masterLocations = _printshotAutomationManager.GetCurrentUserDefinedMasterFiducialLocations(out offset);
            helper.ProcessImage(settings.VerticalSeparatorLocations ?? new List<double>(), settings.HorizontalSeparatorLocations ?? new List<double>(),
                new MasterFiducialLocations(masterLocations, offset));

            return helper;
        }

        /// <summary>
        /// Every section of the image must have matched enough marks to place its entities.
        /// </summary>
        private static bool ValidatePrintShotFiducials(GraphicsConfirmationHelper helper)
        {
            return helper.PdfFiducialCount > 0
                   && helper.CurrentSections.Any()
                   && helper.CurrentSections.All(s => s.LastProcessingResult != null && s.LastProcessingResult.CanRegenerateEntities);
        }

        private static IReadOnlyList<TransformedEntityCollection> GeneratePrintShotEntityCollections(GraphicsConfirmationHelper helper)
        {
            return helper.CurrentSections
                .Select(s => helper.RegenerateEntities(s.LastProcessingResult))
                .Where(e => e != null)
                .ToList();
        }

        /// <summary>
        /// Frames after the first are conveyed onto the table, which needs a conveyor that is
        /// allowed to advance.
        /// </summary>
        private bool CheckPlotOptionsSupportPrintShot()
        {
            if (IsConveyor)
                return true;

            UniformMessageBox.ShowWarning(Resources.PrintShotNeedsConveyor, MessageBoxButton.OK);
            return false;
        }

        /// <summary>
        /// A new pattern like the PrintShot pattern, holding the entities placed on the table.
        /// </summary>
        private Pattern PatternTransform(EntityCollection entities)
        {
            var pattern = GetPrintShotPattern() ?? _printshotAutomationManager?.GetCurrentPattern()?.Pattern;
            return pattern.With(persistedId: Guid.NewGuid(), entities: entities,
                name: pattern.Name + " " + PrintedGraphics.Properties.Resources.ModifiedSuffix);
        }

        /// <summary>
        /// Leaves the printed graphics editor and returns to the project.
        /// </summary>
        private void CleanupPrintShot()
        {
            PrintedGraphicsEditingHost.PlotPatternRequested -= PrintedGraphicsEditingHost_PlotPatternRequested;
            PrintedGraphicsEditingHost.Cleanup();

            if (EditingMode == EditingMode.PrintedGraphics)
                EditingMode = EditingMode.ProjectEditing;
        }
    }
}
