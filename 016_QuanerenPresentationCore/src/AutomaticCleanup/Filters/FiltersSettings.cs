/*
 * Holds the editable values of the point spacing and inline filters for a settings view. The
 * constructor copies each value out of the AutomaticReplacementFilters it gets and hands that
 * object's Enabled flag and the lock to the base class. Each setter writes its field and raises a
 * change only while Locked is false. GetImmutable packs the current fields and the base Enabled
 * into a new AutomaticReplacementFilters, so edits reach the engine only through that call.
 */
using System.Reflection;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Filters;

/// <summary>
/// Editable point spacing and inline filters. Values are copied from an immutable
/// AutomaticReplacementFilters and turned back into one on demand.
/// </summary>
[Obfuscation(Exclude = true)]
public class FiltersSettings : AutomaticCleanupSettingsBase
{
    /// <summary>
    /// One field per editable value; the first three point spacing fields and the last two inline
    /// fields are grouped again only in GetImmutable.
    /// </summary>
    private bool _rejoinAllPolylines;
    private double _minPointSpacing;
    private double _conditionalMinPointSpacing;
    private double _maxDeviation;
    private double _offsetThreshold;
    private double _ratioThreshold;

    /// <summary>
    /// The filters argument is read only here; later edits change these fields, not that object.
    /// </summary>
    public FiltersSettings(IPresentationUnitSettings settingsSource, AutomaticReplacementFilters filters, bool locked)
        : base(settingsSource, locked, filters.Enabled)
    {
        // Reads are by member access, so a null filters, PointSpacing or Inline makes the
        // constructor throw.
        _rejoinAllPolylines = filters.RejoinAllPolylines;
        _minPointSpacing = filters.PointSpacing.MinPointSpacing;
        _conditionalMinPointSpacing = filters.PointSpacing.ConditionalMinPointSpacing;
        _maxDeviation = filters.PointSpacing.MaxDeviation;
        _offsetThreshold = filters.Inline.OffsetThreshold;
        _ratioThreshold = filters.Inline.RatioThreshold;
    }

    /// <summary>
    /// While Locked, a new value is dropped and no change is raised.
    /// </summary>
    public bool RejoinAllPolylines
    {
        get => _rejoinAllPolylines;
        set
        {
            if (!Locked)
            {
                _rejoinAllPolylines = value;
                RaisePropertyChanged(() => RejoinAllPolylines);
            }
        }
    }

    /// <summary>
    /// Same lock guard as RejoinAllPolylines: with Locked set, assigning 2 leaves the copied value
    /// in place, and GetImmutable still returns the original.
    /// </summary>
    public double MinPointSpacing
    {
        get => _minPointSpacing;
        set
        {
            if (!Locked)
            {
                _minPointSpacing = value;
                RaisePropertyChanged(() => MinPointSpacing);
            }
        }
    }

    public double ConditionalMinPointSpacing
    {
        get => _conditionalMinPointSpacing;
        set
        {
            if (!Locked)
            {
                _conditionalMinPointSpacing = value;
                RaisePropertyChanged(() => ConditionalMinPointSpacing);
            }
        }
    }

    public double MaxDeviation
    {
        get => _maxDeviation;
        set
        {
            if (!Locked)
            {
                _maxDeviation = value;
                RaisePropertyChanged(() => MaxDeviation);
            }
        }
    }

    public double OffsetThreshold
    {
        get => _offsetThreshold;
        set
        {
            if (!Locked)
            {
                _offsetThreshold = value;
                RaisePropertyChanged(() => OffsetThreshold);
            }
        }
    }

    public double RatioThreshold
    {
        get => _ratioThreshold;
        set
        {
            if (!Locked)
            {
                _ratioThreshold = value;
                RaisePropertyChanged(() => RatioThreshold);
            }
        }
    }

    /// <summary>
    /// Builds a fresh object on each call; the fields keep no link to what it returns.
    /// </summary>
    public AutomaticReplacementFilters GetImmutable()
    {
        // Argument order must match the engine constructors: min spacing, conditional min spacing
        // and max deviation, then offset and ratio threshold.
        return new AutomaticReplacementFilters(Enabled, _rejoinAllPolylines,
            new PointSpacingFilter(_minPointSpacing, _conditionalMinPointSpacing, _maxDeviation),
            new InlineFilter(_offsetThreshold, _ratioThreshold));
    }
}
