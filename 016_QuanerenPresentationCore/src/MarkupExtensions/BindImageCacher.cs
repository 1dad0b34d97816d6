/*
 * Keeps a static, name-keyed cache of BindImageCache entries and returns either a binding to an
 * entry's ImageSource or the image itself. Add creates and stores an entry. Get and GetCache find
 * one by name and exact width and height. GetSource chooses the returned form from the service
 * provider: a binding resolved through ProvideValue when the provider is an IProvideValueTarget,
 * an unresolved Binding when the provider is a DependencyObject, and otherwise the plain
 * ImageSource. The dictionary is a plain Dictionary shared by every caller, with no locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    internal class BindImageCacher
    {
        public static readonly Dictionary<string, List<BindImageCache>> CacheDictionary = new Dictionary<string, List<BindImageCache>>();

        private static Binding GetBinding(BindImageCache cache)
        {
            // The path points at the entry's own ImageSource property, so the target reads the
            // image from that entry rather than holding a separate copy.
            return new Binding(nameof(BindImageCache.ImageSource)) { Source = cache };
        }

        private static object GetSource(BindImageCache cache, IServiceProvider serviceProvider)
        {
            // The IProvideValueTarget test comes first, so a provider that is also a
            // DependencyObject gets a resolved value, not a raw Binding.
            if (serviceProvider is IProvideValueTarget)
            {
                return GetBinding(cache).ProvideValue(serviceProvider);
            }
            if (serviceProvider is DependencyObject)
            {
                return GetBinding(cache);
            }
            return cache.ImageSource;
        }
        public static object Get(string name, int width, int height, IServiceProvider serviceProvider)
        {
            if (CacheDictionary == null || !CacheDictionary.ContainsKey(name))
            {
                return null;
            }

            // Only an exact size match counts: an entry added at 16x16 is not returned for a 32x32
            // request.
            var cache = CacheDictionary[name].FirstOrDefault(c => c.Width == width && c.Height == height);
            if (cache == null)
            {
                return null;
            }
            return GetSource(cache, serviceProvider);
        }

        public static object Add(string name, int width, int height, IDictionary<string, ImageSource> themeSources, IServiceProvider serviceProvider)
        {
            if (CacheDictionary == null)
            {
                return null;
            }

            var cache = new BindImageCache(name, width, height, themeSources);

            // Add appends without checking for an existing entry of the same size; lookups then
            // return the earliest one.
            if (CacheDictionary.TryGetValue(name, out var caches))
            {
                caches.Add(cache);
            }
            else
            {
                CacheDictionary.Add(name, new List<BindImageCache> { cache });
            }

            return GetSource(cache, serviceProvider);
        }

        public static BindImageCache GetCache(string name, int width, int height)
        {
            // Uses the same lookup as Get but returns the cache entry itself, not a binding or
            // image.
            return !CacheDictionary.ContainsKey(name) ? null : CacheDictionary[name].FirstOrDefault(c => c.Width == width && c.Height == height);
        }
    }
}
