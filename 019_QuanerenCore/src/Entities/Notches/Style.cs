/*
 * Notch shapes. The Description text differs from the member name; for example, V maps to
 * NotchStyleVee and T maps to NotchStyleTee.
 */
using System.ComponentModel;
using System.Reflection;

namespace Quaneren.Core.Entities.Notches
{
    [Obfuscation(Exclude = true)]
    public enum Style
    {
        [Description("NotchStyleVee")]
        V,
        [Description("NotchStyleSlit")]
        Slit,
        [Description("NotchStyleTee")]
        T,
        [Description("NotchStyleCastle")]
        Castle,
    }
}
