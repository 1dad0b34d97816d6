/*
 * View model for a modal dialog where the user keeps a list of named variable sets for one
 * template and generates patterns from each. Sets are added, copied and removed through lazily
 * created commands, and removing the last set creates a fresh one in its place. Generating first
 * checks rights. Then, for each set in order, it writes the set's variables into the template,
 * evaluates them and applies them to the template patterns. The results are placed side by side
 * and can be grouped and labelled. If any set fails to evaluate, a warning lists the failing sets
 * and the dialog stays open; otherwise CloseRequested fires and ShowDialog returns the collected
 * results.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.PatternBuilding;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Security;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.Settings;
using Templates.Engine;
using Templates.Engine.Settings;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.Generation {
    public class PatternGenerationDialog : ObservableObject {
        public static readonly string TemplatesGenerationSharedWidthGroup = "TemplatesGenerationSharedWidthGroup";
        /// <summary>
        /// A plain object used only by its identity as a key; it carries no value.
        /// </summary>
        public static readonly object TemplatesGenerationValidationKey = new object();
        private readonly Template _template;
        private readonly RightsManagementBase _rights;
        private readonly TemplatesSettings _settings;
        private PatternGenerationSet _currentSet;
        private RelayCommand _copySetCommand;
        private RelayCommand _addSetCommand;
        private RelayCommand _removeCommand;
        private RelayCommand _generateCommand;

        /// <summary>
        /// Filled by GeneratePatterns with one entry per built set, and returned as is by
        /// ShowDialog.
        /// </summary>
        private readonly List<PatternGenerationResult> _enginePatterns = new List<PatternGenerationResult>();

        public RequestWindowReferenceProxy RequestWindowReferenceProxy { get; } = new RequestWindowReferenceProxy();

        public ObservableCollection<PatternGenerationSet> Sets { get; } = new ObservableCollection<PatternGenerationSet>();

        public PatternGenerationDialog(Template template, ToolMap toolMap, RightsManagementBase rights, TemplatesSettings settings) {
            _template = template;
            ToolMap = toolMap;
            _rights = rights;
            _settings = settings;

            // Starting with one set makes CurrentSet non-null before the window binds to it.
            MakeNewSet();
        }

        public PatternGenerationSet CurrentSet {
            get => _currentSet;
            set => Set(() => CurrentSet, ref _currentSet, value);
        }

        public ToolMap ToolMap { get; }

        public event EventHandler<CloseWindowEventArgs> CloseRequested;

        private void CopySet() => AddSet(CreateSet(true));

        public RelayCommand CopySetCommand => _copySetCommand ?? (_copySetCommand = new RelayCommand(CopySet));

        private void MakeNewSet() => AddSet(CreateSet(false));

        private void AddSet(PatternGenerationSet set) {
            Sets.Add(set);
            CurrentSet = set;
            // Remove is enabled only with more than one set, so it has to be re-queried after each
            // addition.
            RemoveCommand.RaiseCanExecuteChanged();
        }

        public RelayCommand AddSetCommand => _addSetCommand ?? (_addSetCommand = new RelayCommand(MakeNewSet));

        private void RemoveSet() {
            Sets.Remove(CurrentSet);

            // After a removal the first remaining set becomes current; if none remain, a fresh
            // numbered set is created so there is still a current set.
            if (Sets.Any()) {
                CurrentSet = Sets[0];
                RemoveCommand.RaiseCanExecuteChanged();
            } else
                MakeNewSet();
        }

        public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(RemoveSet, CanRemoveSet));

        private bool CanRemoveSet() => Sets.Count > 1;

        private void GeneratePatterns() {
            // If the rights check fails, nothing is cleared or generated and the dialog stays
            // open.
            if (!TemplatesGenerationRightsHelper.CheckRights(_rights, RequestWindowReferenceProxy.GetWindowReference(false)))
                return;

            // Cleared on every attempt, so a retry after an invalid-values warning does not keep
            // results from the earlier run.
            _enginePatterns.Clear();

            var settings = new EngineSettings(_settings.UseCloserDistanceToDistance, _settings.UseCloserDistanceToVertical,
                _settings.UseCloserDistanceToHorizontal);

            var colors = PastelColors.GetDarkColorsWithAlpha(192);
            int currentColorIndex = 0;
            // A running horizontal shift that places sets side by side; it grows by a set's width
            // and by a gap of 10 after each built set.
            double xOffset = 0;
            var setsWithInvalidVariableValues = new List<string>();

            for (int si = 0; si < Sets.Count; si++) {
                var set = Sets[si];

                var variables = new VariableCollection(set.Variables.Select(v => v.GetEditedVariable()));

                // The template is shared by all sets and is overwritten here, so each set must be
                // written, evaluated and applied before the next set replaces its variables.
                _template.BasicData.ReplaceAllWith(variables);

                try {
                    _template.BasicData.EvaluateVariables(false);
                    // Global variables are evaluated from the basic results, so the basic
                    // evaluation has to come first.
                    _template.GlobalVariables.EvaluateVariables(_template.BasicData.GetEvaluatedResults());
                } catch (ArithmeticException) {
                    setsWithInvalidVariableValues.Add(set.Name);
                    continue;
                }

                // Once any set has failed, later sets are still evaluated so that every failing
                // name is collected, but none of them is built.
                if (setsWithInvalidVariableValues.Any())
                    continue;

                var evaluatedPatterns = _template.ApplyVariables(_template.TemplatePatterns, settings, ToolMap).Values.ToList();
                var patterns = evaluatedPatterns.Select(p => p as Pattern).ToList();

                Group group = null;

                if (set.CreateGroup) {
                    string desc = string.IsNullOrEmpty(set.GroupName) ? null : set.GroupName;
                    // The group takes its colour from the rotating palette index and lists the
                    // persistent ids of this set's patterns.
                    group = new Group(Guid.NewGuid(), set.GroupName, desc, colors[currentColorIndex], patterns.Select(p => p.PersistentId).ToList());
                }

                for (int p = 0; p < patterns.Count; p++) {
                    // The first set keeps its original positions; later sets move right by the
                    // accumulated offset.
                    if (xOffset > 0)
                        patterns[p] = patterns[p].With(location: new Point2d(patterns[p].Location.X + xOffset, patterns[p].Location.Y));

                    if (group != null)
                        patterns[p] = patterns[p].With(group: group.Id, patternFillColorStyle: PatternFillColorStyle.Group, quotaFillColorStyle: PatternFillColorStyle.Group,
                            copyFillColorStyle: CopyFillColorStyle.Group);
                }

                // Bounds are needed for the label and for spacing the next set, so they are
                // skipped only when the set has no label and is the last or only set.
                if (set.CreateLabel || (Sets.Count > 1 && si < Sets.Count - 1)) {
                    var bounds = new RectangularBounds(patterns.SelectMany(p => p.GetPresentationBounds()));

                    // Example: sets 100 and 80 wide give the second set an offset of 100 + 10 =
                    // 110.
                    xOffset += bounds.Width;

                    if (set.CreateLabel) {
                        var properties = new Dictionary<string, string>
                        {
                            { Resources.Set, set.Name }
                        };

                        if (set.AddVariablesToLabel) {
                            foreach (var variable in variables)
                                properties.Add(variable.Name, variable.Expression);
                        }

                        // The label is drawn on the first mark tool's layer, falling back to the
                        // first entity's layer. Its text height is 5% of the set's height.
                        var labelPatternBuilder = new PropertyListPatternBuilder(new PropertyListPatternBuilderOptions(ToolMap.GetLayer(ToolMap.Tools().FirstOrDefault(t => t.ProcessType == ProcessType.Mark)) ?? patterns[0].Entities[0].Layer, bounds.Height * 0.05, 0.4));
                        var labelPattern = labelPatternBuilder.BuildPattern(properties);

                        var labelBounds = labelPattern.GetBounds();
                        double tgap = bounds.Height * 0.05;

                        // Offsetting by half the label's width and height aligns its left side
                        // with the set's left side and puts its bottom a 5% gap above the set's
                        // top, if the location is the label's centre.
                        var location = new Point2d(bounds.Min.X + (labelBounds.Width / 2), bounds.Min.Y + bounds.Height + tgap + (labelBounds.Height / 2));

                        patterns.Add(labelPattern.With(location: location));
                    }
                }

                _enginePatterns.Add(new PatternGenerationResult(set.Name, patterns, group));

                // The colour index advances once per built set and wraps to 0 after the last
                // palette entry.
                if (++currentColorIndex >= PastelColors.DarkColors.Count)
                    currentColorIndex = 0;

                xOffset += 10;
            }

            if (setsWithInvalidVariableValues.Any()) {
                var names = new StringBuilder();

                // Names are joined one per line, with no line break after the last one.
                for (int i = 0; i < setsWithInvalidVariableValues.Count; i++) {
                    if (i < setsWithInvalidVariableValues.Count - 1)
                        names.AppendLine(setsWithInvalidVariableValues[i]);
                    else
                        names.Append(setsWithInvalidVariableValues[i]);
                }

                string message = String.Format(Resources.PatternGenerationSetsHaveInvalidVariableValues, names);
                
                UniformMessageBox.ShowWarning(RequestWindowReferenceProxy.GetWindowReference(false), message);
                // Returning here leaves the dialog open so the user can correct the listed sets.
                return;
            }

            CloseRequested?.Invoke(this, new CloseWindowEventArgs(true));
        }

        public RelayCommand GenerateCommand => _generateCommand ?? (_generateCommand = new RelayCommand(GeneratePatterns));

        private PatternGenerationSet CreateSet(bool copyFromCurrent) {
            if (!copyFromCurrent)
                return new PatternGenerationSet(_template, _settings, String.Format(Resources.SetNumbered, Sets.Count + 1));

            return new PatternGenerationSet(CurrentSet, GetUniqueName(CurrentSet.Name));
        }

        /// <summary>
        /// A name of exactly two space-separated words whose second word is an integer is split
        /// into a base and a starting number, and the suffix then counts up until no set uses the
        /// name. For example, copying "Set 2" tries "Set 2", finds it taken, and returns "Set 3" if
        /// that is free.
        /// </summary>
        private string GetUniqueName(string name) {
            string newName;
            int suffix = 1;
            string[] split = name.Split(' ');

            if (split.Length == 2 && Int32.TryParse(split[1], out suffix))
                name = split[0];

            do {
                newName = $"{name} {suffix}";
                suffix++;
            } while (Sets.Any(s => s.Name == newName));

            return newName;
        }

        public static List<PatternGenerationResult> ShowDialog(Window owner, Template template, ToolMap toolMap, RightsManagementBase rights, TemplatesSettings settings) {
            var dlg = new PatternGenerationDialog(template, toolMap, rights, settings);

            var window = new PatternGenerationWindow { Owner = owner, DataContext = dlg };

            bool? dialogResult = window.ShowDialog();

            // A false or null window result returns an empty list instead of any results built so
            // far.
            if (!dialogResult ?? true)
                return new List<PatternGenerationResult>();

            return dlg._enginePatterns;
        }
    }
}
