using System.Reflection;

namespace Quaneren.Presentation.Core.ThemeEditor.Resources
{
    [Obfuscation(Exclude = true)]
    public enum ResourceType
    {
        /// <summary>
        /// Unsupported is the default value 0, so an unrecognised resource falls back to it.
        /// </summary>
        Unsupported,
        SolidColorBrush,
        LinearGradientBrush,
        RadialGradientBrush,
        Thickness,
        CornerRadius,
        /// <summary>
        /// Not a resource's own type: asks for the type to be worked out from the key name.
        /// </summary>
        AutomaticMatch
    }
}
