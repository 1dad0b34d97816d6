namespace Plugin.Templates.UI.Presentation.States
{
	using System.Windows;
	using Plugin.Templates.UI.Tools;

	/// <summary>
	/// A state that occurs when the user is marquee selecting at the <see cref="EditorTool"/> level.
	/// </summary>
	public class MarqueeSelecting : Quaneren.Presentation.Core.Editors.State
	{

		#region Constructors.

		/// <summary>
		/// Initializes a new instance of the <see cref="MarqueeSelecting"/> class.
		/// </summary>
		/// <param name="clickPoint">The original click point.</param>
		public MarqueeSelecting(Point clickPoint)
		{
			// Kept as the fixed corner of the marquee while the opposite corner follows the mouse.
			_clickPoint = clickPoint;
		}

		#endregion


		#region ClickPoint.

		private readonly Point _clickPoint;
		/// <summary>
		/// Gets the original click point.
		/// </summary>
		/// <value>The original click point.</value>
		public Point ClickPoint => this._clickPoint;

		#endregion
	}
}
