/*
 * Lets a derived view model hand out a large observable collection gradually. The first request
 * returns an empty collection, and a background task fills it one item at a time on the caller's
 * dispatcher while raising a progress percentage. One filling collection is kept per element type,
 * so repeated requests during a fill get the same instance. Derived code must set
 * HasUpdatedCollectionForPopulation before any fill starts. ResetPopulatingStatus cancels the
 * running fill, and after any fill completes, later requests get the source collection itself.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Quaneren.Core
{
    public class PopulatingCollectionObject : ObservableObject
    {
        private CancellationTokenSource _populatingCts = new CancellationTokenSource();

        private readonly ConcurrentDictionary<Type, ICollection> _populatingCollections =
            new ConcurrentDictionary<Type, ICollection>();

        private bool _populatingFinished;
        private int _populatingCount;
        protected bool HasUpdatedCollectionForPopulation;
        private double _populatingPercentage;

        protected virtual int PopulatingWaitTime => 10;

        protected virtual int MinimumPopulatingCount => 1;

        protected bool IsPopulating => !_populatingFinished && HasUpdatedCollectionForPopulation &&
                                       !_populatingCts.IsCancellationRequested;

        public double PopulatingPercentage
        {
            get { return _populatingPercentage; }
            set
            {
                Set(() => PopulatingPercentage, ref _populatingPercentage, value);
                OnPopulatingPercentageChanged();
            }
        }

        public event EventHandler PopulatingPercentageChanged;

        protected virtual void OnPopulatingPercentageChanged()
        {
            PopulatingPercentageChanged?.Invoke(this, new EventArgs());
        }

        protected void CancelPopulation()
        {
            // Only the current source is cancelled and it is not replaced. IsPopulating therefore
            // stays false until ResetPopulatingStatus creates a new source.
            _populatingCts.Cancel(false);
            PopulatingPercentage = 0;
        }

        public string GetPercentageHeader(string header)
        {
            // Returns the plain header at 0% (within 0.001) or at 100% and above. Otherwise it
            // appends the rounded value, so 42.6 gives "Name (43%)".
            return Math.Abs(PopulatingPercentage) < 0.001 || PopulatingPercentage >= 100
                ? header
                : $"{header} ({PopulatingPercentage:F0}%)";
        }

        public void ResetPopulatingStatus<T>(bool collectionChanged)
        {
            _populatingFinished = false;
            _populatingCount = 0;
            _populatingPercentage = 0;
            _populatingCollections.TryRemove(typeof(T), out _);
            // Cancelling before replacing the source stops a fill already running for any type,
            // because every fill reads its token from this field.
            _populatingCts.Cancel(false);
            _populatingCts = new CancellationTokenSource();

            if (collectionChanged)
                HasUpdatedCollectionForPopulation = false;
        }

        private void PopulateCollection<T>(object state)
        {
            var data = (PopulatingCollectionData<T>)state;
            // The token is read once at the start, so a reset cancels the fill already running
            // and a new source does not affect it.
            var token = _populatingCts.Token;
            
            foreach (var item in data.Source)
            {
                if (token.IsCancellationRequested)
                    break;

                // Each add is queued asynchronously on the captured dispatcher and checks the
                // token again when it runs, because a queued add can run after a reset. The
                // counter is shared by all types, and the percentage is the count over the source
                // count: with 50 items, the 10th add gives 20%.
                data.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (token.IsCancellationRequested)
                        return;
                    data.Destination.Add(item);
                    PopulatingPercentage = ((float)++_populatingCount / data.Source.Count) * 100d;
                }));

                // Spaces the posts out. At the default 10 ms, 1000 items take at least ten
                // seconds.
                Thread.Sleep(PopulatingWaitTime);
            }

            if (token.IsCancellationRequested)
                return;

            // This blocking Invoke is queued behind the earlier Normal-priority posts, so the
            // finished flag is set only after all items are added. It also lowers the thread
            // priority raised in GetPopulatingCollection back to Normal.
            data.Dispatcher.Invoke(new Action(() =>
            {
                if (token.IsCancellationRequested)
                    return;
                _populatingFinished = true;
                _populatingCollections.TryRemove(typeof(T), out _);
                Thread.CurrentThread.Priority = ThreadPriority.Normal;
            }));
        }

        protected ObservableCollection<T> GetPopulatingCollection<T>(
            ObservableCollection<T> collection,
            Func<bool> bypassPopulatingFunc = null)
        {
            // Returns the source itself when filling is done or not enabled, when the source is
            // null, empty or smaller than MinimumPopulatingCount, or when the bypass returns true.
            if (_populatingFinished || !HasUpdatedCollectionForPopulation || 
                collection == null || collection.Count == 0 || collection.Count < MinimumPopulatingCount || bypassPopulatingFunc != null && bypassPopulatingFunc.Invoke())
                return collection;

            if (_populatingCollections.TryGetValue(typeof(T), out var existingCollection))
                return (ObservableCollection<T>)existingCollection;

            var populatingCollection = new ObservableCollection<T>();
            _populatingCollections.TryAdd(typeof(T), populatingCollection);

            var data = new PopulatingCollectionData<T>(Dispatcher.CurrentDispatcher, collection,
                populatingCollection);

            // Raises the calling thread's priority until the finishing step lowers it again.
            Thread.CurrentThread.Priority = ThreadPriority.Highest;
            Task.Factory.StartNew(PopulateCollection<T>, data, _populatingCts.Token);

            return populatingCollection;
        }

        private class PopulatingCollectionData<T>
        {
            public PopulatingCollectionData(Dispatcher dispatcher, ObservableCollection<T> source,
                ObservableCollection<T> destination)
            {
                Dispatcher = dispatcher;
                Source = source;
                Destination = destination;
            }

            public Dispatcher Dispatcher { get; }

            public ObservableCollection<T> Source { get; }

            public ObservableCollection<T> Destination { get; }
        }
    }
}
