/*
 * A paint tool that strokes in the translucent color of a grade and follows the selected grade id
 * in settings through its change event.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Quaneren.Core.Nesting.Grades;
using Plugin.HideShot.Settings;
using Plugin.HideShot.Editor.Tools.Painting;

namespace Plugin.HideShot.Editor.Tools
{
    public sealed class PaintZonesTool : PaintTool
    {
        public PaintZonesTool(IHidePerimeterEditor editor, IHideShotSettings settings, Grade grade)
            : base(editor, settings)
        {
            Grade = grade;
            settings.SelectedGradeChanged += Settings_SelectedGradeChanged;
        }

        private void Settings_SelectedGradeChanged(object sender, EventArgs e)
        {
            // Looks the selected id up among the current grade's available grades; if no grade
            // matches, Grade becomes null.
            Grade = Grade.AvailableGrades.FirstOrDefault( g => g.Id == Settings.SelectedGrade);
        }

        public Grade Grade { get; private set; }
        protected override Color SelectedPaintColor => Grade.Color.MakeTranslucentColor();
    }
}
