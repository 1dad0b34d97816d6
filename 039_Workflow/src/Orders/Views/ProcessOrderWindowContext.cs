/*
 * Tracks one order-processing run for the progress window. The totals are fixed when it is built,
 * and the processed counts raise change notifications as they are set. The cancel command requests
 * cancellation on the shared token source and then disables itself.
 */
namespace Workflow.Orders.Views
{
    using System.Reflection;
    using System.Threading;
    using GalaSoft.MvvmLight.CommandWpf;
    using Quaneren.Core;
    using Unity;
    using Workflow.Composition;
    using Workflow.IssueSystem;
    using Workflow.Orders.Interfaces;

    /// <summary>
    /// Progress of the processing of orders, shown while it runs; it can be cancelled.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ProcessOrderWindowContext : ObservableObject, IOrderProcessing
    {
        private int _processedProducts;
        private int _processedOrders;
        private RelayCommand _cancelCommand;

        /// <summary>
        /// The token source is shared with the code that runs the processing, so cancelling here
        /// only requests cancellation through it. Each context gets its own issue collection, built
        /// on the issue controller resolved from the application container when the context is
        /// created.
        /// </summary>
        public ProcessOrderWindowContext(CancellationTokenSource cancellationTokenSource, int totalProducts, int totalOrders)
        {
            CancellationTokenSource = cancellationTokenSource;
            TotalProducts = totalProducts;
            TotalOrders = totalOrders;
            ProcessingIssues = new IssueCollection(ApplicationContainer.Default.Resolve<IIssueController>());
        }

        public CancellationTokenSource CancellationTokenSource { get; }

        public IssueCollection ProcessingIssues { get; }

        public int TotalProducts { get; }

        public int TotalOrders { get; }

        /// <summary>
        /// Counted from several threads at once.
        /// </summary>
        public int ProcessedProducts
        {
            get => _processedProducts;
            set => Set(() => ProcessedProducts, ref _processedProducts, value);
        }

        public int ProcessedOrders
        {
            get => _processedOrders;
            set => Set(() => ProcessedOrders, ref _processedOrders, value);
        }

        public bool IsCanceling => CancellationTokenSource.IsCancellationRequested;

        /// <summary>
        /// Created on first use. Its can-execute check reads IsCanceling, so once cancellation has
        /// been requested the command stays disabled for the rest of the run.
        /// </summary>
        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, () => !IsCanceling));

        private void Cancel()
        {
            CancellationTokenSource.Cancel();
            // IsCanceling reads the token source and has no backing field, so it must be announced
            // by hand after Cancel for bindings to see it turn true.
            RaisePropertyChanged(() => IsCanceling);
            // Makes the command check its can-execute again, which now returns false.
            CancelCommand.RaiseCanExecuteChanged();
        }
    }
}
