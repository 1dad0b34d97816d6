namespace Plugin.Templates.UI.Presentation.Editor
{
	/// <summary>
	/// Defines the z-order of graphical layers within the editor.
	/// </summary>
	public static class TemplateRenderingZOrders
	{
		/// <summary>
		/// Specifies the background visual order, which is the bottom-most layer.
		/// </summary>
		public static readonly int Background = 0;

		/// <summary>
		/// Specifies the visual order of an entity visual.
		/// </summary>
		public static readonly int OriginalEntity = 1;

		/// <summary>
		/// Specifies the visual order of a pattern visual.
		/// </summary>
		public static readonly int Pattern = 2;

		/// <summary>
		/// Specifies the visual order of a control visual.
		/// </summary>
		public static readonly int Control = 3;

		/// <summary>
		/// Specifies the visual order of a template point visual.
		/// </summary>
		public static readonly int TemplatePoint = 4;

		/// <summary>
		/// Specifies the visual order of a center mark visual.
		/// </summary>
		public static readonly int CenterMark = 5;

		/// <summary>
		/// Specifies the visual order of an overlay text.
		/// </summary>
		public static readonly int OverlayText = 6;

		/// <summary>
		/// Specifies the visual order of a marquee selection box, which is the top-most layer.
		/// </summary>
		public static readonly int Marquee = 7;
	}
}
