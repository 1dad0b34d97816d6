namespace Plugin.Templates.UI.Presentation.States
{
	using System.Windows;
	using Quaneren.Presentation.Core.Editors;

	/// <summary>
	/// A state that occurs when the user is panning the viewer.
	/// </summary>
	public class Pan : State, INavigationState
	{
		#region Constructors.

		/// <summary>
		/// Initializes a new instance of the <see cref="Pan"/> class.
		/// </summary>
		/// <param name="clickPoint">The click point at the start of the pan.</param>
		/// <param name="previousState">The state prior to this state.</param>
		public Pan(Point clickPoint, State previousState)
		{
			// Pan offsets are computed against this point.
			ClickPoint = clickPoint;
			// Kept so the editor can return to the state that was active before panning began.
			PreviousState = previousState;
		}

		#endregion


		#region ClickPoint.

		/// <summary>
		/// Gets the click point that was clicked to start the pan.
		/// </summary>
		/// <value>The click point that was clicked to start the pan.</value>
		public Point ClickPoint { get; }

		#endregion


		#region PreviousState.

		/// <summary>
		/// Gets the states prior to this state.
		/// </summary>
		/// <value>The states prior to this state.</value>
		public State PreviousState { get; }

		#endregion
	}
}
