using System;
using System.IO;
using System.Linq;
using WIA;

namespace Quaneren.CadShotVision.IO
{
  internal static partial class ImageUtilities
  {
    private static partial class WiaUtilities
    {
      /// <summary>
      /// WIA property ids of an item's horizontal and vertical scan resolution (dots per inch).
      /// </summary>
      private const string HorizontalResolutionProperty = "6147";
      private const string VerticalResolutionProperty = "6148";

      /// <summary>
      /// Scans the first item of the device with the given id into <paramref name="fileName"/> (BMP) at
      /// the device's highest resolution, capped at <paramref name="maximumDpi"/>; the resolution used
      /// is returned in <paramref name="scannerPpi"/>. An unknown device or a cancelled transfer
      /// returns false.
      /// </summary>
      public static bool Scan(string deviceId, string fileName, int maximumDpi, out int scannerPpi)
      {
        scannerPpi = 0;
        var deviceInfo = new DeviceManager().DeviceInfos.Cast<DeviceInfo>().FirstOrDefault(d => d.DeviceID == deviceId);
        if (deviceInfo == null)
        {
          return false;
        }

        var item = deviceInfo.Connect().Items[1];
        var dpi = Math.Min(item.Properties[HorizontalResolutionProperty].SubTypeMax, maximumDpi);
        item.Properties[HorizontalResolutionProperty].Value = dpi;
        item.Properties[VerticalResolutionProperty].Value = dpi;

        var image = ((ICommonDialog) new CommonDialog()).ShowTransfer(item, FormatID.wiaFormatBMP, false);
        if (image == null)
        {
          return false;
        }

        // WIA refuses to write over an existing file.
        if (File.Exists(fileName))
        {
          File.Delete(fileName);
        }

        image.SaveFile(fileName);
        scannerPpi = dpi;
        return true;
      }
    }
  }
}
