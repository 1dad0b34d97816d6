/*
 * Contract for types that expose a read-only ToolMap from Quaneren.Core.Plotting.
 */
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Core.Editors
{
    public interface IToolDefinition
    {
        ToolMap ToolMap { get; }
    }
}
