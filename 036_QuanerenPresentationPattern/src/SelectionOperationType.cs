namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Enumerates the different ways that <see cref="EntityVisualBuilder" /> instances can be selected by the mouse.
	/// </summary>
	public enum SelectionOperationType
	{
		/// <summary>
		/// These values are applied to EntityVisualBuilder instances selected with the mouse.
		/// </summary>
		Select,
		SelectAll,
		Deselect,
		DeselectAll,
		/// <summary>
		/// Flips the selection state of each affected element.
		/// </summary>
		InvertSelection
	}
}
