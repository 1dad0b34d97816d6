/*
 * Command model behind the setup window. It wraps the configuration list in a
 * ConfigurationsSettings built from the unit settings and data, and offers New, Delete and Exit
 * commands, each created once on first access. New and Delete open their dialogs over the window
 * the proxy returns, so the proxy must be able to supply one before either runs. Exit only raises
 * CloseRequested; closing is left to the subscriber.
 */
using System;
using System.Reflection;
using System.Windows;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.AutomaticCleanup.Configurations;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.AutomaticCleanup;

[Obfuscation(Exclude = true)]
class AutomaticReplacementSettings
{
    public AutomaticReplacementSettings(IPresentationUnitSettings unitSettings, AutomaticReplacementConfigurationsSettings data,
                                        RequestWindowReferenceProxy proxy)
    {
        ConfigurationsSettings = new ConfigurationsSettings(unitSettings, data);
        _proxy = proxy;
    }
    private readonly RequestWindowReferenceProxy _proxy;

    public ConfigurationsSettings ConfigurationsSettings
    { get; }

    private RelayCommand _newCommand;
    public RelayCommand NewCommand =>
        _newCommand ?? (_newCommand = new RelayCommand(NewConfig));

    /// <summary>
    /// The new configuration is a copy of the base configuration chosen in the dialog, under the
    /// name entered there; cancelling adds nothing.
    /// </summary>
    private void NewConfig()
    {
        AddConfigurationDialog dlg = new AddConfigurationDialog(ConfigurationsSettings.Configurations);
        if (dlg.ShowDialog(_proxy.GetWindowReference(false)))
        {
            ConfigurationsSettings.AddNewConfigurationFromCopy(dlg.ConfigurationName, 
                                                               dlg.BaseConfiguration, true);
        }
    }

    private RelayCommand _deleteCommand;
    public RelayCommand DeleteCommand =>
        _deleteCommand ?? (_deleteCommand = new RelayCommand(Delete, CanDelete));

    private bool CanDelete()
    {
        return ConfigurationsSettings.CurrentConfiguration != null
               && !ConfigurationsSettings.CurrentConfiguration.Locked;
    }

    /// <summary>
    /// Repeats CanDelete's check because Execute can be called without CanExecute. A missing or
    /// locked configuration is never removed, and only an explicit Yes removes the current one.
    /// </summary>
    private void Delete()
    {
        if (ConfigurationsSettings.CurrentConfiguration == null
            || ConfigurationsSettings.CurrentConfiguration.Locked)
        {
            return;
        }
        const MessageBoxButton button = MessageBoxButton.YesNo;
        var result = UniformMessageBox.ShowConfirmation(_proxy.GetWindowReference(false),
                                                        Properties.Resources.RemoveCurrentConfigurationConfirmation,
                                                        button);
        if (result == MessageBoxResult.Yes)
        {
            ConfigurationsSettings.RemoveConfiguration(ConfigurationsSettings.CurrentConfiguration);
        }
    }

    public event EventHandler CloseRequested;

    private void OnCloseRequested()
    {
        CloseRequested?.Invoke(this, EventArgs.Empty);
    }

    private RelayCommand _exitCommand;
    public RelayCommand ExitCommand =>
        _exitCommand ?? (_exitCommand = new RelayCommand(Exit));

    private void Exit()
    {
        OnCloseRequested();
    }
}
