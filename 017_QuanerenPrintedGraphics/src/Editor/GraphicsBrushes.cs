/*
 * Builds the brush set that the printed-graphics editor draws with. Theme-dependent colours are
 * read from WPF resources on the canvas's dispatcher thread, with a default brush supplied for
 * each. Each brush, together with fixed colours and striped gradient brushes, is then registered
 * on the canvas under an EditorBrush or GraphicsBrush key. The constructor starts this through the
 * inherited Build method, so the canvas passed in must be ready to create brushes.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Themes;
using Quaneren.Presentation.Imaging;
using System.Collections.Generic;
using System.Windows.Media;

namespace Quaneren.PrintedGraphics.Editor
{
    using PresentationBrush = System.Windows.Media.Brush;
    using Color = System.Windows.Media.Color;

    public sealed class GraphicsBrushes : EditorBrushes
    {
        public GraphicsBrushes(Canvas canvas)
        {
            Build(canvas);
        }

        /// <summary>
        /// Returns an empty map, so this editor registers no user-defined colour brushes.
        /// </summary>
        protected override BrushMap<Color> AddUserBrushes(Canvas canvas)
        {
            return new BrushMap<Color>();
        }

        /// <summary>
        /// Every key read from commonBrushes below must also be added in
        /// GetCommonBrushesFromResources, or the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        protected override BrushMap<object> AddCommonBrushes(Canvas canvas)
        {
            // The lookup runs through the canvas dispatcher because WPF resources and brushes that
            // are not frozen belong to the thread that owns them.
            var commonBrushes = canvas.Dispatcher.Invoke(() => GetCommonBrushesFromResources(canvas));

            // The values passed to AddBrush are of three kinds: WPF brushes from the theme, plain
            // colours such as Colors.Red, and Direct2D brushes from MakeLinearGradientStripeBrush.
            // The fixed ARGB colours set alpha out of 255, so an alpha of 32 draws red at about
            // 12.5% opacity.
            var brushes = new BrushMap<object>
            {
                {EditorBrush.Transparent, canvas.AddBrush(Colors.Transparent)},
                {EditorBrush.Background, canvas.AddBrush(commonBrushes[EditorBrush.Background])},
                {EditorBrush.SpatialGridLine, canvas.AddBrush(commonBrushes[EditorBrush.SpatialGridLine])},
                {GraphicsBrush.MarkerBackgroundBorder, canvas.AddBrush(commonBrushes[GraphicsBrush.MarkerBackgroundBorder])},
                {GraphicsBrush.MasterMarkerBackgroundBorder, canvas.AddBrush(commonBrushes[GraphicsBrush.MasterMarkerBackgroundBorder])},
                {GraphicsBrush.MarkerBackground, canvas.AddBrush(commonBrushes[GraphicsBrush.MarkerBackground])},
                {GraphicsBrush.MarkerForeground, canvas.AddBrush(commonBrushes[GraphicsBrush.MarkerForeground])},
                {GraphicsBrush.FalsePositiveError, canvas.AddBrush(commonBrushes[GraphicsBrush.FalsePositiveError])},

                {GraphicsBrush.MissedFiducialError, canvas.AddBrush(commonBrushes[GraphicsBrush.MissedFiducialError])},
                {GraphicsBrush.MissedFiducialErrorBackground, canvas.AddBrush(commonBrushes[GraphicsBrush.MissedFiducialErrorBackground])},
                {GraphicsBrush.RemovalMarker, canvas.AddBrush(Colors.Red)},
                {GraphicsBrush.Perimeter, canvas.AddBrush(Colors.OrangeRed)},

                {GraphicsBrush.SeparatorBackground, canvas.AddBrush(Colors.Black)},
                {GraphicsBrush.SeparatorForeground, canvas.AddBrush(Colors.White)},

                {GraphicsBrush.MarginBackground, canvas.AddBrush(MakeLinearGradientStripeBrush(canvas.RenderTarget ,Color.FromArgb(32, 255, 0, 0)))},
                {GraphicsBrush.MarginBorder, canvas.AddBrush(Color.FromArgb(37, 255, 0, 0))},
                {GraphicsBrush.Triangles, canvas.AddBrush(Colors.MediumPurple)},
                {GraphicsBrush.AlignmentFailBar,canvas.AddBrush(Color.FromArgb(96, 255, 255, 0))},
                {GraphicsBrush.AlignmentSuccessBar,canvas.AddBrush(Color.FromArgb(96, 32, 200, 32))},
                {GraphicsBrush.AlignmentBarArrow,canvas.AddBrush(Color.FromArgb(255, 0, 0, 0))},
                {GraphicsBrush.AlignmentBarStopLine,canvas.AddBrush(Color.FromArgb(255, 0, 0, 0))},

                {GraphicsBrush.NestOutlineBackground, canvas.AddBrush(Color.FromArgb(21, 127, 255, 73))},
                {GraphicsBrush.NestOutlineBorder, canvas.AddBrush(Color.FromArgb(85, 127, 255, 73))},
                {GraphicsBrush.NestOutlineOutOfBoundsBackground, canvas.AddBrush(MakeLinearGradientStripeBrush(canvas.RenderTarget, Color.FromArgb(21, 255, 255, 0)))},
                {GraphicsBrush.NestOutlineOutOfBoundsBorder, canvas.AddBrush(Color.FromArgb(85, 255, 255, 0))}
            };

            return brushes;
        }

        /// <summary>
        /// Each entry pairs a theme resource key with a default brush passed to GetResourceBrush.
        /// The defaults are WPF system brushes or explicit ARGB colours. The method is public and
        /// static, so it can be called without building a GraphicsBrushes instance, but like any
        /// WPF resource access it should run on the canvas's own thread.
        /// </summary>
        public static Dictionary<object, PresentationBrush> GetCommonBrushesFromResources(Canvas canvas)
        {
            return new Dictionary<object, PresentationBrush>
            {
                { EditorBrush.Background, EditorBrushes.GetResourceBrush(canvas, AssetResourceKeys.ProjectBrushBackground, Brushes.White) },
                { EditorBrush.SpatialGridLine, EditorBrushes.GetResourceBrush(canvas, AssetResourceKeys.ProjectBrushSpatialGridLine, Brushes.LightGray) },
                { GraphicsBrush.MarkerBackgroundBorder, EditorBrushes.GetResourceBrush( canvas, PrintedGraphics.Themes.AssetResourceKeys.MarkerBorder, new SolidColorBrush(Color.FromArgb(0xff, 0x69, 0xed, 0x4a))) },
                { GraphicsBrush.MasterMarkerBackgroundBorder, EditorBrushes.GetResourceBrush( canvas, PrintedGraphics.Themes.AssetResourceKeys.MasterMarkerBorder, new SolidColorBrush(Color.FromArgb(0xff, 0x28, 0x85, 0xcc))) },
                { GraphicsBrush.MarkerBackground, EditorBrushes.GetResourceBrush( canvas, PrintedGraphics.Themes.AssetResourceKeys.MarkerBackground, Brushes.White) },
                { GraphicsBrush.MarkerForeground, EditorBrushes.GetResourceBrush( canvas, PrintedGraphics.Themes.AssetResourceKeys.MarkerForeground, Brushes.Black) },
                { GraphicsBrush.MissedFiducialErrorBackground, EditorBrushes.GetResourceBrush(canvas, PrintedGraphics.Themes.AssetResourceKeys.MissingMarkerBackground, new SolidColorBrush(Color.FromArgb(0x25, 0xff, 0, 0))) },
                { GraphicsBrush.MissedFiducialError, EditorBrushes.GetResourceBrush(canvas, PrintedGraphics.Themes.AssetResourceKeys.MissingMarkerBorder, Brushes.OrangeRed) },
                { GraphicsBrush.FalsePositiveError, EditorBrushes.GetResourceBrush(canvas, PrintedGraphics.Themes.AssetResourceKeys.FalsePositiveMarkerBackground, Brushes.OrangeRed) }

            };
        }

        /// <summary>
        /// The Color arguments passed in are converted implicitly to HSLColor, and color.Color
        /// converts back before the value is turned into a Direct2D Color4.
        /// </summary>
        private static SharpDX.Direct2D1.Brush MakeLinearGradientStripeBrush(SharpDX.Direct2D1.RenderTarget renderTarget, HSLColor color)
        {
            // The gradient runs from (0,0) to (-5,5), a diagonal of about 7.07 units. Repeating it
            // gives stripes at 45 degrees.
            var lGBrushProperties = new SharpDX.Direct2D1.LinearGradientBrushProperties()
            {
                StartPoint = new SharpDX.Vector2(0, 0),
                EndPoint = new SharpDX.Vector2(-5, 5)
            };

            var color4 = color.Color.ToColor4();
            var transparentColor4 = Colors.Transparent.ToColor4();

            // The two stops that share position 0.5 make a hard edge with no blending. Each period
            // is therefore half solid colour and half transparent, about 3.5 units of each along
            // the gradient direction.
            var gradientStops = new[]
            {
                new SharpDX.Direct2D1.GradientStop{Color = color4, Position = 0.0f},
                new SharpDX.Direct2D1.GradientStop{Color = color4, Position = 0.5f},
                new SharpDX.Direct2D1.GradientStop{Color = transparentColor4, Position = 0.5f},
                new SharpDX.Direct2D1.GradientStop{Color = transparentColor4, Position = 1.0f},
            };

            // ExtendMode.Wrap repeats the stripe pattern beyond the start and end points, so the
            // pattern tiles across any filled area. The stop collection is created on the render
            // target, because Direct2D resources belong to the target that made them.
            var gradientStopCollection = new SharpDX.Direct2D1.GradientStopCollection(renderTarget,
                gradientStops, SharpDX.Direct2D1.Gamma.StandardRgb, SharpDX.Direct2D1.ExtendMode.Wrap);

            return new SharpDX.Direct2D1.LinearGradientBrush(renderTarget, lGBrushProperties, gradientStopCollection);
        }
    }
}
