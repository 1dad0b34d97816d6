/*
 * Icon for a server operation event: None, Warning or Error.
 */
namespace Quaneren.Core.IO
{
    public enum ServerOperationEventIcon
    {
        None,
        Warning,
        Error
    }
}
