/*
 * Backs the main window's status bar. It follows the document manager's active document and
 * attaches handlers to that document and to its project, nest and printed-graphics editors, so it
 * can show selection counts, copy and marker counts, the mouse position and the recut count.
 * Selection lists are copied into fields when each selection event fires, and the bound properties
 * read from those copies. Loading and auto-save progress come from the document manager, unloaded
 * CadShot counts come from the window context, and trial or subscription status comes from
 * Rights.Management. Handlers on the old document must be removed before `_activeDocument` is
 * replaced, or they would keep firing for a document that is no longer shown.
 */
using Quaneren.Common.UI.Security;
using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.PatternSmith.Security;
using Quaneren.Plotting.UI;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Plotting.Recuts;
using Quaneren.PrintedGraphics.Editor;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.Security;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Unity;

namespace Quaneren.PatternSmith
{
    public class MainWindowStatusBarContext : ObservableObject
    {
        #region Members

        #region Readonly

        /// <summary>
        /// Supplies the CadShot item manager, whose unloaded-file count and flag are read each time
        /// the properties are bound.
        /// </summary>
        readonly MainWindowContext _context;
        readonly DocumentManager _documentManager;

        #endregion

        #region Non-Readonly

        /// <summary>
        /// Holds the active document only when it is a ProjectDocument; otherwise it is null and
        /// every property falls back to an empty string, zero or false.
        /// </summary>
        ProjectDocument _activeDocument;
        /// <summary>
        /// Copies of each editor's selection, taken when its SelectedChanged event fires or the
        /// active document changes, so counting them never touches the editors.
        /// </summary>
        List<Core.Pattern> _selectedPatterns;
        List<Copy> _selectedCopies;
        List<Element> _selectedElements;
        bool _isProgressVisible;
        string _progressBarText;
        /// <summary>
        /// The last position reported by whichever editor's input manager fired most recently; NaN
        /// in either axis makes MousePosition empty.
        /// </summary>
        Point _canvasCoordinates;
        /// <summary>
        /// Set by SetUnlockStatusInfo and cleared only when the product is unlocked and no
        /// subscription is close to expiring.
        /// </summary>
        bool _showUnlockStatus;
        string _unlockImageName;
        RelayCommand _showUnlockDialogCommand;

        #endregion

        #endregion

        #region Contructors

        /// <summary>
        /// Throws when either argument is null. `_activeDocument` stays null until the document
        /// manager raises ActiveDocumentChanged, because the current active document is not read
        /// here. The unlock status is computed before its change event is subscribed, so the first
        /// binding already has text.
        /// </summary>
        public MainWindowStatusBarContext(MainWindowContext context, DocumentManager documentManager)
        {
            _context = context ?? throw new NullReferenceException("context");
            _documentManager = documentManager ?? throw new NullReferenceException("documentManager");

            // Resolved by named registration from the application container, which may hold other
            // NamedPipeClientContext registrations.
            MaterialLibraryClientContext = ApplicationContainer.Default.Resolve<Common.UI.NamedPipeClientContext>(ApplicationContainer.MaterialLibraryClientContext);

            RegisterDocumentManagerEvents(true);
            _context.CadShotItemManager.UnloadedFilesChanged += CadShotItemManager_UnloadedFilesChanged;

            SetUnlockStatusInfo();
            Rights.Management.UnlockStatusChanged += Rights_UnlockStatusChanged;
        }
        #endregion

        #region Properties

        #region Public

        public MainWindowContext MainWindowContext
        {
            get
            {
                return _context;
            }
        }

        private void CadShotItemManager_UnloadedFilesChanged(object sender, EventArgs e)
        {
            // Both values are computed on read, so raising the notification is enough to refresh
            // the bindings.
            RaisePropertyChanged(() => UnloadedCadShotFiles);
            RaisePropertyChanged(() => HaveUnloadedCadShotFiles);
        }

        public Common.UI.NamedPipeClientContext MaterialLibraryClientContext { get; }

        #endregion

        #endregion

        #region Events

        #region Event Handlers

        void ActiveDocument_ActiveViewChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }

