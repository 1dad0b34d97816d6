/*
 * Runs nesting by launching an external NestFab program and exchanging XML files with it in a
 * fixed folder under local application data. Start clears the previous job and result files,
 * serialises the nesting data built in the constructor as the job file, and launches the program
 * with both paths as arguments. When the process exits, the result file is deserialised on the
 * exiting thread. UI state, progress and dialog closing are then updated on the application
 * dispatcher. A run counts as in progress exactly while the stored process exists and has not
 * exited.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Nesting.NestFab.Serialization;
using Quaneren.Nesting.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using NestFab = Quaneren.Nesting.NestFab.NestFab;
using static Quaneren.Nesting.Properties.Nesting;

namespace Quaneren.Nesting
{
    public class AutoNestingNestFab : AutoNestingBase
    {
        private readonly ProcessStartInfo _processInfo;
        private readonly MyNestingData _nestingData;
        private Process _process;
        private string _nestingFolderPath;

        public AutoNestingNestFab(PresentationProject project, System.Collections.Generic.IEnumerable<Pattern> patterns, RectangularBounds bounds,
            IAlignmentManager alignmentManager, NonnegativeDouble edgeSpacing, NonnegativeDouble copySpacing, INestSettings nestSettings, IAutoNestSettings settings, LengthUnits lengthUnits,
            string nestFabPath) : base(settings)
        {
            // Reuses the sequence when it already is a list, so it is enumerated only once for
            // both uses below.
            var patternList = patterns as System.Collections.Generic.IList<Pattern> ?? patterns.ToList();
            _nestingData = NestFab.NestFab.BuildNestingData(lengthUnits, project, alignmentManager, AutoNestOption.NestFromCurrent, nestSettings, patternList, bounds, edgeSpacing, copySpacing);

            // Each path is quoted so folders with spaces stay single arguments; reading
            // NestingFolderPath here already creates the folder.
            _processInfo = new ProcessStartInfo
            {
                FileName = nestFabPath,
                Arguments = "\"" + Path.Combine(NestingFolderPath, Default.NestJobFile) + "\" \"" + Path.Combine(NestingFolderPath, Default.NestResultFile) + "\"",
                UseShellExecute = true, //so if we use the nestfab Import instead of Export, it will use the files directly
                RedirectStandardOutput = false,
                RedirectStandardError = false
            };

            Statistics.CopiesToNest = CalculateCopiesToNest(project, patternList);
        }

        /// <summary>
        /// The path is computed on first use and reused, and the folder is created again whenever
        /// it is missing.
        /// </summary>
        private string NestingFolderPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_nestingFolderPath))
                {
                    _nestingFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Default.QuanerenFolder, Default.NestFolder);
                }

                if (!Directory.Exists(_nestingFolderPath))
                {
                    CommonFolderAccess.CreateAppDataFolder(_nestingFolderPath);
                }


                return _nestingFolderPath;
            }
        }

        private void DeleteFileInNestingFolder(string file)
        {
            FileUtilities.DeleteFile(Path.Combine(NestingFolderPath, file));
        }

        /// <summary>
        /// Removing the old result matters: a missing result file is read as a terminated or
        /// unsuccessful run, while a leftover one would pass as the new result.
        /// </summary>
        private void ClearNestingFolder()
        {
            DeleteFileInNestingFolder(Default.NestJobFile);
            DeleteFileInNestingFolder(Default.NestResultFile);
        }

        public override string Title => Quaneren.Nesting.Properties.Resources.AutomaticNestingWithNestFab;

        public MyNestingResult NestingResult { get; private set; }

        public override bool IsProgressIndeterminate
        {
            get => true;
            set { /*ignored cuz NestFab only provides indeterminate progress*/ }
        }

        /// <summary>
        /// The limit is written in whole seconds at start time, so 2 minutes becomes 120.
        /// Serialisation errors are shown and return false, which stops Start before launching.
        /// </summary>
        private bool WriteNestingJobFile()
        {
            _nestingData.Settings.SetMaxTime((int)GetMaximumDuration(TimeUnits.Seconds));
            using (var output = new StreamWriter(Path.Combine(NestingFolderPath, Default.NestJobFile)))
            {
                try
                {
                    var serializer = new XmlSerializer(typeof(MyNestingData));

                    serializer.Serialize(output, _nestingData);
                }
                catch (Exception e)
                {
                    UniformMessageBox.ShowError(Quaneren.Nesting.Properties.Resources.ErrorWritingJobFile + "\n" + e.Message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null after warning about a missing file or showing a read or parse error. The
        /// reader ignores DTDs and has no resolver, so no external resources are loaded.
        /// </summary>
        private MyNestingResult ReadNestingResultFile()
        {
            var filePath = Path.Combine(NestingFolderPath, Default.NestResultFile);
            if (!File.Exists(filePath))
            {
                UniformMessageBox.ShowWarning(Quaneren.Nesting.Properties.Resources.NestingTerminatedOrUnsuccessful);
                return null;
            }

            try
            {
                using (var input = FileUtilities.CallabexOpenStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
                using (var reader = XmlReader.Create(input.Stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                {
                    var deserializer = new XmlSerializer(typeof(MyNestingResult));

                    return (MyNestingResult) deserializer.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                UniformMessageBox.ShowError(Quaneren.Nesting.Properties.Resources.ErrorReadingResultFile + "\n" + e.Message);
            }

            return null;
        }

        /// <summary>
        /// Process raises Exited off the UI thread, so only the file read and cleanup happen here;
        /// everything touching bindings or message boxes is posted to the dispatcher. Clearing
        /// _process makes CanStart true and IsNesting false.
        /// </summary>
        private void _process_Exited(object sender, EventArgs e)
        {
            NestingResult = ReadNestingResultFile();

            _process.Exited -= _process_Exited;
            _process = null;

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                RaisePropertiesAndEvents();
                ProgressVisibility = Visibility.Hidden;
                // A null result leaves the dialog open for another attempt; a successful read
                // closes it with true.
                if (NestingResult != null)
                {
                    OnCloseRequested(true);
                    if (NestingResult.NestResult.PartsUnplaced > 0)
                    {
                        UniformMessageBox.ShowWarning(string.Format(Quaneren.Nesting.Properties.Resources.NestingCopiesNotPlaced, NestingResult.NestResult.PartsUnplaced));
                    }
                }
            }));
        }

        protected override void Start()
        {
            // Order matters: stale files go first, then the job file is written, and only then is
            // the program that reads it launched.
            ClearNestingFolder();

            if (!WriteNestingJobFile())
            {
                return;
            }

            _process = new Process { StartInfo = _processInfo, EnableRaisingEvents = true };
            _process.Exited += _process_Exited;
            try
            {
                _process.Start();
            }
            catch
            {
                // A process that failed to start is dropped, so CanStart and IsNesting read as
                // before the attempt.
                _process = null;
                throw;
            }
            // Set only after the process started, so a failed write or start leaves HasStarted
            // unchanged.
            HasStarted = true;
            // Notifies after starting so Start disables and Cancel enables.
            RaisePropertiesAndEvents();
            ProgressVisibility = Visibility.Visible;
        }

        protected override bool CanStart()
        {
            return _process == null;
        }

        protected override void Cancel()
        {
            // Asks the program to close its main window rather than killing it; the run then ends
            // through the normal Exited path, which reads whatever result file exists.
            _process?.CloseMainWindow();
        }

        protected override bool CanCancel()
        {
            return IsNesting;
        }

        public override bool IsNesting => _process != null && !_process.HasExited;

        protected override bool ResetSettings()
        {
            if (!base.ResetSettings())
            {
                return false;
            }
            // Notifies only when the base reset went ahead.
            RaisePropertyChanged();
            return true;
        }

        public override object GetSettings()
        {
            throw new NotSupportedException("NestFab settings have been deprecated.  This should not be called.");
        }

    }
}
