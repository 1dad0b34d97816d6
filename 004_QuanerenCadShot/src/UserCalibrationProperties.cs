using System.ComponentModel;

namespace Quaneren.CadShot
{
    /// <summary>
    /// What the user tells about the calibration chart and camera before calibrating: the grid of
    /// circles on the chart, the camera's height and the material's thickness. Shown in a
    /// property grid; the remaining values are set by the calibration itself.
    /// </summary>
    public class UserCalibrationProperties
    {
        public UserCalibrationProperties()
        {
            MaxCirclesX = 31;
            MaxCirclesY = 21;
            CircleSpanX = 60;
            CircleSpanY = 40;
            CalibrationCircleRadius = 0.25;
            BlackCircles = true;
        }

        [Category("Chart"), Description("Number of circles across the chart.")]
        public int MaxCirclesX { get; set; }

        [Category("Chart"), Description("Number of circles down the chart.")]
        public int MaxCirclesY { get; set; }

        [Category("Chart"), Description("Distance (inches) from the first to the last circle across.")]
        public double CircleSpanX { get; set; }

        [Category("Chart"), Description("Distance (inches) from the first to the last circle down.")]
        public double CircleSpanY { get; set; }

        [Category("Chart"), Description("Radius (inches) of a calibration circle.")]
        public double CalibrationCircleRadius { get; set; }

        [Category("Chart"), Description("True for black circles on white, false for white on black.")]
        public bool BlackCircles { get; set; }

        [Category("Camera"), Description("Distance (inches) from the table to the camera lens.")]
        public double DistanceToLens { get; set; }

        [Category("Camera"), Description("Thickness (inches) of the material laid on the table.")]
        public double MaterialThickness { get; set; }

        [Browsable(false)]
        public double WatchdogTimeout { get; set; }

        [Browsable(false)]
        public double KeyClip { get; set; }

        [Browsable(false)]
        public double InvertClip { get; set; }

        [Browsable(false)]
        public int ColorMode { get; set; }

        [Browsable(false)]
        public bool CameraHeightIsValid { get; set; }
    }
}
