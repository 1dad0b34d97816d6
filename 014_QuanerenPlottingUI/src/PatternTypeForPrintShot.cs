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
		LargeMultiple,

		// The names PatternSmith's PrintShot gives the same kinds: a small pattern that separates
		// into several, a small one plotted whole as one frame, a large one that separates and a
		// large one that is sliced. Single is the large single pattern.
		SinglePattern = SmallMultiple,
		FullFrame = SmallSingle,
		LargePattern = LargeMultiple,
		OversizedPattern = LargeSingle,
		Single = LargeSingle,

		/// <summary>
		/// Set-up marks plotted on the conveyor; no pattern kind that GetPatternType finds.
		/// </summary>
		SetupMarksOnConveyor
	}
}
