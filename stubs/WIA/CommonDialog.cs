// Stand-in for the WIA (Windows Image Acquisition) scripting library's acquire dialog. No scanner
// (and no WIA service) is here, so acquiring answers as WIA does when no device is connected:
// a COMException with WIA_S_NO_DEVICE_AVAILABLE (0x80210015).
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

    public interface CommonDialog
    {
        ImageFile ShowAcquireImage(WiaDeviceType deviceType, WiaImageIntent intent, WiaImageBias bias, string formatId,
            bool alwaysSelectDevice, bool useCommonUI, bool cancelError);
    }

    public class CommonDialogClass : CommonDialog
    {
        private const int NoDeviceAvailable = unchecked((int)0x80210015);

        public ImageFile ShowAcquireImage(WiaDeviceType deviceType, WiaImageIntent intent, WiaImageBias bias, string formatId,
            bool alwaysSelectDevice, bool useCommonUI, bool cancelError)
        {
            throw new COMException("No WIA device of the selected type is available (0x80210015).", NoDeviceAvailable);
        }
    }
}
