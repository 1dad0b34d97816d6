/*
 * Describes an editing tool header: a Name, a read-only list of available plotting tools, the
 * settable selected one, and a WPF Visibility for plotting tool display.
 */
namespace Quaneren.Presentation.Pattern.Tools
{
    using System.Collections.ObjectModel;
    using System.Windows;

    using Quaneren.Core;
    using Quaneren.Core.Plotting;

    public interface IEditingHeaderTool : IContextWithBindImage
    {
        string Name { get; }

        ReadOnlyCollection<Quaneren.Core.Plotting.Tool> AvailablePlottingTools { get; }

        Quaneren.Core.Plotting.Tool SelectedPlottingTool { get; set; }

        Visibility PlottingToolVisibility { get; }
    }
}
