/*
 * Navigation states that mark the editor as in use and hold the active tool. SelectingGroup
 * narrows EditorToolState to the group selection tool, while Grouping keeps its tool in a property
 * of its own.
 */
namespace Plugin.Templates.UI.Presentation.States
{
	using Presentation.Editor;
	using Tools;

	public class EditorToolState : ViewerNavigation, IEditorInUseState
	{
		public EditorToolState(EditorTool tool)
		{
			Tool = tool;
		}

		public EditorTool Tool { get; }
	}

	public sealed class SelectingGroup : EditorToolState
	{
		public SelectingGroup(Tools.Groups.Selecting.Tool tool)
			: base(tool) { }
	}

	public sealed class Grouping : ViewerNavigation, IEditorInUseState
	{
		public Grouping(Tools.Groups.Tool tool)
		{
			GroupingTool = tool;
		}

		public Tools.Groups.Tool GroupingTool { get; }
	}
}
