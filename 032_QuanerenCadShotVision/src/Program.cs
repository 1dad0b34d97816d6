/*
 * Entry point that creates the Quaneren and vision data directories before any WPF object exists.
 * A failure is reported through a native Win32 message box and ends the program with -1; otherwise
 * the App is run and Environment.ExitCode is returned.
 */
using System;
using System.Runtime.InteropServices;
using Quaneren.CadShotVision.Composition;
using Quaneren.Core;
using Quaneren.Vision;

namespace Quaneren.CadShotVision
{
    public class Program
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int MessageBox(IntPtr hWnd, String text, String caption, uint type);

        [STAThread]
        public static int Main(string[] args)
        {
            try
            {
                Constants.CreateQuanerenDataDirectory(ApplicationContainer.ApplicationNameWithVersion);
                VisionSystemConstants.CreateVisionDataDirectories();
            }
            catch (Exception ex)
            {
                // A Win32 message box is used because no WPF application exists yet; 0x10 is
                // MB_ICONERROR with the default OK button.
                MessageBox(IntPtr.Zero, ex.Message + "\r\rCadShot will now exit.", "Fatal Error", 0x10);

                return -1;
            }

            App app = new App();
            app.Run();

            return Environment.ExitCode;
        }
    }
}
