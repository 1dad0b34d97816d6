/*
 * Shared view-model state and commands for an automatic nesting dialog; the nesting engine itself
 * is left to derived classes. The constructor copies the time limit and its unit from an
 * IAutoNestSettings object and keeps that object for later resets. Derived classes implement
 * Start, Cancel and their CanExecute checks. They call RaisePropertiesAndEvents whenever the
 * nesting state flips, which notifies IsNesting listeners and re-queries the three commands.
 * Closing goes out through the CloseRequested event rather than touching a window directly.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Quaneren.Nesting
{
    public abstract class AutoNestingBase : ObservableObject
    {
        public static readonly object AutoNestingDialogKey = new object();

        protected const int NestingEfficiencyCutoff = 99;
        private readonly IAutoNestSettings _settings;
        /// <summary>
        /// Ticks every 50 ms once started; the base Tick handler is empty, so any per-tick work
        /// belongs in a derived override.
        /// </summary>
        protected DispatcherTimer MaximumDurationTimer;
        protected const int MinimumDurationInSeconds = 5;
        protected const int MinimumDurationInMinutes = 1;

        private double _progressValue;
        private bool _isProgressIndeterminate;
        // ReSharper disable once MemberCanBePrivate.Global
        public virtual double ProgressValue { get => _progressValue; set => Set(() => ProgressValue, ref _progressValue, value); }

        private Visibility _progressVisibility = Visibility.Hidden;
        public virtual Visibility ProgressVisibility { get => _progressVisibility; set => Set(() => ProgressVisibility, ref _progressVisibility, value); }

        public virtual bool IsProgressIndeterminate { get => _isProgressIndeterminate; set => Set(() => IsProgressIndeterminate, ref _isProgressIndeterminate, value); }

        private readonly AutoNestingStatistics _statistics = new AutoNestingStatistics();
        public AutoNestingStatistics Statistics => _statistics;

        private int _maximumDuration;
        public int MaximumDuration
        {
            get => _maximumDuration;
            set
            {
                // Values below the floor for the current unit are raised to it: with Seconds
                // selected, setting 2 stores 5; with Minutes selected, 0 stores 1.
                var min = _selectedMaximumDurationUnits == TimeUnits.Minutes ? MinimumDurationInMinutes : MinimumDurationInSeconds;
                Set(() => MaximumDuration, ref _maximumDuration, Math.Max(value, min));
            }
        }

        public abstract string Title { get; }

        public event EventHandler IsNestingChanged;

        // ReSharper disable once MemberCanBeProtected.Global
        protected void OnIsNestingChanged()
        {
            IsNestingChanged?.Invoke(this, EventArgs.Empty);
        }

        private TimeUnits _selectedMaximumDurationUnits;
        public TimeUnits SelectedMaximumDurationUnits
        {
            get => _selectedMaximumDurationUnits;
            set
            {
                // Returning early matters, since running the conversion again would multiply or
                // divide an already converted value.
                if (_selectedMaximumDurationUnits == value)
                {
                    return;
                }

                // The unit field is stored before the conversion, so the MaximumDuration setter
                // below picks its floor from the new unit.
                Set(() => SelectedMaximumDurationUnits, ref _selectedMaximumDurationUnits, value);

                // Converts the stored number so the limit keeps about the same length, rounding
                // up: 2 minutes becomes 120 seconds, 90 seconds becomes 2 minutes, and 30 seconds
                // becomes 1.
                switch (value)
                {
                    case TimeUnits.Seconds:
                        MaximumDuration = Math.Max((int)Math.Ceiling(MaximumDuration * 60d), MinimumDurationInSeconds);
                        break;
                    case TimeUnits.Minutes:
                        MaximumDuration = Math.Max((int)Math.Ceiling(MaximumDuration / 60d), MinimumDurationInMinutes);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }
            }
        }

        protected virtual System.Windows.MessageBoxResult ShowResetSettingsWarningMessage()
        {
            return UniformMessageBox.ShowConfirmation(Quaneren.Nesting.Properties.Resources.ConfirmResetSettings);
        }

        /// <summary>
        /// Only an explicit No cancels; any other answer restores the limit and unit from the
        /// settings object. The backing fields are written directly, so the duration is not
        /// re-floored and no change notification is raised here.
        /// </summary>
        protected virtual bool ResetSettings()
        {
            var result = ShowResetSettingsWarningMessage();
            if (result == MessageBoxResult.No)
            {
                return false;
            }

            _maximumDuration = _settings.MaximumDuration;
            _selectedMaximumDurationUnits = _settings.SelectedMaximumDurationUnits;
            return true;
        }

        /// <summary>
        /// Converts the limit into the requested unit without changing the stored value. With
        /// Minutes selected and 2 stored, Milliseconds gives 120000 and Seconds gives 120. With
        /// Seconds selected and 90 stored, Minutes gives 2 after rounding up. When the requested
        /// unit matches the selected one, the stored number is returned as is.
        /// </summary>
        protected double GetMaximumDuration(TimeUnits units)
        {
            switch (units)
            {
                case TimeUnits.Milliseconds:
                    return _selectedMaximumDurationUnits == TimeUnits.Minutes ? Math.Max((int)Math.Ceiling(MaximumDuration * 60d * 1000d), 5 * 1000) : _maximumDuration * 1000d;
                case TimeUnits.Seconds:
                    return _selectedMaximumDurationUnits == TimeUnits.Minutes ? Math.Max((int) Math.Ceiling(MaximumDuration*60d), MinimumDurationInSeconds) : _maximumDuration;
                case TimeUnits.Minutes:
                    return _selectedMaximumDurationUnits == TimeUnits.Seconds ? Math.Max((int) Math.Ceiling(MaximumDuration/60d), MinimumDurationInMinutes) : _maximumDuration;
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }

        protected AutoNestingBase(IAutoNestSettings settings)
        {
            _settings = settings;
            _maximumDuration = settings.MaximumDuration;
            _selectedMaximumDurationUnits = settings.SelectedMaximumDurationUnits;
            MaximumDurationTimer = new DispatcherTimer(DispatcherPriority.Normal) { Interval = TimeSpan.FromMilliseconds(50) };
            MaximumDurationTimer.Tick += MaximumDurationTimer_Tick;
        }

        /// <summary>
        /// Sums the total quota of the given patterns that belong to the project; patterns outside
        /// it add nothing, and a pattern listed twice counts twice. Quotas of 3 and 4 give 7.
        /// </summary>
        protected int CalculateCopiesToNest(PresentationProject project, IEnumerable<Pattern> patterns)
        {
            return patterns.Where(p => project.Patterns.Contains(p)).Sum(p => p.Constraints.Quota.TotalQuota);
        }

        public abstract bool IsNesting { get; }

        protected abstract void Start();

        /// <summary>
        /// Call after any change to IsNesting: it updates bindings, lets the window context refresh
        /// through IsNestingChanged, and makes the commands re-evaluate CanStart, CanCancel and
        /// CanClose.
        /// </summary>
        protected virtual void RaisePropertiesAndEvents()
        {
            this.RaisePropertyChanged(() => IsNesting);
            OnIsNestingChanged();
            StartCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
            CloseCommand.RaiseCanExecuteChanged();
        }

        public bool HasStarted { get; protected set; }

        protected abstract bool CanStart();

        private RelayCommand _startCommand;
        /// <summary>
        /// Created on first access, so bindings keep one instance; its enabled state is refreshed
        /// explicitly by RaisePropertiesAndEvents.
        /// </summary>
        public RelayCommand StartCommand => _startCommand ?? (_startCommand = new RelayCommand(Start, CanStart));

        protected abstract void Cancel();

        protected abstract bool CanCancel();

        private RelayCommand _cancelCommand;
        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, CanCancel));

        protected void Close()
        {
            OnCloseRequested(false);
        }

        /// <summary>
        /// Closing is disabled while a run is in progress.
        /// </summary>
        private bool CanClose()
        {
            return !IsNesting;
        }

        public event EventHandler CloseRequested;

        protected void OnCloseRequested(bool result)
        {
            CloseRequested?.Invoke(this, new CloseWindowEventArgs(result));
        }


        private RelayCommand _closeCommand;
        public RelayCommand CloseCommand => _closeCommand ?? (_closeCommand = new RelayCommand(Close, CanClose));

        /// <summary>
        /// Defaults to true through its backing field. The dialog helpers read it after the window
        /// closes to decide whether to store or remove the project's settings.
        /// </summary>
        public virtual bool SaveSettingsToProject { get => _saveSettingsToProject; set => Set(() => SaveSettingsToProject, ref _saveSettingsToProject, value); }

        public abstract object GetSettings();

        private bool _saveSettingsToProject = true;

        // ReSharper disable once MemberCanBePrivate.Global
        public virtual string IconName { get { return "Autonest"; } }

        // ReSharper disable once MemberCanBeProtected.Global
        protected virtual void MaximumDurationTimer_Tick(object sender, EventArgs e)
        {
        }

        private RelayCommand _resetSettingsCommand;
        /// <summary>
        /// The command discards whether ResetSettings went ahead; overrides still see that result
        /// through their base call.
        /// </summary>
        public RelayCommand ResetSettingsCommand => _resetSettingsCommand ?? (_resetSettingsCommand = new RelayCommand(() => { ResetSettings(); }));
    }
}
