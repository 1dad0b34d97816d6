/*
 * Creates offset copies of the selected continuous entities, with a live preview that follows the
 * mouse. On each mouse move, ShowPreview finds which side of the nearest selected curve the
 * pointer is on and uses it as the sign of the offset. It then rebuilds the preview entities
 * through MakeOffsetEntities. The distance comes either from valid custom text (at least
 * MinOffset) or from the selected preset. Property setters and selection changes set _forceUpdate
 * so the next mouse move rebuilds even when the side is unchanged. A confirm while previewing runs
 * Accept, which records undo, hands an OffsetPresetSource and two static callbacks to the pattern
 * manager, then closes the tool.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim.Offsets;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.CommandWpf;

// ReSharper disable once CheckNamespace
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim
{
    [SuppressMessage("Microsoft.Design", "CA1001: Types that own disposable fields should be disposable", Justification = "Type never used for disposable members.")]
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        // the change preview and keep preview code take some getting used to, so i've left in some 
        // alternate options that include a default selected as well
        // These may be useful for debugging if someday the preview behaviour is messed up again
        public static readonly string MouseMovePreviewId = "Mouse Move Preview";
        /// <summary>
        /// ConfirmLocationWithMouseId's profile is registered under ConfirmLocationId, and
        /// GetAction maps both ids to ConfirmAction.
        /// </summary>
        public static readonly string ConfirmLocationId = "Confirm Location";
        public static readonly string ConfirmLocationWithMouseId = "Confirm Location With Mouse";
        public static readonly string DebugId = "Debug";
        public static readonly string TempConfirmId = "TempConfirm";
        public static readonly string TempMouseClickPreviewId = "Debug";
        /// <summary>
        /// True only when the custom offset text parses to at least MinOffset; while true,
        /// GetOffset and the previews use the custom value instead of the selected preset.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            
            private set
            {
                if (_isValid != value)
                {
                    _isValid = value;
                    RaisePropertyChanged(() => IsValid);
                }
            }
        }

        public enum OffsetType
        {
            PositiveOffset,
            NegativeOffset,
        }

        /// <summary>
        /// Custom text below this distance is rejected, e.g. "0.01" parses but leaves IsValid
        /// false, so the selected preset stays in use.
        /// </summary>
        public const double MinOffset = 0.02; 

        private bool _isPreviewing = false;
        /// <summary>
        /// Makes the next ShowPreview rebuild even if the pointer is still on the same side;
        /// ShowPreview clears it once consumed.
        /// </summary>
        private bool _forceUpdate;
        /// <summary>
        /// Set only by EditOffsets; Cleanup writes the preset list back to settings only when this
        /// is true.
        /// </summary>
        private bool _offsetsChanged;
        private bool _debug;
        private Point2d _currentLocation;
        private Point2d _previousLocation;
        /// <summary>
        /// Pointer moves shorter than this are ignored, e.g. from (0,0) to (0.3,0) is 0.3 &lt; 0.4,
        /// so no side test or rebuild runs.
        /// </summary>
        private const double MouseMoveTolerence = 0.4;

        private readonly ToolSettings _settings;
        private readonly ObservableCollection<OffsetPreset> _offsets;
        private OffsetType _currentOffsetType;
        private int _selectedOffsetIndex;
        private OffsetPreset _selectedOffset;
        private string _customOffset;
        /// <summary>
        /// Holds the last custom value that passed validation; later invalid text does not clear
        /// it.
        /// </summary>
        private double? _customOffsetValue;
        private bool _isValid;
        private bool _extendTrim;
        private ToolPanelView _view;

        public Tool(IToolHost host, Branch branch) : base(host, branch)
        {
            // The same visuals and handles instances are shared by the selection behaviors below.
            var visuals = new VisualInstance(host.StickyInterval);
            var handles = new HandleInstance(host.StickyInterval);
            _isPreviewing = false;
            
            InitializeBehavior(new Behaviors.Select(host, visuals, handles, null, null));
            InitializeBehavior(new Behaviors.SelectAll(host));
            // Behaviors that change the selection report back through OnSelectedChanged, which
            // either forces a rebuild or closes the tool.
            InitializeBehavior(new Behaviors.Multiselect(host, visuals, OnSelectedChanged));
            InitializeBehavior(new Behaviors.SelectLinked(host, visuals, OnSelectedChanged));
            InitializeBehavior(new Behaviors.MarqueeSelect(host, visuals, handles, OnSelectedChanged));
            InitializeBehavior(new Behaviors.DeselectAll(host, () => { OnCloseRequested(new CloseToolEventArgs(false)); }));

            // give us mouse movemnt no matter where it happens on the screen
            Host.ForceFocusOnMouseMove = true;
            _currentOffsetType = OffsetType.PositiveOffset;
            _previousLocation = Point2d.Zero;
            _debug = false;
            // Empty text fails to parse, so IsValid starts false and the preset offset is used
            // until valid text is typed.
            CustomOffset = "";
            _offsetsChanged = false;
            
            var editorSettings = host.EditingSource.SettingsSource.PatternEditorSettings;
            _settings = editorSettings.GetSettings<ToolSettings>();

            // Without stored settings the constructor stops here, before presets are loaded and
            // before any selected entities are reversed.
            if (_settings == null)
            {
                return;
            }

            _offsets = new ObservableCollection<OffsetPreset>(_settings.Offsets);
            _selectedOffsetIndex = _settings.SelectedOffset;
            // The stored index is used directly to pick the preset shown as selected.
            _selectedOffset = _offsets[_selectedOffsetIndex];
            ExtendTrim = _settings.ExtendTrim;

            // Entities flagged by GetEntitiesToReverse among the selection's continuous groups are
            // reversed before the first preview is built.
            var entitiesToReverse = new EntityCollection(Host.Visuals.SelectedInteractable.Select(v => v.Entity).ToList()).ContinuousEntities.GetEntitiesToReverse();
            if (entitiesToReverse.Any())
            {
                Reverse.ReverseEntities(host, entitiesToReverse);
            }
        }

        protected override void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            base.SettingsSource_LengthUnitsChanged(sender, e);

            // Each preset raises its offset change so displayed distances refresh in the new
            // units.
            foreach (var preset in _offsets)
            {
                preset.RaiseOffsetChanged();
            }
        }

        public OffsetPreset SelectedOffset
        {
            get => _selectedOffset;
            
            set
            {
                _selectedOffset = value;
                // The index is kept alongside the preset so Cleanup can store the choice, and
                // _forceUpdate makes the next mouse move show the new distance.
                _selectedOffsetIndex = _offsets.IndexOf(value);
                _forceUpdate = true;
            }
        }

        public string CustomOffset
        {
            // Once a valid value has been parsed, this returns that number in current-culture form
            // rather than the raw text, and it keeps returning it after later invalid input.
            get => _customOffsetValue == null ? _customOffset : _customOffsetValue.Value.ToString(CultureInfo.CurrentCulture);
            
            set
            {
                _customOffset = value;
                // A rebuild is forced when validity flips or the new text is valid; going from
                // "ab" to "abc" (both invalid) forces nothing, while "0.5" to "abc" falls back to
                // the preset and rebuilds.
                var previouslyValid = IsValid;
                ValidateText(value);
                if (previouslyValid != IsValid || IsValid)
                {
                    _forceUpdate = true;
                }
            }
        }

        private void ValidateText(string text)
        {
            // Parsing uses the current culture; "0.5" sets IsValid and stores 0.5, while "0.01"
            // clears IsValid but leaves any earlier stored value in place.
            if (double.TryParse(text, out var customOffset))
            {
                IsValid = customOffset >= MinOffset;
                if (IsValid)
                {
                    _customOffsetValue = customOffset;
                }
            }
            else
            {
                IsValid = false;
            }
        }

        public bool ExtendTrim
        {
            get => _extendTrim;
            set
            {
                _extendTrim = value;
                _forceUpdate = true;
            }
        }

        public ObservableCollection<OffsetPreset> Offsets => _offsets;

        public override string Name => Resources.CopyOffsetTool;

        public override string Description => Resources.CopyOffsetToolDescription;

        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

        public override string ImageName => "Scale";

        /// <summary>
        /// Writes back only what the settings allow (selected index, extend-trim flag) plus the
        /// preset list if it was edited, saves, then stops forcing focus on mouse move.
        /// </summary>
        public override void Cleanup()
        {
            Host.ForceFocusOnMouseMove = false;

            var editorSettings = Host.EditingSource.SettingsSource.PatternEditorSettings;
            var settings = editorSettings.GetSettings<ToolSettings>();
            if (settings != null)
            {
                if (settings.SelectedOffsetUpdate)
                {
                    settings.SelectedOffset = _selectedOffsetIndex;
                }

                if (settings.ExtendTrimUpdate)
                {
                    settings.ExtendTrim = ExtendTrim;
                }

                if (_offsetsChanged)
                {
                    settings.Offsets = Offsets.ToList();
                }

                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        private void OnSelectedChanged()
        {
            // Resetting _isPreviewing means a confirm click is ignored until a preview has been
            // built for the new selection; an empty selection closes the tool with true.
            if (Host.Visuals.SelectedInteractable.Any())
            {              
                _forceUpdate = true;
                _isPreviewing = false;
            }
            else
            {
                OnCloseRequested(new CloseToolEventArgs(true));
            }
        }

        public override void Cancel(ProfileData data)
        {            
            // Cancels pending pattern work, clears the selection and returns focus to the view
            // before closing with false.
            Host.PatternManager.Cancel();
            Host.DeselectAll();
            Host.FocusView();
            OnCloseRequested(new CloseToolEventArgs(false));
        }

        /// <summary>
        /// Yields the unsigned distance, or null when none is usable, which makes CanAccept false;
        /// the sign is applied later by GetTrueOffset.
        /// </summary>
        private double? GetOffset()
        {
            if (IsValid)
            {
                if (_customOffsetValue != null)
                {
                    return _customOffsetValue;
                }
                else if (double.TryParse(_customOffset, out var customOffset))
                {
                    return customOffset >= MinOffset ? customOffset : (double?)null;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return SelectedOffset.Offset;
            }
        }

        protected override bool CanAccept()
        {
            return GetOffset().HasValue;
        }

        private void ShowPreview()
        {
            Preview();
        }

        public RelayCommand ShowPreviewCommand => _showPreviewCommand ?? (_showPreviewCommand =
                                                      new RelayCommand(ShowPreview));

        private RelayCommand _showPreviewCommand;

        public RelayCommand EditOffsetsCommand => _editOffsetsCommand ?? (_editOffsetsCommand =
            new RelayCommand(EditOffsets));

        private RelayCommand _editOffsetsCommand;
        private RelayCommand _hidePreviewCommand;
        
        private void EditOffsets()
        {
            var originalSelection = _selectedOffsetIndex;
            // The dialog's presets replace the current list only when it returns true; a cancelled
            // dialog leaves list and selection untouched.
            var result = OffsetPresetDialog.ShowDialog(_offsets, _settings);
            if (!result.Value)
            {
                return;
            }
            
            _offsetsChanged = true;
            _offsets.Clear();

            foreach (var offset in result.Offsets)
            {
                _offsets.Add(offset);
            }

            // Keeps the selection in range when presets were removed, e.g. index 4 with 3
            // remaining presets becomes index 2.
            if (originalSelection >= _offsets.Count)
            {
                originalSelection = _offsets.Count - 1;
            }

            _selectedOffsetIndex = originalSelection;
            _selectedOffset = _offsets[_selectedOffsetIndex];
            // The fields were set directly, so the view is notified here rather than through the
            // SelectedOffset setter.
            this.RaisePropertyChanged(() => SelectedOffset);
        }

        private void HidePreview()
        {
            ClearPreview();
            // With _isPreviewing false, ConfirmAction does nothing until the mouse builds a new
            // preview.
            _isPreviewing = false;
        }

        public RelayCommand HidePreviewCommand =>
            _hidePreviewCommand ?? (_hidePreviewCommand = new RelayCommand(HidePreview));

        /* offset type calculation is a little rough. We want to see if the point is above or below the selected line.
           This is tricky since lines have 2 sides to them and really multiple different lines. We must look at the selected
           curve and test each segment to see if that is closest. The inherent split of space into 2 areas by a line is an
           unavoidable fringe case. As long as the closest line is selected the alforithim will work mostly as intended.
           We must also avoid line extentions null case where the defualt line is invalid (start = end) as it does
           not exist. */

        private OffsetType GetOffsetType(EntityCollection selectedEntities, Point2d point)
        {
            var realPoint = point;
            ContinuousEntity closest = null;
            var closestDistance = double.MaxValue;
            foreach (var entity in selectedEntities.ContinuousEntities)
            {
                var testPoint = entity.ClosestCurvePoint(realPoint);
                var distance = testPoint.DistanceTo(realPoint);
                if (distance < closestDistance)
                {
                    closest = entity;
                    closestDistance = distance;
                }
            }

            if (closest == null)
            {
                // With no continuous entities the previous side is kept.
                return _currentOffsetType;
            }
            
            var poly = closest.GetPoly(new PositiveDouble(0.1));
            var closedPoly = closest.IsClosed;
            var lineAB = new Line2d(Point2d.Zero, Point2d.Zero);
            // false value due to start = end essentially = being invalid
            closestDistance = double.MaxValue;
            foreach (var line in poly.PolygonSegments)
            {

                // For an open entity, the segment running from its End back to its Start (within
                // 0.011) is skipped, so the side test never uses it.
                if (line.A.IsWithinCircle(closest.End, 0.011) && !closedPoly)
                {
                    if (line.B.IsWithinCircle(closest.Start, 0.011))
                    {
                        continue;
                    }
                }
                var distance = line.DistanceTo(realPoint);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    lineAB = line;
                }
            }

            var origin = lineAB.A;
            var relativeAngle = (lineAB.B - origin).Angle;
            // Rotating by the negative segment angle puts the segment along +X, so the sign of Y
            // tells which side of it the point lies on.
            var relativeLocation = (realPoint - origin).Rotate(-relativeAngle);
            return relativeLocation.Y < 0 ? OffsetType.PositiveOffset : OffsetType.NegativeOffset;
        }

        private double GetTrueOffset()
        {
            // A missing offset becomes 0, which callers treat as nothing to do; e.g. preset 0.5 on
            // the negative side gives -0.5.
            var appliedOffset = GetOffset() ?? 0;
            
            return _currentOffsetType == OffsetType.NegativeOffset ? (-1 * appliedOffset) : appliedOffset;
        }

        private void ToggleDebug(ProfileData data)
        {
            _debug = !_debug;
        }

        /// <summary>
        /// Runs on every mouse move and bails out early when the selection is empty, when movement
        /// is under the tolerance, or when the side is unchanged and no update is forced.
        /// </summary>
        private void ShowPreview(ProfileData data)
        {
            if (!Host.Visuals.SelectedInteractable.Any())
            {
                _isPreviewing = false;
                return;
            }

            // We make some changes to help with rendering speed
            _currentLocation = Host.CanvasManager.GetPosition(Host.TrackedPosition);
            if (_previousLocation.DistanceTo(_currentLocation) < MouseMoveTolerence)
            {
                return;
            }
            _previousLocation = _currentLocation;
            
            var entityBank = new EntityCollection(Host.Visuals.SelectedInteractable.Select(v => v.Entity).ToList());
            var offsetType = GetOffsetType(entityBank, _currentLocation);
            if (_currentOffsetType == offsetType && !_forceUpdate)
            {
                return;
            }
            
            _forceUpdate = false;
            _currentOffsetType = offsetType;
            var offset = GetTrueOffset();
            // A zero offset returns after _forceUpdate was cleared, so the preview waits for a
            // side change or another forcing setter.
            if (offset == 0.0)
            {
                return;
            }

            Preview();
            _isPreviewing = true;
            
            // do actual preview now
            var entities = new EntityCollection(Host.Visuals.SelectedInteractable.Where(IsContinuous).ToList().Select(v => v.Entity));
            // A valid custom value is wrapped in a temporary "userDefined" preset carrying the
            // signed offset; otherwise the selected preset is passed.
            var offsetPreset = IsValid ? new OffsetPreset("userDefined", OffsetPreset.ColorDefault, offset) { SettingsSource = Host.EditingSource.SettingsSource } : _selectedOffset;
            var dataContext = new OffsetPresetSource(entities, Host, offsetPreset, offset, ExtendTrim);
            AddPreviewEntities(MakeOffsetEntities(dataContext));
        }

        /// <summary>
        /// Callback passed to the pattern manager; state is the OffsetPresetSource given to Add,
        /// and each produced entity becomes a visual on its host.
        /// </summary>
        private static void AddEntityCollectionToHost(object state, EntityCollection entities)
        {
            var dataContext = (OffsetPresetSource)state;
            foreach (var entity in entities)
            {
                dataContext.Host.AddVisual(entity, true, true);
            }
        }

        /// <summary>
        /// Static and driven only by state, so the same routine builds both the preview and the
        /// accepted result. With ExtendTrim on, offsets are made per connected group so neighbours
        /// extend or trim to meet; otherwise each entity is offset on its own.
        /// </summary>
        private static EntityCollection MakeOffsetEntities(object state)
        {
            var entities = new EntityCollection();
            var dataContext = (OffsetPresetSource)state;
            var seam = new Seam(dataContext.ReferenceLayer, dataContext.Offset, SeamStyle.Extend, SeamStyle.Extend);
            // A single closed entity takes the plain per-entity path even when ExtendTrim is on.
            var closed = dataContext.Entities.ContinuousEntities.Count() == 1 && dataContext.Entities.ContinuousEntities.First().IsClosed;
            if (dataContext.ExtendTrim && !closed)
            {
                // because we want to extend and trim, we need to incorporate past / future results in creating these
                var traceEntities = new List<Entity>();
                foreach (var entity in dataContext.Entities.ContinuousEntities)
                {
                    // Works on copies, each given the seam on its own layer, so the grouping below
                    // sees the offset settings per entity.
                    var copyContinuous = (ContinuousEntity)entity.Copy();
                    var tempContinuous = copyContinuous.With(null, seam.WithLayer(copyContinuous.Layer));
                    traceEntities.Add(tempContinuous);
                }

                var bank = new EntityCollection(traceEntities);
                // Grouping with tolerance 0.011 splits the copies into a perimeter and open paths;
                // each group is offset together so adjoining results are extended or trimmed
                // against each other.
                var group = bank.GetGroupedEntities(PerimeterOptions.Everything, DirectionConstraint.None, CycleGroups.All, 0.011);
                var result = new EntityCollection();
                if (group.Perimeter.Any())
                {
                    result.AddRange(group.Perimeter.GetExtendedOrTrimmedEntityOffsets(dataContext.Offset));
                }

                foreach (var path in group.PathsResult)
                {
                    result.AddRange(path.GetExtendedOrTrimmedEntityOffsets(dataContext.Offset));
                }

                return result;
            }

            foreach (var entity in dataContext.Entities.ContinuousEntities)
            {
                var entityCopy = (ContinuousEntity)entity.Copy();
                var thing = entityCopy.GetOffsetEntity(dataContext.Offset);
                // Entities whose offset comes back null are dropped from the result.
                if (thing != null)
                {
                    entities.Add(thing);
                }
            }

            return entities;
        }

        private void ConfirmAction(ProfileData data)
        {
            // A confirm only counts once a preview is showing, so the user has seen the side that
            // will be used.
            if (_isPreviewing)
            {
                Accept();
            }
        }

        protected override void Accept()
        {
            base.Accept();

            var trueOffset = GetTrueOffset();
            // A zero offset leaves the pattern unchanged; the base Accept has already run at this
            // point.
            if (trueOffset == 0)
            {
                return;
            }

            var entities = new EntityCollection(Host.Visuals.SelectedInteractable.Where(IsContinuous).ToList().Select(v => v.Entity));

            // Record and Stop bracket the pattern-manager add so it undoes as one labelled step.
            Host.UndoRedo.Record();
            var offsetPreset = IsValid ? new OffsetPreset("userDefined", OffsetPreset.ColorDefault, trueOffset) { SettingsSource = Host.EditingSource.SettingsSource } : _selectedOffset;
            var dataContext = new OffsetPresetSource(entities, Host, offsetPreset, trueOffset, ExtendTrim);
            Host.PatternManager.Add(dataContext, MakeOffsetEntities, AddEntityCollectionToHost);
            Host.UndoRedo.Stop(Resources.DuplicateOffsetUndoHeader);
            // Selection notification and tool closing are queued on the dispatcher so they run
            // after the current input handling finishes.
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
            Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(true));
        }

        #region Input Handling

        /// <summary>
        /// Each id yields at most one profile: a mouse move with no buttons pressed, the D key
        /// going down, or a mouse-down registered under ConfirmLocationId.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == MouseMovePreviewId)
            {
                yield return new MouseProfile(MouseMovePreviewId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
            }

            if (id == DebugId)
            {
                yield return new KeyProfile(DebugId, Key.D, KeyState.Down);
            }

            if (id == ConfirmLocationWithMouseId)
            {
                yield return new MouseProfile(ConfirmLocationId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }
        }

        /// <summary>
        /// The tool's own four ids come first, followed by every id from the base tool.
        /// </summary>
        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return MouseMovePreviewId;
                yield return ConfirmLocationId;
                yield return ConfirmLocationWithMouseId;
                yield return DebugId;

                foreach (var profile in base.ActionIds)
                {
                    yield return profile;
                }
            }
        }

        /// <summary>
        /// Ids this tool does not handle fall through to the base tool's actions.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            if (id == MouseMovePreviewId)
            {
                return ShowPreview;
            }

            if (id == ConfirmLocationId)
            {
                return ConfirmAction;
            }

            if (id == ConfirmLocationWithMouseId)
            {
                return ConfirmAction;
            }

            if (id == DebugId)
            {
                return ToggleDebug;
            }

            return base.GetAction(id);
        }
        #endregion
    }
}
