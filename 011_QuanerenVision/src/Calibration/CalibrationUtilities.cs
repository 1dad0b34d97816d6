/*
 * Pushes the mat and camera calibration settings to each vision device, and formats setting values
 * as the strings the devices receive. The writes run on a background task behind a cancellable
 * progress dialog, and the caller gets one combined result code.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Common.UI.Progress;
using Quaneren.Common.UI.Properties;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Vision.Settings;
using LengthConverter = Quaneren.Core.LengthConverter;

namespace Quaneren.Vision.Calibration
{
    internal static class CalibrationUtilities
    {
        /// <summary>
        /// Returns success when every write to every device succeeds, and
        /// CadShotEngineErrorUpdatingInfo if any write fails. A failure does not stop the remaining
        /// keys or devices from being written. With no devices it returns success without showing
        /// the dialog.
        /// </summary>
        public static int UpdateVisionSystemSettings(Window owner, IReadOnlyCollection<IVisionSystemDevice> devices, ICalibrationSettings settings)
        {
            var returnValue = CalibrationScreenBase.CadShotEngineSuccess;
            if (!devices.Any())
                return returnValue;
            var window = ProgressDialog.Create(owner, Resources.SavingCalibrationMatData);
            // A new token source lets the dialog cancel the work. The same token goes to the task
            // and to every device write.
            window.ProgressDialog.CancellationToken = new CancellationTokenSource();
            var cancelToken = window.ProgressDialog.CancellationToken.Token;
            var task = Task.Factory.StartNew(() =>
            {
                // Mat sizes are held in native units and are converted to the table's display
                // units before they are sent.
                var displayUnitsConverter = new LengthConverter(settings.TableLengthUnits);
                foreach (var device in devices)
                {
                    if (!device.SaveBoolToDevice("is-camera-rotated", settings.IsMatRotated, cancelToken))
                        returnValue = CalibrationScreenBase.CadShotEngineErrorUpdatingInfo;
                    // Pixels per inch is formatted with the invariant culture, so the decimal
                    // separator does not depend on the machine's locale.
                    if (!device.SaveStringToDevice("ppi", VisionSystemConstants.PixelsPerInch.ToString(CultureInfo.InvariantCulture), cancelToken))
                        returnValue = CalibrationScreenBase.CadShotEngineErrorUpdatingInfo;
                    if (!device.SaveStringToDevice("circle-rows", GetSettingsValue(settings.CalibrationCirclesPerRow), cancelToken))
                        returnValue = CalibrationScreenBase.CadShotEngineErrorUpdatingInfo;
                    if (!device.SaveStringToDevice("cirlce-columns", GetSettingsValue(settings.CalibrationCirclesPerColumn), cancelToken))
                        returnValue = CalibrationScreenBase.CadShotEngineErrorUpdatingInfo;
                    if (!device.SaveStringToDevice("mat-width", GetConvertedSettingsValue(settings.CalibrationMatWidth, displayUnitsConverter), cancelToken))
                        returnValue = CalibrationScreenBase.CadShotEngineErrorUpdatingInfo;
                    if (!device.SaveStringToDevice("mat-height", GetConvertedSettingsValue(settings.CalibrationMatHeight, displayUnitsConverter), cancelToken))
                        returnValue = CalibrationScreenBase.CadShotEngineErrorUpdatingInfo;
                }
            }, cancelToken);
            window.ShowDialog(task);
            // Returns whatever the task has recorded by the time ShowDialog returns.
            return returnValue;
        }

        public static string GetSettingsValue(int value)
        {
            // Zero or negative counts are sent as an empty string. For example, 0 gives an empty
            // string and 12 gives "12".
            if (value <= 0)
                return string.Empty;
            return value.ToString();
        }

        public static string GetConvertedSettingsValue(double value, LengthConverter converter)
        {
            // Written as !(value > 0) so that NaN, zero and negative values all map to an empty
            // string. Positive values are converted from native units and formatted with the
            // shared length format.
            if (!(value > 0))
                return string.Empty;
            return converter.FromNative(value).ToString(LengthUnitsConverter.GetFormat());
        }
    }
}
