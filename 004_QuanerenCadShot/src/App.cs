using System;
using System.Windows;
using System.IO;

using Quaneren.Mathematics;
using Quaneren.UI;
using System.Windows.Threading;

namespace Quaneren.CadShot
{
    public class App : Application
    {
		public App()
		{
			if (!Directory.Exists(Document.DataPath))
			{
				MessageBox.Show("Data path \"" + Document.DataPath +
                  "\" does not exist. CadShot may not be correctly installed.",
                  "Error", MessageBoxButton.OK, MessageBoxImage.Error);

				Environment.Exit(0);
			}

			// handle exceptions by windows thread. Dump some information and shut down gracefully
			DispatcherUnhandledException += (s, e) =>
			                                {
			                                    // push our stack to the likely error
			                                    DumpException(e.Exception, Path.Combine(Document.DataPath, "threadstack.txt"));
			                                    MessageBox.Show("Unhandled " + e.Exception.GetType() + ". The program will now exit.",
			                                                    "Fatal Error", MessageBoxButton.OK,
			                                                    MessageBoxImage.Error);
			                                    Current.Shutdown();
			                                }; // We don't want a windows error message on crashes
			AppDomain.CurrentDomain.UnhandledException += (s, e) =>
			                                              {
			                                                  DumpException(e.ExceptionObject as Exception, Path.Combine(Document.DataPath, "mainstack.txt"));
			                                                  MessageBox.Show("Fatal program error.",
			                                                                  "Fatal Error", MessageBoxButton.OK,
			                                                                  MessageBoxImage.Error);
			                                              }; // We don't want a windows error message on crashes
		}

        static void DumpException(Exception e, string path)
        {
            using (var file = new StreamWriter(new FileStream(path, FileMode.Create)))
            {
                file.WriteLine(e.ToString());
            }
        }

		protected override void OnExit(ExitEventArgs e)
		{
			Quaneren.CadShot.Properties.Settings.Default.LengthUnits = Mathematics.Units.Current.LengthUnits;
			Quaneren.CadShot.Properties.Settings.Default.AngleUnits = Mathematics.Units.Current.AngleUnits;

			Quaneren.CadShot.Properties.Settings.Default.Save();
			base.OnExit(e);
		}
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            this.StartupUri = new System.Uri("UI\\CadShotWindow.xaml", System.UriKind.Relative);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static void Main() {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
