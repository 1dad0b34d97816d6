using System.ComponentModel;

namespace Quaneren.CadShotVision.Presentation
{
	/// <summary>
	/// Integer values are used to set for RenderingOrder on element visuals
	/// </summary>
	public enum ElementType
	{
		/// <summary>
		/// Values are used as rendering order on element visuals, so renumbering any member changes
		/// which kind draws over which.
		/// </summary>
		[Description("Pre-Pattern")]
		PrePattern = 2,

		[Description("Pattern under edit")]
		ActivePattern = 3,

		[Description("Marker")]
		Marker = 4,

		[Description("Text Label")]
		TextLabel = 5,

		[Description("Pattern")]
		Pattern = 6,

		[Description("Nest outline")]
		NestOutline = 7,

		/// <summary>
		/// Anchor and Notch have empty descriptions, so any display text built from them is blank.
		/// </summary>
		[Description("")]
		Anchor = 8,

		[Description("")]
		Notch = 9,

		[Description("Corner convexity")]
		CornerConvexity = 10,

		[Description("Shot count")]
		ShotCount = 11
	}
}
