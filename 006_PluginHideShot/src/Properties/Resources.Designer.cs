using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Plugin.HideShot.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo     resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Plugin.HideShot.Properties.Resources",
                                                      typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        public static string AddHideImage => ResourceManager.GetString("AddHideImage", resourceCulture);
        public static string AddHideImageDescription => ResourceManager.GetString("AddHideImageDescription", resourceCulture);
        public static string AutomaticallyRefreshPerimeter => ResourceManager.GetString("AutomaticallyRefreshPerimeter", resourceCulture);
        public static string Background => ResourceManager.GetString("Background", resourceCulture);
        public static string BackgroundMarker => ResourceManager.GetString("BackgroundMarker", resourceCulture);
        public static string BackgroundMarkerDescription => ResourceManager.GetString("BackgroundMarkerDescription", resourceCulture);
        public static string Brush => ResourceManager.GetString("Brush", resourceCulture);
        public static string Circle => ResourceManager.GetString("Circle", resourceCulture);
        public static string ColorPickerToolStatus => ResourceManager.GetString("ColorPickerToolStatus", resourceCulture);
        public static string Done => ResourceManager.GetString("Done", resourceCulture);
        public static string EdgeSpacingHelpText => ResourceManager.GetString("EdgeSpacingHelpText", resourceCulture);
        public static string EditHideNest => ResourceManager.GetString("EditHideNest", resourceCulture);
        public static string EditHideNestDescription => ResourceManager.GetString("EditHideNestDescription", resourceCulture);
        public static string Erase => ResourceManager.GetString("Erase", resourceCulture);
        public static string FillEmptySpace => ResourceManager.GetString("FillEmptySpace", resourceCulture);
        public static string FindingPerimeter => ResourceManager.GetString("FindingPerimeter", resourceCulture);
        public static string FreehandToolStatus => ResourceManager.GetString("FreehandToolStatus", resourceCulture);
        public static string Grade => ResourceManager.GetString("Grade", resourceCulture);
        public static string Grading => ResourceManager.GetString("Grading", resourceCulture);
        public static string Hide => ResourceManager.GetString("Hide", resourceCulture);
        public static string HideEditorDefaultInstructions => ResourceManager.GetString("HideEditorDefaultInstructions", resourceCulture);
        public static string HideMarker => ResourceManager.GetString("HideMarker", resourceCulture);
        public static string HideMarkerDescription => ResourceManager.GetString("HideMarkerDescription", resourceCulture);
        public static string HideMaterialName => ResourceManager.GetString("HideMaterialName", resourceCulture);
        public static string HideNestName => ResourceManager.GetString("HideNestName", resourceCulture);
        public static string HideShot => ResourceManager.GetString("HideShot", resourceCulture);
        public static string HideShotMarkerInstructions => ResourceManager.GetString("HideShotMarkerInstructions", resourceCulture);
        public static string Image => ResourceManager.GetString("Image", resourceCulture);
        public static string IntercopySpacingHelpText => ResourceManager.GetString("IntercopySpacingHelpText", resourceCulture);
        public static string Location => ResourceManager.GetString("Location", resourceCulture);
        public static string PickColor => ResourceManager.GetString("PickColor", resourceCulture);
        public static string Plotting => ResourceManager.GetString("Plotting", resourceCulture);
        public static string RecalculateAutomatically => ResourceManager.GetString("RecalculateAutomatically", resourceCulture);
        public static string RefreshPerimeter => ResourceManager.GetString("RefreshPerimeter", resourceCulture);
        public static string RemoveAllGrades => ResourceManager.GetString("RemoveAllGrades", resourceCulture);
        public static string RemoveAllPaint => ResourceManager.GetString("RemoveAllPaint", resourceCulture);
        public static string RemovePatternGrade => ResourceManager.GetString("RemovePatternGrade", resourceCulture);
        public static string RemovePatternGradeDescription => ResourceManager.GetString("RemovePatternGradeDescription", resourceCulture);
        public static string RemovePatternsGrade => ResourceManager.GetString("RemovePatternsGrade", resourceCulture);
        public static string Repair => ResourceManager.GetString("Repair", resourceCulture);
        public static string RetakePicture => ResourceManager.GetString("RetakePicture", resourceCulture);
        public static string SetPatternGrade => ResourceManager.GetString("SetPatternGrade", resourceCulture);
        public static string SetPatternGradeDescription => ResourceManager.GetString("SetPatternGradeDescription", resourceCulture);
        public static string SetPatternsGrade => ResourceManager.GetString("SetPatternsGrade", resourceCulture);
        public static string ShowWelcomeDialog => ResourceManager.GetString("ShowWelcomeDialog", resourceCulture);
        public static string Size => ResourceManager.GetString("Size", resourceCulture);
        public static string Square => ResourceManager.GetString("Square", resourceCulture);
        public static string WelcomeToHideShot => ResourceManager.GetString("WelcomeToHideShot", resourceCulture);
    }
}
