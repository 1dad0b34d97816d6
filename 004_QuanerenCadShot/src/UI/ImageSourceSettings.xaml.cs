/*
 * Dialog that shows the stored image and calibration addresses, sample size and scanner mode, and
 * on OK saves them only when both addresses parse as absolute URIs and the sample size is a whole
 * number of at least 1.
 */
using System;
using System.Globalization;
using System.Windows;

using Quaneren.CadShot.Properties;

namespace Quaneren.CadShot.UI
{
    /// <summary>Where the images come from: the camera server's photo and calibration, or a scanner.</summary>
    public partial class ImageSourceSettings : Window
    {
        public ImageSourceSettings()
        {
            InitializeComponent();
            Settings settings = Settings.Default;
            // An address not yet set shows as an empty box, which OK will reject until it is
            // filled.
            imageUri.Text = settings.ImageUri == null ? "" : settings.ImageUri.ToString();
            calibrationUri.Text = settings.CalibrationUri == null ? "" : settings.CalibrationUri.ToString();
            sampleSize.Text = settings.ImageSampleSize.ToString(CultureInfo.CurrentCulture);
            scannerMode.IsChecked = settings.ScannerMode;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Uri image, calibration;
            int sample;
            // Both addresses are required even with scanner mode checked.
            if (!Uri.TryCreate(imageUri.Text, UriKind.Absolute, out image)
                || !Uri.TryCreate(calibrationUri.Text, UriKind.Absolute, out calibration))
            {
                MessageBox.Show("Enter whole addresses (e.g. http://host/image.jpg or file:///C:/cals.dat).", "Image Source", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (!int.TryParse(sampleSize.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out sample) || sample < 1)
            {
                MessageBox.Show("The sample size is a whole number of at least 1.", "Image Source", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            Settings settings = Settings.Default;
            settings.ImageUri = image;
            settings.CalibrationUri = calibration;
            settings.ImageSampleSize = sample;
            // IsChecked is a nullable bool, so an indeterminate check box is saved as false.
            settings.ScannerMode = scannerMode.IsChecked == true;
            settings.Save();
            DialogResult = true;
        }
    }
}
