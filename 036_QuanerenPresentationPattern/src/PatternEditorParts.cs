namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Provides a class containing alternate part names for AN-Focus editors.
	/// </summary>
	public static class PatternEditorParts
	{
		#region Constants
		/// <summary>
		/// The <see cref="PatternEditor.PART_View" /> name of a template part.
		/// </summary>
		public const string View = "PART_View";

		/// <summary>
		/// The <see cref="PatternEditor.PART_Canvas" /> name of a template part.
		/// </summary>
		public const string Canvas = "PART_Canvas";

		/// <summary>
		/// The <see cref="PatternEditor.PART_Overlay" /> name of a template part.
		/// </summary>
		public const string Overlay = "PART_Overlay";

		/// <summary>
		/// The <see cref="PatternEditor.PART_Origin" /> name of a template part.
		/// </summary>
		public const string Origin = "PART_Origin";

		/// <summary>
		/// The <see cref="PatternEditor.PART_StatusBorder" /> name of a template part.
		/// </summary>
		public const string StatusBorder = "PART_StatusBorder";
		
		/// <summary>
		/// The <see cref="PatternEditor.PART_StatusText" /> name of a template part.
		/// </summary>
		public const string StatusText = "PART_StatusText";

		/// <summary>
		/// The <see cref="PatternEditor.PART_StatusProgressBar" /> name of a template part.
		/// </summary>
		public const string StatusProgressBar = "PART_StatusProgressBar";

		/// <summary>
		/// The <see cref="PatternEditor.PART_StatusProgressValueText" /> name of a template part.
		/// </summary>
		public const string StatusProgressValueText = "PART_StatusProgressValueText";

		/// <summary>
		/// The <see cref="PatternEditor.PART_CancelGeneratingVisualsButton" /> name of a template part.
		/// </summary>
		public const string CancelGeneratingVisualsButton = "PART_CancelGeneratingVisualsButton";
		#endregion
	}
}
