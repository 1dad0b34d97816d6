/*
 * Rebuilds a UI revision project from XML: Read opens a file or stream, checks the root element,
 * then collects per-theme resource revisions and per-theme brush and color swatch presets. Each
 * resource is decoded by dispatching on its wrapper's first child element name to a builder for
 * solid, linear or radial brushes, thickness or corner radius. The low-level getters do not throw
 * for missing elements, missing attributes or unparsable numbers. Instead they log to the shared
 * error logger and return null or a caller-given default, so one bad value degrades or drops a
 * single item. Exceptions that do escape end in a message box and a null result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.ThemeEditor.Brushes;
using Quaneren.Presentation.Core.ThemeEditor.Revisions;
using Quaneren.Presentation.Core.ThemeEditor.Swatches;

namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    public static class UiRevisionProjectXmlReader
    {
        #region Low-level Serialization Functions

        /// <summary>
        /// Returns the first direct child with the given name. Otherwise it logs the missing name
        /// together with its parent's name and returns null, and the caller decides whether null
        /// drops the item or falls back to a default.
        /// </summary>
        private static System.Xml.Linq.XElement GetElement(System.Xml.Linq.XElement element, System.Xml.Linq.XName name,
            UiRevisionProjectErrorLogger errorLogger)
        {
            var result = element.Element(name);
            if (result == null)
            {
                errorLogger.Log(String.Format("Missing element \"{0}\" in element \"{1}\".", name, element.Name));
                return null;
            }
            return result;
        }

        /// <summary>
        /// Same contract as GetElement, but for attributes: when absent it logs and returns null.
        /// </summary>
        private static System.Xml.Linq.XAttribute GetAttribute(System.Xml.Linq.XElement element, System.Xml.Linq.XName name, UiRevisionProjectErrorLogger errorLogger)
        {
            var result = element.Attribute(name);
            if (result == null)
            {
                errorLogger.Log(String.Format("Missing attribute \"{0}\" in element \"{1}\".", name, element.Name));
                return null;
            }
            return result;
        }

        /// <summary>
        /// Null covers three logged cases: a missing element, empty text and whitespace-only text,
        /// so a value of "  " counts as missing.
        /// </summary>
        private static string GetString(System.Xml.Linq.XElement element, System.Xml.Linq.XName name, UiRevisionProjectErrorLogger errorLogger)
        {
            var resultElement = GetElement(element, name, errorLogger);
            if (resultElement == null)
                return null;

            if (!String.IsNullOrWhiteSpace(resultElement.Value))
                return resultElement.Value;

            errorLogger.Log("Element string value was null or empty.");
            return null;
        }

        /// <summary>
        /// A missing element, or text that fails to parse, yields defaultValue. The parse is given
        /// invariant number format info rather than the current culture.
        /// </summary>
        private static double GetDouble(System.Xml.Linq.XElement element, System.Xml.Linq.XName name,
            UiRevisionProjectErrorLogger errorLogger, double defaultValue)
        {
            var resultElement = GetElement(element, name, errorLogger);
            if (resultElement == null)
                return defaultValue;

            double result;
            if (resultElement.Value.TryParse(NumberFormatInfo.InvariantInfo, out result))
                return result;

            errorLogger.Log(String.Format("Failed parsing value. \"{0}\" on element \"{1}\". Returned default value.", name,
                element.Name));
            return defaultValue;
        }

        /// <summary>
        /// Attribute counterpart of GetDouble, with the same fallback to defaultValue and the same
        /// invariant format info.
        /// </summary>
        private static double GetDoubleFromAttribute(System.Xml.Linq.XElement element,
            System.Xml.Linq.XName attributeName, UiRevisionProjectErrorLogger errorLogger, double defaultValue)
        {
            var attribute = GetAttribute(element, attributeName, errorLogger);
            if (attribute == null)
                return defaultValue;

            double result;
            if (attribute.Value.TryParse(NumberFormatInfo.InvariantInfo, out result))
                return result;

            errorLogger.Log(String.Format("Failed parsing attribute value. \"{0}\" on element \"{1}\". Returned default value.",
                attributeName,
                element.Name));
            return defaultValue;
        }

        /// <summary>
        /// Converts the element text with the WPF ColorConverter, which accepts forms such as
        /// "#FF336699" or named colors. A result that is not a Color is logged and replaced by
        /// defaultColor. Exceptions raised by the converter are not caught here and reach the catch
        /// in Read.
        /// </summary>
        private static Color GetColor(System.Xml.Linq.XElement element, System.Xml.Linq.XName name,
            UiRevisionProjectErrorLogger errorLogger, Color defaultColor)
        {
            var resultElement = GetElement(element, name, errorLogger);
            if (resultElement == null)
                return defaultColor;

            var result = ColorConverter.ConvertFromString(resultElement.Value);
            if (result is Color)
                return (Color)result;

            errorLogger.Log(String.Format("Failed parsing color. \"{0}\" on element \"{1}\". Returned default value.", name,
                element.Name));
            return defaultColor;
        }

        /// <summary>
        /// Only the element's presence decides between defaultPoint and a parsed point. Once the
        /// element is present, each missing X or Y attribute falls back to 0 on its own. For
        /// example, an EndPoint with only X="1" gives (1, 0), not the (0, 1) default.
        /// </summary>
        private static Point GetPoint(System.Xml.Linq.XElement element, System.Xml.Linq.XName name,
            UiRevisionProjectErrorLogger errorLogger, Point defaultPoint)
        {
            var resultElement = GetElement(element, name, errorLogger);
            if (resultElement == null)
                return defaultPoint;

            var x = GetDoubleFromAttribute(resultElement, UiRevisionProjectXmlConstants.X, errorLogger, 0);
            var y = GetDoubleFromAttribute(resultElement, UiRevisionProjectXmlConstants.Y, errorLogger, 0);

            return new Point(x, y);
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here and also accepts numeric strings, so "2" parses
        /// even if no member has that value. Every other failure logs and returns defaultValue.
        /// </summary>
        private static T GetEnum<T>(System.Xml.Linq.XElement element, System.Xml.Linq.XName name,
            UiRevisionProjectErrorLogger errorLogger, T defaultValue) where T : struct
        {
            var resultElement = GetElement(element, name, errorLogger);
            if (resultElement == null)
                return defaultValue;

            T result;
            if (Enum.TryParse(resultElement.Value, out result))
                return result;

            errorLogger.Log(String.Format("Failed parsing enum value. \"{0}\" on element \"{1}\". Returned default value.", name,
                element.Name));
            return defaultValue;
        }

        #endregion

        #region GetResource Methods

        /// <summary>
        /// Signature shared by the resource builders. Each one reads the resource element itself
        /// and returns a boxed brush, Thickness or CornerRadius.
        /// </summary>
        private delegate object GetResourceMethod(System.Xml.Linq.XElement element, UiRevisionProjectErrorLogger errorLogger);

        /// <summary>
        /// Maps resource element names to builders. GetResource looks up its first child's local
        /// name here, and any name not listed is logged as unsupported.
        /// </summary>
        private static readonly Dictionary<System.Xml.Linq.XName, GetResourceMethod> GetResourceMethods =
            new Dictionary<System.Xml.Linq.XName, GetResourceMethod>
            {
                {UiRevisionProjectXmlConstants.SolidColorBrush, GetSolidColorBrush},
                {UiRevisionProjectXmlConstants.LinearGradientBrush, GetLinearGradientBrush},
                {UiRevisionProjectXmlConstants.RadialGradientBrush, GetRadialGradientBrush},
                {UiRevisionProjectXmlConstants.Thickness, GetThickness},
                {UiRevisionProjectXmlConstants.CornerRadius, GetCornerRadius},
            };

        private static object GetSolidColorBrush(System.Xml.Linq.XElement element, UiRevisionProjectErrorLogger errorLogger)
        {
            // A missing or unparsable Color falls back to Transparent rather than dropping the
            // brush.
            var color = GetColor(element, UiRevisionProjectXmlConstants.Color, errorLogger, System.Windows.Media.Colors.Transparent);
            return new SolidColorBrush(color);
        }

        /// <summary>
        /// Lazy iterator: nothing is read or logged until the sequence is enumerated. That happens
        /// when a brush builder passes it to the GradientStopCollection constructor, so stop errors
        /// are logged after that brush's point and enum errors. A missing GradientStops element
        /// yields an empty sequence, and stops keep document order.
        /// </summary>
        private static IEnumerable<GradientStop> GetGradientStops(System.Xml.Linq.XElement element,
            UiRevisionProjectErrorLogger errorLogger)
        {
            var gradientStops = GetElement(element, UiRevisionProjectXmlConstants.GradientStops, errorLogger);
            if (gradientStops == null)
                yield break;

            var gradientStopElements = gradientStops.Elements(UiRevisionProjectXmlConstants.GradientStop);

            foreach (var gradientStopElement in gradientStopElements)
            {
                // Per stop, a bad offset becomes 0 and a bad color becomes Transparent, so the
                // stop is still kept.
                var offset = GetDouble(gradientStopElement, UiRevisionProjectXmlConstants.Offset, errorLogger, 0);
                var color = GetColor(gradientStopElement, UiRevisionProjectXmlConstants.Color, errorLogger, System.Windows.Media.Colors.Transparent);
                yield return new GradientStop(color, offset);
            }
        }

        private static object GetLinearGradientBrush(System.Xml.Linq.XElement element, UiRevisionProjectErrorLogger errorLogger)
        {
            var gradientStops = GetGradientStops(element, errorLogger);
            // A missing StartPoint or EndPoint gives a vertical gradient from (0, 0) to (0, 1).
            // The enum defaults are relative-to-bounding-box mapping, pad spread and sRGB
            // interpolation.
            var startPoint = GetPoint(element, UiRevisionProjectXmlConstants.StartPoint, errorLogger, new Point(0, 0));
            var endPoint = GetPoint(element, UiRevisionProjectXmlConstants.EndPoint, errorLogger, new Point(0, 1));
            var mappingMode = GetEnum(element, UiRevisionProjectXmlConstants.MappingMode, errorLogger,
                BrushMappingMode.RelativeToBoundingBox);
            var spreadMethod = GetEnum(element, UiRevisionProjectXmlConstants.SpreadMethod, errorLogger,
                GradientSpreadMethod.Pad);
            var colorInterpolationMode = GetEnum(element, UiRevisionProjectXmlConstants.ColorInterpolationMode, errorLogger,
                ColorInterpolationMode.SRgbLinearInterpolation);

            var result = new LinearGradientBrush
            {
                GradientStops = new GradientStopCollection(gradientStops),
                StartPoint = startPoint,
                EndPoint = endPoint,
                MappingMode = mappingMode,
                SpreadMethod = spreadMethod,
                ColorInterpolationMode = colorInterpolationMode
            };
            return result;
        }

        private static object GetRadialGradientBrush(System.Xml.Linq.XElement element, UiRevisionProjectErrorLogger errorLogger)
        {
            var gradientStops = GetGradientStops(element, errorLogger);
            // Missing points default to (0.5, 0.5) and missing radii to 0.5, which with relative
            // mapping describes a circle centred in the brush's box.
            var gradientOrigin = GetPoint(element, UiRevisionProjectXmlConstants.GradientOrigin, errorLogger, new Point(0.5, 0.5));
            var center = GetPoint(element, UiRevisionProjectXmlConstants.Center, errorLogger, new Point(0.5, 0.5));
            var radiusX = GetDouble(element, UiRevisionProjectXmlConstants.RadiusX, errorLogger, 0.5);
            var radiusY = GetDouble(element, UiRevisionProjectXmlConstants.RadiusY, errorLogger, 0.5);
            var mappingMode = GetEnum(element, UiRevisionProjectXmlConstants.MappingMode, errorLogger,
                BrushMappingMode.RelativeToBoundingBox);
            var spreadMethod = GetEnum(element, UiRevisionProjectXmlConstants.SpreadMethod, errorLogger,
                GradientSpreadMethod.Pad);
            var colorInterpolationMode = GetEnum(element, UiRevisionProjectXmlConstants.ColorInterpolationMode, errorLogger,
                ColorInterpolationMode.SRgbLinearInterpolation);

            var result = new RadialGradientBrush
            {
                GradientStops = new GradientStopCollection(gradientStops),
                GradientOrigin = gradientOrigin,
                Center = center,
                RadiusX = radiusX,
                RadiusY = radiusY,
                MappingMode = mappingMode,
                SpreadMethod = spreadMethod,
                ColorInterpolationMode = colorInterpolationMode
            };
            return result;
        }

        /// <summary>
        /// Reads the four sides from attributes on the Thickness element itself. Each missing or
        /// unparsable side is 0, so only Left="4" gives (4, 0, 0, 0).
        /// </summary>
        private static object GetThickness(System.Xml.Linq.XElement element, UiRevisionProjectErrorLogger errorLogger)
        {
            var left = GetDoubleFromAttribute(element, UiRevisionProjectXmlConstants.Left, errorLogger, 0);
            var top = GetDoubleFromAttribute(element, UiRevisionProjectXmlConstants.Top, errorLogger, 0);
            var right = GetDoubleFromAttribute(element, UiRevisionProjectXmlConstants.Right, errorLogger, 0);
            var bottom = GetDoubleFromAttribute(element, UiRevisionProjectXmlConstants.Bottom, errorLogger, 0);

            return new Thickness(left, top, right, bottom);
        }

        /// <summary>
        /// The constructor order is top-left, top-right, bottom-right, bottom-left, matching the
        /// reads above; missing corners are 0.
        /// </summary>
        private static object GetCornerRadius(System.Xml.Linq.XElement element, UiRevisionProjectErrorLogger errorLogger)
        {
            var topLeft = GetDoubleFromAttribute(element, UiRevisionProjectXmlConstants.TopLeft, errorLogger, 0);
            var topRight = GetDoubleFromAttribute(element, UiRevisionProjectXmlConstants.TopRight, errorLogger, 0);
            var bottomRight = GetDoubleFromAttribute(element, UiRevisionProjectXmlConstants.BottomRight, errorLogger, 0);
            var bottomLeft = GetDoubleFromAttribute(element, UiRevisionProjectXmlConstants.BottomLeft, errorLogger, 0);

            return new CornerRadius(topLeft, topRight, bottomRight, bottomLeft);
        }

        /// <summary>
        /// Only the first child element of the wrapper (OldResource, NewResource or Preset) is
        /// decoded, and any further children are ignored. An empty wrapper or an unmapped name logs
        /// and returns null.
        /// </summary>
        private static object GetResource(System.Xml.Linq.XElement element, UiRevisionProjectErrorLogger errorLogger)
        {
            var resourceElement = element.Elements().FirstOrDefault();
            if (resourceElement == null)
            {
                errorLogger.Log(String.Format("Missing resource element in element \"{0}\"", element.Name));
                return null;
            }
            var name = resourceElement.Name.LocalName;
            // The local name string converts implicitly to a namespace-free XName, so an element
            // in an XML namespace still matches by its local name alone.
            if (GetResourceMethods.ContainsKey(name))
            {
                return GetResourceMethods[name].Invoke(resourceElement, errorLogger);
            }
            errorLogger.Log(String.Format("Resource name \"{0}\" not supported in element \"{1}\".", name, element.Name));
            return null;
        }

        #endregion

        #region GetRevision Methods

        /// <summary>
        /// Container, ResourceKey, both resource wrappers and the resources inside them are
        /// required: the first one missing logs and returns null. The container text must equal the
        /// FullName of one of containerTypes; for example "A.B" only matches a type whose FullName
        /// is exactly "A.B".
        /// </summary>
        private static ResourceRevision GetRevision(System.Xml.Linq.XElement element,
            ReadOnlyCollection<Type> containerTypes, UiRevisionProjectErrorLogger errorLogger)
        {
            var containerTypeName = GetString(element, UiRevisionProjectXmlConstants.Container, errorLogger);
            if (containerTypeName == null)
                return null;
            var containingType = containerTypes.FirstOrDefault(t => t.FullName == containerTypeName);
            if (containingType == null)
            {
                errorLogger.Log("Container type no longer supported.");
                return null;
            }

            var resourceKey = GetString(element, UiRevisionProjectXmlConstants.ResourceKey, errorLogger);
            if (resourceKey == null)
                return null;

            // The friendly name is optional: when it is missing or blank, the problem is logged
            // but null is passed on to the revision.
            var resourceKeyFriendlyName = GetString(element, UiRevisionProjectXmlConstants.ResourceKeyFriendlyName, errorLogger);

            var oldResourceElement = GetElement(element, UiRevisionProjectXmlConstants.OldResource, errorLogger);
            if (oldResourceElement == null)
                return null;
            var oldResource = GetResource(oldResourceElement, errorLogger);
            if (oldResource == null)
                return null;

            var newResourceElement = GetElement(element, UiRevisionProjectXmlConstants.NewResource, errorLogger);
            if (newResourceElement == null)
                return null;
            var newResource = GetResource(newResourceElement, errorLogger);
            if (newResource == null)
                return null;

            // Any required part missing returns null, and the caller leaves that revision out of
            // the collection it builds.
            return new ResourceRevision(containingType, resourceKey, resourceKeyFriendlyName, oldResource, newResource);
        }

        /// <summary>
        /// Builds one dictionary entry per Revisions element. Its Theme attribute must equal the
        /// Name of a theme in themes, otherwise the group is logged and skipped. Revisions rejected
        /// by GetRevision are filtered out, so a theme can end up with an empty collection.
        /// </summary>
        private static ResourceRevisionDictionary GetResourceRevisions(System.Xml.Linq.XElement element, ObservableCollection<UniformTheme> themes, ReadOnlyCollection<Type> containerTypes, UiRevisionProjectErrorLogger errorLogger)
        {
            var result = new ResourceRevisionDictionary();
            var revisionsElements = element.Elements(UiRevisionProjectXmlConstants.Revisions);

            foreach (var revisionsElement in revisionsElements)
            {
                var themeAttribute = GetAttribute(revisionsElement, UiRevisionProjectXmlConstants.Theme, errorLogger);
                if (themeAttribute == null)
                    continue;

                // Theme names are compared with ordinal string equality, so case and spacing must
                // match exactly.
                var theme = themes.FirstOrDefault(t => t.Name == themeAttribute.Value);
                if (theme == null)
                {
                    errorLogger.Log(String.Format("Could not find theme \"{0}\" in themes.", themeAttribute.Value));
                    continue;
                }
                var resourceRevisions = new ResourceRevisionCollection(revisionsElement.Elements(UiRevisionProjectXmlConstants.Revision).Select(
                    e => GetRevision(e, containerTypes, errorLogger)).Where(r => r != null));
                result.Add(theme, resourceRevisions);
            }
            return result;
        }

        #endregion

        #region GetPreset Methods

        /// <summary>
        /// Lazy iterator over Preset children. A preset whose resource is missing, unsupported or
        /// not a Brush (such as a Thickness) is logged and skipped.
        /// </summary>
        private static IEnumerable<BrushPreset> GetBrushPresets(System.Xml.Linq.XElement element, UiRevisionProjectErrorLogger errorLogger)
        {
            var presetElements = element.Elements(UiRevisionProjectXmlConstants.Preset);
            foreach (var presetElement in presetElements)
            {
                var nameAttribute = GetAttribute(presetElement, UiRevisionProjectXmlConstants.Name, errorLogger);
                var resource = GetResource(presetElement, errorLogger) as Brush;
                if (resource == null)
                {
                    errorLogger.Log("Invalid brush preset resource type or is missing.");
                    continue;
                }
                yield return new BrushPreset(nameAttribute.Value, resource);
            }
        }
        private static IEnumerable<ColorSwatchPreset> GetColorSwatchPresets(System.Xml.Linq.XElement element, UiRevisionProjectErrorLogger errorLogger)
        {
            var presetElements = element.Elements(UiRevisionProjectXmlConstants.Preset);
            foreach (var presetElement in presetElements)
            {
                var nameAttribute = GetAttribute(presetElement, UiRevisionProjectXmlConstants.Name, errorLogger);
                // The preset color is the Preset element's own text rather than a child element,
                // converted with ColorConverter; a null result skips the preset.
                var resource = ColorConverter.ConvertFromString(presetElement.Value);
                if (resource == null)
                {
                    errorLogger.Log("Invalid color swatch preset color or is missing.");
                    continue;
                }
                yield return new ColorSwatchPreset(nameAttribute.Value, (Color)resource);
            }
        }
        /// <summary>
        /// themes must hold at least one theme, since themes[0] is read before anything else. A
        /// missing Presets section returns that fresh Presets as it is. Brushes and ColorSwatches
        /// are each optional and independent, and each adds its presets only to the one theme named
        /// by its own Theme attribute.
        /// </summary>
        private static Presets GetPresets(System.Xml.Linq.XElement element, ObservableCollection<UniformTheme> themes, UiRevisionProjectErrorLogger errorLogger)
        {
            var result = new Presets(themes, themes[0]);
            var presetsElement = GetElement(element, UiRevisionProjectXmlConstants.Presets, errorLogger);
            if (presetsElement == null)
                return result;

            var brushPresetsElement = GetElement(presetsElement, UiRevisionProjectXmlConstants.Brushes, errorLogger);
            if (brushPresetsElement != null)
            {
                var themeAttribute = GetAttribute(brushPresetsElement, UiRevisionProjectXmlConstants.Theme, errorLogger);
                if (themeAttribute != null)
                {
                    var theme = themes.FirstOrDefault(t => t.Name == themeAttribute.Value);
                    if (theme == null)
                    {
                        errorLogger.Log(String.Format("Could not find theme \"{0}\" in themes.", themeAttribute.Value));
                    }
                    else
                    {
                        // Presets are added in document order as the iterator yields them, so
                        // their errors are logged as the loop advances.
                        foreach (var brushPreset in GetBrushPresets(brushPresetsElement, errorLogger))
                        {
                            result.Brushes[theme].Add(brushPreset);
                        }
                    }
                }
            }

            var colorSwatchPresetsElement = GetElement(presetsElement, UiRevisionProjectXmlConstants.ColorSwatches, errorLogger);
            if (colorSwatchPresetsElement != null)
            {
                var themeAttribute = GetAttribute(colorSwatchPresetsElement, UiRevisionProjectXmlConstants.Theme, errorLogger);
                if (themeAttribute != null)
                {
                    var theme = themes.FirstOrDefault(t => t.Name == themeAttribute.Value);
                    if (theme == null)
                    {
                        errorLogger.Log(String.Format("Could not find theme \"{0}\" in themes.", themeAttribute.Value));
                    }
                    else
                    {
                        foreach (var colorSwatchPreset in GetColorSwatchPresets(colorSwatchPresetsElement, errorLogger))
                        {
                            result.ColorSwatches[theme].Add(colorSwatchPreset);
                        }
                    }
                }
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Opens the file through FileUtilities and delegates to the stream overload. That overload
        /// catches its own errors, so this catch mainly sees failures while opening or closing the
        /// file. The message is shown in an error box and null is returned.
        /// </summary>
        public static UiRevisionProject Read(string fileName, ObservableCollection<UniformTheme> themes, ReadOnlyCollection<Type> containerTypes, UiRevisionProjectErrorLogger errorLogger)
        {
            try
            {
                using (var openStreamResult = FileUtilities.CallabexOpenStream(fileName, FileMode.Open,
                    FileAccess.Read, FileShare.None, 3, 100, true))
                {
                    return Read(openStreamResult.Stream, themes, containerTypes, errorLogger);
                }
            }
            catch (Exception e)
            {
                UniformMessageBox.ShowError(e.Message, MessageBoxButton.OK, null);
            }
            return null;
        }

        /// <summary>
        /// Loads the whole document, then requires the root element to be UiRevisionProject; a
        /// wrong root is thrown and handled like a load failure. Revisions are read before presets,
        /// and both log into the same errorLogger. Most data problems are logged rather than
        /// thrown, so a non-null result can still carry logged errors.
        /// </summary>
        public static UiRevisionProject Read(Stream stream, ObservableCollection<UniformTheme> themes,
            ReadOnlyCollection<Type> containerTypes, UiRevisionProjectErrorLogger errorLogger)
        {
            try
            {
                var document = System.Xml.Linq.XDocument.Load(stream);
                if (document.Root == null || document.Root.Name != UiRevisionProjectXmlConstants.UiRevisionProject)
                    throw new InvalidOperationException("The XML document is not a UI Revision Project.");
                var resourceRevisions = GetResourceRevisions(document.Root, themes, containerTypes,
                    errorLogger);
                var presets = GetPresets(document.Root, themes, errorLogger);
                return new UiRevisionProject(resourceRevisions, presets, null);
            }
            catch (Exception e)
            {
                // Exceptions end here, including XML syntax errors, the root check, converter
                // errors and themes[0] on an empty theme list. Each one shows its message and
                // leads to a null result.
                UniformMessageBox.ShowError(e.Message, MessageBoxButton.OK, null);
            }
            return null;
        }

    }
}
