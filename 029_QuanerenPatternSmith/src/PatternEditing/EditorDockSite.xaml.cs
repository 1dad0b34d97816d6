/*
 * Hosts the pattern editor's docking site and keeps its tool-window layout in a file. The
 * constructor attaches the container-resolved DockingManager to MainDockSite and subscribes to
 * manager and SettingsManager events. On first load it writes the default layout if no file
 * exists. It loads the file if it lists every required window, and otherwise overwrites it and
 * tells the user. SettingsManager can ask to reload or save, and a reset request restores the
 * layout embedded in resources. The cleanup request removes every subscription the constructor
 * made.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Quaneren.Common.UI;
using Quaneren.Core.IO;
using Quaneren.PatternSmith.Composition;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.DockingInterface;
using Unity;
using UniformMessageBox=Quaneren.Presentation.Core.UniformMessageBox;

namespace Quaneren.PatternSmith.PatternEditing
{
    public partial class EditorDockSite : UserControl
    {
        /// <summary>
        /// Serialization IDs of tool windows; all but PerformanceStatistics are checked for in a
        /// saved layout file on load.
        /// </summary>
        public static readonly string EditHistorySerializationId = "EditHistory";
        public static readonly string PatternCollectionSerializationId = "PatternCollection";
        public static readonly string PerformanceStatisticsSerializationId = "PerformanceStatistics";
        public static readonly string EditingToolSerializationId = "EditingTool";
        public static readonly string BackgroundPhotoSerializationId = "BackgroundPhoto";
        public static readonly string SearchSerializationId = "Search";

        #region Private Variables

        private readonly DockSiteLayoutSerializer _layoutSerializer =
            new DockSiteLayoutSerializer();

        #endregion

        #region Constructors

        public EditorDockSite()
        {
            this.InitializeComponent();

            // In the designer, no container lookup or event wiring happens, so DockingManager
            // stays null there.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            this.Loaded += this.EditorDockSite_Loaded;

            this.DockingManager =
                ApplicationContainer.Default.Resolve<DockingManager>(
                    ApplicationContainer.PatternEditingName);
            this.DockingManager.DockSite = this.MainDockSite;
            this.DockingManager.CleanupRequested += this.DockingManager_CleanupRequested;
            this.DockingManager.ResetLayoutRequested += this.DockingManager_ResetLayoutRequested;
            
            // These are static events, so they keep this control reachable until the cleanup
            // handler unsubscribes.
            SettingsManager.LayoutChanged += this.SettingsManager_LayoutChanged;
            SettingsManager.LayoutsSaveRequested += this.SettingsManager_LayoutsSaveRequested;
        }

        private void SettingsManager_LayoutsSaveRequested(object sender, EventArgs e)
        {
            SaveLayout();
        }

        private void SettingsManager_LayoutChanged(object sender, EventArgs e)
        {
            LoadLayout();
        }

        public DockingManager DockingManager { get; }

        #endregion

        #region Public Members

        /// <summary>
        /// FileShare.None blocks other access while reading. On any failure the error is logged and
        /// shown, and the current layout stays in place.
        /// </summary>
        public void LoadLayout()
        {
            try
            {
                FileUtilities.OpenStreamResult result = FileUtilities
                .CallabexOpenStream(ApplicationContainer.PatternEditorDockingLayoutFile, FileMode.Open,
                    FileAccess.Read, FileShare.None);
                using (result)
                {
                    this._layoutSerializer.LoadFromStream(result.Stream, this.MainDockSite);
                }
            }
            catch (Exception ex)
            {
                Quaneren.Core.Logging.Logger.LogException(ex);
                UniformMessageBox.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so the saved layout always replaces the old
        /// one completely.
        /// </summary>
        public void SaveLayout()
        {
            try
            {
                FileUtilities.OpenStreamResult result = FileUtilities
                .CallabexOpenStream(ApplicationContainer.
                        PatternEditorDockingLayoutFile, FileMode.Create,
                    FileAccess.Write, FileShare.None);
                using (result)
                {
                    this._layoutSerializer.SaveToStream(result.Stream, this.MainDockSite);
                }
            }
            catch (Exception ex)
            {
                Quaneren.Core.Logging.Logger.LogException(ex);
                UniformMessageBox.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Undoes every subscription from the constructor and detaches the dock site, so neither
        /// the manager nor the static SettingsManager events keep this control alive.
        /// </summary>
        private void DockingManager_CleanupRequested(object sender, EventArgs e)
        {
            this.DockingManager.DockSite = null;
            this.DockingManager.CleanupRequested -= this.DockingManager_CleanupRequested;
            this.DockingManager.ResetLayoutRequested -= this.DockingManager_ResetLayoutRequested;

            SettingsManager.LayoutChanged -= this.SettingsManager_LayoutChanged;
            SettingsManager.LayoutsSaveRequested -= this.SettingsManager_LayoutsSaveRequested;
        }

        /// <summary>
        /// The confirmation is parented to the currently active window, or none if no window is
        /// active; only an explicit No cancels.
        /// </summary>
        private void DockingManager_ResetLayoutRequested(object sender, EventArgs e)
        {
            if (UniformMessageBox.ShowConfirmation(
                Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive), 
                Properties.Resources.ResetToolWindowLayoutConfirmation, 
                MessageBoxButton.YesNo) 
                == MessageBoxResult.No)
                return;

            ResetLayout();
        }

        /// <summary>
        /// The embedded layout is stored as bytes and decoded as UTF-8 before loading, then saved
        /// so the file matches. Failures here are only logged and not shown.
        /// </summary>
        private void ResetLayout()
        {
            try
            {
                var layout = Properties.Resources.EditorDockSite;

                var layoutString =  System.Text.Encoding.UTF8.GetString(layout);

                this._layoutSerializer.LoadFromString(layoutString, this.MainDockSite);
                SaveLayout();
            }
            catch (Exception ex)
            {
                Quaneren.Core.Logging.Logger.LogException(ex);
            }
        }

        private static bool KeepDebugWindows
        {
            get { return false; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Unsubscribes at once because WPF can raise Loaded again, for example after re-parenting,
        /// and the layout should only be restored once.
        /// </summary>
        private void EditorDockSite_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= this.EditorDockSite_Loaded;

            if (!File.Exists(ApplicationContainer.PatternEditorDockingLayoutFile))
            {
                this.SaveLayout(); // this will just save the default layout for the first time
            }
            else
            {
                var requiredWindows = new[]
                    { EditHistorySerializationId, PatternCollectionSerializationId, EditingToolSerializationId, BackgroundPhotoSerializationId, SearchSerializationId };

                // PerformanceStatistics is left out of the required list because that window is
                // removed below anyway.
                var validLayoutFile = DockingUtilities.ValidateLayoutFile(
                    ApplicationContainer.PatternEditorDockingLayoutFile,
                    requiredWindows);

                if (validLayoutFile)
                {
                    this.LoadLayout();
                }
                else
                {
                    // Saves the layout currently in the dock site, which at this point is the
                    // default from XAML, over the outdated file.
                    this.SaveLayout(); // this will just save the default layout since its outdated
                    UniformMessageBox.ShowInformation(Quaneren.Common.UI.Properties.Resources.ToolWindowAutoResetText);
                }
            }

            // KeepDebugWindows always returns false, so the performance statistics window is
            // always removed after the layout is applied.
            if (!KeepDebugWindows)
            {
                this.MainDockSite.ToolWindows.Remove(this.PerformanceStatisticsToolWindow);
            }
        }

        // Whenever a window is registered into the dock site, this method will be called
        private void DockSite_OnWindowRegistered(object sender, DockingWindowEventArgs e)
        {
            // If the window is shown inside the document well, and is not yet open, this 
            // will activate the window (causing a part to display)
            if (e.Window.IsContainerForItem && !e.Window.IsOpen)
                e.Window.Activate();
        }

        #endregion
    }
}
