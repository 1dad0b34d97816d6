/*
 * Load option: AddToCanvas (0, the default) or BypassCanvas (1).
 */
namespace Quaneren.Presentation.Core.Rendering.Elements {
	public enum RenderDescriptionLoadOption {
		AddToCanvas,
		BypassCanvas
	}
}
