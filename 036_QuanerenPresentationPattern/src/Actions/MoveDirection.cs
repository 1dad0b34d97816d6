namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Enumerates the different directions that a <see cref="EntityVisual" /> can be moved in.
	/// </summary>
	public enum MoveDirection
	{
		/// <summary>
		/// A direction in which a selected visual can be moved.
		/// </summary>
		Left,
		Right,
		Up,
		Down
	}
}
