/*
 * Holds the state shared by cleanup settings objects: a unit-settings source and a Locked flag
 * fixed at construction, plus an Enabled flag. Setting Enabled always raises both PropertyChanged
 * and EnabledChanged, even when the value is unchanged, and Locked does not block it.
 */
using System;
using Quaneren.Core;
using Quaneren.Presentation.Core.AutomaticCleanup.Smoothing;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.AutomaticCleanup;

/// <summary>
/// Base class for settings that control automatic cleanup for each pattern type
/// </summary>
public class AutomaticCleanupSettingsBase : ObservableObject
{
    private bool _enabled;

    public AutomaticCleanupSettingsBase(IPresentationUnitSettings settingsSource, bool locked, bool enabled)
    {
        Locked = locked;
        SettingsSource = settingsSource;
        _enabled = enabled;
    }

    public bool Enabled
    {
        get { return _enabled; }
        set
        {
            _enabled = value;
            RaisePropertyChanged(() => Enabled);
            EnabledChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler EnabledChanged;

    public IPresentationUnitSettings SettingsSource { get; }

    public bool Locked { get; }
}
