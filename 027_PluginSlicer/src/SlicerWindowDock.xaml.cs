/*
 * Hosts the slicer window's dock site and keeps its tool window layout in
 * ApplicationContainer.DockingFile. The constructor binds the dock site to the shared
 * DockingManager and listens for layout reset requests. On first load the layout is read from the
 * file when it validates; otherwise the current layout is written there. ResetLayout rebuilds the
 * layout from XML embedded in the plug-in's resources.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.DockingInterface;
using Plugin.Slicer.Composition;
using Plugin.Slicer.Properties;
using Unity;
using CommonResources = Quaneren.Common.UI.Properties.Resources;

namespace Plugin.Slicer
{
    /// <summary>
    /// Encapsulates the docking of the main windows.
    /// </summary>
    public partial class SlicerWindowDock
    {
        /// <summary>
        /// One serializer is reused for loading, saving and resetting.
        /// </summary>
        private readonly DockSiteLayoutSerializer _layoutSerializer = new DockSiteLayoutSerializer();

        public SlicerWindowDock()
        {
            InitializeComponent();

            // In the designer, the docking manager and event wiring are skipped, leaving only the
            // XAML content.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            Loaded += SlicerWindowDock_Loaded;
            MainDockSite.WindowRegistered += MainDockSite_WindowRegistered;

            DockingManager = ApplicationContainer.Default.Resolve<DockingManager>();
            DockingManager.DockSite = MainDockSite;
            DockingManager.ResetLayoutRequested += DockingManager_ResetLayoutRequested;
        }

        public static readonly string SettingsSerializationId = "Settings";

        public DockingManager DockingManager { get; }

        /// <summary>
        /// Only windows that act as item containers are handled, and any of them that isn't open is
        /// activated when registered.
        /// </summary>
        private static void MainDockSite_WindowRegistered(object sender, ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {
            if (!e.Window.IsContainerForItem)
                return;

            if (!e.Window.IsOpen)
                e.Window.Activate();
        }

        /// <summary>
        /// The reset goes ahead unless the user answers No to the confirmation.
        /// </summary>
        private void DockingManager_ResetLayoutRequested(object sender, EventArgs e)
        {
            if (UniformMessageBox.ShowConfirmation(ApplicationContainer.Default.CurrentWindow,
                    CommonResources.ResetToolWindowLayout) == MessageBoxResult.No) return;

            ResetLayout();
        }

        /// <summary>
        /// Opens the layout file read-only with no sharing, and any exception is shown as an error
        /// message.
        /// </summary>
        public void LoadLayout()
        {
            try
            {
                using (FileUtilities.OpenStreamResult result = FileUtilities.CallabexOpenStream(ApplicationContainer.DockingFile,
                    FileMode.Open, FileAccess.Read, FileShare.None))
                    _layoutSerializer.LoadFromStream(result.Stream, MainDockSite);
            }
            catch (Exception e)
            {
                UniformMessageBox.ShowError(e.Message);
            }
        }

        /// <summary>
        /// FileMode.Create overwrites an existing layout file or creates a new one.
        /// </summary>
        public void SaveLayout()
        {
            try
            {
                using (FileUtilities.OpenStreamResult result = FileUtilities.CallabexOpenStream(ApplicationContainer.DockingFile,
                    FileMode.Create, FileAccess.Write, FileShare.None))
                    _layoutSerializer.SaveToStream(result.Stream, MainDockSite);
            }
            catch (Exception e)
            {
                UniformMessageBox.ShowError(e.Message);
            }
        }

        /// <summary>
        /// Failures here are logged rather than shown, unlike loading and saving.
        /// </summary>
        public void ResetLayout()
        {
            try
            {
                byte[] resourceLayout = Properties.Resources.DockLayout;
                string layoutXml = Encoding.UTF8.GetString(resourceLayout);

                _layoutSerializer.LoadFromString(layoutXml, MainDockSite);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Unsubscribes first so the layout is handled once even if Loaded fires again.
        /// </summary>
        private void SlicerWindowDock_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= SlicerWindowDock_Loaded;

            // With no file yet, the current layout is written out to create it.
            if (!File.Exists(ApplicationContainer.DockingFile))
            {
                SaveLayout();
                return;
            }

            var serializationIds = new[]
            {
                SettingsSerializationId
            };
            // The file counts as valid only if it holds the Settings serialization id. An invalid
            // file is overwritten with the current layout and the user is told it was reset.
            if (DockingUtilities.ValidateLayoutFile(ApplicationContainer.DockingFile, serializationIds))
                LoadLayout();
            else
            {
                SaveLayout();
                UniformMessageBox.ShowInformation(CommonResources.ToolWindowAutoResetText);
            }
        }
    }
}
