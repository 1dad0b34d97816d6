/*
 * Defines the editor's rendering layer order, a template part name, object keys for brushes, and
 * the brush set built from a canvas. HideBrushes fills two maps: one keyed by color for the paint
 * color and every grade's colors, and one keyed by token objects for fixed marker and perimeter
 * colors. A separate static method reads themed brushes from resources.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

using Quaneren.Core.Nesting.Grades;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Imaging;

using Plugin.HideShot.Settings;

using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;

namespace Plugin.HideShot.Editor
{
    /// <summary>
    /// Draw order of the editor layers from lowest to highest: paint under quality zones, then the
    /// perimeter, with markers on top.
    /// </summary>
    internal static class HidePerimeterRenderingZOrders
    {
        public static readonly int Paint = 1;
        public static readonly int QualityZones = 2;
        public static readonly int Perimeter = 3;
        public static readonly int Markers = 4;
    }

    public sealed class HideEditorParts : ImageEditorParts
    {
        public const String PaintSurface = "PART_PaintSurface";

        public HideEditorParts( )
        {
        }
    }

    /// <summary>
    /// Each key is a distinct new Object, so lookups match by reference identity alone; the keys
    /// carry no data and never equal one another.
    /// </summary>
    internal sealed class HideBrush : EditorBrush
    {
        public static readonly Object HideMarker = new Object( );

        public static readonly Object BackgroundMarker = new Object( );

        public static readonly Object Perimeter = new Object( );

        public static readonly Object PaintCursor = new Object( );
    }

    public sealed class HideBrushes : EditorBrushes
    {
        private readonly IHideShotSettings _settings;

        public HideBrushes( Canvas canvas, IHideShotSettings settings )
        {
            // AddUserBrushes reads _settings, so the field is assigned before Build( canvas ) is
            // called.
            _settings = settings;

            Build( canvas );
        }

        protected override BrushMap<Color> AddUserBrushes( Canvas canvas )
        {
            BrushMap<Color> dict = new BrushMap<Color>( );

            // Color-keyed map: the selected paint color, plus a solid and a translucent color for
            // each available grade.
            TryAddBrush( dict, _settings.SelectedPaintColor, canvas );

            foreach( Grade grade in Grade.AvailableGrades )
            {
                TryAddBrush( dict, grade.Color.Color, canvas );
                TryAddBrush( dict, grade.Color.MakeTranslucentColor( ), canvas );
            }

            return dict;
        }

        protected override BrushMap<Object> AddCommonBrushes( Canvas canvas )
        {
            BrushMap<Object> dict = new BrushMap<Object>( );
            dict.Add( EditorBrush.Transparent, canvas.AddBrush( Colors.Transparent ) );
            dict.Add( HideBrush.HideMarker, canvas.AddBrush( Color.FromArgb( 255, 0x69, 0xed, 0x4a ) ) );
            dict.Add( HideBrush.BackgroundMarker, canvas.AddBrush( Color.FromArgb( 255, 0x33, 0xe1, 0xff ) ) );
            dict.Add( HideBrush.Perimeter, canvas.AddBrush( Colors.OrangeRed ) );

            return dict;
        }

        public static Dictionary<Object, Brush> GetCommonBrushesFromResources( Canvas canvas )
        {
            // Each entry pairs a theme resource key with a default brush passed alongside it,
            // keyed by the same EditorBrush and HideBrush tokens.
            return new Dictionary<Object, Brush>
                   {
                       { EditorBrush.SpatialGridLine, GetResourceBrush( canvas, Quaneren.Presentation.Core.Themes.AssetResourceKeys.ProjectBrushSpatialGridLine, Brushes.LightGray ) },
                       { EditorBrush.Background, GetResourceBrush( canvas, Quaneren.Presentation.Core.Themes.AssetResourceKeys.ProjectBrushBackground, Brushes.White ) },
                       { HideBrush.PaintCursor, GetResourceBrush( canvas, Themes.AssetResourceKeys.PaintToolCursor, Brushes.LightGray ) }
                   };
        }
    }
}
