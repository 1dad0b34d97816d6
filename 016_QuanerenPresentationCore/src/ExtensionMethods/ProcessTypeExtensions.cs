/*
 * Turns a plotting process type into display text taken from the project's resources.
 */
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class ProcessTypeExtensions
    {
        public static string ToReadableString(this ProcessType processType)
        {
            // Each listed process type maps to its own resource string, so the text follows the
            // culture of the resources. Any other value gets the fixed English text below instead
            // of an exception.
            switch (processType)
            {
                case ProcessType.Cut:
                    return Resources.ToolCut;

                case ProcessType.Mark:
                    return Resources.ToolMark;

                case ProcessType.Drill:
                    return Resources.ToolDrill;

                case ProcessType.Notch:
                    return Resources.ToolNotch;

                case ProcessType.Punch:
                    return Resources.ToolPunch;

                case ProcessType.Print:
                    return Resources.ToolPrint;

                case ProcessType.Crease:
                    return Resources.ToolCrease;

                case ProcessType.Reference:
                    return Resources.ToolReference;

                default:
                    return "Process type not supported.";
            }
        }
    }
}
