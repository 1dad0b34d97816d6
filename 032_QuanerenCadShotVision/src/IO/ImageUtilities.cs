/*
 * Loads image files into memory, scans images through WIA and builds unique output file names in a
 * target folder. ScanImage gets the WIA device list and scans straight from the device when there
 * is exactly one. Otherwise it lets the user pick a device in the WIA select dialog. In both cases
 * the scan DPI is capped from settings only when that cap is enabled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Quaneren.CadShotVision.Settings;
using Quaneren.Core.IO;
using WIA;
using SystemIO = System.IO;

namespace Quaneren.CadShotVision.IO
{
  internal static partial class ImageUtilities
  {
    public static Bitmap LoadImage(string fileName)
    {
      if (!File.Exists(fileName))
      {
        return null;
      }
      
      Bitmap bitmap;
      // The pixels are copied into a new Bitmap and the source is disposed at once, because
      // Image.FromFile keeps the file locked for as long as that image lives.
      using (var source = Image.FromFile(fileName))
      {
        bitmap = new Bitmap(source);
      }
      // The resolution is set to 96 DPI whatever the file itself declares.
      bitmap.SetResolution(96f, 96f);
      
      return bitmap;
    }

    public static bool ScanImage(string fileName, out int scannerPpi)
    {
      var devices = WiaUtilities.GetDevices();

      // With the cap disabled, int.MaxValue means settings put no limit on the scan DPI.
      var maximumDpi = Settings.Settings.Default.EnableMaximumScannerDpi ? Settings.Settings.Default.MaximumScannerDpi : int.MaxValue;
      if (devices.Count == 1)
      {
        return WiaUtilities.Scan(devices[0], fileName, maximumDpi, out scannerPpi);
      }
      
      return WiaUtilities.Scan(fileName, maximumDpi, out scannerPpi);
    }

    public static string GetOutputFileName(string fileNameOnly, string outputFolderPath, string extension)
    {
      // create directory if doesn't exists
      CommonFolderAccess.CreateAppDataFolder(outputFolderPath, string.Empty);

      return FileUtilities.GetUniqueFileName(FileUtilities.AppendExtension(ConstructFileName(fileNameOnly), extension), outputFolderPath);
    }

    private static string ConstructFileName(string outputFileName)
    {
      var fileName = outputFileName;
      if (Settings.Settings.Default.AppendDate)
      {
        var now = DateTime.Now;
        // The sortable "s" format puts colons between the time parts, and the replacement below
        // turns them into hyphens.
        fileName += string.Format(" {0:s}", now);
      }

      // Each character that is invalid in a file name is replaced by '-', one invalid character at
      // a time over the whole name.
      return Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c, '-'));
    }

    private static partial class WiaUtilities
    {
      public static bool Scan(string fileName, int maximumDpi, out int scannerPpi)
      {
        scannerPpi = 0;
        var dialog = (ICommonDialog) new CommonDialog();
        var device = dialog.ShowSelectDevice(WiaDeviceType.UnspecifiedDeviceType, true, false);
        
        // When the dialog returns no device, scannerPpi stays 0 and the result is false.
        return device != null && Scan(device.DeviceID, fileName, maximumDpi, out scannerPpi);
      }   
 
      public static List<string> GetDevices()
      {
        // Returns the IDs of all devices WIA lists; an empty list sends ScanImage to the select
        // dialog.
        var deviceMgr = new DeviceManager();
        var devices = new List<string>();
        foreach (DeviceInfo device in deviceMgr.DeviceInfos)
        {
          devices.Add(device.DeviceID);
        }

        return devices;
      }
    }
  }
}
