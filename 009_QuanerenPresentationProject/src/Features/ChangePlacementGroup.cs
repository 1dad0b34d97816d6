/*
 * Edits placement-group membership and layout for project patterns. SetGroup and ClearGroup both
 * start from RemovePatternsFromExistingGroups, which returns two index-aligned lists of original
 * and edited groups, and pass these lists to ReplaceGroups. ArrangePatternsByGroup nests each
 * group on its own and lines the groups up left to right through ReplacePatterns. Each of these
 * three methods returns early if this feature or NestEditor is busy. Otherwise it puts both into
 * CommittingChanges and hooks both ChangesCompleted events before committing. SelectAllInGroup
 * only toggles selection and skips the busy check.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.SimpleNester;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Project.Actions;

namespace Quaneren.Presentation.Project.Features
{
    public class ChangePlacementGroup : Feature
    {
        public ChangePlacementGroup(IEditor editor) : base(editor)
        {
        }

        public void SetGroup(IReadOnlyList<Pattern> patterns, Group group)
        {
            if (IsBusy || NestEditor.IsBusy)
            {
                return;
            }

            CurrentState = new CommittingChanges();
            NestEditor.CurrentState = new CommittingChanges();
            (var groupsList, var modifiedList) = this.RemovePatternsFromExistingGroups(patterns);

            // The target group is already in groupsList when some of the patterns belonged to it,
            // so its edited entry is extended instead of adding a second entry. Example: A is in
            // G1, B has no group, and the target is G1; this gives groupsList [G1] and
            // modifiedList [G1 without A], which then becomes [G1 without A, plus A and B].
            var existingIndex = groupsList.IndexOf(group);
            if (existingIndex >= 0)
            {
                modifiedList[existingIndex] = modifiedList[existingIndex]
                    .AddItems(patterns.Select(p => p.PersistentId)
                        .ToArray());
            }
            else
            {
                // Otherwise the untouched group is appended next to its edited copy, keeping both
                // lists aligned by index.
                groupsList.Add(group);
                modifiedList.Add(group.AddItems(patterns.Select(p => p.PersistentId)
                    .ToArray()));
            }
            var report = new ChangePlacementGroupReport(groupsList, modifiedList);

            // The handlers are attached before ReplaceGroups runs, so a completion raised by that
            // call reaches them.
            this.ChangesCompleted += this.RestoreEditorNoneStateAfterCommittedChangesCompleted;
            NestEditor.ChangesCompleted += this.RestoreNestEditorNoneStateAfterCommittedChangesCompleted;

            this.ReplaceGroups(groupsList.AsReadOnly(), modifiedList.AsReadOnly(), report);
        }

        public void ClearGroup(IReadOnlyList<Pattern> patterns)
        {
            if (this.IsBusy || NestEditor.IsBusy)
            {
                return;
            }

            this.CurrentState = new CommittingChanges();
            NestEditor.CurrentState = new CommittingChanges();

            (var existingGroups, var modifiedGroups) = this.RemovePatternsFromExistingGroups(patterns);

            this.ChangesCompleted += this.RestoreEditorNoneStateAfterCommittedChangesCompleted;
            NestEditor.ChangesCompleted += this.RestoreNestEditorNoneStateAfterCommittedChangesCompleted;
            // Only the removal step is committed, so the patterns end up in no group. Patterns
            // that had no group add nothing to either list.
            this.ReplaceGroups(existingGroups.AsReadOnly(), modifiedGroups.AsReadOnly(), new ClearPlacementGroupsReport(patterns));
        }

        /// <summary>
        /// Patterns whose Group is Guid.Empty are skipped, and the rest are bucketed by group id.
        /// Each affected group is therefore looked up once and edited once with all its removed
        /// ids. Entry i of the second list is entry i of the first minus those patterns.
        /// </summary>
        private (List<Group> existingGroups, List<Group> modifiedGroups) RemovePatternsFromExistingGroups(IReadOnlyList<Pattern> patterns)
        {
            var groups = patterns.Where(p => p.Group != Guid.Empty)
                .GroupBy(p => p.Group);

            var groupsList = new List<Group>();
            var modifiedList = new List<Group>();

            foreach (var groupedPattern in groups)
            {
                var group = ProjectDefinition.Project.PatternGroups[groupedPattern.Key];
                groupsList.Add(group);
                modifiedList.Add(group.RemoveItems(groupedPattern.Select(p => p.PersistentId).ToArray()));
            }

            return (groupsList, modifiedList);
        }

        public void ArrangePatternsByGroup()
        {
            if (this.IsBusy || NestEditor.IsBusy)
            {
                return;
            }

            this.CurrentState = new CommittingChanges();
            NestEditor.CurrentState = new CommittingChanges();

            double? spacing = null;
            double startingX = 0;

            var oldList = new List<Pattern>();
            var newList = new List<Pattern>();

            // Every project pattern is grouped by its Group id, so patterns with Guid.Empty form
            // one bucket of their own and are nested like any other group.
            foreach (var grouping in ProjectDefinition.Project.Patterns.GroupBy(p => p.Group))
            {
                var result = SimpleNester<Pattern>.Run(new SimpleNesterOptions<Pattern>(grouping.Select(p => new NestablePattern(p))));

                foreach (var pair in result.Results)
                {
                    oldList.Add(pair.Key.Value);
                    // Each placed pattern is shifted right by startingX, so every group occupies
                    // its own horizontal band.
                    newList.Add(pair.Value.Value.With(location: pair.Value.Value.Location + new Point2d(startingX, 0)));
                }

                // The gap is fixed once from the first group's width and reused for all later
                // groups. Example: a first width of 100 gives spacing 15, so the second group
                // starts at 115; if that group is 40 wide, the third starts at 170.
                spacing ??= result.Bounds.Width * 0.15;
                startingX += result.Bounds.Width + spacing.Value;
            }

            this.ChangesCompleted += this.RestoreEditorNoneStateAfterCommittedChangesCompleted;
            NestEditor.ChangesCompleted += this.RestoreNestEditorNoneStateAfterCommittedChangesCompleted;
            this.ReplacePatterns(oldList.AsReadOnly(),
                newList.AsReadOnly(),
                new ArrangeGroupedPatternsReport(oldList,
                    newList));
            // Zoom-to-fit is queued on the canvas dispatcher instead of running at once.
            this.Canvas.QueueDispatch(ZoomAll);
        }

        public void SelectAllInGroup(Group selectedGroup)
        {
            // The filter picks unselected patterns inside the group and selected patterns outside
            // it, so toggling exactly these leaves only the group selected.
            var patternsToSelect = this.Patterns.Where(p => !p.Value.IsSelected
                        ? p.Value.Pattern.Group == selectedGroup.Id
                        : p.Value.Pattern.Group != selectedGroup.Id)
                    .Select(p => p.Value.Pattern)
                    .ToList();

            // An empty list means the selection already matches the group, so no report is
            // recorded.
            if (!patternsToSelect.Any())
            {
                return;
            }

            this.TogglePatternSelectionState(patternsToSelect, new SelectPatternsReport(patternsToSelect));
        }
    }
}
