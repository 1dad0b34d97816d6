/*
 * Contract for windows that raise CloseRequested with CloseRequestedOptions flags.
 */
namespace Quaneren.Presentation.Core
{
    public interface IClosableWindow
    {
        event CloseRequestedEventHandler CloseRequested;
    }
}
