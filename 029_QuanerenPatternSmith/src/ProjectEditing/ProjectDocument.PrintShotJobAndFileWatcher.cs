/*
 * Handles two jobs for a project document: the PrintShot flow and watching the document's file on
 * disk. In PrintShot, edited printed-graphics entities become pattern copies in a nest, which is
 * checked against the plotter table's length and bounds, added to the project and plotted. The job
 * then calls back for each later frame's copies, a table image is taken when the gantry clears,
 * and cancel events reopen the editor or roll the automation back. The file watcher follows
 * renames and prompts for a reload when the file changes. A prompt for an inactive document waits
 * until it is activated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls.Ribbon;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Patterns;
using Quaneren.PatternSmith.CallabexDiscovery;
using Quaneren.PatternSmith.Composition;
using Unity;
using Quaneren.PatternSmith.Plotting;
using Quaneren.PatternSmith.Plugins;
using Quaneren.Plotting.UI;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.FileSystem;
using Quaneren.Presentation.Nesting.Features;
using Quaneren.Presentation.Project.Actions;
using Quaneren.PrintedGraphics;
using Quaneren.PrintedGraphics.Editor.Reports;
using ImageProcessing = Quaneren.Vision.ImageProcessing;

namespace Quaneren.PatternSmith.ProjectEditing
{
    public sealed partial class ProjectDocument : ProjectDocumentBase, INestDataQuerySource, IProjectFileSource, IProjectMaterialSource, IPatternOperationContainer
    {
        /// <summary>
        /// Set the first time a plot request attaches the nest editor's ChangesCompleted handler,
        /// so later requests do not attach it again.
        /// </summary>
        private bool _printShotNestChangesHandlerAdded;

        /// <summary>
        /// Builds the nest for a later automation frame. Each entity collection is converted to
        /// table coordinates in place, and its bounds centre becomes the copy location. The
        /// entities become a recentred pattern with a new persisted id. A single pattern type keeps
        /// that pattern whole; otherwise it is split into extracted patterns, and each keeps its
        /// offset from the parent. For example, centre (500,300), p.Location (20,-10) and
        /// newPattern.Location (0,0) give a copy at (520,290).
        /// </summary>
        private Nest GetPrintShotNest(Quaneren.PrintedGraphics.GraphicsConfirmationHelper helper, Pattern pattern, IReadOnlyList<ImageProcessing.TransformedEntityCollection> entityCollections)
        {
            var copies = new List<Core.Nesting.Pattern.Copy>();

            foreach (var entityCollection in entityCollections)
            {
                helper.ConvertFromCanvasToTable(entityCollection);

                var location = entityCollection.Entities.GetBounds().Center;

                var newPattern = pattern.With(persistedId: Guid.NewGuid(),
                    entities: entityCollection.Entities,
                    name: pattern.Name + " " + PrintedGraphics.Properties.Resources.ModifiedSuffix).CenterEntities(false, false);

                IEnumerable<Pattern> patterns;

                if (_printshotAutomationManager != null && _printshotAutomationManager.PatternType.IsSingle())
                {
                    patterns = new[] { newPattern };
                }
                else
                {
                    patterns = PatternExtraction.ExtractPatterns(newPattern).NewPatterns;
                }

                copies.AddRange(patterns.Select(p => new Core.Nesting.Pattern.Copy(p, location + p.Location - newPattern.Location)));
            }

            // Only the bite size is taken from here, and it equals the table length. The nest
            // reuses the current nest's material as it is.
            GetPrintShotNestSize(out var width, out var length, out var biteSize);

            return new Nest(material: Project.CurrentNest.Material, copies: copies, name: PrintShotNestName,
                biteSize: new PositiveDouble(biteSize));
        }

        /// <summary>
        /// The message goes to the driver's display when a job and driver exist, and is always
        /// shown in a warning box as well.
        /// </summary>
        private void ShowPrintShotErrorMessages(string message)
        {
            Job?.PolarisDriver?.DisplayPrintShotError(message);
            UniformMessageBox.ShowWarning(message, MessageBoxButton.OK);
        }

        /// <summary>
        /// Queues the action on the UI dispatcher without waiting. Watcher and job callbacks use it
        /// to reach the UI thread, and it also postpones work until the current handler has
        /// returned.
        /// </summary>
        private static void Dispatch(Action action)
        {
            var ignored = Application.Current.Dispatcher.BeginInvoke(
                (Delegate) action);
        }

        /// <summary>
        /// Runs when a job canceled after a failed frame. On the UI thread it reopens the printed
        /// graphics editor: with the current automation pattern when there are several patterns and
        /// the automation is not completed, otherwise with the PrintShot pattern.
        /// </summary>
        private void PrintShotJob_Canceled(object sender, Quaneren.Plotting.UI.JobCancelEventArgs e)
        {
            if (Job == null)
            {
                return;
            }

            ((Quaneren.Plotting.UI.Job)sender).Canceled -= PrintShotJob_Canceled;

            Dispatch(() =>
            {
                if (_printshotAutomationManager == null)
                {
                    return;
                }

                if (_printshotAutomationManager.Patterns.Count > 1)
                {
                    if (!_printshotAutomationManager.IsCompleted)
                    {
                        EditPrintedGraphics(_printshotAutomationManager.GetCurrentPattern().Pattern, false);
                    }
                }
                else
                {
                    EditPrintedGraphics(GetPrintShotPattern(), false);
                }
            });
        }

        /// <summary>
        /// Prepares a restart after a failed frame by hooking the job's Canceled event, so
        /// cancelling reopens the editor. When showErrorMessage is true it also shows the given
        /// message, or the register-marker mismatch text when message is null.
        /// </summary>
        private void RegisterEventForPlotJobRestart(string message = null, bool showErrorMessage = true)
        {
            if (Job != null)
            {
                Job.Canceled += PrintShotJob_Canceled;
            }

            if (showErrorMessage)
            {
                ShowPrintShotErrorMessages(message ?? PatternSmith.Properties.Resources.PrintShotRegisterMarkerMismatch);
            }
        }

        /// <summary>
        /// Per-frame callback handed to the plot job. It advances the automation, photographs and
        /// processes the table, and builds a nest from the result. It returns that nest's copies
        /// only after fiducial, section-count, length and bounds checks all pass. Every early exit
        /// returns null, and most of them also register a restart with a message.
        /// </summary>
        private ReadOnlyCollection<Core.Nesting.Pattern.Copy> QueryForNestedCopies()
        {
            // We are not in PrintShot
            if (_printshotAutomationManager == null)
            {
                return null;
            }

            // The iteration advances before the completion check, so completion is judged on the
            // new iteration.
            _printshotAutomationManager.NextIteration();

            if (_printshotAutomationManager.IsCompleted)
            {
                return null;
            }

            // With this setting every frame goes through the editor: no image is processed, and
            // the restart hook is registered without a message.
            if (AppSettings.Default.PrintedGraphicsSettings.AlwaysShowEditorDuringAutomation)
            {
                RegisterEventForPlotJobRestart(showErrorMessage: false);
                return null;
            }

            var imageBitmap = LoadPrintShotImage();
            if (imageBitmap == null)
            {
                return null;
            }

            // Uses the automation's current pattern, falling back to the PrintShot pattern when
            // there is none.
            var pattern = _printshotAutomationManager.GetCurrentPattern()?.Pattern ?? GetPrintShotPattern();
            var helper = ProcessPrintShotImage(imageBitmap, pattern);

            if (!ValidatePrintShotFiducials(helper))
            {
                RegisterEventForPlotJobRestart();

                return null;
            }

            var entityCollections = GeneratePrintShotEntityCollections(helper);
            // Each detected section must produce one entity collection. A different count means
            // the image did not match, so the frame is rejected.
            if (entityCollections.Count != helper.CurrentSections.Count)
            {
                RegisterEventForPlotJobRestart();
                return null;
            }

            var nest = GetPrintShotNest(helper, pattern, entityCollections);
            if (nest.Copies.Count == 0)
            {
                RegisterEventForPlotJobRestart(PatternSmith.Properties.Resources.GeneratingElementsForPrintShotIssue);
                return null;
            }

            // The copies must end short of the PrintShot table length for this plotter; reaching
            // it counts as too far to the right.
            if (nest.GetNestedLength() >= PrintShotUtilities.GetPrintShotTableLength(PlotterManager.Plotter))
            {
                RegisterEventForPlotJobRestart(PatternSmith.Properties.Resources.PrintShotPatternTooFarToTheRight);
                return null;
            }

            // Invoke blocks until the UI thread has computed the nest bounds, which serve as the
            // table bounds for the out-of-bounds test.
            var outOfBounds = Application.Current.Dispatcher.Invoke(() => NestEditor.GetNestBounds(nest));

            var nestingArgs = new NestingArguments(copies: nest.Copies, obstructions: new List<Obstruction>(),
                tableBounds:outOfBounds, nestPerimeter:nest.HidePerimeter);

            if (nest.GetOutOfBounds(nestingArgs).Any())
            {
                RegisterEventForPlotJobRestart(PatternSmith.Properties.Resources.PrintShotOutOfBoundsPattern);
                return null;
            }

            // Ensure nest update each iteration
            Dispatch(() => Job.PlottingView.ChangeNest(nest));

            // The plotting view receives the nest later on the UI thread, while the job gets a
            // read-only snapshot of the copies right away.
            return nest.Copies.ToList().AsReadOnly();
        }

        /// <summary>
        /// Width is the roll width of the current nest's material; the cast throws if that material
        /// is not a RollInstance. On a conveyor the length is the larger of the nest override and
        /// the table length: override 3000 with table 1800 gives 3000, and override 0 gives 1800.
        /// Off a conveyor it is the table length. Bite size is always the table length.
        /// </summary>
        private void GetPrintShotNestSize(out double width, out double length, out double biteSize)
        {
            var nestSettings = AppSettings.Default.ProjectSettings.GetChildSettings<INestSettings>();

            width = ((RollInstance)ProjectDefinition.Project.CurrentNest.Material).Width;

            length = IsConveyor
                ? Math.Max(nestSettings.ConveyorNestLengthOverride, PlotterManager.Plotter.MachineInfo.TableLength)
                : PlotterManager.Plotter.MachineInfo.TableLength;

            biteSize = PlotterManager.Plotter.MachineInfo.TableLength;
        }

        /// <summary>
        /// Handles the editor's request to plot. The edited entities become new patterns and copies
        /// in a fresh nest, which is checked for length and bounds. The patterns and nest are then
        /// added, and the PrintShot table plot starts. An empty request only cleans up. A failed
        /// check sets e.Cancel and warns before anything is added to the project.
        /// </summary>
        private void PrintedGraphicsEditingHost_PlotPatternRequested(object sender, PrintedGraphics.PlotPrintedPatternEventArgs e)
        {
            if (e.Entities == null || !e.Entities.Any())
            {
                CleanupPrintShot();
                // no entities found for print shot
                return;
            }

            if (_printshotAutomationManager != null)
            {
                if (_printshotAutomationManager.Patterns.Count > 1)
                {
                    if (!CheckPlotOptionsSupportPrintShot())
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            // A single job applies only to a single pattern type on a conveyor with flexible
            // material, and only when the large-single-pattern setting is on. It reuses the
            // original pattern's geometry in place of the edited entities.
            var changeToSingleJob = _printshotAutomationManager != null && _printshotAutomationManager.PatternType == PatternTypeForPrintShot.Single
                                    && IsConveyor && AppSettings.Default.PrintedGraphicsSettings.PlaceLargeSinglePatternUsingSingleImage
                                    && AppSettings.Default.PrintedGraphicsSettings.MaterialType == MaterialType.Flexible;

            // Saved here and restored after the patterns and nest are added, so these edits leave
            // the project's persistence state as it was.
            var savedPersistenceState = Project.PersistenceState;

            var oldPattern = GetPrintShotPattern();
            var patterns = new List<Pattern>();
            var copies = new List<Core.Nesting.Pattern.Copy>();

            var xOffset = oldPattern.GetNestingBounds().Width / 2;

            foreach (var entityCollection in e.Entities)
            {
                //Warning! TransformedEntityCollection.Pattern must not be used after changing the transform here.
                PrintedGraphicsEditingHost.Helper.ConvertFromCanvasToTable(entityCollection);

                // Bounds are taken after conversion to table coordinates, so copyCenter is a table
                // position.
                var bounds = entityCollection.Entities.GetBounds();
                var copyCenter = bounds.Center;
                double halfWidth;

                // Single-job branch. The new pattern is the old pattern without its fiducial
                // circles, rotated by the collection's original rotation. The automation's
                // reference point relative to the pattern is rotated the same way and added to
                // copyCenter, so the copy sits where the printed pattern was found.
                if (changeToSingleJob)
                {
                    halfWidth = oldPattern.GetNestingBounds().Width / 2;
                    xOffset += halfWidth + 5;
                    var offset = _printshotAutomationManager.GetCurrentPattern().GetPointRelativeToPattern(Point2d.Zero);

                    var entitiesFiltered = new EntityCollection(oldPattern.Entities.Where(oldEntity => !FiducialLayer.EntityIsFiducial(oldEntity, out CircleEntity id)));

                    Transform2d transform = new Transform2d();
                    transform.Rotate(entityCollection.OriginalTransformRotation);

                    offset = transform.Transform(offset);

                    var newPattern = PatternTransform(new EntityCollection(entitiesFiltered.GetTransformedEntities(transform)));

                    patterns.Add(newPattern);
                    copies.Add(new Core.Nesting.Pattern.Copy(newPattern, copyCenter + offset));
                }
                else
                {
                    // Translate PrintShot Entities back to the referenced patterns Origin
                    Transform2d transform = new Transform2d();
                    // The edited entities are moved so their centre is at the origin, and the copy
                    // placed at copyCenter puts them back. A centre of (800,400) shifts the
                    // entities by (-800,-400) and places the copy at (800,400).
                    transform.Translate(-copyCenter);
                    entityCollection.TransformEntities(transform);

                    halfWidth = bounds.Width / 2;
                    xOffset += halfWidth + 5;
                    var newPattern = PatternTransform(entityCollection.Entities);

                    if (_printshotAutomationManager != null
                        && _printshotAutomationManager.PatternType.IsSingle())
                    {
                        patterns.Add(newPattern);
                        copies.Add(new Core.Nesting.Pattern.Copy(newPattern, copyCenter));
                    }
                    else
                    {
                        // For multi-part patterns, each extracted pattern keeps its offset from
                        // the parent's location relative to copyCenter.
                        var newPatterns = PatternExtraction.ExtractPatterns(newPattern).NewPatterns;

                        patterns.AddRange(newPatterns);
                        copies.AddRange(newPatterns.Select(p => new Core.Nesting.Pattern.Copy(p, copyCenter + p.Location - newPattern.Location)));
                    }
                }

                xOffset += halfWidth;
            }

            GetPrintShotNestSize(out var width, out var length, out var biteSize);

            if (changeToSingleJob)
            {
                // A single job may run past the table, so the material is lengthened to the right
                // edge of the furthest copy: length 1800 with a maximum X of 2400 gives 2400.
                length = Math.Max(length, copies.Max(c => c.GetBounds().Max.X));
            }

            // Uses the current roll material with its length replaced by the computed length.
            var material = ((RollInstance)ProjectDefinition.Project.CurrentNest.Material).WithLength(new PositiveDouble(length));
            var nest = new Nest(material: material, copies: copies, name: PrintShotNestName, new PositiveDouble(biteSize));

            if (nest.GetNestedLength() >= PrintShotUtilities.GetPrintShotTableLength(PlotterManager.Plotter))
            {
                e.Cancel = true;
                UniformMessageBox.ShowWarning(PatternSmith.Properties.Resources.PrintShotPatternTooFarToTheRight, MessageBoxButton.OK);
                return;
            }

            var outOfBounds = Application.Current.Dispatcher.Invoke(() => NestEditor.GetNestBounds(nest));

            var nestingArgs = new NestingArguments(copies: nest.Copies, obstructions: new List<Obstruction>(),
                tableBounds: outOfBounds, nestPerimeter: nest.HidePerimeter);

            if (nest.GetOutOfBounds(nestingArgs).Any())
            {
                e.Cancel = true;
                UniformMessageBox.ShowWarning(PatternSmith.Properties.Resources.PrintShotOutOfBoundsPattern, MessageBoxButton.OK);
                return;
            }

            // The patterns are added only after every check passes, so a cancelled request leaves
            // the project unchanged.
            ProjectEditor.AddPatterns(patterns.AsReadOnly(),
                new TransformPatternReport(oldPattern: oldPattern, newPatterns: patterns));

            // The handler acts only on changes tagged with the automation object name. It is added
            // once and then stays attached for later plot requests.
            if (!_printShotNestChangesHandlerAdded)
            {
            _printShotNestChangesHandlerAdded = true;
            // Reacts only to changes made under the automation's nest editor object name. For
            // set-up marks on a conveyor it waits for the driver's execution state; detaching
            // before attaching keeps one subscription per driver. Otherwise the plotting view
            // redraws its patterns.
            NestEditor.ChangesCompleted += (nestSender, nestEventArgs) =>
            {
                if (nestEventArgs.ObjectName == JobAutomationManager.NestEditorObjectName)
                {
                    if (Job == null)
                    {
                        return;
                    }

                    if (_printshotAutomationManager?.PatternType == PatternTypeForPrintShot.SetupMarksOnConveyor)
                    {
                        if (Job.PolarisDriver != null)
                        {
                            Job.PolarisDriver.ExecutionStateChanged -= PolarisDriver_ExecutionStateChanged;
                            Job.PolarisDriver.ExecutionStateChanged += PolarisDriver_ExecutionStateChanged;
                        }
                    }
                    else
                    {
                        Job.PlottingView.DrawPatterns();
                    }
                }
            };
            }

            NestEditor.AddNest(nest, true, new NestTransformedPatternReport());

            // Restores the state saved before the patterns and nest were added.
            Project.PersistenceState = savedPersistenceState;

            CleanupPrintShot();

            // The master marks the user placed are kept for the automation's later frames.
            _printshotAutomationManager?.TrySetUserDefinedMasterFiducialLocations(e.MasterFiducialLocations);

            // The nest is now the current table and is plotted at once. The job asks for each
            // later frame's copies, the table is photographed again once the gantry is clear, and
            // the automation is rolled back when the job has ended.
            var plotJobManager = ApplicationContainer.Default.Resolve<PlotJobManager>();
            // Once the job exists it gets hooks for cancel completion, for each later frame's
            // copies and for the gantry clearing, which triggers the next table image.
            plotJobManager.PlotPrintShotTable(this, _printshotAutomationManager, job =>
            {
                plotJobManager.JobCancelCompleted += PlotJobManager_JobCancelCompleted;
                job.QueryForNestedCopiesCallback = QueryForNestedCopies;
                job.GantryCleared += PolarisDriver_GantryClearEvent;
            });
        }

        /// <summary>
        /// Once the set-up marks are plotted on the conveyor, they are photographed and the printed
        /// graphics editor opens on them.
        /// </summary>
        private void PolarisDriver_ExecutionStateChanged(object sender, EventArgs<Core.States.State> e)
        {
            // Only the driver's JobCompleted state proceeds. The handler then detaches itself, so
            // one subscription opens the editor once.
            if (e.Value != Quaneren.Plotting.Drivers.PolarisDriver.JobCompleted)
            {
                return;
            }

            ((Quaneren.Plotting.Drivers.PolarisDriver)sender).ExecutionStateChanged -= PolarisDriver_ExecutionStateChanged;
            Dispatch(() => EditPrintedGraphics(GetPrintShotPattern(), false));
        }

        /// <summary>
        /// Captures an undistorted table image to the image file path and returns whether the
        /// capture succeeded. If a temporary table.jpg exists, it is first copied over that path
        /// and the capture is told to use the existing image. On failure the image file is deleted,
        /// so a later step cannot read a stale image.
        /// </summary>
        private static bool TakeUndistortedImage(out IVisionSystemDevice device)
        {
            var printshotImagePath = Path.Combine(PrintedGraphicsConstants.PlugInDataPath, "Temp", "table.jpg");
            bool useExistingImage = File.Exists(printshotImagePath);

            if (useExistingImage)
            {
                FileUtilities.CopyFile(printshotImagePath, PrintedGraphicsConstants.ImageFilePath, true);
            }

            var status = CallabexDiscoveryUtilities.CaptureUndistortedImage(Application.Current.MainWindow, PrintedGraphicsConstants.ImageFilePath,
                out device, useExistingImage);

            if (!status)
            {
                FileUtilities.DeleteFile(PrintedGraphicsConstants.ImageFilePath);
            }


            return status;
        }

        /// <summary>
        /// Runs synchronously on the UI thread and takes the next table image. With no automation
        /// manager, an image is always taken. With TotalIterations 3, a multi-pattern run takes no
        /// image at CurrentIteration 2, and a single-pattern run takes none at 3. The capture
        /// result is not checked here.
        /// </summary>
        private void PolarisDriver_GantryClearEvent(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (_printshotAutomationManager != null)
                {
                    if (_printshotAutomationManager.Patterns.Count > 1)
                    {
                        // Only take an image after every individual plot except the last
                        if (_printshotAutomationManager.CurrentIteration == (_printshotAutomationManager.TotalIterations - 1))
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Only take an image after every individual plot
                        if (_printshotAutomationManager.CurrentIteration == _printshotAutomationManager.TotalIterations)
                        {
                            return;
                        }
                    }
                }

                TakeUndistortedImage(out var dev);
            });
        }

        /// <summary>
        /// Detaches itself, then handles three cases. If the job belongs to another document or
        /// never started, the automation rolls back, and it is dropped once completed. If this
        /// document's started job has automation, it only rolls back. Without automation, the
        /// plotted nest may be removed and its source patterns are removed from the project, with
        /// the persistence state restored.
        /// </summary>
        private void PlotJobManager_JobCancelCompleted(object sender, PlotJobCancelCompletedEventArgs e)
        {
            ((PlotJobManager)sender).JobCancelCompleted -= PlotJobManager_JobCancelCompleted;

            // Cancelling for a reason other than PrintShot -- clear the state of the PrintShot Automation so no issues arise in the future
            if (e.Document != this || !e.DidJobStart)
            {
                if (_printshotAutomationManager != null)
                {
                    _printshotAutomationManager.RestoreToStartingUndoOperation();

                    // Clear the state of the PrintShot Automation Manager so no issues arise in the future
                    if (_printshotAutomationManager.IsCompleted)
                    {
                        _printshotAutomationManager = null;
                    }
                }
                return;
            }

            if (_printshotAutomationManager != null)
            {
                _printshotAutomationManager.RestoreToStartingUndoOperation();
                return;
            }

            var savedPersistenceState = Project.PersistenceState;

            // Source patterns are gathered before the nest can be removed, and Distinct lists a
            // pattern once even when several copies share it.
            var copies = Project.CurrentNest.Copies.Select(c => c.Source).Distinct().ToList();

            if (AppSettings.Default.PrintedGraphicsSettings.RemoveNestAfterPlotting)
            {
                NestEditor.RemoveNest(Project.CurrentNest, new RemoveNestsReport(Project.CurrentNest));
            }

            ProjectEditor.RemovePatterns(copies, new RemovePatternsReport(copies));

            Project.PersistenceState = savedPersistenceState;
        }

        /// <summary>
        /// Watch the file for changes outside of Pattern Smith or Polaris, prompt for reload.
        /// </summary>
        public void SetupWatcher()
        {
            // Detaching the old watcher's handlers first means a replaced watcher no longer
            // reaches this document. That lets this method run again whenever the WatchOpenFiles
            // setting changes.
            if (_watcher != null)
            {
                _watcher.Changed -= Watcher_Changed;
                _watcher.Renamed -= Watcher_Renamed;
                _watcher.Error -= Watcher_Error;

                _watcher = null;
            }

            if (AppSettings.Default.WatchOpenFiles == false)
            {
                return;
            }

            // A file name without a directory part gives no watcher.
            var directory = Path.GetDirectoryName(FileName);
            if (string.IsNullOrEmpty(directory))
            {
                return;
            }

            try
            {
                // The filter limits events to this document's own file. If construction throws,
                // _watcher stays null and the document runs without file notifications.
                _watcher = new FileSystemWatcher(directory)
                {
                    Filter = Path.GetFileName(FileNameOnly),
                    EnableRaisingEvents = true
                };

                _watcher.Changed += Watcher_Changed;
                _watcher.Renamed += Watcher_Renamed;
                _watcher.Error += Watcher_Error;
            }
            catch
            {
                // ignored, we will just have to deal with not getting watcher updates
            }
        }

        /// <summary>
        /// Does nothing when no watcher exists; otherwise it turns event raising on or off.
        /// </summary>
        public void SetWatcherEnabled(bool enable)
        {
            if (_watcher != null)
            {
                _watcher.EnableRaisingEvents = enable;
            }
        }

        public event EventHandler<DocumentFileNameChangedEventArgs> FileRenamed;
        public event EventHandler ReloadDocumentRequested;
        /// <summary>
        /// These two flags are set only by the reload prompt, before ReloadDocumentRequested is
        /// raised.
        /// </summary>
        public bool SaveDocumentOnReload { get; private set; }
        public bool ClosingFromReload { get; private set; }

        /// <summary>
        /// The filter is switched to the new name so the watcher keeps following the renamed file.
        /// FileName and the FileRenamed event are updated later on the UI thread.
        /// </summary>
        private void Watcher_Renamed(object sender, RenamedEventArgs e)
        {
            _watcher.EnableRaisingEvents = false;

            Dispatch(() =>
            {
                var oldFileName = FileName;
                FileName = e.FullPath;
                FileRenamed?.Invoke(this, new DocumentFileNameChangedEventArgs(oldFileName, FileName));
            });

            _watcher.Filter = e.Name;
            _watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Events stay off while a change is handled, so repeated writes do not stack prompts. For
        /// an inactive document the prompt is deferred to activation. For a Changed event, events
        /// turn back on only after the dialog has closed.
        /// </summary>
        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            _watcher.EnableRaisingEvents = false;

            if (IsActive == false)
            {
                _promptForChangedActionOnDocumentActivated = true;
                _watcher.EnableRaisingEvents = true;
                return;
            }

            if (e.ChangeType == WatcherChangeTypes.Changed)
            {
                Dispatch(() =>
                {
                    PromptForProjectChangedAction();
                    _watcher.EnableRaisingEvents = true;
                });
            }
        }

        /// <summary>
        /// Brings a window forward before asking. For an external editor that is the last open
        /// ribbon or uniform window, or else the main window, and an unknown editing mode throws.
        /// The reload question applies when the project is not persisted. Both reload choices set
        /// the flags and raise ReloadDocumentRequested, Ignore does nothing, and any other result
        /// throws.
        /// </summary>
        private void PromptForProjectChangedAction()
        {
            switch (EditingMode)
            {
                case EditingMode.ProjectEditing:
                case EditingMode.PrintedGraphics:
                    Application.Current.MainWindow?.Activate();
                    break;
                case EditingMode.UsingExternalEditor:
                    (Application.Current.Windows.Cast<Window>().LastOrDefault(w =>
                         w is UniformWindow or UniformRibbonWindow or RibbonWindow) ?? Application.Current.MainWindow)
                        ?.Activate();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            var icon = FileIcons.GetPageIconFileImageName(FileName, "New", false);
            var reloadQuestion = Project.PersistenceState == Quaneren.Core.Project.SavedState.NotPersisted;

            switch (ProjectChangedDialog.ShowDialog(reloadQuestion, icon))
            {
                //reload without saving changes
                case DocumentChangedAction.ReloadWithoutSaving:
                    ClosingFromReload = true;
                    SaveDocumentOnReload = false;
                    ReloadDocumentRequested?.Invoke(this, EventArgs.Empty);
                    break;

                // signal that we are closing the document, but swallow the nav requests
                case DocumentChangedAction.SaveAndReload:
                    ClosingFromReload = true;
                    SaveDocumentOnReload = true;
                    ReloadDocumentRequested?.Invoke(this, EventArgs.Empty);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                case DocumentChangedAction.Ignore:
                    break;
            }
        }

        /// <summary>
        /// The deferred prompt runs at ApplicationIdle priority, after pending work such as
        /// rendering. The flag is cleared only after the dialog returns.
        /// </summary>
        protected override void OnActivated()
        {
            if (_promptForChangedActionOnDocumentActivated)
            {
                Application.Current.Dispatcher.Invoke(
                    PromptForProjectChangedAction,
                    DispatcherPriority.ApplicationIdle);

                _promptForChangedActionOnDocumentActivated = false;
            }
        }

        /// <summary>
        /// After an error the watcher stops raising events and is not restarted here; with a
        /// debugger attached, execution breaks.
        /// </summary>
        private void Watcher_Error(object sender, ErrorEventArgs e)
        {
            if (_watcher == null)
            {
                return;
            }

            _watcher.EnableRaisingEvents = false;
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        /// <summary>
        /// Any change to the setting rebuilds the watcher, or removes it when watching is off.
        /// </summary>
        private void AppSettings_WatchOpenFilesChanged(object sender, EventArgs e)
        {
            SetupWatcher();
        }
    }
}
