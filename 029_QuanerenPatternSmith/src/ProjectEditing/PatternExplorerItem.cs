/*
 * One row of the pattern explorer, wrapping a pattern visual together with its display brush,
 * copy-count text and group. The row's IsSelected follows the visual's virtual selection through
 * an event subscription, which Cleanup removes. Hovering toggles the visual's center mark on the
 * canvas unless the pattern is already selected. A left double click selects the pattern in the
 * project editor.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project;
using Quaneren.Presentation.Project.Actions;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing
{
    public class PatternExplorerItem : ObservableObject, IMouseNotifications, IDataGridSynchronizationItem
    {
        public bool EnableMouseEvents { get; set; } = true;

        public PatternExplorerItem(ProjectEditor editor, PatternVisual visual, String copyCountString, Int32 copyCount, Group group)
        {
            Editor = editor ?? throw new ArgumentNullException(nameof(editor));
            Visual = visual ?? throw new ArgumentNullException(nameof(visual));
            Visual.IsVirtuallySelectedChanged += Visual_IsVirtuallySelectedChanged;
            // The fill style picks the brush: Custom uses the pattern's fill color, Grade the
            // grade color, Group the group color, and any other style the quota fill color. Brush
            // stays null for Grade without a grade property or for Group without a group.
            switch (visual.Pattern.PatternFillColorStyle)
            {
                case PatternFillColorStyle.Custom:
                    Brush = visual.Pattern.PatternFillColor.Brush;
                    break;
                case PatternFillColorStyle.Grade:
                    var gradeProperty = visual.Pattern.ExtendedPatternProperties.GetProperty<Quaneren.Core.Nesting.Grades.PatternGradeProperty>();
                    if (gradeProperty != null)
                    {
                        Brush = gradeProperty.Grade.Color.Brush;
                    }
                    break;
                case PatternFillColorStyle.Group:
                    if (group != null)
                    {
                        Brush = group.Color.Brush;
                    }
                    break;
                default:
                    Brush = visual.Pattern.QuotaFillColor.Brush;
                    break;
            }
            CopyCountString = copyCountString;
            CopyCount = copyCount;
            Group = group;
        }

        public override void Cleanup()
        {
            Visual.IsVirtuallySelectedChanged -= Visual_IsVirtuallySelectedChanged;
            base.Cleanup();
        }

        public ProjectEditor Editor { get; }
        public PatternVisual Visual { get; }
        public Pattern Pattern => Visual.Pattern;
        public Brush Brush { get; }

        /// <summary>
        /// A blank or whitespace name is shown as the no-name resource text, which is also what the
        /// explorer's search matches against.
        /// </summary>
        public String Name => !String.IsNullOrWhiteSpace(Pattern.Name) ? Pattern.Name : Resources.NoNameInBrackets;
        public String CopyCountString { get; }
        public Int32 CopyCount { get; }
        public Group Group { get; }
        /// <summary>
        /// Empty when there is no group, so group search can still call StartsWith on it.
        /// </summary>
        public string GroupName => Group?.Name ?? "";

        public Boolean IsSelected
        {
            get => _isSelected;
            set => Set(() => IsSelected, ref _isSelected, value);
        }

        #region react on select/deselect on pattern

        private Boolean _isSelected;

        private void Visual_IsVirtuallySelectedChanged(object sender, EventArgs e)
        {
            // Keeps the row's flag equal to the visual's virtual selection whenever that selection
            // changes, from the grid or from elsewhere.
            IsSelected = Visual.IsVirtuallySelected;
        }

        #endregion

        #region mouse events

        private void ChangeInteractivePointVisibility(Boolean isVisible)
        {
            Visual.ShowCentermark(isVisible);
            // The canvas may be absent, in which case the mark changes without a render.
            Visual.Editor.Canvas?.Render();
        }

        public void OnMouseEnter(MouseEventArgs e)
        {
            // For a selected or virtually selected pattern, hovering leaves the center mark as it
            // is.
            if (Visual.IsSelected || Visual.IsVirtuallySelected)
                return;
            ChangeInteractivePointVisibility(true);
        }

        public void OnMouseLeave(MouseEventArgs e)
        {
            if (Visual.IsSelected || Visual.IsVirtuallySelected)
                return;
            ChangeInteractivePointVisibility(false);
        }

        public void OnDoubleClick(MouseButtonEventArgs e)
        {
            // Only a left double click selects.
            if (e.ChangedButton != MouseButton.Left)
                return;
            var pattern = new[] { Visual.Pattern };
            var report = new SelectPatternsReport(pattern);
            // Selects just this one pattern in the editor, passing a report built for that
            // selection.
            Editor.SelectPatterns(pattern, report);
        }

        #endregion
    }
}
