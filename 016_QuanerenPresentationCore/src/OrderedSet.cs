using System.Collections;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// A set that enumerates its items in the order they were added. Adding an item already in the
    /// set leaves it where it is.
    /// </summary>
    public class OrderedSet<T> : ICollection<T>
    {
        private readonly Dictionary<T, LinkedListNode<T>> _nodes;
        private readonly LinkedList<T> _list = new LinkedList<T>();

        public OrderedSet()
        {
            _nodes = new Dictionary<T, LinkedListNode<T>>();
        }

        public OrderedSet(IEnumerable<T> items) : this()
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public int Count => _nodes.Count;

        public bool IsReadOnly => false;

        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        /// <summary>
        /// Returns false when the item was already in the set.
        /// </summary>
        public bool Add(T item)
        {
            if (_nodes.ContainsKey(item))
            {
                return false;
            }

            _nodes.Add(item, _list.AddLast(item));
            return true;
        }

        public bool Remove(T item)
        {
            if (!_nodes.TryGetValue(item, out var node))
            {
                return false;
            }

            _nodes.Remove(item);
            _list.Remove(node);
            return true;
        }

        public void Clear()
        {
            _nodes.Clear();
            _list.Clear();
        }

        public bool Contains(T item)
        {
            return _nodes.ContainsKey(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
