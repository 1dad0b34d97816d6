/*
 * Two access levels; TangentAdjuster records measured lengths at Internal.
 */
using Templates.Engine.Variables;

namespace Templates.Engine.Utilities
{
    public enum PermissionLevel
    {
        Public,
        Internal
    }
}
