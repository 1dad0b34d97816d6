/*
 * Opens a non-modal debug console window bound to a new context wrapping the given object.
 */
namespace Quaneren.Presentation.Core.Debugging
{
	public class DebugConsoleDialog
	{
		public static void Show(object debugContext)
		{
			var c = new DebugConsoleWindowContext(debugContext);
			var w = new DebugConsoleWindow()
			{
				DataContext = c
			};

			w.Show();
		}
	}
}
