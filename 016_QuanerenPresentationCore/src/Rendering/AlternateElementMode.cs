/*
 * Three alternate element modes; values run from zero, so Enabled is the default.
 */
namespace Quaneren.Presentation.Core.Rendering
{
    public enum AlternateElementMode
    {
        Enabled,
        Disabled,
        Ignore
    }
}
