using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Quaneren.Presentation.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Security;
using Quaneren.Plotting;
using Quaneren.Plotting.UI;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.PatternSmith.ProjectEditing.Plotting.CustomData;
using Quaneren.PatternSmith.Security;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Plotting.Projection;
using Resources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.Plotting
{
    /// <summary>
    /// Builds the 014 plotting job for a project document's current table, hands it to the
    /// document (whose job view then replaces the nest editor) and starts it. When the job is
    /// cancelled or finished it is taken from the document again and JobCancelCompleted tells the
    /// listeners.
    /// </summary>
    public class PlotJobManager
    {
        private readonly PlotterManager _plotterManager;
        private readonly DataSourcesService _sourcesService;
        private readonly DocumentManager _documentManager;
        private readonly Dictionary<ProjectDocument, string> _logFileNames = new Dictionary<ProjectDocument, string>();

        public PlotJobManager(PlotterManager plotterManager, DataSourcesService sourcesService, DocumentManager documentManager)
        {
            _plotterManager = plotterManager ?? throw new ArgumentNullException(nameof(plotterManager));
            _sourcesService = sourcesService ?? throw new ArgumentNullException(nameof(sourcesService));
            _documentManager = documentManager ?? throw new ArgumentNullException(nameof(documentManager));
        }

        /// <summary>
        /// Raised once a job's cancel has completed and the job has left its document.
        /// </summary>
        public event EventHandler<PlotJobCancelCompletedEventArgs> JobCancelCompleted;

        /// <summary>
        /// Only one job runs at a time: a job in any open document makes the plotter in use.
        /// </summary>
        public CanPlotStatus CanPlot(ProjectDocument document)
        {
            var plotter = _plotterManager.Plotter;
            if (plotter == null)
                return CanPlotStatus.NotSelected;
            if (!plotter.IsSupported())
                return CanPlotStatus.NotSupported;
            if (plotter.ConnectionInfo == null)
                return CanPlotStatus.NeedsToBeRediscovered;
            if (_documentManager.Documents.OfType<ProjectDocument>().Any(d => d.HasJob))
                return CanPlotStatus.InUse;
            if (document?.Project?.CurrentNest == null || document.Project.CurrentNest.Copies.Count == 0)
                return CanPlotStatus.AvailableButCantPlot;
            return CanPlotStatus.Available;
        }

        public static void ShowCantPlotMessage(CanPlotStatus status)
        {
            switch (status)
            {
                case CanPlotStatus.Available:
                    return;
                case CanPlotStatus.NotSelected:
                case CanPlotStatus.NeedsToBeRediscovered:
                    UniformMessageBox.ShowWarning(Resources.NoPlotterMessage);
                    return;
                case CanPlotStatus.NotSupported:
                    UniformMessageBox.ShowWarning(Quaneren.Plotting.UI.Properties.Resources.OnlyPolarisDriverSupported);
                    return;
                default:
                    UniformMessageBox.ShowWarning(Resources.NoPlottingDataToSendStatus);
                    return;
            }
        }

        /// <summary>
        /// Plots the current table of the document on the selected plotter.
        /// </summary>
        public void PlotCurrentTable(ProjectDocument document)
        {
            StartJob(document);
        }

        /// <summary>
        /// The next job plotted on the document (the /plottofile switch's, once the project's
        /// content is in place) writes its plot log to logFileName when it ends.
        /// </summary>
        public void PlotDocumentToFile(ProjectDocument document, string logFileName)
        {
            _logFileNames[document] = logFileName;
        }

        /// <summary>
        /// Plots the PrintShot nest, the current table, as the first frame of the automation:
        /// each later conveyor frame asks the document for its copies. joinJob gets the job before
        /// it starts, for the document to hand it what the run needs.
        /// </summary>
        public void PlotPrintShotTable(ProjectDocument document, JobAutomationManager automationManager, Action<Quaneren.Plotting.UI.Job> joinJob)
        {
            StartJob(document, automationManager, joinJob);
        }

        /// <summary>
        /// The job runs as many times as the document's RunJobCount asks (the /plot#N count),
        /// which then goes back to once.
        /// </summary>
        private void StartJob(ProjectDocument document, JobAutomationManager automationManager = null, Action<Quaneren.Plotting.UI.Job> joinJob = null)
        {
            var status = CanPlot(document);
            if (status != CanPlotStatus.Available)
            {
                ShowCantPlotMessage(status);
                return;
            }

            // The plot options' custom data templates ask for this job's data (its job data file and
            // label fields); cancelling them plots nothing.
            if (!CustomPlotDataDialog.ShowDialog(out var customData))
                return;

            var runCount = document.RunJobCount;
            document.RunJobCount = 1;
            _logFileNames.TryGetValue(document, out var logFileName);
            _logFileNames.Remove(document);

            var plotter = _plotterManager.Plotter;
            var settings = AppSettings.Default;
            var labelPrinting = new LabelPrintingPlottingDataSource(plotter, settings.PlottingSettings,
                Rights.Management.GetUnlockStatus() == PermissionStatus.Unlocked);
            var projector = string.IsNullOrEmpty(plotter.MachineInfo?.ProjectorIpAddress)
                ? null
                : ProjectorManager.GetActiveProjectorFromIpAddress(plotter.MachineInfo.ProjectorIpAddress);
            var options = new JobOptions(
                forceAbsoluteCoords: false,
                checkOverlapsAndOutOfBoundsIssues: true,
                queryForCopies: automationManager != null,
                maxPlotterAccelerationPercent: 100,
                jobAutomationManager: automationManager) { CustomData = customData };

            Quaneren.Plotting.UI.Job job;
            try
            {
                job = new Quaneren.Plotting.UI.Job(_plotterManager, plotter, _plotterManager.VersionList, document, document.Project, _sourcesService,
                    labelPrinting, settings, settings.ProjectorSettings, settings, document.ProjectEditor, options, projector, runCount);
            }
            catch (NullReferenceException)
            {
                UniformMessageBox.ShowWarning(Resources.NoPlotterMessage);
                return;
            }

            // An unsupported plotter leaves the job without a driver; it is never handed on.
            if (job.PolarisDriver == null)
                return;

            if (settings.EnableJobDataFiles)
                WriteJobDataFiles(job, settings.JobDataFilesFolder, Path.GetFileNameWithoutExtension(document.FileName));

            void OnCanceled(object sender, JobCancelEventArgs e)
            {
                job.Canceled -= OnCanceled;
                // The job leaves its document once every Canceled handler has seen it (PrintShot's
                // reopens its editor after a failed frame).
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (logFileName != null)
                        File.WriteAllLines(logFileName, job.PlotLog);
                    document.Job = null;
                    job.Cleanup();
                    JobCancelCompleted?.Invoke(this, new PlotJobCancelCompletedEventArgs(document, e));
                }));
            }

            job.Canceled += OnCanceled;
            joinJob?.Invoke(job);
            if (projector != null)
                ShowCopiesOnProjector(job, labelPrinting, settings.ProjectorSettings, projector);
            document.Job = job;
            job.Start(true);
        }

        /// <summary>
        /// "Generate job summary files": each table the job runs writes its summary file into the
        /// folder when it ends. The callbacks may run off the UI thread; UniformMessageBox shows the
        /// warning on it.
        /// </summary>
        private static void WriteJobDataFiles(Quaneren.Plotting.UI.Job job, string folder, string projectName)
        {
            var jobDataFile = new JobDataFile(folder, projectName);
            job.JobDataCollectionCallback = jobDataFile.CollectJobData;
            job.JobDataCompleteCallback = (jobStarted, succeeded, tableActive, pauseActive, eStopActive, timeLine, readMachineUsage) =>
            {
                try
                {
                    jobDataFile.WriteJobData(jobStarted, succeeded, tableActive, pauseActive, eStopActive, timeLine, readMachineUsage);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
                {
                    UniformMessageBox.ShowWarning(Resources.InvalidJobDataFileDirectory);
                }
            };
        }

        /// <summary>
        /// The pickup projector shows the hide's outline and the copies as they are cut, drawn by
        /// 026's image generator on the job's projector events.
        /// </summary>
        private static void ShowCopiesOnProjector(Quaneren.Plotting.UI.Job job, LabelPrintingPlottingDataSource labelPrinting,
            IVisionProjectorSettings projectorSettings, IProjectorController projector)
        {
            var generator = new NestImageGenerator(job.ProjectDefinition, labelPrinting, projectorSettings) { IsConveyor = job.IsConveyor };
            generator.InitializeImageGenerator(projector);

            job.DisplayHideOnProjectorHandler += (sender, e) => generator.GenerateHideOutline();
            job.UpdateStaticProjectorHandler += (sender, e) =>
            {
                // An empty id marks the end of the table: every copy is shown as cut.
                if (e.CompletedPattern == Guid.Empty)
                    generator.AllCopiesCompleteEvent(e.JobStartPoint);
                else
                    generator.CopyCompleteEvent(e.JobStartPoint, e.CompletedPattern);
            };
            job.UpdateConveyorProjectorImageHandler += (sender, e) =>
                generator.GenerateAndUploadConveyorImage(e.JobStartPoint, e.XPosition, e.FrameWidth, e.CompletedPatterns);
        }
    }
}
