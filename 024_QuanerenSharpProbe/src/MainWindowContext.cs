/*
 * Probes which WIC bitmap pixel formats, and which Direct2D render target formats on top of them,
 * can be created. Start runs ProbeTask on a worker thread with its own token. ProbeTask first
 * tries a bitmap for each WIC format, then tries every Format and alpha mode pair against a sample
 * bitmap of each one. Result lines are formatted on the worker and added to PassedFormats or
 * FailedFormats on the UI dispatcher, while WorkCount and WorkProgress track progress. A non-null
 * _cts means a run is active, and it gates the Start, Cancel and Save commands until OnCompleted
 * clears it; Save zips both lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using SharpDX.Direct2D1;
using SharpDX.DXGI;
using SharpDX.WIC;
using Bitmap = SharpDX.WIC.Bitmap;
using PixelFormat = SharpDX.Direct2D1.PixelFormat;
using AlphaMode = SharpDX.Direct2D1.AlphaMode;

namespace Quaneren.SharpProbe
{
    public class MainWindowContext : ObservableObject
    {
        /// <summary>
        /// Every probe bitmap is 500 × 500 pixels; only the pixel format changes between attempts.
        /// </summary>
        private const int DefaultImageWidth = 500;
        private const int DefaultImageHeight = 500;
        private const float DefaultDpi = 96.0f;

        // Control members
        CancellationTokenSource _cts;

        static double CalculateWorkCount(IList<WicPixelFormatIdentity> formats)
        {
            var formatNames = Enum.GetNames(typeof(Format));
            var alphaModeNames = Enum.GetNames(typeof(AlphaMode));
            // Total progress units: one per WIC format in the bitmap phase, then one per Format and
            // alpha mode for each of them; 3 Format names, 2 alpha modes and 5 WIC formats give
            // 5 + 5 × 3 × 2 = 35.
            return formats.Count + formats.Count * formatNames.Length * alphaModeNames.Length;
        }

        /// <summary>
        /// When WIC can't create a bitmap in the given format, the constructor throws, and both
        /// probe phases count that as a failure.
        /// </summary>
        static Bitmap GetBitmap(Guid pixelFormat)
        {
            return new Bitmap(ResourceManager.ImagingFactory, DefaultImageWidth, DefaultImageHeight, pixelFormat, BitmapCreateCacheOption.CacheOnLoad);
        }

        /// <summary>
        /// First phase: one progress unit per WIC format, passed or failed, matching the first term
        /// of CalculateWorkCount.
        /// </summary>
        void CheckBitmapPixelFormats(IEnumerable<WicPixelFormatIdentity> formats, CancellationToken token)
        {
            DispatchToPassed("Checking bitmap formats...");
            DispatchToFailed("Checking bitmap formats...");
            foreach (var formatInfo in formats)
            {
                try
                {
                    var bitmap = GetBitmap(formatInfo.Guid);
                    DispatchToPassed("- Supported: {0} -> {1}", formatInfo.Name, formatInfo.Guid);
                    // The bitmap is only a test and is released at once. Cancellation is checked
                    // only after a successful creation, and breaking here skips that format's
                    // progress step.
                    bitmap.Dispose();
                    if (token.IsCancellationRequested)
                        break;
                }
                catch (Exception)
                {
                    DispatchToFailed("- Exception: {0} -> {1}", formatInfo.Name, formatInfo.Guid);
                }

                WorkProgress++;
            }
        }

        /// <summary>
        /// Type, 96 DPI, usage and feature level stay fixed, so attempts differ only in pixel
        /// format.
        /// </summary>
        static RenderTargetProperties GetRenderTargetProperties(PixelFormat pixelFormat)
        {
            return new RenderTargetProperties(
                RenderTargetType.Default,
                pixelFormat,
                DefaultDpi,
                DefaultDpi,
                RenderTargetUsage.None,
                FeatureLevel.Level_DEFAULT);
        }

        /// <summary>
        /// The names are parsed back to enum values because the caller iterates Enum.GetNames. Each
        /// attempt adds one progress unit whether it passes or fails.
        /// </summary>
        void CheckRenderTargetWithFormat(string formatName, Bitmap bitmap, string alphaModeName)
        {
            var format = (Format) Enum.Parse(typeof(Format), formatName);
            var alphaMode = (AlphaMode) Enum.Parse(typeof(AlphaMode), alphaModeName);
            try
            {
                var pixelFormat = GetRenderTargetProperties(new PixelFormat(format, alphaMode));
                var target = new WicRenderTarget(ResourceManager.Direct2DFactory, bitmap, pixelFormat);
                DispatchToPassed("- Supported: {0}, Alpha Mode = {1}", formatName, alphaMode);
                target.Dispose();
            }
            catch (Exception)
            {
                DispatchToFailed("- Exception: {0}, Alpha Mode = {1}", formatName, alphaMode);
            }

            WorkProgress++;
        }

        /// <summary>
        /// Second phase: each WIC format gets one sample bitmap, and every Format and alpha mode
        /// pair is tried against it.
        /// </summary>
        void CheckRenderPixelFormats(IEnumerable<WicPixelFormatIdentity> formats, CancellationToken token)
        {
            var formatNames = Enum.GetNames(typeof(Format));
            var alphaModeNames = Enum.GetNames(typeof(AlphaMode));
            DispatchToPassed("Checking render target pixel formats...");
            DispatchToFailed("Checking render target pixel formats...");
            foreach (var formatInfo in formats)
            {
                try
                {
                    var bitmap = GetBitmap(formatInfo.Guid);
                    DispatchToPassed("Sample Bitmap: {0} -> {1}", formatInfo.Name, formatInfo.Guid);
                    DispatchToFailed("Sample Bitmap: {0} -> {1}", formatInfo.Name, formatInfo.Guid);
                    foreach (var formatName in formatNames)
                    {
                        foreach (var alphaModeName in alphaModeNames)
                        {
                            CheckRenderTargetWithFormat(formatName, bitmap, alphaModeName);
                            Thread.Sleep(10);
                            // Returning ends the whole phase, not just the inner loops, so
                            // ProbeTask goes straight to OnCompleted.
                            if (token.IsCancellationRequested)
                                return;
                        }
                    }

                    bitmap.Dispose();
                }
                catch (Exception)
                {
                    // When the sample bitmap can't be created, none of its pairs run. All of them
                    // are added at once so WorkProgress still reaches WorkCount.
                    DispatchToFailed("- Exception: {0}", formatInfo);
                    WorkProgress += formatNames.Length * alphaModeNames.Length;
                }
            }
        }

        /// <summary>
        /// The reset touches _cts and the commands, so it is queued to the UI thread rather than
        /// run on the worker.
        /// </summary>
        void OnCompleted(CancellationToken token)
        {
            Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
            {
                // A cancelled run that ends after a new one started leaves the new run's state alone.
                if (_cts != null && _cts.Token != token)
                    return;
                _cts = null;
                WorkCount = 1.0;
                WorkProgress = 0.0;
                StartCommand.RaiseCanExecuteChanged();
                CancelCommand.RaiseCanExecuteChanged();
                SaveCommand.RaiseCanExecuteChanged();
            }));
        }

        void ProbeTask(object state)
        {
            // GetFormats returns a lazy Select, so the list is built once and then counted and
            // walked by both phases.
            var formats = WicPixelFormatIdentity.GetFormats().ToList();
            // The token is this run's own, passed as the task state, so the loops keep it after
            // Cancel clears _cts or a new run replaces it.
            var token = (CancellationToken) state;
            WorkCount = CalculateWorkCount(formats);
            WorkProgress = 0.0;
            try
            {
                CheckBitmapPixelFormats(formats, token);
                CheckRenderPixelFormats(formats, token);
            }
            finally
            {
                // This runs even if a phase throws, so _cts is cleared and the commands become
                // usable again.
                OnCompleted(token);
            }
        }

        void Start()
        {
            // Assigned before the task starts, so CanStart is already false when the commands
            // requery below.
            _cts = new CancellationTokenSource();
            // ProbeTask runs off the UI thread. The token is its state, and the loops poll it.
            System.Threading.Tasks.Task.Factory.StartNew(ProbeTask, _cts.Token, System.Threading.Tasks.TaskCreationOptions.AttachedToParent);
            StartCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
            SaveCommand.RaiseCanExecuteChanged();
        }

        bool CanStart()
        {
            return _cts == null;
        }
        /// <summary>
        /// Created on first access and cached, so every binding shares one command.
        /// </summary>
        public RelayCommand StartCommand => _startCommand ?? (_startCommand = new RelayCommand(Start, CanStart));

        /// <summary>
        /// Clearing _cts here, rather than in OnCompleted, makes Start and Save available as soon
        /// as cancellation is requested, while the worker may still be finishing its current
        /// attempt.
        /// </summary>
        void Cancel()
        {
            _cts.Cancel();
            _cts = null;
            StartCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
            SaveCommand.RaiseCanExecuteChanged();
        }

        bool CanCancel()
        {
            return _cts != null && !_cts.IsCancellationRequested;
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, CanCancel));

        void Save()
        {
            var dlg = new SaveFileDialog
            {
                Filter = "Zip Archive (*.zip)|*.zip",
                FilterIndex = 1,
                DefaultExt = "zip",
                Title = "Save report to a zip archive.",
            };

            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool; null or false means the dialog was dismissed,
            // and then nothing is written.
            if (result != true)
                return;

            using (var archiveStream = dlg.FileName.CallabexOpenStream(FileMode.Create, FileAccess.ReadWrite, FileShare.None, 3, 100, true))
            using (var archive = new ZipArchive(archiveStream.Stream, ZipArchiveMode.Create))
            {
                // Each entry's stream and writer are closed before the next entry is created,
                // because a ZipArchive in Create mode allows only one open entry at a time.
                using (var passedStream = archive.CreateEntry("Passed.txt").Open())
                using (var writer = new StreamWriter(passedStream))
                {
                    foreach (var formatName in PassedFormats)
                        writer.WriteLine(formatName);
                }

                using (var failedStream = archive.CreateEntry("Failed.txt").Open())
                using (var writer = new StreamWriter(failedStream))
                {
                    foreach (var formatName in FailedFormats)
                        writer.WriteLine(formatName);
                }
            }

            UniformMessageBox.ShowInformation("Done!");
        }

        bool CanSave()
        {
            // Needs at least one report line and no active run. Every run first adds headings to
            // PassedFormats, so this normally turns true after a run ends.
            return PassedFormats.Count > 0 && _cts == null;
        }

        public RelayCommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(Save, CanSave));

        /// <summary>
        /// Formats the text on the calling thread and adds it through the dispatcher, so the worker
        /// never changes the bound collection itself. Without an application or dispatcher, the
        /// line is dropped.
        /// </summary>
        void DispatchToPassed(string format, params object[] args)
        {
            var text = string.Format(format, args);
            Application.Current?.Dispatcher?.BeginInvoke(new Action<string>(t => PassedFormats.Add(t)), text);
        }

        void DispatchToFailed(string format, params object[] args)
        {
            var text = string.Format(format, args);
            Application.Current?.Dispatcher?.BeginInvoke(new Action<string>(t => FailedFormats.Add(t)), text);
        }

        public ObservableCollection<string> PassedFormats { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> FailedFormats { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Starts at 1, the same value OnCompleted restores between runs.
        /// </summary>
        double _workCount = 1.0;
        public double WorkCount
        {
            get { return _workCount; }
            set { DispatchSet(() => WorkCount, ref _workCount, value); }
        }

        double _workProgress;
        public double WorkProgress
        {
            get { return _workProgress; }
            set { DispatchSet(() => WorkProgress, ref _workProgress, value); }
        }
        RelayCommand _startCommand;
        RelayCommand _cancelCommand;
        RelayCommand _saveCommand;
    }
}
