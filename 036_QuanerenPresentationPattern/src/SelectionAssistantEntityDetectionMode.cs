// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Enumerates the different ways that <see cref="SelectionAssistant" /> can detect <see cref="EntityVisual" />.
	/// </summary>
	public enum SelectionAssistantEntityDetectionMode
	{
		/// <summary>
		/// <see cref="EntityVisual" /> within a distance of a point.
		/// </summary>
		DistanceFromPoint,

		/// <summary>
		/// <see cref="EntityVisual" /> within a specified range, such as a rectangle.
		/// </summary>
		InBounds
	}
}
