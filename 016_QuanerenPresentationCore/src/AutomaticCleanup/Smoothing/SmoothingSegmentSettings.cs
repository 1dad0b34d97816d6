/*
 * Editable settings for one SmoothingSegment, copying its enabled flag and its average and maximum
 * deviations. The deviations change only while not Locked; otherwise assignments are dropped
 * silently, though Enabled can still change. GetImmutable turns the current values back into a new
 * SmoothingSegment. Clone round-trips through GetImmutable, keeping the settings source and lock
 * but not any EnabledChanged subscribers.
 */
using System.Reflection;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Smoothing;

[Obfuscation(Exclude = true)]
public class SmoothingSegmentSettings : AutomaticCleanupSettingsBase
{
    private double _avgDeviation;
    private double _maxDeviation;

    public SmoothingSegmentSettings(IPresentationUnitSettings settingsSource, SmoothingSegment smoothingSegment, bool locked)
        : base(settingsSource, locked, smoothingSegment.Enabled)
    {
        _avgDeviation = smoothingSegment.AverageDeviation;
        _maxDeviation = smoothingSegment.MaxDeviation;
    }

    public double AverageDeviation
    {
        get
        {
            return _avgDeviation;
        }
        set
        {
            if (!Locked)
            {
                _avgDeviation = value;
                RaisePropertyChanged(() => AverageDeviation);
            }
        }
    }

    public double MaxDeviation
    {
        get
        {
            return _maxDeviation;
        }
        set
        {
            if (!Locked)
            {
                _maxDeviation = value;
                RaisePropertyChanged(() => MaxDeviation);
            }
        }
    }

    /// <summary>
    /// A snapshot: later edits to this object do not affect the returned segment.
    /// </summary>
    public SmoothingSegment GetImmutable()
    {
        return new SmoothingSegment(Enabled, _avgDeviation, _maxDeviation);
    }

    public SmoothingSegmentSettings Clone()
    {
        SmoothingSegment immutable = GetImmutable();
        return new SmoothingSegmentSettings(SettingsSource, immutable, Locked);
    }
}
