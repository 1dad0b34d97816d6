namespace Quaneren.Plotting.UI
{
	/// <summary>
	/// The kind of pattern an automated print shot job plots: small (fits the usable table length)
	/// or large, and a single pattern or several separated from one.
	/// </summary>
	public enum PatternTypeForPrintShot
	{
		SmallSingle,
		SmallMultiple,
		LargeSingle,
		LargeMultiple
	}
}
