using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Creates one instance of each given view ahead of time, so the first panel that shows one
    /// does not wait for its markup to load, and holds them until Cleanup.
    /// </summary>
    public static class ViewCacheFactory
    {
        private static readonly Dictionary<Type, object> Views = new Dictionary<Type, object>();

        public static void InitializeCache(Type[] viewTypes)
        {
            foreach (var viewType in viewTypes)
            {
                if (!Views.ContainsKey(viewType))
                {
                    Views[viewType] = Activator.CreateInstance(viewType);
                }
            }
        }

        public static void Cleanup()
        {
            Views.Clear();
        }
    }
}
