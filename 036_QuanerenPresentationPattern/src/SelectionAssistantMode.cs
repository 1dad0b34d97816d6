// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Enumerates the different modes the <see cref="SelectionAssistant" /> can be in.
	/// </summary>
	public enum SelectionAssistantMode
	{
		/// <summary>
		/// Indicates that the <see cref="SelectionAssistant" /> will only detect <see cref="EntityVisual" />.
		/// </summary>
		DetectionOnly,

		/// <summary>
		/// Indicates that the <see cref="SelectionAssistant" /> will detect and select or deselect <see cref="EntityVisual" /> based on the user's actions.
		/// </summary>
		DetectionAndSelection,

		/// <summary>
		/// Indicates that the <see cref="SelectionAssistant" /> isn't performing any actions.
		/// </summary>
		Disabled
	}
}