        void ActiveDocument_EditingModeChanged(object sender, ProjectEditingModeChangedEventArgs e)
        {
            // A mode switch attaches to the editor that matches the new mode and detaches from the
            // one that does not. Each Register method refuses to attach outside its own mode, so
            // passing true here only subscribes for the matching editor.
            RegisterPrintedGraphicsEditorEvents(_activeDocument.EditingMode == ProjectEditing.EditingMode.PrintedGraphics);
            RegisterNestEditorEvents(_activeDocument.EditingMode == ProjectEditing.EditingMode.ProjectEditing);
            RaisePropertyChanged();
        }

        void ActiveDocument_JobChanging(object sender, Job e)
        {
            // Runs before the job is replaced, so it removes the handler from the old job's
            // plotting view while `_activeDocument.Job` still refers to that job.
            if (_activeDocument.Job != null)
                _activeDocument.Job.PlottingView.RecutCountChanged -= PlottingView_RecutCountChanged;
        }

        void ActiveDocument_JobChanged(object sender, Job e)
        {
            // A null job means the document lost its job; nothing is subscribed, and RecutCount
            // then reads 0.
            if (e != null)
                e.PlottingView.RecutCountChanged += PlottingView_RecutCountChanged;
            RaisePropertyChanged(() => HasJob);
            RaisePropertyChanged(() => RecutCount);
        }

