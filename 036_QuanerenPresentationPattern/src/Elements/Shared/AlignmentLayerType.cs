namespace Quaneren.Presentation.Pattern.Elements.Shared
{
	/// <summary>
	/// Enumerates the different layer types of an alignment.
	/// </summary>
	public enum AlignmentLayerType
	{
		/// <summary>
		/// None is 0, the default value of this enum.
		/// </summary>
		None,
		/// <summary>
		/// Primary and Secondary are the two alignment layer types.
		/// </summary>
		Primary,
		Secondary
	}
}
