/*
 * Immutable bundle of everything needed to build the background photo's visual: the bitmap, its
 * location, scale, rotation, opacity, visibility and interpolation mode. Values are stored as
 * given, with no checks or defaults.
 */
using System.Windows.Media.Imaging;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Tools.Tracing
{
    public class BuildBackgroundPhotoVisualParameter
    {
        public BuildBackgroundPhotoVisualParameter(BitmapImage bitmapImage, Point2d location, float scaleFactor, float rotation, float opacity, bool isVisible, BackgroundPhotoInterpolationMode imageInterpolationMode)
        {
            BitmapImage = bitmapImage;
            Location = location;
            ScaleFactor = scaleFactor;
            IsVisible = isVisible;
            Opacity = opacity;
            Rotation = rotation;
            ImageInterpolationMode = imageInterpolationMode;
        }

        /// <summary>
        /// May be null, since the constructor does not check it.
        /// </summary>
        public BitmapImage BitmapImage { get; }
        public Point2d Location { get; }
        public float ScaleFactor { get; }
        public bool IsVisible { get; }
        public float Opacity { get; }
        public float Rotation { get; }
        public BackgroundPhotoInterpolationMode ImageInterpolationMode { get; }
    }
}
