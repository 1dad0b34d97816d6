using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Finds the string resources of the product's assemblies (those whose names start with one of
    /// the prefixes given to <see cref="Initialize"/>), so text can be looked up by key without
    /// knowing which assembly holds it.
    /// </summary>
    public static class ResourceManagerHelper
    {
        private const string ResourcesExtension = ".resources";

        private static string[] _prefixes = new string[0];

        /// <summary>
        /// The loaded product assemblies by simple name.
        /// </summary>
        public static Dictionary<string, Assembly> LoadedAssemblies { get; } = new Dictionary<string, Assembly>();

        /// <summary>
        /// Each resource manager with the simple name of the assembly holding it.
        /// </summary>
        public static Dictionary<ResourceManager, string> ResourceManagers { get; } = new Dictionary<ResourceManager, string>();

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Takes the loaded assemblies and those the entry assembly references (directly or through
        /// each other) whose names start with a prefix; assemblies loaded later are added as they
        /// load.
        /// </summary>
        public static void Initialize(params string[] assemblyPrefixes)
        {
            _prefixes = assemblyPrefixes ?? new string[0];

            if (!IsInitialized)
            {
                AppDomain.CurrentDomain.AssemblyLoad += (sender, e) => AddAssembly(e.LoadedAssembly);
            }

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                AddAssembly(assembly);
            }

            var entryAssembly = Assembly.GetEntryAssembly();

            if (entryAssembly != null)
            {
                AddReferencedAssemblies(entryAssembly);
            }

            IsInitialized = true;
        }

        private static bool HasPrefix(string name)
        {
            return name != null && _prefixes.Any(p => name.StartsWith(p, StringComparison.OrdinalIgnoreCase));
        }

        private static void AddReferencedAssemblies(Assembly assembly)
        {
            AddAssembly(assembly);

            foreach (var reference in assembly.GetReferencedAssemblies().Where(r => HasPrefix(r.Name)))
            {
                lock (LoadedAssemblies)
                {
                    if (LoadedAssemblies.ContainsKey(reference.Name))
                    {
                        continue;
                    }
                }

                Assembly referenced;

                try
                {
                    referenced = Assembly.Load(reference);
                }
                catch (Exception)
                {
                    // An assembly that can't be found simply has no resources to offer.
                    continue;
                }

                AddReferencedAssemblies(referenced);
            }
        }

        private static void AddAssembly(Assembly assembly)
        {
            if (assembly.IsDynamic)
            {
                return;
            }

            var name = assembly.GetName().Name;

            if (!HasPrefix(name))
            {
                return;
            }

            lock (LoadedAssemblies)
            {
                if (LoadedAssemblies.ContainsKey(name))
                {
                    return;
                }

                LoadedAssemblies.Add(name, assembly);

                foreach (var resourceName in assembly.GetManifestResourceNames().Where(n => n.EndsWith(ResourcesExtension)))
                {
                    var baseName = resourceName.Substring(0, resourceName.Length - ResourcesExtension.Length);
                    ResourceManagers.Add(new ResourceManager(baseName, assembly), name);
                }
            }
        }

        /// <summary>
        /// The string of the key, looked up first in the assembly that defines the type of the
        /// context object, then in all others; null when no resource has it.
        /// </summary>
        public static string FindStringInResourceManagers(string key, object context = null)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return null;
            }

            List<KeyValuePair<ResourceManager, string>> managers;

            lock (LoadedAssemblies)
            {
                managers = ResourceManagers.ToList();
            }

            var contextAssembly = context?.GetType().Assembly.GetName().Name;

            foreach (var manager in managers.OrderBy(m => m.Value == contextAssembly ? 0 : 1).Select(m => m.Key))
            {
                string value;

                try
                {
                    value = manager.GetString(key);
                }
                catch (Exception)
                {
                    // Resources that hold no strings (images, baml) can't answer.
                    continue;
                }

                if (value != null)
                {
                    return value;
                }
            }

            return null;
        }
    }
}
