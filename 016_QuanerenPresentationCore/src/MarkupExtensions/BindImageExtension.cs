/*
 * Resolves a named image at a requested width and height for every non-system theme. ProvideValue
 * asks BindImageCacher by name, width and height. On a miss it probes candidate file names and
 * extensions under the HintPaths, then DefaultHintPath, to build a map from theme name to image,
 * and passes that map to BindImageCacher.Add. Each assembly's resource list is read once into
 * ResourceNames, and .ico files can supply a frame of the exact size.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    [MarkupExtensionReturnType(typeof(BindingExpression))]
    public class BindImageExtension : MarkupExtension
    {
        /// <summary>
        /// Per-assembly list of resource names starting with "resources/", filled on the first
        /// probe of that assembly and reused afterwards.
        /// </summary>
        private static readonly Dictionary<string, ReadOnlyCollection<string>> ResourceNames =
            new Dictionary<string, ReadOnlyCollection<string>>();

        public static readonly List<string> HintPaths = new List<string>();
        public static readonly string DefaultHintPath = "pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Icons/";
        /// <summary>
        /// Theme id used for every probe under DefaultHintPath, whatever theme is being resolved.
        /// </summary>
        public static readonly string DefaultThemeId = "L";

        public BindImageExtension()
        {

        }

        public BindImageExtension(string name, int width, int height)
        {

            Name = name;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Gets the supported file format extensions for reading.
        /// </summary>
        public static IEnumerable<string> SupportedFileExtensions
        {
            // The order sets priority: extensions are tried in this sequence, so a png wins over a
            // jpg of the same name.
            get
            {
                yield return "png";
                yield return "jpg";
                yield return "jpeg";
                yield return "tiff";
                yield return "ico";
                yield return "gif";
                yield return "bmp";
            }
        }

        [ConstructorArgument("name")]
        public string Name { get; set; }

        [ConstructorArgument("width")]
        public int Width { get; set; }

        [ConstructorArgument("height")]
        public int Height { get; set; }

        #region Statics
        private void LogInvalidOperation(InvalidOperationException exception)
        {
        }
        private void LogIOException(IOException exception)
        {
        }
        #endregion

        #region Helpers

        private static ImageSource GetImageSource(string path, int width, int height)
        {
            // Building the URI resource
            var uri = new Uri(path);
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

            // An assembly is loaded and listed only the first time it is probed.
            if (!ResourceNames.ContainsKey(pathName))
            {
                // Get the resource collection from resources/ that begin with resource/*, so we can later query it
                var resourceNamesInDir = System.Reflection.Assembly.Load(new System.Reflection.AssemblyName(pathName))
                    .GetResourcePaths().OfType<string>()
                    .Where(s => s.StartsWith("resources/"))
                    .ToList().AsReadOnly();
                ResourceNames.Add(pathName, resourceNamesInDir);
            }

            // Try to search for the image in the available additional resources
            if (!ResourceNames[pathName].Contains(iconPath.ToLower()))
            {
                return null;
            }

            try
            {
                // The check is case-sensitive, so an upper-case .ICO path goes straight to the
                // general loader below.
                if (iconPath.EndsWith(".ico"))
                {
                    // An ico image can contain several frames in native resolutions;
                    // use the frame that matches the requested pixel size, if there is one.
                    var decoder = BitmapDecoder.Create(uri, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
                    // Frames must match both pixel dimensions exactly; the matching frame is
                    // frozen, which makes it read-only and usable from other threads.
                    var frame = decoder.Frames.FirstOrDefault(f => f.PixelWidth == width && f.PixelHeight == height);
                    if (frame != null)
                    {
                        frame.Freeze();
                        return frame;
                    }
                }

                // Non-ico files, and ico files without a matching frame, go to the general loader;
                // an exception here or in decoding gives null, and the search continues.
                return Quaneren.Core.ImageExtensions.LoadAsImage(uri, null, null, null, true).Image;
            }
            catch (Exception)
            {
            }

            return null;

        }
        private ImageSource GetImageSourceFromFirstSearchResult(string hintPath, string themeId)
        {
            // Candidates go from most to least specific; for name Save, width 16, height 16, theme
            // D they are Save16D, Save16x16D, SaveD, then Save.
            var pathAlternatives = new[]
            {
                $@"{hintPath}{Name}{Width}{themeId}",
                $@"{hintPath}{Name}{Width}x{Height}{themeId}",
                hintPath + Name + themeId,
                hintPath + Name
            };

            // The extension is the outer loop, so all four names are tried as png before any jpg,
            // and a less specific png beats a more specific jpg.
            foreach (var fileExtension in SupportedFileExtensions)
            {
                var result = pathAlternatives
                    .Select(p => GetImageSource(p + "." + fileExtension, Width, Height))
                    .FirstOrDefault(s => s != null);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
        private ImageSource GetImageSourceFromFirstSearchResult(string themeId)
        {
            var imageSource = HintPaths.Select(p => GetImageSourceFromFirstSearchResult(p, themeId))
                .FirstOrDefault(s => s != null);
            // Only when no hint path yields an image is the default path probed, and it uses
            // DefaultThemeId instead of the requested theme id.
            if (imageSource != null)
            {
                return imageSource;
            }

            // Search the current assembly (Default hint path)
            imageSource = GetImageSourceFromFirstSearchResult(DefaultHintPath, DefaultThemeId);

            return imageSource;
        }

        private Dictionary<string, ImageSource> BuildThemeSources()
        {
            var themeSources = new Dictionary<string, ImageSource>();
            // Each non-system theme gets an entry keyed by its name, with a null value when no
            // candidate was found.
            foreach (var theme in UniformThemeManager.Themes.Where(t => !t.IsSystemTheme))
            {
                themeSources.Add(theme.Name, GetImageSourceFromFirstSearchResult(theme.Id));
            }

            return themeSources;
        }
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A hit for the same name, width and height returns without any probing.
            var bindImage = BindImageCacher.Get(Name, Width, Height, serviceProvider);
            if (bindImage != null)
            {
                return bindImage;
            }

            try
            {
                // Sources are built before Add, so an InvalidOperationException or IOException
                // from probing ends in null; other exceptions propagate.
                return BindImageCacher.Add(Name, Width, Height, BuildThemeSources(), serviceProvider);
            }
            catch (InvalidOperationException exception)
            {
                LogInvalidOperation(exception);
            }
            catch (IOException exception)
            {
                LogIOException(exception);
            }

            return null;
        }

        #region Statics

        /// <summary>
        /// Lets code obtain the same value as the markup, using the given service provider.
        /// </summary>
        public static object Get(string name, int width, int height, IServiceProvider serviceProvider)
        {
            return new BindImageExtension(name, width, height).ProvideValue(serviceProvider);
        }
        #endregion
    }
}
