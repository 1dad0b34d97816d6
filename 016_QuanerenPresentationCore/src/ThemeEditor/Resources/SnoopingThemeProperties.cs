using System;

namespace Quaneren.Presentation.Core.ThemeEditor.Resources
{
    /// <remarks> 
    /// These represent values in the .NET Framework used for determining the color of an element, 
    /// given a value in a resource dictionary. They do not necessarily represent properties needed 
    /// to snoop for a predefined theme.
    /// </remarks>
    [Flags]
    public enum SnoopingThemeProperties
    {
        /// <summary>
        /// None is 0, so ORing it into All changes nothing.
        /// </summary>
        None        = 0,
        Background  = 1,
        BorderBrush = 2,
        Foreground  = 4,
        Stroke      = 8,
        Fill        = 16,
        /// <summary>
        /// All equals 31, every bit from 1 through 16, so a new property needs the next free bit,
        /// 32, and must be added here too.
        /// </summary>
        All         = None | Background | BorderBrush | Foreground | Stroke | Fill
    }
}
