/*
 * Acts as the view model of the slicing window. It holds the pattern, the shared slicer settings
 * and a SlicerModel that is swapped for a new instance through With or WithNewPositions whenever
 * the slice layout changes. Settings events and the reset commands all lead into RebuildSlices,
 * which runs the chosen slice method, installs the result and has the view redraw its lines. The
 * view is expected to attach itself through InterfaceWithView first, because RebuildSlices, Lock
 * and Unlock call it without a null check. Slice validates sizes and runs PerformSlice as a task
 * behind a progress dialog. Unless the run is cancelled, it closes the window with a true result,
 * and SlicedPattern then carries the output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Common.UI.About;
using Quaneren.Common.UI.Actipro;
using Quaneren.Common.UI.Progress;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.RibbonInterface;
using Quaneren.Presentation.Core.UndoRedo;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Slicer.Composition;
using Plugin.Slicer.Help;
using Plugin.Slicer.Model;
using Plugin.Slicer.Properties;
using Plugin.Slicer.Settings;
using Plugin.Slicer.ViewModels;
using Plugin.Slicer.Views;
using Unity;

namespace Plugin.Slicer
{
    public class SlicerWindowContext : ObservableObject, IViewObtainer, IServiceProvider
    {
        /// <summary>
        /// Set only by InterfaceWithView. RebuildSlices, Lock and Unlock use it directly, while the
        /// zoom, slice and cancel paths guard it with a null check.
        /// </summary>
        private SlicerView _slicerView;
        private SlicerModel _slicerModel;
        /// <summary>
        /// Null until a slice run finishes or Cancel runs. DoSliceTask fills it from PerformSlice,
        /// and Cancel sets an empty list.
        /// </summary>
        private List<Pattern> _slicedPattern;
        private SlicerWindowStatusBarContext _slicerWindowStatusBarContext;
        private RelayCommand _resetToEqualCommand;
        private RelayCommand _resetToMinimumCommand;
        private RelayCommand _resetToDefaultCommand;
        private RelayCommand _resetToCenterCommand;
        private RelayCommand _resetToCenterPanelCommand;
        private RelayCommand _lockCommand;
        private RelayCommand _unlockCommand;
        private RelayCommand _sliceCommand;
        private ProgressWindow _progressDialog;
        /// <summary>
        /// Created anew on each Slice call. DoSliceTask reads its token, and Slice checks it
        /// afterwards to tell a cancelled run from a finished one.
        /// </summary>
        private CancellationTokenSource _cts;
        private RelayCommand _cancelCommand;

        private RelayCommand _zoomInCommand;
        private RelayCommand _zoomOutCommand;
        private RelayCommand _zoomToFitCommand;

        /// <summary>
        /// Filled lazily from the current model and reset to null whenever SlicerModel is replaced,
        /// so the next read comes from the new model.
        /// </summary>
        private IEnumerable<Tool> _availableLabelTools;
        private IEnumerable<Tool> _availableSeamTools;

        private RelayCommand _resetLayoutCommand;

        /// <summary>
        /// The model's initial slices are the pattern's existing Slices, built after the settings
        /// have been merged.
        /// </summary>
        public SlicerWindowContext(SlicerDataContainer dataContainer, Pattern pattern)
        {
            Pattern = pattern;
            _slicedPattern = null;

            Settings = dataContainer.Settings;
            // The dialog settings are applied before the model is created, so the model starts
            // from the merged values.
            Settings.ApplyDialogSettings(dataContainer.DialogSettings);

            Title = About.GetAttribute<AssemblyTitleAttribute>(Assembly.GetExecutingAssembly()).Title;

            UndoManager = new Manager(new PrimeReport(Resources.Slicer, "", "New", ""), -1);
            _slicerModel = new SlicerModel(pattern, dataContainer, pattern.Slices);

            // These three subscriptions are the ones Cleanup removes; the two lists must stay in
            // step.
            Settings.PropertyChanged += Settings_PropertyChanged;
            Settings.MinimumSliceChanged += Settings_MinimumSliceChanged;
            Settings.SliceDirectionChanged += Settings_SliceDirectionChanged;
        }

        /// <summary>
        /// Without detaching, the settings object would keep referencing this context, and its
        /// handlers would still rebuild slices on later setting changes.
        /// </summary>
        public override void Cleanup()
        {
            Settings.PropertyChanged -= Settings_PropertyChanged;
            Settings.MinimumSliceChanged -= Settings_MinimumSliceChanged;
            Settings.SliceDirectionChanged -= Settings_SliceDirectionChanged;
            base.Cleanup();
        }

        /// <summary>
        /// Returns null for every service type, so any service lookup on this context yields
        /// nothing.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return null;
        }

        public SlicerSettings Settings { get; }

        /// <summary>
        /// The plug-in's help, registered once in its container; the ribbon's Help tab shows it.
        /// </summary>
        public Help.Help Help => ApplicationContainer.Default.Resolve<Help.Help>();

        public string Title { get; }

        public SlicerWindow SlicerWindow { get; set; }

        public Pattern Pattern { get; }

        public Manager UndoManager { get; }

        /// <summary>
        /// Replacing the model first notifies bindings and then drops both cached tool lists.
        /// </summary>
        public SlicerModel SlicerModel
        {
            get => _slicerModel;
            set
            {
                _slicerModel = value;

                RaisePropertyChanged(() => SlicerModel);

                _availableLabelTools = null;
                _availableSeamTools = null;
            }
        }

        public List<Pattern> SlicedPattern => _slicedPattern;

        public SlicerWindowStatusBarContext SlicerWindowStatusBarContext
        {
            get => _slicerWindowStatusBarContext;
            set => Set(() => SlicerWindowStatusBarContext, ref _slicerWindowStatusBarContext, value);
        }

        /// <summary>
        /// Views call this to hand themselves to the context, keyed by name; any name other than
        /// the two below is ignored.
        /// </summary>
        public void InterfaceWithView(string name, object instance)
        {
            switch (name)
            {
                // The ribbon instance is pushed into the shared ribbon manager, which is cast to
                // the Actipro implementation so it can accept it.
                case "SlicerWindowRibbon":
                    ((ActiproRibbonManager) ApplicationContainer.Default.Resolve<RibbonManager>()).Ribbon =
                        (ActiproSoftware.Windows.Controls.Ribbon.Ribbon) instance;
                    break;

                case "SlicerViewToViewModel":
                    _slicerView = (SlicerView) instance;
                    _slicerView.Context = this;
                    // Any earlier status bar context is cleaned up before a new one is bound to
                    // the newly attached view and the settings.
                    _slicerWindowStatusBarContext?.Cleanup();
                    SlicerWindowStatusBarContext = new SlicerWindowStatusBarContext(_slicerView, Settings);
                    break;
            }
        }

        /// <summary>
        /// Only seam and material width changes trigger a rebuild here; any other property name is
        /// ignored.
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(Settings.LeftSeam)) ||
                e.PropertyName.Equals(nameof(Settings.RightSeam)) ||
                e.PropertyName.Equals(nameof(Settings.MaterialWidth)))
            {
                RebuildSlices();
            }
        }

        /// <summary>
        /// Rebuilds only when the current narrowest slice falls below the new minimum. With a
        /// narrowest slice of 40, raising the minimum to 50 rebuilds the slices, while lowering it
        /// to 30 keeps them.
        /// </summary>
        private void Settings_MinimumSliceChanged(object sender, EventArgs e)
        {
            if (SlicerModel.NarrowestSlice() < Settings.MinimumSlice)
            {
                RebuildSlices();
            }
        }

        /// <summary>
        /// After the rebuild, every property that reads SlicerModel.SliceDirection is re-announced,
        /// so labels, icons and tool tips follow the new direction.
        /// </summary>
        private void Settings_SliceDirectionChanged(object sender, EventArgs e)
        {
            RebuildSlices();

            RaisePropertyChanged(() => ResetToDefaultLabel);
            RaisePropertyChanged(() => FromLeftIcon);
            RaisePropertyChanged(() => FromCenterIcon);
            RaisePropertyChanged(() => FromCenterPanelIcon);
            RaisePropertyChanged(() => FromLeftToolTipKey);
            RaisePropertyChanged(() => FromCenterToolTipKey);
            RaisePropertyChanged(() => FromCenterPanelToolTipKey);
        }

        /// <summary>
        /// Looks up the delegate for Settings.LastSliceMethod and runs it on the pattern with the
        /// current settings. The result replaces the model through With, with null for its other
        /// two arguments, and the view then redraws its slice lines.
        /// </summary>
        private void RebuildSlices()
        {
            var slices = SlicerModel.GetSliceMethod(Settings.LastSliceMethod).Invoke(Pattern, Settings);

            // A null result stands for more slices than SlicerSettings.MaximumSliceCount allows.
            // The user is told, and the current model and view stay unchanged.
            if (slices == null)
            {
                UniformMessageBox.ShowError(ApplicationContainer.SlicerWindow,
                    string.Format(Resources.TooManySlicesErrorText, SlicerSettings.MaximumSliceCount), MessageBoxButton.OK);
                return;
            }

            // Assigning through the property rather than the field raises the change notification
            // and clears the cached tool lists.
            SlicerModel = _slicerModel.With(null, null, slices);

            _slicerView.BuildSliceLines();
        }

        /// <summary>
        /// Replaces the model with one that carries the given positions, going through the setter
        /// so bindings and tool caches update.
        /// </summary>
        public void SetSlicePositions(List<double> slicePositions)
        {
            SlicerModel = SlicerModel.WithNewPositions(slicePositions);
        }

        /// <summary>
        /// Each reset command is created on first access and reused. Its action stores the chosen
        /// method in settings before rebuilding, so this rebuild and later settings-triggered ones
        /// both use that method.
        /// </summary>
        public RelayCommand ResetToEqualCommand => _resetToEqualCommand ?? (_resetToEqualCommand = new RelayCommand(ResetToEqual));

        private void ResetToEqual()
        {
            Settings.LastSliceMethod = SliceMethod.Equal;
            RebuildSlices();
        }

        public RelayCommand ResetToMinimumCommand => _resetToMinimumCommand ?? (_resetToMinimumCommand = new RelayCommand(ResetToMinimum));

        private void ResetToMinimum()
        {
            Settings.LastSliceMethod = SliceMethod.Minimum;
            RebuildSlices();
        }

        public RelayCommand ResetToDefaultCommand => _resetToDefaultCommand ?? (_resetToDefaultCommand = new RelayCommand(ResetToDefault));

        private void ResetToDefault()
        {
            Settings.LastSliceMethod = SliceMethod.Default;
            RebuildSlices();
        }

        public RelayCommand ResetToCenterCommand => _resetToCenterCommand ?? (_resetToCenterCommand = new RelayCommand(ResetToCenter));

        private void ResetToCenter()
        {
            Settings.LastSliceMethod = SliceMethod.Center;
            RebuildSlices();
        }

        public RelayCommand ResetToCenterPanelCommand => _resetToCenterPanelCommand ??
                                                         (_resetToCenterPanelCommand = new RelayCommand(ResetToCenterPanel));

        private void ResetToCenterPanel()
        {
            Settings.LastSliceMethod = SliceMethod.CenterPanel;
            RebuildSlices();
        }

        /// <summary>
        /// Enabled when at least one selected slice is still unlocked; false when there is no
        /// model.
        /// </summary>
        private bool CanLock()
        {
            return _slicerModel?.Slices.Any(s => s.IsSelected && !s.IsLocked) ?? false;
        }

        public RelayCommand LockCommand => _lockCommand ?? (_lockCommand = new RelayCommand(Lock, CanLock));

        /// <summary>
        /// The model changes lock state without being replaced, so the view is refreshed rather
        /// than rebuilt.
        /// </summary>
        private void Lock()
        {
            _slicerModel.LockSelectedSlices();

            _slicerView.RefreshSlices();
        }

        /// <summary>
        /// Mirror of CanLock: enabled when at least one selected slice is locked.
        /// </summary>
        private bool CanUnlock()
        {
            return _slicerModel?.Slices.Any(s => s.IsSelected && s.IsLocked) ?? false;
        }

        public RelayCommand UnlockCommand => _unlockCommand ?? (_unlockCommand = new RelayCommand(Unlock, CanUnlock));

        private void Unlock()
        {
            _slicerModel.UnlockSelectedSlices();

            _slicerView.RefreshSlices();
        }

        public RelayCommand SliceCommand => _sliceCommand ?? (_sliceCommand = new RelayCommand(Slice));

        /// <summary>
        /// Slicing starts only when ValidateSliceSizes returns no entries. Otherwise the offending
        /// slices are listed in a dialog and the method returns.
        /// </summary>
        private void Slice()
        {
            var invalidSlices = _slicerModel.ValidateSliceSizes();
            if (invalidSlices.Count > 0)
            {
                InvalidSlicesDialog.Show(ApplicationContainer.SlicerWindow, invalidSlices);
                return;
            }

            // The progress dialog receives this source, and the same token goes to StartNew and is
            // read by DoSliceTask.
            _cts = new CancellationTokenSource();
            _progressDialog = ProgressDialog.Create(ApplicationContainer.SlicerWindow, Resources.SlicingPattern, 0, 100);
            _progressDialog.ProgressDialog.CancellationToken = _cts;
            _progressDialog.ProgressDialog.ImageName = "Slicer";

            // The progress handler is attached only while the dialog is up and is detached after
            // ShowDialog returns, so repeated runs don't stack handlers.
            _slicerModel.SlicingProgressChanged += SlicerModel_SlicingProgressChanged;

            // The current model is passed as the task state, so DoSliceTask works on the model as
            // it was when slicing started.
            var task = System.Threading.Tasks.Task.Factory.StartNew(DoSliceTask, _slicerModel, _progressDialog.ProgressDialog.CancellationToken.Token);
            _progressDialog.ShowDialog(task);

            _slicerModel.SlicingProgressChanged -= SlicerModel_SlicingProgressChanged;

            // When the run wasn't cancelled, the window is closed with a true result, since
            // setting DialogResult closes a window shown with ShowDialog.
            if (!_cts.IsCancellationRequested)
            {
                if (SlicerWindow != null)
                {
                    SlicerWindow.DialogResult = true;
                }
                _slicerView?.Cleanup();
            }
        }

        /// <summary>
        /// Dispatcher.Invoke moves the update onto the application's dispatcher thread because the
        /// event can come from the slicing task. The dialog was created with a 0 to 100 range to
        /// match the percentage.
        /// </summary>
        private void SlicerModel_SlicingProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() => { _progressDialog.ProgressDialog.ProgressValue = e.ProgressPercentage; });
        }

        /// <summary>
        /// The view's SlicingInProgress flag brackets the PerformSlice call, and the result is
        /// stored for SlicedPattern to expose.
        /// </summary>
        private void DoSliceTask(object state)
        {
            if (_slicerView != null)
            {
                _slicerView.SlicingInProgress = true;
            }
            var slicerModel = (SlicerModel) state;
            _slicedPattern = slicerModel.PerformSlice(_cts.Token);
            if (_slicerView != null)
            {
                _slicerView.SlicingInProgress = false;
            }
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel));

        /// <summary>
        /// An empty list rather than null tells readers of SlicedPattern that no patterns were
        /// made. The false DialogResult then closes the window.
        /// </summary>
        private void Cancel()
        {
            _slicedPattern = new List<Pattern>();
            if (SlicerWindow != null)
            {
                SlicerWindow.DialogResult = false;
            }
            _slicerView?.Cleanup();
        }

        /// <summary>
        /// The zoom commands forward to the view and do nothing while no view is attached.
        /// </summary>
        public RelayCommand ZoomInCommand => _zoomInCommand ?? (_zoomInCommand = new RelayCommand(ZoomIn));

        private void ZoomIn()
        {
            _slicerView?.ZoomIn();
        }

        public RelayCommand ZoomOutCommand => _zoomOutCommand ?? (_zoomOutCommand = new RelayCommand(ZoomOut));

        private void ZoomOut()
        {
            _slicerView?.ZoomOut();
        }

        public RelayCommand ZoomToFitCommand => _zoomToFitCommand ?? (_zoomToFitCommand = new RelayCommand(ZoomToFit));

        private void ZoomToFit()
        {
            _slicerView?.ZoomAll();
        }

        /// <summary>
        /// Fetched once from the model and kept until SlicerModel is replaced.
        /// </summary>
        private IEnumerable<Tool> AvailableLabelTools => _availableLabelTools ?? (_availableLabelTools = _slicerModel.AvailableLabelTools);

        private IEnumerable<Tool> AvailableSeamTools => _availableSeamTools ?? (_availableSeamTools = _slicerModel.AvailableSeamTools);

        /// <summary>
        /// An index outside the available label tools is stored as 0. With three tools, 5 or -1
        /// becomes 0 while 2 is kept, and with no tools every value becomes 0.
        /// </summary>
        public int LeftLabelTool
        {
            get => Settings.LeftLabelTool;
            set
            {
                if (value < 0 || value >= AvailableLabelTools.Count())
                {
                    value = 0;
                }

                Settings.LeftLabelTool = value;
            }
        }

        public int RightLabelTool
        {
            get => Settings.RightLabelTool;
            set
            {
                if (value < 0 || value >= AvailableLabelTools.Count())
                {
                    value = 0;
                }

                Settings.RightLabelTool = value;
            }
        }

        /// <summary>
        /// Same clamping as the label tools, checked against the count of available seam tools.
        /// </summary>
        public int LeftSeamTool
        {
            get => Settings.LeftSeamTool;
            set
            {
                if (value < 0 || value >= AvailableSeamTools.Count())
                {
                    value = 0;
                }

                Settings.LeftSeamTool = value;
            }
        }

        public int RightSeamTool
        {
            get => Settings.RightSeamTool;
            set
            {
                if (value < 0 || value >= AvailableSeamTools.Count())
                {
                    value = 0;
                }

                Settings.RightSeamTool = value;
            }
        }

        /// <summary>
        /// Resolves the shared docking manager and asks it to reset; the dock window subscribes to
        /// that manager's ResetLayoutRequested.
        /// </summary>
        private static void ResetLayout()
        {
            ApplicationContainer.Default.Resolve<DockingManager>().ResetLayout();
        }

        public RelayCommand ResetLayoutCommand => _resetLayoutCommand ?? (_resetLayoutCommand = new RelayCommand(ResetLayout));

        /// <summary>
        /// Horizontal slicing starts from the left, and any other direction from the bottom.
        /// Settings_SliceDirectionChanged re-announces this.
        /// </summary>
        public string ResetToDefaultLabel => SlicerModel.SliceDirection == AlignmentDirection.Horizontal
            ? Resources.FromLeft
            : Resources.FromBottom;

        /// <summary>
        /// Image keys switch with the slice direction and are loaded at 32 by 32.
        /// </summary>
        public ImageSource FromLeftIcon => BindImageExtension.Get(
            SlicerModel.SliceDirection == AlignmentDirection.Horizontal ? "FromLeft" : "FromBottom", 32, 32, this) as ImageSource;

        public ImageSource FromCenterIcon => BindImageExtension.Get(
            SlicerModel.SliceDirection == AlignmentDirection.Horizontal ? "FromCenter" : "FromCenterHorizontal", 32, 32, this) as
            ImageSource;

        public ImageSource FromCenterPanelIcon => BindImageExtension.Get(
            SlicerModel.SliceDirection == AlignmentDirection.Horizontal ? "FromCenterPanel" : "FromCenterPanelHorizontal", 32, 32, this) as
            ImageSource;

        /// <summary>
        /// Tool tip resource keys follow the same direction switch as the icons.
        /// </summary>
        public ResourceKey FromLeftToolTipKey => SlicerModel.SliceDirection == AlignmentDirection.Horizontal ? Tips.FromLeft : Tips.FromBottom;

        public ResourceKey FromCenterToolTipKey => SlicerModel.SliceDirection == AlignmentDirection.Horizontal
            ? Tips.FromCenter
            : Tips.FromCenterHorizontal;

        public ResourceKey FromCenterPanelToolTipKey => SlicerModel.SliceDirection == AlignmentDirection.Horizontal
            ? Tips.FromCenterPanel
            : Tips.FromCenterPanelHorizontal;
    }
}
