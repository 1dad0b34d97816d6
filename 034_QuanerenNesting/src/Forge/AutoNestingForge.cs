using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Slicer;
using Quaneren.Nesting.MultiPlyNesting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Nesting.Forge
{
    public class AutoNestingForge : AutoNestingBase, IPresetParent
    {
        #region Constantes

        private const int ForgeDigits = 6;
        #endregion

        #region Privates
        private readonly Dictionary<Guid, double> _nestedRotations = new Dictionary<Guid, double>();
        private readonly PresentationProject _project;
        private readonly IReadOnlyList<Pattern> _allPatterns;
        private readonly Axis _snappingAxes;
        private readonly NonnegativeDouble _edgeSpacing;
        private readonly NonnegativeDouble _copySpacing;
        private readonly ForgeSettings _settings;
        private readonly INestSettings _nestSettings;
        private readonly LengthUnits _lengthUnits;
        private readonly AutoNest.ForgeResultHandler _resultHandler;
        private readonly AutoNest.UpdatePatternInfo _updatePatternInfo;

        private int _currentGroupIndex;
        private int _previousSolutionGroupIndex;

        private bool _hasHidePerimeter;
        private int _numberOfPlies;
        private List<Pattern> _adjustedPatterns;
        private List<NestingGroup> _adjustGroupedPatterns;

        private CNS.Computation _computation;
        private DateTime _startTime;
        private Task<CNS.Status> _task;
        private bool _isCanceling;
        private int _completedNests;
        private int _nestedCopies;
        private int _multiNestedCopies;
        #endregion

        /// <summary>
        /// Exposed for desired behaviors during nest creation (system modal mode, etc.)
        /// Implemented as a proxy, because the concrete system is not available at this point in the chain.
        /// See GetWindowReference.
        /// </summary>
        public RequestWindowReferenceProxy RequestWindowReferenceProxy { get; } = new RequestWindowReferenceProxy();

        #region Construction and Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoNestingForge" /> class.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="patterns">The patterns.</param>
        /// <param name="nestMaterialBounds">The nest material bounds.</param>
        /// <param name="alignmentManager"></param>
        /// <param name="snappingAxes"></param>
        /// <param name="edgeSpacing">The edge spacing.</param>
        /// <param name="copySpacing">The copy spacing in inches.</param>
        /// <param name="nestSettings">The nest settings.</param>
        /// <param name="autoNestSettings"></param>
        /// <param name="settings">The settings.</param>
        /// <param name="lengthUnits">The length units.</param>
        /// <param name="resultHandler">Function called to create nests on the project</param>
        /// <param name="updatePatternInfo">Function called to update copies on the project</param>
        public AutoNestingForge(PresentationProject project,
                                IReadOnlyList<Pattern> patterns,
                                RectangularBounds nestMaterialBounds,
                                IAlignmentManager alignmentManager,
                                Axis snappingAxes, 
                                NonnegativeDouble edgeSpacing, NonnegativeDouble copySpacing, INestSettings nestSettings,
                                IAutoNestSettings autoNestSettings,
                                ForgeSettings settings, LengthUnits lengthUnits,
                                AutoNest.ForgeResultHandler resultHandler,
                                AutoNest.UpdatePatternInfo updatePatternInfo)
            : base(autoNestSettings)
        {
            _project = project;
            _allPatterns = patterns;
            _adjustedPatterns = patterns.ToList();
            NestMaterialBounds = nestMaterialBounds;
            AlignmentManager = alignmentManager;
            _snappingAxes = snappingAxes;
            _edgeSpacing = edgeSpacing;
            _copySpacing = copySpacing;
            _nestSettings = nestSettings;
            _settings = settings;
            _lengthUnits = lengthUnits;
            _resultHandler = resultHandler;
            _updatePatternInfo = updatePatternInfo;

            // The default nest size starts as the material bounds and is reset to them again in
            // ResetSettings.
            _defaultNestWidth = NestMaterialBounds.Width;
            _defaultNestHeight = NestMaterialBounds.Height;

            _enablePlacementGroups = _settings.EnablePlacementGroups;
            _enableGroupMixing = _settings.EnableGroupMixing;
            AllowVerticalFlip = _settings.AllowVerticalFlip;

            _enableMultiPlyNesting = _settings.EnableMultiPlyNesting;
            _maximumPlies = _settings.MaximumPlies;
            _multiPlyNestingType = _settings.MultiPlyNestingType;
            _multiPlyNestWidth = _settings.MultiPlyNestWidth;
            _multiPlyNestHeight = NestMaterialBounds.Height;

            // Presets can only be added when no current nest has a hide perimeter or copies.
            CanAddNestPresets = !AutoNest.GetApplicableNests(_project, AutoNestOption.NestFromCurrent)
                                         .Any(n => n.HidePerimeter != null || n.Copies.Any());

            List<NestingGroup> groupedPatterns = GetGroupedPatterns(patterns, project);

            _adjustGroupedPatterns = groupedPatterns;

            // The mix count is kept between 1 and the number of groups.
            GroupMixCount = _settings.GroupMixCount.MinMax(1, GroupCount);
            Statistics.CopiesToNest = CalculateCopiesToNest(project, patterns);
            Statistics.CopiesUnnested = Statistics.CopiesToNest;
        }

        private List<Pattern> GetAdjustedPatterns(IReadOnlyList<Pattern> inPatterns, PresentationProject project)
        {
            List<Pattern> adjustedReplacementPatterns = new List<Pattern>();

            foreach (Pattern pattern in inPatterns)
            {
                // Copies already nested count once per ply of their nest.
                int nestedCopies = project.GetNests(project.CurrentMaterialTemplate).Sum(nest => nest.Copies.Count(copy => copy.Source == pattern) * nest.Ply);
                int unnestedCopies = pattern.Constraints.Quota.TotalQuota - nestedCopies;
                if (unnestedCopies != 0)
                {
                    // Update the patterns quota to be the number of copies remaining.
                    // If the number of copies to nest is not evenly divisible by the number of plies,
                    // the remaining copies can be put on the last table.
                    int adjustedQuota = unnestedCopies / MaximumPlies;
                    Pattern adjustedPattern = CreatePatternWithQuota(pattern, adjustedQuota);
                    adjustedReplacementPatterns.Add(adjustedPattern);
                }
            }

            return adjustedReplacementPatterns;
        }

        private List<NestingGroup> GetGroupedPatterns(IReadOnlyList<Pattern> patterns, PresentationProject project)
        {
            return patterns.GroupBy(p => p.Group)
                           .Select(p => new NestingGroup(p.Key, p.ToList()))
                           .OrderByDescending(p => CalculateCopiesToNest(project, p.Patterns))
                           .ToList();
        }

        #endregion

        #region IAutoNestPopup Members

        /// <summary>
        ///  Gets the translatable string for length units.
        /// </summary>
        /// <value>The length units.</value>
        public string LengthUnitsLabel => UnitsLabels.UnitsLabelFromUnits(_lengthUnits);

        /// <summary>
        /// Gets the translatable string for length units, rendered in the parenthetical style.
        /// </summary>
        /// <value>The length units.</value>
        public string LengthUnitsToolTip => UnitsLabels.LengthUnitsTooltipFromUnits(_lengthUnits);

        /// <summary>
        /// Gets the window title.
        /// </summary>
        /// <value>The title.</value>
        public override string Title => Properties.Resources.AutomaticNestingWithForge;

        /// <summary>
        /// Gets the name of the icon to display.
        /// </summary>
        public override string IconName => "ForgeAutonest";

        #endregion

        /// <summary>
        /// The bounds of the nest material.
        /// </summary>
        public RectangularBounds NestMaterialBounds { get; }

        #region Settings

        private bool _enablePlacementGroups;
        /// <summary>
        /// Setting nesting copies by placement group.
        /// </summary>
        public bool EnablePlacementGroups
        {
            get => _enablePlacementGroups;
            set => Set(() => EnablePlacementGroups, ref _enablePlacementGroups, value);
        }

        private bool _enableMultiPlyNesting;
        /// <summary>
        /// Setting nesting copies on multiple plies.
        /// </summary>
        public bool EnableMultiPlyNesting
        {
            get => _enableMultiPlyNesting;
            set => Set(() => EnableMultiPlyNesting, ref _enableMultiPlyNesting, value);
        }

        private int _maximumPlies;
        public int MaximumPlies
        {
            get => _maximumPlies;
            set => Set(() => MaximumPlies, ref _maximumPlies, Math.Max(1, value));
        }

        private MultiPlyNestingOption _multiPlyNestingType;
        public MultiPlyNestingOption MultiPlyNestingType
        {
            get => _multiPlyNestingType;
            set => Set(() => MultiPlyNestingType, ref _multiPlyNestingType, value);
        }

        private double _multiPlyNestHeight;
        public double MultiPlyNestHeight
        {
            get => _multiPlyNestHeight;
            // The height can never exceed the material height.
            set => Set(() => MultiPlyNestHeight, ref _multiPlyNestHeight, Math.Min(value, NestMaterialBounds.Height));
        }

        private double _multiPlyNestWidth;
        public double MultiPlyNestWidth
        {
            get => _multiPlyNestWidth;
            set => Set(() => MultiPlyNestWidth, ref _multiPlyNestWidth, value);
        }

        private bool _enableGroupMixing;
        /// <summary>
        /// Setting mixing copies from different placement groups on the same panel.
        /// </summary>
        public bool EnableGroupMixing
        {
            get => _enableGroupMixing;
            set => Set(() => EnableGroupMixing, ref _enableGroupMixing, value);
        }

        private double _defaultNestWidth;
        public double DefaultNestWidth
        {
            get => _defaultNestWidth;
            set => Set(() => DefaultNestWidth, ref _defaultNestWidth, value);
        }

        private double _defaultNestHeight;
        public double DefaultNestHeight
        {
            get => _defaultNestHeight;
            set => Set(() => DefaultNestHeight, ref _defaultNestHeight, Math.Min(value, NestMaterialBounds.Height));
        }

        /// <summary>
        /// Setting allowing copies to flip upside down.
        /// </summary>
        public bool AllowVerticalFlip { get; set; }

        private int _groupMixCount;
        public int GroupMixCount
        {
            get => _groupMixCount;
            // Max is applied last, so the value stays at least 1 even when GroupCount is 0.
            set => Set(() => GroupMixCount, ref _groupMixCount, Math.Max(1, Math.Min(value, GroupCount)));
        }

        #endregion

        public int GroupCount => _adjustGroupedPatterns.Count;

        public IAlignmentManager AlignmentManager { get; set; }

        #region Presets

        public ObservableCollection<NestPreset> NestPresets { get; } = new ObservableCollection<NestPreset>();

        public bool CanAddNestPresets { get; }

        public bool ShowNestHelp => true;

        /// <summary>
        /// While nesting is running with temporary presets, the preset list is hidden.
        /// </summary>
        public bool ShowPresets => IsNesting ? !NestPresets.Any(p => p.IsTemporary) : true;

        private RelayCommand _addNestPresetCommand;
        public RelayCommand AddNestPresetCommand => _addNestPresetCommand ?? (_addNestPresetCommand = new RelayCommand(AddNestPreset));

        private void AddNestPreset()
        {
            string name = $"{Properties.Resources.ForgeNestBaseName} {NestPresets.Count + 1}";
            NestPresets.Add(new NestPreset(this, name, _defaultNestWidth, _defaultNestHeight));
        }

        private RelayCommand<NestPreset> _removeNestPresetCommand;
        public RelayCommand<NestPreset> RemoveNestPresetCommand => _removeNestPresetCommand ?? (_removeNestPresetCommand
            = new RelayCommand<NestPreset>(RemoveNestPreset));

        private void RemoveNestPreset(NestPreset preset)
        {
            NestPresets.Remove(preset);
        }
        #endregion

        #region NestAppInvoker members

        protected override void MaximumDurationTimer_Tick(object sender, EventArgs e)
        {
            TimeSpan elapsed = DateTime.Now - _startTime;
            // Progress is elapsed time over the maximum duration, capped at 100.
            ProgressValue = Math.Min((elapsed.TotalMilliseconds / GetMaximumDuration(TimeUnits.Milliseconds) * 100), 100);
        }

        public event EventHandler<CNS.Status> NestingTaskFinished;
        private void OnNestingTaskFinished(CNS.Status result)
        {
            _isCanceling = false;
            RaisePropertiesAndEvents();

            LogDebugMessage($"Nesting finished with result: {result}");

            NestingTaskFinished?.Invoke(this, result);

            if (result == CNS.Status.Ok)
            {
                // Closing waits for the dispatcher to be idle, so pending result updates are
                // applied first. It happens only after an Ok result.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => OnCloseRequested(true)), DispatcherPriority.ApplicationIdle);
            }
        }

        private MultiPlyNesting.NestingTaskParameters PrepareMultiplePlyValuesNesting()
        {
            Window reference = RequestWindowReferenceProxy.GetWindowReference();

            int copyCount = _project.CurrentMaterialNests.Sum(n => n.Copies.Count);
            // Answering No returns parameters that do not continue, so Start stops.
            if (copyCount > 0 && UniformMessageBox.ShowConfirmation(reference,
                    string.Format(Properties.Resources.MultiPlyWarnCopies, copyCount), MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return new MultiPlyNesting.NestingTaskParameters();
            }

            // int.MaxValue as the starting best lets the first complete chain become the result.
            NestNode rootNode = GetOptimalNestTreePruned(_allPatterns,
                MultiPlyNestWidth * MultiPlyNestHeight,
                int.MaxValue,
                0, false, -1);

            // A tree with no tables cannot be nested, and the run is not started.
            if (rootNode.TableCount < 1)
            {
                UniformMessageBox.ShowInformation(reference, Properties.Resources.InvalidNest);
                return new MultiPlyNesting.NestingTaskParameters();
            }

            // Check for confirmation desired by client
            if (_settings.ShowMultiPlyConfirmation)
            {
                Dictionary<int, int> nestedTablePlys = new Dictionary<int, int>();
                NestNode walker;
                for (walker = rootNode; walker != null; walker = walker.Next)
                {
                    nestedTablePlys.Add(walker.Ply, walker.TableCount);
                }

                StringBuilder message = new StringBuilder();
                message.AppendLine(Properties.Resources.ConfirmMultiPlyNesting);

                foreach (KeyValuePair<int, int> kvp in nestedTablePlys)
                {
                    message.AppendLine(String.Format(Properties.Resources.TablesAndPlies, kvp.Value, kvp.Key));
                }

                MessageBoxResult answer = UniformMessageBox.ShowConfirmation(reference, message.ToString(), out bool rememberAnswer, MessageBoxButton.YesNo);

                // A remembered answer turns the prompt off in the stored settings.
                if (rememberAnswer)
                {
                    _settings.ShowMultiPlyConfirmation = false;
                }

                if (answer == MessageBoxResult.No)
                {
                    return new MultiPlyNesting.NestingTaskParameters();
                }
            }

            return new MultiPlyNesting.NestingTaskParameters(rootNode, reference);
        }

        private CNS.Status StartMultiplePlyValuesNestingTask(object data)
        {
            MultiPlyNesting.NestingTaskParameters parameters = (MultiPlyNesting.NestingTaskParameters)data;
            _multiNestedCopies = 0;
            NestNode node = parameters.RootNode;
            int unlockKey = GetUnlockKey();
            CNS.Status status = CNS.Status.Ok;

            List<Nest> nests = new List<Nest>();

            while (node != null && !_isCanceling)
            {   // Continue nesting as long as there are nodes in the tree
                // Each node nests its own pattern share, starting again from the first group.
                _adjustedPatterns = node.Patterns.ToList();
                _adjustGroupedPatterns = GetGroupedPatterns(_adjustedPatterns, _project);

                _currentGroupIndex = 0;

                if (BuildNextNestingOrder(_adjustedPatterns, _adjustGroupedPatterns, node.Ply, out AutoNestingContainer container))
                {
                    // Run cut nesting for current node
                    CNS.Status nextStatus = GetComputationStatus(container, unlockKey, node.Ply);
                    if (nextStatus != CNS.Status.Ok)
                    {
                        status = nextStatus;
                    }

                    // Update nested stats and move to the next level of the tree
                    foreach (Nest currentNest in _project.CurrentMaterialNests)
                    {
                        // Only nests with this node's ply count toward the copies and the summary.
                        if (currentNest.Ply == node.Ply)
                        {
                            _multiNestedCopies += currentNest.Copies.Count * currentNest.Ply;
                            nests.Add(currentNest);
                        }
                    }
                    node = node.Next;
                }
                else
                {   // No further nesting can be done
                    // This may happen if the quotas are reduced in a custom nest by the user
                    break;
                }
            }

            if (status == CNS.Status.Ok && _settings.ShowMultiPlyCompletion)
            {
                StringBuilder completionMessage = new StringBuilder();
                completionMessage.AppendLine(Properties.Resources.MultiPlyNestingFinished);

                Dictionary<int, int> finalplies = new Dictionary<int, int>();
                foreach (Nest nest in nests)
                {
                    int ply = nest.Ply;
                    if (!finalplies.ContainsKey(ply))
                    {
                        finalplies[ply] = 0;
                    }
                    ++finalplies[ply];
                }

                foreach (KeyValuePair<int, int> kvp in finalplies)
                {
                    completionMessage.AppendLine(String.Format(Properties.Resources.TablesAndPlies, kvp.Value, kvp.Key));
                }

                // This runs on the task thread, so UI properties are changed through the
                // dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ProgressVisibility = Visibility.Collapsed;
                });

                // Optionally stop alerting
                UniformMessageBox.ShowInformation(parameters.ForgeWindow, completionMessage.ToString(), out bool rememberAnswer);

                if (rememberAnswer)
                {
                    _settings.ShowMultiPlyCompletion = false;
                }
            }


            if (status != CNS.Status.Ok && System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }

            return status;
        }

        private CNS.Status StartSinglePlyValueNestingTask(object data)
        {
            MultiPlyNesting.NestingTaskParameters parameters =
                (MultiPlyNesting.NestingTaskParameters)data;

            AutoNestingContainer container = parameters.AutoNestingContainer;
            int unlockKey = GetUnlockKey();
            int plyValue = EnableMultiPlyNesting ? MaximumPlies : 1;

            return GetComputationStatus(container, unlockKey, plyValue);
        }

        private double GetDuration()
        {
            // The total time is split across plies and, with placement groups, across groups. Part
            // of each share is then held back. For example, 60 s over 2 plies and 3 groups gives
            // 10 s, which is used as 7.5 s; 4 s would become 3.4 s, and 20 s would become 17 s.
            double secondsPerNest =
                GetMaximumDuration(TimeUnits.Seconds) /
                _numberOfPlies /
                (EnablePlacementGroups ? _adjustGroupedPatterns.Count : 1);

            if (secondsPerNest <= 5)
            {
                 return secondsPerNest * .85;
            }

            return secondsPerNest <= 10 ? secondsPerNest * .75 : secondsPerNest - 3;
        }

        private static int GetUnlockKey()
        {
            // The key depends on the current year and month, so it is computed each time a task
            // starts.
            DateTime now = DateTime.Now;
            int year = now.Year;
            int month = now.Month;
            return ((year << (month + 8)) ^ (month * month << month) ^ 1450709556);
        }

        private CNS.Status GetComputationStatus(AutoNestingContainer container, int unlockKey, int ply)
        {
            // This runs on a pool thread; a lower priority keeps the UI responsive during long
            // runs.
            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
            MaximumDurationTimer.Start();

            CNS.Status status;
            // One engine run is made per placement group. The loop stops on the first failing
            // status, when groups are off, or after the last group.
            do
            {
                double secondsPerNest = GetDuration();
                CNS.UnLockLaunchingOrder(container.Order, unlockKey);
                _computation = CNS.LaunchLocalComputation(container.Order, secondsPerNest);
                AutoNestingResult nestingResult = GetComputationResult(_computation, container, out CNS.Status nextStatus, ply);

                // The order is deleted after each launch, and every iteration builds a new one.
                CNS.DeleteLaunchingOrder(container.Order);

                // If there was an error nesting one placement group, stop processing and return the status
                status = nextStatus;
                if (!_enablePlacementGroups || status != CNS.Status.Ok || _currentGroupIndex == _adjustGroupedPatterns.Count - 1)
                {
                    break;
                }

                // Add the roll nested with the current placement group to the grand total of copies nested together
                // so it can be subtracted from the number of lockpatterns in the next placement group
                if (nestingResult != null)
                {
                    // Copies from finished groups are accumulated so the unnested statistic stays
                    // correct for later groups.
                    _nestedCopies += nestingResult.NestedCopyCount;
                }

                // Increase the group index
                _currentGroupIndex++;

                // Build the next nesting order based on the remaining copies within the placement group
            } while (BuildNextNestingOrder(_adjustedPatterns, _adjustGroupedPatterns, ply, out container));

            MaximumDurationTimer.Stop();

            return status;
        }

        private AutoNestingResult GetComputationResult(CNS.Computation computation, AutoNestingContainer container, out CNS.Status status, int ply = 1)
        {
            // check for new solutions
            // will keep nesting until time expires
            AutoNestingResult forgeTableSelection = null;
            // The loop keeps taking intermediate solutions until the engine reports a final or
            // failing status.
            do
            {
                status = CNS.WaitNextSolution(computation);

                if (status == CNS.Status.IntermediateResult || status == CNS.Status.Ok)
                {
                    // a new CannedSolution is available, get it:
                    CNS.Solution solution = CNS.GetSolution(computation);

                    // get the results and apply:
                    forgeTableSelection = GetNestedCopiesFromSolution(solution, container.ApplicableNests, ply);
                    Statistics.NestsCreated = forgeTableSelection.Count;

                    int copiesNested = EnableMultiPlyNesting ? _multiNestedCopies : _nestedCopies;
                    // Unnested copies are the total minus copies from earlier groups or plies,
                    // minus copies in this solution.
                    Statistics.CopiesUnnested = Statistics.CopiesToNest - copiesNested - forgeTableSelection.NestedCopyCount;

                    // Only update if there is nests to replace to avoid clearing
                    if (forgeTableSelection.Count > 0)
                    {
                        _resultHandler.Invoke(forgeTableSelection, out double efficiency);
                        Statistics.Efficiency = efficiency;
                        // An efficiency of 99 or more is treated as good enough. This
                        // computation is cancelled and reported as Ok; later ply nodes still run.
                        if (efficiency >= 99)
                        {
                            status = CNS.Status.Ok;
                            CNS.CancelComputation(computation);
                            break;
                        }
                    }
                }
            } while (status == CNS.Status.IntermediateResult);

            return forgeTableSelection;
        }

        private NestNode GetOptimalNestTreePruned(IReadOnlyList<Pattern> patterns, double tableArea, int best, int current, bool compareToCns, int unlock)
        {
            // There can be no more plies than the largest single quota.
            int maxPly = Math.Min(MaximumPlies, patterns.Select(p => p.Constraints.Quota.TotalQuota).Max());

            List<int> consideredPlies = MultiPlyUtilities.GetGcfFrequency(patterns.Select(p => p.Constraints.Quota.TotalQuota).Distinct(), maxPly);

            NestNode bestNode = null;

            foreach (int ply in consideredPlies)
            {
                // Decompose to two patterns
                (IReadOnlyList<Pattern> nestedPatterns, IReadOnlyList<Pattern> remainingPatterns) =
                    GetNestedAndRemainingPatterns(patterns, ply);

                // The table count is rounded up. For example, an estimate of 3.2 tables counts as
                // 4.
                int nestedTableCount =
                    (int)Math.Ceiling(MultiPlyUtilities.EstimateArea(nestedPatterns, 1.28) / tableArea);
                NestNode potentialNode = new NestNode(nestedPatterns, ply, nestedTableCount);

                int pruned = current + nestedTableCount;

                // If there is nothing remaining, the current depth is the count
                if (remainingPatterns.Any())
                {
                    // This is a branch and bound search. A branch is only explored while its table
                    // count stays below the best found so far.
                    if (pruned < best)
                    {
                        // Recursion, passing along the modified search state
                        potentialNode.Next = GetOptimalNestTreePruned(remainingPatterns, tableArea, best, pruned, compareToCns, unlock);
                        if (potentialNode.Next == null)
                        {   // Nothing was found, continue
                            continue;
                        }
                        // The branch's total is this node's tables plus all tables further down
                        // the chain.
                        pruned += potentialNode.Next?.GetTreeTableCount() ?? int.MaxValue / 2;
                        if (pruned <= best)
                        {
                            bestNode = potentialNode;
                            best = pruned;
                        }
                    }
                    else if (pruned > best)
                    {
                        // Once this depth alone exceeds the best, the best found so far is
                        // returned without trying further plies.
                        return bestNode;
                    }
                }
                else if (pruned <= best)
                {   // Local optimum is true leaf
                    bestNode = potentialNode;
                    best = pruned;
                }
                else
                {   // This node will always exceed the global best for this subtree
                    // Return the local optimum rather than continuing
                    return bestNode;
                }

                if (compareToCns)
                {
                    (double size, int tables) = GetActualAreaAndTables(nestedPatterns, unlock);
                    if (tables != nestedTableCount)
                    {
                        Console.WriteLine($"Ply: {ply} - Estimated tables: {nestedTableCount} - Actual tables: {tables}");
                    }
                }
            }

            return bestNode;
        }

        private static Pattern CreatePatternWithQuota(Pattern pattern, int copies)
        {
            PatternConstraintContainer constraint = pattern.Constraints;
            QuotaConstraint quota = constraint.Quota;
            // The quota is replaced by the given copy count with a step of 1, keeping its Enforce
            // flag.
            QuotaConstraint adjustedQuota = new QuotaConstraint(copies, 1, quota.Enforce);
            PatternConstraintContainer adjustedConstraint = new PatternConstraintContainer(
                adjustedQuota, constraint.Rotation, constraint.MaterialId, constraint.InitialCopyRotation);

            return pattern.With(constraints: adjustedConstraint);
        }

        private static (int, int) FindLargestMultiplier(int plyCount, int totalQuota)
        {
            // For example, ply 3 and quota 10 give (3, 1): 3 copies per layer and 1 left over. A
            // ply larger than the quota gives -1.
            return plyCount <= totalQuota
                ? (totalQuota / plyCount, totalQuota % plyCount)
                : (-1, 0);
        }

        private static (IReadOnlyList<Pattern> NestedPatterns, IReadOnlyList<Pattern> RemainingPatterns)
            GetNestedAndRemainingPatterns(IEnumerable<Pattern> patterns, int currentPly)
        {
            List<Pattern> nested = new List<Pattern>();
            List<Pattern> remaining = new List<Pattern>();

            foreach (Pattern pattern in patterns)
            {
                (int first, int remainder) = FindLargestMultiplier(currentPly, pattern.Constraints.Quota.TotalQuota);

                // First is -1, the pattern can't be nested with the current ply
                if (first == -1)
                {
                    remaining.Add(pattern);
                    continue;
                }

                Pattern nestedPattern = CreatePatternWithQuota(pattern, first);
                Pattern remainingQuotaPattern = CreatePatternWithQuota(pattern, remainder);

                nested.Add(nestedPattern);
                // A remainder of 0 is dropped, so the remaining list only holds patterns with
                // copies left.
                if (remainder > 0)
                {
                    remaining.Add(remainingQuotaPattern);
                }
            }

            return (nested, remaining);
        }

        private (double, int) GetActualAreaAndTables(IReadOnlyList<Pattern> patterns,
                                           int key, int duration = 20)
        {
            BuildNestingOrder(patterns, 1, out AutoNestingContainer nestResultContainer);

            // Unlock the order and launch the computation using a number of CPUs
            CNS.UnLockLaunchingOrder(nestResultContainer.Order, key);
            CNS.Computation computation = CNS.LaunchLocalComputation(
                nestResultContainer.Order, duration);

            CNS.Status compStatus = CNS.WaitComputationTermination(computation);
            if (compStatus != CNS.Status.Ok)
            {
                Console.WriteLine($"CNS computation failed with status: {compStatus}");
                return (0, 0);
            }

            CNS.Solution computationSolution = CNS.GetSolution(computation);

            AutoNestingResult nestResult = GetNestedCopiesFromSolution(computationSolution,
                nestResultContainer.ApplicableNests, 1);

            CNS.DeleteLaunchingOrder(nestResultContainer.Order);

            // Result
            double area = 1;
            int tables = nestResult.Count;

            return (area, tables);
        }

        #endregion

        #region IAutoNest members
        public void StartProcess()
        {
            Start();
        }

        protected override void Start()
        {
            // Reset the group index for the next time we nest
            _currentGroupIndex = 0;

            bool isMultiplePlyValueNesting = EnableMultiPlyNesting &&
                                    MultiPlyNestingType == MultiPlyNestingOption.Exact;
            MultiPlyNesting.NestingTaskParameters parameters;
            if (isMultiplePlyValueNesting)
            {
                parameters = PrepareMultiplePlyValuesNesting();
                if (!parameters.IsContinue)
                {
                    return;
                }
                NestNode node = parameters.RootNode;

                // The number of nodes in the chain is the number of sequential runs, and
                // GetDuration splits the time across them.
                _numberOfPlies = 0;
                while (node != null)
                {
                    _numberOfPlies++;
                    node = node.Next;
                }
            }
            else
            {
                // Currently the Multiply by X Plies Check Box is present only for setting you plies value
                // X is the max plies set by user.
                _numberOfPlies = 1;

                IReadOnlyList<Pattern> patterns;
                if (EnableMultiPlyNesting) // When Multiply by X Plies Option is set
                {
                    _adjustedPatterns = GetAdjustedPatterns(_allPatterns, _project);
                    _adjustGroupedPatterns = GetGroupedPatterns(_adjustedPatterns, _project);

                    patterns = _adjustedPatterns;
                    if (!BuildNestingOrder(patterns, MaximumPlies, out AutoNestingContainer container))
                    {
                        return;
                    }
                    parameters = new MultiPlyNesting.NestingTaskParameters(container);
                }
                else
                {
                    GetAdjustedPatterns(_allPatterns, _project);

                    patterns = _adjustedPatterns;
                    if (!BuildNextNestingOrder(patterns, _adjustGroupedPatterns, 1, out AutoNestingContainer container))
                    {
                        return;
                    }
                    parameters = new MultiPlyNesting.NestingTaskParameters(container);
                }
            }

            HasStarted = true;
            ProgressValue = 0;
            ProgressVisibility = Visibility.Visible;

            // Asynchronously nest the entire CannedSolution via the AutoNestingContainer.
            _startTime = DateTime.Now;

            // Start the event that gets server results. This is run on the calling thread and will wait until any solutions "show"
            // Those results are then applied by calling EventProcess
            _task = isMultiplePlyValueNesting ? Task.Factory.StartNew(StartMultiplePlyValuesNestingTask, parameters)
                                              : Task.Factory.StartNew(StartSinglePlyValueNestingTask, parameters);

            // The result is handed back to the UI thread. OnNestingTaskFinished resets the cancel
            // state there.
            _task.ContinueWith(t =>
            {
                Application.Current.Dispatcher?.BeginInvoke(new Action<CNS.Status>(OnNestingTaskFinished), t.Result);
            });

            RaisePropertiesAndEvents();
        }

        /// <summary>
        /// Creates a NestingOrder and AutoNestingContainer. This preps all the patterns for the nesting process. 
        /// </summary>
        /// <returns>True if a nesting order could be built, false if there were no applicable nests</returns>
        private bool BuildNextNestingOrder(IReadOnlyList<Pattern> allPatterns, IReadOnlyList<NestingGroup> groupedPatterns, 
                                           int ply, out AutoNestingContainer container)
        {
            LogDebugMessage($"------------------------GROUP {_currentGroupIndex + 1}------------------------");

            // With placement groups, only the current group's patterns are nested.
            // _currentGroupIndex must be below the group count.
            return BuildNestingOrder(_enablePlacementGroups ? groupedPatterns[_currentGroupIndex].Patterns : allPatterns, ply, out container);
        }

        protected override bool CanStart()
        {
            // A new start is only allowed once the previous task has completed.
            return _task == null || _task.IsCompleted;
        }

        protected override void Cancel()
        {
            // Cancelling twice, or with no running task, does nothing.
            if (_task == null || _task.IsCompleted || _isCanceling)
            {
                return;
            }

            CancelComputation();
        }

        private void CancelComputation()
        {
            CNS.CancelComputation(_computation);
            // The flag also stops the multi-ply loop before its next node.
            _isCanceling = true;
            ProgressVisibility = Visibility.Hidden;
            ProgressValue = 0;
            RaisePropertiesAndEvents();
        }

        protected override void RaisePropertiesAndEvents()
        {
            // Only once nesting is no longer running
            if (!IsNesting)
            {
                // Remove temporary presets
                for (int i = NestPresets.Count - 1; i >= 0; i--)
                {
                    if (NestPresets[i].IsTemporary)
                    {
                        NestPresets.RemoveAt(i);
                    }
                }
            }

            // Populate the panes with the result of what was nested (current result when allowed, final result at the end)
            _updatePatternInfo();

            RaisePropertyChanged(() => ShowPresets);
            base.RaisePropertiesAndEvents();
        }

        protected override bool CanCancel()
        {
            return IsNesting && !_isCanceling;
        }

        public override bool IsNesting => _task != null && !_task.IsCompleted;

        protected override bool ResetSettings()
        {
            if (!base.ResetSettings())
            {
                return false;
            }

            AllowVerticalFlip = _settings.AllowVerticalFlip;
            _enablePlacementGroups = _settings.EnablePlacementGroups;
            _enableGroupMixing = _settings.EnableGroupMixing;
            _enableMultiPlyNesting = _settings.EnableMultiPlyNesting;
            GroupMixCount = _settings.GroupMixCount;

            NestPresets.Clear();
            
            _defaultNestWidth = NestMaterialBounds.Width;
            _defaultNestHeight = NestMaterialBounds.Height;
            
            RaisePropertyChanged();

			return true;
        }

        public override object GetSettings()
        {
            return new ForgeSettings(EnablePlacementGroups, EnableGroupMixing, GroupMixCount, AllowVerticalFlip,
                                     EnableMultiPlyNesting, MaximumPlies, MultiPlyNestingType);
        }

        #endregion

        private List<Nest> GetApplicableNests()
        {
            // In multi-ply nesting, only nests that already have copies are reused. Other material
            // comes from the overflow sheet.
            if (EnableMultiPlyNesting)
            {
                // We specifically target the current material for our replacement nests and only those that have copies
                // This method will leave presets alone until the nesting is complete. The assumption with this method is
                // that first N tables will contain the desired number of copies. The remaining working nests from a previous
                // nest may be modified if material is available.
                return AutoNest.GetApplicableNests(_project, AutoNestOption.NestFromCurrent).Where(n => n.Copies.Count > 0).ToList();
            }

            List<Nest> nests = AutoNest.GetApplicableNests(_project, AutoNestOption.NestFromCurrent);

            // Don't touch the existing nests until we reach a nesting complete event, in case we need to back out.
            if (!NestPresets.Any())
            {
                // If there are no presets (the original buttons), it will essentially overwrite the nest
                // However, we will only overwrite if no copies have been loaded on the material
                // It will use the original nest size or the nest size of the desired new nest, based on the vertical size there
                if (nests.Count == 1)
                {
                    Nest nest = nests[0];
                    if (nest.HidePerimeter == null && !nest.Copies.Any() && !nest.Material.Flaws.Any())
                    {
                        if (Math.Abs(_defaultNestWidth - NestMaterialBounds.Width) > Double.Epsilon ||
                            Math.Abs(_defaultNestHeight - NestMaterialBounds.Height) > Double.Epsilon)
                        {
                            // Make a new preset out of the existing since we want to change its size
                            NestPresets.Add(new NestPreset(this, nest.Name, _defaultNestWidth, _defaultNestHeight, true)
                            {
                                GeneratedNestId = nest.PersistentId
                            });
                        }
                    }
                }
                return nests;
            }

            // We need the same number of actual nests as nest presets; re-use old nests if the target region doesn't change
            // If there are more nests, replace any extras.
            List<Nest> unusedNests = new List<Nest>();
            // Presets are matched to existing nests by position. Presets beyond the existing nests
            // get a new nest.
            for (int index = 0; index < NestPresets.Count; index++)
            {
                NestPreset preset = NestPresets[index];
                Nest exstingNest = index < nests.Count ? nests[index] : null;
                if (exstingNest != null)
                {
                    LogDebugMessage($"Mapping preset to existing nest: {preset.GeneratedNestId} -> {exstingNest.PersistentId}");
                    preset.GeneratedNestId = exstingNest.PersistentId;
                    LogDebugMessage($"Adding existing preset nest: {exstingNest.PersistentId}");
                    unusedNests.Add(exstingNest);
                    continue;
                }

                Nest replacementNest = new Nest(new RollInstance(_project.CurrentMaterialTemplate, new PositiveDouble(preset.Width)),
                    new List<Core.Nesting.Pattern.Copy>(), preset.Name);
                unusedNests.Add(replacementNest);
                preset.GeneratedNestId = replacementNest.PersistentId;
                LogDebugMessage($"Adding & mapping preset nest: {replacementNest.PersistentId}");
            }

            // If there were more existing nests than presets, retain the copies on the nests by leaving them applicable.
            for (int index = NestPresets.Count; index < nests.Count; index++)
            {
                Nest existingNest = nests[index];
                if (existingNest.Copies.Any())
                {
                    LogDebugMessage($"Adding existing nest: {existingNest.PersistentId}");
                    unusedNests.Add(existingNest);
                    // Don't backup these nests because their order may matter if the mixing too the same panel is involved
                }
            }
            return unusedNests;
        }

        private bool BuildNestingOrder(IReadOnlyList<Pattern> patterns, int ply, out AutoNestingContainer container)
        {
            // Get patterns to nest
            List<Nest> applicableNests = GetApplicableNests();

            if (applicableNests == null)
            {
                container = null;
                return false;
            }

            _nestedRotations.Clear();

            // Build the NestingOrder from these patterns
            CNS.Order nestingOrder = CNS.NewLaunchingOrder();

            int copiesToNest = 0;
            _hasHidePerimeter = applicableNests.Any(n => n.HidePerimeter != null);
            if (_hasHidePerimeter)
            {
                // Leather mode is set with the number of available hide grades.
                CNS.SetLeatherMode(nestingOrder, Grade.AvailableHideGrades.Count);
            }

            CNS.SetInterpartGap(nestingOrder, (double)_copySpacing);

            // Add applicable lockpatterns to the NestingOrder first
            foreach (Pattern pattern in patterns)
            {
                int quota = pattern.Constraints.Quota.TotalQuota;
                if (quota == 0)
                {
                    continue; // Pattern does not need to be nested
                }

                // In single-ply nesting, copies already on the current material are subtracted,
                // weighted by their nest's ply, and so are cut copies. For multi-ply nesting, the
                // quotas were already reduced by the caller.
                if (!EnableMultiPlyNesting)
                {
                    // count the number of times the part is already Nested on the current material
                    int alreadyNestedCopies = _project.GetNests(_project.CurrentMaterialTemplate).Sum(nest => nest.Copies.Count(copy => copy.Source == pattern) * nest.Ply);
                    quota -= alreadyNestedCopies;

                    if (quota <= 0)
                    {
                        continue;
                    }

                    // count the number of times the pattern can be added to the hide perimeter
                    int patternCutCopies = _project.GetCutCopyCountOnCurrentMaterialNests(pattern, _hasHidePerimeter, _nestSettings.CutCopyRestrictionCondition);
                    quota -= patternCutCopies;

                    if (quota <= 0)
                    {
                        continue;
                    }
                }

                // This counts only copies actually sent to the engine, after all reductions, so
                // the container's total matches the order.
                copiesToNest += quota;

                ContinuousEntity snappingEntity = Quaneren.Presentation.Core.Editors.AlignmentManager.GetAlignmentEntity(pattern, AlignmentManager.CurrentAlignmentLayer);

                double nestedRotation = 0;
                double rotationAngleStep;
                double rotationAngleTilt;
                bool canRotate = true;
                Poly2d unrotatedPerimeter;
                if (snappingEntity != null)
                {
                    // With alignment geometry, the perimeter is pre-rotated so the geometry lines
                    // up, and only half turns are allowed. That keeps the alignment after nesting.
                    rotationAngleStep = Math.PI;
                    rotationAngleTilt = 0L;

                    double angle = Quaneren.Presentation.Core.Editors.AlignmentManager.GetAlignmentRotation(snappingEntity, AlignmentManager.AlignmentDirection);
                    unrotatedPerimeter = pattern.GetRotatedNestingPerimeter(angle);
                    nestedRotation = angle;
                }
                else
                {
                    if (pattern.Constraints.Rotation == null)
                    {
                        rotationAngleStep = RotationConstraint.FullRotation.Step;
                        rotationAngleTilt = RotationConstraint.FullRotation.Tilt;
                    }
                    else
                    {
                        rotationAngleStep = pattern.Constraints.Rotation.Step;
                        rotationAngleTilt = pattern.Constraints.Rotation.Tilt;
                    }

                    // The free-rotation marker is sent as a step of 0. An actual step of 0 means
                    // the part is locked and may not rotate.
                    if (Math.Abs(rotationAngleStep - RotationConstraint.FreeRotationValue) < 0.000001)
                    {
                        rotationAngleStep = 0;
                        rotationAngleTilt = 0;
                    }
                    else if (Math.Abs(rotationAngleStep) < 0.000001)
                    {
                        rotationAngleStep = -1;
                        rotationAngleTilt = 0;
                        canRotate = false;
                    }
                    else
                    {
                        rotationAngleStep = Math.Max(0, rotationAngleStep);
                        // If the tilt reaches half a step, the ranges around neighbouring steps
                        // would touch or overlap. For example, a step of 90° with a tilt of 45° is
                        // sent as free rotation instead.
                        if (rotationAngleTilt >= rotationAngleStep * 0.5)
                        {   // They really need to set "Locked" but this prevents some base state errors
                            rotationAngleStep = 0;
                            rotationAngleTilt = 0;
                        }
                    }

                    switch (pattern.Constraints.InitialCopyRotation.Type)
                    {
                        case RotationType.Custom:
                            nestedRotation = pattern.Constraints.InitialCopyRotation.Rotation;
                            unrotatedPerimeter = pattern.GetRotatedNestingPerimeter(nestedRotation);
                            break;
                        case RotationType.Zero:
                            unrotatedPerimeter = pattern.GetNestingPerimeter();
                            break;
                        case RotationType.CurrentRotation:
                            nestedRotation = pattern.Rotation;
                            unrotatedPerimeter = pattern.GetRotatedNestingPerimeter(nestedRotation);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // Add the part to the CNS order
                RectangularBounds bounds = unrotatedPerimeter.GetBounds();
                // A perimeter with zero width or height is never sent. It is also left out of
                // _nestedRotations, so no result can refer to it.
                if (Math.Abs(bounds.Width) < Double.Epsilon || Math.Abs(bounds.Height) < Double.Epsilon)
                {
                    continue;
                }

                // Add throws if the same PersistentId appears twice in one order, so patterns
                // passed in must be distinct. The map is cleared per order, and results read it
                // for every placed part.
                _nestedRotations.Add(pattern.PersistentId, nestedRotation);
                CNS.Element[] perimeterElements = GetElementPerimeter(unrotatedPerimeter);
                CNS.Part part = CNS.AddPart(nestingOrder, quota, perimeterElements);
                CNS.SetPartUserString(part, pattern.PersistentId.ToString());

                if (_hasHidePerimeter)
                {
                    PatternGradeProperty grade = pattern.ExtendedPatternProperties.GetProperty<PatternGradeProperty>();
                    if (grade != null)
                    {
                        CNS.AddLeatherQualityZoneInPart(part, GetForgeQuality(grade.Grade.Quality), perimeterElements);
                    }
                }

                // Constrain the part to the stripes of the material pattern when it has alignment geometry
                if (_snappingAxes != Axis.None && _project.CurrentMaterialTemplate is RollTemplate roll)
                {
                    // Alignment entities are rotated by the same pre-rotation as the perimeter, so
                    // their direction matches what the engine sees.
                    List<ContinuousEntity> snappingEntities = pattern.Entities.OfType<ContinuousEntity>()
                                                        .Where(e => e.SecondaryLayers.Any(l => l is AlignmentLayer))
                                                        .Select(e => !nestedRotation.Equals(0) ? RotateEntity(e, nestedRotation) : e)
                                                        .ToList();
                    // A stripe constraint applies only on a roll with a material pattern, and only
                    // for an axis enabled in the snapping axes.
                    if (snappingEntities.Any() && roll.Pattern != null)
                    {
                        switch (roll.Pattern)
                        {
                            case StripeMaterialPattern stripePattern when _snappingAxes.HasFlag(Axis.Y):
                                AddHorizontalStripeConstraint(part, snappingEntities, stripePattern.Offset, stripePattern.RepeatWidth,
                                    ref rotationAngleStep, ref rotationAngleTilt);
                                break;
                            case VerticalStripeMaterialPattern verticalStripePattern when _snappingAxes.HasFlag(Axis.X):
                                AddVerticalStripeConstraint(part, snappingEntities, verticalStripePattern.HorizontalOffset, verticalStripePattern.HorizontalRepeatWidth,
                                    ref rotationAngleStep, ref rotationAngleTilt);
                                break;
                            case PlaidMaterialPattern plaidPattern:
                                if (_snappingAxes.HasFlag(Axis.Y))
                                {
                                    AddHorizontalStripeConstraint(part, snappingEntities, plaidPattern.VerticalOffset, plaidPattern.VerticalRepeatWidth,
                                        ref rotationAngleStep, ref rotationAngleTilt);
                                }
                                if (_snappingAxes.HasFlag(Axis.X))
                                {
                                    AddVerticalStripeConstraint(part, snappingEntities, plaidPattern.HorizontalOffset, plaidPattern.HorizontalRepeatWidth,
                                        ref rotationAngleStep, ref rotationAngleTilt);
                                }
                                break;
                        }
                    }
                }

                // Set the authorization for this part
                if (canRotate && rotationAngleTilt > 0)
                {
                    // Specific authorizations are used when there is tilt in the copy rotation
                    double angle = 0;
                    // This adds one authorized range around each step angle. For example, a step
                    // of π/2 with a tilt of 0.1 rad gives four ranges: 0°, 90°, 180° and 270°,
                    // each ±5.73°.
                    do
                    {   // Add tilts from left the right of nest angle values
                        double min = CallabexMath.ToDegrees(angle - rotationAngleTilt);
                        double max = CallabexMath.ToDegrees(angle + rotationAngleTilt);
                        CNS.AddPartSpecificAuthorizations(part, false, min, max);
                        angle += rotationAngleStep;
                    } while (angle < 2 * Math.PI);
                }
                else
                {
                    // Without tilt, a single step authorization is used. A locked part arrives
                    // here with canRotate false and a step of -1.
                    CNS.SetPartAuthorizations(part, CanFlipPattern(canRotate, nestedRotation, rotationAngleStep, rotationAngleTilt),
                        canRotate, CallabexMath.ToDegrees(rotationAngleStep));
                }
            }
            LogDebugMessage($"Applicable Nests: {applicableNests.Count}");
            int nextSheetPriority = 0;
            bool hasGroupBreaker = false;
            Dictionary<Guid, SizedSheet> nestedSheets = new Dictionary<Guid, SizedSheet>();
            foreach (Nest nest in applicableNests)
            {
                LogDebugMessage($"Setting Up Nest: {nest.PersistentId}");
                SizedSheet sheet = GetSheet(nestingOrder, nest);
                LogDebugMessage($"Sheet: {sheet.Width}x{sheet.Height}");
                CNS.SetSheetUserString(sheet.Sheet, nest.PersistentId.ToString());
                // Priorities rise in the order of applicableNests, starting at 1. That list order
                // therefore decides which sheet the engine prefers.
                CNS.SetSheetPriority(sheet.Sheet, ++nextSheetPriority);
                CNS.SetDefectGap(sheet.Sheet, (double)_copySpacing);
                nestedSheets.Add(nest.PersistentId, sheet);

                // Add already cut copies to sheet as defects
                foreach (Core.Nesting.Pattern.Copy copy in nest.Copies)
                {
                    Poly2d nestingPerimeter = copy.GetNestingPerimeter();

                    // Determine if this copy counts against the limit for its current placement group
                    if (_enablePlacementGroups)
                    {
                        // This records where each group's existing copies sit on this nest. The
                        // placement-group limits below rely on those bounds.
                        NestingGroup placementGroup = _adjustGroupedPatterns.FirstOrDefault(g => g.GroupId == copy.Source.Group);
                        placementGroup?.AddNestToGroup(nest.PersistentId, nestingPerimeter.GetBounds());
                    }

                    CNS.AddDefectToSheet(sheet.Sheet, GetElementPerimeter(nestingPerimeter));
                }

                // Add all defects (currently only hole patterns are implemented) as defects to the sheet
                foreach (Core.Nesting.Pattern.Flaw flaw in nest.Material.Flaws)
                {
                    CNS.AddDefectToSheet(sheet.Sheet, GetElementPerimeter(flaw.GetNestingPerimeter()));
                }

                // Add the quality zones 
                foreach (QualityZone qualityZone in nest.QualityZones)
                {
                    // A-grade zones are not sent at all. Other zones become quality zones if the
                    // grade can be nested, and defects otherwise.
                    if (qualityZone.Grade.Quality != Grade.AGrade.Quality)
                    {
                        CNS.Element[] nestingPerimeterElements = GetElementPerimeter(qualityZone.GetNestingPerimeter());

                        if (qualityZone.Grade.CanBeNested)
                        {
                            CNS.AddLeatherQualityZoneInSheet(sheet.Sheet, GetForgeQuality(qualityZone.Grade.Quality), nestingPerimeterElements);
                        }
                        else
                        {
                            CNS.AddDefectToSheet(sheet.Sheet, nestingPerimeterElements);
                        }
                    }
                }
            }

            if(EnableMultiPlyNesting)
            {
                // Prevent nesting on tables that do not match the current table's ply
                foreach (Nest nest in applicableNests)
                {
                    // In multi-ply nesting, sheets of a different ply are closed completely, so
                    // copies are only added to tables of the ply being nested.
                    if (nest.Ply != ply)
                    {
                        SizedSheet sheet = nestedSheets[nest.PersistentId];
                        AddNestingLimit(sheet, sheet.Width);
                    }
                }
            }

            if (_enablePlacementGroups)
            {
                foreach (Nest nest in applicableNests)
                {
                    SizedSheet sheet = nestedSheets[nest.PersistentId];
                    // Limits come from the group nested before the current one. With mixing on,
                    // they come from the group that many steps further back. For example, current
                    // index 3 with a mix count of 1 looks at group 1. A negative index means no
                    // earlier group applies, so the sheet gets no limit.
                    int currentPlacementGroupIndex = _currentGroupIndex - 1;
                    if (_enableGroupMixing)
                    {
                        currentPlacementGroupIndex -= _groupMixCount;
                    }

                    if (currentPlacementGroupIndex >= 0)
                    {
                        NestingGroup groupLimit = _adjustGroupedPatterns[currentPlacementGroupIndex];
                        LogDebugMessage($"Group limit on same nest: {groupLimit.IsGroupNestedOnNest(nest.PersistentId)}");
                        // Only a nest that already holds copies of the limiting group is cut off
                        // at the right edge of those copies. This keeps the next group from being
                        // placed among or before them.
                        if (groupLimit.IsGroupNestedOnNest(nest.PersistentId))
                        {
                            // Just past the nest with the rightmost part of this placement group
                            double limit = groupLimit.NestedBounds[nest.PersistentId].Max.X;
                            LogDebugMessage($"Group has multiple nests: {groupLimit.IsNestedOnMultipleNests}");

                            // When the group spans several nests, only the last of them stays
                            // partly open. The earlier ones are filled up completely.
                            // hasGroupBreaker lets only one nest per order receive a partial
                            // limit.
                            if (groupLimit.IsNestedOnMultipleNests)
                            {
                                // If this is the last nest with this placement group (hasGroupBreaker == false), give it a limit
                                // Otherwise, do not break the placement group up any further. The previous nests did will all pieces in the group, so just place
                                // no more pieces on the nest
                                if (groupLimit.GetLastNestWithGroup(applicableNests) == nest.PersistentId)
                                {
                                    if (!hasGroupBreaker)
                                    {
                                        LogDebugMessage($"Adding limit on last nest with group with others: {nest.PersistentId}, {limit}");
                                        AddNestingLimit(sheet, limit);
                                        hasGroupBreaker = true;
                                    }
                                }
                                else
                                {
                                    LogDebugMessage($"Adding limit on finished nest with group on others: {nest.PersistentId}, {sheet.Width}");
                                    AddNestingLimit(sheet, sheet.Width);
                                }
                            }

                            // This will only hit if there is not a nest with parts of the placement group
                            else if (!hasGroupBreaker)
                            {
                                LogDebugMessage($"Adding limit on nest: {nest.PersistentId}, {limit}");
                                AddNestingLimit(sheet, limit);
                                hasGroupBreaker = true;
                            }
                        }

                        // Otherwise plug the hole, this nest has all the parts from the placement group
                        else if (!hasGroupBreaker)
                        {
                            LogDebugMessage($"Adding limit on finished nest: {nest.PersistentId}, {sheet.Width}");
                            AddNestingLimit(sheet, sheet.Width);
                        }
                    }
                }
            }

            // Add a sheet for overflow purposes that can be as long as we want.
            // This still guarantees that the entire nest will be within the nest region (preset size).
            // Since the region is the rectangular part in the nest, overflowing out of it would be undesirable.
            CNS.Sheet overflowSheet = EnableMultiPlyNesting 
                ? CNS.AddSheet(nestingOrder, 100, _multiPlyNestWidth, _multiPlyNestHeight) 
                : CNS.AddSheet(nestingOrder, 100, _defaultNestWidth, _defaultNestHeight);

            // The empty user string marks the overflow sheet. Its nestings fail the Guid parse in
            // GetNestedCopiesFromSolution and become new nests instead of replacing an existing
            // one.
            CNS.SetSheetUserString(overflowSheet, string.Empty);    // No Nest Id for the overflow sheet
            // The overflow sheet always has the highest priority number, after every applicable
            // nest, so existing nests are filled first.
            CNS.SetSheetPriority(overflowSheet, ++nextSheetPriority);   // Last alternative (no skewing from given input)
            CNS.SetSheetGaps(overflowSheet,
                (double)_edgeSpacing, (double)_edgeSpacing, (double)_edgeSpacing, (double)_edgeSpacing);

            container = new AutoNestingContainer(nestingOrder, _project, applicableNests, copiesToNest);
            return true;
        }

        private SizedSheet GetSheet(CNS.Order order, Nest nest)
        {
            double width;
            double height;
            CNS.Sheet sheet;
            if (nest.HidePerimeter != null)
            {
                // A hide sheet reports the material bounds as its size, because the polygon has no
                // single width.
                sheet = CNS.AddNonRectangularPolygonSheet(order, 1, nest.HidePerimeter.Select(GetCNSPoint).ToArray());
                CNS.SetNonRectangularSheetGaps(sheet, (double)_edgeSpacing, (double)_edgeSpacing, (double)_edgeSpacing, (double)_edgeSpacing,
                    (double)_edgeSpacing);
                // We don't have a good way to do nested animations with non rectangular sheets
                // so just give its bounds, we will just migrate the copies without the animation

                width = NestMaterialBounds.Width;
                height = NestMaterialBounds.Height;
            }
            else
            {
                // A preset's size takes precedence over the nest's material bounds.
                NestPreset preset = NestPresets.FirstOrDefault(p => p.GeneratedNestId == nest.PersistentId);
                if (preset != null)
                {
                    width = preset.Width;
                    height = preset.Height;
                }
                else
                {
                    RectangularBounds bounds = nest.Material.GetBounds();
                    width = bounds.Width;
                    height = bounds.Height;
                }

                sheet = CNS.AddSheet(order, 1, width, height);
                CNS.SetSheetGaps(sheet, (double)_edgeSpacing, (double)_edgeSpacing, (double)_edgeSpacing, (double)_edgeSpacing);
            }

            return new SizedSheet(sheet, width, height);
        }

        private void AddNestingLimit(SizedSheet sheet, double maxX)
        {
            // The limit is a rectangular defect from x = 0 to maxX across the sheet height, so the
            // engine cannot place parts left of maxX. Stopping .001 short of the height keeps the
            // defect inside the sheet. With maxX equal to the sheet width, the whole sheet is
            // closed to new parts.
            CNS.AddDefectToSheet(sheet.Sheet, new CNS.Element[]
            {
                GetCNSElement(Point2d.Zero),
                GetCNSElement(new Point2d(0, sheet.Height - .001)),
                GetCNSElement(new Point2d(maxX, sheet.Height - .001)),
                GetCNSElement(new Point2d(maxX, 0)),               
                GetCNSElement(Point2d.Zero),
            });
        }

        private void AddVerticalStripeConstraint(CNS.Part part, IEnumerable<ContinuousEntity> snappingEntities, double offset, double repeatWidth,
                                                 ref double rotationAngleStep, ref double rotationAngleTilt)
        {
            // For vertical repeats, if the patterns alignment geometry is not vertical, we have to fall back to nesting copies 
            ContinuousEntity verticalEntity = snappingEntities.FirstOrDefault(
                e => Line2d.VerticalVector.IsParallel(e.Start, e.End, 0.001, out _));
            if (verticalEntity != null)
            {
                // Don't allow rotations or tilt since it would not be snapped
                rotationAngleStep = Math.PI;
                rotationAngleTilt = 0;
                CNS.SetPartStripXconstraint(part, GetCNSPoint(verticalEntity.Start), offset, repeatWidth);
            }
        }

        private void AddHorizontalStripeConstraint(CNS.Part part, IEnumerable<ContinuousEntity> snappingEntities, double offset, double repeatWidth,
                                                   ref double rotationAngleStep, ref double rotationAngleTilt)
        {
            ContinuousEntity horizontalEntity = snappingEntities.FirstOrDefault(
                e => Line2d.HorizontalVector.IsParallel(e.Start, e.End, 0.001, out _));
            if (horizontalEntity != null)
            {
                // Don't allow rotations or tilt since it would not be snapped
                rotationAngleStep = Math.PI;
                rotationAngleTilt = 0;
                CNS.SetPartStripYconstraint(part, GetCNSPoint(horizontalEntity.Start), offset, repeatWidth);
            }
        }

        private static CNS.Element[] GetElementPerimeter(Poly2d perimeter)
        {
            // CNS polygons must be closed, but do not duplicate the last point;
            // they don't like that.
            if (perimeter.End != perimeter.Start)
            {
                // The perimeter is closed by moving its end point onto its start, without adding a
                // further point.
                perimeter = perimeter.WithEnd(new Point2d(perimeter.Start.X, perimeter.Start.Y));
            }
            return perimeter.Select(GetCNSElement).ToArray();
        }

        private static CNS.Element GetCNSElement(Point2d point)
        {
            // Coordinates are rounded to six digits before going to the engine. Any point sent as
            // a part, sheet or defect goes through this rounding.
            Point2d rounded = point.Round(ForgeDigits);
            return new CNS.Element { x = rounded.X, y = rounded.Y, left_deflection = 0 };
        }

        private static CNS.Point GetCNSPoint(Point2d point)
        {
            Point2d rounded = point.Round(ForgeDigits);
            return new CNS.Point { x = rounded.X, y = rounded.Y };
        }

        private bool CanFlipPattern(bool canRotate, double initialRotation, double rotationStep, double tilt)
        {
            // Flipping is only allowed when every possible orientation stays on a quarter turn.
            // The initial rotation and the step must both be multiples of 90°, with no tilt.
            if (!AllowVerticalFlip)
            {
                return false;
            }

            if (!IsMultipleOf90(initialRotation))
            {
                return false;
            }

            if (tilt > 0)
            {
                // Don't allow flipping when the tilt is not 90, 180, 270, or 360
                return false;
            }

            if (!canRotate)
            {
                // All copy rotations are 0, 90, 180, or 270, so flip can occur
                return true;
            }

            if (Math.Abs(rotationStep) < double.Epsilon)
            {
                return false;
            }

            return IsMultipleOf90(rotationStep);
        }

        private static bool IsMultipleOf90(double angle)
        {
            // Only the exact angles 0, π/2, π, 3π/2 and 2π, within Epsilon, count here. Negative
            // angles never qualify.
            return Math.Abs(angle) < Double.Epsilon ||
                   Math.Abs(angle - Math.PI / 2) < Double.Epsilon ||
                   Math.Abs(angle - Math.PI) < Double.Epsilon ||
                   Math.Abs(angle - 3 * Math.PI / 2) < Double.Epsilon ||
                   Math.Abs(angle - 2 * Math.PI) < Double.Epsilon;
        }

        private static Axis GetFlipAxis(double rotation)
        {
            // A flipped copy at 0 or π mirrors about the horizontal axis; any other angle mirrors
            // about the vertical axis.
            return Math.Abs(rotation) < Double.Epsilon || Math.Abs(rotation - Math.PI) < Double.Epsilon
                       ? Axis.Y
                       : Axis.X;
        }

        private static int GetForgeQuality(int quality)
        {
            // Forge requires that qualities start at 0, unlike leather graded on a 1-4 scale
            return quality - 1;
        }

        private static ContinuousEntity RotateEntity(ContinuousEntity entity, double rotation)
        {
            Transform2d t = new Transform2d();
            ContinuousEntity rotated = (ContinuousEntity)entity.Clone();
            t.Rotate(rotation);
            rotated.Transform(t);
            return rotated;
        }

        private AutoNestingResult GetNestedCopiesFromSolution(CNS.Solution solution, IReadOnlyList<Nest> applicableNests, int ply)
        {
            List<NestResult> replacementNests = new List<NestResult>();
            List<NestResult> newNests = new List<NestResult>();
            int copyCount = 0;

            int numberOfNestings = CNS.GetNumberOfNestings(solution);

            if (_enablePlacementGroups)
            {
                // _completedNests is reset only on the first solution of a new placement group.
                if (_previousSolutionGroupIndex != _currentGroupIndex)
                {
                    _completedNests = applicableNests.Count - 1;
                }

                _previousSolutionGroupIndex = _currentGroupIndex;
                LogDebugMessage($"Nesting count: {numberOfNestings}, completed nests: {_completedNests}");
            }

            // Replacement results start with the existing copies of every applicable nest. Engine
            // placements are appended to them, so nests without new parts are still returned.
            foreach (Nest nest in applicableNests)
            {
                NestPreset preset = NestPresets.FirstOrDefault(p => p.GeneratedNestId == nest.PersistentId);
                CopyCollection copies = new CopyCollection(nest.Copies);
                replacementNests.Add(new NestResult(copies, nest.Ply, nest.PersistentId, preset));
            }

            for (int i = 0; i < numberOfNestings; i++)
            {
                CNS.Nesting nesting = CNS.GetNesting(solution, i);

                string userNestId = CNS.GetSheetUserString(CNS.GetSheet(nesting));

                // A nesting with multiplicity n is the same layout used n times. Each repetition
                // becomes its own result with a fresh copy list.
                for (int iTable = CNS.GetMultiplicity(nesting), j = 0; j < iTable; j++)
                {
                    CopyCollection copies = new CopyCollection();
                    for (int iPart = CNS.GetNumberOfNestedParts(nesting), k = 0; k < iPart; k++)
                    {
                        CNS.Part part = new CNS.Part();
                        double x = 0.0, y = 0.0, angle = 0.0;
                        bool hFlip = false;
                        CNS.GetNestedPart(nesting, k, ref part, ref x, ref y, ref hFlip, ref angle);

                        // The engine returns degrees, while copies store radians.
                        angle = CallabexMath.ToRadians(angle);

                        // Get the original part (the user string has been set to hold its PersistentId)
                        Guid sourcePatternId = Guid.Parse(CNS.GetPartUserString(part));
                        Pattern sourcePattern = _allPatterns.FirstOrDefault(p => p.PersistentId == sourcePatternId);
                        if (sourcePattern == null)
                        {
                            // Every part carries its pattern's PersistentId as its user string. An
                            // id not found among all patterns throws instead of dropping the part.
                            throw new InvalidDataException("Could not find pattern source for Forge placement item.");
                        }

                        // Get the part origin (the part rotation is set about the origin)
                        Point2d partOrigin = new Point2d(x, y);
                        // The engine reports an angle relative to the perimeter that was
                        // pre-rotated before being sent. The stored pre-rotation is added back to
                        // get the copy's rotation. For example, a pre-rotation of π/2 plus an
                        // engine angle of 180° gives 3π/2.
                        angle += _nestedRotations[sourcePattern.PersistentId];
                        angle = angle.ConstrainAngle(true);

                        // Finally, add the copy to the copies collection
                        copies.Add(new Core.Nesting.Pattern.Copy(sourcePattern, partOrigin, angle,
                                                    hFlip ? GetFlipAxis(angle) : Axis.None));
                    }

                    // Generate the final nest (that will actually replace the current nest
                    // In the case of the current nest, only a single solution (of many) stores the lockpatterns currently on the current nest
                    // Rarely the other copies are re-nested, and the current nest is fully regenerated; this doesn't hurt since it's the same elements on the table
                    // The main benefits of this include partial ordering of the copies vs. using applicable copies, but sometimes old copies can return if they are in the best solution 
                    // In that case, they we also lose their paint.
                    if (Guid.TryParse(userNestId, out Guid id) && id != Guid.Empty)
                    {
                        // This will always find a next, but it could be a new add rather than a preset
                        NestResult next = replacementNests.FirstOrDefault(n => n.ExistingNestId == id);

                        // Found an applicable nest
                        if (next != null)
                        {
                            // The applicable nests have the existing copies, this just adds additional temporary copies from this particular table
                            next.Copies.AddRange(copies);
                        }
                        else
                        {
                            // Preset (parent) is set here
                            NestPreset preset = NestPresets.FirstOrDefault(p => p.GeneratedNestId == id);
                            // The first applicable nest found for the preset will override the nest entirely
                            replacementNests.Add(new NestResult(copies, ply, id, preset));
                        }
                    }
                    else
                    {
                        newNests.Add(new NestResult(copies, ply));
                    }
                    // Copies are counted once per ply. For example, 5 copies on a 3-ply table
                    // count as 15.
                    copyCount += copies.Count * ply;
                }
            }

            // Get rid of any nests that are not hide perimeters before performing any subesequent operations
            // That includes populating the panel panes and potentially adding leather based patterns
            if (_hasHidePerimeter)
            {
                List<NestResult> leatherNests = new List<NestResult>();
                foreach (NestResult nestResult in replacementNests)
                {
                    if (applicableNests.FirstOrDefault(n => n.PersistentId == nestResult.ExistingNestId)?.HidePerimeter != null)
                    {
                        leatherNests.Add(nestResult);
                    }
                }

                copyCount = leatherNests.Sum(n => n.Copies.Count);
                return new AutoNestingResult(_project, leatherNests, new List<NestResult>(), EnableMultiPlyNesting, copyCount,
                    EnableMultiPlyNesting ? _multiPlyNestWidth : DefaultNestWidth);
            }

            return new AutoNestingResult(_project, replacementNests, newNests, EnableMultiPlyNesting, copyCount,
                EnableMultiPlyNesting ? _multiPlyNestWidth : DefaultNestWidth);
        }

        public static List<Nest> GetReplacedNests(AutoNestingResult result, int indexOfCurrentNest, out double yield)
        {
            MaterialTemplate template = result.Project.CurrentMaterialTemplate;

            ReadOnlyCollection<Nest> currentNests = result.Project.GetNests(template);

            List<Nest> updatedNests = new List<Nest>();

            // Nests before indexOfCurrentNest are kept as they are. Generated names are numbered
            // from the position after the current nest.
            int sheetCounter = indexOfCurrentNest + 1;
            // Leave nests that can't be replaced by forge alone (can occur when an existing nest exceeds the number of presets available)
            for (int index = 0; index < indexOfCurrentNest; index++)
            {
                updatedNests.Add(currentNests[index]);
            }

            // Iterate first as they are the "preferred" results. Allow them to overwrite any old existing nest.
            foreach (NestResult nestResult in result.ReplacementNests)
            {
                string name;
                double width;
                bool isPreset = false;
                if (nestResult.Preset != null)
                {
                    name = nestResult.Preset.Name;
                    width = nestResult.Preset.Width;
                    isPreset = true;
                }
                else
                {
                    name = result.IsMultiPly || nestResult.Ply > 1
                        ? $"{Properties.Resources.ForgeNestBaseName} {sheetCounter} x{nestResult.Ply}"
                        : $"{Properties.Resources.ForgeNestBaseName} {sheetCounter}";
                    width = result.DefaultNestWidth;
                }
                sheetCounter++;
                RollInstance material = new RollInstance(template, new PositiveDouble(width));
                Nest applicableNest = currentNests.FirstOrDefault(n => n.PersistentId == nestResult.ExistingNestId);
                // With keeps the existing nest's identity. Only presets get new material at the
                // preset width.
                Nest newNest = applicableNest?.With(isPreset ? material : null, nestResult.Copies, name, nestResult.Ply)
                               ?? new Nest(material, nestResult.Copies, name, nestResult.Ply);

                LogDebugMessage($"{(applicableNest != null ? "Replacing" : "Adding")} replacement nest: {newNest.PersistentId}");
                updatedNests.Add(newNest);
            }

            foreach (NestResult nestResult in result.NewNests)
            {
                string name = result.IsMultiPly
                    ? $"{Properties.Resources.ForgeNestBaseName} {sheetCounter} x{nestResult.Ply}"
                    : $"{Properties.Resources.ForgeNestBaseName} {sheetCounter}";
                sheetCounter++;

                Nest newNest = new Nest(new RollInstance(template, new PositiveDouble(result.DefaultNestWidth)), nestResult.Copies, name, nestResult.Ply);
                updatedNests.Add(newNest);
                LogDebugMessage($"Adding new nest: {newNest.PersistentId}");
            }

            double totalNestedLength = updatedNests.Sum(n => n.GetNestedLength());
            // Yield is the efficiency averaged by nested length, as a percentage. For example,
            // lengths 60 and 40 with efficiencies 0.8 and 0.5 give (0.6·0.8 + 0.4·0.5)·100 = 68.
            yield = updatedNests.Sum(n => n.GetNestedLength() / totalNestedLength * n.GetEfficiency()) * 100;

            return updatedNests;
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private static void LogDebugMessage(string message)
        {
        }
    }
}
