/*
 * Lists the resource keys compiled into an assembly's WPF "<name>.g" resource set for the current
 * thread's culture. The method is an iterator, so nothing in it runs until enumeration starts, and
 * the culture is read at that point. The finally block releases the ResourceManager's sets once
 * enumeration ends or the enumerator is disposed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class AssemblyExtensions
    {
        public static IEnumerable<object> GetResourcePaths(this Assembly assembly)
        {
            var culture = Thread.CurrentThread.CurrentCulture;

            var resourceName = assembly.GetName().Name + ".g";
            var resourceManager = new ResourceManager(resourceName, assembly);

            try
            {
                // Both flags are true, so the sets are loaded on demand, and a culture without its
                // own set falls back to its parent cultures.
                var resourceSet = resourceManager.GetResourceSet(culture, true, true);

                foreach (DictionaryEntry entry in resourceSet)
                {
                    yield return entry.Key;
                }
            }
            finally
            {
                resourceManager.ReleaseAllResources();
            }
        }
    }
}
