using System.Collections;
using System.Collections.Generic;

namespace Quaneren.Core
{
    /// <summary>
    /// A list that several threads may change at once; every call takes the list's lock, and
    /// enumeration walks a copy taken at the start.
    /// </summary>
    public class ConcurrentList<T> : IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count
        {
            get { lock (_items) return _items.Count; }
        }

        public T this[int index]
        {
            get { lock (_items) return _items[index]; }
            set { lock (_items) _items[index] = value; }
        }

        public void Add(T item)
        {
            lock (_items) _items.Add(item);
        }

        public bool Remove(T item)
        {
            lock (_items) return _items.Remove(item);
        }

        public void RemoveAt(int index)
        {
            lock (_items) _items.RemoveAt(index);
        }

        public void Clear()
        {
            lock (_items) _items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            List<T> copy;
            lock (_items) copy = new List<T>(_items);
            return copy.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
