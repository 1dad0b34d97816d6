using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.MaterialLibrary.Editor.Composition;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.DockingInterface;
using Unity;

namespace Quaneren.MaterialLibrary.Editor
{
    /// <summary>
    /// Interaction logic for LibraryWindowDock.xaml
    /// </summary>
    public partial class LibraryWindowDock
    {
        public static readonly string LibraryChangesSerializationId = "LibraryChanges";
        public static readonly string PropertiesSerializationId = "Properties";
        public static readonly string DebugSerializationId = "Debug";


        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryWindowDock"/> class.
        /// </summary>
        public LibraryWindowDock()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            Loaded += LibraryWindowDock_Loaded;

            DockingManager = ApplicationContainer.Default.Resolve<DockingManager>();
            DockingManager.DockSite = MainDockSite;
            DockingManager.SaveLayoutRequested += DockingManager_SaveLayoutRequested;
            DockingManager.ReloadLayoutRequested += DockingManager_ReloadLayoutRequested;
            DockingManager.ResetLayoutRequested += DockingManager_ResetLayoutRequested;
        }


        public DockingManager DockingManager { get; }
        private readonly DockSiteLayoutSerializer _layoutSerializer = new DockSiteLayoutSerializer();


        public void LoadLayout()
        {
            try
            {
                using (var tuple = FileUtilities.CallabexOpenStream(ApplicationContainer.DockingFile, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    _layoutSerializer.LoadFromStream(tuple.Stream, MainDockSite);
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }


        public bool SaveLayout(bool showError)
        {
            try
            {
                using (var tuple = FileUtilities.CallabexOpenStream(ApplicationContainer.DockingFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    _layoutSerializer.SaveToStream(tuple.Stream, MainDockSite);
                }
                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);

                if (showError)
                {
                    UniformMessageBox.ShowError(exception.Message, MessageBoxButton.OK);
                }
            }

            return false;
        }


        public void ResetLayout()
        {
            try
            {
                var bytes = Properties.Resources.DockLayoutRelease;
                var layout = Encoding.UTF8.GetString(bytes);

                var context = (LibraryWindowContext)Application.Current?.MainWindow?.DataContext;
                var selectedGroupItem = context?.SelectedGroupItem;

                _layoutSerializer.LoadFromString(layout, MainDockSite);

                Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (context != null && selectedGroupItem != null)
                    {
                        context.SelectedGroupItem = selectedGroupItem;
                    }
                }), DispatcherPriority.ApplicationIdle);
                AppSettings.Default.ResetAllGridLengths();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }


        private void DockingManager_SaveLayoutRequested(object sender, EventArgs e)
        {
            SaveLayout(false);
        }


        private void DockingManager_ReloadLayoutRequested(object sender, EventArgs e)
        {
            LoadLayout();
        }


        private void DockingManager_ResetLayoutRequested(object sender, EventArgs e)
        {
            if (UniformMessageBox.ShowConfirmation(Properties.Resources.ResetLayoutConfirmation, MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            ResetLayout();
        }


        private static bool KeepDebugWindows
        {
#if DEBUG || VALIDATION
            get { return true; }
#else
            get { return false; }
#endif
        }


        private void LibraryWindowDock_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= LibraryWindowDock_Loaded;

            if (!File.Exists(ApplicationContainer.DockingFile))
            {
                SaveLayout(true);
            }
            else
            {
                var requiredSerializationIdList = new[]
                {
                    LibraryChangesSerializationId,
                    PropertiesSerializationId
                };

                if (DockingUtilities.ValidateLayoutFile(ApplicationContainer.DockingFile, requiredSerializationIdList))
                {
                    LoadLayout();
                }
                else
                {
                    SaveLayout(true);
                    UniformMessageBox.ShowInformation(Common.UI.Properties.Resources.ToolWindowAutoResetText);
                }
            }

            if (!KeepDebugWindows)
            {
                MainDockSite.ToolWindows.Remove(DebugToolWindow);
            }
        }
    }
}
