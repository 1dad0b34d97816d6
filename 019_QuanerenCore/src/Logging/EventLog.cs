using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Quaneren.Core.Logging
{
    /// <summary>
    /// A bounded, observable log of events, which can redirect events to other logs.
    /// </summary>
    public abstract class EventLog<T>
    {
        #region FIELDS

        private readonly int _maximumCount;

        /// <summary>
        /// The redirections.
        /// </summary>
        private readonly Dictionary<Func<T, bool>, EventLog<T>> _redirections =
            new Dictionary<Func<T, bool>, EventLog<T>>();

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Creates an instance of an <c>EventLog</c>.
        /// </summary>
        /// <param name="maximumCount">The maximum number of events to maintain.</param>
        protected EventLog(int maximumCount)
        {
            _maximumCount = maximumCount;
        }

        #endregion

        #region EVENTS

        /// <summary>
        /// Occurs when the count of events changes from 0 to greater than 0.
        /// </summary>
        public event EventHandler CountChanged;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets the events collection.
        /// </summary>
        public ObservableCollection<T> Events { get; } = new ObservableCollection<T>();
        #endregion

        #region METHODS

        /// <summary>
        /// Adds the event to the collection on the UI thread.
        /// </summary>
        /// <param name="tEvent">The event to add.</param>
        protected virtual void AddCore(T tEvent)
        {
            // Count is read before the oldest event is dropped, so CountChanged fires only when
            // this add takes the log from empty to one event.
            var count = Events.Count;

            // limit size
            if (count >= _maximumCount)
            {
                Events.RemoveAt(0);
            }

            Events.Add(tEvent);

            // Each matching redirection target gets the same event through its own Add, so that
            // log applies its own size limit and its own redirections. Two logs that redirect to
            // each other would keep adding forever.
            foreach (var redirection in _redirections)
            {
                if (redirection.Key(tEvent))
                {
                    redirection.Value.Add(tEvent);
                }
            }

            // if there was no event
            if (count <= 0)
            {
                // inform change
                CountChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private static void Dispatch<T2>(Action<T2> action, T2 data)
        {
            // Events is an ObservableCollection bound to the UI, so it is changed only on the
            // dispatcher thread. Calls from other threads are queued and return before the event
            // has been added.
            if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
            {
                action(data);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action, data);
            }
        }

        /// <summary>
        /// Adds the specified event.
        /// </summary>
        /// <param name="tEvent">The tEvent.</param>
        public virtual void Add(T tEvent)
        {
            Dispatch<T>(AddCore, tEvent);
        }

        /// <summary>
        /// Redirects instances of <typeparamref name="T"/> to their own event log.
        /// </summary>
        /// <param name="eventLog">The event log to redirect matching events to.</param>
        /// <param name="eventFunction">Func to determine redirection.</param>
        public void Redirect(EventLog<T> eventLog, Func<T, bool> eventFunction)
        {
            // Keys are delegate instances, so a repeat call with the same delegate is ignored,
            // while an equivalent lambda created again counts as a new redirection.
            if(_redirections.ContainsKey(eventFunction))
                return;

            _redirections.Add(eventFunction, eventLog);
        }

        #endregion
    }
}
