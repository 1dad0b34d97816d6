/*
 * Runs one automatic nesting pass with the Scapos engine and exposes its progress, options and
 * statistics for binding. The constructor gathers the inputs, counts the copies to nest and looks
 * up obstructions: any obstruction turns placement groups off, and the lookup result decides
 * whether CanStart allows a run. Start launches StartNestingTask on a worker task. That task calls
 * AutoNest.NestWithScapos with OnNestingError and OnNestingResult as callbacks, then posts
 * OnNestingTaskFinished to the UI dispatcher. A timer tick updates progress and cancels once the
 * maximum duration has passed, and a yield of 99 or more also cancels; _isCanceling keeps Cancel
 * from being issued twice before the run ends.
 */
namespace Quaneren.Nesting
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Text.RegularExpressions;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Threading;
  using Quaneren.Core;
  using Quaneren.Core.Geometry;
  using Quaneren.Core.Mathematics;
  using Quaneren.Core.Nesting;
  using Quaneren.Core.Nesting.Materials;
  using Quaneren.Core.Nesting.Materials.Patterns;
  using Quaneren.Nesting.Properties;
  using Quaneren.Nesting.Scapos;
  using Quaneren.Presentation.Core;
  using Quaneren.Presentation.Core.Controls;
  using Quaneren.Presentation.Core.Data;
  using Quaneren.Presentation.Core.Editors;
  using Quaneren.Presentation.Core.Utilities;
  using Quaneren.Nesting.Scapos.ScaposInterop;

  //
  // AutoNestingScapos class:
  //

  public class AutoNestingScapos : AutoNestingBase
  {
    readonly int _scaposVersion;
    readonly PresentationProject _project;
    readonly ReadOnlyCollection<Pattern> _patterns;
    readonly RectangularBounds _bounds;
    readonly IAlignmentManager _alignmentManager;
    readonly Axis _snappingAxes;
    readonly NonnegativeDouble _edgeSpacing;
    readonly NonnegativeDouble _copySpacing;
    readonly INestSettings _nestSettings;
    readonly ScaposSettings _settings;
    readonly AutoNest.ScaposResultHandler _resultHandler;

    /// <summary>
    /// Obstructions found in the current project, paired with the lookup result. A non-empty list
    /// disables placement groups, and any result other than Success makes CanStart false.
    /// </summary>
    readonly (List<Scapos.ObstructionParameters> obstructions, AutoNest.Result result ) _obstructions;

    /// <summary>
    /// Set in Start just before the task is created; the timer tick measures elapsed time from this
    /// value.
    /// </summary>
    DateTime _startTime;
    /// <summary>
    /// Null until the first Start. A completed task counts as idle, which lets CanStart allow a
    /// restart.
    /// </summary>
    Task? _task;
    /// <summary>
    /// Set by every cancel path and cleared only in OnNestingTaskFinished, so AutoNester.Cancel
    /// runs at most once per run.
    /// </summary>
    bool _isCanceling;
    bool _enablePlacementGroups;
    ScaposMarkerCombinationMode _selectedMarkerCombinationMode;

    //
    // Constructors:
    //

    public AutoNestingScapos(
        int scaposVersion,
        PresentationProject project,
        IEnumerable<Pattern> patterns,
        RectangularBounds bounds,
        IAlignmentManager alignmentManager,
        Axis snappingAxes,
        NonnegativeDouble edgeSpacing,
        NonnegativeDouble copySpacing,
        IAutoNestSettings autoNestSettings,
        INestSettings nestSettings,
        ScaposSettings settings,
        AutoNest.ScaposResultHandler resultHandler,
        AutoNest.ScaposInitializeFeature initialize)
      : base(autoNestSettings)
    {
      _scaposVersion = scaposVersion;
      _project = project;
      // ToList takes a snapshot, so later changes to the caller's sequence do not affect this run.
      _patterns = patterns.ToList().AsReadOnly();
      // Builds a new bounds object with Max.Y raised by 0.0001 and leaves the caller's bounds
      // unchanged.
      _bounds = new RectangularBounds(bounds.Min, new Point2d( bounds.Max.X, bounds.Max.Y + 0.0001));
      _alignmentManager = alignmentManager;
      _snappingAxes = snappingAxes;
      _edgeSpacing = edgeSpacing;
      _copySpacing = copySpacing;
      _nestSettings = nestSettings;
      _settings = settings;
      _resultHandler = resultHandler;

      _selectedMarkerCombinationMode = settings.MarkerCombinationMode;

      // This must be set before any result arrives, because OnNestingResult derives CopiesUnnested
      // by subtracting from it.
      Statistics.CopiesToNest = CalculateCopiesToNest(project, _patterns);
      initialize();
      
      _obstructions = AutoNest.GetScaposObstructions(_project, AutoNestOption.NestFromCurrent);
      // The saved preference applies only when there are no obstructions; ResetSettings repeats
      // this same rule.
      _enablePlacementGroups = settings.EnablePlacementGroups && !_obstructions.obstructions.Any();
      EnablePlacementGroupControls = !_obstructions.obstructions.Any();
    }

    //
    // Title:
    //

    public override string Title => string.Format(Resources.AutomaticNestingWithScapos, "T" + _scaposVersion);


    //
    // Scapos specific methods:
    //

    public bool ProjectValidForScaposNesting(
      PresentationProject project,
      List<Pattern> patterns,
      Axis snappingAxes,
      NonnegativeDouble edgeSpacing)
    {
      // Templates that are not rolls have no material pattern to check, so they always pass.
      var template = project.CurrentMaterialTemplate as RollTemplate;
      if (template == null) return true;

      // Only an exact X value is rejected here; X combined with Y falls through to the flag tests
      // below.
      if (snappingAxes == Axis.X
          && template.Pattern is PlaidMaterialPattern)
      {
        UniformMessageBox.ShowWarning(Presentation.Core.Properties.Resources.ScaposPlaidRequiresHorizontal);
        return false;
      }

      // Axis is tested as flags from here on: Y snaps to horizontal stripes, X to vertical ones.
      // Plaid with only vertical snapping has already returned, so plaid only reaches the later
      // checks when horizontal snapping is on.
      if ((snappingAxes & Axis.X) > 0
          && template.Pattern is VerticalStripeMaterialPattern)
      {
        UniformMessageBox.ShowWarning(Presentation.Core.Properties.Resources.NoScaposVerticalStripes);
        return false;
      }

      // Rejects when the offset along a snapped axis is smaller than the edge spacing. Plaid
      // checks each offset against its own axis; stripes are checked only when horizontal
      // snapping is on.
      if (((snappingAxes & Axis.X) > 0
        && template.Pattern is PlaidMaterialPattern pattern1 && pattern1.HorizontalOffset < edgeSpacing)

        || ((snappingAxes & Axis.Y) > 0
        && template.Pattern is PlaidMaterialPattern pattern2 && pattern2.VerticalOffset < edgeSpacing)

        || ((snappingAxes & Axis.Y) > 0
        && template.Pattern is StripeMaterialPattern pattern3 && pattern3.Offset < edgeSpacing))
      {
        UniformMessageBox.ShowWarning(Presentation.Core.Properties.Resources.StripeOffsetMustBeLessThanEdgeSpacing);
        return false;
      }

      // Plaid reaching this point has both axes set. The prompt reads and writes _settings rather
      // than the method parameters.
      if ((snappingAxes & Axis.X) > 0
          && template.Pattern is PlaidMaterialPattern
          && _settings.ShowScaposVerticalStripeConfirmation)
      {
        var messageBoxResult = UniformMessageBox.ShowConfirmation(
            Application.Current.MainWindow,
            Resources.VerticalStripesWithScaposMessage,
            out bool dontAskAgain);

        // The "don't ask again" choice is stored even when the user declines.
        _settings.ShowScaposVerticalStripeConfirmation = !dontAskAgain;
        if (messageBoxResult != MessageBoxResult.Yes) return false;
      }

      return true;
    }

    //
    // Timer:
    //

    protected override void MaximumDurationTimer_Tick(object? sender, EventArgs e)
    {
      var elapsed = DateTime.Now - _startTime;

      // Percentage of the allowed time, capped at 100. For example, if GetMaximumDuration returns
      // 60000 ms and 30 s have passed, 30000 / 60000 * 100 gives 50.
      ProgressValue = Math.Min(elapsed.TotalMilliseconds / GetMaximumDuration(TimeUnits.Milliseconds) * 100, 100);

      // The _isCanceling check keeps later ticks from cancelling again while the engine winds
      // down.
      if (elapsed.TotalSeconds >= GetMaximumDuration(TimeUnits.Seconds) && !_isCanceling)
      {
        AutoNester.Cancel();
        _isCanceling = true;
      }
    }

    //
    // EnablePlacementGroupControls:
    //

    public bool EnablePlacementGroupControls { get; }

    //
    // PlacementGroupToolTip:
    //

    public string? PlacementGroupToolTip
    {
        get
        {
            // No tooltip while the controls are enabled. Otherwise the tooltip explains that
            // obstructions have disabled them.
            if (EnablePlacementGroupControls) return null;

            return Resources.ScaposPlacementGroupsDisabled;
        }
    }

    //
    // EnablePlacementGroups:
    //

    public bool EnablePlacementGroups
    {
      get => _enablePlacementGroups;
      set => Set(() => EnablePlacementGroups, ref _enablePlacementGroups, value);
    }

    //
    // SelectedMarkerCombinationMode:
    //

    public ScaposMarkerCombinationMode SelectedMarkerCombinationMode
    {
      get => _selectedMarkerCombinationMode;
      set
      {
        // Unlike EnablePlacementGroups, this setter also writes the choice back into the shared
        // ScaposSettings.
        Set(() => SelectedMarkerCombinationMode, ref _selectedMarkerCombinationMode, value);
        _settings.MarkerCombinationMode = SelectedMarkerCombinationMode;
      }
    }

    //
    // Start nesting task:
    //

    private static Int32 OnNestingError(String error)
    {
      // Ignore scapos' dump files message:

      if (error.StartsWith(Resources.ScaposErrorDumpFiles))
      {
        // A return of 0 means the message was handled. Only a remaining-capacity message with a
        // non-zero count returns 1.
        return 0;
      }

      // Remaining capacity message:

      var match = Regex.Match(error, Resources.ScaposErrorRemainingCapacity);

      if (match.Success)
      {
        // The first regex group holds the remaining count; a count of zero triggers the
        // depleted-license warning instead of returning 1.
        if (Convert.ToInt32(match.Groups[1].ToString()) == 0)
        {
          UniformMessageBox.ShowWarning(Resources.LicenseUsageCapacityDepleted, MessageBoxButton.OK);
          return 0;
        }
        return 1;
      }

      // Output Error Message

      UniformMessageBox.ShowWarning(error, MessageBoxButton.OK);
      return 0;
    }

    private void OnNestingResult(List<Quaneren.Core.Nesting.Pattern.CopyCollection> nests, Double yield, Double targetTime, Double targetYield, Boolean timeLimited)
    {
      if (Application.Current.Dispatcher == null) return;

      // Statistics are bindable, so they are updated on the dispatcher at Background priority. The
      // result handler below runs directly on the calling thread.
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
      {
        // Sums the copies across all returned nests. For example, nests holding 4, 5 and 6 copies
        // give 15; with CopiesToNest at 20, CopiesUnnested becomes 5.
        var unnestedCopies = nests.Sum(n => n.Count);

        Statistics.NestsCreated = nests.Count;
        Statistics.CopiesUnnested = Statistics.CopiesToNest - unnestedCopies;
        Statistics.Efficiency = yield;
      }));

      _resultHandler(nests, yield, targetTime, targetYield, timeLimited);

      if (yield >= 99d) // stop nesting
      {
        // The dispatcher call is synchronous, so the cancel and the _isCanceling flag are set on
        // the UI thread before this callback returns.
        Application.Current.Dispatcher.Invoke(() =>
        {
          AutoNester.Cancel();
          _isCanceling = true;
          RaisePropertiesAndEvents();
        });
      }
    }

    private void OnNestingTaskFinished(AutoNest.Result result)
    {
      // Clearing the flag here lets a later run be cancelled again.
      _isCanceling = false;

      RaisePropertiesAndEvents();

      // The window is asked to close first; the warnings below are then shown on their own.
      OnCloseRequested(true);

      switch (result)
      {
        // This result closes the window without any message.
        case AutoNest.Result.Unavailable:
          return;

        case AutoNest.Result.Success:
        case AutoNest.Result.InputError:
        case AutoNest.Result.InternalError:

          // With no nests at all, the message depends on the pattern: snapping onto a striped roll
          // gets a separate message.
          if (Statistics.NestsCreated == 0)
          {
            var stripedRolls = (_project.CurrentMaterialTemplate as RollTemplate)?.Pattern
                               is StripeMaterialPattern;

            var message = _snappingAxes != Axis.None && stripedRolls
              ? Resources.NestingNoScaposNestsStriped
              : Resources.NestingNoScaposNests;

            UniformMessageBox.ShowWarning(message);
          }
          else if (Statistics.CopiesUnnested > 0)
          {
            UniformMessageBox.ShowWarning(string.Format(Resources.NestingCopiesNotPlaced, Statistics.CopiesUnnested));
          }
          return;

        default:
          // Any other result value is treated as out of range.
          throw new ArgumentOutOfRangeException(nameof(result), result, null);
      }
    }

    private void StartNestingTask(Object data)
    {
      // Lowers the worker thread's priority so the UI thread keeps precedence while the engine
      // runs.
      Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
      
      MaximumDurationTimer.Start();

      // Without placement groups the engine is always given Chain mode, whatever the user
      // selected.
      var placementGroupMode = _enablePlacementGroups
            ? _selectedMarkerCombinationMode
            : ScaposMarkerCombinationMode.Chain;

      // Blocks until the engine finishes; the error and result callbacks fire while it runs.
      var result = AutoNest.NestWithScapos(
          _scaposVersion,
          _project,
          _patterns,
          _obstructions.obstructions,
          _alignmentManager,
          _nestSettings,
          _snappingAxes,
          _bounds,
          AutoNestOption.NestFromCurrent,
          GetMaximumDuration(TimeUnits.Minutes),
          _edgeSpacing,
          _copySpacing,
          _enablePlacementGroups,
          placementGroupMode,
          OnNestingError,
          OnNestingResult);

      MaximumDurationTimer.Stop();

      if (Application.Current.Dispatcher != null)
      {
        // Finishing on the dispatcher lets OnNestingTaskFinished touch the UI and raise property
        // changes.
        Application.Current.Dispatcher.BeginInvoke(new Action<AutoNest.Result>(OnNestingTaskFinished), result);
      }
    }

    //
    // IAutoNestingService Interface:
    //

    protected override void Start()
    {
      // Progress is reset and shown before the task starts, so the first timer tick begins from 0.
      HasStarted = true;

      ProgressValue = 0;
      ProgressVisibility = Visibility.Visible;

      _startTime = DateTime.Now;
      // The task runs StartNestingTask; IsNesting, CanStart and CanCancel all read the state of
      // this task.
      _task = Task.Factory.StartNew(StartNestingTask, TaskCreationOptions.None);

      RaisePropertiesAndEvents();
    }

    /// <summary>
    /// Both the first start and a restart need no run in progress and a successful obstruction
    /// lookup.
    /// </summary>
    protected override bool CanStart()
      => (_task == null || _task.IsCompleted) && _obstructions.result == AutoNest.Result.Success;

    protected override void Cancel()
    {
      // Does nothing when there is no run, the run has finished, or a cancel is already pending.
      if (_task == null || _task.IsCompleted || _isCanceling) return;
      AutoNester.Cancel();
      _isCanceling = true;
      RaisePropertiesAndEvents();
    }

    protected override bool CanCancel()
      => IsNesting && !_isCanceling;

    public override Boolean IsNesting
      => _task != null && !_task.IsCompleted;

    //
    // IAutoNestingService Methods:
    //

    protected override bool ResetSettings()
    {
      // Stops when the base reset declines. Otherwise the fields are set directly, bypassing the
      // setters, so _settings is not written back.
      if (!base.ResetSettings()) return false;

      _enablePlacementGroups = _settings.EnablePlacementGroups && !_obstructions.obstructions.Any();
      _selectedMarkerCombinationMode = _settings.MarkerCombinationMode;
      RaisePropertyChanged();
      return true;
    }

    /// <summary>
    /// Takes a snapshot of the current choices as a new settings object.
    /// </summary>
    public override Object GetSettings() => new ScaposSettings(_enablePlacementGroups, _selectedMarkerCombinationMode);

  }// AutoNestingScapos class

}// Quaneren.Nesting namespace
