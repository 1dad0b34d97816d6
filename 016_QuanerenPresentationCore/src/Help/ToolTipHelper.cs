/*
 * Keeps a registry of help tip containers keyed by assembly full name and the shared initial
 * tooltip delay. Initialize fills the registry once ResourceManagerHelper is ready. For each known
 * assembly that embeds a resource ending in ".Help.Tips.xml", it loads the tips and resolves each
 * tip's title and description keys to text through the resource manager whose base name matches
 * the tip's resource file. ToolTipBehavior reads the registry and follows Default.InitialShowDelay
 * through its change event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;


namespace Quaneren.Presentation.Core.Help
{
    public class ToolTipHelper
    {
        /// <summary>
        /// ToolTipBehavior looks tips up with the same assembly full name key; Initialize uses Add,
        /// so a second call that finds the same assembly throws.
        /// </summary>
        public static readonly Dictionary<string, ToolTipContainer> Containers =
            new Dictionary<string, ToolTipContainer>();

        public int InitialShowDelay
        {
            get { return _initialShowDelay; }
            // Raises the change event on every assignment, even when the value is unchanged.
            set
            {
                _initialShowDelay = value;
                InitialShowDelayChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler InitialShowDelayChanged;

        /// <summary>
        /// In milliseconds, as ToolTipService expects.
        /// </summary>
        private int _initialShowDelay = 800;

        #region Constructors

        public ToolTipHelper()
        {
        }

        #endregion

        #region Singleton implementation

        private static ToolTipHelper _default;

        /// <summary>
        /// Created on first read and then reused.
        /// </summary>
        public static ToolTipHelper Default => _default ?? (_default = new ToolTipHelper());

        #endregion

        #region Property(s)

        private const string TipsResourceName = ".Help.Tips.xml";

        /// <summary>
        /// The values in ResourceManagerHelper.ResourceManagers are assembly names that also key
        /// LoadedAssemblies; an unknown name counts as having no tips.
        /// </summary>
        private static bool HasTipsInAssembly(string assemblyName)
        {
            if (!ResourceManagerHelper.LoadedAssemblies.ContainsKey(assemblyName))
            {
                return false;
            }
            return
                ResourceManagerHelper.LoadedAssemblies[assemblyName].GetManifestResourceNames()
                    .Any(n => n.EndsWith(TipsResourceName));
        }

        /// <summary>
        /// A blank key, a key the manager lacks, or any exception from the lookup all give null
        /// instead of failing the whole initialization.
        /// </summary>
        private static string GetResourceString(ResourceManager manager, string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
            {
                return null;
            }

            try
            {
                return manager.GetString(resource);
            }
            catch (Exception)
            {
            }
            return null;
        }

        #endregion

        #region Initialization

        public static void Initialize()
        {
            if (!ResourceManagerHelper.IsInitialized)
            {
                throw new InvalidOperationException(
                    "The ResourceManagerHelper must be initialized before initializing the ToolTipHelper.");
            }
            // Distinct reduces the manager-to-assembly map to each assembly name once.
            var managerNames = ResourceManagerHelper.ResourceManagers.Values.Distinct();

            // Only attempt to read resource managers in the assemblies with Help.Tips.xml
            var assembliesWithTips = managerNames.Where(HasTipsInAssembly).ToList();
            // Keeps only the managers whose assembly has a tips resource, so the loop below
            // searches a smaller map.
            var filtered = ResourceManagerHelper.ResourceManagers
                .Where(i => assembliesWithTips.Contains(i.Value))
                .ToDictionary(p => p.Key, p => p.Value);

            foreach (var assemblyName in assembliesWithTips)
            {
                var managers = filtered.Where(i => i.Value.Equals(assemblyName)).Select(i => i.Key).ToList();
                if (!ResourceManagerHelper.LoadedAssemblies.ContainsKey(assemblyName))
                {
                    continue;
                }

                var assembly = ResourceManagerHelper.LoadedAssemblies[assemblyName];
                // EndsWith lets the match ignore the namespace prefix, so "MyLib.Help.Tips.xml" is
                // found.
                var resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(TipsResourceName));
                if (string.IsNullOrWhiteSpace(resource))
                {
                    continue;
                }
                

                using (var stream = assembly.GetManifestResourceStream(resource))
                {
                    if (stream == null)
                    {
                        continue;
                    }

                    var container = ToolTipContainer.Load(stream);

                    // A container with no tips is not registered, so behaviors keyed to that
                    // assembly find no tip.
                    if (!container.Tips.Any())
                    {
                        continue;
                    }

                    foreach (var tip in container.Tips)
                    {
                        // A tip's ResourceFile "Strings" matches a manager whose base name is
                        // "MyLib.Properties.Strings". A tip with no matching manager keeps
                        // whatever title and description values it was loaded with.
                        var manager = managers.FirstOrDefault(m => m.BaseName.EndsWith("." + tip.ResourceFile));
                        if (manager == null)
                        {
                            continue;
                        }

                        tip.TitleValue = GetResourceString(manager, tip.Title);
                        tip.DescriptionValue = GetResourceString(manager, tip.Description);
                    }

                    Containers.Add(assembly.FullName, container);
                }
            }
        }

        #endregion
    }
}
