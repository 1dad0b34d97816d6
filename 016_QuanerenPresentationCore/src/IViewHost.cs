/*
 * Contract for hosts that expose a WPF Border as their view and a focus flag.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core
{
    public interface IViewHost
    {
        Border View { get; }
        bool HasFocus { get; }
    }
}
