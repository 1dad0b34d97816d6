/*
 * Backs the issue report window. It keeps a copy of the given issues in an observable collection,
 * shown through a view grouped by GroupKey. It listens to the controller of the first issue. A
 * resolve event removes the one issue found through a handler chosen by the event-args type, and a
 * removal request removes issues by reference or by predicate. Each change refreshes the view.
 * Once no issues remain, it asks for the window to be activated and starts a one-second countdown
 * that ends by requesting the window to close. Cleanup must be called to unsubscribe from the
 * controller.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.GroupDescriptions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Workflow.Properties;
using Resources = Workflow.Properties.Resources;

namespace Workflow.IssueSystem
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class IssuesReportWindowContext : ObservableObject
    {
        private readonly Dictionary<Type, IssueEventArgumentFunction> _issueEventArgumentFunctions;
        private readonly IIssueController _issueController;
        private DispatcherTimer _closeWindowTimer;
        /// <summary>
        /// The countdown starts at 4 and drops by one each tick, so the close request comes about
        /// four seconds after the last issue goes.
        /// </summary>
        private int _closeWindowTickCounter = 4;

        public IssuesReportWindowContext(IEnumerable<Issue> issues, Dictionary<Type, IssueEventArgumentFunction> eventArgumentFunctions)
        {
            Issues = new ObservableCollection<Issue>(issues);
            IssuesView = CollectionViewSource.GetDefaultView(Issues);
            IssuesView.GroupDescriptions.Add(new ImageResolvePropertyGroupDescription(nameof(Issue.GroupKey), ResolveImageFunction));
            _issueEventArgumentFunctions = eventArgumentFunctions;

            // At least one issue is required, because Issues[0] throws on an empty sequence, and
            // only this first issue's controller is subscribed.
            _issueController = Issues[0].IssueController;
            _issueController.IssueResolved += IssueController_IssueResolved;
            _issueController.IssueRemovalRequested += IssueController_IssueRemovalRequested;
        }

        public override void Cleanup()
        {
            _issueController.IssueResolved -= IssueController_IssueResolved;
            _issueController.IssueRemovalRequested -= IssueController_IssueRemovalRequested;
        }

        public event EventHandler ActivateWindowRequested;
        public event EventHandler CloseWindowRequested;

        public ObservableCollection<Issue> Issues { get; }

        public ICollectionView IssuesView { get; }

        public bool AllIssuesResolved => Issues.Count == 0;

        public int CloseWindowTickCounter
        {
            get => _closeWindowTickCounter;
            set
            {
                _closeWindowTickCounter = value;
                RaisePropertyChanged(() => CloseWindowTickLabel);
            }
        }

        public string CloseWindowTickLabel => string.Format("{0}\n{1} {2}", Resources.AllIssuesHaveBeenResolved, Resources.AutomaticallyClosingWindow, _closeWindowTickCounter);

        private void OnCloseWindowTimer(object sender, EventArgs e)
        {
            // Ticks go 4→3→2→1→0, and the label is raised on each step. The close request is
            // raised on the tick that reaches zero.
            --CloseWindowTickCounter;

            if (CloseWindowTickCounter > 0)
            {
                return;
            }

            _closeWindowTimer.Stop();
            // Clearing the field lets a later refresh that again finds no issues start a new
            // countdown.
            _closeWindowTimer = null;

            CloseWindowRequested?.Invoke(this, EventArgs.Empty);
        }

        private void RefreshIssuesView()
        {
            IssuesView.Refresh();

            RaisePropertyChanged(() => AllIssuesResolved);

            // The countdown starts only once, when the list becomes empty, and a refresh while the
            // timer runs does not restart it.
            if (!AllIssuesResolved || _closeWindowTimer != null)
            {
                return;
            }

            ActivateWindowRequested?.Invoke(this, EventArgs.Empty);

            // The timer runs on the application dispatcher, so its ticks and the property changes
            // they raise happen on the UI thread.
            _closeWindowTimer = new DispatcherTimer(
                TimeSpan.FromSeconds(1),
                DispatcherPriority.Normal,
                OnCloseWindowTimer,
                Application.Current.Dispatcher);

            _closeWindowTimer.Start();
        }

        private Issue GetIssueFromEventArgs(EventArgs e)
        {
            // The lookup uses the exact runtime type of the event args, so a derived args type
            // needs its own entry; with no entry the issue counts as not found.
            if (!_issueEventArgumentFunctions.TryGetValue(e.GetType(), out var eventArgumentFunction))
            {
                return null;
            }

            return eventArgumentFunction.Invoke(Issues, e);
        }

        private void IssueController_IssueResolved(object sender, EventArgs e)
        {
            var issue = GetIssueFromEventArgs(e);

            if (issue == null)
            {
                UniformMessageBox.ShowError(Resources.UnableToFindIssueItem);
                return;
            }

            Issues.Remove(issue);

            RefreshIssuesView();
        }

        private void IssueController_IssueRemovalRequested(object sender, IssueRemovalRequestEventArgs e)
        {
            if (e.Issue != null)
            {
                Issues.Remove(e.Issue);
            }

            if (e.RelationPredicate != null)
            {
                // The relation predicate gets the requested issue, possibly null, as its first
                // argument and each remaining issue as its second. ToList takes a snapshot, so
                // removing items does not change the collection while it is being enumerated.
                foreach (var issue in Issues.Where(i => e.RelationPredicate.Invoke(e.Issue, i)).ToList())
                {
                    Issues.Remove(issue);
                }
            }

            if (e.RegularPredicate != null)
            {
                foreach (var issue in Issues.Where(i => e.RegularPredicate.Invoke(i)).ToList())
                {
                    Issues.Remove(issue);
                }
            }

            RefreshIssuesView();
        }

        private string ResolveImageFunction(string groupName)
        {
            // Every group resolves to the same "Product" image key whatever its name.
            return "Product";
        }
    }
}
