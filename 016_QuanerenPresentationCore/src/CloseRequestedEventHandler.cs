/*
 * Delegate for close requests; it gets option flags rather than a sender and event args.
 */
namespace Quaneren.Presentation.Core
{
    public delegate void CloseRequestedEventHandler(CloseRequestedOptions options);
}
