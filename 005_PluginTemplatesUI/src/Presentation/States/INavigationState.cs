namespace Plugin.Templates.UI.Presentation.States
{
	/// <summary>
	/// Marks a state that only moves the view (panning); it returns to the state it interrupted.
	/// </summary>
	public interface INavigationState
	{
	}
}
