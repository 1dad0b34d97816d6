/*
 * Tracks one packaging run over a list of material trees, with counters for processed materials
 * and files, nesting progress flags for the view, and cancellation. Cancel trips the shared
 * CancellationTokenSource and, when an auto nester is attached, also runs its cancel command. The
 * auto nester is held only while it is nesting: it is detached once its IsNestingChanged event
 * reports that nesting has stopped. Per-material nesting settings are kept in a thread-safe
 * dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Threading;

using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Nesting;

using GalaSoft.MvvmLight.CommandWpf;

using Workflow.ProductPackaging.Nesting;
using Workflow.Templates;

namespace Workflow.ProductPackaging.Processing
{
    public class ProcessMaterialOperation : ObservableObject, IMaterialProcessor
    {
        private int _processedMaterials;
        private int _processedFiles;
        private int _totalFiles;
        private int _nestedFiles;
        private AutoNestingBase _autoNester;
        private bool _isCanceling;
        private RelayCommand _cancelCommand;

        public readonly object OperationLock = new object();

        public ConcurrentDictionary<string, NestingDataContainer> NestingData { get; } =
            new ConcurrentDictionary<string, NestingDataContainer>();

        public ProcessMaterialOperation(IReadOnlyList<PackageMaterialTree> materialTrees,
                                        PackageDestination destination,
                                        CancellationTokenSource cancellationTokenSource,
                                        Action<ProcessMaterialOperation> completedAction)
        {
            MaterialTrees = materialTrees;
            Destination = destination;
            CancelToken = cancellationTokenSource;
            // The material total is fixed here from the list count and never changes afterwards.
            TotalMaterials = materialTrees.Count;
            CompletedAction = completedAction;
        }

        public bool HasBeenRemoved { get; set; }

        public CancellationTokenSource CancelToken { get; }

        public Action<ProcessMaterialOperation> CompletedAction { get; }

        public PackageDestination Destination { get; }

        public IReadOnlyList<PackageMaterialTree> MaterialTrees { get; }

        public IReadOnlyList<PackageMaterialTree> CompressedMaterialTrees { get; set; }

        public PositiveDouble? DestinationNestingLength { get; set; }

        public int ProcessedMaterials
        {
            get => _processedMaterials;
            set { Set(() => ProcessedMaterials, ref _processedMaterials, value); }
        }

        public int TotalMaterials { get; }

        public int ProcessedFiles
        {
            get => _processedFiles;
            set { Set(() => ProcessedFiles, ref _processedFiles, value); }
        }

        public int TotalFiles
        {
            get => _totalFiles;
            set
            {
                // HasFiles and IsNestingIndeterminate both read _totalFiles, so both are raised
                // after it is set.
                Set(() => TotalFiles, ref _totalFiles, value);
                RaisePropertyChanged(() => HasFiles);
                RaisePropertyChanged(() => IsNestingIndeterminate);
            }
        }

        public bool HasFiles => _totalFiles > 0;

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when there are no files at all, or
        /// when every material is processed yet nothing was nested. For example, 5 files, 3 of 3
        /// materials processed and 0 nested gives true.
        /// </summary>
        public bool IsNestingIndeterminate => _totalFiles == 0 ||
                                              _processedMaterials == TotalMaterials && _nestedFiles == 0;

        public int NestedFiles
        {
            get => _nestedFiles;
            set
            {
                Set(() => NestedFiles, ref _nestedFiles, value);
                RaisePropertyChanged(() => IsNestingIndeterminate);
            }
        }

        public AutoNestingBase AutoNester
        {
            // Write-only. Swapping the nester moves the IsNestingChanged subscription from the old
            // instance to the new one, and assigning null only unsubscribes.
            set
            {
                if (_autoNester != null)
                    _autoNester.IsNestingChanged -= AutoNester_IsNestingChanged;

                _autoNester = value;

                if (_autoNester != null)
                    _autoNester.IsNestingChanged += AutoNester_IsNestingChanged;
            }
        }

        private void AutoNester_IsNestingChanged(object sender, EventArgs e)
        {
            // Once nesting stops, the nester is released, which unsubscribes this handler and
            // keeps Cancel from reaching a finished nester.
            if (!_autoNester.IsNesting)
                AutoNester = null;
        }

        public bool IsCanceling
        {
            get => _isCanceling;
            private set { Set(() => IsCanceling, ref _isCanceling, value); }
        }

        public RelayCommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, false));

        public void Cancel()
        {
            // The flag is set before the token is cancelled, so bindings can show the canceling
            // state while workers react to the token.
            IsCanceling = true;
            CancelToken.Cancel();

            // The nester's command runs only when it reports that it can execute, so a nester that
            // cannot cancel at this moment is left alone.
            if (_autoNester != null && _autoNester.CancelCommand.CanExecute(null))
                _autoNester.CancelCommand.Execute(null);
        }

        public static readonly object LabelGroup = new object();
        public static readonly object NumberGroup = new object();
    }
}
