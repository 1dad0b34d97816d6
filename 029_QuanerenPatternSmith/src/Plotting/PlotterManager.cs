/*
 * View model that owns the list of plotter machines and the selected one, loading both from the
 * device pool and the saved settings and writing changes back. Add, remove and property edits
 * build a new collection, save it to the device pool, then publish it through Plotters and set the
 * selection through Plotter. The Plotter setter is where pickup projectors are switched, the
 * selected Id is persisted and PlotterChanged is raised. Changes made elsewhere to the saved
 * plotters arrive through SettingsManager.PlottersChanged and reload the list, with reselection
 * deferred to the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Quaneren.Common.UI.CallabexDiscovery;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Plotting;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.UI;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.PatternSmith.ProjectEditing.Nesting;
using Quaneren.PatternSmith.Composition;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Vision;
using Quaneren.PatternSmith.Properties;
using Resources = Quaneren.PatternSmith.Properties.Resources;
using Application = System.Windows.Application;
using MessageBoxButton = System.Windows.MessageBoxButton;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;
using Forms = System.Windows.Forms;

namespace Quaneren.PatternSmith.Plotting
{
    public class PlotterManager : ObservableObject, IPlotterSource
    {
        readonly SettingsPersistedPlotterSource _persistedPlotterSource;
        MachineVersionList _versionList;
        PlotterCollection _plotters;
        Plotter _plotter;
        RelayCommand _addCommand;
        RelayCommand _removeCommand;
        RelayCommand _importCommand;
        RelayCommand _exportCommand;
        RelayCommand _showPropertiesCommand;
        /// <summary>
        /// Last file chosen in the import or export dialog, offered as the starting name the next
        /// time either dialog opens.
        /// </summary>
        string _impExpFilename = "PS";

        public event EventHandler PlotterChanged;

        public PlotterManager(SettingsPersistedPlotterSource persistedPlotterSource)
        {
            if (persistedPlotterSource == null)
            {
                throw new NullReferenceException("persistedPlotterSource");
            }

            _persistedPlotterSource = persistedPlotterSource;

            try
            {
                _plotters = PlotterFactory.LoadDevicePool();
                // Resolved against the list just loaded; a saved Id that matches none of its
                // plotters gives null.
                _plotter = GetPersistedPlotter();
            }
            catch (System.IO.IOException ex)
            {
                // On a load failure the default plotters are used and _plotter stays null, so no
                // machine starts out selected.
                _plotters = PlotterFactory.CreateDefaultPlotters();
                UniformMessageBox.ShowError(ex.Message);
            }
            catch (Exception ex)
            {
                _plotters = PlotterFactory.CreateDefaultPlotters();
                UniformMessageBox.ShowError(string.Format(Resources.LoadPlotterConfigurationInternalError, ex.Message));
            }

            // Subscribed after loading, so later changes to the saved plotters reload this
            // instance's list.
            SettingsManager.PlottersChanged += SettingsManager_OnPlottersChanged;
        }

        private void SettingsManager_OnPlottersChanged(object sender, EventArgs e)
        {
            // The list is replaced at once, while the selection is applied later at Background
            // priority; the saved Id is read now, before that deferred step.
            Plotters = PlotterFactory.LoadDevicePool();
            var defaultPlotterId = AppSettings.Default.SelectedPlotter;
            
            // Don't change the selected plotter while the UI is item is being updated
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                Plotter = Plotters.FirstOrDefault(p => p.Id == defaultPlotterId) ??
                          (Plotters.Count > 0 ? Plotters.First() : null)), DispatcherPriority.Background);
        }

        Plotter GetPersistedPlotter()
        {
            if (null == _plotters)
            {
                return null;
            }

            var plotterId = _persistedPlotterSource.Load();
            // Guid.Empty is stored for no selection (see the Plotter setter), so it maps straight
            // to null without a search.
            return plotterId == Guid.Empty ? null : _plotters.FirstOrDefault(p => p.Id == plotterId);
        }

        void SavePlotters(Plotter remove, Plotter add)
        {
            if (null == remove && null == add)
            {
                return;
            }

            // Changes go to a copy, so _plotters is left untouched if saving throws.
            var plotters = new PlotterCollection(_plotters);

            // Removing before adding lets one call replace a plotter with its edited version;
            // ShowProperties, for example, passes the current plotter as remove and the edited one
            // as add.
            if (null != remove)
            {
                plotters.Remove(remove);
            }

            if (null != add)
            {
                plotters.Add(add);
            }

            try
            {
                // Written to disk before anything is published; an exception here skips both the
                // list and selection updates and only shows the error.
                PlotterFactory.SaveDevicePool(plotters);

                // The list changes first, so a selector bound to both shows the new selection
                // among the listed machines.
                Plotters = plotters;

                // The added plotter is selected; otherwise the first one remaining; otherwise
                // none. Removing the selected plotter from three, for example, selects the first
                // of the two left.
                if (null != add)
                {
                    Plotter = add;
                }
                else if (plotters.Any())
                {
                    Plotter = plotters.First();
                }
                else
                {
                    Plotter = null;
                }
            }
            catch (System.IO.IOException ex)
            {
                UniformMessageBox.ShowError(ex.Message);
            }
            catch (Exception ex)
            {
                UniformMessageBox.ShowError(string.Format(Resources.SavePlotterConfigurationInternalError, ex.Message));
            }
        }

        /// <summary>
        /// With a null oldPlotter this only adds, with a null newPlotter it only removes, and with
        /// both null nothing changes.
        /// </summary>
        public void ReplacePlotter(Plotter oldPlotter, Plotter newPlotter)
        {
            SavePlotters(oldPlotter, newPlotter);
        }

        void Add()
        {
            var dialog = new DiscoveryDialog(ApplicationContainer.MainWindow, AppSettings.Default, VersionList);

            dialog.ShowDialog();

            // If the dialog closes without a discovered plotter, the list stays as it is.
            if (dialog.DiscoveredPlotter == null)
                return;

            SavePlotters(null, dialog.DiscoveredPlotter);
        }

        bool CanRemove()
        {
            // The Plotter setter raises RemoveCommand.RaiseCanExecuteChanged, so this check is
            // re-evaluated when the selection changes.
            return null != Plotter;
        }

        void Remove()
        {
            // Reached only through RemoveCommand, whose CanRemove check ensures Plotter is set
            // here.
            if (UniformMessageBox.ShowConfirmation(
                string.Format(Resources.RemovePlotterConfiguration, Plotter.ConnectionInfo.Name), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                SavePlotters(Plotter, null);
            }
        }

        bool CanShowProperties()
        {
            return null != Plotter;
        }

        void ShowProperties()
        {
            var edited = PlotterPropertiesDialog.Show(ApplicationContainer.MainWindow, Plotter, AppSettings.Default, VersionList);
            // A null result leaves everything unchanged. Otherwise the edited plotter replaces the
            // current one. If it keeps the same Id, the Plotter setter takes its same-Id branch,
            // which neither switches projectors nor saves the Id.
            if (edited != null)
            {
                SavePlotters(Plotter, edited);
            }
        }

        void Import()
        {
            var dialog = new Forms.OpenFileDialog
            {
                DefaultExt = "plotters",
                FileName = FileUtilities.ValidateOpenSaveFileName(_impExpFilename),
                Filter = string.Format("{0}|*.plotters", Resources.PlotterConfigurationsExportName),
                FilterIndex = 1,
                Title = Resources.PlotterConfigurationsImportTitle
            };

            if (dialog.ShowDialog() == Forms.DialogResult.OK)
            {
                try
                {
                    // Remembered before loading, so a failed import still offers this file next
                    // time.
                    _impExpFilename = dialog.FileName;

                    PlotterCollection imported = PlotterFactory.Load(_impExpFilename);

                    // The imported set replaces the whole device pool rather than being merged
                    // into it.
                    PlotterFactory.SaveDevicePool(imported);

                    Plotters = imported;

                    // An existing selection is kept; the first imported plotter is chosen only
                    // when none is selected.
                    if (Plotters.Count > 0 && (Plotter == null))
                    {
                        Plotter = Plotters.First();
                    }
                }
                catch (System.IO.IOException ex)
                {
                    UniformMessageBox.ShowError(ex.Message);
                }
                catch (Exception ex)
                {
                    UniformMessageBox.ShowError(string.Format(Resources.ImportPlotterConfigurationInternalError,
                                                              ex.Message));
                }
            }
        }

        bool CanExport()
        {
            // Re-evaluated when the Plotters setter raises ExportCommand.RaiseCanExecuteChanged.
            return _plotters.Count > 0;
        }

        void Export()
        {
            var dialog = new Forms.SaveFileDialog
            {
                DefaultExt = "plotters",
                FileName = FileUtilities.ValidateOpenSaveFileName(_impExpFilename),
                Filter = string.Format("{0}|*.plotters", Resources.PlotterConfigurationsExportName),
                FilterIndex = 1,
                Title = Resources.PlotterConfigurationsExportTitle
            };

            if (dialog.ShowDialog() == Forms.DialogResult.OK)
            {
                _impExpFilename = dialog.FileName;
                try
                {
                    PlotterFactory.Save(_plotters, _impExpFilename);
                }
                catch (System.IO.IOException ex)
                {
                    UniformMessageBox.ShowError(ex.Message);
                    // A failed write deletes the target file, so a partial export is not left
                    // behind.
                    FileUtilities.DeleteFile(_impExpFilename);
                }
                catch (Exception ex)
                {
                    UniformMessageBox.ShowError(string.Format(Resources.ExportPlotterConfigurationInternalError,
                                                              ex.Message));
                    FileUtilities.DeleteFile(_impExpFilename);
                }
            }
        }

        public PlotterCollection Plotters
        {
            get => _plotters;
            private set
            {
                _plotters = value;

                RaisePropertyChanged(() => Plotters);

                ExportCommand.RaiseCanExecuteChanged();
            }
        }

        public Plotter Plotter
        {
            get => _plotter;
            set
            {
                // Two non-null plotters count as different only by Id; when either side is null,
                // the references are compared. For example, going from null to a plotter or from a
                // plotter to null enters this branch, while two objects with the same Id skip it.
                if ((value != null && _plotter != null) ? !_plotter.Id.Equals(value.Id) : _plotter != value)
                {
                    // Called before _plotter is assigned, because it needs the outgoing plotter to
                    // decide what to shut down.
                    SwitchProjector(_plotter, value);
                    _plotter = value;

                    RaisePropertyChanged(() => Plotter);

                    RemoveCommand.RaiseCanExecuteChanged();

                    OnPlotterChanged();

                    // A null selection is stored as Guid.Empty, which GetPersistedPlotter reads
                    // back as no plotter.
                    _persistedPlotterSource.Save(_plotter?.Id ?? Guid.Empty);
                }
                else if (!ReferenceEquals(_plotter, value))
                {
                    // Same id but a different object: keep the current instance from the list,
                    // and let open documents pick up its edited settings.
                    _plotter = value;

                    RaisePropertyChanged(() => Plotter);

                    // Unlike the branch above, this raises PlotterChanged without switching
                    // projectors, refreshing RemoveCommand or saving the Id.
                    OnPlotterChanged();
                }
            }
        }

        private static void SwitchProjector(Plotter oldPlotter, Plotter newPlotter)
        {
            // Shutdown requires that the old plotter's pickup projector is enabled, has an address
            // and is currently active.
            var shutdown = oldPlotter != null &&
                           oldPlotter.IsPickupProjectorEnabled &&
                           !string.IsNullOrEmpty(oldPlotter.MachineInfo.ProjectorIpAddress) &&
                           ProjectorManager.IsActive(oldPlotter.MachineInfo.ProjectorIpAddress);
            // Startup does not check whether the new projector is already active, so if both
            // plotters share a projector address it is shut down and then started again.
            var startup = newPlotter != null &&
                           newPlotter.IsPickupProjectorEnabled &&
                           !string.IsNullOrEmpty(newPlotter.MachineInfo.ProjectorIpAddress);

            if (shutdown)
            {
                CallabexProjectorsUtilities.ShutdownProjector(ApplicationContainer.MainWindow, oldPlotter.MachineInfo.ProjectorIpAddress, true);
            }
            

            if (startup)
            {
                CallabexProjectorsUtilities.StartupProjector(ApplicationContainer.MainWindow, newPlotter.MachineInfo.ProjectorIpAddress, true);
            }
        }

        void OnPlotterChanged()
        {
            PlotterChanged?.Invoke(this, new EventArgs());
        }

        public double PlotterTableLength
        {
            get
            {
                // Only a rectangular plotter supplies its own length; any other plotter, or none,
                // falls back to the nesting length from the project settings.
                if (_plotter is RectangularPlotter rectangular)
                {
                    return rectangular.Length;
                }

                return AppSettings.Default.ProjectSettings.GetChildSettings<NestSettings>().NestingLength;
            }
        }

        public double GetDefaultMaterialLength()
        {
            // A conveyor plotter uses the conveyor override; with no plotter the comparison with
            // true is false, and the table length is used.
            if (Plotter?.IsConveyor == true)
            {
                return AppSettings.Default.ProjectSettings.GetChildSettings<NestSettings>().ConveyorNestLengthOverride;
            }

            return PlotterTableLength;
        }

        public MachineVersionList VersionList
        {
            get
            {
                // Loaded once on first use; on failure an empty list is cached and the error
                // logged, so loading is not retried.
                if (_versionList == null)
                {
                    try
                    {
                        _versionList = MachineVersionList.LoadInternalXml();
                    }
                    catch (Exception ex)
                    {
                        _versionList = new MachineVersionList();
                        Logger.LogDebugMessage("[MachineVersionList ]", string.Format("Internal error while loading plotter versions:\r{0}", ex.Message));
                    }
                }

                return _versionList;
            }
        }

        public RelayCommand AddCommand
        {
            // Each command is created on first access and reused afterwards; Add and Import have
            // no CanExecute check.
            get { return _addCommand ?? (_addCommand = new RelayCommand(Add)); }
        }

        public RelayCommand RemoveCommand
        {
            get { return _removeCommand ?? (_removeCommand = new RelayCommand(Remove, CanRemove)); }
        }

        public RelayCommand ImportCommand
        {
            get { return _importCommand ?? (_importCommand = new RelayCommand(Import)); }
        }

        public RelayCommand ExportCommand
        {
            get { return _exportCommand ?? (_exportCommand = new RelayCommand(Export, CanExport)); }
        }

        public RelayCommand ShowPropertiesCommand
        {
            get { return _showPropertiesCommand ?? (_showPropertiesCommand = new RelayCommand(ShowProperties, CanShowProperties)); }
        }
    }
}
