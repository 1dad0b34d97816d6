using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Plugin.HideShot.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    public class ActiveHelp
    {
        private static ResourceManager resourceMan;
        private static CultureInfo     resourceCulture;

        internal ActiveHelp()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Plugin.HideShot.Properties.ActiveHelp",
                                                      typeof(ActiveHelp).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        public static string BackgroundText => ResourceManager.GetString("BackgroundText", resourceCulture);
        public static string BackgroundTitle => ResourceManager.GetString("BackgroundTitle", resourceCulture);
        public static string CancelText => ResourceManager.GetString("CancelText", resourceCulture);
        public static string CancelTitle => ResourceManager.GetString("CancelTitle", resourceCulture);
        public static string CircleBrushText => ResourceManager.GetString("CircleBrushText", resourceCulture);
        public static string CircleBrushTitle => ResourceManager.GetString("CircleBrushTitle", resourceCulture);
        public static string DecreaseBrushSizeText => ResourceManager.GetString("DecreaseBrushSizeText", resourceCulture);
        public static string DecreaseBrushSizeTitle => ResourceManager.GetString("DecreaseBrushSizeTitle", resourceCulture);
        public static string DoneText => ResourceManager.GetString("DoneText", resourceCulture);
        public static string DoneTitle => ResourceManager.GetString("DoneTitle", resourceCulture);
        public static string EraseZonesText => ResourceManager.GetString("EraseZonesText", resourceCulture);
        public static string EraseZonesTitle => ResourceManager.GetString("EraseZonesTitle", resourceCulture);
        public static string FillEmptySpaceText => ResourceManager.GetString("FillEmptySpaceText", resourceCulture);
        public static string FillEmptySpaceTitle => ResourceManager.GetString("FillEmptySpaceTitle", resourceCulture);
        public static string GradeText => ResourceManager.GetString("GradeText", resourceCulture);
        public static string GradeTitle => ResourceManager.GetString("GradeTitle", resourceCulture);
        public static string HideText => ResourceManager.GetString("HideText", resourceCulture);
        public static string HideTitle => ResourceManager.GetString("HideTitle", resourceCulture);
        public static string IncreaseBrushSizeText => ResourceManager.GetString("IncreaseBrushSizeText", resourceCulture);
        public static string IncreaseBrushSizeTitle => ResourceManager.GetString("IncreaseBrushSizeTitle", resourceCulture);
        public static string PickColorText => ResourceManager.GetString("PickColorText", resourceCulture);
        public static string PickColorTitle => ResourceManager.GetString("PickColorTitle", resourceCulture);
        public static string RefreshPerimeterDescription => ResourceManager.GetString("RefreshPerimeterDescription", resourceCulture);
        public static string RefreshPerimeterTitle => ResourceManager.GetString("RefreshPerimeterTitle", resourceCulture);
        public static string RemoveAllGradesText => ResourceManager.GetString("RemoveAllGradesText", resourceCulture);
        public static string RemoveAllGradesTitle => ResourceManager.GetString("RemoveAllGradesTitle", resourceCulture);
        public static string RemoveAllPaintText => ResourceManager.GetString("RemoveAllPaintText", resourceCulture);
        public static string RemoveAllPaintTitle => ResourceManager.GetString("RemoveAllPaintTitle", resourceCulture);
        public static string RetakePictureText => ResourceManager.GetString("RetakePictureText", resourceCulture);
        public static string RetakePictureTitle => ResourceManager.GetString("RetakePictureTitle", resourceCulture);
        public static string SquareBrushText => ResourceManager.GetString("SquareBrushText", resourceCulture);
        public static string SquareBrushTitle => ResourceManager.GetString("SquareBrushTitle", resourceCulture);
        public static string ToggleAutomaticPerimeterDetectionText => ResourceManager.GetString("ToggleAutomaticPerimeterDetectionText", resourceCulture);
        public static string ToggleAutomaticPerimeterDetectionTitle => ResourceManager.GetString("ToggleAutomaticPerimeterDetectionTitle", resourceCulture);
        public static string ZoomAllText => ResourceManager.GetString("ZoomAllText", resourceCulture);
        public static string ZoomAllTitle => ResourceManager.GetString("ZoomAllTitle", resourceCulture);
    }
}
