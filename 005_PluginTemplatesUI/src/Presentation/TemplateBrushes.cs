/*
 * Builds the brush sets a template editor draws with and bundles them in one object. Build is the
 * only entry point. It reads themed brushes from the canvas's resources on the canvas dispatcher
 * thread, falling back to fixed default colors, and registers each brush with the canvas through
 * AddBrush. The returned values are kept in BrushMaps keyed by brush role, tool, material or
 * color. Disabled variants reuse the same source colors with a lowered alpha. The tool and custom
 * maps come from the given TemplateDefinition, so a new instance is needed when its tools or
 * pattern fill colors change.
 */
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Plugin.Templates.UI.TemplateEditing;
using System.Collections.Generic;
using System.Windows.Media;
using Quaneren.Core;
using Plugin.Templates.UI.Themes;

namespace Plugin.Templates.UI.Presentation
{
    /// <summary>
    /// Holds seven BrushMaps behind get-only properties, and nothing in this type changes them
    /// after Build returns.
    /// </summary>
    public class TemplateBrushes
    {
        /// <summary>
        /// Private, so instances come only from Build. The parameter order here differs from the
        /// property declaration order, so match by name when adding or moving a map.
        /// </summary>
        private TemplateBrushes( BrushMap< Editor.TemplateBrush > common,
                                 BrushMap< Editor.TemplateBrush > controls,
                                 BrushMap< Editor.TemplateBrush > disabledControls,
                                 BrushMap< Tool > tools,
                                 BrushMap< Tool > disabledTools,
                                 BrushMap< MaterialTemplate > materials,
                                 BrushMap< HSLColor > custom )
        {
            Common = common;
            Controls = controls;
            DisabledControls = disabledControls;
            Tools = tools;
            DisabledTools = disabledTools;
            Materials = materials;
            Custom = custom;
        }

        /// <summary>
        /// Returns the resource found under key when it is a Brush. A missing key and a resource of
        /// another type both yield defaultBrush, so a theme that lacks a key still renders with the
        /// fixed color.
        /// </summary>
        private static Brush GetResourceBrush( Canvas canvas, object key, Brush defaultBrush )
        {
            return( canvas.TryFindResource( key ) as Brush ) ?? defaultBrush;
        }

