/*
 * Holds the editable smoothing options for a settings view: the replacement modes, arc options and
 * four nested segment settings for lines, fillets, arcs and curves. The constructor copies the
 * scalar values out of an AutomaticReplacementSmoothing and builds one SmoothingSegmentSettings
 * per group, with the same settings source and lock. Setters write their field and raise a change
 * only while Locked is false. GetImmutable asks each segment group for its own immutable value and
 * combines them with the scalars into a new AutomaticReplacementSmoothing.
 */
using System.Reflection;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Smoothing;

/// <summary>
/// Editable smoothing options with one segment group per kind of geometry. Values are copied
/// from an immutable AutomaticReplacementSmoothing and turned back into one on demand.
/// </summary>
[Obfuscation(Exclude = true)]
public class SmoothingSettings : AutomaticCleanupSettingsBase
{
    /// <summary>
    /// Scalar options only; the per-geometry values live in the four segment settings objects.
    /// </summary>
    private AutomaticReplacementSmoothing.ReplaceMode _replacementMode;
    private bool _replaceArcsWithCurves;
    private AutomaticReplacementSmoothing.ReplaceMode _arcReplacementMode;
    private bool _joinArcs;
    private double _arcJoinTolerance;

    /// <summary>
    /// The smoothing argument is read only here; later edits change these fields and the segment
    /// objects, not that object.
    /// </summary>
    public SmoothingSettings(IPresentationUnitSettings settingsSource, AutomaticReplacementSmoothing smoothing, bool locked)
        : base(settingsSource, locked, smoothing.Enabled)
    {
        _replacementMode = smoothing.ReplacementMode;
        _replaceArcsWithCurves = smoothing.ReplaceArcsWithCurves;
        _arcReplacementMode = smoothing.ArcReplacementMode;
        _joinArcs = smoothing.JoinArcs;
        _arcJoinTolerance = smoothing.ArcJoinTolerance;

        // Each group gets the same locked flag, so the whole tree starts with one lock state.
        Lines = new SmoothingSegmentSettings(settingsSource, smoothing.Lines, locked);
        Fillets = new SmoothingSegmentSettings(settingsSource, smoothing.Fillets, locked);
        Arcs = new SmoothingSegmentSettings(settingsSource, smoothing.Arcs, locked);
        Curves = new SmoothingSegmentSettings(settingsSource, smoothing.Curves, locked);
    }

    /// <summary>
    /// Get-only: the four groups are created once in the constructor and edited in place, never
    /// replaced.
    /// </summary>
    public SmoothingSegmentSettings Lines { get; }
    public SmoothingSegmentSettings Fillets { get; }
    public SmoothingSegmentSettings Arcs { get; }
    public SmoothingSegmentSettings Curves { get; }

    /// <summary>
    /// While Locked, a new value is dropped and no change is raised.
    /// </summary>
    public AutomaticReplacementSmoothing.ReplaceMode ReplacementMode
    {
        get => _replacementMode;
        set
        {
            if (!Locked)
            {
                _replacementMode = value;
                RaisePropertyChanged(() => ReplacementMode);
            }
        }
    }

    public bool ReplaceArcsWithCurves
    {
        get => _replaceArcsWithCurves;
        set
        {
            if (!Locked)
            {
                _replaceArcsWithCurves = value;
                RaisePropertyChanged(() => ReplaceArcsWithCurves);
            }
        }
    }

    public AutomaticReplacementSmoothing.ReplaceMode ArcReplacementMode
    {
        get => _arcReplacementMode;
        set
        {
            if (!Locked)
            {
                _arcReplacementMode = value;
                RaisePropertyChanged(() => ArcReplacementMode);
            }
        }
    }

    public bool JoinArcs
    {
        get => _joinArcs;
        set
        {
            if (!Locked)
            {
                _joinArcs = value;
                RaisePropertyChanged(() => JoinArcs);
            }
        }
    }

    public double ArcJoinTolerance
    {
        get => _arcJoinTolerance;
        set
        {
            if (!Locked)
            {
                _arcJoinTolerance = value;
                RaisePropertyChanged(() => ArcJoinTolerance);
            }
        }
    }

    /// <summary>
    /// Called on the groups at this moment, so edits made to a group since construction are
    /// included.
    /// </summary>
    public AutomaticReplacementSmoothing GetImmutable()
    {
        // Argument order must match the engine constructor: Enabled and mode, the four groups as
        // lines, fillets, arcs, curves, then the four arc options.
        return new AutomaticReplacementSmoothing(Enabled, _replacementMode,
            Lines.GetImmutable(), Fillets.GetImmutable(), Arcs.GetImmutable(), Curves.GetImmutable(),
            _replaceArcsWithCurves, _arcReplacementMode, _joinArcs, _arcJoinTolerance);
    }
}
