namespace Quaneren.Presentation.Core.Rendering
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Elements;

    /// <summary>
    /// Represents a summary of descriptions for bitmaps.
    /// </summary>
    public class BitmapDescriptionProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BitmapDescriptionProvider" /> class.
        /// </summary>
        public BitmapDescriptionProvider()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BitmapDescriptionProvider" /> class.
        /// </summary>
        /// <param name="renderDescriptions">The render descriptions.</param>
        /// <param name="callback">The callback.</param>
        public BitmapDescriptionProvider(IEnumerable<RenderDescription> renderDescriptions, Delegate callback)
        {
            // Copies the sequence into a read-only list; a null input becomes an empty list rather
            // than null, so this provider is treated as the single-list form.
            this._renderDescriptions = renderDescriptions?.ToList().AsReadOnly() ?? new ReadOnlyCollection<RenderDescription>(new List<RenderDescription>());
            this._callback = callback;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BitmapDescriptionProvider" /> class.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="callback">The callback.</param>
        public BitmapDescriptionProvider(IDictionary<object, List<RenderDescription>> dictionary, Action<IDictionary<object, BitmapDescription>> callback)
        {
            // Wraps the caller's dictionary without copying it, and the lists inside stay mutable,
            // so later changes by the caller show up here.
            this._dictionary = new ReadOnlyDictionary<object, List<RenderDescription>>(dictionary);
            this._callback = callback;
        }

        /// <summary>
        /// Gets all the RenderDescription objects within this bitmap description provider.
        /// </summary>
        public IEnumerable<RenderDescription> AllRenderDescriptions => this._renderDescriptions ?? this._dictionary?.Values.SelectMany(l => l) ?? new RenderDescription[0];

        /// <summary>
        /// Builds the bitmap descriptions using the specified bitmap configuration.
        /// </summary>
        /// <param name="bitmapOption">The bitmap option.</param>
        /// <param name="gridConfiguration">The grid configuration.</param>
        /// <param name="excludedDescriptions">The excluded descriptions.</param>
        /// <param name="bitmapDescriptions">The list receiving the built bitmap descriptions.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="parameter">The parameter.</param>
        public void GetBitmapDescriptions(GenerateBitmapOption bitmapOption, BitmapGridConfiguration gridConfiguration, List<RenderDescription> excludedDescriptions, List<BitmapDescription> bitmapDescriptions, out Delegate callback, out object parameter)
        {
            callback = null;
            parameter = null;

            // Only the combined background and foreground option produces descriptions; any other
            // option leaves the list untouched and both outputs null.
            if (bitmapOption != GenerateBitmapOption.BackgroundAndForeground)
            {
                return;
            }

            // single list of descriptions
            if (this._renderDescriptions != null)
            {
                // Except also removes duplicates, so a description listed twice yields one entry.
                List<RenderDescription> descriptions = this._renderDescriptions.Except(excludedDescriptions).ToList();

                // No renders, so don't give back a description.
                if (descriptions.Count == 0)
                {
                    return;
                }

                // Foreground tiling is used only when both foreground rows and columns are at
                // least 2; otherwise a single untiled bitmap is described.
                BitmapDescription bitmapDescription = gridConfiguration.IsBuildingForegroundGrid
                    ? new BitmapDescription(descriptions, gridConfiguration.ForegroundRows, gridConfiguration.ForegroundColumns, 1f)
                    : new BitmapDescription(descriptions, 1f);

                bitmapDescription.InterpolationMode = SharpDX.Direct2D1.BitmapInterpolationMode.Linear;
                bitmapDescriptions.Add(bitmapDescription);

                callback = this._callback;
                // The callback receives this single description as its parameter.
                parameter = bitmapDescription;
            }

            // dictionary of lists of descriptions
            if (this._dictionary != null)
            {
                // Keys whose lists are empty after exclusion are left out of this map, so the
                // callback may get fewer keys than the provider holds, or none.
                Dictionary<object, BitmapDescription> dictionary = new Dictionary<object, BitmapDescription>();

                foreach (KeyValuePair<object, List<RenderDescription>> pair in this._dictionary)
                {
                    List<RenderDescription> descriptions = pair.Value.Except(excludedDescriptions).ToList();

                    // No renders, so don't give back a description.
                    if (descriptions.Count == 0)
                    {
                        continue;
                    }

                    BitmapDescription bitmapDescription = gridConfiguration.IsBuildingForegroundGrid
                        ? new BitmapDescription(descriptions, gridConfiguration.ForegroundRows, gridConfiguration.ForegroundColumns, 1f)
                        : new BitmapDescription(descriptions, 1f);

                    bitmapDescription.InterpolationMode = SharpDX.Direct2D1.BitmapInterpolationMode.Linear;
                    bitmapDescriptions.Add(bitmapDescription);
                    dictionary.Add(pair.Key, bitmapDescription);
                }

                // Unlike the single-list path, the callback is returned even when every entry was
                // excluded and the map is empty.
                callback = this._callback;
                parameter = dictionary;
            }
        }

        /// <summary>
        /// The single list of describing list
        /// </summary>
        private readonly ReadOnlyCollection<RenderDescription> _renderDescriptions;

        /// <summary>
        /// As single dictionary of describing list
        /// </summary>
        private readonly ReadOnlyDictionary<object, List<RenderDescription>> _dictionary;

        /// <summary>
        /// The callback
        /// </summary>
        private readonly Delegate _callback;
    }
}
