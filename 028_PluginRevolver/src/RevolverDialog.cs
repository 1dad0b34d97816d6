/*
 * Runs the plugin as a modal window. It builds a MainWindowContext from the input pattern and
 * data, applies the stored window settings, and registers the window in the shared container. It
 * can optionally attach a ContentRendered handler before blocking in ShowDialog.
 */
using System;
using System.Windows;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.Imaging;
using Quaneren.Core.IO;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.DockingInterface;
using Plugin.Revolver.Composition;
using Plugin.Revolver.Settings;
using Quaneren.Core.Logging;
using Unity;

namespace Plugin.Revolver
{
    public class RevolverDialog
    {
        public static Pattern Show(Pattern pattern, RevolverDataContainer data, EventHandler contentRenderedHandler)
        {
            try
            {
                var context = new MainWindowContext(pattern, data);

                var window = new MainWindow
                {
                    DataContext = context
                };

                AppUtilities.SetupWindow(window, data.Settings);

                ApplicationContainer.Default.RegisterInstance(window);
                if (contentRenderedHandler != null) window.ContentRendered += contentRenderedHandler;
                window.ShowDialog();

                // Null means the window closed without Accept. Only RevolverException is caught
                // here; any other exception reaches the caller.
                return context.Accept ? context.GetGorePattern() : null;
            }
            catch (RevolverException e)
            {
                UniformMessageBox.ShowError(e.Message);
                return null;
            }
        }
    }
}
