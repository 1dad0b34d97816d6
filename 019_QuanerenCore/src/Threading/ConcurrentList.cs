/*
 * Each member takes the same lock for a single call on the inner list, so one call is atomic. A
 * sequence of calls is not: another thread can change the list between a Count read and an indexer
 * call. Find, RemoveAll and Sort run the caller's delegate while the lock is held, so other
 * threads wait for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Quaneren.Core
{
    /// <summary>
    /// A list whose members lock, so several threads can add, remove and read at once.
    /// Enumeration walks a copy taken when it starts.
    /// </summary>
    public class ConcurrentList<T> : IList<T>, IReadOnlyList<T>
    {
        /// <summary>
        /// Read or written only inside lock(_lock).
        /// </summary>
        private readonly List<T> _items = new List<T>();
        private readonly object _lock = new object();

        public int Count
        {
            get { lock (_lock) return _items.Count; }
        }

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get { lock (_lock) return _items[index]; }
            set { lock (_lock) _items[index] = value; }
        }

        public void Add(T item)
        {
            lock (_lock) _items.Add(item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            // The whole range goes in under one lock, so readers never see half of it.
            lock (_lock) _items.AddRange(items);
        }

        public T Find(Predicate<T> match)
        {
            lock (_lock) return _items.Find(match);
        }

        public void Insert(int index, T item)
        {
            lock (_lock) _items.Insert(index, item);
        }

        public bool Remove(T item)
        {
            lock (_lock) return _items.Remove(item);
        }

        public void RemoveAt(int index)
        {
            lock (_lock) _items.RemoveAt(index);
        }

        public int RemoveAll(Predicate<T> match)
        {
            lock (_lock) return _items.RemoveAll(match);
        }

        public void Clear()
        {
            lock (_lock) _items.Clear();
        }

        public bool Contains(T item)
        {
            lock (_lock) return _items.Contains(item);
        }

        public int IndexOf(T item)
        {
            lock (_lock) return _items.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (_lock) _items.CopyTo(array, arrayIndex);
        }

        public void Sort(Comparison<T> comparison)
        {
            lock (_lock) _items.Sort(comparison);
        }

        public IEnumerator<T> GetEnumerator()
        {
            List<T> snapshot;
            // The copy is taken under the lock and walked without it. Later changes are neither
            // seen nor able to break the enumeration.
            lock (_lock) snapshot = new List<T>(_items);
            return snapshot.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
