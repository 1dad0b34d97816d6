using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Nesting;
using Quaneren.Nesting.NestFab.Serialization;
using Quaneren.Nesting.Settings;
using Quaneren.PatternSmith.Composition;
using Quaneren.Plotting.Plotters;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Nesting.Features;
using Quaneren.Presentation.Project.Features;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing
{
    public sealed partial class ProjectDocument : ProjectDocumentBase, INestDataQuerySource, IProjectFileSource, IProjectMaterialSource, IPatternOperationContainer
    {
        #region Public properties

        /// <summary>
        /// Gets the collection of project's nests, which are manipulated in the main UI.
        /// </summary>
        public IEnumerable<NestItem> NestItems => Project.CurrentMaterialNests.Select(n => new NestItem(this, n, 200, 100));

        /// <summary>
        /// Currently selected nest.
        /// </summary>
        public Nest SelectedNest
        {
            get => Project.CurrentNest;
            set => NestEditor.ChangeCurrentNest(value);
        }

        /// <summary>
        /// Gets the default nesting length associated with the current nest and plotter configuration.
        /// </summary>
        internal double GetDefaultNestingLength()
        {
            // Throws InvalidCastException when the current nest's material is not a RollInstance,
            // unlike GetMaterialNestingLength, which reports NotSupportedException for the same
            // case.
            var currentRoll = (RollInstance)Project.CurrentNest.Material;
            var rectangularPlotter = PlotterManager.Plotter as QuanerenRectangularPlotter;
            // A conveyor, or a plotter that is not a rectangular one, has no fixed table to bound
            // the nest, so the roll length is used; only a fixed rectangular table supplies its
            // own length.
            return rectangularPlotter == null || rectangularPlotter.IsConveyor
                ? currentRoll.Length
                : rectangularPlotter.Length;
        }

        /// <summary>
        /// Gets the nesting length defined for the specified nest. If the nest does not define a length, this method
        /// returns <see cref="GetDefaultNestingLength"/>.
        /// </summary>
        /// <param name="nest">Nest for which to retrieve the length associated with its material.</param>
        public double GetMaterialNestingLength(Nest nest)
        {
            var rollInstance = nest.Material as RollInstance;
            if (rollInstance == null)
                throw new NotSupportedException("Material instance type is not supported.");
            // A zero or negative roll length means the nest defines no length of its own, so the
            // length falls back to the plotter table or the default.
            if (rollInstance.Length > 0)
                return rollInstance.Length;
            var rectangularPlotter = PlotterManager.Plotter as QuanerenRectangularPlotter;
            if (rectangularPlotter != null && !rectangularPlotter.IsConveyor)
                return rectangularPlotter.Length;

            // Reached only for a conveyor or a non-rectangular plotter, where the default also
            // resolves to the roll length.
            return GetDefaultNestingLength();
        }

        /// <summary>
        /// Sets the nesting length of the current nest. Input parameter is in the document's length units.
        /// </summary>
        public void SetCurrentNestingLength(double length)
        {
            // nothing to do if the length has not changed
            if (Math.Abs(length - GetMaterialNestingLength(Project.CurrentNest)) <= double.Epsilon)
                return;
            // The feature changes the model first, so the backing field and the change
            // notification below always follow a value the nest already holds.
            NestEditor.GetFeature<ChangeNestingLength>().ChangeCurrent(length);
            Set(() => CurrentNestingLength, ref _currentNestingLength, length);
        }

        /// <summary>
        /// Gets the length of the current plotter's table in the document's length units.
        /// </summary>
        public double CurrentPlotterLength => PlotterManager.PlotterTableLength;

        /// <summary>
        /// Gets or sets a value indicating whether the material instance length should be dynamically set to the length of the plotter's physical table.
        /// </summary>
        public bool AdaptNestLengthToPlotter
        {
            get { return _adaptNestLengthToPlotter; }
            set
            {
                // Raises the change for this property before the syncing flag is reset, so a
                // binding sees both notifications in turn.
                Set(() => AdaptNestLengthToPlotter, ref _adaptNestLengthToPlotter, value);
                // if the property is changed via property grid, make sure the syncing property is reset too
                if (!value)
                {
                    // Syncing without adaptation has no NestLengthAdaptation equivalent, so
                    // switching adaptation off also switches syncing off, and the field is set
                    // directly to avoid a second call to SetNestLengthAdaptationSetting.
                    _adaptNestLengthWhenPlotterChanges = false;
                    RaisePropertyChanged(() => AdaptNestLengthWhenPlotterChanges);
                }
                SetNestLengthAdaptationSetting();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the material instance length should be kept in sync with the plotter's physical table length when the plotter changes.
        /// </summary>
        public bool AdaptNestLengthWhenPlotterChanges
        {
            get { return _adaptNestLengthWhenPlotterChanges; }
            // Setting this to true while AdaptNestLengthToPlotter is false still maps to None,
            // because adaptation is off.
            set { Set(() => AdaptNestLengthWhenPlotterChanges, ref _adaptNestLengthWhenPlotterChanges, value); SetNestLengthAdaptationSetting(); }
        }

        /// <summary>
        /// Sets the <see cref="NestLengthAdaptation"/> equivalent for the current nest properties and marks the project as dirty.
        /// </summary>
        private void SetNestLengthAdaptationSetting()
        {
            NestLengthAdaptation adaptation;
            // The two flags map onto three values: false/any gives None, true/false gives
            // PhysicalSize, true/true gives Syncing. CopyExtents is never produced here.
            if (!_adaptNestLengthToPlotter)
                adaptation = NestLengthAdaptation.Disabled;
            else
                adaptation = _adaptNestLengthWhenPlotterChanges ? NestLengthAdaptation.ForeverAndDynamic : NestLengthAdaptation.Once;

            Project.RequestNestLengthAdaptation = adaptation;
            // mark the project as dirty so the changed setting gets saved
            Project.PersistenceState = Core.Project.SavedState.NotPersisted;
        }

        /// <summary>
        /// Converts the current <see cref="ProjectDefinition"/> setting into two independent boolean properties
        /// exposed by this class. This is necessary to bind the setting to the property grid.
        /// </summary>
        private void GetNestLengthAdaptationSettings()
        {
            switch (ProjectDefinition.Project.RequestNestLengthAdaptation)
            {
                case NestLengthAdaptation.Disabled:
                    _adaptNestLengthToPlotter = false;
                    _adaptNestLengthWhenPlotterChanges = false;
                    break;
                // CopyExtents has no separate flag in the grid, so it reads back as PhysicalSize;
                // saving from the grid without changes would store PhysicalSize instead.
                case NestLengthAdaptation.Forever:
                case NestLengthAdaptation.Once:
                    _adaptNestLengthToPlotter = true;
                    _adaptNestLengthWhenPlotterChanges = false;
                    break;
                case NestLengthAdaptation.ForeverAndDynamic:
                    _adaptNestLengthToPlotter = true;
                    _adaptNestLengthWhenPlotterChanges = true;
                    break;
                default:
                    // Any enumeration value added later must be mapped here, or loading a project
                    // that uses it throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets or sets the nesting length of the current nest, allowing double values to be used  as a Property Grid bindable property.
        /// </summary>
        public double CurrentNestingLength
        {
            get => GetMaterialNestingLength(Project.CurrentNest);
            set => SetCurrentNestingLength(value);
        }

        /// <summary>
        /// Both bounds checks need pattern editing mode and at least one copy on the current nest;
        /// a null nest is rejected before Copies is read.
        /// </summary>
        private bool CanShowOverlapsOrOutOfBounds() => EditingMode == EditingMode.ProjectEditing && Project.CurrentNest != null && Project.CurrentNest.Copies.Count > 0;

        private void ShowOverlaps() => NestEditor.GetFeature<ShowCopiesOverlapping>().Show();

        public RelayCommand ShowOverlapsCommand => _showOverlapsCommand ?? (_showOverlapsCommand = new RelayCommand(ShowOverlaps, CanShowOverlapsOrOutOfBounds));

        private void ShowOutOfBounds() => NestEditor.GetFeature<ShowCopiesOutOfBounds>().Show();

        public RelayCommand ShowOutOfBoundsCommand => _showOutOfBoundsCommand ?? (_showOutOfBoundsCommand = new RelayCommand(ShowOutOfBounds, CanShowOverlapsOrOutOfBounds));

        private void ClearBoundsChecking()
        {
            NestEditor.ClearPostOperation<ShowCopiesOverlapping>();
            NestEditor.ClearPostOperation<ShowCopiesOutOfBounds>();
            // An index of -1 drops the highlight override that the overlap and out-of-bounds
            // checks set, and each copy's perimeter is then brushed again from its own state
            // before a single render.
            NestEditor.CurrentCopies.ForEach(i =>
            {
                i.Value.OverrideDeselectionBrushIndex = -1;
                i.Value.BrushPerimeterWithCurrentState();
            });
            NestEditor.Canvas.Render();
        }

        private bool CanClearBoundsChecking() => EditingMode == EditingMode.ProjectEditing && NestEditor.IsCheckingBounds;

        /// <summary>
        /// Keeps the Clear button enabled state in step with the editor's IsCheckingBounds flag.
        /// </summary>
        private void NestEditor_OnBoundsCheckingChanged(object sender, EventArgs e) => ClearBoundsCheckingCommand.RaiseCanExecuteChanged();

        public RelayCommand ClearBoundsCheckingCommand => _clearBoundsCheckingCommand ?? (_clearBoundsCheckingCommand = new RelayCommand(ClearBoundsChecking, CanClearBoundsChecking));

        public (List<Core.Pattern>, List<CopyContainer>) GetPatternsToRemoveWithConfirmation(IReadOnlyList<Core.Pattern> patterns, bool prompt)
        {
            var itemsToConfirm = patterns.Select(p => new Patterns.RemovePatternItem(ProjectDefinition, p)).ToList();
            // While a job is plotting, patterns that have copies are dropped from the list; if
            // none remain, the user is told and two empty lists are returned.
            if (HasJob)
            {
                // we can't remove any patterns if they are nested while plotting the job
                itemsToConfirm.RemoveAll(i => i.HasCopies);
                if (!itemsToConfirm.Any())
                {
                    UniformMessageBox.ShowInformation(PatternSmith.Properties.Resources.CantRemoveNestedPatternsWhilePlottingMessage);
                    return (new List<Core.Pattern>(), new List<CopyContainer>());
                }
            }
            if (prompt)
            {
                (List<Core.Pattern>, List<CopyContainer>) candidates;
                // When the dialog is cancelled, two empty lists are returned, so callers can treat
                // "nothing to remove" and "cancelled" the same way.
                if (!Patterns.RemovePatternsConfirmationDialog.ShowDialog(itemsToConfirm, out candidates))
                    return (new List<Core.Pattern>(), new List<CopyContainer>());
                return candidates;
            }
            // Without a prompt, every remaining item is removed along with all of its copy
            // containers.
            return (itemsToConfirm.Select(p => p.Pattern).ToList(), itemsToConfirm.SelectMany(p => p.GetCopyContainers()).ToList());
        }

        private IReadOnlyList<Core.Pattern> GetAutoNestablePatterns(IEnumerable<Core.Pattern> patterns, bool showWarning)
        {
            var nestSettings = AppSettings.Default.ProjectSettings.GetChildSettings<INestSettings>();
            var res = new List<Core.Pattern>();
            foreach (var pattern in patterns)
            {
                if (pattern.IsNestable)
                {
                    var bounds = pattern.GetNestingBounds();
                    // A pattern with zero width or height has no area to place, so it is skipped
                    // even when it is nestable.
                    if (Math.Abs(bounds.Height) < double.Epsilon || Math.Abs(bounds.Width) < double.Epsilon)
                        continue;
                    // The nests are fetched again for every pattern; this does not change the
                    // result.
                    var nests = Project.GetNests(Project.CurrentMaterialTemplate);
                    // Copies are counted in plies. For example, 3 copies on a nest with 4 plies
                    // count as 12 cut pieces.
                    var copiesFromPattern = nests.Sum(nest => nest.Copies.Count(copy => ReferenceEquals(copy.Source, pattern)) * nest.Ply);
                    var copiesToCut = Project.GetCutCopyCountOnCurrentMaterialNests(pattern, nests, nestSettings.CutCopyRestrictionCondition);
                    var quota = pattern.Constraints.Quota.TotalQuota;
                    // A pattern is offered only while placed plus already cut pieces stay below
                    // its total quota. With a quota of 10, 8 placed and 2 cut, the pattern is
                    // excluded.
                    if (copiesFromPattern + copiesToCut < quota)
                        res.Add(pattern);
                }
            }
            if (showWarning && !res.Any())
                UniformMessageBox.ShowWarning(ApplicationContainer.MainWindow, PatternSmith.Properties.Resources.NoNestablePatternsWarning, MessageBoxButton.OK, null);

            return res;
        }

        private IReadOnlyList<Core.Pattern> GetPatternsWithMaterialIdCompatibility(bool showDialog = true)
        {
            var patterns = new List<Core.Pattern>();
            var countConstrained = 0;
            var materialId = Project.CurrentMaterialTemplate.MaterialId;
            // The selected patterns take priority; when nothing is selected, the whole project is
            // considered.
            foreach (var pattern in SelectedPatterns.Any() ? SelectedPatterns : Project.Patterns)
            {
                // Only patterns constrained to a different material id are held back;
                // unconstrained patterns always pass.
                if (pattern.Constraints.MaterialId.ConstraintType == Core.Nesting.Pattern.MaterialConstraintType.Strict &&
                    pattern.Constraints.MaterialId.MaterialId != materialId)
                {
                    countConstrained++;
                    continue;
                }
                patterns.Add(pattern);
            }
            if (countConstrained > 0 && showDialog)
            {
                var response = UniformMessageBox.ShowConfirmation(ApplicationContainer.MainWindow, string.Format(PatternSmith.Properties.Resources.PatternsConstrainedToMaterialQuestion, countConstrained), MessageBoxButton.YesNo, null);
                // Answering No cancels the whole run, not just the constrained patterns, so
                // callers receive an empty list.
                if (response == MessageBoxResult.No)
                    patterns.Clear();
            }
            return patterns;
        }

        public bool HasAutoNestablePatterns()
        {
            // Used for enabling the command, so both the material question and the empty warning
            // are suppressed here.
            var patterns = GetAutoNestablePatterns(GetPatternsWithMaterialIdCompatibility(false), false);
            return patterns.Any();
        }

        private Axis GetAutoNestingSnappingAxes()
        {
            var result = Axis.None;
            if (NestEditor.SnapCopiesToMaterialPatternHorizontal)
                result |= Axis.Y;
            if (NestEditor.SnapCopiesToMaterialPatternVertical)
                result |= Axis.X;
            return result;
        }

        public bool AutoNestWithForge()
        {
            var patterns = GetAutoNestablePatterns(GetPatternsWithMaterialIdCompatibility(), true);
            if (patterns.Count == 0)
            {
                return false;
            }
            var applyNestingFeature = NestEditor.GetFeature<NestFromForge>();
            var nestSettings = AppSettings.Default.ProjectSettings.GetChildSettings<INestSettings>();
            var roll = Project.CurrentNest.Material.GetBounds();
            // A conveyor has no fixed length, so the nesting area uses the configured override
            // length with the roll height, starting at the origin.
            var area = IsConveyor
                ? new RectangularBounds(Point2d.Zero, new Point2d(nestSettings.ConveyorNestLengthOverride, roll.Height))
                : roll;
            var result = AutoNestingDialog.ShowForgeDialog(Project,
                                                           patterns,
                                                           area,
                                                           NestEditor.AlignmentManager,
                                                           GetAutoNestingSnappingAxes(),
                                                           GetEdgeSpacing(),
                                                           GetCopySpacing(),
                                                           nestSettings,
                                                           AppSettings.Default.ProjectSettings.GetChildSettings<AutonestSettings>(),
                                                           AppSettings.Default.ProjectSettings.GetChildSettings<Core.Nesting.ForgeSettings>(),
                                                           AppSettings.Default.LengthUnits,
                                                           applyNestingFeature.Apply,
                                                           () => Dispatch(() => PatternExplorer.RebuildCollection()));
            // NestItems builds new wrappers on every read, so raising the change rebuilds the nest
            // list after the engine has run.
            RaisePropertyChanged(() => NestItems);
            return result;
        }

        public void AutoNestWithNestFab()
        {
            // If NestFab is not installed, this returns quietly without any message.
            if (!AutoNest.IsNestFabInstalled)
                return;
            var patterns = GetAutoNestablePatterns(GetPatternsWithMaterialIdCompatibility(), true);
            if (patterns.Count == 0)
                return;
            var result = AutoNestingDialog.ShowNestFabDialog(FileName,
                                                             Project,
                                                             patterns,
                                                             Project.CurrentNest.Material.GetBounds(),
                                                             NestEditor.AlignmentManager,
                                                             GetEdgeSpacing(),
                                                             GetCopySpacing(),
                                                             AppSettings.Default.ProjectSettings.GetChildSettings<INestSettings>(),
                                                             AppSettings.Default.ProjectSettings.GetChildSettings<AutonestSettings>(),
                                                             AppSettings.Default.LengthUnits,
                                                             AutoNest.NestFabPath);
            if (result == null)
                return;
            var applyNestingFeature = NestEditor.GetFeature<NestFromNestFab>();
            // Results are merged with the copies already on the nest rather than replacing them.
            applyNestingFeature.Apply(result, AutoNestOption.NestFromCurrent);
            RaisePropertyChanged(() => NestItems);
        }

        public void AutoNestWithScapos(int scaposVersion)
        {
            var patterns = GetAutoNestablePatterns(GetPatternsWithMaterialIdCompatibility(), true);
            if (patterns.Count == 0)
                return;
            var nestFromScapos = NestEditor.GetFeature<NestFromScapos>();
            // Unlike the other engines, Scapos nests into the editor's nest bounds instead of the
            // raw material bounds, and falls back to default settings when the project stores
            // none.
            AutoNestingDialog.ShowScaposDialog(scaposVersion,
                                               FileName,
                                               Project,
                                               patterns,
                                               NestEditor.GetNestBounds(Project.CurrentNest),
                                               NestEditor.AlignmentManager,
                                               GetAutoNestingSnappingAxes(),
                                               GetEdgeSpacing(),
                                               GetCopySpacing(),
                                               AppSettings.Default.ProjectSettings.GetChildSettings<INestSettings>(),
                                               AppSettings.Default.ProjectSettings.GetChildSettings<AutonestSettings>(),
                                               Project.GetAutoNestSettings<ScaposSettings>() ?? new ScaposSettings(),
                                               AppSettings.Default.LengthUnits,
                                               nestFromScapos.Apply,
                                               nestFromScapos.InitializeScaposNesting);
            RaisePropertyChanged(() => NestItems);
        }

        public double TargetBiteSize
        {
            get => Project.CurrentNest.TargetBiteSize;
            set
            {
                // The feature applies the change to the nest, and the notification then makes
                // bindings read it back through the getter.
                NestEditor.GetFeature<ChangeTargetBiteSize>().Change(value);
                RaisePropertyChanged(() => TargetBiteSize);
            }
        }

        /// <summary>
        /// Gets a value indicating if the plotter is a conveyor plotter and the observer has NOT checked the Pretend Plotter Configuration option to allow plotting a conveyor with a table definition.
        /// </summary>
        public bool IsConveyor => PlotterManager.Plotter != null && PlotterManager.Plotter.IsConveyor && !_sourcesService.PlottingOptionsSource.GetOptions().DoNotAdvanceConveyer;

        /// <summary>
        /// Determines whether pattern properties editor {editing,specific editors} should be enabled.
        /// </summary>
        public bool IsPatternPropertiesEnabled
        {
            get => _isPatternPropertiesEnabled;
            set => Set(() => IsPatternPropertiesEnabled, ref _isPatternPropertiesEnabled, value);
        }

        /// <summary>
        /// Determines whether pattern properties editor {editing,specific editors} should be disabled based on presentation settings.
        /// </summary>
        public bool IsPatternPropertiesReadOnly => _isPatternPropertiesEnabled && !CanEditPatterns;

        /// <summary>
        /// Determines whether pattern properties, including location and/or size, editor {editing,specific editors} should be disabled based on presentation settings.
        /// </summary>
        public bool IsPatternLocationPropertyReadOnly => _isPatternPropertiesEnabled && !CanChangePatternLocation;

        /// <summary>
        /// Determines whether one pattern is selected, used for item name editing.
        /// </summary>
        public bool IsOnePatternSelected => SelectedPatterns.Count == 1;

        /// <summary>
        /// Selected pattern name(s) for name editing.
        /// </summary>
        public string SelectedPatternsName
        {
            get => ProjectEditor.GetFeature<RenamePatterns>().GetNameOfSelectedPatterns();
            set => ProjectEditor.GetFeature<RenamePatterns>().SetNameOfSelectedPatterns(value);
        }

        /// <summary>
        /// Replaces the prior group applied to the currently selected patterns with the specified group, an no-op if no pattern is selected.
        /// </summary>
        /// <param name="group">Group to assign to the selected patterns.</param>
        private void SetSelectedPatternsWithGroup(Group group)
        {
            // A null group or an empty selection is ignored, so the command can be bound without
            // its own can-execute check.
            if (group == null || !SelectedPatterns.Any())
                return;
            ProjectEditor.GetFeature<ChangePlacementGroup>().SetGroup(SelectedPatterns, group);
        }

        private void PresentationProject_PatternGroupsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => PatternGroups);
            // The index is recomputed before the change is raised, because group keys or their
            // order may have changed.
            _selectedPatternsPlacementGroupIndex = GetIndexOfSelectedPatternsPlacementGroup();
            RaisePropertyChanged(() => SelectedPatternsPlacementGroupIndex);
            // Each group gets a fresh command whenever groups change, so newly added groups can
            // also be applied.
            ProjectDefinition.Project.PatternGroups.ForEach(p => p.Value.SetCommand = new RelayCommand<Group>(SetSelectedPatternsWithGroup));
        }

        /// <summary>
        /// Returns the collection of the project's placement groups.
        /// </summary>
        public IReadOnlyList<Group> PatternGroups => Project.PatternGroups.Values.ToList();

        /// <summary>
        /// Gets or sets the zero-based index of the placement group to apply to the currently selected patterns. Setting this property will change the group to the specified entry.
        /// </summary>
        public int SelectedPatternsPlacementGroupIndex
        {
            get => _selectedPatternsPlacementGroupIndex;
            set
            {
                Set(() => SelectedPatternsPlacementGroupIndex, ref _selectedPatternsPlacementGroupIndex, value);
                // A negative index means no single shared group, so nothing is assigned; the field
                // still keeps the value.
                if (_selectedPatternsPlacementGroupIndex < 0)
                    return;
                if (SelectedPatterns.Any())
                    ProjectEditor.GetFeature<ChangePlacementGroup>().SetGroup(SelectedPatterns, PatternGroups[_selectedPatternsPlacementGroupIndex]);
            }
        }

        private int GetIndexOfSelectedPatternsPlacementGroup()
        {
            if (SelectedPatterns.Count == 0)
                return -1;
            // Mixed groups, or a group key that is not in the dictionary, give -1, which the UI
            // shows as no selection.
            var ids = SelectedPatterns.Select(p => p.Group).Distinct().ToList();
            if (ids.Count != 1 || !Project.PatternGroups.TryGetValue(ids[0], out Group value))
                return -1;
            return PatternGroups.IndexOf(value);
        }

        public RelayCommand ShowPlacementGroupDialogCommand => _showPlacementGroupDialogCommand ?? (_showPlacementGroupDialogCommand = new RelayCommand(ShowPlacementGroupDialog, CanShowPlacementGroupDialog));

        #endregion
    }
}
