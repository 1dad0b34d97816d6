/*
 * Exposes a WPF DpiScale through which implementers report display scaling.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.Rendering
{
    public interface IDpiScaleProvider
    {
        DpiScale DpiScale { get; }
    }
}
