using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.Documents;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.PatternSmith.Toolbox;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;

namespace Quaneren.PatternSmith
{
    public partial class MainWindowDock
    {
        private static void MainDockSite_WindowRegistered(object sender, DockingWindowEventArgs e)
        {
            // A document asks for its pattern or nest properties when the user views them from an
            // editor; the tool window that shows them is brought to the front.
            if (e.Window.Content is ProjectDocument projectDocument)
            {
                projectDocument.PatternActivationRequested += (s, a) => ActivateToolWindow(PatternPropertiesSerializationId);
                projectDocument.NestPropertiesActivationRequested += (s, a) => ActivateToolWindow(NestPropertiesSerializationId);
            }

            if (e.Window.IsContainerForItem && !e.Window.IsOpen)
                e.Window.Activate();
        }

        private static void ActivateToolWindow(string serializationId)
        {
            ApplicationContainer.Default.Resolve<DockingManager>(ApplicationContainer.ProjectEditingName).ActivateToolWindow(serializationId);
        }

        private static void MainDockSite_WindowActivated(object sender, DockingWindowEventArgs e)
        {
            if (!(e.Window.Content is Document document))
                return;

            var documentManager = ApplicationContainer.Default.Resolve<DocumentManager>();
            if (documentManager.ActiveDocument is ProjectDocument projectDocument && projectDocument.EditingMode == EditingMode.UsingExternalEditor)
            {
                var dockSite = (DockSite)sender;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // defer activating document until editing mode changes
                    var documentWindow = dockSite.Documents.FirstOrDefault(d => d.Content.References(projectDocument));
                    if (documentWindow != null && !documentWindow.IsActive)
                        documentWindow.Activate(true);
                }), DispatcherPriority.Background);
            }
            else
                documentManager.ActiveDocument = document;
        }

        private static void MainDockSite_WindowsClosing(object sender, DockingWindowsEventArgs e)
        {
            if (!(sender is DockSite))
                return;

            var documentManager = ApplicationContainer.Default.Resolve<DocumentManager>();
            var documents = e.Windows.Select(w => w.Content).OfType<Document>().ToList();

            if (documents.Count == 0)
                return;

            e.Cancel = documents.Count > 1 ? documentManager.RaiseClosingMultipleEvent(documents) : documentManager.RaiseClosingEvent(documents[0]);
        }

        private static void MainDockSite_WindowsClosed(object sender, DockingWindowsEventArgs e)
        {
            if (!(sender is DockSite dockSite))
                return;

            var documentManager = ApplicationContainer.Default.Resolve<DocumentManager>();
            foreach (ContentControl contentControl in e.Windows.Cast<DockingWindow>())
            {
                if (contentControl.Content is Document document)
                {
                    documentManager.RaiseClosedEvent(document);
                    // The closed document leaves the manager, so it is no longer open (nor saved,
                    // auto-saved or offered) anywhere.
                    documentManager.Documents.Remove(document);
                }

                if (dockSite.Documents.Count == 0)
                    documentManager.ActiveDocument = null;
                else
                {
                    var activeDocument = dockSite.Documents.FirstOrDefault(d => d.IsSelected);
                    documentManager.ActiveDocument = activeDocument?.Content as Document;
                }

                if (contentControl.Content is Core.ObservableObject o)
                    o.Cleanup();
            }
        }

        public void LoadLayout()
        {
            try
            {
                using (var result = FileUtilities.CallabexOpenStream(ApplicationContainer.MainWindowDockingLayoutFile, FileMode.Open, FileAccess.Read, FileShare.None))
                    _layoutSerializer.LoadFromStream(result.Stream, MainDockSite);
            }
            catch (Exception ex)
            {
                Quaneren.Core.Logging.Logger.LogException(ex);
                UniformMessageBox.ShowError(ex.Message);
            }
        }

        public void SaveLayout()
        {
            try
            {
                using (var result = FileUtilities.CallabexOpenStream(ApplicationContainer.MainWindowDockingLayoutFile, FileMode.Create, FileAccess.Write, FileShare.None))
                    _layoutSerializer.SaveToStream(result.Stream, MainDockSite);
            }
            catch (Exception ex)
            {
                Quaneren.Core.Logging.Logger.LogException(ex);
                UniformMessageBox.ShowError(ex.Message);
            }
        }

        public void ResetLayout()
        {
            try
            {
                var layoutAsBytes = Properties.Resources.MainWindowDock;
                var layoutAsString = Encoding.UTF8.GetString(layoutAsBytes);
                _layoutSerializer.LoadFromString(layoutAsString, MainDockSite);

                SaveLayout();

                AppSettings.Default.ResetAllGridLengths();
            }
            catch (Exception ex)
            {
                Quaneren.Core.Logging.Logger.LogException(ex);
            }
        }

        private void DockingManager_ActivateDocumentRequested(object sender, System.EventArgs<object> e)
        {
            MainDockSite.Documents.Where(d => d.Content != null && d.Content.References(e.Value)).FirstOrDefault()?.Activate(true);
        }

        private void DockingManager_ResetLayoutRequested(object sender, System.EventArgs e)
        {
            if (ApplicationContainer.Default.Resolve<DocumentManager>().Documents.Any())
            {
                UniformMessageBox.ShowWarning(Properties.Resources.CloseAllDocumentsBeforeResettingLayout);
                return;
            }

            if (UniformMessageBox.ShowConfirmation(Properties.Resources.ResetLayoutConfirmation) == MessageBoxResult.No)
                return;

            ResetLayout();
        }

        private void MainWindowDock_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= MainWindowDock_Loaded;

            if (!File.Exists(ApplicationContainer.MainWindowDockingLayoutFile))
                SaveLayout();
            else
            {
                var requiredDockingWindows = new[]
                {
                    EditHistorySerializationId,
                    ToolboxSerializationId,
                    PatternPropertiesSerializationId,
                    NestPropertiesSerializationId,
                };

                if (DockingUtilities.ValidateLayoutFile(ApplicationContainer.MainWindowDockingLayoutFile, requiredDockingWindows))
                    LoadLayout();
                else
                    SaveLayout();
            }

            if (!KeepDebugWindows)
                MainDockSite.ToolWindows.Remove(PerformanceToolWindow);

            MainDockSite.MdiKind = AppSettings.Default.MdiKind;
        }

        #region RelayCommands
        private void CloseAll()
        {
            MainDockSite.CloseAllDocuments();
        }

        private bool CanCloseAll()
        {
            var documentManager = ApplicationContainer.Default.Resolve<DocumentManager>();
            if (MainDockSite.Documents.Count > 0 && documentManager.ActiveDocument is ProjectDocument projectDocument)
                return projectDocument.EditingMode != EditingMode.UsingExternalEditor;
            return false;
        }

        private void ChangeWorkspaceHost()
        {
            AppSettings.Default.MdiKind = (AppSettings.Default.MdiKind == MdiKind.Tabbed ? MdiKind.Standard : MdiKind.Tabbed);
            MainDockSite.MdiKind = AppSettings.Default.MdiKind;
        }

        private void CascadeDocuments()
        {
            MainDockSite.CascadeDocuments();
        }

        private void TileDocuments(TileMode orientation)
        {
            switch (orientation)
            {
                case TileMode.Horizontal:
                    MainDockSite.TileDocumentsHorizontally();
                    break;
                case TileMode.Vertical:
                    MainDockSite.TileDocumentsVertically();
                    break;
            }
        }
        #endregion

        #region Public properties here
        public DockingManager DockingManager { get; }
        #endregion

        #region Constructors here
        public MainWindowDock()
        {
            InitializeComponent();

            // don't register events when in the designer
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            Loaded += MainWindowDock_Loaded;

            MainDockSite.WindowRegistered += MainDockSite_WindowRegistered;
            MainDockSite.WindowActivated += MainDockSite_WindowActivated;
            MainDockSite.WindowsClosing += MainDockSite_WindowsClosing;
            MainDockSite.WindowsClosed += MainDockSite_WindowsClosed;

            MainDockSite.MdiKind = AppSettings.Default.MdiKind;

            ToolboxToolWindow.DataContext = ApplicationContainer.Default.Resolve<ToolboxGroups>();

            DockingManager = ApplicationContainer.Default.Resolve<DockingManager>(ApplicationContainer.ProjectEditingName);
            DockingManager.DockSite = MainDockSite;
            DockingManager.CloseAllCommand = new RelayCommand(CloseAll, CanCloseAll, false);
            DockingManager.ChangeWorkspaceHostCommand = new RelayCommand(ChangeWorkspaceHost, false);
            DockingManager.CascadeDocumentsCommand = new RelayCommand(CascadeDocuments, false);
            DockingManager.TileDocumentsCommand = new RelayCommand<TileMode>(TileDocuments, false);
            DockingManager.ActivateDocumentRequested += DockingManager_ActivateDocumentRequested;
            DockingManager.ResetLayoutRequested += DockingManager_ResetLayoutRequested;

            SettingsManager.LayoutChanged += SettingsManager_LayoutChanged;
            SettingsManager.LayoutsSaveRequested += SettingsManager_LayoutsSaveRequested;
        }

        private void SettingsManager_LayoutsSaveRequested(object sender, EventArgs e)
        {
            SaveLayout();
        }

        private void SettingsManager_LayoutChanged(object sender, EventArgs e)
        {
            if (ApplicationContainer.Default.Resolve<DocumentManager>().Documents.Any())
                return;

            LoadLayout();
        }
        #endregion

        #region Static members here
        private static bool KeepDebugWindows
        {
            get
            {
                var keepDebugWindows = false;

#if DEBUG
                keepDebugWindows = true;
#endif

                return keepDebugWindows;
            }
        }
        #endregion

        public static readonly string EditHistorySerializationId = "EditHistory";
        public static readonly string PerformanceStatisticsSerializationId = "PerformanceStatistics";
        public static readonly string ToolboxSerializationId = "Toolbox";
        public static readonly string PatternPropertiesSerializationId = "PatternProperties";
        public static readonly string NestPropertiesSerializationId = "NestProperties";
        private readonly DockSiteLayoutSerializer _layoutSerializer = new DockSiteLayoutSerializer();
    }
}
