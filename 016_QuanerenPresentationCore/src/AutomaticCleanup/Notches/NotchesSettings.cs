/*
 * Holds the editable minimum and maximum of three notch measures for a settings view: slit length,
 * vee width and vee depth. The constructor copies each bound out of an AutomaticReplacementNotches
 * and passes its Enabled flag and the lock to the base class. Each setter writes its field and
 * raises a change only while Locked is false. GetImmutable turns the six fields back into three
 * NotchLimits inside a new AutomaticReplacementNotches.
 */
using System.Reflection;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Notches;

/// <summary>
/// Editable notch recognition limits (slit length, vee width and depth). Values are copied from
/// an immutable AutomaticReplacementNotches and turned back into one on demand.
/// </summary>
[Obfuscation(Exclude = true)]
public class NotchesSettings : AutomaticCleanupSettingsBase
{
    /// <summary>
    /// Each measure keeps its bounds in two separate fields, so the view can bind and change each
    /// bound on its own.
    /// </summary>
    private double _slitNotchLengthMinimum;
    private double _slitNotchLengthMaximum;
    private double _veeNotchWidthMinimum;
    private double _veeNotchWidthMaximum;
    private double _veeNotchDepthMinimum;
    private double _veeNotchDepthMaximum;

    /// <summary>
    /// The notches argument is read only here; later edits touch these fields, not that object.
    /// </summary>
    public NotchesSettings(IPresentationUnitSettings settingsSource, AutomaticReplacementNotches notches, bool locked)
        : base(settingsSource, locked, notches.Enabled)
    {
        // Reads are by member access, so a null notches or a null limit object makes the
        // constructor throw.
        _slitNotchLengthMinimum = notches.SlitNotchLength.Minimum;
        _slitNotchLengthMaximum = notches.SlitNotchLength.Maximum;
        _veeNotchWidthMinimum = notches.VeeNotchWidth.Minimum;
        _veeNotchWidthMaximum = notches.VeeNotchWidth.Maximum;
        _veeNotchDepthMinimum = notches.VeeNotchDepth.Minimum;
        _veeNotchDepthMaximum = notches.VeeNotchDepth.Maximum;
    }

    /// <summary>
    /// While Locked, a new value is dropped and no change is raised.
    /// </summary>
    public double SlitNotchLengthMinimum
    {
        get => _slitNotchLengthMinimum;
        set
        {
            if (!Locked)
            {
                _slitNotchLengthMinimum = value;
                RaisePropertyChanged(() => SlitNotchLengthMinimum);
            }
        }
    }

    /// <summary>
    /// Same lock guard as SlitNotchLengthMinimum. Nothing here checks that a minimum stays at or
    /// below its maximum, so the two setters can be given either order.
    /// </summary>
    public double SlitNotchLengthMaximum
    {
        get => _slitNotchLengthMaximum;
        set
        {
            if (!Locked)
            {
                _slitNotchLengthMaximum = value;
                RaisePropertyChanged(() => SlitNotchLengthMaximum);
            }
        }
    }

    public double VeeNotchWidthMinimum
    {
        get => _veeNotchWidthMinimum;
        set
        {
            if (!Locked)
            {
                _veeNotchWidthMinimum = value;
                RaisePropertyChanged(() => VeeNotchWidthMinimum);
            }
        }
    }

    public double VeeNotchWidthMaximum
    {
        get => _veeNotchWidthMaximum;
        set
        {
            if (!Locked)
            {
                _veeNotchWidthMaximum = value;
                RaisePropertyChanged(() => VeeNotchWidthMaximum);
            }
        }
    }

    public double VeeNotchDepthMinimum
    {
        get => _veeNotchDepthMinimum;
        set
        {
            if (!Locked)
            {
                _veeNotchDepthMinimum = value;
                RaisePropertyChanged(() => VeeNotchDepthMinimum);
            }
        }
    }

    public double VeeNotchDepthMaximum
    {
        get => _veeNotchDepthMaximum;
        set
        {
            if (!Locked)
            {
                _veeNotchDepthMaximum = value;
                RaisePropertyChanged(() => VeeNotchDepthMaximum);
            }
        }
    }

    /// <summary>
    /// Builds a fresh object on each call from the current fields and the base Enabled flag.
    /// </summary>
    public AutomaticReplacementNotches GetImmutable()
    {
        // Order matters: slit length, then vee width, then vee depth, each NotchLimits taking
        // minimum before maximum.
        return new AutomaticReplacementNotches(Enabled,
            new NotchLimits(_slitNotchLengthMinimum, _slitNotchLengthMaximum),
            new NotchLimits(_veeNotchWidthMinimum, _veeNotchWidthMaximum),
            new NotchLimits(_veeNotchDepthMinimum, _veeNotchDepthMaximum));
    }
}
