/*
 * Editor tool state whose tool must be the measuring tool type.
 */
namespace Plugin.Templates.UI.Presentation.States
{
	using Plugin.Templates.UI.Tools;
	using Presentation.Editor;
	using Tools.Measuring;

	public sealed class Measuring : EditorToolState
	{
		public Measuring(Tool tool)
			: base(tool) { }
	}
}
