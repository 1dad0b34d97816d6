/*
 * Severity icon for a pipe event: Normal, Warning or Error.
 */
namespace Quaneren.Core.IO
{
    public enum NamedPipeEventIcon
    {
        Normal,
        Warning,
        Error
    }
}
