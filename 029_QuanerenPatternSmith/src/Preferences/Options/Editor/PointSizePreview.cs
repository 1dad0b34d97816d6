/*
 * Holds layout numbers for a small drawing that previews the chosen point size. Canvas size and an
 * inner geometry box at half that size, centred, are fixed in the constructor. Update turns a
 * PointSize into a drawn size and recomputes positions for a centre mark and two points near
 * opposite corners of the box. IsVisible raises change notices so a host can show or hide the
 * preview.
 */
using System;
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.PatternSmith.Preferences.Options.Editor
{
    public class PointSizePreview : ObservableObject
    {
        #region fields

        private bool _isVisible;

        #endregion fields

        #region constructors

        /// <summary>
        /// The geometry box is half the canvas in each direction and is offset by a quarter, which
        /// centres it; 200 by 90 gives a 100 by 45 box at (50, 22.5). The constructor ends by
        /// drawing from the current setting.
        /// </summary>
        public PointSizePreview(double width, double height)
        {
            Width = width;
            Height = height;
            GeometryWidth = width / 2;
            GeometryHeight = height / 2;
            GeometryX = GeometryWidth / 2;
            GeometryY = GeometryHeight / 2;

            Update(AppSettings.Default.PatternEditorSettings.PointSize);
        }

        #endregion constructors

        #region properties

        public double Width { get; }

        public double Height { get; }

        public double GeometryWidth { get; }

        public double GeometryHeight { get; }

        public double GeometryX { get; private set; }

        public double GeometryY { get; private set; }

        public double GeometryPointSize { get; private set; }

        public double CentermarkX { get; private set; }

        public double CentermarkY { get; private set; }

        public double PointAX { get; private set; }

        public double PointAY { get; private set; }

        public double PointBX { get; private set; }

        public double PointBY { get; private set; }

        public bool IsVisible
        {
            get => _isVisible;
            set => Set(() => IsVisible, ref _isVisible, value);
        }

        #endregion properties

        /// <summary>
        /// Worked example for 200 by 90 and Medium: size 9, centre (100, 45), centre mark (95.5,
        /// 40.5), point A (47, 61.5), point B (144, 19).
        /// </summary>
        public void Update(PointSize pointSize)
        {
            double x = Width / 2;
            double y = Height / 2;

            switch (pointSize)
            {
                case PointSize.Small:
                    GeometryPointSize = 7d;
                    break;
                case PointSize.Medium:
                    GeometryPointSize = 9d;
                    break;
                case PointSize.Large:
                    GeometryPointSize = 11d;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(pointSize), pointSize, null);
            }

            // Subtracting half the point size moves each position from the point's centre to the
            // corner a shape of that size is drawn from.
            double pointHalfSize = GeometryPointSize / 2;
            CentermarkX = x - pointHalfSize;
            CentermarkY = y - pointHalfSize;

            // A sits toward the lower left of the box and B toward the upper right, each pulled
            // inward by 1.5, except B's vertical inset, which is 1.
            PointAX = x - pointHalfSize - (GeometryWidth / 2) + 1.5;
            PointAY = y - pointHalfSize + (GeometryHeight / 2) - 1.5;
            PointBX = x - pointHalfSize + (GeometryWidth / 2) - 1.5;
            PointBY = y - pointHalfSize - (GeometryHeight / 2) + 1;

            RaisePropertyChanged();
        }
    }
}
