/*
 * Resolves a named cursor for every non-system theme and returns a value that follows theme
 * changes. ProvideValue first asks BindCursorCacher for an existing entry. On a miss it probes
 * .cur resources under the HintPaths and then DefaultHintPath to build a map from theme name to
 * cursor, and registers that map. Each probed assembly's resource list is read only once and kept
 * in ResourceNames.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Markup;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    [MarkupExtensionReturnType(typeof(System.Windows.Data.BindingExpression))]
    public class BindCursorExtension : MarkupExtension
    {
        /// <summary>
        /// Extra pack URI prefixes, searched in list order before DefaultHintPath; a name is
        /// appended directly, so each prefix needs its trailing slash.
        /// </summary>
        public static readonly List<string> HintPaths = new List<string>();
        public static readonly string DefaultHintPath = "pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Cursors/";

        public BindCursorExtension()
        {
        }

        public BindCursorExtension(string name)
        {
            Name = name;
        }

        [ConstructorArgument("name")]
        public string Name { get; set; }

        #region Statics

        private static void LogIOException(IOException exception)
        {
        }

        #endregion

        private static readonly Dictionary<string, ReadOnlyCollection<string>> ResourceNames =
            new Dictionary<string, ReadOnlyCollection<string>>();

        private static readonly CursorConverter Converter = new CursorConverter();

        #region Helpers

        private static Cursor GetCursor(string path)
        {
            var uri = new Uri(path);
            // Without a ';' in the path, the executing assembly is searched and the whole absolute
            // path is compared.
            var pathName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            var iconPath = uri.AbsolutePath;

            int index = uri.AbsolutePath.IndexOf(';');
            if (index != -1)
            {
                // The assembly is clearly specified, so use that.
                pathName = uri.AbsolutePath.Substring(1, index - 1);
                iconPath = uri.AbsolutePath.Substring(index + 1, uri.AbsolutePath.Length - index - 1);

                //Remove "component/" substring, if present, the method that later uses the name, doesn't seems to work with that
                if (iconPath.StartsWith("component/"))
                {
                    iconPath = iconPath.Substring("component/".Length);
                }
            }

            // An assembly is loaded and its resource names are listed only on the first probe;
            // later probes reuse the stored list.
            if (!ResourceNames.ContainsKey(pathName))
            {
                // Get the resource collection from resources/ that begin with resource/*, so we can later query it
                var resourceNamesInDir = System.Reflection.Assembly.Load(new System.Reflection.AssemblyName(pathName))
                    .GetResourcePaths().OfType<string>()
                    .Where(s => s.StartsWith("resources/"))
                    .ToList().AsReadOnly();
                ResourceNames.Add(pathName, resourceNamesInDir);
            }

            // Try to search for the cursor in the available additional resources
            if (!ResourceNames[pathName].Contains(iconPath.ToLower()))
            {
                return null;
            }

            try
            {
                // Any conversion failure is reported as null, so the next candidate path is tried.
                return Converter.ConvertFrom(uri.AbsolutePath) as Cursor;
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// For each hint path the theme-specific file is tried before the plain one; for name Hand
        /// and theme id D that is HandD.cur, then Hand.cur.
        /// </summary>
        private Cursor GetCursorFromFirstSearchResult(string hintPath, string themeId)
        {
            return new[]
                {
                    hintPath + Name + themeId,
                    hintPath + Name
                }
                .Select(p => GetCursor(p + ".cur"))
                .FirstOrDefault(s => s != null);
        }

        private Cursor GetCursorFromFirstSearchResult(string themeId)
        {
            // The first hint path that yields a cursor wins, and the theme id is passed to the
            // default path as well.
            var cursor = HintPaths.Select(p => GetCursorFromFirstSearchResult(p, themeId)).FirstOrDefault(s => s != null);
            if (cursor != null)
            {
                return cursor;
            }

            // Search the current assembly (Default hint path)
            cursor = GetCursorFromFirstSearchResult(DefaultHintPath, themeId);
            return cursor;
        }

        private Dictionary<string, Cursor> BuildThemeCursors()
        {
            var themeCursors = new Dictionary<string, Cursor>();
            // Every non-system theme gets an entry keyed by its name, with a null value when no
            // file was found; Add throws if two themes share a name.
            foreach (var theme in UniformThemeManager.Themes.Where(t => !t.IsSystemTheme))
            {
                themeCursors.Add(theme.Name, GetCursorFromFirstSearchResult(theme.Id));
            }

            return themeCursors;
        }
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A cache hit skips all resource probing.
            var cursor = BindCursorCacher.Get(Name, serviceProvider);
            if (cursor != null)
            {
                return cursor;
            }

            try
            {
                // BuildThemeCursors runs before Add, so an IOException from probing lands in the
                // catch below, and the method returns null.
                return BindCursorCacher.Add(Name, BuildThemeCursors(), serviceProvider);
            }
            catch (IOException exception)
            {
                LogIOException(exception);
            }

            return null;
        }

        #region Statics

        /// <summary>
        /// Called from code with the default null provider, this returns the plain cursor rather
        /// than a binding.
        /// </summary>
        public static object Get(string name, IServiceProvider serviceProvider = null)
        {
            return new BindCursorExtension(name).ProvideValue(serviceProvider);
        }
        #endregion
    }
}
