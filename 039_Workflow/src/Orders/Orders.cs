/*
 * Keeps the list of open order files and turns them into processed orders. Opening reads each
 * chosen file through Order.OpenOrder and inserts it with AddOrder; refresh re-reads a file at the
 * same position; removal cleans the order up. Every list change goes through OrderListChanged,
 * which re-queries the commands and the verification view. ProcessOrders runs the orders on a
 * background task behind a modal progress window, with the project file cache enabled only for
 * that run. It then reports issues, logs the orders, raises OrderProcessed and removes them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Workflow.Composition;
using Workflow.Data.FileSource;
using Workflow.Data.Product;
using Workflow.IssueSystem;
using Workflow.Orders.Interfaces;
using Workflow.Orders.Issues;
using Workflow.Orders.Views;
using Workflow.Properties;

namespace Workflow.Orders
{
    using Resources = global::Workflow.Properties.Resources;

    /// <summary>
    /// The orders tab: the open order files, their verification, and their processing into
    /// material trees for the package tab.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class Orders : ObservableObject, IOrders
    {
        private readonly ConfigFileSource _config;
        private readonly IToolCollectionSource _toolCollectionSource;
        private Order _selectedOrder;
        private RelayCommand _openOrdersCommand;
        private RelayCommand _processOrdersCommand;
        private RelayCommand _removeAllOrdersCommand;

        public Orders(ConfigFileSource config, IToolCollectionSource toolCollectionSource)
        {
            _config = config;
            _toolCollectionSource = toolCollectionSource;
        }

        /// <summary>
        /// Raised with the orders whose material trees are ready to be packaged.
        /// </summary>
        public event EventHandler<IEnumerable<Order>> OrderProcessed;

        /// <summary>
        /// List position is both the display order and the processing order; AddOrder and
        /// RefreshOrder rely on indexes into it.
        /// </summary>
        public ObservableCollection<Order> OrderFiles { get; } = new ObservableCollection<Order>();

        public Order SelectedOrder
        {
            get => _selectedOrder;
            set => Set(() => SelectedOrder, ref _selectedOrder, value);
        }

        /// <summary>
        /// Open orders are shown for verification until they are processed.
        /// </summary>
        public bool ViewOrderVerification => OrderFiles.Any();

        /// <summary>
        /// An empty list cannot be processed, even though All would be true for it.
        /// </summary>
        public bool CanProcessOrders()
        {
            return OrderFiles.Any() && OrderFiles.All(o => o.IsOrderValid);
        }

        #region Opening

        public RelayCommand OpenOrdersCommand => _openOrdersCommand ?? (_openOrdersCommand = new RelayCommand(OpenOrders));

        private void OpenOrders()
        {
            var config = _config.GetConfig();
            // The dialog opens in the configured order path only when that path is valid;
            // otherwise an empty string leaves the choice to the dialog.
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.Last, false,
                    new Dictionary<string, string[]>
                    {
                        { Resources.OrderFiles, new[] { ".csv", ".xlsx", ".xls" } },
                    }),
                InitialDirectory = config.IsOrderPathValid() ? config.OrderPath : string.Empty,
                Multiselect = true,
                Title = Resources.OpenOrders
            };

            // ShowDialog returns a nullable bool, so both false and null stop here.
            if (dialog.ShowDialog(ApplicationContainer.MainWindow) != true)
                return;

            foreach (var fileName in dialog.FileNames)
            {
                // Passing Count appends each file. A file that fails shows its own error and is
                // skipped, and the remaining files are still added.
                AddOrder(fileName, OrderFiles.Count);
            }

            // Automatic processing happens only when every open order is valid, so one invalid
            // file keeps all of them open for verification.
            if (AppSettings.Default.ProcessOrdersAutomatically && CanProcessOrders())
                ProcessOrders();
        }

        /// <summary>
        /// Reads an order file and places it at the given position of the list; false when the
        /// file could not be read as an order.
        /// </summary>
        private bool AddOrder(string fileName, int index)
        {
            // An exception while reading is logged and replaced by a result that holds no order.
            OpenOrderResult result;
            try
            {
                result = Order.OpenOrder(this, fileName, _config.GetConfig(), out _);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                result = new OpenOrderResult(false, null);
            }

            // A canceled open adds nothing and shows no message.
            if (result.Canceled)
                return false;

            if (result.Order == null)
            {
                UniformMessageBox.ShowError(ApplicationContainer.MainWindow, string.Format(Resources.CouldNotOpenOrder, Path.GetFileName(fileName)));
                return false;
            }

            // Math.Min clamps the position. For example, index 5 with 3 orders inserts at 3, the
            // end.
            OrderFiles.Insert(Math.Min(index, OrderFiles.Count), result.Order);
            SelectedOrder = result.Order;
            OrderListChanged();
            return true;
        }

        /// <summary>
        /// Re-reads the order from its path at its old position. If the re-read fails, the order
        /// stays removed, and the final OrderListChanged still updates the view for that case.
        /// </summary>
        public void RefreshOrder(Order order)
        {
            var index = OrderFiles.IndexOf(order);
            if (index < 0)
                return;

            // The order is taken out and cleaned up before it is re-read, so the list never holds
            // both copies.
            OrderFiles.RemoveAt(index);
            order.Cleanup();
            AddOrder(order.OrderPath, index);
            OrderListChanged();
        }

        public void RemoveOrder(Order order)
        {
            // An order not in the list is ignored, so cleanup never runs twice for it.
            if (!OrderFiles.Remove(order))
                return;

            order.Cleanup();
            // The selection falls to the first remaining order, or to null when the list is empty.
            if (ReferenceEquals(SelectedOrder, order))
                SelectedOrder = OrderFiles.FirstOrDefault();

            OrderListChanged();
        }

        public RelayCommand RemoveAllOrdersCommand => _removeAllOrdersCommand ?? (_removeAllOrdersCommand = new RelayCommand(RemoveAllOrders, () => OrderFiles.Any()));

        private void RemoveAllOrders()
        {
            // The list is copied first because RemoveOrder changes OrderFiles, and enumerating the
            // live collection while it changes would throw.
            foreach (var order in OrderFiles.ToList())
            {
                RemoveOrder(order);
            }
        }

        /// <summary>
        /// Order validity affects only whether processing is allowed.
        /// </summary>
        public void OrderValidityChanged()
        {
            ProcessOrdersCommand.RaiseCanExecuteChanged();
        }

        private void OrderListChanged()
        {
            // ViewOrderVerification is computed, so its change must be raised by hand.
            RaisePropertyChanged(() => ViewOrderVerification);
            ProcessOrdersCommand.RaiseCanExecuteChanged();
            RemoveAllOrdersCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Processing

        public RelayCommand ProcessOrdersCommand => _processOrdersCommand ?? (_processOrdersCommand = new RelayCommand(ProcessOrders, CanProcessOrders));

        /// <summary>
        /// Processes every open order while a progress window shows, then hands the material trees
        /// to the package tab, logs the orders and closes them. Projects are read through the cache
        /// while this runs, so a file shared by several products is loaded once.
        /// </summary>
        private void ProcessOrders()
        {
            // The guard is needed because OpenOrders calls this method directly, bypassing the
            // command's CanExecute.
            if (!CanProcessOrders())
                return;

            // The snapshot is the same set that is later logged, handed on and removed.
            var orders = OrderFiles.ToList();
            var cancellationTokenSource = new CancellationTokenSource();
            // The progress context is sized by the total product lines and the order count, for
            // example 2 orders with 3 and 4 lines give 7 and 2.
            var context = new ProcessOrderWindowContext(cancellationTokenSource, orders.Sum(o => o.ProductOrders.Count), orders.Count);
            var window = new ProcessOrderWindow
            {
                DataContext = context,
                Owner = ApplicationContainer.MainWindow
            };
            // The tool collection is fetched once, on the UI thread, and shared by every order.
            var toolCollection = _toolCollectionSource.GetToolCollection();

            // The cache is cleared before it is enabled so nothing stale from an earlier run is
            // reused; after the run it is disabled and cleared again.
            WorkflowProjectFileCache.Clear();
            WorkflowProjectFileCache.IsEnabled = true;

            var task = Task.Factory.StartNew(() =>
            {
                foreach (var order in orders)
                {
                    // Cancellation is checked only before each order starts.
                    if (cancellationTokenSource.IsCancellationRequested)
                        return;

                    order.ProcessOrder(context, toolCollection);
                    context.ProcessedOrders++;
                }
            });
            // The window is closed on the UI thread however the task ends, whether it completes,
            // faults or returns early.
            task.ContinueWith(t => Application.Current.Dispatcher.BeginInvoke(new Action(window.Close)));

            window.ShowDialog();
            // Waiting on an empty continuation blocks until the task ends without rethrowing its
            // exception, which task.Wait would do. The fault is checked below instead.
            task.ContinueWith(t => { }).Wait();

            WorkflowProjectFileCache.IsEnabled = false;
            WorkflowProjectFileCache.Clear();

            // After a fault, nothing is logged or handed on, and the orders stay open.
            if (task.IsFaulted)
            {
                UniformMessageBox.ShowError(ApplicationContainer.MainWindow, Resources.ErrorProcessingOrders);
                return;
            }

            // A canceled run also leaves the orders open and unlogged.
            if (cancellationTokenSource.IsCancellationRequested)
                return;

            if (context.ProcessingIssues.Count > 0)
            {
                // The map tells the report how to turn each kind of event args back into its
                // issue.
                IssuesReportDialog.Show(context.ProcessingIssues, new Dictionary<Type, IssueEventArgumentFunction>
                {
                    { typeof(PatternMissingIssueEventArgs), GetPatternMissingIssue },
                    { typeof(NestMissingIssueEventArgs), GetNestMissingIssue },
                });
            }

            foreach (var order in orders)
            {
                ApplicationContainer.OrderLog.LogProcessedOrder(order);
            }

            // Handlers run synchronously here, before the processed products are cleared below.
            OrderProcessed?.Invoke(this, orders);

            foreach (var order in orders)
            {
                order.ClearProcessedProducts();
                RemoveOrder(order);
            }
        }

        /// <summary>
        /// Returns the first issue with the same source file and pattern id, or null when there is
        /// none.
        /// </summary>
        private static Issue GetPatternMissingIssue(ObservableCollection<Issue> issues, EventArgs e)
        {
            var args = (PatternMissingIssueEventArgs)e;
            return issues.OfType<PatternMissingIssue>().FirstOrDefault(i => i.SourceFile == args.SourceFile && i.PatternId == args.PatternId);
        }

        private static Issue GetNestMissingIssue(ObservableCollection<Issue> issues, EventArgs e)
        {
            var args = (NestMissingIssueEventArgs)e;
            // Material and nest names are not compared, so among issues that differ only in those,
            // the first one wins.
            return issues.OfType<NestMissingIssue>().FirstOrDefault(i => i.SourceFile == args.SourceFile && i.NestId == args.NestId);
        }

        #endregion
    }
}
