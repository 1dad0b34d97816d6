using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    /// <summary>
    /// Represents a collection of <see cref="RenderDescription"/> that can be filtered using
    /// the <see cref="RenderDescriptionFlags"/> property of instances.
    /// </summary>
    public class FlaggedRenderDescriptions : IReadOnlyDictionary<RenderDescriptionFlags, List<RenderDescription>>
    {
        private readonly System.Collections.ObjectModel.ReadOnlyDictionary<RenderDescriptionFlags, List<RenderDescription>> _dictionary;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public FlaggedRenderDescriptions()
        {
            // The key set is fixed here and never changes. The indexer and TryAdd only work with
            // these five keys, and any other key throws.
            var dictionary = new Dictionary<RenderDescriptionFlags, List<RenderDescription>>
            {
                {RenderDescriptionFlags.ExcludeInBitmapGeneration, new List<RenderDescription>()},
                { RenderDescriptionFlags.NormalRenderInBitmapRendering, new List<RenderDescription>() },
                { RenderDescriptionFlags.NormalRenderInBitmapRendering | RenderDescriptionFlags.RenderBeforeBitmaps, new List<RenderDescription>() },
                { RenderDescriptionFlags.NormalRenderInBitmapRendering | RenderDescriptionFlags.RenderBeforeDrawingGridBitmap, new List<RenderDescription>() },
                { RenderDescriptionFlags.RenderBeforeDrawingGridWhenPanning, new List<RenderDescription>() },
            };

            // The wrapper prevents keys from being added or removed, but the lists themselves stay
            // mutable.
            _dictionary = new System.Collections.ObjectModel.ReadOnlyDictionary<RenderDescriptionFlags, List<RenderDescription>>(dictionary);
        }

        /// <summary>
        /// Adds the provided <see cref="RenderDescription"/> to all applicable collections, depending
        /// on its <see cref="RenderDescriptionFlags"/> value. Returns <see langword="true"/> if the
        /// provided description was added, <see langword="false"/> otherwise.
        /// </summary>
        /// <param name="description">The render description to add.</param>
        public bool TryAdd(RenderDescription description)
        {
            // A description with no flags belongs to no group and is rejected.
            if (description.Flags == RenderDescriptionFlags.None)
                return false;

            var excludeInBitmapGeneration = _dictionary[RenderDescriptionFlags.ExcludeInBitmapGeneration];
            // A description can appear in several groups, but at most once in each; duplicates are
            // skipped. Contains is a linear search.
            if (description.Flags.HasFlag(RenderDescriptionFlags.ExcludeInBitmapGeneration) && !excludeInBitmapGeneration.Contains(description))
                excludeInBitmapGeneration.Add(description);

            var allRenders = _dictionary[RenderDescriptionFlags.NormalRenderInBitmapRendering];
            // The plain group only takes descriptions with neither ordering flag. If both ordering
            // flags are set, the description lands in none of the three bitmap groups.
            if (description.Flags.HasFlag(RenderDescriptionFlags.NormalRenderInBitmapRendering) &&
                !description.Flags.HasFlag(RenderDescriptionFlags.RenderBeforeBitmaps) &&
                !description.Flags.HasFlag(RenderDescriptionFlags.RenderBeforeDrawingGridBitmap) &&
                !allRenders.Contains(description))
                allRenders.Add(description);

            var normalRendersBeforeBitmaps = _dictionary[RenderDescriptionFlags.NormalRenderInBitmapRendering | RenderDescriptionFlags.RenderBeforeBitmaps];
            if (description.Flags.HasFlag(RenderDescriptionFlags.NormalRenderInBitmapRendering) &&
                description.Flags.HasFlag(RenderDescriptionFlags.RenderBeforeBitmaps) &&
                !description.Flags.HasFlag(RenderDescriptionFlags.RenderBeforeDrawingGridBitmap) &&
                !normalRendersBeforeBitmaps.Contains(description))
                normalRendersBeforeBitmaps.Add(description);

            var normalRendersBeforeGrid = _dictionary[RenderDescriptionFlags.NormalRenderInBitmapRendering | RenderDescriptionFlags.RenderBeforeDrawingGridBitmap];
            // This is mutually exclusive with the RenderBeforeBitmaps group above.
            if (description.Flags.HasFlag(RenderDescriptionFlags.NormalRenderInBitmapRendering) && 
                description.Flags.HasFlag(RenderDescriptionFlags.RenderBeforeDrawingGridBitmap) &&
                !description.Flags.HasFlag(RenderDescriptionFlags.RenderBeforeBitmaps) &&
                !normalRendersBeforeGrid.Contains(description))
                normalRendersBeforeGrid.Add(description);

            var renderBeforeGridPan = _dictionary[RenderDescriptionFlags.RenderBeforeDrawingGridWhenPanning];
            if (description.Flags.HasFlag(RenderDescriptionFlags.RenderBeforeDrawingGridWhenPanning) && !renderBeforeGridPan.Contains(description))
                renderBeforeGridPan.Add(description);

            return true;
        }

        /// <summary>
        /// Adds the provided <see cref="RenderDescription"/>s to all applicable collections, depending
        /// on its <see cref="RenderDescriptionFlags"/> value.
        /// </summary>
        /// <param name="descriptions">The render descriptions to add.</param>
        public void TryAddRange(IEnumerable<RenderDescription> descriptions)
        {
            foreach (var description in descriptions)
                TryAdd(description);
        }

        /// <summary>
        /// Removes the provided <see cref="RenderDescription"/> from all applicable collections,
        /// depending on its <see cref="RenderDescriptionFlags"/> value. Returns <see langword="true"/>
        /// if the provided description was removed, <see langword="false"/> otherwise.
        /// </summary>
        /// <param name="description">The render description to remove.</param>
        public bool TryRemove(RenderDescription description)
        {
            // Removal recomputes the groups from the current flags. If the flags changed after
            // adding, the description may stay in a group.
            if (description.Flags == RenderDescriptionFlags.None)
                return false;

            if (description.Flags.HasFlag(RenderDescriptionFlags.ExcludeInBitmapGeneration))
                _dictionary[RenderDescriptionFlags.ExcludeInBitmapGeneration].Remove(description);

            if (description.Flags.HasFlag(RenderDescriptionFlags.NormalRenderInBitmapRendering) && !description.Flags.HasFlag(RenderDescriptionFlags.RenderBeforeBitmaps))
                _dictionary[RenderDescriptionFlags.NormalRenderInBitmapRendering].Remove(description);

            if (description.Flags.HasFlag(RenderDescriptionFlags.NormalRenderInBitmapRendering) && description.Flags.HasFlag(RenderDescriptionFlags.RenderBeforeBitmaps))
                _dictionary[RenderDescriptionFlags.NormalRenderInBitmapRendering | RenderDescriptionFlags.RenderBeforeBitmaps].Remove(description);

            if (description.Flags.HasFlag(RenderDescriptionFlags.NormalRenderInBitmapRendering) && description.Flags.HasFlag(RenderDescriptionFlags.RenderBeforeDrawingGridBitmap))
                _dictionary[RenderDescriptionFlags.NormalRenderInBitmapRendering | RenderDescriptionFlags.RenderBeforeDrawingGridBitmap].Remove(description);

            if (description.Flags.HasFlag(RenderDescriptionFlags.RenderBeforeDrawingGridWhenPanning))
                _dictionary[RenderDescriptionFlags.RenderBeforeDrawingGridWhenPanning].Remove(description);

            return true;
        }

        /// <summary>
        /// Removes the provided <see cref="RenderDescription"/>s from all applicable collections,
        /// depending on its <see cref="RenderDescriptionFlags"/> value.
        /// </summary>
        /// <param name="descriptions">The render descriptions to remove.</param>
        public void TryRemoveRange(IEnumerable<RenderDescription> descriptions)
        {
            foreach (var description in descriptions)
                TryRemove(description);
        }

        /// <inheritdoc/>
        public IEnumerator<KeyValuePair<RenderDescriptionFlags, List<RenderDescription>>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        /// <inheritdoc/>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Clears all of the elements from all collections.
        /// </summary>
        public void Clear()
        {
            // Only the lists are emptied; all five keys remain.
            foreach (var collection in _dictionary)
                collection.Value.Clear();
        }

        /// <inheritdoc/>
        public int Count => _dictionary.Count;

        /// <inheritdoc/>
        public bool ContainsKey(RenderDescriptionFlags key)
        {
            return _dictionary.ContainsKey(key);
        }

        /// <inheritdoc/>
        public bool TryGetValue(RenderDescriptionFlags key, out List<RenderDescription> value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        /// <inheritdoc/>
        public List<RenderDescription> this[RenderDescriptionFlags key]
        {
            get { return _dictionary[key]; }
            // Replacing a group list is not allowed, because the key set and lists are owned by
            // this instance.
            set { throw new System.InvalidOperationException("Can not set dictionary, read-only."); }
        }

        /// <inheritdoc/>
        public IEnumerable<RenderDescriptionFlags> Keys => _dictionary.Keys;

        /// <inheritdoc/>
        public IEnumerable<List<RenderDescription>> Values => _dictionary.Values;
    }
}
