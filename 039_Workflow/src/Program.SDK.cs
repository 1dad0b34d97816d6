/*
 * Creates the data directories before anything else. If that throws, it shows the message in a
 * native Win32 message box and returns -1 without starting the WPF App. Otherwise it runs App and
 * returns Environment.ExitCode.
 */
using System;
using System.Windows;
using System.Resources;
using System.Runtime.InteropServices;
using Quaneren.Common.UI;

namespace Workflow {
    public class Program {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int MessageBox(IntPtr hWnd, string text, string caption, uint type);

        /// <summary>
        /// WPF requires its UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static int Main(string[] args) {
            try {
                Workflow.Composition.ApplicationContainer.CreateDataDirectories();
            }
            catch (Exception ex) {
                MessageBox(IntPtr.Zero, ex.Message + "\r" + "\r" + "Workflow will now exit.", "Fatal Error", 0x10);
                return -1;
            }

            var application = new App();

            application.Run();

            return Environment.ExitCode;
        }
    }
}