        /// <summary>
        /// Maps each of the twelve common roles to its themed brush or its fallback. Every key that
        /// AddCommonBrushes reads, apart from Transparent, must appear here, because the indexer
        /// there throws on a missing key.
        /// </summary>
        private static Dictionary< Editor.TemplateBrush, Brush > GetCommonBrushesFromResources( Canvas canvas )
        {
            return new Dictionary<Editor.TemplateBrush, Brush>
            {
                {Editor.TemplateBrush.Background, GetResourceBrush( canvas, Quaneren.Presentation.Core.Themes.AssetResourceKeys.ProjectBrushBackground, Brushes.White)},
                {Editor.TemplateBrush.Centermark, GetResourceBrush( canvas, Quaneren.Presentation.Core.Themes.AssetResourceKeys.ProjectBrushCentermark, Brushes.Black)},
                {Editor.TemplateBrush.BoxPerimeter, GetResourceBrush( canvas, Quaneren.Presentation.Core.Themes.AssetResourceKeys.ProjectBrushBoxPerimeter, Brushes.Purple)},
                {Editor.TemplateBrush.SpatialGridLine, GetResourceBrush( canvas, Quaneren.Presentation.Core.Themes.AssetResourceKeys.ProjectBrushSpatialGridLine, Brushes.LightGray)},
                {Editor.TemplateBrush.TemplatePointFree, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushTemplatePointFree, Brushes.LimeGreen)},
                {Editor.TemplateBrush.TemplatePointPartial, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushTemplatePointPartial, Brushes.DarkGoldenrod )},
                {Editor.TemplateBrush.TemplatePointSpecified, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushTemplatePointSpecified, Brushes.Red )},
                {Editor.TemplateBrush.TemplatePointPartialDisabled, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushTemplatePointPartialDisabled, Brushes.Transparent)},
                {Editor.TemplateBrush.TemplatePointSpecifiedDisabled, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushTemplatePointSpecifiedDisabled, Brushes.Transparent)},
                {Editor.TemplateBrush.TemplatePointFreeDisabled, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushTemplatePointFreeDisabled, Brushes.Transparent)},
                {Editor.TemplateBrush.Original, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushOriginal, Brushes.DarkGray)},
                {Editor.TemplateBrush.MeasureLineStroke, GetResourceBrush( canvas, AssetResourceKeys.MeasureLineStrokeBrush, Brushes.DarkOrange )},
            };

        }

        /// <summary>
        /// Maps each of the nine control roles to its themed brush or its fallback.
        /// DirectionalConstraint and AngleConstraint read the same resource key with the same
        /// default, so both roles always get the same color. AddDisabledControlBrushes also reads
        /// this dictionary.
        /// </summary>
        private static Dictionary< Editor.TemplateBrush, Brush > GetControlBrushesFromResources( Canvas canvas )
        {
            return new Dictionary<Editor.TemplateBrush, Brush>
            {
                {Editor.TemplateBrush.Extender, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushExtender, Brushes.DarkCyan)},
                {Editor.TemplateBrush.DistanceExtender, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushDistanceExtender, Brushes.DodgerBlue)},
                {Editor.TemplateBrush.UndeterminedDirectionExtender, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushUndeterminedDirectionExtender, Brushes.PaleVioletRed)},
                {Editor.TemplateBrush.Adjuster, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushAdjuster, Brushes.DarkOrange)},
                {Editor.TemplateBrush.Enhancer, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushEnhancer, Brushes.DarkRed)},
                {Editor.TemplateBrush.Modifier, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushModifier, Brushes.DarkMagenta)},
                {Editor.TemplateBrush.DirectionalConstraint, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushConstraint, Brushes.DarkSlateBlue)},
                {Editor.TemplateBrush.AngleConstraint, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushConstraint, Brushes.DarkSlateBlue)},
                {Editor.TemplateBrush.Expander, GetResourceBrush( canvas, AssetResourceKeys.TemplateBrushExpander, Brushes.Gray)},
             };
        }

        /// <summary>
        /// Transparent comes straight from Colors.Transparent and cannot be themed, while the other
        /// twelve entries copy the dictionary one to one. Dispatcher.Invoke blocks until the
        /// resource lookup finishes, but the AddBrush calls run on whatever thread called Build.
        /// </summary>
        private static BrushMap< Editor.TemplateBrush > AddCommonBrushes( Canvas canvas )
        {
            // Get brushes from application resources on the dispatcher thread...
            var brushes = canvas.Dispatcher.Invoke( () => GetCommonBrushesFromResources( canvas ) );

            // ...and cache quick references.
            return new BrushMap< Editor.TemplateBrush >
            {
                { Editor.TemplateBrush.Transparent, canvas.AddBrush( Colors.Transparent) },
                { Editor.TemplateBrush.Background, canvas.AddBrush( brushes[ Editor.TemplateBrush.Background ]) },
                { Editor.TemplateBrush.Centermark, canvas.AddBrush( brushes[ Editor.TemplateBrush.Centermark ]) },
                { Editor.TemplateBrush.BoxPerimeter, canvas.AddBrush( brushes[ Editor.TemplateBrush.BoxPerimeter ]) },
                { Editor.TemplateBrush.SpatialGridLine, canvas.AddBrush( brushes[ Editor.TemplateBrush.SpatialGridLine ]) },
                { Editor.TemplateBrush.TemplatePointFree, canvas.AddBrush( brushes[ Editor.TemplateBrush.TemplatePointFree ]) },
                { Editor.TemplateBrush.TemplatePointPartial, canvas.AddBrush( brushes[ Editor.TemplateBrush.TemplatePointPartial ]) },
                { Editor.TemplateBrush.TemplatePointSpecified, canvas.AddBrush( brushes[ Editor.TemplateBrush.TemplatePointSpecified ]) },
                { Editor.TemplateBrush.TemplatePointPartialDisabled, canvas.AddBrush( brushes[ Editor.TemplateBrush.TemplatePointPartialDisabled ]) },
                { Editor.TemplateBrush.TemplatePointSpecifiedDisabled, canvas.AddBrush( brushes[ Editor.TemplateBrush.TemplatePointSpecifiedDisabled ]) },
                { Editor.TemplateBrush.TemplatePointFreeDisabled, canvas.AddBrush( brushes[ Editor.TemplateBrush.TemplatePointFreeDisabled ]) },
                { Editor.TemplateBrush.Original, canvas.AddBrush( brushes[ Editor.TemplateBrush.Original ]) },
                { Editor.TemplateBrush.MeasureLineStroke, canvas.AddBrush( brushes[ Editor.TemplateBrush.MeasureLineStroke ]) },
            };
        }

        /// <summary>
        /// Registers one canvas brush for each of the nine control roles, matching
        /// GetControlBrushesFromResources key for key. A role added there but not here is left out
        /// of Controls.
        /// </summary>
        private static BrushMap< Editor.TemplateBrush > AddControlBrushes( Canvas canvas )
        {
            // Get brushes from application resources on the dispatcher thread...
            var brushes = canvas.Dispatcher.Invoke( () => GetControlBrushesFromResources( canvas ) );

            // ...and cache quick references.
            return new BrushMap< Editor.TemplateBrush >
            {
                { Editor.TemplateBrush.Extender, canvas.AddBrush( brushes[ Editor.TemplateBrush.Extender ]) },
                { Editor.TemplateBrush.DistanceExtender, canvas.AddBrush( brushes[ Editor.TemplateBrush.DistanceExtender ]) },
                { Editor.TemplateBrush.UndeterminedDirectionExtender, canvas.AddBrush( brushes[ Editor.TemplateBrush.UndeterminedDirectionExtender ]) },
                { Editor.TemplateBrush.Adjuster, canvas.AddBrush( brushes[ Editor.TemplateBrush.Adjuster ]) },
                { Editor.TemplateBrush.Enhancer, canvas.AddBrush( brushes[ Editor.TemplateBrush.Enhancer ]) },
                { Editor.TemplateBrush.Modifier, canvas.AddBrush( brushes[ Editor.TemplateBrush.Modifier ]) },
                { Editor.TemplateBrush.DirectionalConstraint, canvas.AddBrush( brushes[ Editor.TemplateBrush.DirectionalConstraint ]) },
                { Editor.TemplateBrush.AngleConstraint, canvas.AddBrush( brushes[ Editor.TemplateBrush.AngleConstraint ]) },
                { Editor.TemplateBrush.Expander, canvas.AddBrush( brushes[ Editor.TemplateBrush.Expander ]) }
            };
        }

        private static BrushMap< Editor.TemplateBrush > AddDisabledControlBrushes( Canvas canvas )
        {
            // Reads the control brushes afresh instead of reusing the ones AddControlBrushes
            // fetched, so neither method depends on the other having run first.
            var brushes = canvas.Dispatcher.Invoke(() => GetControlBrushesFromResources(canvas));
            var brushMap = new BrushMap<Editor.TemplateBrush>();

            // Each item is a role and brush pair, and only the role and the brush's color are
            // used.
            foreach (var key in brushes)
            {
                // Only solid brushes have a single color to fade. A themed resource of any other
                // brush type leaves that role out of DisabledControls, so lookups there cannot
                // assume that every control role exists.
                var brush = key.Value.Clone() as SolidColorBrush;

                if (brush != null)
                {
                    // Keeps the RGB channels and sets alpha to 80 of 255, about 31% opacity,
                    // whatever the source alpha was. For example, DarkCyan (0,139,139) becomes
                    // ARGB (80,0,139,139).
                    var c = Color.FromArgb(80, brush.Color.R, brush.Color.G, brush.Color.B);
                    // This brush is registered from a Color value, not from a Brush object as in
                    // Controls.
                    brushMap.Add(key.Key, canvas.AddBrush(c));
                }
            }

            return brushMap;
        }

        private static BrushMap< Tool > AddToolBrushes( Canvas canvas, TemplateDefinition definition )
        {
            // Adds one entry per tool in the definition's collection, using the tool's own color
            // instead of a theme resource.
            return definition.ToolCollection.ToBrushMap( t => canvas.AddBrush( t.Color.Color ) );
        }

        private static BrushMap< Tool > AddDisabledToolBrushes( Canvas canvas, TemplateDefinition definition )
        {
            return definition.ToolCollection.ToBrushMap( t =>
            {
                var c = t.Color.Color;
                // Disabled tools keep their RGB at alpha 128, about 50% opacity. A tool colored
                // (255,0,0) is drawn as ARGB (128,255,0,0).
                return canvas.AddBrush( Color.FromArgb( 128, c.R, c.G, c.B ) );
            } );
        }

        /// <summary>
        /// Collects the quota and copy fill colors of every template pattern and registers each
        /// distinct color once.
        /// </summary>
        private static BrushMap< HSLColor > AddCustomBrushes( Canvas canvas, TemplateDefinition definition )
        {
            var brushMap = new BrushMap< HSLColor >();

            foreach ( var pattern in definition.Template.TemplatePatterns )
            {
                // Two patterns can share a fill color, and so can one pattern's quota and copy
                // fills. The ContainsKey checks keep a single entry per color value, so two
                // patterns with the same quota color get one brush between them.
                if ( !brushMap.ContainsKey( pattern.QuotaFillColor ) )
                    brushMap.Add( pattern.QuotaFillColor, canvas.AddBrush( pattern.QuotaFillColor.Color ) );

                // This check also covers a copy color that equals the quota color added just above
                // for the same pattern.
                if ( !brushMap.ContainsKey( pattern.CopyFillColor ) )
                    brushMap.Add( pattern.CopyFillColor, canvas.AddBrush( pattern.CopyFillColor.Color ) );
            }

            return brushMap;
        }

        /// <summary>
        /// Builds every map in one pass. The canvas supplies the dispatcher and resources for the
        /// themed lookups, and definition supplies the tools and template patterns. Materials
        /// starts empty, so no material brush is registered here.
        /// </summary>
        public static TemplateBrushes Build( Canvas canvas, TemplateDefinition definition )
        {
            return new TemplateBrushes( AddCommonBrushes( canvas ),
                                        AddControlBrushes( canvas ),
                                        AddDisabledControlBrushes( canvas ),
                                        AddToolBrushes( canvas, definition ),
                                        AddDisabledToolBrushes( canvas, definition ),
                                        new BrushMap< MaterialTemplate >(),
                                        AddCustomBrushes( canvas, definition ) );
        }

        /// <summary>
        /// Holds the twelve common roles plus Transparent.
        /// </summary>
        public BrushMap< Editor.TemplateBrush > Common { get; }
        /// <summary>
        /// Holds one brush per tool of the definition passed to Build.
        /// </summary>
        public BrushMap< Tool > Tools { get; }
        /// <summary>
        /// Holds the same tool keys as Tools, drawn at half opacity.
        /// </summary>
        public BrushMap< Tool > DisabledTools { get; }
        public BrushMap< Editor.TemplateBrush > Controls { get; }
        /// <summary>
        /// May lack any control role whose themed brush is not a SolidColorBrush.
        /// </summary>
        public BrushMap< Editor.TemplateBrush > DisabledControls { get; }
        /// <summary>
        /// Empty when Build returns.
        /// </summary>
        public BrushMap< MaterialTemplate > Materials { get; }
        /// <summary>
        /// Keyed by the quota and copy fill colors of the template's patterns.
        /// </summary>
        public BrushMap< HSLColor > Custom { get; }
    }
}
