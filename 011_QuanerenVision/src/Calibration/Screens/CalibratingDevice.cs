/*
 * Wraps one vision device for the calibration screens. It holds the device's place in the user's
 * ordering, a preview image and the four location-marker corners of the mat. The corners are kept
 * in native units. The string properties bound in XAML convert them to and from the table's
 * display units through TableLengthConverter, which must be assigned before any of those
 * properties is read or written. The corners feed the completeness and ordering checks, and are
 * passed on as a flattened array in an order that depends on rotation.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using System.Windows.Media;

namespace Quaneren.Vision.Calibration.Screens
{
    public class CalibratingDevice : ObservableObject
    {
        /// <summary>
        /// Every corner starts as Point2d.InvalidPoint until a value is entered for it.
        /// </summary>
        public Point2d TopLeft { get; private set; } = Point2d.InvalidPoint;
        public Point2d TopRight { get; private set; } = Point2d.InvalidPoint;
        public Point2d BottomLeft { get; private set; } = Point2d.InvalidPoint;
        public Point2d BottomRight { get; private set; } = Point2d.InvalidPoint;

        public CalibratingDevice(IVisionSystemDevice device)
        {
            Device = device;
        }

        public IVisionSystemDevice Device { get; }

        private ImageSource? _deviceReorderingImageSource;

        public ImageSource? DeviceReorderingImageSource
        {
            get => _deviceReorderingImageSource;
            // Set raises change notification, so the reordering view shows the picture once it is
            // loaded, which happens after this object is built.
            set => Set(() => DeviceReorderingImageSource, ref _deviceReorderingImageSource, value);
        }

        /// <summary>
        /// Display order among several devices. DeviceReorderingScreen reads it from the device and
        /// rewrites it as 0..n-1 after the user reorders.
        /// </summary>
        public int Index { get; set; }

        public LengthConverter TableLengthConverter { get; set; }

        #region XAML Bindings

        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute", Justification = "XAML fields are null during construction.")]
        public string TopLeftX
        {
            // Same pattern for all eight coordinates. The getter shows the native value in display
            // units, or empty text when unset. The setter parses the text, converts it back to
            // native units and replaces only this coordinate of the corner.
            get => GetFormattedConvertedValue(TopLeft.X);
            set
            {
                TopLeft = TopLeft.WithX(TableLengthConverter.ToNative(value.AsDouble()));
                RaisePropertyChanged(() => TopLeftX);
            }
        }

        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute", Justification = "XAML fields are null during construction.")]
        public string TopLeftY
        {
            get => GetFormattedConvertedValue(TopLeft.Y);
            set
            {
                TopLeft = TopLeft.WithY(TableLengthConverter.ToNative(value.AsDouble()));
                RaisePropertyChanged(() => TopLeftY);
            }
        }

        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute", Justification = "XAML fields are null during construction.")]
        public string TopRightX
        {
            get => GetFormattedConvertedValue(TopRight.X);
            set
            {
                TopRight = TopRight.WithX(TableLengthConverter.ToNative(value.AsDouble()));
                RaisePropertyChanged(() => TopRightX);
            }
        }

        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute", Justification = "XAML fields are null during construction.")]
        public string TopRightY
        {
            get => GetFormattedConvertedValue(TopRight.Y);
            set
            {
                TopRight = TopRight.WithY(TableLengthConverter.ToNative(value.AsDouble()));
                RaisePropertyChanged(() => TopRightY);
            }
        }

        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute", Justification = "XAML fields are null during construction.")]
        public string BottomLeftX
        {
            get => GetFormattedConvertedValue(BottomLeft.X);
            set
            {
                BottomLeft = BottomLeft.WithX(TableLengthConverter.ToNative(value.AsDouble()));
                RaisePropertyChanged(() => BottomLeftX);
            }
        }

        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute", Justification = "XAML fields are null during construction.")]
        public string BottomLeftY
        {
            get => GetFormattedConvertedValue(BottomLeft.Y);
            set
            {
                BottomLeft = BottomLeft.WithY(TableLengthConverter.ToNative(value.AsDouble()));
                RaisePropertyChanged(() => BottomLeftY);
            }
        }

        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute", Justification = "XAML fields are null during construction.")]
        public string BottomRightX
        {
            get => GetFormattedConvertedValue(BottomRight.X);
            set
            {
                BottomRight = BottomRight.WithX(TableLengthConverter.ToNative(value.AsDouble()));
                RaisePropertyChanged(() => BottomRightX);
            }
        }

        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute", Justification = "XAML fields are null during construction.")]
        public string BottomRightY
        {
            get => GetFormattedConvertedValue(BottomRight.Y);
            set
            {
                BottomRight = BottomRight.WithY(TableLengthConverter.ToNative(value.AsDouble()));
                RaisePropertyChanged(() => BottomRightY);
            }
        }

        #endregion

        /// <summary>
        /// Unrotated, the corners go top-left, bottom-left, top-right, bottom-right. Rotated, they
        /// go bottom-left, bottom-right, top-left, top-right.
        /// </summary>
        public double[] GetFlattenedMarkerLocations(bool rotated)
        {
            return VisionSystemUtility.FlattenPoint2dCollection(
                rotated
                    ? new[] { BottomLeft, BottomRight, TopLeft, TopRight }
                    : new[] { TopLeft, BottomLeft, TopRight, BottomRight });
        }

        /// <summary>
        /// A coordinate counts as missing when it is negative infinity, and all eight values must
        /// be present.
        /// </summary>
        public bool HasAllPoints()
        {
            return !double.IsNegativeInfinity(TopLeft.X)
                   && !double.IsNegativeInfinity(TopLeft.Y)
                   && !double.IsNegativeInfinity(TopRight.X)
                   && !double.IsNegativeInfinity(TopRight.Y)
                   && !double.IsNegativeInfinity(BottomLeft.X)
                   && !double.IsNegativeInfinity(BottomLeft.Y)
                   && !double.IsNegativeInfinity(BottomRight.X)
                   && !double.IsNegativeInfinity(BottomRight.Y);
        }

        /// <summary>
        /// Method determines if the relative positions of the marker points are correct
        /// in relation to each other (TopRight is to the right of TopLeft, etc.)
        /// </summary>
        public bool CheckRelativePointLocations()
        {
            // X values
            var maxLeftX = Math.Max(TopLeft.X, BottomLeft.X);
            // Compares the inner edges: the rightmost of the left corners against the leftmost of
            // the right corners.
            var minRightX = Math.Min(TopRight.X, BottomRight.X);

            // Y values
            var maxBottomY = Math.Max(BottomLeft.Y, BottomRight.Y);
            // The lower of the two top corners is compared against the higher of the bottom
            // corners, so Y is expected to grow upward.
            var minTopY = Math.Min(TopLeft.Y, TopRight.Y);

            // Equal values pass. Example: TopLeft (0,10), BottomLeft (0,0), TopRight (20,10) and
            // BottomRight (20,0) give maxLeftX 0 ≤ minRightX 20 and maxBottomY 0 ≤ minTopY 10, so
            // the result is true. Moving BottomRight to x = -5 makes minRightX -5, and the check
            // fails.
            if (maxLeftX > minRightX || maxBottomY > minTopY)
                return false;

            return true;
        }

        public string GetFormattedConvertedValue(double value)
        {
            // Negative infinity marks an unset coordinate and shows as empty text. Otherwise the
            // value is converted to display units and formatted with three decimals in the current
            // culture, so a converted 25.4 shows as 25.400.
            return !double.IsNegativeInfinity(value) 
                ? TableLengthConverter.FromNative(value).ToString("F3") 
                : string.Empty;
        }
    }
}
