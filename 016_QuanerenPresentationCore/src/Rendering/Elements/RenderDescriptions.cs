using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SharpDX;
using Quaneren.Presentation.Core.ExtensionMethods;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    /// <summary>
    /// A replacement to <see cref="List{RenderDescription}"/> which is no
    /// longer used. Render descriptions hold all the elements to be drawn
    /// in the canvas. If you are wanting to remove, add, edit, or view
    /// elements for the canvas, utilize all the provided methods to
    /// perform those tasks.
    /// </summary>
    [PublicAPI]
    public class RenderDescriptions : IList<RenderDescription>, IDisposable
    {

        #region Fields
        /// <summary>
        /// Main list; every IList index and search works on this list only.
        /// </summary>
        private readonly List<RenderDescription> _list = new List<RenderDescription>();
        /// <summary>
        /// Keyed groups kept apart from the list. Count and enumeration include them; indexing,
        /// Contains, Clear and RemoveAll do not.
        /// </summary>
        private readonly Dictionary<Object, ReadOnlyCollection<RenderDescription>> _collections = new Dictionary<Object, ReadOnlyCollection<RenderDescription>>();

        #endregion

        #region Constructors

        public RenderDescriptions() { }

        /// <summary>
        /// Create a new instance using the provided descriptions. The caller
        /// maintains ownership and responsibility for disposing of the
        /// source descriptions accordingly.
        /// </summary>
        /// <param name="descriptions">Descriptions currently available.</param>
        public RenderDescriptions(IEnumerable<RenderDescription> descriptions)
        {
            // Descriptions not flagged shareable are dropped quietly.
            foreach (var desc in descriptions.Where(d => d.IsShareable))
                _list.Add(desc);
        }

        /// <summary>
        /// Copy from a different render descriptions and clone each description
        /// and shift the descriptions with the provided transform. It is an
        /// error to attempt to clone a disposed description or a description
        /// that is not specified to be shareable.
        /// </summary>
        /// <param name="descriptions">Descriptions to be cloned.</param>
        /// <param name="transform">Transform to translate the descriptions by.</param>
        public RenderDescriptions(RenderDescriptions descriptions, Matrix3x2 transform)
        {
            // The shareable filter here avoids the exception the cloning constructor throws for
            // unshareable descriptions.
            foreach (var desc in descriptions.Where(d => d.IsShareable))
                _list.Add(new RenderDescription(desc, transform));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Can be larger than the range the indexer accepts, because grouped items have no index.
        /// </summary>
        public Int32 Count => _list.Count + _collections.Sum(p => p.Value.Count);
        public Boolean IsReadOnly => false;

        public RenderDescription this[Int32 index]
        {
            get => _list[index];
            // The replaced description is not disposed.
            set => _list[index] = value;
        }

        public Int32 IndexOf(RenderDescription item) =>
            _list.IndexOf(item);

        public void Insert(Int32 index, RenderDescription item) =>
            _list.Insert(index, item);

        public void RemoveAt(Int32 index) =>
            _list.RemoveAt(index);

        public void Add(RenderDescription item) =>
            _list.Add(item);

        /// <summary>
        /// Add a set of descriptions to the existing descriptions.
        /// </summary>
        /// <param name="items">Items to be added.</param>
        public void AddRange(IEnumerable<RenderDescription> items)
        {
            foreach (var item in items)
                _list.Add(item);
        }

        /// <summary>
        /// Add a collection that will be kept separate from the internal list.
        /// These are only remove from collection removal and not when <see cref="Clear"/>
        /// is called. This is used for maintenance of elements that have consistent
        /// removal from the view such as a ruler slider.
        /// </summary>
        /// <param name="items">Items to add separately from the list.</param>
        /// <param name="collectionKey">Key that represents the collection so that it can be removed.</param>
        public void AddRange(ReadOnlyCollection<RenderDescription> items, Object collectionKey)
        {
            // Without a key the items go into the main list and are removed by Clear.
            if (collectionKey == null)
            {
                foreach (var item in items)
                    _list.Add(item);

                return;
            }

            // The same key replaces the earlier group without disposing it.
            _collections[collectionKey] = items;
        }

        public void AllGeometry(Action<GeometryElement> action)
        {
            // Only the main list is visited; grouped elements are skipped.
            _list.Where(d => d.Element is GeometryElement).Select(d => (GeometryElement) d.Element).ForEach(action);
        }

        public void Clear()
        {
            // Descriptions are removed but not disposed.
            _list.Clear();
        }

        /// <summary>
        /// Clear only the collections so descriptions in the interior list remain,
        /// but all elements that was inserted as a collection will be removed. This
        /// is used by certain processes where a group of elements need to be removed
        /// and the collection key was used for that collection. Specifying that
        /// the collections are being disposed will invoke a call to
        /// <see cref="RenderDescription.DisposeUnsafe"/>. Otherwise, the caller
        /// is responsible for disposal of all the elements.
        /// </summary>
        /// <param name="isDisposing">Specifies whether or not the collections are being disposed.</param>
        internal void ClearCollections(Boolean isDisposing = false)
        {
            if (isDisposing)
            {
                _collections.ForEach(p =>
                {
                    p.Value.ForEach(d => d.DisposeUnsafe());
                });
            }

            _collections.Clear();
        }

        public Boolean Contains(RenderDescription item) =>
            _list.Contains(item);

        public void CopyTo(RenderDescription[] array, Int32 arrayIndex) =>
            _list.Concat(_collections.Values.SelectMany(c => c)).ToList().CopyTo(array, arrayIndex);

        /// <summary>
        /// Perform an action in a loop over each render description.
        /// </summary>
        /// <param name="action">Action to perform.</param>
        public void ForEach(Action<RenderDescription> action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            foreach (var desc in _list)
                action(desc);
        }

        public Boolean Remove(RenderDescription item) =>
            _list.Remove(item);

        public Boolean RemoveCollection(Object collectionKey)
        {
            // A null key returns false here instead of the exception Dictionary would throw.
            if (collectionKey == null || !_collections.ContainsKey(collectionKey))
                return false;

            return _collections.Remove(collectionKey);
        }
        /// <summary>
        /// Remove a group of descriptions using the provided predicate
        /// where each description is tested against the predicate.
        /// This does NOT iterate through any collections created
        /// with the collection key.
        /// </summary>
        /// <param name="predicate">A function where the description is tested.</param>
        public void RemoveAll(Func<RenderDescription, Boolean> predicate)
        {
            if (predicate == null)
                throw new ArgumentNullException(nameof(predicate));

            // Iterates over a copy so items can be removed from the list during the loop.
            foreach (var desc in _list.ToList())
            {
                if (predicate(desc))
                    _list.Remove(desc);
            }
        }

        public ReadOnlyCollection<RenderDescription> GetCollection(Object collectionKey)
        {
            // A null key throws here; an unknown key gives an empty collection.
            if (_collections.ContainsKey(collectionKey))
                return _collections[collectionKey];

            // A new empty collection each time, so changes to it never reach this object.
            return new List<RenderDescription>().AsReadOnly();
        }

        public IEnumerator<RenderDescription> GetEnumerator() =>
            _list.Concat(_collections.Values.SelectMany(c => c)).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() =>
            _list.Concat(_collections.Values.SelectMany(c => c)).GetEnumerator();

        /// <summary>
        /// Retrieve a list of all render descriptions ordered by the z-order set on
        /// the descriptions. This could also include additional render descriptions
        /// if they are provided.
        /// </summary>
        /// <param name="additionalRenderDescriptions">Optional additional render descriptions to order.</param>
        /// <returns>Descriptions ordered by the z-order.</returns>
        public ReadOnlyCollection<RenderDescription> GetZOrdered(IEnumerable<RenderDescription> additionalRenderDescriptions = null)
        {
            var renderDescriptions = additionalRenderDescriptions == null ? _list : _list.Concat(additionalRenderDescriptions);            
            // OrderBy is stable, so items with the same z-order keep list order, then extra items,
            // then groups.
            return renderDescriptions.Concat(_collections.Values.SelectMany(c => c)).OrderBy(d => d.ZOrder).ToList().AsReadOnly();
        }
        
        public void Dispose()
        {
            if (!Canvas.IsOnRenderingThread())
                throw RenderDescription.DisposeException;

            DisposeUnsafe();
        }

        public void DisposeUnsafe()
        {
            // Main list and groups are both disposed and emptied.
            _list.ForEach(d => d.DisposeUnsafe());
            _list.Clear();
            _collections.ForEach(p => p.Value.ForEach(d => d.DisposeUnsafe()));
            _collections.Clear();
        }

        #endregion
    }
}
