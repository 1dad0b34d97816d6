/*
 * Turns a UI revision project into an XML document and saves it to a file or a stream. Each public
 * Write builds a root element holding one element per theme of resource revisions, then a presets
 * element with per-theme brush presets and colour swatch presets. Every resource value passes
 * through GetResourceElement, which looks up a writer by the value's exact runtime type. Building
 * the XDocument enumerates all the lazy Select queries at once, so any unsupported resource throws
 * before Save is reached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using Quaneren.Presentation.Core.ThemeEditor.Brushes;
using Quaneren.Presentation.Core.ThemeEditor.Revisions;
using Quaneren.Presentation.Core.ThemeEditor.Swatches;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    /// <summary>
    /// Writes a UI revision project, with its resource revisions and presets, as XML.
    /// </summary>
    public static class UiRevisionProjectXmlWriter
    {
        #region Methods

        /// <summary>
        /// Only reached through GetResourceElement, so the cast cannot fail. The colour goes in as
        /// text through Color.ToString, which gives the "#AARRGGBB" form; opaque red becomes
        /// "#FFFF0000".
        /// </summary>
        private static XElement GetSolidColorBrushElement( object resource ) {
            SolidColorBrush brush = (SolidColorBrush)resource;

            return new XElement(
                UiRevisionProjectXmlConstants.SolidColorBrush,
                new XElement(
                    UiRevisionProjectXmlConstants.Color,
                    brush.Color
                )
            );
        }

        /// <summary>
        /// Writes one element per stop, in collection order, holding its offset and colour. The
        /// offset is a double, so LINQ to XML writes it culture-invariantly: 0.5 stays "0.5" even
        /// where the locale uses a decimal comma.
        /// </summary>
        private static IEnumerable<XElement> GetGradientStopElements( IEnumerable<GradientStop> stops ) {
            return stops.Select(
                s => new XElement(
                    UiRevisionProjectXmlConstants.GradientStop,
                    new XElement(
                        UiRevisionProjectXmlConstants.Offset,
                        s.Offset
                    ),
                    new XElement(
                        UiRevisionProjectXmlConstants.Color,
                        s.Color
                    )
                )
            );
        }

        /// <summary>
        /// Keeps the stops, both end points as X/Y attributes, and the three enum settings. The
        /// enums are written by name, e.g. MappingMode.RelativeToBoundingBox as
        /// "RelativeToBoundingBox".
        /// </summary>
        private static XElement GetLinearGradientBrushElement( object resource ) {
            LinearGradientBrush brush = (LinearGradientBrush)resource;

            return new XElement(
                UiRevisionProjectXmlConstants.LinearGradientBrush,
                new XElement(
                    UiRevisionProjectXmlConstants.GradientStops,
                    GetGradientStopElements( brush.GradientStops )
                ),
                new XElement(
                    UiRevisionProjectXmlConstants.StartPoint,
                    new XAttribute( UiRevisionProjectXmlConstants.X, brush.StartPoint.X ),
                    new XAttribute( UiRevisionProjectXmlConstants.Y, brush.StartPoint.Y )
                ),
                new XElement(
                    UiRevisionProjectXmlConstants.EndPoint,
                    new XAttribute( UiRevisionProjectXmlConstants.X, brush.EndPoint.X ),
                    new XAttribute( UiRevisionProjectXmlConstants.Y, brush.EndPoint.Y )
                ),
                new XElement( UiRevisionProjectXmlConstants.MappingMode, brush.MappingMode ),
                new XElement( UiRevisionProjectXmlConstants.SpreadMethod, brush.SpreadMethod ),
                new XElement( UiRevisionProjectXmlConstants.ColorInterpolationMode,
                              brush.ColorInterpolationMode )
            );
        }

        /// <summary>
        /// Same layout as the linear writer, except that the radial brush's origin, centre and two
        /// radii replace the start and end points.
        /// </summary>
        private static XElement GetRadialGradientBrushElement( object resource ) {
            RadialGradientBrush brush = (RadialGradientBrush)resource;

            return new XElement(
                UiRevisionProjectXmlConstants.RadialGradientBrush,
                new XElement(
                    UiRevisionProjectXmlConstants.GradientStops,
                    GetGradientStopElements( brush.GradientStops )
                ),
                new XElement(
                    UiRevisionProjectXmlConstants.GradientOrigin,
                    new XAttribute( UiRevisionProjectXmlConstants.X, brush.GradientOrigin.X ),
                    new XAttribute( UiRevisionProjectXmlConstants.Y, brush.GradientOrigin.Y )
                ),
                new XElement(
                    UiRevisionProjectXmlConstants.Center,
                    new XAttribute( UiRevisionProjectXmlConstants.X, brush.Center.X ),
                    new XAttribute( UiRevisionProjectXmlConstants.Y, brush.Center.Y )
                ),
                new XElement( UiRevisionProjectXmlConstants.RadiusX, brush.RadiusX ),
                new XElement( UiRevisionProjectXmlConstants.RadiusY, brush.RadiusY ),
                new XElement( UiRevisionProjectXmlConstants.MappingMode, brush.MappingMode ),
                new XElement( UiRevisionProjectXmlConstants.SpreadMethod, brush.SpreadMethod ),
                new XElement( UiRevisionProjectXmlConstants.ColorInterpolationMode,
                              brush.ColorInterpolationMode )
            );
        }

        /// <summary>
        /// Unlike the brushes, a thickness is a single element with four attributes and no child
        /// elements. Thickness(1, 2, 3, 4) gives Left 1, Top 2, Right 3 and Bottom 4.
        /// </summary>
        private static XElement GetThicknessElement( object resource ) {
            Thickness thickness = (Thickness)resource;

            return new XElement(
                UiRevisionProjectXmlConstants.Thickness,
                new XAttribute( UiRevisionProjectXmlConstants.Left, thickness.Left ),
                new XAttribute( UiRevisionProjectXmlConstants.Top, thickness.Top ),
                new XAttribute( UiRevisionProjectXmlConstants.Right, thickness.Right ),
                new XAttribute( UiRevisionProjectXmlConstants.Bottom, thickness.Bottom )
            );
        }

        /// <summary>
        /// The four corners are written as attributes, clockwise from the top left, on one element.
        /// </summary>
        private static XElement GetCornerRadiusElement( object resource ) {
            CornerRadius radius = (CornerRadius)resource;

            return new XElement(
                UiRevisionProjectXmlConstants.CornerRadius,
                new XAttribute(
                    UiRevisionProjectXmlConstants.TopLeft,
                    radius.TopLeft
                ),
                new XAttribute(
                    UiRevisionProjectXmlConstants.TopRight,
                    radius.TopRight
                ),
                new XAttribute(
                    UiRevisionProjectXmlConstants.BottomRight,
                    radius.BottomRight
                ),
                new XAttribute(
                    UiRevisionProjectXmlConstants.BottomLeft,
                    radius.BottomLeft
                )
            );
        }

        /// <summary>
        /// Common signature for the per-type writers, so each can be stored in the lookup table
        /// below.
        /// </summary>
        private delegate XElement GetResourceElementMethod( object resource );

        /// <summary>
        /// The dispatch table. Supporting a new resource type means writing its method and adding
        /// an entry here. Thickness and CornerRadius are structs, so they arrive boxed, and GetType
        /// still returns the struct type.
        /// </summary>
        private static readonly Dictionary<Type, GetResourceElementMethod>
            GetResourceElementMethods =
                new Dictionary<Type, GetResourceElementMethod> {
                    { typeof(SolidColorBrush), GetSolidColorBrushElement },
                    { typeof(LinearGradientBrush), GetLinearGradientBrushElement },
                    { typeof(RadialGradientBrush), GetRadialGradientBrushElement },
                    { typeof(Thickness), GetThicknessElement },
                    { typeof(CornerRadius), GetCornerRadiusElement }
                };

        /// <summary>
        /// Lookup is by exact type, not by assignability, so a type that is not a key is rejected
        /// even if it derives from a supported type. A null resource fails earlier, at GetType,
        /// with NullReferenceException.
        /// </summary>
        private static XElement GetResourceElement( object resource ) {
            Type type = resource.GetType();
            if ( !GetResourceElementMethods.ContainsKey( type ) ) {
                throw new NotSupportedException( "Resource type not supported." );
            }

            return GetResourceElementMethods[ type ]( resource );
        }

        /// <summary>
        /// Both the old and the new resource go through GetResourceElement, so a revision can only
        /// be written when both values are of supported types. The container type is kept by its
        /// namespace-qualified FullName, not as an assembly-qualified name.
        /// </summary>
        private static XElement GetRevisionElement( ResourceRevision revision ) {
            return new XElement(
                UiRevisionProjectXmlConstants.Revision,
                new XElement(
                    UiRevisionProjectXmlConstants.Container,
                    revision.ContainerType.FullName
                ),
                new XElement(
                    UiRevisionProjectXmlConstants.ResourceKey,
                    revision.ResourceKey
                ),
                new XElement(
                    UiRevisionProjectXmlConstants.ResourceKeyFriendlyName,
                    revision.ResourceKeyFriendlyName
                ),
                new XElement(
                    UiRevisionProjectXmlConstants.OldResource,
                    GetResourceElement( revision.OldResource )
                ),
                new XElement(
                    UiRevisionProjectXmlConstants.NewResource,
                    GetResourceElement( revision.NewResource )
                )
            );
        }

        /// <summary>
        /// Emits one Revisions element per theme, tagged with the theme's Name. Themes appear in
        /// dictionary enumeration order, and each holds its revisions in their own order.
        /// </summary>
        private static IEnumerable<XElement> GetRevisionElements(
            ResourceRevisionDictionary dictionary
        ) {
            return from pair in dictionary
                   let theme = pair.Key
                   let revisions = pair.Value
                   select new XElement(
                       UiRevisionProjectXmlConstants.Revisions,
                       new XAttribute(
                           UiRevisionProjectXmlConstants.Theme,
                           theme.Name
                       ),
                       revisions.Select( GetRevisionElement )
                   );
        }

        /// <summary>
        /// Each brush preset nests its brush as a child resource element under a Preset element
        /// that carries the preset name.
        /// </summary>
        private static IEnumerable<XElement> GetBrushPresetElements(
            BrushPresetCollection presets
        ) {
            return presets.Select(
                p => new XElement(
                    UiRevisionProjectXmlConstants.Preset,
                    new XAttribute(
                        UiRevisionProjectXmlConstants.Name,
                        p.Name
                    ),
                    GetResourceElement(
                        p.Brush
                    )
                )
            );
        }

        /// <summary>
        /// Groups brush presets by theme, one Brushes element per dictionary entry, keyed by the
        /// theme's Name.
        /// </summary>
        private static IEnumerable<XElement> GetBrushesPresetElements(
            BrushPresetDictionary dictionary
        ) {
            return dictionary.Select(
                i => new XElement(
                    UiRevisionProjectXmlConstants.Brushes,
                    new XAttribute(
                        UiRevisionProjectXmlConstants.Theme,
                        i.Key.Name
                    ),
                    GetBrushPresetElements( i.Value )
                )
            );
        }

        /// <summary>
        /// Unlike brush presets, a swatch's colour is the Preset element's own text content, in the
        /// same "#AARRGGBB" form, with no child element.
        /// </summary>
        private static IEnumerable<XElement> GetColorSwatchPresetElements(
            ColorSwatchPresetCollection presets
        ) {
            return presets.Select(
                p => new XElement(
                    UiRevisionProjectXmlConstants.Preset,
                    new XAttribute(
                        UiRevisionProjectXmlConstants.Name,
                        p.Name
                    ),
                    p.Color
                )
            );
        }

        /// <summary>
        /// Groups colour swatch presets by theme in the same way the brush presets are grouped.
        /// </summary>
        private static IEnumerable<XElement> GetColorSwatchesPresetElements(
            ColorSwatchPresetDictionary dictionary
        ) {
            return dictionary.Select(
                i => new XElement(
                    UiRevisionProjectXmlConstants.ColorSwatches,
                    new XAttribute(
                        UiRevisionProjectXmlConstants.Theme,
                        i.Key.Name
                    ),
                    GetColorSwatchPresetElements( i.Value )
                )
            );
        }

        /// <summary>
        /// Brush presets are always written before colour swatches inside the single presets
        /// element.
        /// </summary>
        private static XElement GetPresetsElement( Presets presets ) {
            return new XElement(
                UiRevisionProjectXmlConstants.Presets,
                GetBrushesPresetElements( presets.Brushes ),
                GetColorSwatchesPresetElements( presets.ColorSwatches )
            );
        }

        /// <summary>
        /// Writes the specified <paramref name="project"/> to file with the specified
        /// <paramref name="fileName"/>.
        /// </summary>
        /// <param name="fileName">Name of the file to write the project to.</param>
        /// <param name="project">The project that is written to file.</param>
        public static void Write( string fileName, UiRevisionProject project ) {
            // Revisions come before presets under the root. Building the XDocument runs the lazy
            // queries, so a NotSupportedException from an unsupported resource leaves the target
            // file untouched.
            XDocument document = new XDocument(
                new XElement(
                    UiRevisionProjectXmlConstants.UiRevisionProject,
                    GetRevisionElements( project.ResourceRevisions ),
                    GetPresetsElement( project.Presets )
                )
            );

            // Creates the file, or overwrites it if it already exists.
            document.Save( fileName );
        }

        /// <summary>
        /// Writes the specified <paramref name="project"/> to the specified
        /// <paramref name="stream"/>.
        /// </summary>
        /// <param name="stream">The stream to write the project to.</param>
        /// <param name="project">The project that is written to the stream.</param>
        public static void Write( Stream stream, UiRevisionProject project ) {
            // Builds the same tree as the file overload; a change to the layout has to be made in
            // both methods.
            XDocument document = new XDocument(
                new XElement(
                    UiRevisionProjectXmlConstants.UiRevisionProject,
                    GetRevisionElements( project.ResourceRevisions ),
                    GetPresetsElement( project.Presets )
                )
            );

            // XDocument.Save does not close the stream, so the caller still owns it and must
            // dispose it.
            document.Save( stream );
        }

        #endregion
    }
}
