using System;
using System.Configuration;
using System.Windows.Media;

using Quaneren.Mathematics;

namespace Quaneren.CadShot.Properties
{
    /// <summary>
    /// CadShot's user settings (kept in the user's config file, defaults in App.config): where the
    /// camera server gives its photo and calibration, how photos are sampled, how found edges are
    /// thinned and drawn, the last sampled colours and the units.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        /// <summary>The camera server's photo (a JPEG).</summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:8080/image.jpg")]
        public Uri ImageUri
        {
            get { return (Uri)this["ImageUri"]; }
            set { this["ImageUri"] = value; }
        }

        /// <summary>The camera's calibration (read, and written back after calibrating).</summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:8080/cals.dat")]
        public Uri CalibrationUri
        {
            get { return (Uri)this["CalibrationUri"]; }
            set { this["CalibrationUri"] = value; }
        }

        /// <summary>Photo pixels per side of the square averaged into one pixel of the deskewed image.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int ImageSampleSize
        {
            get { return (int)this["ImageSampleSize"]; }
            set { this["ImageSampleSize"] = value; }
        }

        /// <summary>True to take the image from a scanner instead of the camera.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ScannerMode
        {
            get { return (bool)this["ScannerMode"]; }
            set { this["ScannerMode"] = value; }
        }

        /// <summary>How far (inches) a thinned edge may stray from the found one.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("0.02")]
        public double EdgeThinningTolerance
        {
            get { return (double)this["EdgeThinningTolerance"]; }
            set { this["EdgeThinningTolerance"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("#FFFF0000")]
        public Color EdgeColor
        {
            get { return (Color)this["EdgeColor"]; }
            set { this["EdgeColor"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("4")]
        public double EdgeThickness
        {
            get { return (double)this["EdgeThickness"]; }
            set { this["EdgeThickness"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("#FFFFFFFF")]
        public Color LastTableColor
        {
            get { return (Color)this["LastTableColor"]; }
            set { this["LastTableColor"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("#FF000000")]
        public Color LastPatternColor
        {
            get { return (Color)this["LastPatternColor"]; }
            set { this["LastPatternColor"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Inches")]
        public LengthUnits LengthUnits
        {
            get { return (LengthUnits)this["LengthUnits"]; }
            set { this["LengthUnits"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Degrees")]
        public AngleUnits AngleUnits
        {
            get { return (AngleUnits)this["AngleUnits"]; }
            set { this["AngleUnits"] = value; }
        }
    }
}
