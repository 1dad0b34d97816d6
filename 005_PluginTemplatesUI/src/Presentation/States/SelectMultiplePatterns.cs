/*
 * Marker state with no data, entered and left by the multiple pattern selection actions.
 */
namespace Plugin.Templates.UI.Presentation.States
{
	using Quaneren.Presentation.Core.Editors;

	public class SelectMultiplePatterns : State
	{
	}
}
