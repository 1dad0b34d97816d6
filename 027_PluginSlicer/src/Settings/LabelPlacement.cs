using System.ComponentModel;

namespace Plugin.Slicer.Settings
{
	/// <summary>
	/// Label Alignment
	/// </summary>
	public enum LabelPlacement
	{
		/// <summary>
		/// Label placed toward the top edge
		/// </summary>
		[Description( "PlacementTop" )]
		TopPlacement,
		/// <summary>
		/// Label placed in the center
		/// </summary>
		[Description( "PlacementCenter" )]
		CenterPlacement,
		/// <summary>
		/// Label placed toward the bottom edge
		/// </summary>
		[Description( "PlacementBottom" )]
		BottomPlacement,
		/// <summary>
		/// Label placed toward the right edge
		/// </summary>
		[Description( "PlacementRight" )]
		RightPlacement,
		/// <summary>
		/// Label placed toward the left edge
		/// </summary>
		[Description( "PlacementLeft" )]
		LeftPlacement
	}
}
