/*
 * Code-behind for the debug option view; it only loads its XAML.
 */
namespace Quaneren.PatternSmith.Preferences.Options
{
	public partial class DebugView
	{
		public DebugView()
		{
			InitializeComponent();
		}
	}
}
