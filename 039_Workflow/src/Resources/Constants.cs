/*
 * Holds the fixed folder names, file names and extensions, the bracketed text-replacement tokens
 * and the pattern rotation values used across the workflow code. All of them are compile-time
 * constants except two static arrays built from them.
 */
namespace Workflow.Resources
{
    public static class Constants
    {
        public const string OrdersFolder = "Orders";
        public const string ImageFolder = "Images";
        public const string ProductIdFolder = "ProductFiles";
        public const string ProductConfigFileName = "config.xml";
        public const string MaterialLibraryFileName = "Material.library";
        public const string ProductFileExtension = ".wprod";
        public const string OrderLogExtension = ".orders";
        public const string WorkflowEnvironmentExtension = ".zip";

        //Text Replacement Constants
        public const string DateString = "[DATE]";
        public const string TimeString = "[TIME]";
        public const string PatternNameString = "[PNAME]";
        public const string ShortFileNameString = "[SFNAME]";
        public const string LongFileNameString = "[LFNAME]";
        /// <summary>
        /// Collects the five replacement tokens in declaration order so callers can go through
        /// every token; a new token has to be added here as well.
        /// </summary>
        public static readonly string[] TextReplacementValues = {
            DateString,
            TimeString,
            PatternNameString,
            ShortFileNameString,
            LongFileNameString
        };

        //Pattern Rotation Constants
        public const string AnyRotationValue = "None";
        public const string NoRotationValue = "Full";
        public const string Rotation45Value = "45";
        public const string Rotation90Value = "90";
        public const string Rotation180Value = "180";
        /// <summary>
        /// Lists the five rotation strings in declaration order, starting with AnyRotationValue and
        /// then NoRotationValue.
        /// </summary>
        public static readonly string[] RotationValues = { AnyRotationValue, NoRotationValue, Rotation45Value, Rotation90Value, Rotation180Value };
    }
}
