// Stand-in for the WIA (Windows Image Acquisition) scripting library's acquire dialog and device
// manager. No scanner (and no WIA service) is here, so the device manager lists no device and the
// dialogs answer as WIA does when no device is connected: a COMException with
// WIA_S_NO_DEVICE_AVAILABLE (0x80210015).
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WIA
{
    public enum WiaDeviceType
    {
        UnspecifiedDeviceType = 0,
        ScannerDeviceType = 1,
        CameraDeviceType = 2,
        VideoDeviceType = 3
    }

    public enum WiaImageIntent
    {
        UnspecifiedIntent = 0,
        ColorIntent = 1,
        GrayscaleIntent = 2,
        TextIntent = 4
    }

    public enum WiaImageBias
    {
        MinimizeSize = 65536,
        MaximizeQuality = 131072
    }

    public static class FormatID
    {
        public const string wiaFormatBMP = "{B96B3CAB-0728-11D3-9D7B-0000F81EF32E}";
    }

    /// <summary>An acquired image.</summary>
    public interface ImageFile
    {
        void SaveFile(string fileName);
    }

    /// <summary>A device property, such as a scan resolution (WIA property id 6147 / 6148).</summary>
    public interface Property
    {
        object Value { get; set; }

        int SubTypeMax { get; }
    }

    public interface Properties
    {
        Property this[object index] { get; }
    }

    /// <summary>Something a device can transfer, such as a scanner's flatbed.</summary>
    public interface Item
    {
        Properties Properties { get; }
    }

    public interface Items
    {
        Item this[object index] { get; }
    }

    public interface Device
    {
        string DeviceID { get; }

        Items Items { get; }
    }

    public interface DeviceInfo
    {
        string DeviceID { get; }

        Device Connect();
    }

    /// <summary>Lists the WIA devices; with no WIA service here the list is empty.</summary>
    public class DeviceManager
    {
        public IEnumerable DeviceInfos { get; } = new List<DeviceInfo>();
    }

    public interface ICommonDialog
    {
        ImageFile ShowAcquireImage(WiaDeviceType deviceType, WiaImageIntent intent, WiaImageBias bias, string formatId,
            bool alwaysSelectDevice, bool useCommonUI, bool cancelError);

        Device ShowSelectDevice(WiaDeviceType deviceType, bool alwaysSelectDevice, bool cancelError);

        ImageFile ShowTransfer(Item item, string formatId, bool cancelError);
    }

    [ComImport, Guid("AF933CAC-ACAD-11D2-A093-00C04F72DC3C"), CoClass(typeof(CommonDialogClass))]
    public interface CommonDialog : ICommonDialog
    {
    }

    public class CommonDialogClass : CommonDialog
    {
        private const int NoDeviceAvailable = unchecked((int)0x80210015);

        public ImageFile ShowAcquireImage(WiaDeviceType deviceType, WiaImageIntent intent, WiaImageBias bias, string formatId,
            bool alwaysSelectDevice, bool useCommonUI, bool cancelError)
        {
            throw new COMException("No WIA device of the selected type is available (0x80210015).", NoDeviceAvailable);
        }

        public Device ShowSelectDevice(WiaDeviceType deviceType, bool alwaysSelectDevice, bool cancelError)
        {
            throw new COMException("No WIA device of the selected type is available (0x80210015).", NoDeviceAvailable);
        }

        public ImageFile ShowTransfer(Item item, string formatId, bool cancelError)
        {
            throw new COMException("No WIA device of the selected type is available (0x80210015).", NoDeviceAvailable);
        }
    }
}
