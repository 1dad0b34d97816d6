/*
 * Abstract base with no members, shared by the hovering, creating and editor tool states.
 */
namespace Plugin.Templates.UI.Presentation.States
{
	using Quaneren.Presentation.Core.Editors;

	public abstract class ViewerNavigation : State
	{
		protected ViewerNavigation() { }
	}
}
