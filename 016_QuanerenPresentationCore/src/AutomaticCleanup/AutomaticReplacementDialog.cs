/*
 * View model for the automatic-replacement setup window. ShowDialog builds a new
 * AutomaticReplacementSettings from the given data, sharing this object's window-reference proxy,
 * and shows the window modally with this object as DataContext. AcceptCommand stores immutable
 * copies of the configurations in Results, which otherwise stays null. ShowDialog returns false
 * unless the window closes with a true result.
 */
using System.Collections.Generic;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.AutomaticCleanup.Configurations;
using Quaneren.Presentation.Core.AutomaticCleanup.Smoothing;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.AutomaticCleanup;

class AutomaticReplacementDialog
{
    public bool ShowDialog(Window ownerWindow, IPresentationUnitSettings unitSettings, 
                           AutomaticReplacementConfigurationsSettings data, string helpUrl)
    {
        AutomaticReplacement = new AutomaticReplacementSettings(unitSettings, data, RequestWindowReferenceProxy);
        AutomaticReplacementSetupWindow window = new AutomaticReplacementSetupWindow()
        {
            Owner = ownerWindow,
            DataContext = this,
            HelpUrl = helpUrl,
        };

        bool? result = window.ShowDialog();
        if (!result.HasValue)
        {
            return false;
        }
        return result.GetValueOrDefault();
    }

    public IEnumerable<AutomaticReplacementConfiguration> Results { get; private set; }

    public AutomaticReplacementSettings AutomaticReplacement { get; private set; }

    /// <summary>
    /// Empty when no configuration is selected. AutomaticReplacement is null until ShowDialog sets
    /// it, so this must not be read before then.
    /// </summary>
    public string CurrentConfigurationName 
    {
        get
        {
            return AutomaticReplacement.ConfigurationsSettings.CurrentConfiguration != null 
                       ? AutomaticReplacement.ConfigurationsSettings.CurrentConfiguration.Name : "";
        }
    }


    public RequestWindowReferenceProxy RequestWindowReferenceProxy { get; } = new RequestWindowReferenceProxy();

    private RelayCommand _acceptCommand;

    public RelayCommand AcceptCommand =>
        _acceptCommand ?? (_acceptCommand = new RelayCommand(Accept));

    private void Accept()
    {
        Results = AutomaticReplacement.ConfigurationsSettings.ImmutableConfigurations();
    }

    /// <summary>
    /// Matched only by reference identity, since each new object is distinct.
    /// </summary>
    public static readonly object AutomaticReplacementValidationKey = new object();
}
