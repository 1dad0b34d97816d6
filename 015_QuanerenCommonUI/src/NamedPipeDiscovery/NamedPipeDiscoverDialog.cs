/*
 * Shows the pipe-server discovery window, owned by the active window or else the main window. It
 * returns the chosen server's computer name, or null unless the window closes with a true result.
 * Detection starts as soon as the context is constructed.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quaneren.Core;

namespace Quaneren.Common.UI.NamedPipeDiscovery
{
    public class NamedPipeDiscoverDialog
    {
        public static string ShowDialog(string username, string password, ReadOnlyCollection<string> pipeNames)
        {
            var dc = new NamedPipeDiscoverWindowContext(username, password, pipeNames);
            var w = new NamedPipeDiscoverWindow
            {
                DataContext = dc,
                Owner = (Application.Current.Windows.Cast<Window>().FirstOrDefault(w2 => w2.IsActive) ?? Application.Current.MainWindow),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            var result = w.ShowDialog();
            if (result != true)
            {
                return null;
            }

            return dc.SelectedServer.ComputerName;
        }
    }
}
