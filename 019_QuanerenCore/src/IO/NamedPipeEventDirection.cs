/*
 * Direction of a logged pipe event: None, Receive or Transmit.
 */
namespace Quaneren.Core.IO
{
    public enum NamedPipeEventDirection
    {
        None,
        Receive,
        Transmit
    }
}
