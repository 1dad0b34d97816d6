/*
 * Manages the window's docking site. On construction it hands its dock site to the DockingManager
 * resolved from the shared container and listens for reset requests. On first load it restores the
 * layout file if that file passes validation. Otherwise it writes the current layout to the file.
 * Save and load both use ApplicationContainer.DockingFile, and a reset reloads a default layout
 * stored as an embedded resource.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using ActiproSoftware.Windows.Serialization;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.DockingInterface;
using Plugin.Revolver.Composition;
using Unity;

namespace Plugin.Revolver
{
    /// <summary>
    /// Interaction logic for MainWindowDock.xaml
    /// </summary>
    public partial class MainWindowDock : UserControl
    {
        /// <summary>
        /// The Settings tool window's id, and the only id checked when the saved layout file is
        /// validated.
        /// </summary>
        public static readonly string SettingsSerializationId = "Settings";

        /// <summary>
        /// One serializer instance is shared by load, save and reset.
        /// </summary>
        private readonly DockSiteLayoutSerializer _layoutSerializer = new DockSiteLayoutSerializer();

        public MainWindowDock()
        {
            InitializeComponent();

            // In design mode no Loaded handler or container lookup is wired, so the designer never
            // resolves a DockingManager.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            Loaded += MainWindowDock_Loaded;

            DockingManager = ApplicationContainer.Default.Resolve<DockingManager>();
            // Giving the shared manager this dock site ties its reset requests and other users to
            // this control's layout.
            DockingManager.DockSite = MainDockSite;

            DockingManager.ResetLayoutRequested += DockingManager_ResetLayoutRequested;
        }

        public DockingManager DockingManager { get; }

        private void DockingManager_ResetLayoutRequested(object sender, EventArgs e)
        {
            var result = UniformMessageBox.ShowConfirmation(ApplicationContainer.MainWindow, Properties.Resources.ResetToolWindowLayout, MessageBoxButton.YesNo);
            // Any answer other than No resets the layout.
            if (result == MessageBoxResult.No) return;
            ResetLayout();
        }

        public void LoadLayout()
        {
            try
            {
                // Any failure, such as a missing, locked or malformed file, is logged and shown,
                // and the layout already on screen stays as it is.
                using (var result =
                       FileUtilities.CallabexOpenStream(ApplicationContainer.DockingFile, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    _layoutSerializer.LoadFromStream(result.Stream, MainDockSite);
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                UniformMessageBox.ShowError(exception.Message);
            }
        }

        public void SaveLayout()
        {
            try
            {
                // FileMode.Create truncates an existing file, so the file holds only the most
                // recent layout.
                using (var result =
                       FileUtilities.CallabexOpenStream(ApplicationContainer.DockingFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    _layoutSerializer.SaveToStream(result.Stream, MainDockSite);
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                UniformMessageBox.ShowError(exception.Message);
            }
        }

        /// <summary>
        /// Unlike load and save, a failure here is only logged and the user sees no message.
        /// </summary>
        public void ResetLayout()
        {
            try
            {
                var data = Properties.Resources.MainWindowDock;
                // The resource is raw bytes and must be decoded as UTF-8 text before the
                // serializer can parse it as XML.
                var xmlString = System.Text.Encoding.UTF8.GetString(data);

                _layoutSerializer.LoadFromString(xmlString, MainDockSite);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        private void MainWindowDock_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the restore run once, even if the control is later re-added to
            // the visual tree and raises Loaded again.
            Loaded -= MainWindowDock_Loaded;

            if (!File.Exists(ApplicationContainer.DockingFile))
            {
                // With no file yet, the layout defined in XAML is saved so later runs have a file
                // to restore.
                SaveLayout();
                return;
            }

            var toolWindowIds = new[]
            {
                SettingsSerializationId,
            };

            // The check compares the file against the expected tool-window ids, so a layout
            // missing the Settings window is rejected.
            if (DockingUtilities.ValidateLayoutFile(ApplicationContainer.DockingFile, toolWindowIds))
            {
                LoadLayout();
            }
            else
            {
                // The layout file is invalid. Save default layout and show a message.
                SaveLayout();
                UniformMessageBox.ShowInformation(Quaneren.Common.UI.Properties.Resources.ToolWindowAutoResetText);
            }
        }
    }
}
