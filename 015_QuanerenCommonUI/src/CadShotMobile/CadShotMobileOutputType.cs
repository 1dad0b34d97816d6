/*
 * Lists the two output choices for the mobile CadShot feature, each with a Description matching
 * its name.
 */
using System.ComponentModel;
using System.Reflection;

namespace Quaneren.Common.UI.CadShotMobile
{
    [Obfuscation(Exclude = true)]
    public enum CadShotMobileOutputType
    {
        [Description("OutputCadShotFile")]
        OutputCadShotFile = 0,
        [Description("OutputDxfFile")]
        OutputDxfFile = 1
    }
}
