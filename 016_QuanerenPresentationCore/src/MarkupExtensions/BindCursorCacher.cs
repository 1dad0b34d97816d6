/*
 * Keeps a process-wide registry of BindCursorCache objects keyed by cursor name, so each name's
 * theme cursors are built once and then shared. Get and Add both end in GetCursor, which returns a
 * resolved binding, an unresolved Binding or the plain cursor, depending on the kind of service
 * provider supplied.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using DependencyObject = System.Windows.DependencyObject;
using IServiceProvider = System.IServiceProvider;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    internal class BindCursorCacher
    {
        /// <summary>
        /// Keyed by name only, so the first Add for a name fixes the theme cursors that every later
        /// lookup of that name receives.
        /// </summary>
        public static readonly Dictionary<string, BindCursorCache> CacheDictionary =
            new Dictionary<string, BindCursorCache>();

        #region Helpers

        private static Binding GetBinding(BindCursorCache cache)
        {
            return new Binding("Cursor")
            {
                Source = cache
            };
        }

        private static object GetCursor(BindCursorCache cache, IServiceProvider serviceProvider)
        {
            // In a XAML context the binding to the cache's Cursor property is resolved against the
            // target right away.
            if (serviceProvider is IProvideValueTarget)
            {
                return GetBinding(cache).ProvideValue(serviceProvider);
            }

            // A DependencyObject receives the unresolved Binding, which the caller applies itself.
            if (serviceProvider is DependencyObject)
            {
                return GetBinding(cache);
            }

            // Any other provider, including null, receives the cursor chosen at this moment, which
            // does not follow later theme changes.
            return cache.Cursor;
        }
        #endregion

        public static object Get(string name, IServiceProvider serviceProvider)
        {
            // An unknown name returns null, which BindCursorExtension treats as a cache miss
            // before calling Add.
            if (CacheDictionary == null ||
                !CacheDictionary.TryGetValue(name, out var cache) ||
                cache == null)
            {
                return null;
            }

            return GetCursor(cache, serviceProvider);
        }

        public static object Add(string name, IDictionary<string, Cursor> themeCursors, IServiceProvider serviceProvider)
        {
            if (CacheDictionary == null)
            {
                return null;
            }

            // An existing entry is reused, and the themeCursors argument is then ignored.
            if (!CacheDictionary.TryGetValue(name, out var cache))
            {
                cache = new BindCursorCache(name, themeCursors);
                CacheDictionary.Add(name, cache);
            }

            return GetCursor(cache, serviceProvider);
        }

        public static BindCursorCache GetCache(string name)
        {
            // Unknown names give null instead of an exception.
            return !CacheDictionary.TryGetValue(name, out var cache) ? null : cache;
        }
    }
}
