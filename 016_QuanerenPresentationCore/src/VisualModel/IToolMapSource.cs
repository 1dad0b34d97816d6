/*
 * Exposes a tool map together with its reference layer.
 */
using Quaneren.Core;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Core.VisualModel {
	public interface IToolMapSource {
		ToolMap ToolMap { get; }
		Layer ReferenceLayer { get; }
	}
}