        void PlottingView_RecutCountChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => RecutCount);
        }

        public bool HasJob => _activeDocument?.HasJob ?? false;

        /// <summary>
        /// Counts map entries whose Recut flag is set. For example, a map holding three entries
        /// with two flagged reports 2. A missing document or job gives 0.
        /// </summary>
        public int RecutCount => _activeDocument?.Job?.PlottingView.RecutMap.Values.Count(v => v.Recut) ?? 0;

        void InputEventManager_CanvasCoordinatesChanged(object sender, MouseCoordinateChangedEventArgs e)
        {
            _canvasCoordinates = e.Position;
            RaisePropertyChanged(() => MousePosition);
        }

        void ProjectEditor_SelectedChanged(object sender, EventArgs e)
        {
            // Re-reads the selection from the document's ProjectEditor, not from the sender.
            _selectedPatterns = _activeDocument.ProjectEditor.Patterns.Selected.ToList();
            RaisePropertyChanged();
        }

        void RegisterProjectEditorEvents(bool register)
        {
            if (_activeDocument == null)
                return;

            if (register)
            {
                _activeDocument.ProjectEditor.InputEventManager.CanvasCoordinatesChanged += InputEventManager_CanvasCoordinatesChanged;
                _activeDocument.ProjectEditor.SelectedChanged += ProjectEditor_SelectedChanged;
            }
            else
            {
                _activeDocument.ProjectEditor.InputEventManager.CanvasCoordinatesChanged -= InputEventManager_CanvasCoordinatesChanged;
                _activeDocument.ProjectEditor.SelectedChanged -= ProjectEditor_SelectedChanged;
            }
        }

        void NestEditor_SelectedChanged(object sender, EventArgs e)
        {
            _selectedCopies = _activeDocument.NestEditor.CurrentCopies.Selected.ToList();
            RaisePropertyChanged();
        }

        void RegisterNestEditorEvents(bool register)
        {
            if (_activeDocument == null)
                return;

            // Attaching is allowed only in ProjectEditing mode. Detaching always goes ahead, so a
            // mode change or a document switch can release the handlers regardless of the current
            // mode.
            if (register && _activeDocument.EditingMode != ProjectEditing.EditingMode.ProjectEditing)
                return;

            if (register)
            {
                _activeDocument.NestEditor.SelectedChanged += NestEditor_SelectedChanged;
                _activeDocument.NestEditor.InputEventManager.CanvasCoordinatesChanged += InputEventManager_CanvasCoordinatesChanged;
            }
            else
            {
                _activeDocument.NestEditor.SelectedChanged -= NestEditor_SelectedChanged;
                _activeDocument.NestEditor.InputEventManager.CanvasCoordinatesChanged -= InputEventManager_CanvasCoordinatesChanged;
            }
        }

        private void RegisterPrintedGraphicsEditorEvents(bool register)
        {
            // The printed-graphics editor can be null, so this step returns without touching
            // events when there is no document or no editor.
            if (_activeDocument?.PrintedGraphicsEditingHost.Editor == null)
                return;

            if (register && _activeDocument.EditingMode != ProjectEditing.EditingMode.PrintedGraphics)
                return;

            if (register)
            {
                _activeDocument.PrintedGraphicsEditingHost.Editor.ElementCollectionChanged += PrintedGraphicsEditor_ElementCollectionChanged;
                _activeDocument.PrintedGraphicsEditingHost.Editor.SelectedChanged += PrintedGraphicsEditor_SelectedChanged;
                _activeDocument.PrintedGraphicsEditingHost.Editor.InputEventManager.CanvasCoordinatesChanged += InputEventManager_CanvasCoordinatesChanged;
            }
            else
            {
                _activeDocument.PrintedGraphicsEditingHost.Editor.ElementCollectionChanged -= PrintedGraphicsEditor_ElementCollectionChanged;
                _activeDocument.PrintedGraphicsEditingHost.Editor.SelectedChanged -= PrintedGraphicsEditor_SelectedChanged;
                _activeDocument.PrintedGraphicsEditingHost.Editor.InputEventManager.CanvasCoordinatesChanged -= InputEventManager_CanvasCoordinatesChanged;
            }
        }

        void PrintedGraphicsEditor_ElementCollectionChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => MarkerInformation);
        }

        void PrintedGraphicsEditor_SelectedChanged(object sender, EventArgs e)
        {
            _selectedElements = _activeDocument.PrintedGraphicsEditingHost.Editor.Elements.Selected.ToList();
            RaisePropertyChanged();
        }

        /// <summary>
        /// Attaches or detaches the document's own events, then does the same for all three
        /// editors. Each editor method checks the editing mode itself when attaching.
        /// </summary>
        void RegisterActiveDocumentEvents(bool register)
        {
            if (_activeDocument == null)
                return;

            if (register)
            {
                _activeDocument.ActiveViewChanged += ActiveDocument_ActiveViewChanged;
                _activeDocument.EditingModeChanged += ActiveDocument_EditingModeChanged;
                _activeDocument.JobChanging += ActiveDocument_JobChanging;
                _activeDocument.JobChanged += ActiveDocument_JobChanged;
            }
            else
            {
                _activeDocument.ActiveViewChanged -= ActiveDocument_ActiveViewChanged;
                _activeDocument.EditingModeChanged -= ActiveDocument_EditingModeChanged;
                _activeDocument.JobChanging -= ActiveDocument_JobChanging;
                _activeDocument.JobChanged -= ActiveDocument_JobChanged;
            }

            RegisterProjectEditorEvents(register);
            RegisterNestEditorEvents(register);
            RegisterPrintedGraphicsEditorEvents(register);
        }

        void _documentManager_ActiveDocumentChanged(object sender, EventArgs e)
        {
            // Detaching first uses the old `_activeDocument`. Swapping the field before this step
            // would leave handlers on the previous document.
            RegisterActiveDocumentEvents(false);
            // A document of any other type leaves the field null, which sends control into the
            // empty-list branch below.
            _activeDocument = _documentManager.ActiveDocument as ProjectDocument;
            RegisterActiveDocumentEvents(true);
            if (_activeDocument != null)
            {
                _selectedPatterns = _activeDocument.ProjectEditor.Patterns.Selected.ToList();
                _selectedCopies = _activeDocument.NestEditor.CurrentCopies.Selected.ToList();
                // The printed-graphics editor is only read in PrintedGraphics mode; in other modes
                // an empty list is used instead.
                _selectedElements = _activeDocument.EditingMode == ProjectEditing.EditingMode.PrintedGraphics ? _activeDocument.PrintedGraphicsEditingHost.Editor.Elements.Selected.ToList() : new List<Element>();
            }
            else
            {
                _selectedPatterns = new List<Core.Pattern>();
                _selectedCopies = new List<Copy>();
                _selectedElements = new List<Element>();

            }
            // One notification follows the swap, after all selection copies have been refilled.
            RaisePropertyChanged();
        }

        void _documentManager_IsLoadingChanged(object sender, EventArgs e)
        {
            // The text is only set when loading starts. When loading ends, the bar is hidden but
            // the last text stays until it is next replaced.
            if (_documentManager.IsLoading)
                ProgressBarText = Properties.Resources.LoadingFiles;
            IsProgressVisible = _documentManager.IsLoading;
        }

        void _documentManager_IsAutoSaveChanged(object sender, EventArgs e)
        {
            // Shares the progress bar with loading, so whichever flag changed last decides whether
            // the bar is visible.
            if (_documentManager.IsAutoSaving)
                ProgressBarText = Quaneren.Presentation.Core.Properties.Resources.AutoSavingFileStatusBarText;
            IsProgressVisible = _documentManager.IsAutoSaving;
        }

        void RegisterDocumentManagerEvents(bool register)
        {
            if (register)
            {
                _documentManager.ActiveDocumentChanged += _documentManager_ActiveDocumentChanged;
                _documentManager.IsLoadingChanged += _documentManager_IsLoadingChanged;
                _documentManager.IsAutoSavingChanged += _documentManager_IsAutoSaveChanged;
            }
            else
            {
                _documentManager.ActiveDocumentChanged -= _documentManager_ActiveDocumentChanged;
                _documentManager.IsLoadingChanged -= _documentManager_IsLoadingChanged;
                _documentManager.IsAutoSavingChanged -= _documentManager_IsAutoSaveChanged;
            }
        }
        #endregion

        #region Interface Implementation

        /// <summary>
        /// Detaches document handlers before document-manager handlers, then lets the base class
        /// finish its own cleanup.
        /// </summary>
        public override void Cleanup()
        {
            RegisterActiveDocumentEvents(false);
            RegisterDocumentManagerEvents(false);
            base.Cleanup();
        }

        #endregion

        #endregion

        #region Private

        bool IsProjectEditorActive
        {
            get
            {
                return _activeDocument != null && _activeDocument.ActiveView == _activeDocument.ProjectEditor;
            }
        }

        bool IsNestEditorActive
        {
            get
            {
                return _activeDocument != null && _activeDocument.ActiveView == _activeDocument.NestEditor;
            }
        }

        bool IsPrintedGraphicsEditorActive
        {
            get
            {
                // Also requires PrintedGraphics mode, so the Editor reference is compared only in
                // that mode.
                return _activeDocument != null && _activeDocument.EditingMode == ProjectEditing.EditingMode.PrintedGraphics && _activeDocument.ActiveView == _activeDocument.PrintedGraphicsEditingHost.Editor;
            }
        }

        bool AnyPatternsSelected
        {
            get
            {
                return _selectedPatterns != null && _selectedPatterns.Any();
            }
        }

        bool AnyCopiesSelected
        {
            get
            {
                return _selectedCopies != null && _selectedCopies.Any();
            }
        }
        #endregion

        #region Public

        #region Properties

        public bool IsProgressVisible
        {
            get
            {
                return _isProgressVisible;
            }
            set
            {
                _isProgressVisible = value;
                RaisePropertyChanged(() => IsProgressVisible);
            }
        }

        public string ProgressBarText
        {
            get
            {
                // Falls back to the loading-files text the first time it is read and stores that
                // value, so the bar has text before any progress event arrives.
                return _progressBarText ?? (_progressBarText = Quaneren.PatternSmith.Properties.Resources.LoadingFiles);
            }
            set
            {
                _progressBarText = value;
                RaisePropertyChanged(() => ProgressBarText);
            }
        }

        public int UnloadedCadShotFiles
        {
            get { return _context.CadShotItemManager.GetUnloadedCadShotFileCount(); }
        }

        public bool HaveUnloadedCadShotFiles
        {
            get { return _context.CadShotItemManager.HasUnloadedFiles; }
        }

        /// <summary>
        /// With one pattern selected, shows that pattern's copies in the current nest against its
        /// total quota. For example, three copies against a quota of 5 formats 3 and 5 through
        /// NumberOfNumber. With several patterns, it adds up their copies instead, so A with 2 and
        /// B with 4 shows "6", with no quota.
        /// </summary>
        string GetProjectEditorCopies()
        {
            if (!AnyPatternsSelected)
                return "";

            Core.Nesting.Nest nest = _activeDocument.ProjectDefinition.Project.CurrentNest;
            if (_selectedPatterns.Count == 1)
            {
                Quaneren.Core.Pattern sel = _selectedPatterns.First();
                QuotaConstraint qc = sel.Constraints.Quota;
                int current = nest.Copies.Count(c => c.Source == sel);
                int total = qc.TotalQuota;
                return string.Format(CultureInfo.CurrentUICulture, Properties.Resources.NumberOfNumber, current, total);
            }
            else
            {
                // Counts copies in the current nest whose Source is each selected pattern, then
                // adds the counts.
                int current = _selectedPatterns.Select(p => nest.Copies.Where(c => c.Source == p)).Select(c => c.Count()).Sum();
                return current.ToString();
            }
        }

        /// <summary>
        /// Current is always the number of selected copies. A quota total is shown only when every
        /// selected copy comes from one source pattern. For example, four copies from two patterns
        /// show "4".
        /// </summary>
        string GetNestEditorCopies()
        {
            if (!AnyCopiesSelected)
                return "";

            Core.Pattern[] sourcePatterns = _selectedCopies.Select(c => c.Source).Distinct().ToArray();
            int current = _selectedCopies.Count;
            if (sourcePatterns.Length == 1)
            {
                int total = _selectedCopies.First().Source.Constraints.Quota.TotalQuota;
                return string.Format(Properties.Resources.NumberOfNumber, current, total);
            }
            return current.ToString(CultureInfo.CurrentUICulture);
        }

        public string CopyInformation
        {
            get
            {
                // Which editor is the active view picks the counting method; the printed-graphics
                // editor has no copy information and gets an empty string.
                if (IsProjectEditorActive)
                    return GetProjectEditorCopies();
                else if (IsNestEditorActive)
                    return GetNestEditorCopies();

                return "";
            }
        }

        public Visibility ShowCopyInformation
        {
            get
            {
                // Hidden unless the active editor has something selected, matching the cases where
                // CopyInformation is not empty.
                return GetVisibility((IsProjectEditorActive && AnyPatternsSelected) || (IsNestEditorActive && AnyCopiesSelected));
            }
        }

        /// <summary>
        /// Shows placed markers against expected marker positions. Expected positions are the
        /// fiducial count times (first separators + 1) times (second separators + 1). For example,
        /// 4 fiducials with 1 first and 2 second separators give 4 × 2 × 3 = 24.
        /// </summary>
        public string MarkerInformation
        {
            get
            {
                if (_activeDocument == null || _activeDocument.EditingMode != ProjectEditing.EditingMode.PrintedGraphics)
                    return "";

                _activeDocument.PrintedGraphicsEditingHost.Editor.GetSeparatorLocations(out IReadOnlyList<double> firstSeparators, out IReadOnlyList<double> secondSeparators);
                var markerPositions = _activeDocument.PrintedGraphicsEditingHost.Editor.Markers.Count();
                var PdfFiducialCount = _activeDocument.PrintedGraphicsEditingHost.Helper.PdfFiducialCount;
                // When the pattern belongs to the master fiducial pattern, the master markers are
                // left out of the placed count and one fiducial is dropped from the total. In the
                // example above, 4 becomes 3 and the total becomes 3 × 2 × 3 = 18.
                if (_activeDocument.PrintedGraphicsEditingHost.Helper.PatternPartOfMasterFiducialPattern)
                {
                    markerPositions -= (_activeDocument.PrintedGraphicsEditingHost.Editor.Markers.Count(m => m.IsMaster));
                    PdfFiducialCount--;
                }
                int total = (PdfFiducialCount) * (firstSeparators.Count + 1) * (secondSeparators.Count + 1);
                return string.Format(Properties.Resources.NumberOfNumber, markerPositions, total);
            }
        }

        public int SelectedCount
        {
            get
            {
                // Checked in the same order as CopyInformation, so the project editor wins if
                // several checks would match; no matching view gives 0.
                if (IsProjectEditorActive)
                    return _selectedPatterns.Count;
                else if (IsNestEditorActive)
                    return _selectedCopies.Count;
                else if (IsPrintedGraphicsEditorActive)
                    return _selectedElements.Count;
                return 0;
            }
        }

        public string MousePosition
        {
            get
            {
                // NaN coordinates mean no position is known, so the label is blank rather than
                // showing NaN.
                if (double.IsNaN(_canvasCoordinates.X) || double.IsNaN(_canvasCoordinates.Y)) return "";

                // Converts from native units to the user's length unit setting before formatting
                // each axis.
                var converter = AppSettings.Default.LengthConverter;
                var conversionFormat = LengthUnitsConverter.GetFormat(null);
                string x = converter.FromNative(_canvasCoordinates.X).ToString(conversionFormat);
                string y = converter.FromNative(_canvasCoordinates.Y).ToString(conversionFormat);

                return $"{Presentation.Core.Properties.Resources.XColonLabel} {x} {Presentation.Core.Properties.Resources.YColonLabel} {y}";
            }
        }

        /// <summary>
        /// Picks the status text and icon name. Visibility starts as true and is cleared only in
        /// the unlocked, not-expiring branch. UnlockStatus has no change notification of its own,
        /// so callers other than the constructor must notify afterwards, as
        /// Rights_UnlockStatusChanged does.
        /// </summary>
        void SetUnlockStatusInfo()
        {
            _showUnlockStatus = true;
            UnlockStatus status = Rights.Management.GetUnlock();
            if (status.LoadStatus != PermissionStatus.Unlocked)
            {
                // In a trial with no unlock applied, 2 or more remaining days show the day count
                // with the "Time" icon, and exactly 1 shows the ends-tomorrow text.
                if (!status.IsUnlockApplied() && Rights.Management.DaysRemainingInTrialPeriod > 1)
                {
                    UnlockStatus = string.Format(Common.UI.Security.SecurityResources.DaysLeftInTrial, Rights.Management.DaysRemainingInTrialPeriod);
                    _unlockImageName = "Time";
                }
                else if (!status.IsUnlockApplied() && Rights.Management.DaysRemainingInTrialPeriod == 1)
                {
                    UnlockStatus = SecurityResources.StatusBarTrialEndsTomorrow;
                    _unlockImageName = "TimeSoon";
                }
                else
                {
                    // Reached when an unlock is applied but the product is not unlocked, or when
                    // the trial has 0 or fewer days left. An end date selects the
                    // subscription-expired text; otherwise the unlock-app text is shown with its
                    // app tag replaced.
                    UnlockStatus = status.HasEndDate ? SecurityResources.StatusBarSubscriptionExpired : Rights.Management.ReplaceAppTag(SecurityResources.StatusBarUnlockApp);
                    _unlockImageName = "TimeExpired";
                }
            }
            else
            {
                if (status.IsSubscriptionAboutToExpire)
                {
                    _unlockImageName = "TimeSoon";
                    // Even when unlocked, an expiring subscription keeps the status visible, using
                    // the expired text if the end has already passed.
                    UnlockStatus = status.HasSubscriptionExpired ? SecurityResources.StatusBarSubscriptionExpired : SecurityResources.StatusBarSubscriptionExpiresSoon;
                }
                else
                {
                    _showUnlockStatus = false;
                    _unlockImageName = string.Empty;
                    UnlockStatus = string.Empty;
                }
            }
        }

        public Visibility UnlockStatusVisibility
        {
            get
            {
                return GetVisibility(_showUnlockStatus);
            }
        }

        public ImageSource UnlockStatusIcon
        {
            get
            {
                // An empty name means no icon, so the binding gets null instead of a failed image
                // lookup.
                if (string.IsNullOrEmpty(_unlockImageName))
                {
                    return null;
                }
                // Loads the named image at 16 × 16.
                return (ImageSource)BindImageExtension.Get(_unlockImageName, 16, 16, null);
            }
        }

        public string UnlockStatus
        {
            get;
            private set;
        }

        public RelayCommand ShowUnlockDialogCommand
        {
            // Created on first read and reused afterwards, so every binding shares one command
            // instance.
            get { return _showUnlockDialogCommand ?? (_showUnlockDialogCommand = new RelayCommand(ShowUnlockDialog, false)); }
        }


        void ShowUnlockDialog()
        {
            // Shows the unlock dialog with the main window as its owner.
            Rights.Management.DisplayUnlockDialog(ApplicationContainer.MainWindow, (Assembly)null, true);
        }

        void Rights_UnlockStatusChanged(object sender, EventArgs e)
        {
            // Recomputes first, because the three notifications below make bindings read the new
            // values.
            SetUnlockStatusInfo();
            RaisePropertyChanged(() => UnlockStatusVisibility);
            RaisePropertyChanged(() => UnlockStatusIcon);
            RaisePropertyChanged(() => UnlockStatus);
        }
        #endregion

        #endregion
    }
}
