/*
 * Log callback for pipe events. If data, direction or icon is omitted, it takes the default shown.
 */
namespace Quaneren.Core.IO
{
    public delegate void NamedPipeLogEventMethod(string message, string data = null,
        NamedPipeEventDirection direction = NamedPipeEventDirection.None,
        NamedPipeEventIcon icon = NamedPipeEventIcon.Normal);
}
