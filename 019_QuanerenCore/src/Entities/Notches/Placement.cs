/*
 * Notch placement: Start, Middle or End. Each Description is the same as its member name.
 */
using System.ComponentModel;
using System.Reflection;

namespace Quaneren.Core.Entities.Notches
{
    [Obfuscation(Exclude = true)]
    public enum Placement
    {
        [Description("Start")]
        Start,
        [Description("Middle")]
        Middle,
        [Description("End")]
        End,
    }
}
