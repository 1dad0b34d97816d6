using System.ComponentModel;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.PatternSmith.CallabexDiscovery;
using Quaneren.Vision;

namespace Quaneren.PatternSmith
{
    /// <summary>
    /// The main window: the ribbon, the dock of project documents and tool windows, and the status
    /// bar, all bound to the one <see cref="MainWindowContext"/>.
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow(MainWindowContext context)
        {
            DataContext = context;
            InitializeComponent();

            context.InterfaceWithView("MainRibbon", Ribbon);
        }

        /// <summary>
        /// The vision system found on the network, asking the user to pick one when needed.
        /// </summary>
        public IVisionSystemDevice GetDiscoveredVisionSystem()
        {
            return CallabexDiscoveryUtilities.GetDiscoveredVisionSystem(this);
        }

        /// <summary>
        /// Closing asks about unsaved documents first; the application's resources are released
        /// once the window may close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel)
                return;

            var context = (MainWindowContext)DataContext;
            e.Cancel = context.DocumentManager.RaiseClosingMultipleEvent(context.DocumentManager.Documents);
            if (!e.Cancel)
                context.Cleanup();
        }
    }
}
