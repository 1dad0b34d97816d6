/*
 * Viewer navigation state, marked as editor-in-use, that keeps the ToolGroupManager it is given.
 */
namespace Plugin.Templates.UI.Presentation.States
{
	using Tools;

	public sealed class Creating : ViewerNavigation, IEditorInUseState, IToolManagerState
	{
		public Creating(ToolGroupManager manager)
		{
			Manager = manager;
		}

		public ToolGroupManager Manager { get; }
	}
}
